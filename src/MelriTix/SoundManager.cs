/*
 * Plays music and sound effects by creating a child GameObject with its own AudioSource for each
 * clip. Each object is named "Audio: " plus the clip name, so later calls can find, stop or fade
 * it by name. One looping source, mainSource, holds the current music and is replaced when
 * level-select or in-level music starts. Volume changes, the mute toggle and the high-pass filter
 * all act on that source. One-shot sources remove themselves after the clip's length, and the
 * audioEnabled flag mutes new sources by giving them zero volume.
 */
using UnityEngine;
using System.Collections;

namespace MelriTix {
  public class SoundManager : MonoSingleton<SoundManager> {
    [SerializeField]
    private AudioClip mainMusicSlow;
    [SerializeField]
    private AudioClip mainMusicMedium;
    [SerializeField]
    private AudioClip mainMusicFast;

    [SerializeField]
    private AudioClip levelSelectMusic;
    [SerializeField]
    private AudioClip buttonSelectedSound;
    [SerializeField]
    private AudioClip[] planetExplodedSounds;
    [SerializeField]
    private AudioClip ghostPlanetExplosionSound;
    [SerializeField]
    private AudioClip planetCrumbled;
    [SerializeField]
    private AudioClip planetCrumbling;
    [SerializeField]
    private AudioClip levelSelectedSound;
    [SerializeField]
    private AudioClip sfxStarAwarded;
    [SerializeField]
    private AudioClip sfxNewHighscore;

    /// <summary>
    /// The current looping music source; each music call stops it and replaces it with a new one.
    /// </summary>
    private AudioSource mainSource;
    
    public AudioClip LevelSelectedSound {
    	get { return levelSelectedSound; }
    }
    
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any index from 0 to Length - 1 can be
    /// picked.
    /// </summary>
    public AudioClip RandomPlanetExplodedSound {
    	get { return planetExplodedSounds[Random.Range(0, planetExplodedSounds.Length)]; }
    }
    
    public AudioClip GhostPlanetExplosionSound {
    	get { return ghostPlanetExplosionSound; }
    }
    
    public AudioClip PlanetCrumbled {
    	get { return planetCrumbled; }
    }
    
    public AudioClip PlanetCrumbling {
    	get { return planetCrumbling; }
    }
    
    public AudioClip StarAwarded {
    	get { return sfxStarAwarded; }
    }
    
    public AudioClip NewHighscore {
    	get { return sfxNewHighscore; }
    }

		/// <summary>
		/// Registers this instance with the singleton base so callers can use Instance.
		/// </summary>
		void Awake() {
			SoundManager.Instance = this;
		}
		
    public void PlayButtonSelected() {
      if (buttonSelectedSound) {
        Play(buttonSelectedSound, 1.0f);
      }
    }
    
    public void PlayMainMusic() {
      if (mainSource) {
        if (mainSource.isPlaying) {
        	mainSource.Stop();
        }
      }

      // Reseeds Unity's Random from the low 32 bits of the current tick count before the music is
      // chosen.
      Random.seed = (int)System.DateTime.Now.Ticks;
      
      // The clip is chosen by the current level's MusicType at volume 0.2; any other value falls
      // back to the slow track.
      switch (LevelManager.Instance.CurrentLevel.MusicType) {
      	case LevelMusicType.Slow: 
      		mainSource = Play(mainMusicSlow, this.transform.position, 0.2f, true);
      		break;
      	case LevelMusicType.Medium: 
      		mainSource = Play(mainMusicMedium, this.transform.position, 0.2f, true);
      		break;
      	case LevelMusicType.Fast: 
      		mainSource = Play(mainMusicFast, this.transform.position, 0.2f, true);
      		break;
      	default:
      		mainSource = Play(mainMusicSlow, this.transform.position, 0.2f, true);
      		break;
      }
    }
    
    public void PlayLevelSelectMusic() {
      if (mainSource) {
        if (mainSource.isPlaying) {
        	mainSource.Stop();
        }
      }
      // Level-select music loops at volume 0.5.
      mainSource = Play(levelSelectMusic, this.transform.position, 0.5f, true);
    }
    
    public void PlayWithDelay(AudioClip clip, float delay) {
      StartCoroutine(PlayWithDelay_Internal(clip, delay));
    }
    
    /// <summary>
    /// Waits delay seconds, then uses the one-argument Play, which also stops an existing copy of
    /// the clip.
    /// </summary>
    IEnumerator PlayWithDelay_Internal(AudioClip clip, float delay) {
      yield return new WaitForSeconds(delay);
      Play(clip);
    }
    
    /// <summary>
    /// Affects only the source found by name; nothing happens if no object with the clip's name
    /// exists.
    /// </summary>
    public void FadeoutClip(AudioClip clip) {
      AudioSource source = GetAudioSourceByClip(clip);
      if (source != null) {
        source.gameObject.AddComponent<FadeOutSound>();
      }
    }

    /// <summary>
    /// Stops any source already playing this clip first, so repeated calls restart it rather than
    /// overlap; the volume overload does not do this. Both play at the main camera's position.
    /// </summary>
    public AudioSource Play(AudioClip clip) {
      StopClip(clip);
      return Play(clip, Camera.mainCamera.transform.position, 1.0f, false);
    }

    public AudioSource Play(AudioClip clip, float volume) {
      return Play(clip, Camera.mainCamera.transform.position, volume, false);
    }

    public AudioSource Play(AudioClip clip, Vector3 point, float volume) {
      return Play(clip, point, volume, false);
    }

    /// <summary>
    /// All overloads end here. The source is parented to this manager and has zero volume while
    /// audio is disabled; non-looping sources are destroyed after clip.length seconds.
    /// </summary>
    public AudioSource Play(AudioClip clip, Vector3 point, float volume, bool isLooping) {
      GameObject go = new GameObject("Audio: " + clip.name);
      go.transform.position = point;
      AudioSource source = go.AddComponent<AudioSource>();

      source.clip = clip;
      source.volume = audioEnabled ? volume : 0f;

      source.pitch = 1.0f;
      source.loop = isLooping;
      source.minDistance = 37f;
      source.transform.parent = this.transform;

      source.Play();
      if (!isLooping) {
        Destroy(go, clip.length);
      }
      return source;
    }
    
    private bool audioEnabled = true;
    public bool AudioEnabled { 
    	get { return audioEnabled; }
    }
    
    /// <summary>
    /// Flips the mute flag and applies it to the music only; unmuting sets 0.5 whatever volume the
    /// music started at, and effect sources already playing keep their volume.
    /// </summary>
    public void ToggleAudio() {
    	audioEnabled = !audioEnabled;
    	if (audioEnabled) {
    		mainSource.volume = 0.5f;
    	} else {
    		mainSource.volume = 0;
    	}
		}

    /// <summary>
    /// GameObject.Find returns a single active object, so only one copy of the clip is destroyed
    /// per call.
    /// </summary>
    public void StopClip(AudioClip clip) {
      if (clip && GameObject.Find("Audio: " + clip.name)) {
        Destroy(GameObject.Find("Audio: " + clip.name).gameObject);
      }
    }

    #region Effects
    /// <summary>
    /// Respects the mute flag: while muted the music stays at 0.
    /// </summary>
    public void ChangeVolume(float volume) {
      mainSource.volume = audioEnabled ? volume : 0f;
    }

    public void AddHighPassFilter() {
      AudioHighPassFilter filter = mainSource.transform.gameObject.AddComponent<AudioHighPassFilter>();
      // The filter goes on the music source's object with a resonance Q of 5.
      filter.highpassResonaceQ = 5f;
    }
    
    public void RemoveHighPassFilter() {
      // Removes the high-pass filter found on the music's object.
      Destroy(mainSource.transform.gameObject.GetComponent<AudioHighPassFilter>());
    }
    #endregion

    /// <summary>
    /// Looks up the source by the naming scheme used in Play and returns null when no object or no
    /// AudioSource matches.
    /// </summary>
    AudioSource GetAudioSourceByClip(AudioClip clip) {
      if (GameObject.Find("Audio: " + clip.name)) {
        AudioSource source = GameObject.Find("Audio: " + clip.name).GetComponent<AudioSource>();
        if (source != null) {
          return source;
        }
      }
      return null;
    }

  }
}
