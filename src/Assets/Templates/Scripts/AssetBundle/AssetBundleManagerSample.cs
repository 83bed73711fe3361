using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.AssetBundle;

/// <summary>
/// Drives a batch load through AssetBundleManager and mirrors its counters into six Text labels.
/// Each loaded sprite becomes a copy of the _icon template.
/// </summary>
public class AssetBundleManagerSample : MonoBehaviour, IAssetBundleManagerEvent
{
    [SerializeField]
    private Text _success;

    [SerializeField]
    private Text _failure;

    [SerializeField]
    private Text _current;

    [SerializeField]
    private Text _all;

    [SerializeField]
    private Text _progress;

    [SerializeField]
    private Text _time;

    [SerializeField]
    private Image _icon;

    // AssetBundleManager
    private AssetBundleManager _assetBundleManager;

    private string[] _fileName = new string[] {
        "Wall",
        "hamster_3_16",
        "hamster_5_23",
        "hamster_1_7",
        "hamster_1_8",
        "Monster1",
        "Monster2",
        "Monster3",
    };

    /// <summary>
    /// Start this instance.
    /// </summary>
	private void Start()
	{
        // Only one parameter is passed, so the manager's CountMax is 1 and OnComplete fires after
        // that one bundle succeeds or fails.
        _assetBundleManager = new AssetBundleManager(this,
            new AssetBundleLoadParameter("http://203.0.113.10/Test/Android/image1", 1, _fileName)
        );
        // Passing true sets IsLoadAsset, which makes the manager call OnLoadAsset after each
        // successful bundle. With false, no icons would be created.
        _assetBundleManager.Start(true);
	}

    /// <summary>
    /// AssetBundleの読み込み中のイベント
    /// </summary>
    /// <param name="success">成功したAssetBundleの件数.</param>
    /// <param name="failure">失敗したAssetBundleの件数.</param>
    /// <param name="current">成功、失敗の合計AssetBundleの件数.</param>
    /// <param name="all">全てのAssetBundleの総件数.</param>
    /// <param name="progress">進捗率.</param>
    /// <param name="time">経過時間.</param>
    public void OnLoadProgress(int success, int failure, int current, int all, float progress, float time)
    {
        // All four manager events go through Text, so every call overwrites all six labels with
        // the manager's latest values.
        Text(success, failure, current, all, progress, time);
    }

    /// <summary>
    /// AssetBundleの読み込みに成功した時のイベント
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
    /// <param name="success">成功したAssetBundleの件数.</param>
    /// <param name="failure">失敗したAssetBundleの件数.</param>
    /// <param name="current">成功、失敗の合計AssetBundleの件数.</param>
    /// <param name="all">全てのAssetBundleの総件数.</param>
    /// <param name="progress">進捗率.</param>
    /// <param name="time">経過時間.</param>
    public void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    /// <summary>
    /// AssetBundleの読み込みに失敗した時のイベント
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
    /// <param name="success">成功したAssetBundleの件数.</param>
    /// <param name="failure">失敗したAssetBundleの件数.</param>
    /// <param name="current">成功、失敗の合計AssetBundleの件数.</param>
    /// <param name="all">全てのAssetBundleの総件数.</param>
    /// <param name="progress">進捗率.</param>
    /// <param name="time">経過時間.</param>
    public void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    /// <summary>
    /// すべてのAssetBundleの読み込みが終了した時のイベント
    /// </summary>
    /// <param name="assetBundleLoaderList">AssetBundleLoaderリスト.</param>
    /// <param name="success">成功したAssetBundleの件数.</param>
    /// <param name="failure">失敗したAssetBundleの件数.</param>
    /// <param name="current">成功、失敗の合計AssetBundleの件数.</param>
    /// <param name="all">全てのAssetBundleの総件数.</param>
    /// <param name="progress">進捗率.</param>
    /// <param name="time">経過時間.</param>
    public void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    /// <summary>
    /// アセットが読み込まれたときのイベント
    /// </summary>
    /// <param name="assetLoader">AssetBundleアセットローダー.</param>
    public void OnLoadAsset(AssetLoader assetLoader)
    {
        // If this yields null, CreateIcon returns without adding an icon.
        Sprite sprite = assetLoader.LoadAsset<Sprite>();
        CreateIcon(sprite);
    }

    /// <summary>
    /// Text UIに各情報を表示する
    /// </summary>
    /// <param name="success">成功したAssetBundleの件数.</param>
    /// <param name="failure">失敗したAssetBundleの件数.</param>
    /// <param name="current">成功、失敗の合計AssetBundleの件数.</param>
    /// <param name="all">全てのAssetBundleの総件数.</param>
    /// <param name="time">経過時間.</param>
    private void Text(int success, int failure, int current, int all, float progress, float time)
    {
        // No argument here is optional, so every event refreshes every label and none is left
        // stale.
        _success.text = "Success : " + success;
        _failure.text = "Failure : " + failure;
        _current.text = "Current : " + current;
        _all.text = "All : " + all;
        _progress.text = "Progress : " + progress;
        _time.text = "Time : " + time;
    }

    /// <summary>
    /// アイコンを作成します。
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    private void CreateIcon(Sprite sprite)
    {
        if (sprite == null) {
            return;
        }
        // The clone copies the template's active state, so it is activated below. This lets the
        // template itself stay hidden.
        Image temp = Instantiate(_icon);
        // Instantiate without a parent puts the copy at the scene root, so it is moved under the
        // template's parent.
        temp.transform.SetParent(_icon.transform.parent);
        temp.gameObject.SetActive(true);
        temp.sprite = sprite;
        // Naming the object after the sprite makes each icon identifiable in the hierarchy.
        temp.gameObject.name = sprite.name;
    }
}
