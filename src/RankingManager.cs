/*
 * Fetches a season ranking from the server for the selected view, then fills and opens the ranking
 * dialog. OpenRanking reuses the current view, while OpenOtherRanking moves to the next view
 * before sending the request. CreateRanking is the response callback. It stores the entries in
 * rankingList, sets the labels, sizes the infinite scroll and fills the player's own row. The
 * scroll then calls SetItem for each row index, and SetItem reads that same rankingList.
 */
using JALNEDOR;
using JALNEDOR.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RankingManager : MonoBehaviour
{
    [SerializeField]
    private DialogOpenClose rankingDialog = null;
    [SerializeField]
    private InfiniteScroll infiniteScroll = null;
    [SerializeField]
    private GameObject buttonObject = null;
    [SerializeField]
    private Text buttonText = null;
    [SerializeField]
    private Text seasonText = null;
    [SerializeField]
    private Text restText = null;
    private RankingType rankingType = RankingType.Current;
    private List<RankingDto> rankingList = new List<RankingDto>();
    [SerializeField]
    private RankingItem myRankingItem = null;

    public class SeasonRankingJson : JsonBase
    {
        /// <summary> シーズンID </summary>
        public int seasonId = 0;
        /// <summary> 残り時間 </summary>
        public string restTime = null;
        /// <summary> ランキング情報 </summary>
        public List<RankingDto> rankingDtoList = new List<RankingDto>();
        /// <summary> 自分のランキング情報 </summary>
        public RankingDto myRankingDto = new RankingDto();
    }

    public enum RankingType
    {
        Current,
        Prev,
        Top,
    }

    public void OpenRanking()
    {
        GetSeasonRanking();
    }

    public void OpenOtherRanking()
    {
        // Cycles Current → Prev → Top → Current, so from Top, 2 + 1 = 3 exceeds Top and wraps back
        // to 0.
        var i = (int)rankingType + 1;
        if (i > (int)RankingType.Top)
        {
            i = 0;
        }
        rankingType = (RankingType)i;
        GetSeasonRanking();
    }

    private void GetSeasonRanking()
    {
        // Prev asks for season SeasonId - 1 and the other views ask for the current season, while
        // "top" is 1 only for the Top view.
        new JsonController<SeasonRankingJson>(Url.Season("GetSeasonRanking")
            , CreateRanking
            , null
            , new object[]
            {
                "generate_id", MainManager.User.GenerateId,
                "seasonId", rankingType != RankingType.Prev ? LeagueManager.SeasonId : LeagueManager.SeasonId - 1,
                "top", rankingType == RankingType.Top ? 1 : 0,
            });
        ButtonSound.PlayStatic();
    }

    private void CreateRanking(SeasonRankingJson json)
    {
        // A null response leaves the old list and dialog state unchanged.
        if (json == null)
        {
            return;
        }
        rankingList = json.rankingDtoList;
        // The view-switch button is hidden when seasonId is 1 or lower.
        buttonObject.SetActive(json.seasonId > 1);
        buttonText.text = Localization.GetText(rankingType == RankingType.Current ? "t11" : (rankingType == RankingType.Prev ? "t255" : "t10"));   // 先週表示 : 専用ペット使用者数表示
        seasonText.text = Localization.GetText(rankingType == RankingType.Current ? "t12" : (rankingType == RankingType.Prev ? "t13" : "t256"));     // 週間ランキング : 先週 : 専用ペット使用者ランキング
        System.TimeSpan restTime;
        // If parsing fails, restTime is zero, so the days branch is skipped and t16 is shown. For
        // example, "2.05:00:00" gives 2 days and produces t14 + "2" + t15.
        System.TimeSpan.TryParse(json.restTime, out restTime);
        string restText = string.Empty;
        if (restTime.Days > 0)
        {
            restText = Localization.GetText("t14") + restTime.Days + Localization.GetText("t15");
        }
        else
        {
            restText = Localization.GetText("t16");
        }
        // The previous season's view ignores the remaining time and shows t17.
        this.restText.text = rankingType != RankingType.Prev ? restText : Localization.GetText("t17");      // 終了まで : 終了しました
        // The scroll receives only the row count and pulls each row's content through SetItem.
        infiniteScroll.Create(rankingList.Count, 0.0f);

        SetMyRankingItem(json.myRankingDto);

        rankingDialog.Open();
    }

    /// <summary>
    /// The scroll reuses row objects, so a row whose index is out of range or whose entry is null
    /// is hidden rather than left showing old data.
    /// </summary>
    public void SetItem(int i, GameObject obj)
    {
        var item = obj.GetComponent<RankingItem>();
        var list = rankingList;
        RankingDto addInfo = null;
        if (list.Count > i && i >= 0)
        {
            addInfo = list[i];
            if (addInfo == null)
            {
                item.gameObject.SetActive(false);
                return;
            }
            item.Init(this, addInfo);
            item.gameObject.SetActive(true);
        }
        else
        {
            item.gameObject.SetActive(false);
        }
    }

    public void OpenProfile(RankingDto dto)
    {
        ProfileManager.Instance.ConnectProfile(dto.userId);
    }

    /// <summary>
    /// The player's own row comes from myRankingDto and is kept apart from the scrolled list.
    /// </summary>
    private void SetMyRankingItem(RankingDto dto)
    {
        myRankingItem.Init(this, dto);
    }
}
