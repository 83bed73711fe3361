// Stands in for the "Shop" scene (build index 5): the shop.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class ShopScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Shop", BuildIndex = 5, Build = Build };

        static void Build()
        {
            Obj("Shop");
        }
    }
}
