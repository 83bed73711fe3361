// Stand-in for the game server's play API: Home, Gacha, Shop, Stage, Season, History and Picup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Routes
    {
        static JsonNode Row(Req r, string table, string key) =>
            r.S.Seed[table].AsArray().FirstOrDefault(x => (int)x["id"] == r.Int(key)) ?? throw new Refusal("unknown " + table + " " + r.Str(key));

        /// <summary>The missions with this user's clear/received marks; the normal list's last one clears when all the others have.</summary>
        static List<JsonObject> Missions(ServerState s, User u, bool daily)
        {
            var marks = daily ? u.DailyMissions : u.Missions;
            var list = s.Seed[daily ? "dailyMissions" : "missions"].AsArray()
                .Select(m => GameServerHost.Pub(m, ("clear", marks.GetValueOrDefault((int)m["id"]) >= 1), ("received", marks.GetValueOrDefault((int)m["id"]) == 2)))
                .ToList();
            if (!daily && list.Count > 1) list[^1]["clear"] = list.Take(list.Count - 1).All(m => (bool)m["clear"]);
            return list;
        }

        static (JsonObject mission, Dictionary<int, int> marks) Mission(Req r)
        {
            foreach (var daily in new[] { false, true })
            {
                var m = Missions(r.S, r.User, daily).Find(x => (int)x["id"] == r.Int("id"));
                if (m != null) return (m, daily ? r.User.DailyMissions : r.User.Missions);
            }
            throw new Refusal("unknown mission");
        }

        static object Shop(Req r) => new
        {
            dataDto = r.User.Data,
            shop = r.S.Seed["shop"].AsArray().Select(x => GameServerHost.Pub(x, ("dailyLimit", ShopLeft(r.User, x)))),
            result = 0,
        };

        /// <summary>Buys left today (-1: no daily limit).</summary>
        static int ShopLeft(User u, JsonNode x) =>
            (int)x["dailyLimit"] < 0 ? -1 : Math.Max(0, (int)x["dailyLimit"] - u.ShopToday.GetValueOrDefault((int)x["id"]));

        /// <summary>Plays left today of a limited stage (stageType > 0).</summary>
        static int StageLeft(User u, JsonNode x) =>
            (int)x["stageType"] > 0 ? Math.Max(0, (int)x["_dailyCount"] - u.StageToday.GetValueOrDefault((int)x["id"])) : 0;

        static JsonObject Season(ServerState s, int rank)
        {
            var d = s.Seed["season"];
            var row = s.Rank(rank);
            return new JsonObject
            {
                ["seasonId"] = s.SeasonId, ["upBorder"] = (int)row["upBorder"], ["downBorder"] = (int)row["downBorder"],
                ["startDateTime"] = ServerState.Time(s.SeasonStart), ["endDateTime"] = ServerState.Time(s.SeasonEnd),
                ["description"] = (string)d["description"], ["descriptionEn"] = (string)d["descriptionEn"],
            };
        }

        static void Game(Action<string, Func<Req, object>> api)
        {
            // The first home load of a day counts a login day and sends that day's bonus to the present box.
            api("Home/GetHome", r =>
            {
                var (u, s) = (r.User, r.S);
                var bonus = s.Seed["loginBonus"].AsArray();
                int loginCount = 0;
                if (u.LastLogin.Date != s.Now.Date)
                {
                    u.LastLogin = s.Now;
                    loginCount = ++u.LoginDays;
                    var b = bonus[(loginCount - 1) % bonus.Count];
                    s.AddPresent(u, (int)b["itemType"], (int)b["itemId"], (int)b["itemNum"], "ログインボーナス", "Login bonus");
                }
                int day = Math.Max(u.LoginDays, 1);
                return new
                {
                    todayBonus = bonus[(day - 1) % bonus.Count], nextBonus = bonus[day % bonus.Count], loginCount,
                    news = s.Seed["news"].AsArray().Select(n => GameServerHost.Pub(n, ("isRead", u.ReadNews.Contains((int)n["id"]) ? 1 : 0))),
                    isEvent = (bool)s.Seed["isEvent"],
                    userDeckDto = u.Deck(),
                    mission = Missions(s, u, false), dailyMission = Missions(s, u, true),
                    presentList = u.Presents, historyList = u.PresentHistory,
                    battleHistoryList = u.Battles.TakeLast(10).Select(b => b.result.ToString()),
                    timeRewardRestTime = Math.Max(0f, (float)(u.NextTimeReward - s.Now).TotalSeconds),
                    seasonId = s.SeasonId,
                };
            });
            api("Home/SetRead", r =>
            {
                var n = Row(r, "news", "mstId");
                r.User.ReadNews.Add((int)n["id"]);
                return null;
            });
            api("Home/GetPresent", r =>
            {
                var u = r.User;
                var ids = User.Ids(r.Str("id")).Distinct().ToList();
                if (ids.Count == 0 || ids.Count > 50) throw new Refusal("1 to 50 presents a call");
                var presents = ids.Select(id => u.Presents.Find(p => p.id == id) ?? throw new Refusal("present " + id + " is already received or unknown")).ToList();
                foreach (var p in presents)
                {
                    r.S.Give(u, p.pType, p.pId, p.pNum);
                    u.Presents.Remove(p);
                    u.PresentHistory.Add(p);
                }
                return null;
            });
            api("Home/MissionClear", r =>
            {
                var (m, marks) = Mission(r);
                marks[(int)m["id"]] = Math.Max(marks.GetValueOrDefault((int)m["id"]), 1);
                return null;
            });
            api("Home/MissionReceived", r =>
            {
                var (m, marks) = Mission(r);
                if (!(bool)m["clear"] || (bool)m["received"]) throw new Refusal("mission not cleared or already received");
                marks[(int)m["id"]] = 2;
                r.S.Give(r.User, (int)m["itemCategory"], (int)m["itemId"], (int)m["volume"]);
                return null;
            });

            api("Gacha/GetTimeReward", r =>
            {
                var (u, s) = (r.User, r.S);
                var t = s.Seed["timeReward"];
                if (s.Now < u.NextTimeReward) throw new Refusal("the time reward is not ready");
                var reward = new Reward();
                foreach (var it in t["items"].AsArray().OrderBy(_ => s.Rng.Next()).Take((int)t["count"]).ToList())
                    s.Give(u, 1, (int)it[0], (int)it[1], reward);
                u.NextTimeReward = s.Now.AddSeconds((int)t["seconds"]);
                return new { item = reward.item, restTime = (float)(int)t["seconds"] };
            });
            api("Gacha/GetGacha", r => new
            {
                dataDto = r.User.Data,
                gacha = r.S.Seed["gacha"].AsArray().Select(g => GameServerHost.Pub(g, ("isFirst", r.User.GachaBought.Contains((int)g["id"]) ? 0 : 1))),
            });
            // Draws "volume" times from the gacha's rows by weight; the first buy of a row gets its firstDiscount (as GachaItem shows it).
            api("Gacha/BuyGacha", r =>
            {
                var (u, s) = (r.User, r.S);
                var g = Row(r, "gacha", "mst_gacha_id");
                int id = (int)g["id"], price = (int)g["price"], discount = (int)g["firstDiscount"];
                if (!u.GachaBought.Contains(id) && discount > 0 && discount <= 100) price = (int)(price * (100f - discount) / 100.0f);
                u.Pay((int)g["salesType"], price);
                var rows = s.Seed["gachaItems"].AsArray().Where(x => (int)x["gachaId"] == (int)g["gachaId"]).ToList();
                int total = rows.Sum(x => (int)x["weight"]);
                var reward = new Reward();
                for (int i = 0; i < (int)g["volume"]; i++)
                {
                    int pick = s.Rng.Next(total);
                    var x = rows.First(x => (pick -= (int)x["weight"]) < 0);
                    s.Give(u, (int)x["itemCategory"], (int)x["itemId"], Math.Max(1, (int)x["itemVolume"]), reward);
                }
                u.GachaBought.Add(id);
                return reward;
            });

            api("Shop/GetShop", Shop);
            api("Shop/BuyShop", r =>
            {
                var u = r.User;
                var x = Row(r, "shop", "mst_shop_id");
                if (ShopLeft(u, x) == 0) throw new Refusal("daily limit reached");
                u.Pay((int)x["salesType"], (int)x["price"]);
                r.S.Give(u, (int)x["itemCategory"], (int)x["itemId"], (int)x["volume"]);
                u.ShopToday[(int)x["id"]] = u.ShopToday.GetValueOrDefault((int)x["id"]) + 1;
                return Shop(r);
            });

            api("Stage/GetStage", r => new
            {
                stage = r.S.Seed["stages"].AsArray().Select(x => GameServerHost.Pub(x,
                    ("restCount", StageLeft(r.User, x)),
                    ("newStage", r.User.StagePlays.ContainsKey((int)x["id"]) ? 0 : 1),
                    ("getTreasure", r.User.StageTreasure.GetValueOrDefault((int)x["id"])))),
            });
            // Takes the tickets and answers both decks (the user's current page, the stage's enemy), indexes 0..11.
            api("Stage/SetPlay", r =>
            {
                var u = r.User;
                var x = Row(r, "stages", "stageId");
                int id = (int)x["id"], need = (int)x["needTicket"];
                if ((int)x["stageType"] > 0 && StageLeft(u, x) <= 0) throw new Refusal("no plays left today");
                if (u.Data.ticket < need) throw new Refusal("not enough tickets");
                var mine = u.DeckUnits();
                if (mine.Count < 12) throw new Refusal("the deck needs 12 units");
                u.Data.ticket -= need;
                u.StagePlays[id] = u.StagePlays.GetValueOrDefault(id) + 1;
                u.StageToday[id] = u.StageToday.GetValueOrDefault(id) + 1;
                u.PlayingStage = id;
                return new
                {
                    userUnitList = mine,
                    enemyUnitList = x["_enemy"].AsArray().Select((e, i) => new UnitDto { unitId = (int)e[0], level = (int)e[1], index = i }),
                };
            });
            // A win of the stage being played pays its coins and, while treasureType allows, its treasure; anything else pays nothing.
            api("Stage/FinishStage", r =>
            {
                var u = r.User;
                var reward = new Reward();
                int id = r.Int("stageId");
                var win = r.Str("win");
                if (id == 0 || u.PlayingStage != id) return reward;
                u.PlayingStage = 0;
                if (win != "1" && !win.Equals("true", StringComparison.OrdinalIgnoreCase)) return reward;
                var x = Row(r, "stages", "stageId");
                r.S.Give(u, 1, 1, (int)x["_coin"], reward);
                int most = (int)x["treasureType"], got = u.StageTreasure.GetValueOrDefault(id);
                if (most > 0 && got >= most) return reward;
                u.StageTreasure[id] = got + 1;
                r.S.Give(u, (int)x["itemCategory"], (int)x["itemId"], (int)x["_itemNum"], reward);
                return reward;
            });

            api("Season/GetSeason", r => Season(r.S, r.User.Data.rank));
            api("Season/ClearLeagueChange", r =>
            {
                r.User.Data.league_change = "";
                return null;
            });
            // Bukun, coins and soul by the result (the data file's season.result rows: win, lose, draw); addCoin -1 when the season is over.
            api("Season/SetSeasonRank", r =>
            {
                var (u, s) = (r.User, r.S);
                var d = u.Data;
                if (r.Int("seasonId") != s.SeasonId) return new { seasonId = s.SeasonId, addCoin = -1 };
                int result = Math.Clamp(r.Int("result"), 0, 2), before = d.bukun;
                var row = s.Seed["season"]["result"][result];
                int coin = (int)row[1], soul = (int)row[2];
                d.bukun = Math.Max(0, d.bukun + (int)row[0]);
                d.best_bukun = Math.Max(d.best_bukun, d.bukun);
                u.AddItem(1, coin);
                u.AddItem(3, soul);
                u.Winning = result == 0 ? u.Winning + 1 : 0;
                d.best_winning = Math.Max(d.best_winning, u.Winning);
                if (result == 0) d.battle_total_win_count++;
                var o = Season(s, d.rank);
                (o["addBukun"], o["addCoin"], o["addSoul"]) = (d.bukun - before, coin, soul);
                return o;
            });
            // This season by bukun, the last one as it closed, or (top = 1) everyone by best bukun.
            api("Season/GetSeasonRanking", r =>
            {
                var (u, s) = (r.User, r.S);
                int id = r.Int("seasonId");
                var list = r.Int("top") == 1 ? s.Ranking(x => x.Data.best_bukun)
                    : id == s.SeasonId ? s.Ranking(x => x.Data.bukun)
                    : id == s.SeasonId - 1 ? s.PrevRanking : new List<RankingDto>();
                return new
                {
                    seasonId = s.SeasonId, restTime = (s.SeasonEnd - s.Now).ToString(@"d\.hh\:mm\:ss"),
                    rankingDtoList = list, myRankingDto = list.Find(x => x.userId == u.Id) ?? u.Ranking(0),
                };
            });

            api("History/InsertHstItem", r =>
            {
                r.User.ItemLog.Add(r.Posted());
                return null;
            });
            api("History/InsertHstPlay", r =>
            {
                r.User.PlayLog.Add(r.Posted());
                return null;
            });
            api("History/InsertHstBattle", r =>
            {
                var u = r.User;
                u.Battles.Add(new HstBattle
                {
                    id = r.S.NextId(), UserId = u.Id, my_rank = r.Int("my_rank"), my_bukun = r.Int("my_bukun"),
                    enemy_id = r.Int("enemy_id"), enemy_name = r.Str("enemy_name"), enemy_rank = r.Int("enemy_rank"), enemy_bukun = r.Int("enemy_bukun"),
                    result = r.Int("result"), sente = r.Int("sente"), sente_mass = r.Int("sente_mass"), gote_mass = r.Int("gote_mass"),
                    kifu = r.Str("kifu"), app_ver = r.Str("app_ver"), endTime = ServerState.Time(r.S.Now),
                });
                return null;
            });
            api("History/GetHstBattle", r => new { hstBattleList = Enumerable.Reverse(r.User.Battles).Take(30) });
            // The newest battles of all users whose result the data file's picup.results names.
            api("Picup/GetPicUp", r =>
            {
                _ = r.User;
                var p = r.S.Seed["picup"];
                var results = p["results"].AsArray().Select(n => (int)n).ToList();
                return new
                {
                    hstBattleList = r.S.Users.SelectMany(x => x.Battles).Where(b => results.Contains(b.result))
                        .OrderByDescending(b => b.id).Take((int)p["count"]),
                };
            });
        }
    }
}
