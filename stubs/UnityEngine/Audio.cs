// Stand-in for the Unity engine's audio: sources log what they play and play for the clip's length; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField] float m_Length;
		public float length { get { return m_Length; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			// Channels and the 3D and stream flags are ignored and no sample data is kept, unlike
			// Unity; the length is samples over frequency, so 44100 samples at 22050 Hz give 2
			// seconds.
			return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_MinDistance = 1f;
		[SerializeField] bool m_Loop, m_PlayOnAwake = true;
		bool playing;
		float startedAt;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public float minDistance { get { return m_MinDistance; } set { m_MinDistance = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		/// <summary>Playing until the clip's length has passed in real time, unless it loops.</summary>
		public bool isPlaying
		{
			get
			{
				if (!playing || m_Clip == null) return false;
				if (m_Loop) return true;
				return Time.realtimeSinceStartup - startedAt < m_Clip.length / Mathf.Max(Mathf.Abs(m_Pitch), 0.01f);
			}
		}

		internal override void EngineAwake()
		{
			if (m_PlayOnAwake && m_Clip != null) Play();
		}

		public void Play()
		{
			if (m_Clip == null) return;
			playing = true;
			startedAt = Time.realtimeSinceStartup;
			Debug.Log("Audio: play " + m_Clip.name + (m_Loop ? " (loop)" : string.Empty) + " volume " + m_Volume.ToString("0.##"));
		}

		public void Stop()
		{
			if (isPlaying) Debug.Log("Audio: stop " + m_Clip.name);
			playing = false;
		}
	}

	public class AudioHighPassFilter : Behaviour
	{
		[SerializeField] float m_HighpassResonaceQ = 1f;
		public float highpassResonaceQ { get { return m_HighpassResonaceQ; } set { m_HighpassResonaceQ = value; } }
	}
}
