// Stands in for the "Home" scene (build index 2): the home screen with its managers and dialogs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class HomeScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Home", BuildIndex = 2, Build = Build };

        static void Build()
        {
            var canvas = Obj("Canvas");
            var home = Obj<HomeManager>("Home", canvas);
            Set(home, "characterImage", Obj<Image>("Character", home.gameObject));
            Set(home, "eventPopUp", Obj("EventPopUp", home.gameObject, false));
            Button("Play", home.gameObject, home.GoGame);

            Set(home, "homeTutorialManager", Tutorial(canvas));
            Set(home, "newsManager", News(canvas));
            Set(home, "presentManager", Present(canvas));
            Set(home, "missionManager", Mission(canvas));
            Set(home, "loginBonusManager", LoginBonus(canvas));
            BattleLog(canvas, "PicUp", false);
            var matching = Obj<MatchingManager>("Matching", canvas);
            var dialog = Dialog("MatchingDialog", matching.gameObject, false);
            Set(matching, "dialog", dialog);
            Set(matching, "myInfo", Obj<MatchingInfo>("MyInfo", dialog.gameObject));
            Set(matching, "enemyInfo", Obj<MatchingInfo>("EnemyInfo", dialog.gameObject));
            Button("Cancel", dialog.gameObject, matching.Cancel);
            Set(home, "matchingManager", matching);
            // the UNet manager (kept over scene loads; a second one, on coming back Home, removes itself) and its player prefab
            var player = Engine.Prefab("NetworkPlayer");
            player.AddComponent<NetworkPlayer>();
            Obj<NetworkManagerCustom>("NetworkManager").playerPrefab = player;

            var footer = HeaderFooter.Build(canvas).footer;
            Set(home, "timeRewardManager", TimeReward(canvas, footer.gameObject));
            HomeDialogs.Build(canvas, home.gameObject);
        }

        static DialogOpenClose Dialog(string name, GameObject parent, bool close = true)
        {
            var d = Obj<DialogOpenClose>(name, parent, false);
            if (close) Button("Close", d.gameObject, d.Close);
            return d;
        }

        /// <summary>A recycling list whose items are clones of the prefab, each filled by setItem (the Inspector's onUpdateItem).</summary>
        static InfiniteScroll Scroll(GameObject parent, GameObject prefab, UnityEngine.Events.UnityAction<int, GameObject> setItem)
        {
            var s = Obj<InfiniteScroll>("Scroll", parent);
            s.itemPrototype = prefab;
            s.onUpdateItem.AddListener(setItem);
            return s;
        }

        static HomeTutorialManager Tutorial(GameObject canvas)
        {
            var m = Obj<HomeTutorialManager>("HomeTutorial", canvas);
            var start = Dialog("StartDialog", m.gameObject, false);
            var end = Dialog("EndDialog", m.gameObject, false);
            Set(m, "startDialog", start);
            Set(m, "termsText", Obj<Text>("Terms", start.gameObject));
            Set(m, "privacyText", Obj<Text>("Privacy", start.gameObject));
            Button("Next", start.gameObject, () => { start.Close(); end.Open(); });
            Set(m, "endDialog", end);
            Button("Finish", end.gameObject, m.Finish);
            Set(m, "cover", Cover(Obj<Image>("Cover", end.gameObject)));
            Set(m, "toggle", Obj<Toggle>("Agree", end.gameObject));
            Set(m, "inputField", Obj<InputField>("Name", end.gameObject));
            Set(m, "settingManager", Obj<SettingManager>("Setting", m.gameObject));
            return m;
        }

        static NewsManager News(GameObject canvas)
        {
            var m = Obj<NewsManager>("News", canvas);
            var open = Button("NewsButton", m.gameObject, m.OpenNews);
            Set(m, "popAnimation", Obj("Pop", open.gameObject));
            var dialog = Dialog("NewsDialog", m.gameObject);
            Set(m, "newsDialog", dialog);

            var prefab = Engine.Prefab("NewsItem");
            var item = prefab.AddComponent<NewsItem>();
            Set(item, "iconImage", Obj<Image>("Icon", prefab));
            Set(item, "titleText", Obj<Text>("Title", prefab));
            Set(item, "timeText", Obj<Text>("Time", prefab));
            var button = Button("Open", prefab, item.OpenPage);
            Set(item, "buttonImage", button.gameObject.AddComponent<Image>());
            Set(item, "buttonText", Obj<Text>("Text", button.gameObject));
            Set(m, "infiniteScroll", Scroll(dialog.gameObject, prefab, m.SetItem));

            var page = Dialog("PageDialog", m.gameObject);
            Set(m, "pageDialog", page);
            Set(m, "titleText", Obj<Text>("Title", page.gameObject));
            Set(m, "messageText", Obj<Text>("Message", page.gameObject));
            return m;
        }

        static PresentManager Present(GameObject canvas)
        {
            var m = Obj<PresentManager>("Present", canvas);
            var open = Button("PresentButton", m.gameObject, () => m.OpenPresent(false));
            Set(m, "popAnimation", Obj("Pop", open.gameObject));

            var dialog = Dialog("PresentDialog", m.gameObject);
            Set(m, "presentDialog", dialog);
            var tab = Button("TabPresent", dialog.gameObject, () => m.OpenPresent(false));
            Set(m, "tabPresent", tab);
            Set(m, "tabPresentImage", tab.gameObject.AddComponent<Image>());
            tab = Button("TabHistory", dialog.gameObject, () => m.OpenPresent(true));
            Set(m, "tabHistory", tab);
            Set(m, "tabHistoryImage", tab.gameObject.AddComponent<Image>());

            var prefab = Engine.Prefab("PresentItem");
            var item = prefab.AddComponent<PresentItem>();
            Set(item, "iconImage", Obj<Image>("Icon", prefab));
            Set(item, "titleText", Obj<Text>("Title", prefab));
            Set(item, "numText", Obj<Text>("Num", prefab));
            Set(item, "timeText", Obj<Text>("Time", prefab));
            Set(item, "getButton", Button("Get", prefab, item.OpenCheck).gameObject);
            Set(m, "infiniteScroll", Scroll(dialog.gameObject, prefab, m.SetItem));

            var multi = Dialog("MultiDialog", m.gameObject);
            Set(m, "multiDialog", multi);
            Button("ReceiveAll", dialog.gameObject, multi.Open);
            Button("All", multi.gameObject, m.GetAllPresent);
            Button("NotPiece", multi.gameObject, m.GetNotPiecePresent);

            var check = Dialog("CheckDialog", m.gameObject);
            Set(m, "checkDialog", check);
            Set(m, "iconImage", Obj<Image>("Icon", check.gameObject));
            Set(m, "itemText", Obj<Text>("Item", check.gameObject));
            Button("Get", check.gameObject, m.GetPresentOne);

            var get = Dialog("GetDialog", m.gameObject);
            Set(m, "getDialog", get);
            Set(m, "getDialogContent", Obj("Content", get.gameObject).transform);
            var node = Engine.Prefab("PresentGetNode").AddComponent<PresentGetNode>();
            Set(node, "text", Obj<Text>("Text", node.gameObject));
            Set(m, "getDialogPrefab", node);
            return m;
        }

        static void MissionItemParts(MissionItem item, GameObject go)
        {
            Set(item, "itemImage", Obj<Image>("Item", go));
            Set(item, "numText", Obj<Text>("Num", go));
            Set(item, "titleText", Obj<Text>("Title", go));
            Set(item, "iconObject", Obj("Icon", go));
            Set(item, "getObject", Button("Get", go, item.GetItem).gameObject);
            Set(item, "receivedObject", Obj("Received", go));
        }

        static MissionManager Mission(GameObject canvas)
        {
            var m = Obj<MissionManager>("Mission", canvas);
            var open = Button("MissionButton", m.gameObject, m.OpenMission);
            Set(m, "missionButton", open.gameObject);
            Set(m, "popAnimation", Obj("Pop", open.gameObject));
            Set(m, "dailyPopAnimation", Obj("DailyPop", open.gameObject));

            var dialog = Dialog("MissionDialog", m.gameObject);
            Set(m, "missionDialog", dialog);
            Set(m, "titleText", Obj<Text>("Title", dialog.gameObject));
            Set(m, "dailyMissionFrame", Obj("DailyFrame", dialog.gameObject, false));
            var prefab = Engine.Prefab("MissionItem");
            MissionItemParts(prefab.AddComponent<MissionItem>(), prefab);
            Set(m, "infiniteScroll", Scroll(dialog.gameObject, prefab, m.SetItem));
            var end = Obj<MissionItem>("EndMission", dialog.gameObject);
            MissionItemParts(end, end.gameObject);
            Set(m, "endMissionItem", end);

            var get = Dialog("PresentGetDialog", m.gameObject);
            Set(m, "presentGetDialog", get);
            Set(m, "itemSprite", Obj<Image>("Item", get.gameObject));
            Set(m, "numText", Obj<Text>("Num", get.gameObject));
            Button("Get", get.gameObject, m.GetItem);
            return m;
        }

        static LoginBonusManager LoginBonus(GameObject canvas)
        {
            var m = Obj<LoginBonusManager>("LoginBonus", canvas);
            var dialog = Obj("Dialog", m.gameObject, false);
            Set(m, "dialog", dialog);
            Set(m, "todayItemImage", Obj<Image>("Today", dialog));
            Set(m, "todayItemNum", Obj<Text>("TodayNum", dialog));
            Set(m, "nextItemImage", Obj<Image>("Next", dialog));
            Set(m, "nextItemNum", Obj<Text>("NextNum", dialog));
            Button("OK", dialog, () => dialog.SetActive(false));
            Set(m, "moviePopUp", Obj("MoviePopUp", m.gameObject, false));
            Set(m, "battleLogManager", BattleLog(canvas, "BattleLog", true));
            return m;
        }

        /// <summary>A battle list: the player's own battles (own) or the picked-up ones; a row's Watch asks in the check dialog, its leaders open the profiles.</summary>
        static BattleLogManager BattleLog(GameObject canvas, string name, bool own)
        {
            var m = Obj<BattleLogManager>(name, canvas);
            Set(m, "_userLogLoad", own);
            Button("Open", m.gameObject, m.Open);
            var dialog = Dialog("Dialog", m.gameObject);
            Set(m, "battlLogDialog", dialog);

            var prefab = Engine.Prefab("BattleLogItem");
            var item = prefab.AddComponent<BattleLogItem>();
            foreach (var side in new[] { "my", "enemy" })
            {
                var who = side == "my" ? "My" : "Enemy";
                Set(item, side + "ResultImage", Obj<Image>(who + "Result", prefab));
                Set(item, side + "NameText", Obj<Text>(who + "Name", prefab));
                Set(item, side + "RankImage", Obj<Image>(who + "Rank", prefab));
                Set(item, side + "BukunText", Obj<Text>(who + "Bukun", prefab));
                Set(item, side + "LeaderImage", Leader(who + "Leader", item, side == "enemy"));
            }
            foreach (var r in new[] { "win", "lose", "draw" }) Set(item, r + "Sprite", new Sprite { name = "log_" + r });
            Set(item, "massText", Obj<Text>("Mass", prefab));
            Set(item, "timeText", Obj<Text>("Time", prefab));
            Button("Watch", prefab, item.OpenPage);
            Set(m, "infiniteScroll", Scroll(dialog.gameObject, prefab, m.SetItem));

            var check = Dialog("CheckDialog", m.gameObject);
            Set(m, "checkDialog", check);
            Button("Watch", check.gameObject, m.Watch);
            return m;
        }

        /// <summary>A row's leader icon; a tap opens that side's profile (one closure a button, so that a row's clone calls its own item).</summary>
        static Image Leader(string name, BattleLogItem item, bool enemy) =>
            Button(name, item.gameObject, () => item.OpenProfile(enemy)).gameObject.AddComponent<Image>();

        static TimeRewardManager TimeReward(GameObject canvas, GameObject footer)
        {
            var m = Obj<TimeRewardManager>("TimeReward", canvas);
            var button = Button("TimeRewardButton", m.gameObject, m.GetTimeReward);
            Set(m, "button", button);
            Set(m, "animator", button.gameObject.AddComponent<Animator>());
            Set(m, "btReward", Obj("Reward", button.gameObject));
            Set(m, "effect", Obj("Effect", button.gameObject));
            Set(m, "popAnimation", Obj("Pop", button.gameObject));
            var frame = Obj("TimeFrame", button.gameObject);
            Set(m, "timeFrame", frame);
            Set(m, "text", Obj<Text>("Time", frame));
            Set(m, "footer", footer);

            var dialog = Obj<DialogOpenClose>("TimeRewardDialog", m.gameObject, false);
            Set(m, "timeRewardDialog", dialog);
            Button("Next", dialog.gameObject, m.NextAnimation);
            Set(m, "tuboAnimation", Obj<Animator>("Tubo", dialog.gameObject));
            Set(m, "particle", Obj("Particle", dialog.gameObject, false));
            var item = Obj("ItemParent", dialog.gameObject, false);
            Set(m, "itemParent", item);
            Set(m, "itemImage", Obj<Image>("Item", item));
            Set(m, "itemNum", Obj<Text>("Num", item));
            Set(m, "itemName", Obj<Text>("Name", item));
            Set(m, "itemHaveNum", Obj<Text>("HaveNum", item));
            Set(m, "descriptionParent", Obj("Description", dialog.gameObject, false));
            var got = Obj<Animator>("GetItem", dialog.gameObject, false);
            Set(m, "getItemAnimation", got);
            var images = new List<Image>();
            var nums = new List<Text>();
            for (int i = 0; i < 3; i++)
            {
                images.Add(Obj<Image>("Item" + i, got.gameObject));
                nums.Add(Obj<Text>("Num" + i, got.gameObject));
            }
            Set(m, "getItemImageList", images);
            Set(m, "getItemNumList", nums);
            return m;
        }
    }
}
