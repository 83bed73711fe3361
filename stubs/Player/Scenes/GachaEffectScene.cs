// Stands in for the "Gacha Effect" scene (build index 7): the gacha's draw effect.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class GachaEffectScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Gacha Effect", BuildIndex = 7, Build = Build };

        static void Build()
        {
            var canvas = Obj("Canvas");
            var e = Obj<GachaEffect>("GachaEffect", canvas);
            var root = e.gameObject;
            // each effect's clip ends in an animation event: a tap stands in for it
            Set(e, "effectNormal", Effect("EffectNormal", root, true, e.Tap));
            Set(e, "effectUR", Effect("EffectUR", root, false, e.Shake));
            Set(e, "effectSR", Effect("EffectSR", root, false, e.Shake));
            var one = Effect("Effect1", root, false, e.Open);
            Set(e, "effect1", one);
            Set(e, "piece1", Obj<Image>("Piece", one));
            var ten = Effect("Effect10", root, false, e.Open);
            Set(e, "effect10", ten);
            var open = Effect("OpenEffect", root, false, e.Next, "Next");
            Set(e, "openEffect", open);
            var images = new List<Image>();
            var pieces = new List<GachaPiece>();
            for (int i = 0; i < 10; i++)
            {
                images.Add(Obj<Image>("Piece", ten));
                var piece = Obj<GachaPiece>("Piece", open);
                piece.gameObject.AddComponent<Button>().onClick.AddListener(piece.OpenStatusDialog);
                piece.animator = piece.gameObject.AddComponent<Animator>();
                piece.animator.enabled = false;
                pieces.Add(piece);
            }
            Set(e, "piece10List", images);
            Set(e, "gachaPieceList", pieces);
            var rarity = new List<Sprite>();
            // The rarity sprites are given only a name and no texture; a Unity Sprite cannot be
            // made with new, and comes from Sprite.Create or from an asset.
            foreach (var r in new[] { "N", "R", "SR", "UR" }) rarity.Add(new Sprite { name = "rarity_" + r });
            Set(e, "raritySpriteList", rarity);

            var get = Obj<UnitInfoDialog>("GetEffectDialog", root, false);
            Set(e, "getEffectDialog", get);
            Set(e, "newIcon", Obj("New", get.gameObject));
            Set(e, "logoRarity", Obj<Image>("Rarity", get.gameObject));
            Button("Close", get.gameObject, () => { get.gameObject.SetActive(false); e.CloseStatusDialog(); });
            var status = Obj<DialogOpenClose>("StatusDialog", root, false);
            Set(e, "statusDialog", status);
            Set(e, "unitInfoDialog", Obj<UnitInfoDialog>("Info", status.gameObject));
            Button("Close", status.gameObject, e.CloseStatusDialog);
            Button("Skip", root, e.Skip);
        }

        static GameObject Effect(string name, GameObject parent, bool active, UnityEngine.Events.UnityAction next, string button = "Tap")
        {
            var go = Obj(name, parent, active);
            Button(button, go, next);
            return go;
        }
    }
}
