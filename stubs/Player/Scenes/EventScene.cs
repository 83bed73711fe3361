// Stands in for the "Event" scene (build index 4): the stage select.
using System.Collections.Generic;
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
            var canvas = Obj("Canvas");
            HeaderFooter.Build(canvas);
            var events = Obj<EventManager>("Event", canvas);
            var root = events.gameObject;
            Set(events, "ticketText", Obj<Text>("Ticket", root));

            // one button a category (the Inspector passes its index), each with its title and drop-up badge
            var titles = new List<Text>();
            var dropUps = new List<GameObject>();
            string[] names = { "Normal", "Item", "Unit" }, labels = { "ノーマルステージ", "アイテムステージ", "ユニットステージ" };
            for (int i = 0; i < names.Length; i++)
            {
                int index = i;
                var button = Button(names[i], root, () => events.OpenDialog(index)).gameObject;
                var title = Obj<Text>("Title", button);
                title.text = labels[i];
                titles.Add(title);
                dropUps.Add(Obj("DropUp", button, false));
            }
            Set(events, "titleTextList", titles);
            Set(events, "dropUpList", dropUps);

            // the stage list of a category
            var dialog = Obj<DialogOpenClose>("StageDialog", root, false);
            Set(events, "dialog", dialog);
            Set(events, "titleText", Obj<Text>("Title", dialog.gameObject));
            var scroll = Obj<InfiniteScroll>("List", dialog.gameObject);
            scroll.itemPrototype = Stage(scroll.gameObject);
            scroll.instantieteItemCount = 5;
            scroll.onUpdateItem.AddListener(events.SetItem);
            Set(events, "infiniteScroll", scroll);
            Button("Close", dialog.gameObject, dialog.Close);

            var check = Obj<DialogOpenClose>("CheckDialog", root, false);
            Set(events, "checkDialog", check);
            Set(events, "stageTitleText", Obj<Text>("Stage", check.gameObject));
            Set(events, "needTicketText", Obj<Text>("NeedTicket", check.gameObject));
            Button("Play", check.gameObject, events.GoGame);
            Button("Cancel", check.gameObject, check.Close);

            var notEnough = Obj<DialogOpenClose>("NotEnoughDialog", root, false);
            Set(events, "notEnoughDialog", notEnough);
            Set(events, "haveTicketText", Obj<Text>("HaveTicket", notEnough.gameObject));
            Button("Shop", notEnough.gameObject, events.GoShop);
            Button("Close", notEnough.gameObject, notEnough.Close);
        }

        /// <summary>The stage row template: the reward, title, ticket cost, period and plays left; a tap opens the check dialog.</summary>
        static GameObject Stage(GameObject list)
        {
            var item = Obj<EventItem>("Stage", list);
            var go = item.gameObject;
            go.AddComponent<Button>().onClick.AddListener(item.OpenCheck);
            Set(item, "titleText", Obj<Text>("Title", go));
            var reward = Obj("Reward", go);
            Set(item, "itemParent", reward);
            Set(item, "pieceImage", Obj<Image>("Image", reward));
            var chara = Obj("CharaOnly", reward);
            Set(item, "charaOnly", chara);
            Set(item, "pieceTypeImage", Obj<Image>("Piece", chara));
            Set(item, "acquiredTreasureObje", Obj("Acquired", go, false));
            Set(item, "newImage", Obj<Image>("New", go, false));
            var drop = Obj("DropUp", go, false);
            Set(item, "dropObject", drop);
            Set(item, "dropText", Obj<Text>("Text", drop));
            Set(item, "ticketText", Obj<Text>("Ticket", go));
            Set(item, "timeText", Obj<Text>("Time", go));
            var limit = Obj("Limit", go, false);
            Set(item, "limitRoot", limit);
            Set(item, "limitCount", Obj<Text>("Count", limit));
            Set(item, "limitCover", Obj("Cover", go, false));
            return go;
        }
    }
}
