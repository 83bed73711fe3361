// Stand-in for the game server's account and unit API: User, Referrer, Maintenance, Device, Setting, Purchase,
// FeedBack, General, Incentive and the Data group (units, items, deck, profile, matching).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static partial class Routes
    {
        /// <summary>Registers every API address through api(path, handler).</summary>
        public static void Map(Action<string, Func<Req, object>> api)
        {
            Account(api);
            Units(api);
            Game(api);
        }

        static object UserJson(User u) => new
        {
            user = new { id = u.Id, generateId = u.GenerateId, publicId = u.PublicId, language = u.Language, name = u.Data.name, referrerType = u.ReferrerType, appVer = u.AppVer, model = u.Model }
        };

        static int Rare(ServerState s, int unitId) => (int)s.Master("rare")[unitId - 1];

        /// <summary>What another player may see of a user's DataDto.</summary>
        static DataDto Profile(DataDto d) => new DataDto
        {
            name = d.name, exp = d.exp, rank = d.rank, bukun = d.bukun,
            best_bukun = d.best_bukun, best_winning = d.best_winning, battle_total_win_count = d.battle_total_win_count
        };

        static void Account(Action<string, Func<Req, object>> api)
        {
            api("User/RegisterCustom", r => UserJson(r.S.Register(r.Str("language"), r.Str("appVer"), r.Str("model"))));
            api("User/LoginCustom", r =>
            {
                var u = r.User;
                (u.AppVer, u.Model) = (r.Str("appVer"), r.Str("model"));
                return UserJson(u);
            });
            api("Referrer/RegisterUser", r =>
            {
                r.User.ReferrerType = r.Int("referrerType");
                return null;
            });
            api("Maintenance/GetMstMaintenance", r =>
            {
                var m = r.S.Seed["maintenance"];
                return new { maintenanceDto = GameServerHost.Pub(m["dto"], ("ver", GameServerHost.Version)), startTime = (string)m["startTime"], endTime = (string)m["endTime"] };
            });
            api("Incentive/GetIncentiveList", r => new { incentiveList = r.S.Seed["incentives"] });
            api("General/GetGeneralList", r => new { generalList = r.S.Seed["general"] });
            api("Setting/GetTerms", r => new { termsDto = r.S.Seed["terms"] });
            api("Setting/SetName", r =>
            {
                var name = r.Str("name").Trim();
                if (name == "") throw new Refusal("empty name");
                r.User.Data.name = name;
                return new { dataDto = r.User.Data };
            });
            api("FeedBack/Send", r =>
            {
                var u = r.User;
                if (r.Str("text").Trim() == "") throw new Refusal("empty text");
                r.S.Feedback.Add(r.Posted());
                return null;
            });
            api("Purchase/GetProductList", r =>
            {
                _ = r.User;
                return new { productList = r.S.Seed["products"] };
            });
            api("Purchase/SetPurchase", r =>
            {
                var u = r.User;
                var p = r.S.Seed["products"].AsArray().FirstOrDefault(x => (string)x["productId"] == r.Str("productId")) ?? throw new Refusal("unknown product");
                var t = r.Str("transactionId");
                if (t == "" || !r.S.Transactions.Add(t)) throw new Refusal("transaction already used");
                u.AddItem(2, (int)p["volume"]);
                return new { id = (int)p["id"], transactionId = t, productId = (string)p["productId"], status = 0 };
            });
            api("Device/LoadChangeCode", r =>
            {
                var u = r.User;
                const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
                u.ChangeCode = new string(Enumerable.Range(0, 8).Select(_ => chars[r.S.Rng.Next(chars.Length)]).ToArray());
                u.ChangeCodeExpire = r.S.Now.AddDays(7);
                return new { changeCode = u.ChangeCode, expirationDatetime = ServerState.Time(u.ChangeCodeExpire), isComplete = false, errorCode = 0 };
            });
            // The posting device takes over the user whose public id and change code it typed; its own fresh user is dropped.
            api("Device/ExecuteDeviceChange", r =>
            {
                var u = r.User;
                var t = r.S.Users.Find(x => x.PublicId == r.Str("invitation_code").Trim());
                if (t == null || t == u || t.ChangeCode == null || r.S.Now > t.ChangeCodeExpire
                    || !string.Equals(t.ChangeCode, r.Str("change_code").Trim(), StringComparison.OrdinalIgnoreCase))
                    throw new Refusal("wrong game id or change code");
                r.S.Users.Remove(u);
                t.GenerateId = u.GenerateId;
                t.ChangeCode = null;
                return new { isComplete = true, errorCode = 0 };
            });
        }

        static void Units(Action<string, Func<Req, object>> api)
        {
            api("Data/GetUserUnitItem", r => new
            {
                userUnit = r.User.Units,
                userItem = r.User.Items.Where(p => p.Value > 0).Select(p => new { id = p.Key, itemId = p.Key, num = p.Value }),
                dataDto = r.User.Data,
            });
            api("Data/TutorialProgressUpdate", r =>
            {
                r.User.Data.tutorial_progress = r.Int("progress");
                return new { dataDto = r.User.Data };
            });
            api("Data/GetUserUnit", r => new { dataDto = r.User.Data, userDeck = r.User.Deck(), userUnitList = r.User.Units });
            api("Data/SetDeck", r =>
            {
                var u = r.User;
                int no = r.Int("deck_no");
                var pages = r.Str("deckData").Split('#').Select(User.Ids).ToList();
                if (no < 1 || no > 5 || pages.Count > 5) throw new Refusal("wrong deck");
                while (pages.Count < 5) pages.Add(new List<int>());
                foreach (var id in pages.SelectMany(p => p)) u.Unit(id);
                if (pages[no - 1].Count != 12) throw new Refusal("a deck needs 12 units");
                u.DeckNo = no;
                u.DeckList = pages.Select(p => string.Join(",", p)).ToList();
                return new { dataDto = u.Data, userDeck = u.Deck() };
            });
            api("Data/UnitFavorite", r =>
            {
                r.User.Unit(r.Int("unit_id")).favorite = r.Int("value") == 1 ? 1 : 0;
                return new { dataDto = r.User.Data };
            });
            api("Data/UnitKyouka", r =>
            {
                var u = r.User;
                var x = u.Unit(r.Int("unit_id"));
                int up = r.Int("up_level"), soul = 0, coin = 0;
                if (up < 1 || x.level + up > (int)r.S.Master("rareMaxLevel")[Rare(r.S, x.unitId) - 1]) throw new Refusal("over the max level");
                for (int i = 0; i < up; i++)
                {
                    // UpgradeDialog.NeedUpgradeValues
                    soul += (int)(1.0416666f * (x.level + i) * 42f);
                    coin += (int)(1.6666666f * (x.level + i) * 500f);
                }
                if (u.Data.coin < coin || u.Data.soul < soul) throw new Refusal("not enough currency");
                u.Pay(1, coin);
                u.Pay(3, soul);
                var kyouka = r.S.Master("kyoukaExp").AsArray();
                for (int i = x.level; i < x.level + up; i++) u.Data.exp += (int)kyouka[Math.Min(i, kyouka.Count - 1)];
                x.level += up;
                return new { dataDto = u.Data };
            });
            // Materials as EvolutionController picks them: owned copies not in a deck, lowest level first, then id.
            api("Data/UnitShinka", r =>
            {
                var u = r.User;
                var x = u.Unit(r.Int("unit_id"));
                int k = r.Int("itan") == 1 ? 3 : 1;
                var evo = r.S.Master("evolution").AsArray().FirstOrDefault(e => (int)e[0] == x.unitId);
                var row = evo == null || (int)evo[k] <= 0 ? null : r.S.Master("evolutionItems").AsArray().FirstOrDefault(e => (int)e[0] == (int)evo[k + 1]);
                if (row == null) throw new Refusal("no evolution");
                var used = new List<UnitDto>();
                var items = new Dictionary<int, int>();
                for (int i = 1; i < 10; i += 3)
                {
                    int type = (int)row[i], id = (int)row[i + 1], num = (int)row[i + 2];
                    if (id <= 0 || num <= 0) continue;
                    if (type == 1)
                    {
                        items[id] = items.GetValueOrDefault(id) + num;
                        continue;
                    }
                    var mats = u.Units.Where(m => m.unitId == id && m.id != x.id && !used.Contains(m) && !u.InDeck(m.id))
                        .OrderBy(m => m.level).ThenBy(m => m.id).Take(num).ToList();
                    if (mats.Count < num) throw new Refusal("not enough material units");
                    used.AddRange(mats);
                }
                if (items.Any(p => u.ItemNum(p.Key) < p.Value)) throw new Refusal("not enough materials");
                foreach (var p in items) u.AddItem(p.Key, -p.Value);
                u.Units.RemoveAll(used.Contains);
                (x.unitId, x.level, x.insertDatetime) = ((int)evo[k], 1, ServerState.Stamp(r.S.Now));
                return new { dataDto = u.Data };
            });
            api("Data/UnitSell", r =>
            {
                var u = r.User;
                var units = User.Ids(r.Str("unit_id")).Distinct().Select(u.Unit).ToList();
                if (units.Count == 0) throw new Refusal("no units");
                if (units.Any(x => u.InDeck(x.id))) throw new Refusal("a unit in a deck cannot be sold");
                foreach (var x in units) u.AddItem(4, (int)r.S.Master("rareSale")[Rare(r.S, x.unitId) - 1]);
                u.Units.RemoveAll(units.Contains);
                return new { dataDto = u.Data };
            });
            api("Data/BuyCoin", r =>
            {
                var u = r.User;
                var c = r.S.Master("coins").AsArray().FirstOrDefault(x => (int)x[0] == r.Int("coin_id")) ?? throw new Refusal("unknown coin pack");
                u.Pay(2, (int)c[1]);
                u.AddItem(1, (int)c[2]);
                return new { dataDto = u.Data };
            });
            api("Data/GetProfile", r =>
            {
                int id = r.Int("user_id");
                var t = id == 0 ? r.User : r.S.Users.Find(x => x.Id == id);
                if (t != null) return new { dataDto = Profile(t.Data), userUnitDto = t.Leader() };
                var e = r.S.Seed["matching"].AsArray().FirstOrDefault(x => (int)x["id"] == id) ?? throw new Refusal("unknown user");
                var leader = e["units"][0];
                return new
                {
                    dataDto = new DataDto { name = (string)e["name"], rank = (int)e["rank"], bukun = (int)e["bukun"], exp = (int)e["exp"] },
                    userUnitDto = new UnitDto { unitId = (int)leader[0], level = (int)leader[1] },
                };
            });
            // The opponent: the user whose public id is posted (a human's match), else another user the server holds
            // with a full deck, else one of the data file's.
            api("Data/GetMatching", r =>
            {
                var u = r.User;
                var mine = u.DeckUnits();
                if (mine.Count < 12) throw new Refusal("the deck needs 12 units");
                var id = r.Str("enemy_public_id");
                var others = r.S.Users.Where(x => x != u && (id == "" ? x.DeckUnits().Count >= 12 : x.PublicId == id)).ToList();
                if (id != "" && others.Count == 0) throw new Refusal("unknown user");
                if (others.Count > 0)
                {
                    var o = others[r.S.Rng.Next(others.Count)];
                    return Matching(u, mine, o.Id, o.Data.name != "" ? o.Data.name : "Player " + o.PublicId, o.Data.rank, o.Data.bukun, o.Data.exp, o.DeckUnits());
                }
                var list = r.S.Seed["matching"].AsArray();
                var e = list[r.S.Rng.Next(list.Count)];
                var units = e["units"].AsArray().Select((n, i) => new UnitDto { unitId = (int)n[0], level = (int)n[1], index = i }).ToList();
                return Matching(u, mine, (int)e["id"], (string)e["name"], (int)e["rank"], (int)e["bukun"], (int)e["exp"], units);
            });
        }

        static object Matching(User u, List<UnitDto> mine, int id, string name, int rank, int bukun, int exp, List<UnitDto> enemy) => new
        {
            dataDto = u.Data, userDeck = u.Deck(), myRank = u.Data.rank, myBukun = u.Data.bukun,
            enemyId = id, enemyName = name, enemyRank = rank, enemyBukun = bukun, enemyExp = exp,
            userUnitList = mine.Take(12), enemyUnitList = enemy.Take(12),
        };
    }
}
