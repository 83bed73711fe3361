/*
 * Describes one asset bundle to load, with its URL, version, file names and optional time limit,
 * and fans load events out to a set of listeners. Every constructor except the parameterless one
 * goes through Initialize, which stores the primary listener, merges any listener list and sets
 * the serialized fields. AddEvent keeps the listener list free of duplicates and nulls. Because
 * the class implements IAssetBundleLoadEvent itself, a loader can report to this one object. Each
 * On... method forwards the call to every registered listener, newest first, and ignores
 * exceptions they throw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.AssetBundle
{
    [Serializable]
    public class AssetBundleLoadParameter : IAssetBundleLoadEvent
    {
        #region メンバ変数

        /// <summary>
        /// This is the listener passed to a constructor. It is also put into the list, so dispatch
        /// goes through the list alone.
        /// </summary>
        protected IAssetBundleLoadEvent _iAssetBundleLoaderEvent;
        /// <summary>
        /// Neither listener field is public or marked SerializeField, so Unity's serializer stores
        /// only URL, version and file names.
        /// </summary>
        protected List<IAssetBundleLoadEvent> _iAssetBundleLoaderEventList = new List<IAssetBundleLoadEvent>();

        [SerializeField]
        protected string _url;
        [SerializeField]
        protected int _version;
        [SerializeField]
        protected string[] _fileName;

        #endregion メンバ変数

        #region 構築&破棄

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleLoadParameter() {}

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleLoadParameter(AssetBundleLoadParameter assetBundleLoadParameter)
        {
            // Copies the other instance's listeners into this instance's own list, dropping
            // duplicates by reference. The FileName array itself is shared with the source, not
            // cloned.
            Initialize(assetBundleLoadParameter._iAssetBundleLoaderEvent, assetBundleLoadParameter._iAssetBundleLoaderEventList, assetBundleLoadParameter.Url, assetBundleLoadParameter.Version, assetBundleLoadParameter.FileName);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleLoadParameter(string url, int version, params string[] fileName)
        {
            // With no file names given, fileName is an empty array. No listener is registered,
            // because the null listener is skipped.
            Initialize(null, null, url, version, fileName);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AssetBundleLoadParameter(IAssetBundleLoadEvent iAssetBundleLoaderEvent, string url, int version, params string[] fileName)
        {
            Initialize(iAssetBundleLoaderEvent, null, url, version, fileName);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize(IAssetBundleLoadEvent iAssetBundleLoaderEvent, List<IAssetBundleLoadEvent> iAssetBundleLoaderEventList, string url, int version, params string[] fileName)
        {
            _iAssetBundleLoaderEvent = iAssetBundleLoaderEvent;
            // A single null argument becomes a one-element array whose null entry AddEvent skips,
            // so the list stays empty.
            AddEvent(_iAssetBundleLoaderEvent);
            if (iAssetBundleLoaderEventList != null) {
                for (int i = 0, count = iAssetBundleLoaderEventList.Count; i < count; i++) {
                    AddEvent(iAssetBundleLoaderEventList[i]);
                }
            }
            // The setters are protected, so after construction only subclasses can change URL,
            // version and file names.
            Url = url;
            Version = version;
            FileName = fileName;
        }

        #endregion 構築&破棄

        #region AddEvent

        public void AddEvent(AssetBundleLoadParameter assetBundleLoadParameter)
        {
            // Copies the listeners registered on another parameter, not that parameter itself.
            // ToArray takes a snapshot, so passing this instance just finds every entry already
            // present.
            AddEvent(assetBundleLoadParameter._iAssetBundleLoaderEventList.ToArray());
        }

        public void AddEvent(params IAssetBundleLoadEvent[] iAssetBundleLoaderEvent)
        {
            // Null or empty input does nothing.
            if (iAssetBundleLoaderEvent == null || iAssetBundleLoaderEvent.Length == 0) {
                return;
            }
            for (int i = 0, count = iAssetBundleLoaderEvent.Length; i < count; i++) {
                IAssetBundleLoadEvent target = iAssetBundleLoaderEvent[i];
                if (target == null) {
                    continue;
                }
                bool isAdd = true;
                // Scans backwards, so RemoveAt on a null entry does not shift entries still to be
                // visited. The comparison is by reference, and the scan stops at the first match.
                // Example: with [A, null, B], adding A removes the null and skips A, leaving [A,
                // B]. Adding C instead removes the null and appends C, giving [A, B, C].
                for (int j = _iAssetBundleLoaderEventList.Count - 1; j >= 0; j--) {
                    IAssetBundleLoadEvent item = _iAssetBundleLoaderEventList[j];
                    if (item == null) {
                        _iAssetBundleLoaderEventList.RemoveAt(j);
                        continue;
                    }
                    if (item == target) {
                        isAdd = false;
                        break;
                    }
                }
                if (isAdd) {
                    _iAssetBundleLoaderEventList.Add(target);
                }
            }
        }

        #endregion AddEvent

        #region プロパティ

        public virtual string Url
        {
            get { return _url; }
            protected set { _url = value; }
        }

        public virtual int Version
        {
            get { return _version; }
            protected set { _version = value; }
        }

        public virtual string[] FileName
        {
            get { return _fileName; }
            protected set { _fileName = value; }
        }

        /// <summary>
        /// No constructor sets this, so it starts as null, and the copy constructor does not carry
        /// it over.
        /// </summary>
        public virtual float? TimeLimit
        {
            get;
            set;
        }

        #endregion プロパティ

        #region IAssetBundleLoadEvent

        /// <summary>
        /// Walks the list from the end, so entries removed mid-loop do not disturb unvisited
        /// indices, and the last-added listener is notified first. A listener that throws is
        /// skipped silently, so the rest still receive the event. The other On... methods here
        /// follow the same pattern.
        /// </summary>
        public void OnStart(AssetBundleLoader assetBundleLoader)
        {
            for (int i = _iAssetBundleLoaderEventList.Count - 1; i >= 0; i--) {
                IAssetBundleLoadEvent item = _iAssetBundleLoaderEventList[i];
                if (item == null) {
                    _iAssetBundleLoaderEventList.RemoveAt(i);
                    continue;
                }
                try {
                    item.OnStart(assetBundleLoader);
                } catch {}
            }
        }

        public void OnStop(AssetBundleLoader assetBundleLoader)
        {
            for (int i = _iAssetBundleLoaderEventList.Count - 1; i >= 0; i--) {
                IAssetBundleLoadEvent item = _iAssetBundleLoaderEventList[i];
                if (item == null) {
                    _iAssetBundleLoaderEventList.RemoveAt(i);
                    continue;
                }
                try {
                    item.OnStop(assetBundleLoader);
                } catch {}
            }
        }

        /// <summary>
        /// Arguments are forwarded unchanged; this class does not accumulate currentProgress or
        /// deltaProgress itself.
        /// </summary>
        public void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time)
        {
            for (int i = _iAssetBundleLoaderEventList.Count - 1; i >= 0; i--) {
                IAssetBundleLoadEvent item = _iAssetBundleLoaderEventList[i];
                if (item == null) {
                    _iAssetBundleLoaderEventList.RemoveAt(i);
                    continue;
                }
                try {
                    item.OnLoading(assetBundleLoader, currentProgress, deltaProgress, time);
                } catch {}
            }
        }

        public void OnSuccess(AssetBundleLoader assetBundleLoader)
        {
            for (int i = _iAssetBundleLoaderEventList.Count - 1; i >= 0; i--) {
                IAssetBundleLoadEvent item = _iAssetBundleLoaderEventList[i];
                if (item == null) {
                    _iAssetBundleLoaderEventList.RemoveAt(i);
                    continue;
                }
                try {
                    item.OnSuccess(assetBundleLoader);
                } catch {}
            }
        }

        /// <summary>
        /// The error string reaches every listener as received. An exception inside one listener's
        /// handler is swallowed and does not turn into another failure.
        /// </summary>
        public void OnFailure(AssetBundleLoader assetBundleLoader, string error)
        {
            for (int i = _iAssetBundleLoaderEventList.Count - 1; i >= 0; i--) {
                IAssetBundleLoadEvent item = _iAssetBundleLoaderEventList[i];
                if (item == null) {
                    _iAssetBundleLoaderEventList.RemoveAt(i);
                    continue;
                }
                try {
                    item.OnFailure(assetBundleLoader, error);
                } catch {}
            }
        }

        #endregion IAssetBundleLoadEvent
    }
}
