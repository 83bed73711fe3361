/*
 * Displays asset bundle loading progress in six UI labels. Start builds an AssetBundleManager with
 * this component as its event receiver and the parameters a subclass returns, then starts it. The
 * manager's progress, success, failure and completion callbacks all pass the same six counters to
 * Text, so the labels show the most recent report. OnLoadAsset does nothing here and is left for
 * subclasses to fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.AssetBundle;

public abstract class AssetBundleAudioSampleBase : MonoBehaviour, IAssetBundleManagerEvent
{
    [SerializeField]
    protected Text _success;

    [SerializeField]
    protected Text _failure;

    [SerializeField]
    protected Text _current;

    [SerializeField]
    protected Text _all;

    [SerializeField]
    protected Text _progress;

    [SerializeField]
    protected Text _time;

    protected AssetBundleManager _assetBundleManager;

    /// <summary>
    /// Called from Start; each returned parameter gives one bundle URL, version and file names to
    /// the manager.
    /// </summary>
    protected abstract AssetBundleLoadParameter[] GetAssetBundleLoadParameter();

    protected virtual void Start()
    {
        _assetBundleManager = new AssetBundleManager(this, GetAssetBundleLoadParameter());
        _assetBundleManager.Start(true);
    }

    public virtual void OnLoadProgress(int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    public virtual void OnLoadSuccess(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    public virtual void OnLoadFailure(AssetBundleLoader assetBundleLoader, int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    public virtual void OnComplete(List<AssetBundleLoader> assetBundleLoaderList, int success, int failure, int current, int all, float progress, float time)
    {
        Text(success, failure, current, all, progress, time);
    }

    public virtual void OnLoadAsset(AssetLoader assetLoader)
    {
    }

    /// <summary>
    /// Every Text field must be assigned in the Inspector, because each one is written without a
    /// check. Values use default number formatting, so a progress of 0.5 shows as "Progress : 0.5".
    /// </summary>
    protected virtual void Text(int success, int failure, int current, int all, float progress, float time)
    {
        _success.text = "Success : " + success;
        _failure.text = "Failure : " + failure;
        _current.text = "Current : " + current;
        _all.text = "All : " + all;
        _progress.text = "Progress : " + progress;
        _time.text = "Time : " + time;
    }
}
