// Stands in for the "Gacha Effect" scene (build index 7): the gacha's draw effect.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class GachaEffectScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Gacha Effect", BuildIndex = 7, Build = Build };

        static void Build()
        {
            Obj("Gacha Effect");
        }
    }
}
