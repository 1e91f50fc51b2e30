// Stand-in for the Prime31 CocoaUtils alert: logs the alert instead of showing it.
using UnityEngine;

public enum CocoaButtonType
{
	AB_Okay
}

public static class CocoaUtils
{
	public static void ShowAlert(string title, string message, CocoaButtonType buttonType, string[] buttonTitles, string[] a, string[] b)
	{
		Debug.Log("Alert (" + buttonType + "): " + title + ": " + message + " [" + string.Join(", ", buttonTitles ?? new string[0]) + "]");
	}
}
