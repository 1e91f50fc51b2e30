using UnityEngine;

/// <summary>
/// Fades the AudioSource on this object to silence over duration seconds of real time, then stops
/// it and removes itself.
/// </summary>
public class FadeOutSound : MonoBehaviour
{
	[SerializeField]
	private float duration = 1.0f;

	private AudioSource source;
	private float startVolume;
	private float startTime;

	private void Awake()
	{
		source = GetComponent<AudioSource>();
		startVolume = source != null ? source.volume : 0;
		startTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		if (source == null)
		{
			Destroy(this);
			return;
		}
		float progress = duration > 0 ? Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration) : 1.0f;
		source.volume = startVolume * (1.0f - progress);
		if (progress >= 1.0f)
		{
			source.Stop();
			Destroy(this);
		}
	}
}
