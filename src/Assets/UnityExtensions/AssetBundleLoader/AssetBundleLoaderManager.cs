/*
 * Keeps one loader per URL in a static cache and limits how many loaders run at once. A load
 * request either reuses a cached loader, reporting success at once or attaching to a load in
 * progress, or creates a new loader that goes into both the cache and an idle queue. LoadThread, a
 * coroutine on a hidden persistent GameObject, starts queued loaders each frame while fewer than
 * LoadLimit are loading, and it ends when the queue is empty. Callers read finished bundles
 * through LoadAssetBundleFromCache and evict loaders by URL, by exclusion or all at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.AssetBundle
{
    public static class AssetBundleLoaderManager
    {
        /// <summary>
        /// Maximum number of loaders running at the same time.
        /// </summary>
        public const int LoadLimit = 30;

        /// <summary>
        /// All known loaders, whether queued, running or finished; lookups scan it from the end.
        /// </summary>
        static List<AssetBundleLoader> _assetBundleLoaderCacheList = new List<AssetBundleLoader>();

        /// <summary>
        /// Loaders created but not yet started, waiting for a free slot.
        /// </summary>
        static List<AssetBundleLoader> _assetBundleLoaderIdleList = new List<AssetBundleLoader>();

        class AssetBundleLoaderManagerThread : MonoBehaviour
        {
        }

        static AssetBundleLoaderManagerThread _thread;

        /// <summary>
        /// Wraps a single request in a parameter array.
        /// </summary>
        public static void LoadAssetBundleFromCacheOrDownload(IAssetBundleLoadEvent iAssetBundleLoaderEvent, string url, int version, params string[] fileName)
        {
            LoadAssetBundleFromCacheOrDownload(new AssetBundleLoadParameter[] { new AssetBundleLoadParameter(iAssetBundleLoaderEvent, url, version, fileName) });
        }

        public static void LoadAssetBundleFromCacheOrDownload(params AssetBundleLoadParameter[] assetBundleLoadParameterArray)
        {
            // Read before queuing. A non-empty queue means LoadThread is already running and will
            // pick up new loaders, so a new coroutine starts only when the queue was empty.
            var idleSize = _assetBundleLoaderIdleList.Count;

            for (var i = 0; i < assetBundleLoadParameterArray.Length; i++)
            {
                var assetBundleLoadParameter = assetBundleLoadParameterArray[i];

                if (assetBundleLoadParameter == null)
                {
                    continue;
                }

                var assetBundleLoader = GetAssetBundleLoaderFromCache(assetBundleLoadParameter.Url);

                // A new loader is made when none is cached or the cached one has an older version;
                // in the second case the old loader is disposed and evicted first. Example: cached
                // version 2 with request version 3 gives a fresh loader, while request version 2
                // or 1 reuses the cached one.
                if (assetBundleLoader == null || assetBundleLoader.Version < assetBundleLoadParameter.Version)
                {
                    if (assetBundleLoader == null)
                    {
                        assetBundleLoader = new AssetBundleLoader(assetBundleLoadParameter);
                    }
                    else
                    {
                        RemoveAssetBundleLoaderFromCache(assetBundleLoadParameter.Url);
                        assetBundleLoader = new AssetBundleLoader(assetBundleLoadParameter);
                    }
                    _assetBundleLoaderIdleList.Add(assetBundleLoader);
                    _assetBundleLoaderCacheList.Add(assetBundleLoader);
                }
                else if (assetBundleLoader.IsComplete)
                {
                    assetBundleLoadParameter.OnSuccess(assetBundleLoader);
                }
                else
                {
                    // An unfinished loader gets this request's events added, so it also reports to
                    // this caller.
                    assetBundleLoader.AddEvent(assetBundleLoadParameter);
                }
            }

            if (idleSize == 0)
            {
                Thread.StartCoroutine(LoadThread());
            }
        }

        /// <summary>
        /// Disposes and evicts every cached loader whose URL is absent from the array, then loads
        /// the array, so the cache ends up holding only the requested URLs.
        /// </summary>
        public static void LoadAssetBundleFromCacheOrDownloadAndRemoveFromDesignation(params AssetBundleLoadParameter[] assetBundleLoadParameterArray)
        {
            for (var i = _assetBundleLoaderCacheList.Count - 1; i >= 0; i--)
            {
                var assetBundleLoader = _assetBundleLoaderCacheList[i];

                if (assetBundleLoader == null)
                {
                    _assetBundleLoaderCacheList.RemoveAt(i);
                }
                else
                {
                    var remove = true;

                    for (var j = 0; j < assetBundleLoadParameterArray.Length; j++)
                    {
                        var assetBundleLoadParameter = assetBundleLoadParameterArray[j];

                        if (assetBundleLoadParameter == null)
                        {
                            continue;
                        }

                        if (assetBundleLoader.Url == assetBundleLoadParameter.Url)
                        {
                            remove = false;

                            break;
                        }
                    }

                    if (remove)
                    {
                        assetBundleLoader.Dispose();
                        _assetBundleLoaderCacheList.RemoveAt(i);
                    }
                }
            }

            LoadAssetBundleFromCacheOrDownload(assetBundleLoadParameterArray);
        }

        /// <summary>
        /// Returns null for an empty URL, an unknown URL or a loader that has not finished;
        /// otherwise returns the loaded bundle.
        /// </summary>
        public static UnityEngine.AssetBundle LoadAssetBundleFromCache(string assetBundleUrl)
        {
            if (string.IsNullOrEmpty(assetBundleUrl))
            {
                return null;
            }

            var assetBundleLoader = GetAssetBundleLoaderFromCache(assetBundleUrl);

            if (assetBundleLoader == null)
            {
                return null;
            }

            return assetBundleLoader.AssetBundle;
        }

        /// <summary>
        /// Scans from the end so removals keep the remaining indexes valid. It evicts completed
        /// loaders without a bundle, so a failed, timed-out or stopped load counts as absent and
        /// the next request retries it.
        /// </summary>
        public static AssetBundleLoader GetAssetBundleLoaderFromCache(string url)
        {
            for (var i = _assetBundleLoaderCacheList.Count - 1; i >= 0; i--)
            {
                var assetBundleLoader = _assetBundleLoaderCacheList[i];

                if (assetBundleLoader == null || (assetBundleLoader.IsComplete && assetBundleLoader.AssetBundle == null))
                {
                    _assetBundleLoaderCacheList.RemoveAt(i);
                }
                else if (assetBundleLoader.Url == url)
                {
                    return assetBundleLoader;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes one entry per call: the first entry reached from the end that is null or has the
        /// URL, disposing it if present.
        /// </summary>
        public static void RemoveAssetBundleLoaderFromCache(string url)
        {
            for (var i = _assetBundleLoaderCacheList.Count - 1; i >= 0; i--)
            {
                var assetBundleLoader = _assetBundleLoaderCacheList[i];

                if (assetBundleLoader == null || assetBundleLoader.Url == url)
                {
                    if (assetBundleLoader != null)
                    {
                        assetBundleLoader.Dispose();
                    }

                    _assetBundleLoaderCacheList.RemoveAt(i);

                    return;
                }
            }
        }

        /// <summary>
        /// Disposes every loader and empties the cache; the idle queue is left as it is.
        /// </summary>
        public static void RemoveAllAssetBundleLoaderFromCache()
        {
            for (var i = _assetBundleLoaderCacheList.Count - 1; i >= 0; i--)
            {
                var assetBundleLoader = _assetBundleLoaderCacheList[i];

                if (assetBundleLoader != null)
                {
                    assetBundleLoader.Dispose();
                }

                _assetBundleLoaderCacheList.RemoveAt(i);
            }

            _assetBundleLoaderCacheList.Clear();
        }

        /// <summary>
        /// Lazily created hidden host for LoadThread; DontDestroyOnLoad keeps queued loads running
        /// across scenes.
        /// </summary>
        static MonoBehaviour Thread
        {
            get
            {
                if (_thread == null)
                {
                    var gameObject = new GameObject("AssetBundleLoaderManager Thread");
                    _thread = gameObject.AddComponent<AssetBundleLoaderManagerThread>();

                    UnityEngine.Object.DontDestroyOnLoad(gameObject);
                }

                return _thread;
            }
        }

        static IEnumerator LoadThread()
        {
            while (true)
            {
                // Counts loaders already running and stops at LoadLimit, since a higher count
                // would not change the result.
                var loading = 0;

                for (var i = _assetBundleLoaderCacheList.Count - 1; i >= 0; i--)
                {
                    var assetBundleLoader = _assetBundleLoaderCacheList[i];

                    if (assetBundleLoader == null)
                    {
                        _assetBundleLoaderCacheList.RemoveAt(i);
                    }
                    else if (assetBundleLoader.IsLoading)
                    {
                        loading++;

                        if (loading == LoadLimit)
                        {
                            break;
                        }
                    }
                }

                // Free slots, capped by the queue length. Example: 28 loading with 5 queued gives
                // 2, so the first two queued loaders start now (index 1, then 0) and the other
                // three wait for a later frame.
                var iMax = LoadLimit - loading;

                if (iMax > _assetBundleLoaderIdleList.Count)
                {
                    iMax = _assetBundleLoaderIdleList.Count;
                }

                // Walks backwards so RemoveAt does not disturb the indexes still to be visited.
                for (var i = iMax - 1; i >= 0; i--)
                {
                    var assetBundleLoader = _assetBundleLoaderIdleList[i];

                    if (assetBundleLoader == null)
                    {
                        continue;
                    }

                    assetBundleLoader.Start();

                    _assetBundleLoaderIdleList.RemoveAt(i);
                }

                // The coroutine ends once the queue is empty; the next request made while the
                // queue is empty starts a new one.
                if (_assetBundleLoaderIdleList.Count == 0)
                {
                    break;
                }

                // Waits one frame before checking for free slots again.
                yield return null;
            }
        }
    }
}
