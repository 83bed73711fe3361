/*
 * Fills one mission row. Init stores the manager and the MissionDto and shows the reward. Unit
 * rewards get the board sprite and no count; other rewards get the item sprite and "x" plus the
 * volume. Init also sets the localized title, then SetReceived sets the indicators from clear and
 * received. GetItem passes this row, its dto, image and count text to the manager's present
 * dialog. Init must run first, since GetItem and SetReceived both read dto.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
    #region 初期化処理

    /// <summary>ミッションマネージャー</summary>
    private MissionManager missionManager;

    /// <summary>プレゼントアイテムのspriteRendar</summary>
    [SerializeField]
    private Image itemImage = null;

    /// <summary>プレゼントの個数表示</summary>
    [SerializeField]
    private Text numText = null;

    [SerializeField]
    private Text titleText = null;

    [SerializeField]
    private GameObject iconObject = null;

    [SerializeField]
    private GameObject getObject = null;

    [SerializeField]
    private GameObject receivedObject = null;

    /// <summary>初期化処理</summary>
    public void Init(MissionManager missionManager, MissionDto dto)
    {
        this.missionManager = missionManager;

        this.dto = dto;

        bool useUnitItemBoard = (Category)dto.itemCategory == Category.Unit;

        if (useUnitItemBoard)
        {
            UnitManager.GetBoardSprite(dto.itemId, itemImage);
        }
        else
        {
            itemImage.sprite = DataManager.GetItemSprite(dto.itemId);
        }

        // numText and titleText are optional in the prefab; when one is null, its update is
        // skipped.
        if (numText != null)
        {
            numText.text = useUnitItemBoard ? string.Empty : "x" + dto.volume;
        }

        if (titleText != null)
        {
            titleText.text = Localization.GetText(dto.text);
        }

        this.SetReceived();
    }

    /// <summary>Missionデータ</summary>
    private MissionDto dto = null;

    public void GetItem()
    {
        missionManager.OpenPresentGetDialog(this, dto, itemImage, numText); 
    }

    public void SetReceived()
    {
        if (iconObject != null)
        {
            iconObject.SetActive(!dto.received);
        }

        // The get button shows only for missions that are cleared but not yet received, while the
        // icon hides and the received mark shows once received.
        getObject.SetActive(dto.clear && !dto.received);

        receivedObject.SetActive(dto.received);
    }

    #endregion
}
