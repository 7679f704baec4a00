/*
 * Plays scene music, action sounds, voice lines and idle sounds through five AudioSources, taking
 * clips from the GameSounds dictionary that LoadSounds fills. At startup the first ScenesSoundInfo
 * entry is used. After each scene load, the entry whose name matches the active scene replaces it.
 * Every frame, Update counts down the music length and the idle timer. It starts a new random
 * music clip when the music counter drops below zero, and an idle clip when the timer runs out and
 * no voice or sfx is playing. PlaySound resolves an action in the current scene's list first and
 * then the default list, plays its sfx sequence, and may add a voice line. Mute flags persist in
 * PlayerPrefs under "sound_mute" and "music_mute".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SoundManager : SoundLoader 
{

	/// <summary>
	/// Assigned in Start, so it stays null for any caller that runs before this component's Start.
	/// </summary>
	public static SoundManager Instance;

    public bool SoundMute = false;
    public bool MusicMute = false;

    public AudioSource MusicSource;
	public AudioSource SfxSource;
	public AudioSource LoopSource;
	public AudioSource VoiceSource;
	public AudioSource IdleSource;
	
	public float CurrentMusicLength;

	public SceneSoundInfo[] ScenesSoundInfo;
    public SceneSoundInfo DefaultSoundsInfo;

	private SceneSoundInfo _currentSceneSoundInfo;

    private List<SceneActionSounds> _currentActionSounds;
	private List<SceneActionSounds> _defaultActionSounds;

	private int[] _idleVoiceIds;
	private int[] _idleSfxVoiceIds;

	public float PauseBetweenVoices = 1f;
	private float _idleDelay;
	private int _lastRandom; 

	private float _voiceLength;
	/// <summary>
	/// Counted down every frame in Update. A gated PlaySound starts its sfx only while this is
	/// below zero, then sets it to the first sfx clip's length; with a 1.5 s clip, gated calls in
	/// the next 1.5 s play no sfx.
	/// </summary>
	public float _sfxGatelength;

	/// <summary>
	/// Sums the length of every clip PlaySequence reaches. PlaySound then sets _voiceLength to the
	/// larger of this sum and the voice clip length.
	/// </summary>
	private float _sfxSequenceLength;
	
	private bool _loopPlaying;

	/// <summary>
	/// Names of sequence clips that are still playing. PlaySequence skips a clip longer than 2
	/// seconds whose name is already here, so overlapping sequences do not stack the same long
	/// clip.
	/// </summary>
	private List<string> _currentSfxName;

	public bool Debugging = true;

	public string Currentloadedleve;

	public string CurrLang;	

	public float IdleTimer = 10f;
	/// <summary>
	/// Opened by PlayIdleSound when the idle timer expires. The "idleAvatar" action plays only
	/// while it is open, then closes it and restarts the timer.
	/// </summary>
	public bool _idleGate = false;
    private bool _sfxPlaying;

    private bool _mutedOnAds = false;
    private bool _adsSoundMute;
    private bool _adsMusicMute;

    public void Start ()
    {
		Instance = this;
		InitSoundManager ();
	}

	public void InitSoundManager ()
    {
		// PlayerPrefs.GetInt returns 0 for a missing key, so a first launch starts unmuted. The
		// default save=true writes the same value back.
		MuteSound (PlayerPrefs.GetInt ("sound_mute") == 1);
		MuteMusic (PlayerPrefs.GetInt ("music_mute") == 1);
		_defaultActionSounds = DefaultSoundsInfo.GetActions.ToList ();
		// ScenesSoundInfo needs at least one entry here, because index 0 is read before any scene
		// has loaded.
		_currentSceneSoundInfo = ScenesSoundInfo [0];
		_currentActionSounds = _currentSceneSoundInfo.GetActions.ToList ();
		_idleDelay = ScenesSoundInfo [0].GetTimer;
		// LoadSounds must fill GameSounds before the music lookup below. Music keys are the plain
		// id string, with no language suffix.
		LoadSounds ();

		if (_currentSceneSoundInfo.HasMusic)
        {
			MusicSource.clip = GameSounds [_currentSceneSoundInfo.GetRandomClipId (SceneSoundInfo.TSoundType.Music).ToString()];
            CurrentMusicLength = MusicSource.clip.length;
            if (!MusicMute)
            {
				MusicSource.Play ();
			}
        }
		
		IdleTimer = _idleDelay;
		
		_currentSfxName = new List<string> ();
    }

	public void Update()
    {
        _sfxPlaying = SfxSource.isPlaying;
        CurrLang = SmartLocalization.LanguageManager.Instance.LoadedLanguage;
        _sfxGatelength -= Time.deltaTime;
		PlayIdleSound ();
		PlayMusic ();
    }

    void OnLevelWasLoaded ()
    {
		SfxSource.Stop();
		
		if(Debugging) {
			Currentloadedleve = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		}
		
        bool sceneInList = false;

		if (_currentActionSounds != null)
        {
			_currentActionSounds.Clear();
		}

		// If several entries share the scene name, the last match wins, because each match
		// overwrites the current info and restarts IdleTimer.
		foreach (SceneSoundInfo sceneInfo in ScenesSoundInfo.Where(info => info.GetName == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name))
        {
            sceneInList = true;
			_currentSceneSoundInfo = sceneInfo;
			_currentActionSounds = sceneInfo.GetActions.ToList ();
			_idleDelay = sceneInfo.GetTimer;
            IdleTimer = _idleDelay;

        }

        // A scene with no entry keeps the previous scene's info, but its music is stopped here and
        // both Music and Idle sources are force-muted below.
        if (!sceneInList)
        {
            MusicSource.Stop();
            CurrentMusicLength = 0;
        }
		
		// If there is music record for scene but no clip yet or localized music doesn't exist
		else if (_currentSceneSoundInfo.HasMusic)
		{
			// Zeroing the counter makes PlayMusic see it below zero on the next frame and pick a
			// fresh clip.
			if (MusicSource.clip == null || !_currentSceneSoundInfo.MusicExist (GetIdLang (MusicSource.clip.name)))
			{
				CurrentMusicLength = 0;
			}
		}
		
		// A listed scene restores the saved mute flags; an unlisted scene mutes music and idle
		// sounds whatever those flags say.
		MusicSource.mute = sceneInList ? MusicMute : true;
		IdleSource.mute = sceneInList ? SoundMute : true;


    }

	public AudioClip GetMusicVoice(int id) 
	{
		// The key is the id joined to the language code, for example 12 and "fr" give "12fr".
		// Unlike GetClip, this has no "en" fallback.
		return GameSounds[id+SmartLocalization.LanguageManager.Instance.LoadedLanguage];
	}

    public void MuteOnAds(bool mute)
    {
    }
   
   
	/// <summary>
	/// Passing save=false changes muting for this session only and leaves PlayerPrefs untouched.
	/// </summary>
	public void MuteSound(bool mute, bool save=true)
    {
        if (Debugging)
        {
            Debug.Log("SoundManager: Sound " + (mute ? "muted" : "UNmuted"));
        }
        SoundMute = mute;
		SfxSource.mute = mute;
		VoiceSource.mute = mute;
		IdleSource.mute = mute;
		if (save) 
		{
			PlayerPrefs.SetInt("sound_mute", (mute ? 1 : 0));
		}
	}

	public void MuteMusic(bool mute, bool save=true)
    {
        if (Debugging)
        {
            Debug.Log("SoundManager: Music " + (mute ? "muted" : "UNmuted"));
        }
        MusicMute = mute;
		MusicSource.mute = mute;
		// Resetting the counter here means that when music is unmuted, PlayMusic starts a new
		// random clip instead of waiting out the old length.
		CurrentMusicLength = 0;

		if (save)
		{
			PlayerPrefs.SetInt("music_mute", (mute ? 1 : 0));
		}
	}

	public void PlayWashSFX (string actionName)
    {
		// Returns while an idle clip plays, so the two never cut each other off. The random id is
		// only tested for non-zero; the clip played is always the action's first sfx id.
		if (IdleSource.isPlaying) return;

		var action = _currentActionSounds.Find (value => value.ActionName == actionName);

		var sfxId = action.GetRandomActionId (SceneActionSounds.TActionSoundType.Sfx);
		if (sfxId != 0) 
		{
			IdleSource.clip = GetClip (action.getSfx[0]);
			IdleSource.Play ();
		}
	}

	/// <summary>
	/// unmutable bypasses SoundMute, voiceMustPlay lets a new voice replace one already playing,
	/// sfxGate throttles the sfx with _sfxGatelength, and voiceChance is the 0..1 probability of
	/// trying a voice at all.
	/// </summary>
	public void PlaySound(string actionName, bool voiceMustPlay=false, bool sfxGate=false, bool unmutable = false, float voiceChance = 1f)
    {
		if (SoundMute && !unmutable) 
		{
			return;
		}
		
		string playedSoundName = string.Empty;
		string playedText = string.Empty;

		var defAction = _defaultActionSounds.Find (value => value.ActionName == actionName);
		var curAction = _currentActionSounds.Find (value => value.ActionName == actionName);
		
		if (actionName == "idleAvatar") 
		{
			if (!_idleGate) { return; }
			IdleTimer = _idleDelay;
			_idleGate = false;
		}
		
		// Scene actions override default actions of the same name. An action found in neither list
		// is only logged.
		if (curAction == null)
		{
			if (defAction == null)
			{
				if (Debugging) Debug.Log ("SoundManager: ACTION NOT FOUND - " + actionName + ", scene - " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				return;
			}

			curAction = defAction;
		}

	    

        // Any idle clip is stopped so it does not mix with the action's sounds.
        IdleSource.Stop ();

		_voiceLength = 0;

		var sfxVoice = curAction.GetRandomActionId(SceneActionSounds.TActionSoundType.SfxVoice);
		var voice = curAction.GetRandomActionId(SceneActionSounds.TActionSoundType.Voice);
		var sfx = curAction.GetRandomActionId (SceneActionSounds.TActionSoundType.Sfx);
		
		if (sfx != 0)
		{
			if (sfxGate) 
			{
				if (_sfxGatelength < 0) 
				{
					StartCoroutine (PlaySequence (curAction.getSfx, false, SfxSource));
					_sfxGatelength = GetClip (curAction.getSfx [0]).length;
				}
			} 
			else 
			{
				StartCoroutine (PlaySequence (curAction.getSfx, false, SfxSource));
			}
			playedText += " sfx " + curAction.getSfx [0];
		}

		// The sfx was already started above, so a busy voice source suppresses only the voice part
		// of the action.
		if(VoiceSource.isPlaying && !voiceMustPlay)
        {
			if (voice != 0 && Debugging) 
			{
				Debug.Log("SoundManager: voice sound rejected - " + actionName);
			}

			return;
		}

		// Random.value lies in 0..1, so voiceChance 1 always passes and 0.25 passes about a
		// quarter of the time.
		if (Random.value <= voiceChance)
        {
			// When both Voice and SfxVoice ids exist, Voice is taken about 70% of the time
			// (Random.value above 0.3). When there is no SfxVoice id, it is always taken.
			if ((Random.value > 0.3 || sfxVoice == 0) && voice != 0)
            {
				if (curAction.IsVoiceSequence) 
				{
					playedText += " voice_coroutine " + curAction.getVoiceIds [0];
					StartCoroutine (PlaySequence (curAction.getVoiceIds, true, VoiceSource));
				} 
				else 
				{	
					playedText += " voice ";
					VoiceSource.clip = GetClip(voice,true);
					if (VoiceSource.clip != null) {
						playedSoundName = VoiceSource.clip.name;
						_voiceLength += VoiceSource.clip != null ? VoiceSource.clip.length : 0;
						VoiceSource.Play ();
					}
				}
			} 
			else if (sfxVoice != 0) 
			{
				playedText = " voice_sfx ";
				playedSoundName = VoiceSource.name;
				VoiceSource.clip = GetClip(sfxVoice, true);
				VoiceSource.Play ();
			}
		}

		_voiceLength = _voiceLength > _sfxSequenceLength ? _voiceLength : _sfxSequenceLength;

        if (Debugging)
        {
		    Debug.Log("SoundManager: action name - '"+ actionName + "' " + playedText+playedSoundName);
        }

    }

	public void PlayLoop(AudioClip sound)
	{
		LoopSource.clip = sound;
		LoopSource.loop = true;
		Debug.Log ("SFX PLAY LOOP");
		LoopSource.Play ();		
	}

	public void CancelLoop()
	{
		LoopSource.Stop ();		
		LoopSource.clip = null;
	}

	public void StopLoop()
	{
		IdleSource.Stop();		
		_loopPlaying = false;
	}

	/// <summary>
	/// Plays the ids one after another on the given source, waiting each clip's length before the
	/// next. Ids with no clip are skipped, and every clip reached is added to _sfxSequenceLength,
	/// including those skipped as duplicates.
	/// </summary>
	private IEnumerator PlaySequence(int[] ids, bool localized, AudioSource source)
    {

        foreach (int id in ids)
        {
            var clip = GetClip(id, localized);

            if (clip == null) continue;

			_sfxSequenceLength += clip.length;
			
			if (_currentSfxName.Contains (clip.name) && clip.length > 2)
			{
				continue;
			}

			source.PlayOneShot (clip);
			
			_currentSfxName.Add (clip.name);
			
		    yield return new WaitForSeconds(clip.length);

			_currentSfxName.Remove (clip.name);
        }
        
        yield return null;
    }

	/// <summary>
	/// Localized lookup tries id plus the loaded language, then id plus "en". For id 7 with "de",
	/// that is "7de" then "7en". Plain lookup uses the id string. Instead of null, a new AudioClip
	/// is returned when nothing matches.
	/// </summary>
	public AudioClip GetClip(int id, bool localized = false)
    {
        if (localized)
        {
            if (GameSounds.ContainsKey(id + SmartLocalization.LanguageManager.Instance.LoadedLanguage))
            {
		        return GameSounds[id + SmartLocalization.LanguageManager.Instance.LoadedLanguage];
            }
			if (GameSounds.ContainsKey(id + "en"))
			{
				return GameSounds [id + "en"];
			}
            if (Debugging)
            {
                Debug.Log("В БИБЛИОТЕКЕ НЕ СУЩЕСТВУЕТ ЗВУКА С ID " + id + " НА ЯЗЫКЕ " + SmartLocalization.LanguageManager.Instance.LoadedLanguage);
            }
            return new AudioClip();
        }
        if (GameSounds != null && GameSounds.ContainsKey(id.ToString()))
        {
            return GameSounds[id.ToString()];
        }
        if (Debugging)
        {
            Debug.Log("В БИБЛИОТЕКЕ НЕ СУЩЕСТВУЕТ ЗВУКА С ID " + id);
        }

        return new AudioClip();
    }

	private void PlayIdleSound()
    {
		// The timer keeps falling while sound is muted or a voice is busy, so the idle check
		// retries every frame until both sources are quiet. Only then is the timer reset to
		// _idleDelay.
		IdleTimer -= Time.deltaTime;
		
		if(!SoundMute && IdleTimer < 0.1f)
        {
			_idleGate = true;

			if (!VoiceSource.isPlaying && !SfxSource.isPlaying && _currentSceneSoundInfo.HasIdleSounds())
            {
				IdleTimer = _idleDelay;

				IdleSource.clip = GetClip(_currentSceneSoundInfo.GetIdleClipId(), true);
				IdleSource.Play();

				if (IdleSource.clip) 
				{
					if (Debugging) 
					{
						Debug.Log ("SoundManager: Idle sound - " + IdleSource.clip.name);
					}
				} 
				else if (Debugging) 
				{
					Debug.Log ("SoundManager: Idle sound not found ");
				}
			}
		} 
	}

	/// <summary>
	/// Основной метод воспроизведения музыки. Вызывается из Update каждый кадр. Когда музыка заканчивается,
	/// а так же в начале сцены, выбирает рандомный звук из списка звуков музыки и воспроизводит его.
	/// И чилит мелодию, пока она не закончится.
	/// </summary>
	private void PlayMusic()
    {
		if (!_currentSceneSoundInfo.HasMusic)
        {
            return;
        }

        // The counter falls even while music is muted, so after a long mute it is already negative
        // and unmuting picks a new clip at once.
        CurrentMusicLength -= Time.deltaTime;

        if (MusicMute)
        {
            return;
        }

		if (CurrentMusicLength < 0)
        {
            if (Debugging)
            {
                Debug.Log(_currentSceneSoundInfo);
            }
            MusicSource.clip = GetClip(_currentSceneSoundInfo.GetRandomClipId(SceneSoundInfo.TSoundType.Music));
			MusicSource.Play();

            if (MusicSource.clip)
            {
                CurrentMusicLength = MusicSource.clip.length;
                if (Debugging)
                {
                    Debug.Log("SoundManager: сейчас играет музыка " + MusicSource.clip.name);
                }
            }
        }
	}

    /// <summary>
    /// Unlike the action overload, this ignores SoundMute. SfxSource.mute, set by MuteSound, still
    /// silences it, and PlayOneShot lets it overlap other sfx.
    /// </summary>
    public void PlaySound(AudioClip sound)
    {
        SfxSource.PlayOneShot(sound);
    }

}
