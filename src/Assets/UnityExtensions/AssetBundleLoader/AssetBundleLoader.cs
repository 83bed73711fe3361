/*
 * Downloads one asset bundle for a URL and version, or loads it from Unity's cache, and reports
 * through OnStart, OnLoading, OnSuccess and OnFailure. Start resets state and runs LoadThread as a
 * coroutine on a shared hidden GameObject that survives scene loads. The coroutine waits for the
 * cache, polls the request each frame, enforces TimeLimit, and then either stores the bundle or
 * reports the error. LoadAssetLoader hands out AssetLoader objects for the bundle's file names,
 * and Dispose or Stop tears down the request and the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.AssetBundle
{
    public sealed class AssetBundleLoader : AssetBundleLoadParameter, IDisposable
    {
        public UnityEngine.AssetBundle AssetBundle { get; private set; }

        public bool IsLoading { get; private set; }

        public bool IsComplete { get; private set; }

        public float DeltaProgress { get; private set; }

        /// <summary>
        /// Request progress as it is, or 0 before a request exists or after Dispose.
        /// </summary>
        public float Progress
        {
            get
            {
                if (_www == null)
                {
                    return 0f;
                }

                return _www.progress;
            }
        }

        /// <summary>
        /// Empty component whose only job is to host coroutines.
        /// </summary>
        class AssetBundleThread : MonoBehaviour
        {
        }

        WWW _www;

        static AssetBundleThread _thread;

        /// <summary>
        /// Created on first use and shared by all loaders; DontDestroyOnLoad keeps running
        /// downloads alive across scene changes.
        /// </summary>
        MonoBehaviour Thread
        {
            get
            {
                if (_thread == null)
                {
                    var gameObject = new GameObject("AssetBundle Thread");
                    _thread = gameObject.AddComponent<AssetBundleThread>();

                    UnityEngine.Object.DontDestroyOnLoad(gameObject);
                }

                return _thread;
            }
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        public AssetBundleLoader(AssetBundleLoadParameter assetBundleLoadParameter) : base(assetBundleLoadParameter)
        {
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="iAssetBundleLoaderEvent">IAssetBundleLoaderEvent.</param>
        /// <param name="url">URL.</param>
        /// <param name="version">Version.</param>
        /// <param name="assetName">Asset name.</param>
        public AssetBundleLoader(IAssetBundleLoadEvent iAssetBundleLoaderEvent, string url, int version, params string[] assetName) : base(iAssetBundleLoaderEvent, url, version, assetName)
        {
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public void Start()
        {
            // Calling Start while a load is running does nothing.
            if (IsLoading)
            {
                return;
            }

            Debug.Log("AssetBundleLoader : Start" + "\nUrl : " + Url);

            IsLoading = true;
            IsComplete = false;
            
            _www = null;

            // Unload(false) releases the previous bundle but keeps assets already loaded from it.
            if (AssetBundle != null)
            {
                AssetBundle.Unload(false);
                AssetBundle = null;
            }

            OnStart(this);

            Thread.StartCoroutine(LoadThread());
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public void Stop()
        {
            // Only an unfinished load can be stopped, and the failure callback then fires with the
            // reason "Stop".
            if (IsComplete)
            {
                return;
            }

            // Dispose clears _www, so once the request exists the coroutine hits its null check
            // and exits without reporting a second result. IsComplete is set afterwards, so the
            // manager's cache lookup drops this loader as a finished load without a bundle.
            Dispose();
            IsComplete = true;

            OnFailure(this, "Stop");
        }

        IEnumerator LoadThread()
        {
            var time = 0f;
            var timeout = false;

            float progress = 0;
            // Caching must be ready before LoadFromCacheOrDownload is called; until then, zero
            // progress is reported and the wait counts toward the elapsed time.
            while (!Caching.ready)
            {
                OnLoading(this, 0, 0, time);
                time += Time.deltaTime;

                yield return null;
            }

            // The same URL and version reuse the cached copy, while a higher version downloads
            // again.
            _www = WWW.LoadFromCacheOrDownload(Url, Version);

            while (true)
            {
                if (_www == null)
                {
                    yield break;
                }

                if (_www.isDone)
                {
                    progress = 1;

                    break;
                }

                // Reports progress and the change since the last frame: 0.2 followed by 0.5 gives
                // a delta of 0.3.
                var currentProgress = _www.progress;
                OnLoading(this, currentProgress, currentProgress - progress, time);
                progress = currentProgress;

                time += Time.deltaTime;
                // TimeLimit is optional. When it is set, elapsed game time in seconds, including
                // the cache wait, is compared with it, and reaching it ends the loop as a timeout.
                if (TimeLimit != null)
                {
                    if (time >= (float)TimeLimit)
                    {
                        timeout = true;

                        break;
                    }
                }

                yield return null;
            }

            // Timeout is checked first because the request is still unfinished in that case.
            IsLoading = false;
            IsComplete = true;

            if (timeout)
            {
                Debug.LogError("AssetBundleLoader : Failure" + "\nUrl : " + Url + "\nTime : " + time + "\nError : Timeout");
                OnFailure(this, "Timeout");
            }
            else if (string.IsNullOrEmpty(_www.error))
            {
                AssetBundle = _www.assetBundle;

                Debug.Log("AssetBundleLoader : Success" + "\nUrl : " + Url + "\nTime : " + time);
                OnSuccess(this);

            }
            else
            {
                Debug.LogError("AssetBundleLoader : Failure" + "\nUrl : " + Url + "\nTime : " + time + "\nError : " + _www.error);
                OnFailure(this, _www.error);
            }
        }

        /// <summary>
        /// Does nothing when there are no file names or the bundle is not loaded, and skips empty
        /// names. Each AssetLoader is disposed in finally, so disposal happens even if the callback
        /// throws; the callback must not keep the AssetLoader.
        /// </summary>
        public void LoadAssetLoader(Action<AssetLoader> loadAssetLoader)
        {
            if (FileName == null || FileName.Length == 0)
            {
                return;
            }

            if (AssetBundle == null)
            {
                return;
            }

            for (var i = 0; i < FileName.Length; i++)
            {
                var fileName = FileName[i];
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                var assetLoader = new AssetLoader(AssetBundle, fileName);

                try
                {
                    loadAssetLoader(assetLoader);
                }
                finally
                {
                    assetLoader.Dispose();
                }
            }
        }

        /// <summary>
        /// Resets both flags, which is why Stop sets IsComplete again afterwards. It then releases
        /// the request and unloads the bundle while keeping assets already taken from it.
        /// </summary>
        public void Dispose()
        {
            IsLoading = false;
            IsComplete = false;

            if (_www != null)
            {
                _www.Dispose();
            }
            _www = null;

            if (AssetBundle != null)
            {
                AssetBundle.Unload(false);
                AssetBundle = null;
            }
        }
    }
}
