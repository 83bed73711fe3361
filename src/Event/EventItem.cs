/*
 * Renders one stage row from a StageDto and forwards taps to the owning EventManager. Init must
 * run before OpenCheck, because it stores both the stage and the manager that OpenCheck uses. Init
 * also chooses between the reward and acquired display, and sets the drop-rate badge, the time
 * line and the run-limit widgets. OpenCheck refuses taps on exhausted limited stages and on
 * flagged unit rewards, and hands any other tap to EventManager.OpenCheck.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;

public class EventItem : MonoBehaviour
{
    public StageDto dto;
    private EventManager eventManager;
    [SerializeField] private Image newImage;
    [SerializeField] private Image pieceImage;
    [SerializeField] private Image pieceTypeImage;
    [SerializeField] private GameObject charaOnly;
    [SerializeField] private GameObject dropObject;
    [SerializeField] private Text dropText;
    [SerializeField] private Text titleText;
    [SerializeField] private Text ticketText;
    [SerializeField] private Text timeText;
    [SerializeField] private GameObject limitRoot;
    [SerializeField] private Text limitCount;
    [SerializeField] private GameObject limitCover;

    [SerializeField] GameObject acquiredTreasureObje;
    [SerializeField] GameObject itemParent;
    public void Init(EventManager eventManager, StageDto dto)
    {
        this.eventManager = eventManager;
        this.dto = dto;
        var isJapanese = SaveData.Japanese;
        var chara = (Category)dto.itemCategory == Category.Unit;
        // The reward icon shows when the stage has no treasure (type 0 or less) or when
        // treasureType exceeds getTreasure; otherwise the acquired marker replaces it. Example:
        // treasureType 2 with getTreasure 1 shows the reward, while treasureType 1 with
        // getTreasure 1 shows acquired.
        if (dto.treasureType <= 0 || dto.treasureType > dto.getTreasure)
        {
            if (chara)
            {
                // Unit rewards load the board sprite into pieceImage through UnitManager, while
                // other categories assign an item sprite directly.
                UnitManager.GetBoardSprite(dto.itemId, pieceImage);
                pieceTypeImage.sprite = UnitManager.GetPieceSpriteWithRare(dto.itemId);
            }
            else
            {
                pieceImage.sprite = DataManager.GetItemSprite(dto.itemId);
            }
            if (itemParent)
            {
                itemParent.SetActive(true);
            }
            if (acquiredTreasureObje)
            {
                acquiredTreasureObje.SetActive(false);
            }
        }
        else
        {
            if (itemParent)
            {
                itemParent.SetActive(false);
            }
            if (acquiredTreasureObje)
            {
                acquiredTreasureObje.SetActive(true);
            }
        }
        charaOnly.SetActive(chara);
        newImage.gameObject.SetActive(dto.newStage == 1);
        // dropUp is a percentage where 100 means no bonus. A value of 150 shows the badge and
        // passes 50 to the drop text; a value of 100 hides the badge but still writes 0.
        dropObject.SetActive(dto.dropUp > 100);
        var addPercent = dto.dropUp - 100;
        dropText.text = Localization.GetTextAndValue("t184", addPercent.ToString());
        titleText.text = Localization.GetText(dto.name);
        ticketText.text = dto.needTicket.ToString();
        // displayTime 1 takes priority over treasureType 1 for the time line, and any other
        // combination clears it.
        if (dto.displayTime == 1)
        {
            timeText.text = Localization.GetText("t180") + dto.endTime + Localization.GetText("t183");
        }
        else if (dto.treasureType == 1)
        {
            timeText.text = Localization.GetText("t206");
        }
        else
        {
            timeText.text = string.Empty;
        }
        if (limitRoot)
        {
            limitRoot.SetActive(dto.stageType > 0);
        }
        if (limitCount)
        {
            limitCount.text = dto.restCount.ToString();
        }
        if (limitCover)
        {
            // The cover appears only on limited stages (stageType above 0) that have no runs left,
            // and OpenCheck reads its active state to ignore taps.
            limitCover.SetActive(dto.stageType > 0 && dto.restCount <= 0);
        }
    }
    public void OpenCheck()
    {
        //制限ステージで0回の場合無視
        if(limitCover && limitCover.activeSelf)
        {
            return;
        }
        //ユニット獲得時所持数が足りない場合警告が入る
        if ((Category)dto.itemCategory == Category.Unit && PossessionManager.Instance != null && PossessionManager.Instance.OpenNumWarning())
        {
            return;
        }
        eventManager.OpenCheck(dto);
    }
}
