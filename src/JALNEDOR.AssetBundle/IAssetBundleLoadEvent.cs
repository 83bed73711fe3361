namespace JALNEDOR.AssetBundle
{
    /// <summary>
    /// アセットバンドル1つの読み込みの知らせを受ける
    /// </summary>
    public interface IAssetBundleLoadEvent
    {
        /// <summary>読み込みを始めた</summary>
        void OnStart(AssetBundleLoader assetBundleLoader);

        /// <summary>読み込みを止めた</summary>
        void OnStop(AssetBundleLoader assetBundleLoader);

        /// <summary>読み込み中(進捗 0..1、前回からの増分、経過秒)</summary>
        void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time);

        /// <summary>読み込めた(assetBundleLoader.AssetBundle に入っている)</summary>
        void OnSuccess(AssetBundleLoader assetBundleLoader);

        /// <summary>読み込めなかった(通信のエラー、"Timeout" か "Stop")</summary>
        void OnFailure(AssetBundleLoader assetBundleLoader, string error);
    }
}
