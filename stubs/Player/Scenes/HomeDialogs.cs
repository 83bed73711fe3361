// Stands in for the Home scene's dialogs that the header and the home buttons open (league, ranking, profile, help, device change, exit, rate).
using UnityEngine;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class HomeDialogs
    {
        /// <summary>The dialogs, as children of the Home scene's canvas; home is the HomeManager's object.</summary>
        public static void Build(GameObject canvas, GameObject home)
        {
        }
    }
}
