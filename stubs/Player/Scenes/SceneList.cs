// Stands in for the build settings' scene list: every scene the Player can load, one line each.
using UnityEngine.StandIn;

namespace Player.Scenes
{
    public static class SceneList
    {
        /// <summary>The scenes, by build index.</summary>
        public static readonly SceneSpec[] All =
        {
            BootScene.Spec,
            TitleScene.Spec,
            HomeScene.Spec,
            DeckScene.Spec,
            EventScene.Spec,
            ShopScene.Spec,
            GachaScene.Spec,
            GachaEffectScene.Spec,
            GameScene.Spec,
            OpeningScene.Spec,
            AssetBundleSampleScene.Spec,
            AssetBundleManagerSampleScene.Spec,
            AssetBundleAudioSampleScene.Spec,
            SamplesScene.Spec,
            UIObjeCheckScene.Spec,
        };
    }
}
