/*
 * Sends the first boot through the "Load" scene and then on to "Map", using a static flag so that
 * every later Boot object only destroys itself.
 */
using UnityEngine;

public class Boot : MonoBehaviour 
{
	private static bool hasBooted = false;

	private void Start ()
	{
		if(!hasBooted)
		{
			if (Application.loadedLevelName != "Load")
			{
				Application.LoadLevel("Load");
				
				if (Settings.IsInitialized && !Settings.Instance.FacebookConnectRemind)
				{
					Settings.Instance.FacebookConnectRemind = true;
					PersistanceManager.Instance.SaveData();
				}
				
				Destroy(gameObject);
			}
			else
			{
				hasBooted = true;
				Application.LoadLevel("Map");
				Destroy(gameObject);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
