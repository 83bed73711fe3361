using System.Collections.Generic;

namespace JALNEDOR.AssetBundle
{
    /// <summary>
    /// AssetBundleManager でまとめて読み込む時の知らせを受ける
    /// (success:成功数 failure:失敗数 current:終わった数 all:全数 progress:進捗 0..1 time:経過秒)
    /// </summary>
    public interface IAssetBundleManagerEvent
    {
        /// <summary>読み込み中</summary>
        void OnLoadProgress(int success, int failure, int current, int all, float progress, float time);

        /// <summary>1つ読み込めた</summary>
        void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time);

        /// <summary>1つ読み込めなかった</summary>
        void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time);

        /// <summary>全て終わった</summary>
        void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time);

        /// <summary>読み込めたバンドルのファイル1つ(Start(true) の時)</summary>
        void OnLoadAsset(AssetLoader assetLoader);
    }
}
