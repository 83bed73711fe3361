// Stands in for the "Opening" scene (build index 9): the opening before the tutorial battle.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class OpeningScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Opening", BuildIndex = 9, Build = Build };

        static void Build()
        {
            Obj("Opening");
        }
    }
}
