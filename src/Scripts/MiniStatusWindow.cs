/*
 * Fills a popup with one unit's portrait, piece sprite, area sprite, name, level, limit, HP,
 * attack, skill text and status-effect icons, then shows it. Update hides the popup once the mouse
 * or touch press ends. Each Disp call destroys the icons made last time and clones a fresh set
 * from one hidden template, so statusIconList holds only the current unit's icons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MiniStatusWindow : MonoBehaviour
{
    [SerializeField] private Image image = null; // キャラクターの顔
    [SerializeField] private Image typeImage = null; // キャラクターの切り取り画像
    [SerializeField] private Image areaImage = null; // キャラクターの属性
    [SerializeField] private Text nameText = null; // ユニット名
    [SerializeField] private Text levelText = null; // レベル
    [SerializeField] private Text limitText = null; // リミット解放数
    [SerializeField] private Text hpText = null; // 現在体力
    [SerializeField] private Text atkText = null; // 攻撃力
    [SerializeField] private Text skillNameText = null; // スキル名
    [SerializeField] private Text skillDescriptionText = null; // スキル説明
    [SerializeField] private Text statusEffectText = null; // ステータス異常表示
    [SerializeField] private StatusIcon statusIcon = null; // ステータス異常表示アイコン（コピー前）
    [SerializeField] private List<StatusIcon> statusIconList = new List<StatusIcon>(); // ステータス異常表示アイコンリスト

    private void Update()
    {
        bool isClick = Input.GetMouseButton(0);
        bool isTouch = Input.GetMouseButtonDown(0);
        bool isTouchRelease = Input.GetMouseButtonUp(0);
        // Hides the window when the button is released this frame, or when it is neither held nor
        // newly pressed. The window therefore stays open only while a press lasts.
        if (isTouchRelease || (!isTouch && !isClick))
        {
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// ステータスなどを表示する
    /// </summary>
    /// <param name="unitManager"></param>
    public void Disp(UnitManager unitManager)
    {
        // 表示切り替え
        UnitManager.GetDeckIconSprite(unitManager.unitId, image);
        // Piece types ordered after OU get the AndNari sprite variant; OU and earlier types get
        // the plain one.
        if (unitManager.pieceType > PieceType.OU)
            typeImage.sprite = UnitManager.GetPieceSpriteWithRareAndNari(unitManager.unitId);
        else
            typeImage.sprite = UnitManager.GetPieceSpriteWithRare(unitManager.unitId);
        areaImage.sprite = UnitManager.GetAreaSprite(unitManager.pieceType);
        nameText.text = UnitManager.GetName(unitManager.unitId);
        levelText.text = unitManager.level.ToString();
        MstUnit mst = DataManager.GetMstUnit(unitManager.unitId);
        DeckRestrictionDto dto = DataManager.GetDeckRestrictionDto(mst.type);
        // A limit of zero or less shows "-", and a limit of 3 shows "3".
        limitText.text = dto.limit <= 0 ? "-" : dto.limit.ToString();
        hpText.text = unitManager.hp.ToString();
        atkText.text = unitManager.atk.ToString();
        skillNameText.text = unitManager.GetSkillName();
        skillDescriptionText.text = unitManager.GetSkillDescription();
        List<UnitManager.StatusEffect> seList = unitManager.GetStatusEffectAll();
        bool isSeList = seList != null && seList.Count > 0;
        // The plain status text appears only when the unit has no effects; it is hidden whenever
        // icons are shown.
        statusEffectText.gameObject.SetActive(!isSeList);
        // ステータス異常表示を全部削除
        for (int i = 0, max = statusIconList.Count; i < max; i++)
        {
            // Destroys the clones left from the previous call so icons do not pile up.
            Destroy(statusIconList[i].gameObject);
        }
        statusIconList.Clear();

        // Turns the template on while cloning and off again afterwards, so only the clones are
        // visible.
        statusIcon.gameObject.SetActive(true);
        if (isSeList)
        {
            // ステータス異常表示をコピーして作成する
            for (int i = 0, max = seList.Count; i < max; i++)
            {
                StatusIcon copy = Instantiate<StatusIcon>(statusIcon);
                // Each clone takes the template's parent and local transform, and gets an index
                // suffix such as "_0".
                copy.transform.SetParent(statusIcon.transform.parent);
                copy.transform.localScale = statusIcon.transform.localScale;
                copy.transform.localEulerAngles = statusIcon.transform.localEulerAngles;
                copy.transform.localPosition = statusIcon.transform.localPosition;
                copy.name = statusIcon.name + "_" + i;
                copy.gameObject.SetActive(true);
                copy.Init((int)seList[i].category, seList[i].turn);

                statusIconList.Add(copy);
            }
        }
        statusIcon.gameObject.SetActive(false);

        // The window is shown last. Update hides it again when the press ends.
        gameObject.SetActive(true);
    }
}
