/*
 * A lazily created singleton MonoBehaviour that plays background music, looping ambient tracks, UI
 * sounds, voice lines, per-character lines and pooled positional effects, scaling each by a global
 * volume kept in PlayerPrefs. Awake reads the on/off flags and volumes, creates the audio sources,
 * indexes the inspector lists into name-keyed dictionaries and prebuilds ten pooled effect sources
 * that later play calls check out. Music and ambient changes run as coroutines that fade the
 * current clip to zero, load the new clip and start it; _lastBGMPath lets only the newest music
 * request start. Short sounds are throttled: a clip or name sits in a "playing" list for at most
 * 0.1 s so the same sound cannot stack in that window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Inspector entry for a music or ambient track. name is the key in _cachedBgmInfos or
	/// _cachedEnvInfos, path is handed to the loader, and volume is multiplied by volumeGlobalBgm
	/// when the track starts.
	/// </summary>
	[Serializable]
	public class BgmInfo
	{
		public string name;
		public string path;
		public float volume = 0.5f;
	}

	/// <summary>
	/// Inspector entry for a UI sound. clip is hidden because it is filled at runtime, either by
	/// InitUISoundResources or by the lazy load in PlayUISound.
	/// </summary>
	[Serializable]
	public class UISoundInfo
	{
		public string name;
		public string path;

		[HideInInspector]
		public AudioClip clip;
		
		public float volume = 0.5f;
	}

	/// <summary>
	/// PlayerPrefs keys. On/off flags are stored as int 1/0 and volumes as floats; when a key is
	/// missing, the Load methods fall back to on and 1.0.
	/// </summary>
	public const string KEY_ON_BGM				= "on_bgm";
	public const string KEY_ON_SFX 				= "on_sfx";
	public const string KEY_ON_VOICE 			= "on_voice";
	public const string KEY_VOLUME_GLOBAL_BGM	= "volume_global_bgm";
	public const string KEY_VOLUME_GLOBAL_SFX	= "volume_global_sfx";
	public const string KEY_VOLUME_GLOBAL_VOICE	= "volume_global_voice";
	
	private static SoundManager _instance = null;

	/// <summary>
	/// Only the Load methods (and direct writes to the public onSfx) change these flags. The Save
	/// methods write PlayerPrefs alone, so a saved change takes effect only after the matching Load
	/// call.
	/// </summary>
	private bool onBgm;
	public  bool onSfx;
	private bool onVoice;

	/// <summary>
	/// Path of the most recent CrtPlayBgm request. A coroutine whose path no longer matches stops
	/// before loading, and its load callback discards the clip, so only the latest request starts
	/// playing.
	/// </summary>
	private string _lastBGMPath = null;
	/// <summary>
	/// Ensures only one CrtPlayBgm runs the fade-out of the music source. Any coroutine started
	/// during that fade waits for it to finish instead of starting a second fade.
	/// </summary>
	private bool _isFadingBGM = false;

	/// <summary>
	/// Assigning these fields directly skips the property setters below, so volumes on sources
	/// already playing are not updated.
	/// </summary>
	public float _volumeGlobalBgm;
	public float _volumeGlobalSfx;
	public float _volumeGlobalVoice;

	/// <summary>
	/// The first access loads the "Managers/SoundManager" prefab, instantiates it and parents it
	/// under GameManager.instance. If the prefab does not load, the getter returns null and tries
	/// again on the next access.
	/// </summary>
	public static SoundManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject prefab_load = jRes.LoadData<GameObject>("Managers/SoundManager", "None");
				
				if(null != prefab_load)
				{					
					_instance = GameObject.Instantiate(prefab_load).GetComponent<SoundManager>();
					_instance.name = "SoundManager";
					_instance.transform.parent = GameManager.instance.transform;
				}
			}

			return _instance;
		}
	}

	//---------------------------------------------------------------------------------------------------
	// local data
	//---------------------------------------------------------------------------------------------------
	public List<BgmInfo> bgmInfos;
	public List<BgmInfo> envInfos;
	public List<UISoundInfo> uiSoundInfos;
  public List<ReverbInfo> reverbInfos;
    
  // 'AudioRolloffMode'이 'LINEAR_ROLLOFF'가 됐을 때 'Min / Max Distance'에서 적용될 수 있는 거리 조절의 최대치
  private float _maxDistance = 30f;

    /// <summary>
    /// Rolloff mode applied to pooled sources at checkout. Any mode other than Linear also enables
    /// the squad volume scaling in the path-based PlayClipAtTransform.
    /// </summary>
    public AudioRolloffMode _audioRolloffMode = AudioRolloffMode.Logarithmic;

	private Dictionary<string, BgmInfo> _cachedBgmInfos = new Dictionary<string, BgmInfo>();
	private Dictionary<string, BgmInfo> _cachedEnvInfos = new Dictionary<string, BgmInfo>();

	[HeaderAttribute("항상 내장된 사운드")]
	public List<string> _EmbeddedBGM = new List<string>();
	
	private AudioSource _audioSourceForBgm;
	private AudioSource _audioSourceForEnv;
	
	/// <summary>
	/// Set whenever PlayDefinedBgm or PlayEnv selects a defined track. StopBgm and StopEnv do not
	/// clear them, which lets PlayBGMLast restore the previous pair.
	/// </summary>
	public BgmInfo lastPlayingDefinedBgm;
	public BgmInfo lastPlayingDefinedEnv;
	
	/// <summary>
	/// Null means no defined track is current. StopBgm and PlayBgm clear it, so the next
	/// PlayDefinedBgm always restarts, even for the same name.
	/// </summary>
	private BgmInfo _currentPlayingBgm = null;
	private BgmInfo _currentPlayingEnv = null;

	private bool _bInitUISound = false;
	private Dictionary<string, UISoundInfo> _cachedUISoundInfos = new Dictionary<string, UISoundInfo>();
	
	private AudioSource	_audioSourceForUISound;
	private AudioSource	_audioSourceForUISoundLoop;
	/// <summary>
	/// Seconds counted by CrtStopUISoundLoop. Each looping play resets it to zero. Every running
	/// CrtStopUISoundLoop adds to this same field.
	/// </summary>
	private float _loopSoundPlayTime;
	/// <summary>
	/// Clips played as UI one-shots within the last throttle window. PlayUISound skips any clip
	/// still listed here.
	/// </summary>
	private List<AudioClip> _playingUISoundAudioClip = new List<AudioClip>();
	private float _uiSoundPlayGapMin = 0.1f;

	/// <summary>
	/// One 2D source per character class, created on first use by PlayCharacterSound.
	/// </summary>
	private Dictionary<CharacterClassType, AudioSource> _audioSourceForCharacter = new Dictionary<CharacterClassType, AudioSource>();
	
	/// <summary>
	/// Pairs a pooled effect source with an optional transform. While the source is active,
	/// LateUpdate copies that transform's position onto it every frame.
	/// </summary>
	public class SfxSourceObject
	{
		public AudioSource audio;
		public Transform followTarget;
		
		public SfxSourceObject(AudioSource audio, Transform followTarget)
		{
			this.audio = audio;
			this.followTarget = followTarget;
		}
	}
	/// <summary>
	/// Pool of effect sources. Awake fills it with ten, and GetCachedAudioSource adds more when all
	/// are busy; nothing removes them.
	/// </summary>
	private List<SfxSourceObject> _cachedSfxObjects = new List<SfxSourceObject>();
	private List<AudioClip> _playingSfxAudioClip = new List<AudioClip>();
	private float _sfxPlayGapMin = 0.1f;
	
	/// <summary>
	/// Clip names blocked by PlayOneShot. Names are stored instead of clip references so the check
	/// survives the clip object going away.
	/// </summary>
	private List<string> _playingAudioClipNames = new List<string>();
	
	/// <summary>
	/// External sources added by Register. Their volume is reapplied when a global volume changes;
	/// useBgmVolumn decides whether they follow the BGM or the SFX setter.
	/// </summary>
	private List<RegisterAudioSource> _registeAudioSourceList = new List<RegisterAudioSource>();
	private List<string> _playingRegisterAudioClipNames = new List<string>();

    /// <summary>
    /// Reverb setting per scene. ApplyReverbZone selects the first entry whose sceneName is a
    /// substring of the scene name passed in and whose useReverb is true, then copies room to the
    /// zone.
    /// </summary>
    [Serializable]
    public class ReverbInfo
    {
        [Tooltip("Reverb적용할 맵의 이름 (ex. A01_Zone_01")]
        public string sceneName;
        [Tooltip("Reverb적용여부")]
        public bool useReverb = true;
        [Tooltip("-10000 ~ 0")]
        public int room = -1000;
    }

	//---------------------------------------------------------------------------------------------------
	// property
	//---------------------------------------------------------------------------------------------------
	public float volumeGlobalBgm
	{
		get { return _volumeGlobalBgm; }
		set 
		{
			_volumeGlobalBgm = value;
			
			// The null checks matter during Awake: LoadPrefVolumeBgm runs this setter before the
			// sources exist. Only sources playing a defined track are rescaled; for example, a
			// track volume of 0.5 with a new global of 0.8 gives 0.4. A clip started by PlayBgm
			// keeps its volume.
			if(null != _audioSourceForBgm
				&& null != _audioSourceForBgm.clip
				&& _audioSourceForBgm.isPlaying
                && _currentPlayingBgm != null)
			{
				_audioSourceForBgm.volume = _currentPlayingBgm.volume * _volumeGlobalBgm;
			}

			if(null != _audioSourceForEnv
				&& null != _audioSourceForEnv.clip
				&& _audioSourceForEnv.isPlaying
                && _currentPlayingEnv != null)
			{
				_audioSourceForEnv.volume = _currentPlayingEnv.volume * _volumeGlobalBgm;
			}
			
			for(int i=0; i<_registeAudioSourceList.Count; ++i)
			{
				if(_registeAudioSourceList[i].useBgmVolumn)
					_registeAudioSourceList[i].ApplyVolumeGlobal();
			}
		}
	}

	public float volumeGlobalSfx
	{
		get { return _volumeGlobalSfx; }
		set 
		{ 
			_volumeGlobalSfx = value;

			// Registered sources that do not follow the BGM volume follow the SFX volume.
			for(int i=0; i<_registeAudioSourceList.Count; ++i)
			{
				if(!_registeAudioSourceList[i].useBgmVolumn)
					_registeAudioSourceList[i].ApplyVolumeGlobal();
			}
		}
	}

	public float volumeGlobalVoice
	{
		get { return _volumeGlobalVoice; }
		// Only stores the value. Voice and character sources pick it up on their next play.
		set { _volumeGlobalVoice = value; }
	}
	
	//---------------------------------------------------------------------------------------------------
	// overide
	//---------------------------------------------------------------------------------------------------
	void Awake()
	{
		// Preferences are loaded before the sources are created. The volume setters tolerate the
		// null sources, and later plays read the stored values.
		LoadPrefOnBgm();
		LoadPrefOnSfx();
		LoadPrefOnVoice();
		
		LoadPrefVolumeBgm();
		LoadPrefVolumeSfx();
		LoadPrefVolumeVoice();

		// The music source is the AudioSource already on the prefab, while the ambient and UI
		// sources are added here. All of them bypass reverb zones, so ApplyReverbZone only affects
		// effects started with useReverb.
		_audioSourceForBgm = GetComponent<AudioSource>();
		_audioSourceForBgm.bypassReverbZones = true;
		_audioSourceForEnv = gameObject.AddComponent<AudioSource>();
		_audioSourceForEnv.bypassReverbZones = true;
		_audioSourceForUISound = gameObject.AddComponent<AudioSource>();
		_audioSourceForUISound.bypassReverbZones = true;
		// Base volume stays 1 because each UI clip's volume is passed to PlayOneShot. The loop
		// source instead gets its volume set on every looping play.
		_audioSourceForUISound.volume = 1.0f;
		_audioSourceForUISoundLoop = gameObject.AddComponent<AudioSource>();
		_audioSourceForUISoundLoop.bypassReverbZones = true;

		// Dictionary.Add throws ArgumentException on a repeated name, so names in bgmInfos and
		// envInfos must be unique or Awake stops here.
		for(int i=0; i<bgmInfos.Count; ++i)
		{
			BgmInfo bgmInfo = bgmInfos[i];
			_cachedBgmInfos.Add(bgmInfo.name, bgmInfo);
		}
		
		for(int i=0; i<envInfos.Count; ++i)
		{
			BgmInfo envInfo = envInfos[i];
			_cachedEnvInfos.Add(envInfo.name, envInfo);
		}

		// Ten sources are prewarmed so the first effects need no new GameObjects.
		// GetCachedAudioSource grows the pool beyond this when needed.
		for(int i=0; i<10; ++i)
		{
			_cachedSfxObjects.Add(CreateAudioSourceForCache("cachedSfx"));
		}

		// UI clips load eagerly only without a GameManager or when bundle sound is off. Otherwise
		// InitUISoundResources must be called later, or PlayUISound loads each clip on first use.
		if(null == GameManager.instance || !GameManager.instance.useBundleSound) InitUISoundResources ();
	}

	/// <summary>
	/// Runs at most once, guarded by _bInitUISound. Each clip is loaded synchronously by path. For
	/// a duplicate name the first entry stays in the cache. An entry whose load returns null is
	/// still cached, and PlayUISound then skips it silently.
	/// </summary>
	public void InitUISoundResources()
	{
		if (_bInitUISound)
			return;

		_bInitUISound = true;

		for(int i=0; i<uiSoundInfos.Count; ++i)
		{
			UISoundInfo uiSoundInfo = uiSoundInfos[i];
			uiSoundInfo.clip = jRes.LoadData <AudioClip> (uiSoundInfo.path);
			
			if(!_cachedUISoundInfos.ContainsKey(uiSoundInfo.name))
			{
				_cachedUISoundInfos.Add(uiSoundInfo.name, uiSoundInfo);
			}
		}
	}

	/// <summary>
	/// LateUpdate runs after all Update calls, so active effects follow their target's position for
	/// the current frame. Inactive sources, and active ones without a target, are left where they
	/// are.
	/// </summary>
	void LateUpdate()
	{
		for(int i=0; i<_cachedSfxObjects.Count; ++i)
		{
			SfxSourceObject sfxSourceObj = _cachedSfxObjects[i];
			if(sfxSourceObj.audio.gameObject.activeInHierarchy && null != sfxSourceObj.followTarget)
				sfxSourceObj.audio.transform.position = sfxSourceObj.followTarget.position;
		}
	}

	void OnDestroy()
	{
		_audioSourceForBgm = null;
		_audioSourceForEnv = null;
		_audioSourceForUISound = null;
		_audioSourceForUISoundLoop = null;
	}
	
	//---------------------------------------------------------------------------------------------------
	// public SAVE
	//---------------------------------------------------------------------------------------------------
	public void SavePrefOnBgm(bool _isOn) 		{ PlayerPrefs.SetInt(KEY_ON_BGM, _isOn ? 1 : 0); }
	public void SavePrefOnSfx(bool _isOn) 		{ PlayerPrefs.SetInt(KEY_ON_SFX, _isOn ? 1 : 0); }
	public void SavePrefOnVoice(bool _isOn) 	{ PlayerPrefs.SetInt(KEY_ON_VOICE, _isOn ? 1 : 0); }

	public void SavePrefVolumeBgm(float _value)		{ PlayerPrefs.SetFloat(KEY_VOLUME_GLOBAL_BGM, _value); }
	public void SavePrefVolumeSfx(float _value)		{ PlayerPrefs.SetFloat(KEY_VOLUME_GLOBAL_SFX, _value); }
	public void SavePrefVolumeVoice(float _value)	{ PlayerPrefs.SetFloat(KEY_VOLUME_GLOBAL_VOICE, _value); }

	
	//---------------------------------------------------------------------------------------------------
	// public LOAD
	//---------------------------------------------------------------------------------------------------
	public void LoadPrefOnBgm()
	{
		// Only a stored 1 means on. A missing key reads as on, and any other stored number reads
		// as off.
		onBgm = (1 == PlayerPrefs.GetInt(KEY_ON_BGM, 1));
	}

	public void LoadPrefOnSfx()
	{
		onSfx = (1 == PlayerPrefs.GetInt(KEY_ON_SFX, 1));
	}
	
	public void LoadPrefOnVoice()
	{
		onVoice = (1 == PlayerPrefs.GetInt(KEY_ON_VOICE, 1));
	}
	
	public void LoadPrefVolumeBgm()
	{
		// Assigns through the property, so sources already playing are rescaled to the stored
		// volume.
		volumeGlobalBgm = PlayerPrefs.GetFloat(KEY_VOLUME_GLOBAL_BGM, 1.0f);
	}
	
	public void LoadPrefVolumeSfx()
	{
		volumeGlobalSfx = PlayerPrefs.GetFloat(KEY_VOLUME_GLOBAL_SFX, 1.0f);
	}
	
	public void LoadPrefVolumeVoice()
	{
		volumeGlobalVoice = PlayerPrefs.GetFloat(KEY_VOLUME_GLOBAL_VOICE, 1.0f);
	}

	
	//---------------------------------------------------------------------------------------------------
	// public
	//---------------------------------------------------------------------------------------------------
	public void PlayBGMMinigame()
	{
		PlayDefinedBgm("BGM_MiniGame");
    }

	public void PlayBGMTitle()
	{
		PlayDefinedBgm("BGM_Title");
	}
	
	/// <summary>
	/// Uses the default village music and ambient unless GeneralSetting supplies both event
	/// strings. Each string must have at least four comma-separated fields: field 0 is a time
	/// parsed with ko-KR culture, and fields 2 and 3 are a BGM name and an ambient name. For
	/// example, with start "S,_,BGM_X,AMB_X" and end "E,_,BGM_Y,AMB_Y", a server time between S and
	/// E plays BGM_X with AMB_X, and any other time plays BGM_Y with AMB_Y. DateTime.Parse throws
	/// if field 0 cannot be parsed.
	/// </summary>
	public void PlayBGMVillage(bool playAmb = true)
	{
		string bgm	= "BGM_Village";
		string amb	= "Sound_AMB_001";

		GeneralSetting GeneralTable = TableManager.instance.GetTable<GeneralSetting>();
        if (!string.IsNullOrEmpty(GeneralTable.EventChangeSceneStartTime) && !string.IsNullOrEmpty(GeneralTable.EventChangeSceneEndTime))
		{
            string[] EventChangeSceneStartTime = GeneralTable.EventChangeSceneStartTime.Split(',');
            string[] EventChangeSceneEndTime = GeneralTable.EventChangeSceneEndTime.Split(',');

            if (EventChangeSceneStartTime.Length < 4 || EventChangeSceneEndTime.Length < 4)
            {
                GLog.Debug.LogError("EventChangeScene 시간 설정에 오류가 있음");
            }
            else
            {
                System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("ko-KR");
                string strStartTime = EventChangeSceneStartTime[0];
                DateTime eventTimeStart = DateTime.Parse(strStartTime, culture);

                string strEndTime = EventChangeSceneEndTime[0];
                DateTime eventTimeEnd = DateTime.Parse(strEndTime, culture);

                DateTime serverTime = TimerManager.instance.GetServerTime();
                if (serverTime >= eventTimeStart && serverTime <= eventTimeEnd)
                {
                    bgm = EventChangeSceneStartTime[2];
                    amb = EventChangeSceneStartTime[3];
                }
                else
                {
                    bgm = EventChangeSceneEndTime[2];
                    amb = EventChangeSceneEndTime[3];
                }
            }
		}

		// With playAmb false the empty name reaches PlayEnv, which stops the ambient track.
		PlayDefinedBgm(bgm, playAmb ? amb : string.Empty);
    }
	
	public void PlayBGMCreateCharacter()
	{
		PlayDefinedBgm("M3_04_CreateCharacter");
	}
	
	public void PlayBGMGacha()
	{
		PlayDefinedBgm("BGM_Gacha");
	}
	
	public void PlayBGMProlog()
	{
		PlayDefinedBgm("M4_BGM_Battle_A02");
	}

    /// 승리 브금을 재생한다.
    /// 승리브금은 'AudioSource'내 'Loop'기능을 사용하지 않음.
    /// 따라서, 'PlayDefinedBgm' 메소드의 'bool loop' 파라메터 value 값은 기본적으로 'true'가 들어가는 상황인데,
    /// 그 기본 상황에서는 브금 사운드가 끝나면 자동반복 재생이 되는 상황임.
    /// 그런데, 승리 브금은 'Loop'처리 되지 않아야 하므로 잠깐 사용하는 
    /// 'PlayDefinedBgm' 'bool loop' 파라메터 value에 'false'값을 넣어줌.
    /// 이후에 다시 'loop' 파라메터 값을 'true'로 바꿔주어 승리 브금 사용 후에도,
    /// 다른 브금은 정상적으로 'Loop'기능을 사용할 수 있게끔 만듬.
	public void PlayBGMVictory()
	{
        // Passing the empty ambient name also stops any ambient track.
        PlayDefinedBgm("BGM_Victory",string.Empty ,false);
	}
	
	public void PlayBGMLast()
	{
        // Both lastPlayingDefinedBgm and lastPlayingDefinedEnv must already be set. If the music
        // name matches the current track, only the ambient call has an effect.
        PlayDefinedBgm(lastPlayingDefinedBgm.name , lastPlayingDefinedEnv.name);
	}

	private bool IsEmbeddedBGM(string bgm) {
		return _EmbeddedBGM.Contains(bgm);
	}
	
	/// <summary>
	/// Music restarts only when no defined track is current or the name differs; the same name
	/// keeps playing. An unknown name logs and returns before PlayEnv, so the ambient track is
	/// unchanged. Otherwise PlayEnv always runs, and the default "" stops the ambient track. For
	/// example, calling PlayDefinedBgm("BGM_Title") twice leaves the music running and stops the
	/// ambient track.
	/// </summary>
	public void PlayDefinedBgm(string bgm, string amb = "", bool loop = true)
	{
		if (string.IsNullOrEmpty(bgm))
		{
			GLog.Debug.LogError("BGM Name is null or empty.");
			return;
		}
        if (_currentPlayingBgm == null || (_currentPlayingBgm.name != bgm)) {
            BgmInfo bgmInfo;
            if (!_cachedBgmInfos.TryGetValue(bgm, out bgmInfo))
            {
                GLog.Debug.LogError("[BGM] " + bgm + " is not found!");
                return;
            }

			_currentPlayingBgm = lastPlayingDefinedBgm = bgmInfo;
			if (onBgm)
			{
				bool embeddedBGM = IsEmbeddedBGM(bgm);
				StartCoroutine (CrtPlayBgm (bgmInfo.path, bgmInfo.volume, 0.0f, embeddedBGM, loop));
			}
        }
        PlayEnv(amb);
	}

	/// <summary>
	/// Plays a raw path that is looping and not treated as embedded. Clearing _currentPlayingBgm
	/// means the volumeGlobalBgm setter will not rescale it, IsPlayingBgm reports false, and the
	/// next PlayDefinedBgm always restarts.
	/// </summary>
	public void PlayBgm(string path, float volume, float delay, bool stopAmb = false)
	{
		if(!onBgm) return;

		_currentPlayingBgm = null;
		StartCoroutine(CrtPlayBgm(path, volume, delay, false, true));

		if(stopAmb) PlayEnv(string.Empty);
	}

	/// <summary>
	/// Returns string.Empty for an empty name or a name missing from the cache, so callers test for
	/// empty rather than null.
	/// </summary>
	public string GetBgmPath(string bgm)
	{
		if (string.IsNullOrEmpty(bgm))
			return string.Empty;

		BgmInfo bgmInfo;
		if (!_cachedBgmInfos.TryGetValue(bgm, out bgmInfo))
		{
			return string.Empty;
		}

		return bgmInfo.path;
	}

	/// <summary>
	/// Searches the envInfos list directly, not the cache. The first entry with a matching name
	/// wins.
	/// </summary>
	public string GetAmbPath(string amb)
	{
		if (!string.IsNullOrEmpty(amb))
		{
			BgmInfo bgmInfo = envInfos.Find(x => amb == x.name);
			if (bgmInfo != null)
				return bgmInfo.path;
		}
		return string.Empty;
	}

	IEnumerator CrtPlayBgm(string path, float volume, float delay, bool isSoundEmbedded, bool loop)
	{
		// The path is recorded first, so a request started later overwrites it and this coroutine
		// gives way at the checks below.
		_lastBGMPath = path;

		// An existing clip is faded to zero over one second, then stopped and cleared by CrtFade.
		// A coroutine that arrives while another is fading only waits for that fade to end.
		if(null != _audioSourceForBgm.clip)
		{
			if(!_isFadingBGM)
			{
				_isFadingBGM = true;
				yield return CrtFade(_audioSourceForBgm, 0.0f, 1.0f, true);
				_isFadingBGM = false;
			}
			else
			{
				yield return new WaitWhile(() => _isFadingBGM);
			}
		}

		ABDownloader.LoadAssetCompleteListener<AudioClip> actPlayBgm = (audioClip) =>
		{
			if(null == audioClip)
			{
				GLog.Debug.LogError("[BGM] loading failed - " + path);
				return;
			}
			
			// Drops a clip that finished loading after a newer request took over.
			if(_lastBGMPath != path) // add code 2013.06.07
				return;

				// The global volume is read at the moment the clip starts, so a setter change made
				// during loading is still respected.
				_audioSourceForBgm.volume = volume * volumeGlobalBgm;
				_audioSourceForBgm.clip = audioClip;
				_audioSourceForBgm.loop = loop;
				_audioSourceForBgm.PlayDelayed(delay);

			if(GameManager.instance.useBundleSound) {
				ABDownloader.Instance.FindUnloadAssetBundle(path);
			}
		};

		// Stops before loading if a newer request arrived during the fade.
		if(_lastBGMPath != path) // add code 2013.06.07
			yield break;

		// Embedded tracks skip this bundle branch. When jRes.allowUseBundle is false, the callback
		// receives null and only logs a failure. Both branches wait on LoadDataAsync and then
		// fetch the clip with LoadData.
		if(GameManager.instance.useBundleSound && !isSoundEmbedded)
		{
			GLog.Debug.Log("BGM Download: " + path);

			if(jRes.allowUseBundle) {
				yield return jRes.LoadDataAsync<AudioClip> (path, "None");
				AudioClip clip = jRes.LoadData <AudioClip> (path, "None");
				actPlayBgm(clip);					/* 새로운 에셋번들 클래스 사용 */
			} else {
				actPlayBgm(null);
			}
		}
		else
		{
			yield return jRes.LoadDataAsync<AudioClip> (path, "None");
			AudioClip audioClip = jRes.LoadData <AudioClip> (path, "None");
			actPlayBgm(audioClip);
		}

		// Runs after the callback has assigned the clip to the source, or skipped it.
		jRes.FreeData(path, "None");
	}

	
	
	/// <summary>
	/// Does not pause playback. It fades music and ambient over one second to a quarter of their
	/// normal volume, or back to normal. For example, track volume 0.5 with global 0.8 fades to 0.1
	/// on pause and back to 0.4 on resume. Nothing happens unless a defined music track is current.
	/// </summary>
	public void PauseBgm(bool pause)
	{
		if (_currentPlayingBgm != null)
		{
			if(null != _audioSourceForBgm.clip)
			{
				if(pause)
				{
					StartCoroutine(CrtFade(_audioSourceForBgm, _currentPlayingBgm.volume * volumeGlobalBgm * 0.25f, 1.0f, false));
				}
				else
				{
					StartCoroutine(CrtFade(_audioSourceForBgm, _currentPlayingBgm.volume * volumeGlobalBgm, 1.0f, false));
				}
			}
			
			if(null != _audioSourceForEnv.clip)
			{
				if(pause)
				{
					StartCoroutine(CrtFade(_audioSourceForEnv, _currentPlayingEnv.volume * volumeGlobalBgm * 0.25f, 1.0f, false));
				}
				else
				{
					StartCoroutine(CrtFade(_audioSourceForEnv, _currentPlayingEnv.volume * volumeGlobalBgm, 1.0f, false));
				}
			}
		}
	}
	
	/// <summary>
	/// The current track is cleared at once; the source fades over one second before it is stopped
	/// and its clip cleared.
	/// </summary>
	public void StopBgm(bool stopEnv = true)
	{
		_currentPlayingBgm = null;
		
		StartCoroutine(CrtFade(_audioSourceForBgm, 0.0f, 1.0f, true));
		if(stopEnv)
			StopEnv();
	}	
	
	public void StopEnv()
	{
		_currentPlayingEnv = null;		
		StartCoroutine(CrtFade(_audioSourceForEnv, 0.0f, 1.0f, true));
	}
	
	/// <summary>
	/// Moves the volume linearly from its starting value to toVolume over fadeTime, because
	/// remainTime/fadeTime falls from 1 to 0. For example, fading from 0.6 to 0 over 1 s gives 0.45
	/// after 0.25 s. The loop ends once the volume passes the target, then the volume snaps to the
	/// exact target. When the source has no clip, nothing happens, including no Stop.
	/// </summary>
	IEnumerator CrtFade(AudioSource audio, float toVolume, float fadeTime, bool isStop)
	{
		if(null != audio.clip)
		{
			float remainTime = fadeTime;
			float currVolume = audio.volume;
			if(currVolume < toVolume)
			{
				while(audio.volume < toVolume)
				{
					remainTime -= Time.deltaTime;
					
					audio.volume = toVolume + (currVolume - toVolume) * (remainTime / fadeTime);
					
					yield return null;
				}
			}
			else
			{
				while(audio.volume > toVolume)
				{
					remainTime -= Time.deltaTime;
					
					audio.volume = toVolume + (currVolume - toVolume) * (remainTime / fadeTime);
					
					yield return null;
				}
			}
			
			audio.volume = toVolume;
			
			// Clearing the clip also makes the next CrtPlayBgm or CrtPlayEnv skip its own
			// fade-out.
			if(isStop)
			{
				audio.Stop();
				audio.clip = null;
			}
		}
	}

	/// <summary>
	/// Reflects only tracks started through PlayDefinedBgm; a clip started by PlayBgm reports
	/// false.
	/// </summary>
	public bool IsPlayingBgm()
	{
		return (null != _currentPlayingBgm);
	}

	///------
	void PlayEnv(string amb)
	{
		GLog.Debug.Log("[[[PlayEnv]]] " + amb);
		
		if(string.Empty == amb)
		{
			StopEnv();
		}
		else
		{
			BgmInfo envInfo = envInfos.Find(x => amb == x.name);
			if(null != envInfo)
			{
				if(_currentPlayingEnv == null || _currentPlayingEnv.name != envInfo.name)
				{
					if(_cachedEnvInfos.ContainsKey(envInfo.name))
					{
						_currentPlayingEnv = lastPlayingDefinedEnv = envInfo;
						StartCoroutine (CrtPlayEnv(envInfo.path, envInfo.volume, 0.0f));
					}
					else
					{
						_currentPlayingEnv = lastPlayingDefinedEnv = null;
						StartCoroutine(CrtFade(_audioSourceForEnv, 0.0f, 1.0f, true));
					}
				}
			}
			else
			{
				_currentPlayingEnv = lastPlayingDefinedEnv = null;
				StartCoroutine(CrtFade(_audioSourceForEnv, 0.0f, 1.0f, true));
			}
		}
	}

	/// <summary>
	/// Fades out any current ambient clip and then starts the new one, always looping. Unlike
	/// CrtPlayBgm it has no _lastBGMPath check, so each request whose clip loads starts it. The
	/// non-bundle branch loads synchronously.
	/// </summary>
	IEnumerator CrtPlayEnv(string path, float volume, float delay)
	{
		if(null != _audioSourceForEnv.clip)
		{
			yield return CrtFade(_audioSourceForEnv, 0.0f, 1.0f, true);
		}
		ABDownloader.LoadAssetCompleteListener<AudioClip> actPlayEnv = (audioClip) =>
		{
			if(null == audioClip)
			{
				GLog.Debug.LogError("[BGM] loading failed - " + path);
				return;
			}

			_audioSourceForEnv.volume = volume * volumeGlobalBgm;
			_audioSourceForEnv.clip = audioClip;
			_audioSourceForEnv.loop = true;
			_audioSourceForEnv.PlayDelayed(delay);

			if(GameManager.instance.useBundleSound) {
				ABDownloader.Instance.FindUnloadAssetBundle(path);
			}
		};
		
		if(GameManager.instance.useBundleSound)
		{
			yield return jRes.LoadDataAsync<AudioClip> (path, "None");
			AudioClip audioClip = jRes.LoadData <AudioClip> (path, "None");
			actPlayEnv(audioClip);						/* 새로운 에셋번들 클래스 사용 */
		}
		else
		{
			AudioClip audioClip = jRes.LoadData <AudioClip> (path, "None");		/* 구 에셋번들 클래스 사용 */
			actPlayEnv(audioClip);
		}

		jRes.FreeData(path, "None");
	}

    ///------
    public void ApplyReverbZone(string sceneName)
    {
        GLog.Debug.Log("[[[ApplyReverbZone]]] " + sceneName);

        ReverbInfo reverbInfo = reverbInfos.Find(x => sceneName.Contains(x.sceneName) && x.useReverb);
        if (reverbInfo != null)
        {
            GameObject gameObject = GameObject.Find("Scene_Setting");
            AudioReverbZone reverbZone = gameObject.GetComponent<AudioReverbZone>();
            if (null == reverbZone)
                reverbZone = gameObject.AddComponent<AudioReverbZone>();
            reverbZone.minDistance = 200;
            reverbZone.reverbPreset = AudioReverbPreset.User;
            reverbZone.room = reverbInfo.room;
        }
    }

    /// <summary>
    /// UISound play
    /// </summary>
    public void PlayUISound(string soundName, bool loop = false)
	{
		if(!onSfx || string.IsNullOrEmpty(soundName)) 
			return;
	
		UISoundInfo uiSoundInfo;
		if(_cachedUISoundInfos.TryGetValue(soundName, out uiSoundInfo))	// 캐시에 있음
		{
			if(null != uiSoundInfo.clip)
			{
				if(loop)
				{
					_audioSourceForUISoundLoop.Stop();

					_audioSourceForUISoundLoop.volume = uiSoundInfo.volume * volumeGlobalSfx;
					_audioSourceForUISoundLoop.clip = uiSoundInfo.clip;
					_audioSourceForUISoundLoop.loop = true;
					_audioSourceForUISoundLoop.Play();

					_loopSoundPlayTime = 0.0f;
					StartCoroutine(CrtStopUISoundLoop());
				}
				else
				{
					if(!_playingUISoundAudioClip.Contains(uiSoundInfo.clip))
					{
						_audioSourceForUISound.PlayOneShot(uiSoundInfo.clip, uiSoundInfo.volume * volumeGlobalSfx);
						StartCoroutine(CheckStopUISound(uiSoundInfo.clip));
					}
				}
			}
		}
		else	// 캐시에 없다
		{
			// 초기화 되야 하는 정보가 초기화 되기 전에 호출되는 경우가 드문드문 있음
			// 초기화 되지 않은 정보는 수정하고, 수정 됐는지 체크해서 다시 시도해 줌
			if(!GameManager.instance.IsInitialized())
			{
				UISoundInfo foundInfo = uiSoundInfos.Find(x => x.name == soundName);
				if(foundInfo != null)
				{
					// ABDownloader 초기화 체크
					if(!GameManager.instance.IsDoneInitializeABDownloader())
						return;
					// 번들에서 로드해야 하는거면 번들 체크
					var assetbundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(foundInfo.path);
					if(!string.IsNullOrEmpty(assetbundleName) && !ABDownloader.Instance.IsBundleInCache(assetbundleName))
						return;
				}
			}

			ABDownloader.LoadAssetCompleteListener<AudioClip> actPlayUISound = null;
			actPlayUISound = (clip) =>
			{
				if(null == clip)
				{
					GLog.Debug.LogError("[UISound] loading failed - " + soundName);
					return;
				}
				
				// The lambda captures the uiSoundInfo variable itself, so it sees the entry
				// assigned by the Find below, not the null left by TryGetValue.
				uiSoundInfo.clip = clip;

				if(_cachedUISoundInfos.ContainsKey(uiSoundInfo.name))
				{
					_cachedUISoundInfos[uiSoundInfo.name] = uiSoundInfo;
				}
				else
				{
					_cachedUISoundInfos.Add(uiSoundInfo.name, uiSoundInfo);
				}

				// re-play
				PlayUISound(soundName, false);

				if(GameManager.instance.useBundleSound) {
					ABDownloader.Instance.FindUnloadAssetBundle(uiSoundInfo.path);
				}
			};

			if(GameManager.instance.useBundleSound)
			{
				uiSoundInfo = uiSoundInfos.Find(x => x.name == soundName);
				if(uiSoundInfo != null)
				{
					ABDownloader.Instance.LoadAssetAsync(uiSoundInfo.path, actPlayUISound, true);
				}
			}
			else
			{
				uiSoundInfo = uiSoundInfos.Find(x => x.name == soundName);
				// This branch loads by soundName rather than by the entry's path, and runs the
				// callback only when both the clip and the entry exist.
				AudioClip clip = jRes.LoadData_Sound <AudioClip> (soundName);
				if(null != clip && uiSoundInfo != null)
				{
					actPlayUISound(clip);
				}
			}
		}
	}

	/// <summary>
	/// Blocks a clip for the shorter of the gap and its length. For example, a 0.05 s clip is
	/// blocked for 0.05 s and a 2 s clip for 0.1 s.
	/// </summary>
	IEnumerator CheckStopUISound(AudioClip uiSoundAudioClip)
	{
		_playingUISoundAudioClip.Add(uiSoundAudioClip);

		if(_uiSoundPlayGapMin < uiSoundAudioClip.length)
		{
			yield return new WaitForSeconds(_uiSoundPlayGapMin);
			_playingUISoundAudioClip.Remove(uiSoundAudioClip);
		}
		else
		{
			yield return new WaitForSeconds(uiSoundAudioClip.length);
			_playingUISoundAudioClip.Remove(uiSoundAudioClip);
		}
	}
	
	/// <summary>
	/// Caps a looping UI sound at 20 s of accumulated frame time.
	/// </summary>
	IEnumerator CrtStopUISoundLoop()
	{
		while(20.0f > _loopSoundPlayTime)
		{
			_loopSoundPlayTime += Time.deltaTime;
			
			yield return null;
		}
		
		StopUISoundLoop();
	}

	public void StopUISoundLoop()
	{
		if(_audioSourceForUISoundLoop.isPlaying)
			_audioSourceForUISoundLoop.Stop();
	}

	/// <summary>
	/// Stops every one-shot on the UI source. Clips in the throttle list stay blocked until their
	/// coroutines remove them.
	/// </summary>
	public void StopUISound()
	{
		_audioSourceForUISound.Stop();
	}

	/// <summary>
	/// UISound play
	/// </summary>
	public void PlayUISound(string soundName, float volume)
	{
		if(!onVoice || string.IsNullOrEmpty(soundName)) 
			return;
		
		AudioClip clip = jRes.LoadData_Default<AudioClip>(soundName);
		if(null == clip)
		{
			return;
		}
		
		_audioSourceForUISound.PlayOneShot(clip, volume * volumeGlobalSfx);
	}
	
	/// <summary>
	/// The voice source is created on first use with base volume 1; each line's volume is its
	/// argument times volumeGlobalVoice. Because PlayOneShot is used, lines can overlap.
	/// </summary>
	public void PlayVoiceSound(string soundName, float volume)
	{
		if(!onVoice || string.IsNullOrEmpty(soundName)) 
			return;
		
		AudioClip clip = jRes.LoadData_Default<AudioClip>(soundName);
		if(null == clip)
		{
			return;
		}

		if(null == _audioSourceForVoice)
		{
			_audioSourceForVoice = gameObject.AddComponent<AudioSource>();
			_audioSourceForVoice.bypassReverbZones = true;
			_audioSourceForVoice.volume = 1.0f;
		}

		_audioSourceForVoice.PlayOneShot(clip, volume * volumeGlobalVoice);
	}

	/// <summary>
	/// Does nothing before the first voice line has created the source.
	/// </summary>
	public void StopVoiceSound()
	{
		if(null == _audioSourceForVoice)
		{
			return;
		}
		
		_audioSourceForVoice.Stop();
		_audioSourceForVoice.clip = null;
	}
	private AudioSource _audioSourceForVoice;

	/// <summary>
	/// Each class gets one inactive 2D source on first use. A clip is loaded only while the source
	/// has none, and nothing here clears it, so later calls for the same class replay the clip
	/// loaded first whatever soundName is passed.
	/// </summary>
	public void PlayCharacterSound(CharacterClassType inClass, string soundName)
	{
		if(string.IsNullOrEmpty(soundName)) 
			return;
		
		if(!_audioSourceForCharacter.ContainsKey(inClass))
		{
			GameObject soundObject = new GameObject();
			AudioSource audio = soundObject.AddComponent<AudioSource>();
			audio.transform.parent = transform;
			audio.gameObject.name = "character_"+inClass;
			audio.spatialBlend = 0.0f;
			audio.spread = 0;	// 0.0f
			audio.bypassReverbZones = true;
			audio.gameObject.SetActive(false);

			_audioSourceForCharacter.Add(inClass, audio);
		}

		if(null == _audioSourceForCharacter[inClass].clip)
		{
			AudioClip clip = jRes.LoadData_Sound<AudioClip>(soundName);
			if(null == clip)
			{
				return;
			}
			
			_audioSourceForCharacter[inClass].clip = clip;
		}
		
		_audioSourceForCharacter[inClass].gameObject.SetActive(true);
		// Volume is the global voice volume alone, with no per-sound factor.
		_audioSourceForCharacter[inClass].volume = volumeGlobalVoice;
		_audioSourceForCharacter[inClass].Play();

		StartCoroutine(CrtStopCharacterSound(inClass));
	}

	/// <summary>
	/// Waits the clip length plus 0.1 s, then stops and deactivates the source. Without a source or
	/// clip it stops at once.
	/// </summary>
	IEnumerator CrtStopCharacterSound(CharacterClassType inClass)
	{
		AudioSource audio = null;
		if(_audioSourceForCharacter.TryGetValue(inClass, out audio))
		{
			if(null != audio && null != audio.clip)
			{
				yield return new WaitForSeconds(audio.clip.length + 0.1f);
			}
		}

		StopCharacterSound(inClass);
	}

	/// <summary>
	/// Stops and deactivates the source but keeps its clip.
	/// </summary>
	public void StopCharacterSound(CharacterClassType inClass)
	{
		if(null == _audioSourceForCharacter)
			return;

		AudioSource audio = null;
		if(_audioSourceForCharacter.TryGetValue(inClass, out audio))
		{
			if(null != audio)
			{
				if(audio.isPlaying)
					audio.Stop();
				audio.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Village uses linear rolloff over 15 units; elsewhere logarithmic over 30. Values are applied
    /// to pooled sources at checkout, so effects already playing keep the old settings.
    /// </summary>
    public void Set3DSoundVariables(bool isVillage)
    {
        if (isVillage)
        {
            _maxDistance = 15f;
            _audioRolloffMode = AudioRolloffMode.Linear;
        }
        else
        {
            _maxDistance = 30f;
            _audioRolloffMode = AudioRolloffMode.Logarithmic;
        }
    }

	/// <summary>
	/// A null clip, or one still in its throttle window, plays nothing. A followTarget is stored
	/// only when one is given.
	/// </summary>
	public void PlayClipAtTransform(AudioClip clip, Transform followTarget, float volume, bool play2D = false, bool useReverb = false)
	{
		if(!onSfx)
			return;
		
		if(null == clip || _playingSfxAudioClip.Contains(clip))
			return;
		
		SfxSourceObject sfxSourceObj = GetCachedAudioSource();
		AudioSource audioSource = sfxSourceObj.audio;
		if(null != followTarget)
		{
			sfxSourceObj.followTarget = followTarget;
			audioSource.transform.position = followTarget.position;
		}
		audioSource.gameObject.SetActive(true);
		audioSource.clip = clip;
		audioSource.volume = volume * volumeGlobalSfx;
		// 0 plays the clip as 2D and 1 as fully 3D. Doppler is turned off so a moving follow
		// target does not shift pitch.
		audioSource.spatialBlend = (play2D) ? 0.0f : 1.0f;
		audioSource.dopplerLevel = 0.0f;
        audioSource.bypassReverbZones = (useReverb == false);

		audioSource.Play();

		StartCoroutine(CheckStopSfx(sfxSourceObj));
	}
	
	/// <summary>
	/// Same as the clip overload, but the clip is loaded by path. When rolloff is not Linear,
	/// volume is scaled once by Squad_Battle_Sound if the defender, or else the attacker, is
	/// COMRADE. For example, volume 1.0 with a factor of 0.5 becomes 0.5 before the global SFX
	/// multiply.
	/// </summary>
	public void PlayClipAtTransform(string path, Transform followTarget, float volume, CharacterControllerType atkControlType, CharacterControllerType defControlType, bool play2D = false, bool useReverb = false)
	{
		if(!onSfx)
			return;

		AudioClip clip;
		clip = jRes.LoadData_Sound <AudioClip> (path);

		if(null == clip || _playingSfxAudioClip.Contains(clip))
			return;
		  		
		if(_audioRolloffMode != AudioRolloffMode.Linear)
		{
			if(defControlType == CharacterControllerType.COMRADE)
			{
				volume *= GameManager.instance.gameSetupTable.Squad_Battle_Sound;  
			}
			else if(atkControlType == CharacterControllerType.COMRADE)
			{
				volume *= GameManager.instance.gameSetupTable.Squad_Battle_Sound;
			}
		}

		SfxSourceObject sfxSourceObj = GetCachedAudioSource();
		AudioSource audioSource = sfxSourceObj.audio;
		if(null != followTarget)
		{
			sfxSourceObj.followTarget = followTarget;
			audioSource.transform.position = followTarget.position;
		}
		audioSource.gameObject.SetActive(true);
		audioSource.clip = clip;
		audioSource.volume = volume * volumeGlobalSfx;
		audioSource.spatialBlend = (play2D) ? 0.0f : 1.0f;
		audioSource.dopplerLevel = 0.0f;
        audioSource.bypassReverbZones = (useReverb == false);
				
		audioSource.Play();

		StartCoroutine(CheckStopSfx(sfxSourceObj));
	}
	
	/// <summary>
	/// Plays at a fixed point, clearing any follow target. It does not check the throttle list, but
	/// CheckStopSfx still adds the clip. It leaves spatialBlend, dopplerLevel and reverb bypass as
	/// the source's previous use set them; a fresh source is 3D and bypasses reverb.
	/// </summary>
	public void PlayClipAtPosition(string path, Vector3 position, float volume)
	{
		if(!onSfx)
			return;
		
		AudioClip clip = jRes.LoadData <AudioClip> (path);
		if(null == clip)
			return;
		
		SfxSourceObject sfxSourceObj = GetCachedAudioSource();
		AudioSource audioSource = sfxSourceObj.audio;
		sfxSourceObj.followTarget = null;
		audioSource.transform.position = position;
		audioSource.gameObject.SetActive(true);
		audioSource.clip = clip;
		audioSource.volume = volume * volumeGlobalSfx;
		
		audioSource.Play();

		StartCoroutine(CheckStopSfx(sfxSourceObj));
	}

	/// <summary>
	/// A source counts as free when its GameObject is inactive. The returned source is still
	/// inactive; the caller activates it, which marks it busy until CheckStopSfx deactivates it.
	/// When all are busy, a new source is created and added, so the pool only grows.
	/// </summary>
	private SfxSourceObject GetCachedAudioSource()
	{
		int count = _cachedSfxObjects.Count;
		for(int i=0; i<count; ++i)
		{
			if(false == _cachedSfxObjects[i].audio.gameObject.activeSelf)
			{
				_cachedSfxObjects[i].audio.rolloffMode  = _audioRolloffMode;
				_cachedSfxObjects[i].audio.maxDistance = _maxDistance;
				return _cachedSfxObjects[i];
			}
		}
		
		SfxSourceObject retObj = CreateAudioSourceForCache("new-cachedSfx");
        retObj.audio.rolloffMode = _audioRolloffMode;
        retObj.audio.maxDistance = _maxDistance;
        _cachedSfxObjects.Add(retObj);
		
		return retObj;
	}
	
	/// <summary>
	/// Builds an inactive child source with full 3D blend, zero spread, min distance 5 and reverb
	/// bypass on. GetCachedAudioSource sets rolloff and max distance later.
	/// </summary>
	private SfxSourceObject CreateAudioSourceForCache(string name)
	{
		GameObject soundObject = new GameObject();
		AudioSource audio = soundObject.AddComponent<AudioSource>();
		audio.transform.parent = transform;
		audio.gameObject.name = name;
		audio.spatialBlend = 1.0f;
		audio.spread = 0.0f;
		audio.minDistance = 5;
		audio.bypassReverbZones = true;
		audio.gameObject.SetActive(false);
		
		return new SfxSourceObject(audio, null);
    }

	/// <summary>
	/// Adds the clip to the throttle list, then returns the source to the pool after the clip's
	/// length. A clip longer than the gap is released from the list after the gap, and the
	/// coroutine then waits the remainder; a shorter clip stays listed for its whole length. For
	/// example, a 1.5 s clip is blocked for 0.1 s and the source is freed at 1.5 s. The caller must
	/// have set the clip.
	/// </summary>
	public IEnumerator CheckStopSfx(SfxSourceObject sfxSourceObj)
	{
		AudioSource audioSource = sfxSourceObj.audio;
		
		_playingSfxAudioClip.Add(audioSource.clip);

		if(_sfxPlayGapMin < audioSource.clip.length)
		{
			yield return new WaitForSeconds(_sfxPlayGapMin);
			_playingSfxAudioClip.Remove(audioSource.clip);

			if(null != audioSource && null != audioSource.clip)
			{
				yield return new WaitForSeconds(audioSource.clip.length - _sfxPlayGapMin);
			}
		}
		else
		{
			if(null != audioSource && null != audioSource.clip)
			{
				yield return new WaitForSeconds(audioSource.clip.length);
			}
			
			_playingSfxAudioClip.Remove(audioSource.clip);
		}

		if(null != audioSource)
		{
			audioSource.Stop();

			audioSource.clip = null;
			audioSource.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Plays on the caller's source, throttled by clip name rather than clip reference, and scaled
	/// by the global SFX volume.
	/// </summary>
	public void PlayOneShot(AudioSource audioSource, AudioClip audioClip, float volume)
	{
		if(	null != audioSource && null != audioClip && !_playingAudioClipNames.Contains(audioClip.name))
		{
			audioSource.PlayOneShot(audioClip, volume * volumeGlobalSfx);
			StartCoroutine(CheckStopPlayOneShot(audioClip));
		}
	}
	
	private IEnumerator CheckStopPlayOneShot(AudioClip audioClip)
	{
        /// 'audioClip'을 참조하려하는데 어느 타이밍에 null이 되서 nullreferenceexception 이 발생할 수 있으니깐 
        /// 캐싱해서 사용합니다.
        string name = audioClip.name;
        float length = audioClip.length;

		// The name is blocked for the shorter of the gap and the clip length.
		_playingAudioClipNames.Add(name);

		if(_uiSoundPlayGapMin < length)
		{
			yield return new WaitForSeconds(_uiSoundPlayGapMin);
			_playingAudioClipNames.Remove(name);
		}
		else
		{
            yield return new WaitForSeconds(length);
			_playingAudioClipNames.Remove(name);
		}
	}
	
	/// <summary>
	/// A registered source is enabled and tracked only when its clip name is non-empty and was not
	/// registered in the last 0.1 s; otherwise it is disabled. A tracked source stays in the list
	/// until Unregister removes it.
	/// </summary>
	public void Register(RegisterAudioSource registerAudioSource)
	{
		if(	null != registerAudioSource &&
		    string.Empty != registerAudioSource.GetAudioClipName() &&
		    !_playingRegisterAudioClipNames.Contains(registerAudioSource.GetAudioClipName()))
		{
			// 해당 클립의 Play를 진행합니다.
			registerAudioSource.EnableAudioSource(true);
			_registeAudioSourceList.Add(registerAudioSource);
			// _uiSoundPlayGapMin 만큼의 시간동안 같은 클립은 호출 할수 없도록 만들어 줍니다.
			StartCoroutine(CheckStopRegisteAudioSource(registerAudioSource));
		}
		else
		{
			// 호출된 클립은 다른 Clip이 현재 재생중이기 때문이 진행을 진행하지 않습니다.
			// 버트 UI에서 중복으로 사용되는 효과음이 Volumn을 증가 시키는 효과를 방지하게 합니다.
			registerAudioSource.EnableAudioSource(false);
		}
	}
	
	/// <summary>
	/// Blocks the name for the gap only, whatever the clip length.
	/// </summary>
	private IEnumerator CheckStopRegisteAudioSource(RegisterAudioSource registerAudioSource)
	{
		string name = registerAudioSource.GetAudioClipName();
		
		_playingRegisterAudioClipNames.Add(name);
		yield return new WaitForSeconds(_uiSoundPlayGapMin);
		_playingRegisterAudioClipNames.Remove(name);
	}
	
	/// <summary>
	/// Removes the given entry, then drops null entries. Walking the list backward keeps the
	/// indices of entries not yet visited valid while RemoveAt shifts later ones.
	/// </summary>
	public void Unregister(RegisterAudioSource unregisterAudioSource)
	{
		_registeAudioSourceList.Remove(unregisterAudioSource);
		for ( int i = _registeAudioSourceList.Count - 1 ; i >= 0 ; --i )
		{
			if( null == _registeAudioSourceList[ i ] )
			{
				_registeAudioSourceList.RemoveAt( i );
			}
		}
	}
}
