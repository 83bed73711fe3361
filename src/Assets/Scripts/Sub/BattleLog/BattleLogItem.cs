/*
 * Shows one row of the battle history. Init fills both sides' result icons, square score, names,
 * ranks, merit points, leader icons and end time from a HstBattleDto. It keeps the manager and the
 * dto so the button handlers can pass them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLogItem : MonoBehaviour
{
    BattleLogManager battleLogManager;

    //対戦結果
    [SerializeField]
    Image myResultImage;
    [SerializeField]
    Image enemyResultImage;
    [SerializeField]
    Sprite winSprite;
    [SerializeField]
    Sprite loseSprite;
    [SerializeField]
    Sprite drawSprite;

    //対戦成績
    [SerializeField]
    Text massText;

    //プレイヤー情報(自分)
    [SerializeField]
    Text myNameText;
    [SerializeField]
    Image myRankImage;
    [SerializeField]
    Text myBukunText;
    [SerializeField]
    Image myLeaderImage;

    //プレイヤー情報(相手)
    [SerializeField]
    Text enemyNameText;
    [SerializeField]
    Image enemyRankImage;
    [SerializeField]
    Text enemyBukunText;
    [SerializeField]
    Image enemyLeaderImage;

    [SerializeField]
    Text timeText;

    //棋譜情報
    HstBattleDto dto;

    public void Init(BattleLogManager battleLogManager, HstBattleDto dto)
    {
        this.battleLogManager = battleLogManager;
        this.dto = dto;

        // sente 1 means the local user moved first, so each side's square count is read from the
        // matching field.
        bool sente = dto.sente == 1;
        var myMass = sente ? dto.sente_mass : dto.gote_mass;
        var enemyMass = !sente ? dto.sente_mass : dto.gote_mass;

        // The result is from the user's side; the enemy icon mirrors it, with win and loss swapped
        // and draw shown on both.
        var draw = (Result)dto.result == Result.Draw;
        var win = (Result)dto.result == Result.Win;

        myResultImage.sprite = draw ? drawSprite : win ? winSprite : loseSprite;
        enemyResultImage.sprite = draw ? drawSprite : !win ? winSprite : loseSprite;

        // Example: 12 and 8 show "12-8".
        massText.text = myMass + "-" + enemyMass;

        int myUnitId, enemyUnitId;
        // Leader icons are set only when GetLeaderUnitId returns true; otherwise the images keep
        // their previous sprites.
        var leader = BoardManager.GetLeaderUnitId(dto.kifu, out myUnitId, out enemyUnitId);

        // Names appear only when UserLogLoad is set; otherwise they are blank.
        myNameText.text = BattleLogManager.UserLogLoad ? SaveData.Name : string.Empty;
        myRankImage.sprite = DataManager.GetRankSprite(dto.my_rank);
        myBukunText.text = dto.my_bukun.ToString();

        if (myLeaderImage && leader)
        {
            UnitManager.GetDeckIconSprite(myUnitId, myLeaderImage);
        }

        enemyNameText.text = BattleLogManager.UserLogLoad ? dto.enemy_name : string.Empty;
        enemyRankImage.sprite = DataManager.GetRankSprite(dto.enemy_rank);
        enemyBukunText.text = dto.enemy_bukun.ToString();

        if (enemyLeaderImage && leader)
        {
            UnitManager.GetDeckIconSprite(enemyUnitId, enemyLeaderImage);
        }

        // The end time sits between two localized text pieces.
        timeText.text = Localization.GetText("t182") + dto.endTime + Localization.GetText("t183");
    }

    //棋譜見るダイアログ起動
    public void OpenPage()
    {
        // Passes the stored record so the manager opens the replay for this battle.
        battleLogManager.OpenPage(dto);
    }

    //プロフィール
    public void OpenProfile(bool enemy)
    {
        battleLogManager.OpenProfile(enemy, dto);
    }
}
