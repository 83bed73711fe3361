// Stands in for the "Home" scene (build index 2): the home screen with its managers and dialogs.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class HomeScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Home", BuildIndex = 2, Build = Build };

        static void Build()
        {
            Obj("Home");
        }
    }
}
