// Stand-in for the game server's database: every user's state in memory, seeded from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace GameServer
{
    /// <summary>A refusal: answered with this text in "error", which sends the client down its failure path.</summary>
    public sealed class Refusal : Exception
    {
        public Refusal(string message) : base(message) { }
    }

    /// <summary>The client's DataDto (wallet and profile), field names as the client reads them.</summary>
    public class DataDto
    {
        public int coin, diamond, soul, spirit, ticket, tutorial_progress, exp, rank = 1, bukun, best_bukun, best_winning, battle_total_win_count;
        public string league_change = "", name = "";
    }

    /// <summary>The client's UserUnitDto.</summary>
    public class UnitDto
    {
        public int id, userId, unitId, level = 1, favorite;
        public string insertDatetime = "";
        public int index;

        public UnitDto Copy(int index) { var c = (UnitDto)MemberwiseClone(); c.index = index; return c; }
    }

    /// <summary>The client's PresentDto.</summary>
    public class Present
    {
        public int id, userId, pType, pId, pNum;
        public string titleJp = "", titleEn = "", endTime = "";
    }

    /// <summary>The client's HstBattleDto, plus who logged it.</summary>
    public class HstBattle
    {
        public int id, my_rank, my_bukun, enemy_id;
        public string enemy_name = "";
        public int enemy_rank, enemy_bukun, result, sente, sente_mass, gote_mass;
        public string kifu = "", app_ver = "", endTime = "";
        [JsonIgnore] public int UserId;
    }

    /// <summary>The client's RankingDto.</summary>
    public class RankingDto
    {
        public int rank, userId, iOS;
        public string name = "", language = "";
        public int userBukun, userRank, unitId, unitLevel;
    }

    /// <summary>What a draw, a stage or a time reward gave, in the client's GachaItemJson shape.</summary>
    public class Reward
    {
        public List<object> unit = new List<object>(), item = new List<object>();
        public List<int> newUnitId = new List<int>();
    }

    public class User
    {
        public int Id;
        public string GenerateId, PublicId, Language = "", Model = "", AppVer = "";
        public int ReferrerType;
        public DataDto Data = new DataDto();
        public List<UnitDto> Units = new List<UnitDto>();
        /// <summary>Items other than the five currencies: item id to count.</summary>
        public Dictionary<int, int> Items = new Dictionary<int, int>();
        public int DeckNo = 1;
        /// <summary>Five deck pages, each the user-unit ids joined by ','.</summary>
        public List<string> DeckList = new List<string>();
        public List<Present> Presents = new List<Present>(), PresentHistory = new List<Present>();
        public HashSet<int> ReadNews = new HashSet<int>();
        /// <summary>Mission id to state: 1 cleared, 2 received. Daily ones are emptied each day.</summary>
        public Dictionary<int, int> Missions = new Dictionary<int, int>(), DailyMissions = new Dictionary<int, int>();
        public Dictionary<int, int> StagePlays = new Dictionary<int, int>(), StageTreasure = new Dictionary<int, int>();
        /// <summary>Counts of today (emptied each day): stage plays, shop buys.</summary>
        public Dictionary<int, int> StageToday = new Dictionary<int, int>(), ShopToday = new Dictionary<int, int>();
        public HashSet<int> GachaBought = new HashSet<int>();
        public int PlayingStage, LoginDays, Winning;
        public DateTime Day, LastLogin, NextTimeReward, ChangeCodeExpire;
        public string ChangeCode;
        public List<HstBattle> Battles = new List<HstBattle>();
        /// <summary>History/InsertHstItem and History/InsertHstPlay, as posted.</summary>
        public List<Dictionary<string, string>> ItemLog = new List<Dictionary<string, string>>(), PlayLog = new List<Dictionary<string, string>>();

        public int ItemNum(int itemId) => itemId switch
        {
            1 => Data.coin, 2 => Data.diamond, 3 => Data.soul, 4 => Data.spirit, 5 => Data.ticket,
            _ => Items.TryGetValue(itemId, out var n) ? n : 0
        };

        public void AddItem(int itemId, int n)
        {
            switch (itemId)
            {
                case 1: Data.coin += n; break;
                case 2: Data.diamond += n; break;
                case 3: Data.soul += n; break;
                case 4: Data.spirit += n; break;
                case 5: Data.ticket += n; break;
                default: Items[itemId] = ItemNum(itemId) + n; break;
            }
        }

        /// <summary>Takes the price in that currency (item id), or refuses.</summary>
        public void Pay(int itemId, int price)
        {
            if (ItemNum(itemId) < price) throw new Refusal("not enough currency");
            AddItem(itemId, -price);
        }

        public UnitDto Unit(int id) => Units.Find(u => u.id == id) ?? throw new Refusal("unknown unit " + id);

        /// <summary>The ids in a list posted or kept as text ("12,34,56"; any separator).</summary>
        public static List<int> Ids(string text) => Regex.Matches(text ?? "", "[0-9]+").Select(m => int.TryParse(m.Value, out var i) ? i : 0).ToList();

        public bool InDeck(int unitId) => DeckList.Any(p => Ids(p).Contains(unitId));

        /// <summary>The current deck page's units in order (leader first), each with its battle index 0..11.</summary>
        public List<UnitDto> DeckUnits() =>
            Ids(DeckList[DeckNo - 1]).Select(id => Units.Find(u => u.id == id)).Where(u => u != null).Select((u, i) => u.Copy(i)).ToList();

        public UnitDto Leader() => DeckUnits().FirstOrDefault() ?? new UnitDto { level = 0 };

        public object Deck() => new { deck_no = DeckNo, deckList = DeckList };

        public RankingDto Ranking(int rank) => new RankingDto
        {
            rank = rank, userId = Id, name = Data.name, language = Language,
            userBukun = Data.bukun, userRank = Data.rank, unitId = Leader().unitId, unitLevel = Leader().level
        };
    }

    public class ServerState
    {
        public readonly JsonObject Seed;
        public readonly List<User> Users = new List<User>();
        /// <summary>Added to the clock, so that a test can move time on (time reward, daily counts, seasons).</summary>
        public TimeSpan Clock;
        public Random Rng = new Random();
        public int SeasonId;
        public DateTime SeasonStart, SeasonEnd;
        /// <summary>The last season's ranking, kept when it closed.</summary>
        public List<RankingDto> PrevRanking = new List<RankingDto>();
        public readonly HashSet<string> Transactions = new HashSet<string>();
        public readonly List<Dictionary<string, string>> Feedback = new List<Dictionary<string, string>>();
        int lastId;

        public ServerState(JsonObject seed)
        {
            Seed = seed;
            var season = seed["season"];
            var days = (int)season["days"];
            SeasonStart = DateTime.Parse((string)season["start"], CultureInfo.InvariantCulture);
            SeasonId = 1;
            while (SeasonStart.AddDays(days) <= Now) { SeasonStart = SeasonStart.AddDays(days); SeasonId++; }
            SeasonEnd = SeasonStart.AddDays(days);
        }

        public DateTime Now => DateTime.Now + Clock;
        public static string Time(DateTime t) => t.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
        public static string Stamp(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        public int NextId() => ++lastId;
        public JsonNode Master(string key) => Seed["master"][key];

        public User Find(string generateId) => string.IsNullOrEmpty(generateId) ? null : Users.Find(u => u.GenerateId == generateId);

        public User Register(string language, string appVer, string model)
        {
            var u = new User
            {
                Id = NextId(), GenerateId = Guid.NewGuid().ToString(), Language = language, AppVer = appVer, Model = model,
                Day = Now.Date, NextTimeReward = Now
            };
            do u.PublicId = Rng.Next(100000000, 1000000000).ToString(); while (Users.Any(x => x.PublicId == u.PublicId));
            var start = Seed["start"];
            var d = u.Data;
            (d.coin, d.diamond, d.soul, d.spirit, d.ticket) = ((int)start["coin"], (int)start["diamond"], (int)start["soul"], (int)start["spirit"], (int)start["ticket"]);
            var ids = start["units"].AsArray().Select(n => AddUnit(u, (int)n).id).ToList();
            u.DeckList.Add(string.Join(",", ids.Take(12)));
            while (u.DeckList.Count < 5) u.DeckList.Add("");
            foreach (var p in Seed["presents"].AsArray())
                AddPresent(u, (int)p["pType"], (int)p["pId"], (int)p["pNum"], (string)p["titleJp"], (string)p["titleEn"]);
            Users.Add(u);
            return u;
        }

        public UnitDto AddUnit(User u, int unitId)
        {
            if (unitId < 1 || unitId > Master("rare").AsArray().Count) throw new Refusal("unknown unit id " + unitId);
            var x = new UnitDto { id = NextId(), userId = u.Id, unitId = unitId, insertDatetime = Stamp(Now) };
            u.Units.Add(x);
            return x;
        }

        public void AddPresent(User u, int pType, int pId, int pNum, string titleJp, string titleEn) =>
            u.Presents.Add(new Present { id = NextId(), userId = u.Id, pType = pType, pId = pId, pNum = pNum, titleJp = titleJp, titleEn = titleEn, endTime = Time(Now.AddDays(30)) });

        /// <summary>Gives units (category 0, num copies at level 1) or items (category 1), noting them in the reward.</summary>
        public void Give(User u, int category, int id, int num, Reward r = null)
        {
            if (category != 0)
            {
                u.AddItem(id, num);
                r?.item.Add(new { itemId = id, addNum = num });
                return;
            }
            for (int i = 0; i < num; i++)
            {
                bool isNew = !u.Units.Any(x => x.unitId == id);
                var x = AddUnit(u, id);
                if (r == null) continue;
                r.unit.Add(new { x.id, x.unitId, level = 1, newGet = 0, favorite = 0 });
                if (isNew) r.newUnitId.Add(id);
            }
        }

        /// <summary>Per-user daily reset and season roll-over, before each request.</summary>
        public void Tick(User u)
        {
            while (Now >= SeasonEnd) NewSeason();
            if (u == null || u.Day == Now.Date) return;
            u.Day = Now.Date;
            u.DailyMissions.Clear();
            u.StageToday.Clear();
            u.ShopToday.Clear();
        }

        public JsonNode Rank(int rank)
        {
            var ranks = Seed["season"]["ranks"].AsArray();
            return ranks[Math.Clamp(rank, 1, ranks.Count) - 1];
        }

        public List<RankingDto> Ranking(Func<User, int> by) =>
            Users.OrderByDescending(by).ThenBy(u => u.Id).Take(100).Select((u, i) => u.Ranking(i + 1)).ToList();

        /// <summary>Closes the season: each user's rank goes up, down or stays by the borders, the result waits in league_change, bukun starts again.</summary>
        public void NewSeason()
        {
            PrevRanking = Ranking(u => u.Data.bukun);
            var text = Time(SeasonStart) + "～" + Time(SeasonEnd);
            int max = Seed["season"]["ranks"].AsArray().Count;
            foreach (var u in Users)
            {
                var d = u.Data;
                var row = Rank(d.rank);
                int up = (int)row["upBorder"], down = (int)row["downBorder"], change = 2;
                string reward = "";
                if (up > 0 && d.bukun >= up && d.rank < max)
                {
                    change = 0;
                    d.rank++;
                    reward = (string)Rank(d.rank)["reward"];
                    var p = reward.Split('_');
                    if (p.Length == 3) AddPresent(u, int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]), "昇格報酬", "Promotion reward");
                }
                else if (down > 0 && d.bukun < down && d.rank > 1)
                {
                    change = 1;
                    d.rank--;
                }
                d.league_change = $"{text}&{change}&{up}&{down}&{d.bukun}" + (reward != "" ? "&" + reward : "");
                d.bukun = 0;
            }
            SeasonId++;
            SeasonStart = SeasonEnd;
            SeasonEnd = SeasonStart.AddDays((int)Seed["season"]["days"]);
        }
    }
}
