// Stands in for the "Gacha" scene (build index 6): the gacha list.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class GachaScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Gacha", BuildIndex = 6, Build = Build };

        static void Build()
        {
            var canvas = Obj("Canvas");
            var m = Obj<GachaManager>("Gacha", canvas);
            var root = m.gameObject;
            var content = Obj("Content", root);
            Set(m, "content", content.GetComponent<RectTransform>());

            // the template row: Success clones it beside itself, then hides it
            var item = Obj<GachaItem>("GachaItem", content, false);
            var row = item.gameObject;
            Set(item, "gachaImage", Obj<Image>("Banner", row));
            Set(item, "titleText", Obj<Text>("Title", row));
            Set(item, "timeText", Obj<Text>("Time", row));
            Button("Details", row, item.OpenDetails);
            Set(item, "button1", Pull(item, "1", () => item.OpenCheck(true)));
            Set(item, "button10", Pull(item, "10", () => item.OpenCheck(false)));
            Set(m, "gachaItem", item);

            var check = ShopScene.Dialog(m, "checkDialog", "CheckDialog", root);
            Set(m, "checkButtonText", Obj<Text>("Text", check));
            Set(m, "currencyImage", Obj<Image>("Currency", check));
            Set(m, "needCurrencyText", Obj<Text>("Price", check));
            Button("Buy", check, m.BuyGacha);
            Set(m, "detailsText", Obj<Text>("Text", ShopScene.Dialog(m, "detailsDialog", "DetailsDialog", root)));

            ShopScene.Possession(canvas);
            Set(m, "headerManager", HeaderFooter.Build(canvas).header);
        }

        /// <summary>A draw button ("1" or "10") with its label, price and first-time discount.</summary>
        static GameObject Pull(GachaItem item, string n, UnityEngine.Events.UnityAction press)
        {
            var b = Button("Button" + n, item.gameObject, press).gameObject;
            var label = Obj<Text>("Text", b);
            label.text = n + "回引く";
            Set(item, "buttonText" + n, label);
            Set(item, "currencyImage" + n, new[] { Obj<Image>("Currency", b) });
            Set(item, "currencyText" + n, new[] { Obj<Text>("Price", b) });
            var discount = Obj("Discount", b);
            Set(item, "discountRoot" + n, discount);
            Set(item, "currencyDiscountText" + n, Obj<Text>("Price", discount));
            Set(item, "currencyDiscountDispText" + n, Obj<Text>("Label", discount));
            return b;
        }
    }
}
