/*
 * Supplies one load parameter for the audio sample: the sound bundle at a fixed address, version
 * 1.
 */
using UnityEngine;
using JALNEDOR.AssetBundle;

public class AssetBundleAudioSample : AssetBundleAudioSampleBase
{
    protected override AssetBundleLoadParameter[] GetAssetBundleLoadParameter()
    {
        // No file names are passed, so FileName becomes an empty array, not null.
        return new AssetBundleLoadParameter[] {
            new AssetBundleLoadParameter("http://203.0.113.10/Test/Android/sound", 1)
        };
    }
}
