/*
 * Combines several asset bundle loads into one job with shared counters and reports the totals to
 * a single IAssetBundleManagerEvent receiver. The constructor drops null and duplicate-URL
 * parameters and registers itself as the event handler on each one that remains. Start resets the
 * counters and launches every load at once. Each loader callback then updates the summed progress
 * or the success and failure counts and forwards the totals to the receiver. When the finished
 * count reaches CountMax, the manager marks completion and passes the list of finished loaders to
 * OnComplete once. Start must run before any results arrive, because it creates that finish list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.AssetBundle
{
    public sealed class AssetBundleManager : IAssetBundleLoadEvent
    {
        /// <summary>
        /// This is the list of parameters after removing duplicates; its count is CountMax, which
        /// is both the divisor for Progress and the target count for completion.
        /// </summary>
        private List<AssetBundleLoadParameter> _assetBundleLoadParameterList;
        /// <summary>
        /// Holds the loaders that reported success or failure since Start, in the order they
        /// reported; it is handed to OnComplete and then set to null.
        /// </summary>
        private List<AssetBundleLoader> _assetBundleLoaderFinishList;
        private IAssetBundleManagerEvent _iAssetBundleManagerEvent;


        #region 構築&破棄

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleManager(IAssetBundleManagerEvent iAssetBundleManagerEvent, params AssetBundleLoadParameter[] assetBundleLoadParameterArray)
        {
            // A null receiver is allowed; every callback below checks for null before forwarding.
            _iAssetBundleManagerEvent = iAssetBundleManagerEvent;
            _assetBundleLoadParameterList = new List<AssetBundleLoadParameter>();
            for (int i = 0, count = assetBundleLoadParameterArray.Length; i < count; i++) {
                AssetBundleLoadParameter item = assetBundleLoadParameterArray[i];
                // Null entries are skipped and do not count toward CountMax.
                if (item == null) {
                    continue;
                }
                // A linear scan keeps the first parameter for each Url. For URLs A, B, A, only A
                // and B are kept and CountMax is 2.
                bool isCheck = false;
                for (int j = 0, jCount = _assetBundleLoadParameterList.Count; j < jCount; j++) {
                    AssetBundleLoadParameter check = _assetBundleLoadParameterList[j];
                    if (check.Url == item.Url) {
                        isCheck = true;
                        break;
                    }
                }
                if (isCheck) {
                    continue;
                }
                // Adds this manager as an event receiver on the parameter, so load events reach
                // the handlers below for aggregation.
                item.AddEvent(this);
                _assetBundleLoadParameterList.Add(item);
            }
            CountMax = _assetBundleLoadParameterList.Count;
        }

        #endregion 構築&破棄

        #region プロパティ

        public bool IsLoading { get; private set; }

        public bool IsComplete { get; private set; }

        public bool IsLoadAsset { get; private set; }

        public int CountMax { get; private set; }

        public int FinishCount { get { return SuccessCount + FailureCount; } }

        public int SuccessCount { get; private set; }

        public int FailureCount { get; private set; }

        private DateTime? startDateTime;
        public float Time {
            get {
                if (startDateTime == null) {
                    return 0.0f;
                }
                // Returns wall-clock seconds since the last Start, for example 2.5 when Start ran
                // two and a half seconds ago, and returns 0 before the first Start.
                return (float)(DateTime.Now - startDateTime.Value).TotalSeconds;
            }
        }

        private float _progress = 0;
        public float Progress
        {
            // _progress is the sum of per-loader progress deltas, so with three bundles at 1.0,
            // 0.5 and 0 the sum is 1.5 and Progress returns 0.5.
            get { return _progress / CountMax; }
        }

        #endregion プロパティ

        #region IAssetBundleDownloader

        public void Start(bool isLoadAsset = false)
        {
            // A repeated call during loading is ignored; after completion or Stop, a new Start
            // resets every counter and the clock.
            if (IsLoading) {
                return;
            }
            IsLoadAsset = isLoadAsset;
            IsLoading = true;
            IsComplete = false;
            _progress = 0.0f;
            SuccessCount = 0;
            FailureCount = 0;
            startDateTime = DateTime.Now;
            // The list is recreated here because completion sets it to null.
            _assetBundleLoaderFinishList = new List<AssetBundleLoader>();
            AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(_assetBundleLoadParameterList.ToArray());
        }

        public void Stop()
        {
            if (!IsLoading) {
                return;
            }
            // Loaders are looked up by URL, and any not found are skipped; only IsLoading is
            // cleared, while the counters and IsComplete keep their values.
            for (int i = _assetBundleLoadParameterList.Count - 1; i >= 0; i--) {
                AssetBundleLoader item = AssetBundleLoaderManager.GetAssetBundleLoaderFromCache(_assetBundleLoadParameterList[i].Url);
                if (item == null) {
                    continue;
                }
                item.Stop();
            }
            IsLoading = false;
        }

        public void OnStart(AssetBundleLoader assetBundleLoader)
        {
        }

        public void OnStop(AssetBundleLoader assetBundleLoader)
        {
        }

        public void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time)
        {
            // The delta is added rather than the current value, so each loader's share of the sum
            // grows toward 1.
            _progress += deltaProgress;
            if (_iAssetBundleManagerEvent != null) {
                // Any exception from the receiver is swallowed so it cannot break the loader's
                // callback.
                try {
                    _iAssetBundleManagerEvent.OnLoadProgress(SuccessCount, FailureCount, FinishCount, CountMax, Progress, Time);
                } catch {}
            }
        }

        public void OnSuccess(AssetBundleLoader assetBundleLoader)
        {
            this.Result(assetBundleLoader, true);
        }

        public void OnFailure(AssetBundleLoader assetBundleLoader, string error)
        {
            // The error text is not passed on; the receiver gets only the loader and the counts.
            this.Result(assetBundleLoader, false);
        }

        private void Result(AssetBundleLoader assetBundleLoader, bool result)
        {
            // The loader is added before the counters change, so the list given to OnComplete
            // includes this loader.
            _assetBundleLoaderFinishList.Add(assetBundleLoader);
            if (result) {
                SuccessCount++;
                if (_iAssetBundleManagerEvent != null) {
                    #region 読み込み成功時のイベント呼び出し

                    try {
                        _iAssetBundleManagerEvent.OnLoadSuccess(assetBundleLoader, SuccessCount, FailureCount, FinishCount, CountMax, Progress, Time);
                    } catch {}

                    // アセットの読み込み
                    if (IsLoadAsset && assetBundleLoader != null) {
                        try {
                            // Asset loading is requested only when Start(true) was used and a
                            // receiver exists; each asset is delivered through the receiver's
                            // OnLoadAsset.
                            assetBundleLoader.LoadAssetLoader(_iAssetBundleManagerEvent.OnLoadAsset);
                        } catch {}
                    }

                    #endregion 読み込み成功時のイベント呼び出し
                }
            } else {
                FailureCount++;
                if (_iAssetBundleManagerEvent != null) {
                    #region 読み込み失敗時のイベント呼び出し

                    try {
                        _iAssetBundleManagerEvent.OnLoadFailure(assetBundleLoader, SuccessCount, FailureCount, FinishCount, CountMax, Progress, Time);
                    } catch {}

                    #endregion 読み込み失敗時のイベント呼び出し
                }
            }
            // The IsComplete flag limits OnComplete to one call per run; for example, with
            // CountMax 3, two successes and one failure bring FinishCount to 3 and trigger it.
            if (!IsComplete && FinishCount == CountMax) {
                #region AssetBundleItemが全て読み込み終了した時の処理

                // Sets the sum to CountMax so that Progress reports exactly 1 whatever deltas were
                // accumulated.
                _progress = CountMax;
                IsLoading = false;
                IsComplete = true;
                if (_iAssetBundleManagerEvent != null) {
                    // AssetBundleItemが全て読み込み終了した時のイベント呼び出し
                    try {
                        // Unlike the other calls, this one is not wrapped in a catch, so an
                        // exception from OnComplete propagates; the finally block still clears the
                        // list, and IsLoading and IsComplete are already set.
                        _iAssetBundleManagerEvent.OnComplete(_assetBundleLoaderFinishList, SuccessCount, FailureCount, FinishCount, CountMax, Progress, Time);
                    } finally {
                        _assetBundleLoaderFinishList = null;
                    }
                }

                #endregion AssetBundleItemが全て読み込み終了した時の処理
            }
        }

        #endregion IAssetBundleDownloader
    }
}
