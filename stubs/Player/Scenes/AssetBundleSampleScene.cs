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
            var sample = Obj<AssetBundleSample>("AssetBundleSample");
            Counters(sample, sample.gameObject);
            Set(sample, "_icon", Obj<Image>("Icon", Obj("Icons", sample.gameObject), false));
        }

        /// <summary>The six counter texts the samples write (Success, Failure, Current, All, Progress, Time).</summary>
        internal static void Counters(Component sample, GameObject parent)
        {
            foreach (var name in new[] { "Success", "Failure", "Current", "All", "Progress", "Time" })
                Set(sample, "_" + name.ToLower(), Obj<Text>(name, parent));
        }
    }
}
