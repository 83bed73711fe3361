// Stands in for the "Samples" scene (build index 13): the incentive, general, referrer and user samples.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class SamplesScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Samples", BuildIndex = 13, Build = Build };

        static void Build()
        {
            Obj("Samples");
        }
    }
}
