// Stands in for the "AssetBundleManagerSample" scene (build index 11): the asset-bundle manager's sample.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class AssetBundleManagerSampleScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "AssetBundleManagerSample", BuildIndex = 11, Build = Build };

        static void Build()
        {
            var sample = Obj<AssetBundleManagerSample>("AssetBundleManagerSample");
            AssetBundleSampleScene.Counters(sample, sample.gameObject);
            Set(sample, "_icon", Obj<Image>("Icon", Obj("Icons", sample.gameObject), false));
        }
    }
}
