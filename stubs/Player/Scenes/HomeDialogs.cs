// Stands in for the Home scene's dialogs that the header and the home buttons open (league, ranking, profile, help, device change, exit, rate).
// Animation events: the league result's clip calls LeagueManager.ChangeRank and ShowPresent, the reward's pop clip ShowOK (SceneKit.Clip).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Player.Scenes.HeaderFooter;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class HomeDialogs
    {
        /// <summary>The dialogs, as children of the Home scene's canvas; home is the HomeManager's object.</summary>
        public static void Build(GameObject canvas, GameObject home)
        {
            League(canvas, home.GetComponent<HomeManager>());
            Ranking(canvas);
            Profile(canvas);
            Help(canvas);
            Device(canvas);

            var exit = Obj<ExitManager>("Exit", canvas);
            var ask = Obj("exitDialog", exit.gameObject, false);
            Set(exit, "exitDialog", ask);
            Button("Yes", ask, exit.ExitButton);
            Button("No", ask, () => ask.SetActive(false));

            Rate(canvas);
            var mail = Obj<DialogOpenClose>("FeedBack", canvas, false);
            Button("Contact", canvas, mail.Open);
            Button("Close", mail.gameObject, mail.Close);
            var form = mail.gameObject.AddComponent<FeedBackManager>();
            Set(form, "mailObject", mail.gameObject);
            var dropdown = Put<Dropdown>(form, "dropdown", mail.gameObject);
            dropdown.captionText = Obj<Text>("Caption", dropdown.gameObject);
            var gmail = Put<InputField>(form, "gmailInputField", mail.gameObject);
            Put<Text>(form, "defaultLabel", gmail.gameObject);
            Put<InputField>(form, "textInputField", mail.gameObject);
            Put<Text>(form, "errorLabel", mail.gameObject);
            Button("Mail", mail.gameObject, form.OpenMailer);
        }

        /// <summary>The league dialog and the result dialog, on the LeagueManager that HomeManager holds (made here when the Home scene gives none).</summary>
        static void League(GameObject canvas, HomeManager home)
        {
            var field = typeof(HomeManager).GetField("leagueManager", BindingFlags.Instance | BindingFlags.NonPublic);
            var league = home != null ? field.GetValue(home) as LeagueManager : null;
            if (league == null)
            {
                league = Obj<LeagueManager>("League", canvas);
                if (home != null) Set(home, "leagueManager", league);
            }
            var l = league.gameObject;
            Button("Open", l, league.Open);
            var dialog = Dialog(league, "dialog", l).gameObject;
            foreach (var f in new[] { "seasonText", "helpText", "bukunText", "upBorderText", "downBorderText" }) Put<Text>(league, f, dialog);
            Put<Image>(league, "rankImage", dialog);

            var resultDialog = Put<DialogOpenClose>(league, "resultDialog", l, false);
            var result = resultDialog.gameObject;
            Set(league, "resultAnimator", result.AddComponent<Animator>());
            foreach (var f in new[] { "resultSeasonText", "resultBorderText", "resultBorderNumText", "resultBukunText" }) Put<Text>(league, f, result);
            Put<Image>(league, "resultImage", result);
            Put<Image>(league, "resultRankImage", result);
            // the result's clip changes the rank, then shows the reward (ShowPresent); the reward's pop clip shows OK
            Clip(result, 0.5f, league.ChangeRank, league.ShowPresent);
            var reward = Obj("rewardParent", result, false);
            Set(league, "rewardParent", reward);
            Put<Image>(league, "rewardImage", reward);
            Put<Text>(league, "rewardNum", reward);
            Clip(reward, 0.5f, league.ShowOK);
            Set(league, "popAnimation", Obj("popAnimation", result, false));
            var ok = Obj("btOK", result, false);
            Set(league, "btOK", ok);
            Button("OK", ok, resultDialog.Close);
        }

        static void Ranking(GameObject canvas)
        {
            var ranking = Obj<RankingManager>("Ranking", canvas);
            Button("Open", ranking.gameObject, ranking.OpenRanking);
            var dialog = Dialog(ranking, "rankingDialog", ranking.gameObject).gameObject;
            Put<Text>(ranking, "seasonText", dialog);
            Put<Text>(ranking, "restText", dialog);
            var other = Button("buttonObject", dialog, ranking.OpenOtherRanking).gameObject;
            Set(ranking, "buttonObject", other);
            Put<Text>(ranking, "buttonText", other);
            var scroll = Put<InfiniteScroll>(ranking, "infiniteScroll", dialog);
            scroll.itemPrototype = RankingRow("Row", scroll.gameObject).gameObject;
            scroll.onUpdateItem.AddListener(ranking.SetItem);
            Set(ranking, "myRankingItem", RankingRow("myRankingItem", dialog));
        }

        /// <summary>A ranking row; a tap opens that user's profile.</summary>
        static RankingItem RankingRow(string name, GameObject parent)
        {
            var row = Obj<RankingItem>(name, parent);
            row.gameObject.AddComponent<Button>().onClick.AddListener(row.OpenProfile);
            return row;
        }

        static void Profile(GameObject canvas)
        {
            var profile = Obj<ProfileManager>("Profile", canvas);
            var mine = Obj<ProfileButton>("MyProfile", profile.gameObject);
            mine.gameObject.AddComponent<Button>().onClick.AddListener(mine.OpenMyProfile);
            var dialog = Dialog(profile, "dialog", profile.gameObject).gameObject;
            foreach (var f in new[] { "nameText", "rankText", "bukunText", "bestBukunText", "bestWinText", "battleCountText" }) Put<Text>(profile, f, dialog);
            Put<UnitNodeBase>(profile, "unitNodeBase", dialog);
        }

        static void Help(GameObject canvas)
        {
            var help = Obj<HelpManager>("Help", canvas);
            Button("Open", help.gameObject, help.Open);
            var scroll = Put<InfiniteScroll>(help, "infiniteScroll", Dialog(help, "dialog", help.gameObject).gameObject);
            var node = Obj<HelpNode>("Node", scroll.gameObject);
            node.gameObject.AddComponent<Button>().onClick.AddListener(node.OpenInnerDialog);
            Put<Text>(node, "title", node.gameObject);
            scroll.itemPrototype = node.gameObject;
            scroll.onUpdateItem.AddListener(help.SetItem);
            var inner = Dialog(help, "innerDialog", help.gameObject).gameObject;
            Put<Text>(help, "innerDialogTitle", inner);
            Put<Text>(help, "innerDialogText", inner);
        }

        static void Device(GameObject canvas)
        {
            var device = Obj<DeviceChengeController>("DeviceChange", canvas);
            var d = device.gameObject;
            Button("Issue", d, device.Issue);
            Button("Inheritance", d, device.OpenInheritance);
            device.issue = Content(d, "issue", true);
            device.inheritance = Content(d, "inheritance", false);
            Button("OK", device.inheritance.dialog.gameObject, device.Inheritance);
        }

        static DeviceChengeController.DeviceChengeContent Content(GameObject parent, string name, bool expiry)
        {
            var c = new DeviceChengeController.DeviceChengeContent();
            c.dialog = Dialog(c, "dialog", parent);
            c.dialog.name = name;
            Put<InputField>(c, "device", c.dialog.gameObject);
            Put<InputField>(c, "serial", c.dialog.gameObject);
            if (expiry) Put<InputField>(c, "expirationDate", c.dialog.gameObject);
            return c;
        }

        /// <summary>GeneralController (the rate settings), the app-rating questions and the store rating dialog; stage: their stage version (the Game scene's treasure screen).</summary>
        public static SecondRateDialog Rate(GameObject canvas, bool stage = false)
        {
            Obj<GeneralController>("GeneralController", canvas);
            var second = Obj<SecondRateDialog>("Rate", canvas);
            var s = second.gameObject;
            Set(second, "stage", stage);
            var one = Obj("dialog1", s, false);
            Button("Yes", one, second.DialogPositive1);
            Button("No", one, second.Dialognegative1);
            var two = Obj("dialog2", s, false);
            Put<InputField>(second, "inputField", two);
            Button("Send", two, second.DialogPositive2);
            Button("Cancel", two, second.Dialognegative2);
            var three = Obj("dialog3", s, false);
            Button("OK", three, second.DialogPositive3);
            var rate = Obj<RateDialog>("rateDialog", s, false);
            foreach (var f in new[] { "titleText", "messageText", "rateButtonText", "laterButtonText", "refuseButtonText" }) Put<Text>(rate, f, rate.gameObject);
            Button("Rate", rate.gameObject, rate.RatePositive);
            Button("Later", rate.gameObject, rate.RateNeutral);
            Button("Refuse", rate.gameObject, rate.RateNegative);
            Set(rate, "rateDialog", rate.gameObject);
            Set(rate, "stage", stage);
            Set(second, "dialog1", one);
            Set(second, "dialog2", two);
            Set(second, "dialog3", three);
            Set(second, "rateDialog", rate.gameObject);
            return second;
        }
    }
}
