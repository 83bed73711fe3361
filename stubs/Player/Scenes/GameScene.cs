// Stands in for the "Game" scene (build index 8): the battle.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class GameScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Game", BuildIndex = 8, Build = Build };

        static void Build()
        {
            Obj("Game");
        }
    }
}
