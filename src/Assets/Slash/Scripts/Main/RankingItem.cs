/*
 * Holds one ranking row's data and shows it as a list item. Init fills the rank, unit, rank icon,
 * name and userBukun. OpenProfile passes the stored row back to the manager.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RankingDto
{
    public int rank;
    public int userId;
    public int iOS;
    public string name;
    public string language;
    public int userBukun;
    public int userRank;
    public int unitId;
    public int unitLevel;
}

public class RankingItem : MonoBehaviour 
{
    private RankingManager rankingManager;

    RankingDto dto;

    [SerializeField] private Text rankText;
    [SerializeField] private UnitNodeBase unit;
    [SerializeField] private Image userRankImage;
    [SerializeField] private Text userNameText;
    [SerializeField] private Text userBukunText;

    /// <summary>
    /// Init must run before OpenProfile, because OpenProfile reads the manager and dto stored here.
    /// </summary>
    public void Init(RankingManager rankingManager, RankingDto dto)
    {
        this.rankingManager = rankingManager;

        this.dto = dto;

        rankText.text = GetRankingString(dto.rank);
        unit.SetData(dto.unitId, dto.unitLevel);
        userRankImage.sprite = DataManager.GetRankSprite(dto.userRank);
        userNameText.text = dto.name.ToString();
        userBukunText.text = dto.userBukun.ToString();
    }

    public static string GetRankingString(int rank)
    {
        string rankString = rank.ToString();

        // Rank 0 is shown as a dash: rank 0 gives "-", and rank 5 gives "5".
        if(rank == 0)
        {
            rankString = "-";
        }

        return rankString;
    }

    public void OpenProfile()
    {
        rankingManager.OpenProfile(dto);
    }
}
