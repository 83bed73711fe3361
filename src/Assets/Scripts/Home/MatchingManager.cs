/*
 * Fills the matching dialog: Open shows the player's own leader, rank, name and level and hides
 * the opponent. SetEnemy reveals the opponent once a match is found. Cancel disconnects before
 * closing. The caller is expected to call Open before SetEnemy.
 */
using UnityEngine;

/// <summary>
/// マッチング画面(自分と対戦相手の情報)
/// </summary>
public class MatchingManager : MonoBehaviour
{
    /// <summary>マッチングダイアログ</summary>
    [SerializeField]
    private DialogOpenClose dialog;

    /// <summary>自分の情報</summary>
    [SerializeField]
    private MatchingInfo myInfo;

    /// <summary>対戦相手の情報(見つかるまで隠す)</summary>
    [SerializeField]
    private MatchingInfo enemyInfo;

    /// <summary>
    /// 自分の情報を出してダイアログを開く
    /// </summary>
    public void Open()
    {
        var leader = DataManager.UserDeckDto.GetNowDeckLeader();
        // The level is the id of the user-level master row for the current exp, not a stored
        // field.
        myInfo.Init(leader.unitId, DataManager.Data.rank, SaveData.Name, DataManager.GetMstUserLevel(DataManager.Data.exp).id);
        // The opponent panel stays hidden until SetEnemy runs, even if it was shown by an earlier
        // match.
        enemyInfo.gameObject.SetActive(false);
        dialog.Open();
    }

    /// <summary>
    /// 見つかった対戦相手の情報を出す
    /// </summary>
    public void SetEnemy(DataJson j)
    {
        // Shows the first unit of enemyUnitList, so the list must hold at least one unit.
        enemyInfo.Init(j.enemyUnitList[0].unitId, j.enemyRank, j.enemyName, DataManager.GetMstUserLevel(j.enemyExp).id);
        enemyInfo.gameObject.SetActive(true);
    }

    /// <summary>
    /// マッチングをやめてダイアログを閉じる(やめるボタン)
    /// </summary>
    public void Cancel()
    {
        NetworkManagerCustom.Instance.Disconnect();
        dialog.Close();
    }
}
