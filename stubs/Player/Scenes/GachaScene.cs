// Stands in for the "Gacha" scene (build index 6): the gacha list.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class GachaScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Gacha", BuildIndex = 6, Build = Build };

        static void Build()
        {
            Obj("Gacha");
        }
    }
}
