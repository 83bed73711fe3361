// Stands in for the "Opening" scene (build index 9): the opening before the tutorial battle.
// Animation events: the story text's clip (SceneKit.Clip) opens the reward dialog at its end.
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
            var opening = Obj<OpeningManager>("Opening");
            var go = opening.gameObject;
            // the story text whose clip ends in OpeningManager.MojiAnimationFinish (an animation event)
            var story = Obj<Text>("Story", go);
            story.text = "戦国の世、陣取り合戦が始まる…";
            Clip(story.gameObject, 2f, opening.MojiAnimationFinish);
            var reward = Obj<DialogOpenClose>("RewardDialog", go, false);
            Set(opening, "rewardDialog", reward);
            Set(opening, "coinText", new[] { Obj<Text>("Coin", reward.gameObject) });
            Set(opening, "diamondText", new[] { Obj<Text>("Diamond", reward.gameObject) });
            Set(opening, "ticketText", new[] { Obj<Text>("Ticket", reward.gameObject) });
            Button("Start", reward.gameObject, opening.OpeningFinish);
        }
    }
}
