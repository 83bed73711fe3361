/*
 * Points the audio controller base at one fixed Android bundle address.
 */
using JALNEDOR.AssetBundle;

public class AssetBundleAudioControllerSample : AssetBundleAudioControllerBase
{
    public override string Url
    {
        get { return "http://203.0.113.10/Test/Android"; }
    }
}
