/*
 * Fills one matching panel with a player's unit image in the Pursue category, a rank sprite from
 * DataManager, the name and the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchingInfo : MonoBehaviour
{
    #region 初期化処理

    /// <summary>ユニット画像</summary>
    [SerializeField]
    private Image unitImage;

    /// <summary>ランク画像</summary>
    [SerializeField]
    private Image rankImage;

    /// <summary>名前テキスト</summary>
    [SerializeField]
    private Text nameText;

    /// <summary>レベルテキスト</summary>
    [SerializeField]
    private Text levelText;

    /// <summary>情報入力</summary>
    public void Init(int unitId, int rank, string name, int level)
    {
        DataManager.SetUnitImage(unitImage, unitId, DataManager.ImageCategory.Pursue);
        
        rankImage.sprite = DataManager.GetRankSprite(rank);

        nameText.text = name;

        levelText.text = level.ToString();
    }

    #endregion
}
