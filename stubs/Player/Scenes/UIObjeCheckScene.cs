// Stands in for the "UIObjeCheckSample" scene (build index 14): the Stage0_shot scripts' sample.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class UIObjeCheckScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "UIObjeCheckSample", BuildIndex = 14, Build = Build };

        static void Build()
        {
            Obj("UIObjeCheckSample");
        }
    }
}
