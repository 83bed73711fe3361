/*
 * Drives an AudioSource with a clip from an asset bundle and sorts controllers into background
 * music and sound effects. The static Bgm slot holds the music controller that last played or
 * resumed, and starting another one stops it. Sound-effect controllers join a static list when
 * they execute a command. Mute and volume settings are kept in PlayerPrefs through static
 * properties, and their setters push new values to the current Bgm or to the listed effect
 * controllers. Play, Stop, Pause and UnPause all go through CommonExecute, and _mode remembers the
 * last command so that Play after Pause resumes instead of restarting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALNEDOR.AssetBundle
{
    public abstract class AssetBundleAudioControllerBase : AssetBundleControllerBase<AudioSource, AudioClip>
    {
        /// <summary>
        /// Command passed to CommonExecute; None is the starting state of _mode before any command
        /// has run.
        /// </summary>
        public enum Mode
        {
            None,
            Play,
            Stop,
            Pause,
            UnPause,
        }

        /// <summary>
        /// Current music controller, assigned only in CommonExecute when a music controller plays
        /// or unpauses; the static music mute and volume setters act on it alone.
        /// </summary>
        public static AssetBundleAudioControllerBase Bgm { get; private set; }

        /// <summary>
        /// Marks this controller as music: it then loops, takes the Bgm slot and uses the music
        /// settings instead of the effect settings.
        /// </summary>
        [SerializeField]
        protected bool _bgm = false;
        /// <summary>
        /// Lazily finds an AudioSource on this object, or adds one if none exists, and caches it in
        /// _target so later reads skip the lookup.
        /// </summary>
        public virtual AudioSource AudioSource
        {
            get
            {
                if (_target == null)
                {
                    _target = gameObject.GetComponent<AudioSource>();
                    if (_target == null)
                    {
                        _target = gameObject.AddComponent<AudioSource>();
                    }
                }

                return _target;
            }
        }

        /// <summary>
        /// Optional button whose click plays this sound.
        /// </summary>
        [SerializeField]
        protected Button _button;

        /// <summary>
        /// Last command that got past CommonExecute's early returns; Play reads it to resume from
        /// Pause.
        /// </summary>
        Mode _mode = Mode.None;

        protected UnityEngine.AssetBundle _assetBundle;

        /// <summary>
        /// PlayerPrefs keys for the four persisted audio settings.
        /// </summary>
        private const string MuteBgmKey = "JALNEDOR.AssetBundleAudioControllerBase.MuteBgmKey";
        private const string MuteSeKey = "JALNEDOR.AssetBundleAudioControllerBase.MuteSeKey";
        private const string VolumeBgmKey = "JALNEDOR.AssetBundleAudioControllerBase.VolumeBgmKey";
        private const string VolumeSeKey = "JALNEDOR.AssetBundleAudioControllerBase.VolumeSeKey";

        /// <summary>
        /// Effect controllers that have executed a command; entries destroyed by Unity compare
        /// equal to null and are pruned during scans.
        /// </summary>
        static List<AssetBundleAudioControllerBase> _assetBundleAudioControllerBaseList = new List<AssetBundleAudioControllerBase>();

        /// <summary>
        /// Per-controller multiplier applied in the Volume setter; it is serialized but hidden from
        /// the Inspector.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        protected float _volume = 1f;

        /// <summary>
        /// Because OnDisable pauses, a later enable with _onEnable set goes through Play's resume
        /// path instead of restarting the clip.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (_onEnable)
            {
                Play();
            }

            if (_button != null && _button.onClick != null)
            {
                // Removing first keeps repeated enables from registering OnClick more than once.
                _button.onClick.RemoveListener(OnClick);
                _button.onClick.AddListener(OnClick);
            }
        }

        /// <summary>
        /// Pausing rather than stopping keeps the playback position for the next enable.
        /// </summary>
        protected virtual void OnDisable()
        {
            Pause();
        }

        protected virtual void OnDestroy()
        {
            Stop();
        }

        public virtual void OnClick()
        {
            Play();
        }

        /// <summary>
        /// Returns early outside play mode or when no clip is assigned, so nothing below runs and
        /// _mode stays unchanged.
        /// </summary>
        protected virtual void CommonExecute(string soundName, Mode mode, bool bgm = false)
        {
            if (!Application.isPlaying || AudioSource == null)
            {
                return;
            }

            if (AudioSource.clip == null && AudioSource.clip == null)
            {
                return;
            }

            // For music, only Play and UnPause move the Bgm slot, and Stop or Pause leave it in
            // place, so a paused music controller is still Bgm. Example: A is Bgm and B plays, so
            // A.Stop() runs first (its Stop mode does not touch the slot), then B becomes Bgm and
            // takes the stored music mute and volume.
            if (_bgm)
            {
                if (Bgm != this && (mode == Mode.Play || mode == Mode.UnPause))
                {
                    if (Bgm != null)
                    {
                        Bgm.Stop();
                    }

                    Bgm = this;

                    Bgm.AudioSource.mute = MuteBgm;
                    Bgm.AudioSource.volume = VolumeBgm;
                }
            }
            else
            {
                // Every command re-registers the controller (duplicates are ignored) and reapplies
                // the stored effect mute and volume.
                AddAssetBundleAudioControllerBaseList(this);
                AudioSource.mute = MuteSe;
                AudioSource.volume = VolumeSe;
            }

            // Music loops; effects play once.
            AudioSource.loop = _bgm;

            // Mode.None matches no case, so no AudioSource call is made.
            switch (mode)
            {
                case Mode.Play:
                    AudioSource.Play();
                    break;

                case Mode.Stop:
                    AudioSource.Stop();
                    break;

                case Mode.Pause:
                    AudioSource.Pause();
                    break;

                case Mode.UnPause:
                    AudioSource.UnPause();
                    break;
            }

            // Stored only after the early returns were passed, so a skipped Pause does not make
            // the next Play resume.
            _mode = mode;
        }

        public virtual void Play()
        {
            Play(_fileName, _bgm);
        }

        public virtual void Play(string soundName, bool bgm = false)
        {
            // Fetches the bundle once from the loader manager's cache using Url plus the
            // lowercased _assetBundleName; for example, a bundle name "Sound" gives Url + "sound".
            // The result stays null until a loader for that URL has finished successfully.
            if (_assetBundle == null)
            {
                _assetBundle = AssetBundleLoaderManager.LoadAssetBundleFromCache(Url + _assetBundleName.ToLower());
            }

            // A paused source resumes from its position; any other state starts the clip from the
            // beginning.
            if (_mode == Mode.Pause)
            {
                UnPause();
            }
            else
            {
                CommonExecute(soundName, Mode.Play, bgm);
            }
        }

        public virtual void Stop()
        {
            Stop(_fileName, _bgm);
        }

        public virtual void Stop(string soundName, bool bgm = false)
        {
            CommonExecute(soundName, Mode.Stop, bgm);
        }

        public virtual void Pause()
        {
            Pause(_fileName, _bgm);
        }

        public virtual void Pause(string soundName, bool bgm = false)
        {
            CommonExecute(soundName, Mode.Pause, bgm);
        }

        public virtual void UnPause()
        {
            UnPause(_fileName, _bgm);
        }

        public virtual void UnPause(string soundName, bool bgm = false)
        {
            CommonExecute(soundName, Mode.UnPause, bgm);
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries still to be visited, and drops
        /// destroyed controllers on the way. It returns early if the controller is already listed
        /// and otherwise appends it, so a controller appears in the list once.
        /// </summary>
        static void AddAssetBundleAudioControllerBaseList(AssetBundleAudioControllerBase assetBundleAudioPlayer)
        {
            for (int i = _assetBundleAudioControllerBaseList.Count - 1; i >= 0; i--)
            {
                var findAssetBundleAudioPlayer = _assetBundleAudioControllerBaseList[i];

                if (findAssetBundleAudioPlayer == null)
                {
                    _assetBundleAudioControllerBaseList.RemoveAt(i);
                }
                else if (findAssetBundleAudioPlayer == assetBundleAudioPlayer)
                {
                    return;
                }
            }

            _assetBundleAudioControllerBaseList.Add(assetBundleAudioPlayer);
        }

        /// <summary>
        /// Stored as 1 or 0; an unset key reads as 0, so music starts unmuted.
        /// </summary>
        public static bool MuteBgm
        {
            get
            {
                return PlayerPrefs.GetInt(MuteBgmKey) == 1;
            }

            set
            {
                PlayerPrefs.SetInt(MuteBgmKey, value ? 1 : 0);
                PlayerPrefs.Save();

                if (Bgm == null)
                {
                    return;
                }

                // Applied at once only to the current Bgm; other music controllers pick up the
                // stored value when they next take the slot.
                Bgm.Mute = value;
            }
        }

        public static bool MuteSe
        {
            get
            {
                return PlayerPrefs.GetInt(MuteSeKey) == 1;
            }

            set
            {
                PlayerPrefs.SetInt(MuteSeKey, value ? 1 : 0);
                PlayerPrefs.Save();

                // Prunes destroyed entries and skips the current Bgm, so music keeps its own mute
                // setting.
                for (int i = _assetBundleAudioControllerBaseList.Count - 1; i >= 0; i--)
                {
                    var assetBundleAudioControllerBase = _assetBundleAudioControllerBaseList[i];

                    if (assetBundleAudioControllerBase == null)
                    {
                        _assetBundleAudioControllerBaseList.RemoveAt(i);
                        continue;
                    }

                    if (assetBundleAudioControllerBase == Bgm)
                    {
                        continue;
                    }

                    assetBundleAudioControllerBase.Mute = value;
                }
            }
        }

        /// <summary>
        /// An unset key reads as full volume, 1.
        /// </summary>
        public static float VolumeBgm
        {
            get
            {
                return PlayerPrefs.GetFloat(VolumeBgmKey, 1f);
            }

            set
            {
                PlayerPrefs.SetFloat(VolumeBgmKey, value);
                PlayerPrefs.Save();

                if (Bgm == null)
                {
                    return;
                }

                Bgm.Volume = value;
            }
        }

        public static float VolumeSe
        {
            get
            {
                return PlayerPrefs.GetFloat(VolumeSeKey, 1f);
            }

            set
            {
                PlayerPrefs.SetFloat(VolumeSeKey, value);
                PlayerPrefs.Save();

                // Sends the new level through the listed controllers' Volume setter, so it is
                // scaled by each controller's own _volume.
                for (int i = _assetBundleAudioControllerBaseList.Count - 1; i >= 0; i--)
                {
                    var assetBundleAudioControllerBase = _assetBundleAudioControllerBaseList[i];

                    if (assetBundleAudioControllerBase == null)
                    {
                        _assetBundleAudioControllerBaseList.RemoveAt(i);
                        continue;
                    }

                    if (assetBundleAudioControllerBase == null || assetBundleAudioControllerBase.AudioSource == null)
                    {
                        return;
                    }

                    assetBundleAudioControllerBase.Volume = value;
                }
            }
        }

        /// <summary>
        /// Reports muted when no AudioSource is available.
        /// </summary>
        public virtual bool Mute
        {
            get
            {
                if (AudioSource == null)
                {
                    return true;
                }

                return AudioSource.mute;
            }

            set
            {
                if (AudioSource == null)
                {
                    return;
                }

                AudioSource.mute = value;
            }
        }

        /// <summary>
        /// The setter scales by _volume, while the getter returns the AudioSource level as it is.
        /// With _volume 0.5, setting 0.8 stores 0.4, and reading back gives 0.4.
        /// </summary>
        public virtual float Volume
        {
            get
            {
                if (AudioSource == null)
                {
                    return 0f;
                }

                return AudioSource.volume;
            }

            set
            {
                if (AudioSource == null)
                {
                    return;
                }

                AudioSource.volume = _volume * value;
            }
        }

        /// <summary>
        /// Editor reset: makes sure an AudioSource exists, turns off playOnAwake so the clip plays
        /// only through these commands, and picks up a Button on the same object if none is set.
        /// The AudioSource getter in the first check fills _target before it is used below.
        /// </summary>
        public override void Reset()
        {
            if (AudioSource == null)
            {
                gameObject.AddComponent<AudioSource>();
            }

            base.Reset();

            _target.playOnAwake = false;

            if (_button == null)
            {
                _button = gameObject.GetComponent<Button>();
            }
        }

        /// <summary>
        /// Supplies the assigned clip's name as the file name.
        /// </summary>
        protected override string ResetFileName()
        {
            return AudioSource.clip.name;
        }

        protected override UnityEngine.Object ResetAsset()
        {
            return AudioSource.clip;
        }

        /// <summary>
        /// Assigns a loaded clip to the given source.
        /// </summary>
        protected override void SetAsset(AudioSource target, AudioClip asset)
        {
            target.clip = asset;
        }
    }
}
