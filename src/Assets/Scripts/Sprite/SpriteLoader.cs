/*
 * Puts a sprite on either a SpriteRenderer or a UI Image by loading an asset bundle through
 * AssetBundleLoaderManager and taking the sprite of the same name from it. Each static Load builds
 * a fresh instance that stores the name and acts as the load listener. Success and failure both
 * end in CommonResult, which falls back to the Utility/empty resource when the bundle or the
 * sprite is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.AssetBundle;

public class SpriteLoader : IAssetBundleLoadEvent
{
    public SpriteLoader(SpriteRenderer spriteRenderer)
    {
        SpriteRenderer = spriteRenderer;
    }

    public SpriteLoader(Image image)
    {
        Image = image;
    }

    public SpriteRenderer SpriteRenderer { get; private set; }

    public Image Image { get; private set; }

    public string SpriteName { get; private set; }

    public static void Load(SpriteRenderer spriteRenderer, string path)
    {
        var sl = new SpriteLoader(spriteRenderer);
        sl.Load(path);
    }

    public static void Load(Image image, string path)
    {
        var sl = new SpriteLoader(image);
        sl.Load(path);
    }

    void Load(string spriteName)
    {
        SpriteName = spriteName;
        // The same name serves as the suffix of the bundle path and as the asset name looked up in
        // CommonResult.
        AssetBundleLoaderManager.LoadAssetBundleFromCacheOrDownload(this, SaveData.AssetBundle + spriteName, 1);
    }

    public void OnStart(AssetBundleLoader assetBundleLoader) { }

    public void OnStop(AssetBundleLoader assetBundleLoader) { }

    public void OnLoading(AssetBundleLoader assetBundleLoader, float currentProgress, float deltaProgress, float time) { }

    public void OnSuccess(AssetBundleLoader assetBundleLoader)
    {
        CommonResult(assetBundleLoader);
    }

    public void OnFailure(AssetBundleLoader assetBundleLoader, string error)
    {
        // On failure the target still gets the fallback sprite instead of being left untouched.
        CommonResult(assetBundleLoader);
    }

    void CommonResult(AssetBundleLoader assetBundleLoader)
    {
        Sprite sprite = null;
        var resourcePath = "Utility/empty";
        if (assetBundleLoader == null || assetBundleLoader.AssetBundle == null)
        {
            sprite = Resources.Load<Sprite>(resourcePath);
        }
        else
        {
            sprite = assetBundleLoader.AssetBundle.LoadAsset<Sprite>(SpriteName);
            if (sprite == null)
            {
                sprite = Resources.Load<Sprite>(resourcePath);
            }
        }

        if (SpriteRenderer != null)
        {
            SpriteRenderer.sprite = sprite;
        }

        if (Image != null)
        {
            Image.sprite = sprite;
        }
    }
}
