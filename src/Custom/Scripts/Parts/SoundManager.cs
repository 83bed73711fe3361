/*
 * Plays background music and sound effects from a SoundPool asset loaded from Resources. Playback
 * runs through one persistent SoundManager object, either found in the scene or created on demand.
 * Music uses a single looping AudioSource. Effects get one AudioSource per clip under an "Se"
 * child, built lazily on first access. Volume and Mute keep settings in PlayerPrefs and push them
 * onto those sources; Initialize, run from Awake, reapplies the stored values, which also forces
 * the sources to be built. Play and stop calls look clips up by name.
 */
using JALNEDOR;
using UnityEngine;

/// <summary>
/// サウンド管理 効果音、BGMを流す
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// バックアップや設定などから
	/// </summary>
	public static void Initialize()
	{
		// Each call reads every stored setting and writes it back through its setter, creating the
		// sources and applying the saved values.
		Volume.Initialize();
		Mute.Initialize();
	}

	void Awake()
	{
		Initialize();
	}

	private static SoundPool SoundPool
	{
		get
		{
			if(_soundPool == null)
			{
				// Loads the asset named "SoundPool" from a Resources folder and caches it; while
				// the load returns null it is retried on each access.
				_soundPool = Resources.Load<SoundPool>(typeof(SoundPool).Name);
			}
			return _soundPool;
		}
	}

	#region Singleton
	private static SoundManager _instance;
	private static SoundManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// Reuses a SoundManager already in the scene; otherwise it builds one with an
				// AudioListener on the same object.
				_instance = FindObjectOfType<SoundManager>();
				if(_instance == null)
				{
					var source = new GameObject(typeof(SoundManager).Name);
					_instance = source.AddComponent<SoundManager>();
					source.AddComponent<AudioListener>();
				}
				// Keeps the object across scene loads; the isPlaying check limits this to play
				// mode.
				if(Application.isPlaying && _instance != null)
					DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	#endregion

	#region Public static method
	private static GameObject CreateGameObject(string name, Transform parent = null)
	{
		var obj = new GameObject(name);
		if(parent != null) obj.transform.SetParent(parent);
		return obj;
	}

	private static T CreateComponent<T>(string name, Transform parent = null) where T : Component
	{
		return CreateGameObject(name, parent).AddComponent<T>();
	}
	#endregion

	#region BGM
	[SerializeField]
	private AudioSource _bgmSource;
	private static AudioSource BgmSource
	{
		get
		{
			// Created as a child of the manager when none is assigned in the inspector.
			if(Instance._bgmSource == null)
			{
				Instance._bgmSource = CreateComponent<AudioSource>("Bgm", Instance.transform);
				Instance._bgmSource.loop = true;
				Instance._bgmSource.playOnAwake = false;
			}
			return Instance._bgmSource;
		}
	}

	public static void PlayBgm(string name)
	{

		// Each call also stores the BGM volume through the Volume setter: 0.6 during the tutorial,
		// 1 otherwise.
		if (HomeTutorialManager.IsTutorial)
		{
			Volume.Bgm = 0.6f;
		}
		else
		{
			Volume.Bgm = 1f;
		}


		// Asking for the clip already loaded returns early so the track is not restarted. An
		// unknown name leaves the current music unchanged.
		if (BgmSource.clip != null && BgmSource.clip.name == name) return;

		for(int i = 0, iL = SoundPool.Bgm.Length; i < iL; i++)
		{
			if(SoundPool.Bgm[i].name == name)
			{
				BgmSource.Stop();
				BgmSource.clip = SoundPool.Bgm[i];
				BgmSource.Play();
				break;
			}
		}
	}
	#endregion

	#region Se
	private Transform _seParent;
	[SerializeField]
	private AudioSource[] _seSources;
	public static AudioSource[] SeSources
	{
		get
		{
			// Built only when nothing is assigned. Each source is named after its clip and holds
			// it, so lookups by clip name find it.
			if(Instance._seSources == null)
			{
				if(Instance._seParent == null)
					Instance._seParent = CreateGameObject("Se", Instance.transform).transform;
				Instance._seSources = new AudioSource[SoundPool.Se.Length];
				for(int i = 0, iL = Instance._seSources.Length; i < iL; i++)
				{
					Instance._seSources[i] = CreateComponent<AudioSource>(SoundPool.Se[i].name, Instance._seParent);
					Instance._seSources[i].clip = SoundPool.Se[i];
					Instance._seSources[i].loop = false;
					Instance._seSources[i].playOnAwake = false;
				}
			}
			return Instance._seSources;
		}
	}

	public static void PlaySe(string name, bool loop = false)
	{
		for(int i = 0, iL = SeSources.Length; i < iL; i++)
		{
			// The first source whose clip name matches is played; unknown names do nothing.
			if(SeSources[i].clip.name == name)
			{
				SeSources[i].Play();
				// The loop flag stays on that source until the next PlaySe for the same clip.
				SeSources[i].loop = loop;
				break;
			}	
		}
	}

	#endregion

	#region Stop
	public static void StopBgm()
	{
		BgmSource.Stop();
	}

	public static void StopSe()
	{
		for(int i = 0, iL = SeSources.Length; i < iL; i++)
		{
			SeSources[i].Stop();
		}
	}
	public static void StopSe(string name)
	{
		for(int i = 0, iL = SeSources.Length; i < iL; i++)
		{
			if(SeSources[i].clip.name == name)
			{
				SeSources[i].Stop();
				break;
			}
		}
	}
	#endregion

	#region SoundPool
	/// <summary>
	/// Cache filled by the SoundPool property on first successful load.
	/// </summary>
	private static SoundPool _soundPool = null;
	#endregion

	#region Volume
	public static class Volume
	{
		/// <summary>
		/// BGM音量
		/// </summary>
		private const string BgmKey = "SoundManager.Volume.BgmKey";

		/// <summary>
		/// SE音量
		/// </summary>
		private const string SeKey = "SoundManager.Volume.SeKey";

		/// <summary>
		/// 音量を初期化
		/// </summary>
		public static void Initialize()
		{
			// Reassigning the stored value runs the setter, which applies it to the BGM source and
			// writes it back; the default is 1 when nothing is stored.
			Bgm = Bgm;
			Se = Se;
		}

		/// <summary>
		/// BGM音量
		/// </summary>
		public static float Bgm
		{
			get
			{
				return PlayerPrefs.GetFloat(BgmKey, 1f);
			}
			set
			{
				SoundManager.BgmSource.volume = value;
				PlayerPrefs.SetFloat(BgmKey, value);
				// Flushes PlayerPrefs so the value survives the app closing.
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// SE音量
		/// </summary>
		public static float Se
		{
			get
			{
				return PlayerPrefs.GetFloat(SeKey, 1f);
			}
			set
			{
				for(int i = 0, iL = SoundManager.SeSources.Length; i < iL; i++)
				{
					SoundManager.SeSources[i].volume = value;
				}
				PlayerPrefs.SetFloat(SeKey, value);
				PlayerPrefs.Save();
			}
		}
	}
	#endregion

	#region Mute
	public static class Mute
	{
		/// <summary>
		/// BGMミュート
		/// </summary>
		private const string BgmKey = "SoundManager.Mute.BgmKey";

		/// <summary>
		/// SEミュート
		/// </summary>
		private const string SeKey = "SoundManager.Mute.SeKey";

		/// <summary>
		/// ミュート状態を初期化
		/// </summary>
		public static void Initialize()
		{
			// Same write-back as Volume.Initialize: the stored flags are pushed onto the sources.
			Bgm = Bgm;
			Se = Se;
		}

		/// <summary>
		/// BGMミュート
		/// </summary>
		public static bool Bgm
		{
			get
			{
				// Stored as 1 for muted and 0 for unmuted; the default 0 means sound is on.
				return PlayerPrefs.GetInt(BgmKey, 0) == 1;
			}
			set
			{
				SoundManager.BgmSource.mute = value;
				PlayerPrefs.SetInt(BgmKey, value ? 1 : 0);
			}
		}

		/// <summary>
		/// SEミュート
		/// </summary>
		public static bool Se
		{
			get
			{
				return PlayerPrefs.GetInt(SeKey, 0) == 1;
			}
			set
			{
				// Applies the flag to every effect source, creating them first if needed.
				for(int i = 0, iL = SoundManager.SeSources.Length; i < iL; i++)
				{
					SoundManager.SeSources[i].mute = value;
				}
				PlayerPrefs.SetInt(SeKey, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
	}
	#endregion
}
