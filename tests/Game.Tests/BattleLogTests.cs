/*
 * Tests of the battle log and picked-up lists on Home, and of replaying a logged battle. Log posts
 * a battle straight to the game server's history endpoint, most often from the setup callback of
 * GameRun.Home. The tests then open the lists by taps and read the screen dump. Score pulls the
 * turn and square counts from the battle header so that replay steps can be compared.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BattleLogTests
    {
        /// <summary>The kifu the game wrote for a stage battle played in the Player (the player gote, won 23-7).</summary>
        const string Kifu = "0!1_1_695_250&5_5_634_248&3_3_649_218&4_4_614_241&6_6_664_245&7_7_673_253&2_2_644_237&8_8_685_262&12_13_666_232&9_9_679_251&10_11_740_253&11_12_733_241"
            + "~0_9_679_251&2_2_644_237&1_1_695_250&5_5_634_248&3_3_649_218&8_8_685_262&4_4_614_241&6_6_664_245&7_7_673_253&9_11_740_253&10_12_733_241&11_13_666_232"
            + "!1_4_0&1_3_6&2_5_0&5_2_6&5_6_0&3_1_6&0_5_1&4_0_6&3_4_1&6_3_5&9_4_2&7_2_5&8_6_1&2_1_5&6_5_2&8_4_4&7_6_2&12_6_4&10_6_3&9_5_4";

        /// <summary>Posts History/InsertHstBattle as BoardManager.SetResult does at the end of an online battle (the enemy: the data file's Hanako).</summary>
        static void Log(GameRun run, int result, int sente, int senteMass, int goteMass, string kifu = Kifu, string appVer = "1.2.0")
        {
            // A result of 0 reads as the player's win, 1 as a loss and 2 as a draw. Sente 1 makes
            // the player sente, and the list shows the player's squares first, so sente 0 with 7
            // and 23 gives "23-7" and sente 1 with 5 and 9 gives "5-9".
            var form = new Dictionary<string, string>
            {
                ["generate_id"] = MainManager.User.GenerateId, ["my_rank"] = "1", ["my_bukun"] = "30", ["enemy_id"] = "900002", ["enemy_name"] = "Hanako",
                ["enemy_rank"] = "2", ["enemy_bukun"] = "150", ["result"] = result.ToString(), ["result_type"] = "0", ["play_time"] = "90",
                ["sente"] = sente.ToString(), ["sente_mass"] = senteMass.ToString(), ["gote_mass"] = goteMass.ToString(), ["kifu"] = kifu, ["app_ver"] = appVer, ["iOS"] = "0",
            };
            using var http = new HttpClient();
            // Blocks on the post; EnsureSuccessStatusCode throws on an error status, so a refused
            // log fails the test at once.
            http.PostAsync(run.Url + "History/InsertHstBattle", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void LoggedBattlesShowInTheOwnListWithTheEnemyAndTheWonOnesInThePickedUpListWithoutNames()
        {
            using var run = GameRun.Home(r => { Log(r, 0, 0, 7, 23); Log(r, 1, 1, 5, 9, "", "1.1.10"); });
            var screen = run.Run("tap Canvas/BattleLog/Open", "show");
            // The older battle, the win, is row 1; its Time line is built from the first stored
            // battle's endTime.
            Assert.Contains("1\n          MyResult [log_win]\n          MyName \"\"\n          MyRank [league_rank_1]\n          MyBukun \"30\"\n          MyLeader (button) [chara_deckicon_1]\n"
                + "          EnemyResult [log_lose]\n          EnemyName \"Hanako\"\n          EnemyRank [league_rank_2]\n          EnemyBukun \"150\"\n          EnemyLeader (button) [chara_deckicon_9]\n"
                + "          Mass \"23-7\"\n          Time \"期限 " + run.User.Battles[0].endTime + " まで\"", screen);
            Assert.Contains("0\n          MyResult [log_lose]", screen);  // the newest first; the player sente
            Assert.Contains("EnemyResult [log_win]", screen);
            Assert.Contains("Mass \"5-9\"", screen);

            run.Run("tap Canvas/BattleLog/Dialog/Close", "tap Canvas/PicUp/Open");
            // Only the dump after the PicUp node is kept, so the checks see the picked-up list
            // alone.
            screen = run.Player.Show().Split("  PicUp")[1];
            // There the enemy's name is blank while the rank is kept.
            Assert.Contains("EnemyName \"\"\n          EnemyRank [league_rank_2]", screen);
            Assert.Contains("Mass \"23-7\"", screen);
            Assert.DoesNotContain("5-9", screen);
        }

        [Fact]
        public void TheListDropsBattlesOfAppsBefore119AndShowsADrawOnBothSides()
        {
            // The 1.1.8 battle is left out; the one with an empty app version still shows.
            using var run = GameRun.Home(r => { Log(r, 0, 0, 7, 23, appVer: "1.1.8"); Log(r, 2, 1, 12, 12, "", ""); });
            var screen = run.Run("tap Canvas/BattleLog/Open", "show");
            Assert.Contains("0\n          MyResult [log_draw]", screen);
            Assert.Contains("EnemyResult [log_draw]", screen);
            Assert.Contains("Mass \"12-12\"", screen);
            Assert.DoesNotContain("23-7", screen);
        }

        [Fact]
        public void AnEmptyLogOpensAnEmptyListAndTheNextOpenLoadsItAgain()
        {
            using var run = GameRun.Home();
            var screen = run.Run("tap Canvas/BattleLog/Open", "show");
            // Scroll ends with no rows, and PicUp follows at once.
            Assert.Contains("  BattleLog\n    Open (button)\n    Dialog\n      Close (button)\n      Scroll\n  PicUp", screen);

            Log(run, 0, 0, 7, 23);
            // This battle is logged after the first open and shows on the next open, so each open
            // fetches the log again.
            Assert.Contains("Mass \"23-7\"", run.Run("tap Canvas/BattleLog/Dialog/Close", "tap Canvas/BattleLog/Open", "show"));
        }

        [Fact]
        public void ARowsLeadersOpenTheEnemysAndTheOwnProfileButNotFromThePickedUpList()
        {
            using var run = GameRun.Home(r => Log(r, 0, 0, 7, 23));
            run.Run("tap Canvas/PicUp/Open", "tap Canvas/PicUp/Dialog/Scroll/0/EnemyLeader");
            // A leader tap in the picked-up list opens no profile dialog.
            Assert.DoesNotContain("  Profile\n    MyProfile (button)\n    dialog", run.Player.Show());

            run.Run("tap Canvas/PicUp/Dialog/Close", "tap Canvas/BattleLog/Open", "tap Canvas/BattleLog/Dialog/Scroll/0/EnemyLeader");
            var screen = run.Player.Show();
            Assert.Contains("nameText \"Hanako\"", screen);
            Assert.Contains("bukunText \"150\"", screen);
            Assert.Contains("charaImage [chara_deckicon_25]", screen);

            // Renaming the user before opening the own profile shows that it reads the current
            // user data, not the row, whose MyName is empty.
            run.User.Data.name = "Jiro";
            run.Run("tap Canvas/Profile/dialog/Close", "tap Canvas/BattleLog/Dialog/Scroll/0/MyLeader");
            Assert.Contains("nameText \"Jiro\"", run.Player.Show());
        }

        /// <summary>
        /// Gives an empty string when the header is not in the dump, so two such screens compare
        /// equal.
        /// </summary>
        static string Score(string screen) => Regex.Match(screen, "Turn \"\\d+/10\"\n    PlayerMass \"\\d+\"\n    EnemyMass \"\\d+\"").Value;

        [Fact]
        public void ARowsWatchReplaysTheKifuStepByStepOrOnItsOwnToTheLoggedResultAndSendsNothing()
        {
            using var run = GameRun.Home(r => Log(r, 0, 0, 7, 23));
            run.Run("tap Canvas/BattleLog/Open", "tap Canvas/BattleLog/Dialog/Scroll/0/Watch", "tap Canvas/BattleLog/CheckDialog/Watch");
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // Watching adds one to mission 8.
            Assert.Equal(1, run.User.Missions[8]);  // the video mission
            run.Run("tap Canvas/Header/Menu");
            var screen = run.Run("wait 3", "show");
            Assert.Contains("Kifu\n      Next (button)\n      Prev (button)", screen);
            Assert.DoesNotContain("Speed (button)", screen);
            // Next steps the replay forward and changes the score; a second Next changes it again,
            // and Prev returns to the score after the first Next.
            string start = Score(screen), next = Score(run.Run("tap Canvas/Header/Kifu/Next", "wait 3", "show"));
            Assert.NotEqual(start, next);
            Assert.NotEqual(next, Score(run.Run("tap Canvas/Header/Kifu/Next", "wait 3", "show")));
            Assert.Equal(next, Score(run.Run("tap Canvas/Header/Kifu/Prev", "wait 3", "show")));

            run.Run("tap Canvas/Menu/Close");
            // Polls up to 30 times, 5 seconds each, for the result screen.
            for (int i = 0; i < 30 && !screen.Contains("\n  Result\n"); i++) screen = run.Run("wait 5", "show");
            Assert.Contains("PlayerResult [result_win]\n    EnemyResult [result_lose]\n    PlayerMass \"23\"\n    EnemyMass \"7\"", screen);
            // The replay posts nothing: the log still holds the one battle, and no play record is
            // added.
            Assert.Single(run.User.Battles);
            Assert.Empty(run.User.PlayLog);
            run.Run("tap Canvas/Result/Next");
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
        }
    }
}
