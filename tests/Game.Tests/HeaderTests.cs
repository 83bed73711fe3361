/*
 * Checks the shared Home panels against a live server: the header's name, rank and currencies,
 * coin and store purchases, the footer, and the league, ranking, profile, help, device change,
 * exit, rate and feedback dialogs. Most tests start from GameRun.Home, or edit the server user and
 * load Home again, then read texts back by path through At. The server state is read directly to
 * confirm what was sent. StoreStandIn.Pays is a static switch shared across tests, so it is reset
 * after use.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using Player;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The header, the footer and the Home dialogs.</summary>
    public class HeaderTests
    {
        /// <summary>What the Texts or InputFields at Canvas/dir/each name show.</summary>
        static string[] At(GameRun run, string dir, params string[] names) => names.Select(n => run.Player.Find("Canvas/" + dir + "/" + n))
            .Select(go => go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>().text).ToArray();

        [Fact]
        public void HeaderShowsNameRankAndCurrenciesAndFollowsChangesAndTheSpecifiedTextOpens()
        {
            using var run = GameRun.Start();
            // With progress 3, loading Home opens the tutorial dialogs that set the name.
            run.User.Data.tutorial_progress = 3;
            run.Run("scene Home", "tap Canvas/HomeTutorial/StartDialog/Next", "type Canvas/HomeTutorial/EndDialog/Name Taro",
                "tap Canvas/HomeTutorial/EndDialog/Agree", "tap Canvas/HomeTutorial/EndDialog/Finish");
            // A fresh user shows rank 1, 0 bukun, 100 diamonds and 10000 coin in the header.
            Assert.Equal(new[] { "Taro", "1", "0", "100", "10000" },
                At(run, "Header", "nameText", "rankNum", "bukunNum", "diamondNum", "coinNum"));

            (run.User.Data.exp, run.User.Data.bukun, run.User.Data.diamond) = (31, 45, 7);
            // Values changed on the server show only after Home loads again, and 31 exp shows as
            // rank 3.
            run.Run("scene Home");
            Assert.Equal(new[] { "3", "45", "7" }, At(run, "Header", "rankNum", "bukunNum", "diamondNum"));

            // Shop and then the Specified link open a dialog whose text starts with the fixed
            // heading.
            run.Run("tap Canvas/Header/Shop", "tap Canvas/Header/shopDialog/Specified");
            Assert.StartsWith("Specified commercial transactions", At(run, "Header/specifiedDialog", "specifiedText")[0]);
        }

        [Fact]
        public void CoinsForDiamondsAndWithTooFewDiamondsNothingIsSent()
        {
            using var run = GameRun.Home();
            run.Run("tap Canvas/Header/Shop");
            // The first coin pack gives 1000 coin for 7 diamonds.
            Assert.Equal(new[] { "1000", "7" }, At(run, "Header/shopDialog/Coin1", "itemNum", "itemValue"));
            run.Run("tap Canvas/Header/shopDialog/Coin1", "tap Canvas/Header/checkDialog/Buy");
            // 100 − 7 = 93 diamonds and 10000 + 1000 = 11000 coin show in the header and the end
            // dialog, and the server logs one item entry.
            Assert.Equal(new[] { "93", "11000", "x1000" }, At(run, "Header", "diamondNum", "coinNum", "buyEndDialog/itemNumText"));
            Assert.Equal((93, 11000, 1), (run.User.Data.diamond, run.User.Data.coin, run.User.ItemLog.Count));

            // Coin4 needs more than the 93 diamonds left. No end dialog and no communication error
            // show, and the server's diamonds, coin and log stay the same.
            run.Run("tap Canvas/Header/buyEndDialog/Close", "tap Canvas/Header/shopDialog/Coin4", "tap Canvas/Header/checkDialog/Buy");
            Assert.DoesNotContain("buyEndDialog", run.Player.Show());
            Assert.DoesNotContain("CommunicationError", run.Player.Show());
            Assert.Equal((93, 11000, 1), (run.User.Data.diamond, run.User.Data.coin, run.User.ItemLog.Count));
        }

        [Fact]
        public void TheStoreListsSixProductsAnUnpaidPurchaseAddsNothingAndAPaidOneAddsTheDiamonds()
        {
            using var run = GameRun.Home();
            run.Run("tap Canvas/Header/Shop");
            // The store lists its products by id, checked here by the prices of the first and the
            // sixth.
            Assert.Equal(new[] { "￥120", "￥12200" }, At(run, "Header/shopDialog", "com.example.boardgame.diamond_1/itemValue", "com.example.boardgame.diamond_6/itemValue"));

            // While the store does not pay, the tap adds no diamonds and the server records no
            // transaction.
            run.Run("tap Canvas/Header/shopDialog/com.example.boardgame.diamond_2");
            Assert.DoesNotContain("buyEndDialog", run.Player.Show());
            Assert.Equal((100, 0), (run.User.Data.diamond, GameServerHost.State.Transactions.Count));

            // Pays is put back in finally, so later tests see an unpaid store again even if the
            // tap throws.
            StoreStandIn.Pays = true;
            try { run.Run("tap Canvas/Header/shopDialog/com.example.boardgame.diamond_2"); }
            finally { StoreStandIn.Pays = false; }
            // The paid product adds 55 diamonds to 100, which shows in the header and as x55 in
            // the end dialog.
            Assert.Equal(155, run.User.Data.diamond);
            Assert.Equal(new[] { "155", "x55" }, At(run, "Header", "diamondNum", "buyEndDialog/itemNumText"));
            // The purchase writes one log entry typed Purchase, with the amounts before and after.
            var log = run.User.ItemLog.Single(x => x["get_type"] == ((int)DataManager.GetType.Purchase).ToString());
            Assert.Equal(("100", "155"), (log["item_before"], log["item_after"]));
            // The client's stored purchase count goes to 1.
            Assert.Equal(1, SaveData.PurchaseNum);
        }

        [Fact]
        public void EachFooterButtonLoadsItsScene()
        {
            using var run = GameRun.Home();
            // Home's own footer button shows its off sprite.
            Assert.Contains("Home (button) [footer_home_off]", run.Player.Show());
            foreach (var scene in new[] { "Event", "Deck", "Home", "Gacha", "Shop" })
            {
                // Home loads again before each tap, so every button, Home included, is pressed
                // from the Home scene.
                run.Run("scene Home", "tap Canvas/Footer/" + scene);
                Assert.Equal(scene, SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void LeagueShowsTheSeasonAndALeagueChangeShowsOnceAndIsCleared()
        {
            using var run = GameRun.Home();
            run.Run("tap Canvas/League/Open");
            // The season text holds the separator between its two ends; the up border is 100 and
            // there is no down border.
            Assert.Contains("～", At(run, "League/dialog", "seasonText")[0]);
            Assert.Equal(new[] { "100", "-" }, At(run, "League/dialog", "upBorderText", "downBorderText"));

            // Bukun is 120, above the up border of 100, and a new season starts; the next Home
            // load reads the league change.
            run.User.Data.bukun = 120;
            GameServerHost.State.NewSeason();
            run.Run("scene Home");
            // The server field is emptied once Home has read it, and the result dialog then shows
            // the border label, border 100, bukun 120 and a reward of 30.
            Assert.Equal("", run.User.Data.league_change);
            Assert.Equal(new[] { "昇格ライン", "100", "120", "x30" },
                At(run, "League/resultDialog", "resultBorderText", "resultBorderNumText", "resultBukunText", "rewardParent/rewardNum"));
            Assert.Contains("resultRankImage [league_rank_2]\n      rewardParent", run.Player.Show());  // the result's clips run by themselves
            run.Run("tap Canvas/League/resultDialog/btOK/OK");
            Assert.DoesNotContain("resultDialog", run.Player.Show());
            // A second Home load finds league_change empty and shows no result.
            run.Run("scene Home");
            Assert.DoesNotContain("resultDialog", run.Player.Show());
        }

        /// <summary>Another user on the server, with that name and bukun.</summary>
        static User Other(string name, int bukun)
        {
            // Registers another user directly on the server, outside the client, then sets that
            // user's name and bukun.
            var u = GameServerHost.State.Register("English", "1.2.0", "x");
            (u.Data.name, u.Data.bukun) = (name, bukun);
            return u;
        }

        [Fact]
        public void RankingListsThisSeasonAndTheLastByBukunWithTheOwnRow()
        {
            using var run = GameRun.Start();
            run.User.Data.tutorial_progress = 4;
            // Hana ends the last season on 80 and the own user on 50; NewSeason closes that
            // season, then Jiro's 30 and the own 40 count for the current one.
            Other("Hana", 80);
            run.User.Data.bukun = 50;
            GameServerHost.State.NewSeason();
            Other("Jiro", 30);
            run.User.Data.bukun = 40;
            run.Run("scene Home", "tap Canvas/Ranking/Open");
            // The current season lists bukun 40, 30 and 0, and the own row ranks 1st with 40.
            Assert.Equal(new[] { "40", "30", "0" }, At(run, "Ranking/rankingDialog/infiniteScroll", "0/userBukunText", "1/userBukunText", "2/userBukunText"));
            Assert.Equal(new[] { "1", "40" }, At(run, "Ranking/rankingDialog/myRankingItem", "rankText", "userBukunText"));

            // buttonObject switches to the last season, which shows as ended.
            run.Run("tap Canvas/Ranking/rankingDialog/buttonObject");
            Assert.Equal("終了しました", At(run, "Ranking/rankingDialog", "restText")[0]);
            // Hana leads the last season; the own user ranks 2nd with 50, and its name was never
            // set here.
            Assert.Equal(new[] { "Hana", "" }, At(run, "Ranking/rankingDialog/infiniteScroll", "0/userNameText", "1/userNameText"));
            Assert.Equal(new[] { "2", "50" }, At(run, "Ranking/rankingDialog/myRankingItem", "rankText", "userBukunText"));
        }

        [Fact]
        public void ProfileShowsTheOwnAndAnotherUsersFromARankingRow()
        {
            // The own bukun and best win are set before Home loads, so the own profile later shows
            // 10 and 3.
            using var run = GameRun.Home(r => (r.User.Data.bukun, r.User.Data.best_winning) = (10, 3));
            Other("Hana", 80).Data.battle_total_win_count = 7;
            // Row 0 of the ranking is Hana, the top bukun, and tapping it opens her profile with
            // 80 bukun and 7 wins.
            run.Run("tap Canvas/Ranking/Open", "tap Canvas/Ranking/rankingDialog/infiniteScroll/0");
            Assert.Equal(new[] { "Hana", "80", "7" }, At(run, "Profile/dialog", "nameText", "bukunText", "battleCountText"));

            // MyProfile reuses the same dialog for the own data.
            run.Run("tap Canvas/Profile/dialog/Close", "tap Canvas/Profile/MyProfile");
            Assert.Equal(new[] { "10", "3" }, At(run, "Profile/dialog", "bukunText", "bestWinText"));
        }

        [Fact]
        public void HelpListsItsPagesAndOpensOne()
        {
            using var run = GameRun.Home();
            run.Run("tap Canvas/Help/Open");
            // Rows count from 0, so row 8 holds the ninth help page; tapping row 2 opens page 3
            // with its text.
            Assert.Equal("ヘルプ9", At(run, "Help/dialog/infiniteScroll/8", "title")[0]);
            run.Run("tap Canvas/Help/dialog/infiniteScroll/2");
            Assert.Equal(new[] { "ヘルプ3", "ヘルプ3の説明です。" }, At(run, "Help/innerDialog", "innerDialogTitle", "innerDialogText"));
        }

        [Fact]
        public void DeviceChangeTakesOverTheUserAndAWrongCodeIsRefused()
        {
            using var run = GameRun.Home();
            var first = run.User;
            run.Run("tap Canvas/DeviceChange/Issue");
            // Issuing a change code shows the public id, the code and its expiry, formatted the
            // way the server formats times.
            var (id, code) = (first.PublicId, first.ChangeCode);
            Assert.Equal(new[] { id, code, ServerState.Time(first.ChangeCodeExpire) }, At(run, "DeviceChange/issue", "device", "serial", "expirationDate"));

            // A second data folder for the new phone; it is deleted in finally, since Dispose
            // removes only run.Data.
            var phone = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                // Start boots the client on the new folder, which registers a new user there;
                // Inherit enters the first user's id and the given code from Home.
                void Start() { run.Player.Dispose(); run.Player = PlayerHost.Start(run.Url, phone); }
                void Inherit(string serial) => run.Run("scene Home", "tap Canvas/DeviceChange/Inheritance",
                    "type Canvas/DeviceChange/inheritance/device " + id, "type Canvas/DeviceChange/inheritance/serial " + serial, "tap Canvas/DeviceChange/inheritance/OK");
                Start();
                // The new phone's user gets progress 4, so Home loads past the tutorial.
                run.User.Data.tutorial_progress = 4;
                // A wrong code brings up a communication error and leaves both users on the
                // server.
                Inherit("WRONG");
                Assert.Contains("CommunicationError", run.Player.Show());
                Assert.Equal(2, GameServerHost.State.Users.Count);

                Start();
                // The right code takes the client back to Title.
                Inherit(code);
                Assert.Equal("Title", SceneManager.GetActiveScene().name);
                // After another boot on the new folder, the server holds only the first user, and
                // the client uses its ids.
                Start();
                Assert.Same(first, Assert.Single(GameServerHost.State.Users));
                Assert.Equal((first.GenerateId, first.PublicId), (MainManager.User.GenerateId, SaveData.PublicId));
            }
            finally
            {
                // Player is disposed and cleared here, so the run's own Dispose does not dispose
                // it a second time.
                run.Player.Dispose();
                run.Player = null;
                Directory.Delete(phone, true);
            }
        }

        [Fact]
        public void TheBackKeyOpensTheExitDialogAndYesQuits()
        {
            using var run = GameRun.Home();
            // Escape acts as the back key; Yes quits, and the host reports itself stopped.
            run.Run("key Escape");
            Assert.Contains("exitDialog", run.Player.Show());
            Assert.Contains("(the game quit)", run.Run("tap Canvas/Exit/exitDialog/Yes"));
            Assert.True(run.Player.Stopped);
        }

        [Fact]
        public void TheRateDialogOpensAfterTheCountAndLaterCountsAgainThenRateOpensTheStore()
        {
            using var run = GameRun.Home();
            // Home has loaded once in GameRun.Home, and this second load shows no rate dialog.
            run.Run("scene Home");
            Assert.DoesNotContain("dialog1", run.Player.Show());
            // The third Home load shows the first dialog, and Yes leads on to the rate dialog.
            run.Run("scene Home", "tap Canvas/Rate/dialog1/Yes");
            Assert.Equal(new[] { "このアプリを気に入っていただけましたか？", "評価しない" }, At(run, "Rate/rateDialog", "titleText", "refuseButtonText"));
            // Later starts the count again: two more loads show nothing, and the third shows the
            // dialog again.
            run.Run("tap Canvas/Rate/rateDialog/Later", "scene Home", "scene Home");
            Assert.DoesNotContain("dialog1", run.Player.Show());
            run.Run("scene Home", "tap Canvas/Rate/dialog1/Yes");
            // Rate opens the store page, and after it three more Home loads show no dialog.
            Assert.Contains("open URL: market://details?id=com.obveza.sengokushogi", run.Run("tap Canvas/Rate/rateDialog/Rate"));
            run.Run("scene Home", "scene Home", "scene Home");
            Assert.DoesNotContain("dialog1", run.Player.Show());
        }

        [Fact]
        public void TheSecondRateDialogSendsItsTextAndTheMailFormOpensAMailto()
        {
            using var run = GameRun.Home();
            // Counting Home's own load, the third load shows dialog1; No leads to dialog2, whose
            // Send with no text keeps it open.
            run.Run("scene Home", "scene Home", "tap Canvas/Rate/dialog1/No", "tap Canvas/Rate/dialog2/Send");
            Assert.Contains("dialog2", run.Player.Show());
            // Once text is typed, Send moves on to dialog3, and the server stores a single
            // feedback entry with category 0 and the user's id.
            run.Run("type Canvas/Rate/dialog2/inputField \"More stages please\"", "tap Canvas/Rate/dialog2/Send");
            Assert.Contains("dialog3", run.Player.Show());
            var sent = Assert.Single(GameServerHost.State.Feedback);
            Assert.Equal(("More stages please", "0", run.User.GenerateId), (sent["text"], sent["category"], sent["generate_id"]));

            // The contact form opens no mail while its address field is empty.
            run.Run("tap Canvas/Contact", "type Canvas/FeedBack/textInputField \"The board froze\"");
            Assert.DoesNotContain("open URL", run.Run("tap Canvas/FeedBack/Mail"));
            run.Run("type Canvas/FeedBack/gmailInputField taro@example.com");
            // With the address filled in, Mail opens a mailto link whose escaped body carries the
            // typed text.
            var url = run.Run("tap Canvas/FeedBack/Mail");
            Assert.StartsWith("open URL: mailto:feedback@app.example?subject=", url);
            Assert.Contains(Uri.EscapeDataString("Gmail    : taro@gmail.com"), url);
            Assert.Contains(Uri.EscapeDataString("The board froze"), url);
        }
    }
}
