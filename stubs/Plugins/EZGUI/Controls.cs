// Stand-in for the EZ GUI controls: buttons that keep their delegates and run them when the host taps them.
using UnityEngine;

public delegate void EZValueChangedDelegate(IUIObject obj);

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	GameObject gameObject { get; }
	Transform transform { get; }
}

public interface IUIListObject : IUIObject
{
	int Index { get; set; }
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP,
		RELEASE_OFF
	}

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	[SerializeField]
	private bool m_controlIsEnabled = true;
	private EZInputDelegate inputDelegate;
	private EZValueChangedDelegate changeDelegate;

	public bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public bool Tap()
	{
		if (!controlIsEnabled || !gameObject.activeInHierarchy)
		{
			return false;
		}
		POINTER_INFO.INPUT_EVENT[] events = { POINTER_INFO.INPUT_EVENT.PRESS, POINTER_INFO.INPUT_EVENT.RELEASE, POINTER_INFO.INPUT_EVENT.TAP };
		foreach (POINTER_INFO.INPUT_EVENT evt in events)
		{
			POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this };
			if (inputDelegate != null)
			{
				inputDelegate(ref ptr);
			}
		}
		if (changeDelegate != null)
		{
			changeDelegate(this);
		}
		return true;
	}
}

/// <summary>
/// Empty in this stub, unlike EZ GUI's UIButton, which has its own control states and an appearance
/// for each.
/// </summary>
public class UIButton : AutoSpriteControlBase
{
}

public class UIListButton : UIButton, IUIListObject
{
	public int Index { get; set; }
}
