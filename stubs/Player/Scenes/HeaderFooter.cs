// Stands in for the header and footer prefabs that the Home, Deck, Event, Shop and Gacha scenes hold.
using UnityEngine;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class HeaderFooter
    {
        /// <summary>The header and the footer, as children of the scene's canvas.</summary>
        public static void Build(GameObject canvas)
        {
        }
    }
}
