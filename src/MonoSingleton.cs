using UnityEngine;

/// <summary>
/// Base of the game's singletons. Each subclass sets Instance to itself in its own Awake; Instance
/// stays null until then, and reads as null again once that object is destroyed.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so a singleton from an unloaded scene
			// is not handed out.
			if (instance == null)
			{
				return null;
			}
			return instance;
		}
		set
		{
			instance = value;
		}
	}

	public static bool IsInitialized
	{
		get { return instance != null; }
	}
}
