/*
 * Loads a single asset bundle through one static loader call in Start and acts as its own event
 * receiver, so the loader's callbacks land on this component. Loading and success callbacks update
 * six UI labels with counts fixed for one bundle. On success, every Sprite in the bundle gets a
 * clone of the template Image. Text takes nullable arguments, so a caller can update only some
 * labels and leave the others as they were.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.AssetBundle;

public class AssetBundleSample : MonoBehaviour, IAssetBundleLoadEvent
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

    /// <summary>
    /// The name list is only passed to the loader in Start and is not read anywhere else in this
    /// class.
    /// </summary>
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
        // Passing this registers the component as the IAssetBundleLoadEvent receiver, so
        // OnLoading, OnSuccess and the other handlers below are called on it.
        AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(this, "http://203.0.113.10/Test/Android/image1", 1, _fileName);
	}

    /// <summary>
    /// 開始時に呼ばれるイベント
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
	public void OnStart(AssetBundleLoader assetBundleLoader)
    {
    }

    /// <summary>
    /// 停止時に呼ばれるイベント
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
    public void OnStop(AssetBundleLoader assetBundleLoader)
    {
    }

    /// <summary>
    /// 読み込み中に呼ばれるイベント
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
    /// <param name="currentProgress">現在の進捗状況.</param>
    /// <param name="deltaProgress">進捗状況の増分.</param>
    /// <param name="time">経過時間.</param>
    public void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time)
    {
        // Only one bundle is loaded, so the counts are constants; only the progress and time
        // labels change from call to call.
        Text(success: 0,
             failure: 0,
             current: 1,
             all: 1,
             progress: currentProgress,
             time: time);
    }

    /// <summary>
    /// 読み込み成功時に呼ばれるイベント
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
    public void OnSuccess(AssetBundleLoader assetBundleLoader)
    {
        // time is null, so the Time label keeps the last elapsed value written by OnLoading
        // instead of being overwritten.
        Text(success: 1,
             failure: 0,
             current: 1,
             all: 1,
             progress: 1.0f,
             time: null);
        // 例１：キャッシュや取得したAssetBundleからアセットを全て読み込む場合
        Sprite[] sprites = assetBundleLoader.AssetBundle.LoadAllAssets<Sprite>();
        // Each sprite found in the bundle becomes its own icon, so a bundle with five sprites
        // produces five Image copies.
        for (int i = 0, count = sprites.Length; i < count; i++) {
            CreateIcon(sprites[i]);
        }
    }

    /// <summary>
    /// AssetBundleがキャッシュと取得に失敗したコール
    /// </summary>
    /// <param name="assetBundleLoader">AssetBundleLoader.</param>
    /// <param name="error">エラー文字列.</param>
    public void OnFailure(AssetBundleLoader assetBundleLoader, string error)
    {
    }

    /// <summary>
    /// Text UIに各情報を表示する
    /// </summary>
    /// <param name="success">成功したAssetBundleの件数.</param>
    /// <param name="failure">失敗したAssetBundleの件数.</param>
    /// <param name="current">成功、失敗の合計AssetBundleの件数.</param>
    /// <param name="all">全てのAssetBundleの総件数.</param>
    /// <param name="time">経過時間.</param>
    private void Text(int? success = null,
                      int? failure = null,
                      int? current = null,
                      int? all = null,
                      float? progress = null,
                      float? time = null)
    {
        // Each label is written only when its argument has a value; a null argument leaves that
        // label's previous text in place.
        if (success != null) {
            _success.text = "Success : " + success;
        }
        if (failure != null) {
            _failure.text = "Failure : " + failure;
        }
        if (current != null) {
            _current.text = "Current : " + current;
        }
        if (all != null) {
            _all.text = "All : " + all;
        }
        if (progress != null) {
            _progress.text = "Progress : " + progress;
        }
        if (time != null) {
            _time.text = "Time : " + time;
        }
    }

    /// <summary>
    /// アイコンを作成します。
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    private void CreateIcon(Sprite sprite)
    {
        // A null sprite creates nothing.
        if (sprite == null) {
            return;
        }
        // The template Image is cloned and moved under the template's own parent, so the copy sits
        // beside it in the same layout.
        Image temp = Instantiate(_icon);
        temp.transform.SetParent(_icon.transform.parent);
        // The clone is activated whatever the template's active state, and it is named after the
        // sprite so each copy can be told apart in the hierarchy.
        temp.gameObject.SetActive(true);
        temp.sprite = sprite;
        temp.gameObject.name = sprite.name;
    }
}
