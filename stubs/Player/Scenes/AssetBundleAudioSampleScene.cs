// Stands in for the "AssetBundleAudioSample" scene (build index 12): the asset-bundle audio samples.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class AssetBundleAudioSampleScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "AssetBundleAudioSample", BuildIndex = 12, Build = Build };

        static void Build()
        {
            var sample = Obj<AssetBundleAudioSample>("AssetBundleAudioSample");
            AssetBundleSampleScene.Counters(sample, sample.gameObject);
            Controller("Bgm", "bgm_quest", true);
            Controller("Se", "attack", false);
        }

        /// <summary>A button playing one clip of the "sound" bundle (the Inspector's bundle name starts with "/": the sample's Url has no trailing one).</summary>
        static void Controller(string name, string clip, bool bgm)
        {
            var go = Obj(name);
            go.AddComponent<Button>();
            var c = go.AddComponent<AssetBundleAudioControllerSample>();
            c.Reset(); // what the editor does when the component is added: the AudioSource (not played on awake) and the Button
            Set(c, "_assetBundleName", "/sound");
            Set(c, "_fileName", clip);
            Set(c, "_bgm", bgm);
        }
    }
}
