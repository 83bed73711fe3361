using System;
using UnityEngine;

namespace JALNEDOR.AssetBundle
{
    /// <summary>
    /// Assetを読み込むためのクラス
    /// </summary>
    public sealed class AssetLoader : IDisposable
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        /// <value>The name of the file.</value>
        public string AssetName { get; private set; }

        private UnityEngine.AssetBundle _assetBundle;

        public AssetLoader(UnityEngine.AssetBundle assetBundle, string assetName)
        {
            _assetBundle = assetBundle;
            AssetName = assetName;
        }

        /// <summary>
        /// Assetを読み込む
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T LoadAsset<T>() where T : UnityEngine.Object
        {
            if (_assetBundle == null) {
                return null;
            }
            return _assetBundle.LoadAsset<T>(AssetName);
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            _assetBundle = null;
        }
    }
}
