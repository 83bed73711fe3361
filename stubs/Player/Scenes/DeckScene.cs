// Stands in for the "Deck" scene (build index 3): deck editing and the unit dialogs.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class DeckScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Deck", BuildIndex = 3, Build = Build };

        static void Build()
        {
            Obj("Deck");
        }
    }
}
