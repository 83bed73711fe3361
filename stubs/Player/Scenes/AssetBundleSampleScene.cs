// Stands in for the "AssetBundleSample" scene (build index 10): the asset-bundle library's sample and a sprite controller.
using JALNEDOR.AssetBundle;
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
            var piece = Obj<PieceSprite>("Piece");
            Set(piece, "_target", piece.gameObject.AddComponent<SpriteRenderer>());
            Set(piece, "_assetBundleName", "image2");
            Set(piece, "_fileName", "Monster4");
        }

        /// <summary>The six counter texts the samples write (Success, Failure, Current, All, Progress, Time).</summary>
        internal static void Counters(Component sample, GameObject parent)
        {
            foreach (var name in new[] { "Success", "Failure", "Current", "All", "Progress", "Time" })
                Set(sample, "_" + name.ToLower(), Obj<Text>(name, parent));
        }
    }

    /// <summary>The scene's sprite controller: a game's own subclass of AssetBundleSpriteControllerBase (src holds none), loading its own bundle from the sample's address
    /// (a bundle's first request names the files that the manager's cache keeps for the next: image1 stays the sample's).</summary>
    public sealed class PieceSprite : AssetBundleSpriteControllerBase
    {
        public override string Url => "http://203.0.113.10/Test/Android/";
    }
}
