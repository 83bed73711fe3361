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
            Obj("AssetBundleAudioSample");
        }
    }
}
