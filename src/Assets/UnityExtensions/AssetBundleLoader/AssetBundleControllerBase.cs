/*
 * Loads one named asset out of an asset bundle and hands it to a serialized target object.
 * LoadAsset requests the bundle from AssetBundleLoaderManager, passing this instance as the
 * load-event receiver. OnSuccess loads the asset from the bundle, gives it to the subclass's
 * SetAsset, marks the instance complete and runs the registered success handlers. OnFailure runs
 * the failure handlers instead.
 */
using UnityEngine;

namespace JALNEDOR.AssetBundle
{
    public abstract class AssetBundleControllerBase<Target, Asset> : MonoBehaviour, IAssetBundleLoadEvent where Target : Object where Asset : Object
    {
        [SerializeField]
        protected Target _target;

        public abstract string Url { get; }

        protected abstract void SetAsset(Target target, Asset asset);

        protected abstract string ResetFileName();

        protected abstract Object ResetAsset();

        System.Action _onSuccess;

        System.Action _onFailure;

        [SerializeField]
        protected string _assetBundleName = string.Empty;

        [SerializeField]
        protected string _fileName = string.Empty;

        [SerializeField]
        protected int _version = 1;

        [SerializeField]
        protected bool _onEnable = true;

        public virtual bool IsLoading { get; private set; }

        public virtual bool IsComplete { get; private set; }

        protected virtual void OnEnable()
        {
            if (_onEnable)
            {
                LoadAsset();
            }
        }

        protected virtual void LoadAsset()
        {
            // Loading is skipped when the bundle name or file name is empty or there is no target,
            // since the load would have nothing to fetch or nowhere to put the result.
            if (IsLoading || string.IsNullOrEmpty(_assetBundleName) || string.IsNullOrEmpty(_fileName) || _target == null)
            {
                return;
            }

            // For example, a Url of "bundles/" with a bundle name of "Icons" requests
            // "bundles/icons".
            AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(this, Url + _assetBundleName.ToLower(), _version, _fileName);
        }

        public virtual void SetOnSuccess(System.Action action)
        {
            // Removing the handler before adding it keeps repeated calls from registering the same
            // handler twice.
            _onSuccess -= action;
            _onSuccess += action;
        }

        public virtual void RemoveOnSuccess()
        {
            _onSuccess = null;
        }

        public virtual void SetOnFailure(System.Action _action)
        {
            _onFailure -= _action;
            _onFailure += _action;
        }

        public virtual void RemoveOnFailure()
        {
            _onFailure = null;
        }

        public virtual void OnStart(AssetBundleLoader assetBundleLoader)
        {
        }

        public virtual void OnStop(AssetBundleLoader assetBundleLoader)
        {
        }

        public virtual void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time)
        {
        }

        public virtual void OnSuccess(AssetBundleLoader assetBundleLoader)
        {
            // Unity returns null when the bundle has no asset of this name and type, and SetAsset
            // still receives that null.
            var asset = assetBundleLoader.AssetBundle.LoadAsset<Asset>(_fileName);

            SetAsset(_target, asset);

            // The flag is set before the handlers run, so they see the load as finished.
            IsComplete = true;
            if (_onSuccess != null)
            {
                _onSuccess();
            }
        }

        public virtual void OnFailure(AssetBundleLoader assetBundleLoader, string error)
        {
            IsLoading = false;
            if (_onFailure != null)
            {
                _onFailure();
            }
        }

        public virtual void Reset()
        {
        }
    }
}
