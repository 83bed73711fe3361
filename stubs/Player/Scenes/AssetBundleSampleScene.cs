// Stands in for the "AssetBundleSample" scene (build index 10): the asset-bundle library's sample.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class AssetBundleSampleScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "AssetBundleSample", BuildIndex = 10, Build = Build };

        static void Build()
        {
            Obj("AssetBundleSample");
        }
    }
}
