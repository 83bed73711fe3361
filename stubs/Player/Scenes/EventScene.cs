// Stands in for the "Event" scene (build index 4): the stage select.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class EventScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Event", BuildIndex = 4, Build = Build };

        static void Build()
        {
            Obj("Event");
        }
    }
}
