// Stands in for the "Title" scene (build index 1): its own script is not in the code, so a blank root.
using UnityEngine.StandIn;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class TitleScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Title", BuildIndex = 1, Build = () => Obj("Title") };
    }
}
