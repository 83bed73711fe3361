/*
 * Checks the Home scene against a live server: what the first load shows, the tutorial steps,
 * news, presents, missions, the login bonus and the time reward. Each test sets server state
 * through GameRun.Home's callback, the server clock or direct edits. It then loads Home or taps
 * its dialogs and compares the screen text with the server user. Gets counts the user's item log
 * entries by type of gain, which shows how many rewards each action paid.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// The log stores get_type as the enum's number in text form, so the enum is cast to int
        /// and formatted to match.
        /// </summary>
        static int Gets(User u, DataManager.GetType type) => u.ItemLog.Count(x => x["get_type"] == ((int)type).ToString());

        [Fact]
        public void HomeLoadShowsLeaderNewsBadgesBonusAndTimer()
        {
            using var run = GameRun.Home();
            // The first load shows leader unit 1, the news title, the event pop-up, a badge on
            // presents, the login bonus for today and the next day, and the time reward button.
            var screen = run.Player.Show();
            Assert.Contains("Character [chara_1]", screen);
            Assert.Contains("Title \"サービス開始\"", screen);
            Assert.Contains("EventPopUp", screen);
            Assert.Contains("PresentButton (button)\n      Pop", screen);
            Assert.Contains("Today [coin]\n      TodayNum \"x1000\"\n      Next [ticket]\n      NextNum \"x2\"", screen);
            Assert.Contains("TimeRewardButton (button)", screen);
            // The client's unit list and season id match the server.
            Assert.Equal(run.User.Units.Count, DataManager.UserUnit.Count);
            Assert.Equal(GameServerHost.State.SeasonId, LeagueManager.SeasonId);
        }

        [Fact]
        public void TutorialAsksTermsAndNameThenLoadsHomeOrStartsTheTutorialBattle()
        {
            using var run = GameRun.Start();
            // The Home load raises progress 2 to 3 and shows the terms instead of the leader.
            run.User.Data.tutorial_progress = 2;
            var screen = run.Run("scene Home", "show");
            Assert.Equal(3, run.User.Data.tutorial_progress);
            Assert.Contains("Terms \"Terms of service", screen);
            Assert.DoesNotContain("Character [", screen);
            run.Run("tap Canvas/HomeTutorial/StartDialog/Next", "type Canvas/HomeTutorial/EndDialog/Name Taro", "tap Canvas/HomeTutorial/EndDialog/Finish");
            Assert.Equal(3, run.User.Data.tutorial_progress);  // the cover takes the tap until the terms are agreed
            run.Run("tap Canvas/HomeTutorial/EndDialog/Agree", "tap Canvas/HomeTutorial/EndDialog/Finish");
            // Agreeing and then Finish set progress 4 and the typed name, and the main Home loads.
            Assert.Equal((4, "Taro"), (run.User.Data.tutorial_progress, run.User.Data.name));
            Assert.Contains("Character [chara_1]", run.Player.Show());

            // With progress 1, loading Home starts the tutorial battle in the Game scene.
            run.User.Data.tutorial_progress = 1;
            run.Run("scene Home");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.True(HomeTutorialManager.IsTutorial && BoardManager.Tutorial);
        }

        [Fact]
        public void ReadingNewsMarksItOnTheServerAndTheMarkStays()
        {
            using var run = GameRun.Home();
            // Opening news row 1 marks news id 2 as read on the server; after a reload, row 0
            // still shows the closed icon and row 1 the open one.
            var screen = run.Run("tap Canvas/News/NewsDialog/Scroll/1/Open", "show");
            Assert.Contains("Message \"初回半額！\"", screen);
            Assert.Equal(new[] { 2 }, run.User.ReadNews);
            screen = run.Run("scene Home", "tap Canvas/News/NewsButton", "show");
            Assert.Contains("0\n          Icon [closeSprite]", screen);
            Assert.Contains("1\n          Icon [openSprite]", screen);
        }

        [Fact]
        public void PresentsAreReceivedOneOrFiftyACallAndNotTwice()
        {
            // Adds sixty presents on the server before Home loads.
            using var run = GameRun.Home(r => { for (int i = 0; i < 60; i++) GameServerHost.State.AddPresent(r.User, 1, 1, 10, "t", "t"); });
            var u = run.User;
            int units = u.Units.Count, coin = u.Data.coin;
            // Receiving row 1 gives unit 15, adds it to both the server and the client unit lists,
            // and logs one Present entry.
            var screen = run.Run("tap Canvas/Present/PresentButton", "tap Canvas/Present/PresentDialog/Scroll/1/Get", "tap Canvas/Present/CheckDialog/Get", "show");
            Assert.Contains("Text \"・ ユニット15 x1\"", screen);
            Assert.Equal((units + 1, units + 1), (u.Units.Count, DataManager.UserUnit.Count));
            Assert.Equal(1, Gets(u, DataManager.GetType.Present));
            // Calling the receive method again directly sends nothing more: 64 presents stay and
            // the history holds one entry, so there were 65 before.
            run.Run("call PresentManager.GetPresentOne");
            Assert.Equal((64, 1), (u.Presents.Count, u.PresentHistory.Count));

            // Receive all takes 50 per call: 64 − 50 leaves 14, the log reaches 1 + 50 = 51, and
            // the coin paid matches on server and client.
            run.Run("tap Canvas/Present/GetDialog/Close", "tap Canvas/Present/PresentDialog/ReceiveAll", "tap Canvas/Present/MultiDialog/All");
            Assert.Equal(14, u.Presents.Count);
            Assert.Equal(coin + 470, u.Data.coin);
            Assert.Equal(u.Data.coin, DataManager.Data.coin);
            Assert.Equal(51, Gets(u, DataManager.GetType.Present));
        }

        [Fact]
        public void ClearedMissionsPayTheirRewardFromTheNormalAndTheDailyList()
        {
            using var run = GameRun.Home();
            // Clearing the Gacha mission and reloading Home makes row 3 payable; getting it pays
            // 1000 coin, sets mission 5 to 2 and logs one Mission entry.
            run.Run("call MissionManager.MissionClear Gacha", "scene Home", "tap Canvas/Mission/MissionButton");
            var screen = run.Run("tap Canvas/Mission/MissionDialog/Scroll/3/Get", "tap Canvas/Mission/PresentGetDialog/Get", "show");
            Assert.Contains("coinNum \"11000\"", screen);
            Assert.Equal((11000, 2), (run.User.Data.coin, run.User.Missions[5]));
            Assert.Equal(1, Gets(run.User, DataManager.GetType.Mission));

            // With normal missions 2 to 9 marked received and daily 102 marked cleared, row 1
            // after a reload sits under the daily title; getting it sets 102 to 2, brings soul to
            // 1050 and logs one DailyMission entry.
            foreach (var id in new[] { 2, 3, 4, 5, 6, 7, 8, 9 }) run.User.Missions[id] = 2;
            run.User.DailyMissions[102] = 1;
            screen = run.Run("scene Home", "tap Canvas/Mission/MissionDialog/Scroll/1/Get", "tap Canvas/Mission/PresentGetDialog/Get", "show");
            Assert.Contains("Title \"デイリーミッション\"", screen);
            Assert.Equal((1050, 2), (run.User.Data.soul, run.User.DailyMissions[102]));
            Assert.Equal(1, Gets(run.User, DataManager.GetType.DailyMission));
        }

        [Fact]
        public void LoginBonusShowsOnTheFirstHomeOfADayAndTheSecondDayClearsTheLoginMission()
        {
            using var run = GameRun.Home();
            // Moving the server clock forward a day makes the next Home load the second login day;
            // today now shows the ticket x2 that day one showed as next.
            GameServerHost.State.Clock = TimeSpan.FromDays(1);
            var screen = run.Run("scene Home", "show");
            Assert.Contains("Today [ticket]\n      TodayNum \"x2\"\n      Next [soul]\n      NextNum \"x100\"", screen);
            // Mission 6 is now cleared, and a second load on the same day shows no bonus.
            Assert.Equal(1, run.User.Missions[6]);
            Assert.DoesNotContain("TodayNum", run.Run("scene Home", "show"));
        }

        [Fact]
        public void TimeRewardIsTakenWhenTheCountdownHasRunOutAndRefusedBefore()
        {
            using var run = GameRun.Home();
            var u = run.User;
            // Taking the reward logs 3 TimeReward entries and restarts the countdown just under
            // four hours.
            run.Run("tap Canvas/TimeReward/TimeRewardButton");
            Assert.Equal(3, Gets(u, DataManager.GetType.TimeReward));
            Assert.Contains("Time \"03:59:5", run.Player.Show());
            var screen = run.Run("tap Canvas/TimeReward/TimeRewardDialog/Next", "show");
            Assert.Contains("ItemParent", screen);
            // The dialog pages with Next, and four more taps close it.
            for (int i = 0; i < 4; i++) run.Run("tap Canvas/TimeReward/TimeRewardDialog/Next");
            Assert.DoesNotContain("TimeRewardDialog", run.Player.Show());

            var items = (u.Data.coin, u.Data.soul, u.Data.spirit, u.Data.ticket, u.Items.Sum(x => x.Value));
            run.Run("tap Canvas/TimeReward/TimeRewardButton");
            // A direct call before the countdown ends gets a communication error, and nothing
            // changes on the server.
            Assert.Contains("CommunicationError", run.Run("call TimeRewardManager.GetTimeReward", "show"));
            Assert.Equal(items, (u.Data.coin, u.Data.soul, u.Data.spirit, u.Data.ticket, u.Items.Sum(x => x.Value)));
            Assert.Equal(3, Gets(u, DataManager.GetType.TimeReward));

            // Four hours later, Retry sends the refused call again, and it now pays 3 more
            // entries.
            GameServerHost.State.Clock = TimeSpan.FromHours(4);
            run.Run("tap MainManager/CommunicationError/Retry");
            Assert.Equal(6, Gets(u, DataManager.GetType.TimeReward));
        }
    }
}
