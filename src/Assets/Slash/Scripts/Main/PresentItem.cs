/*
 * Holds one gift record and the row that displays it. The row shows its icon, title, count and
 * expiry, and passes the player's choice to PresentManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PresentDto
{
    public int id;

    public int userId;

    public int pType;

    public int pId;

    public int pNum;

    public string titleJp;

    public string titleEn;

    public DateTime insertDatetime;

    public string endTime;

	public PresentDto() {}
}

public class PresentItem : MonoBehaviour 
{
    private PresentManager presentManager;

    public PresentDto dto;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text numText;

    [SerializeField]
    private Text timeText;

    [SerializeField]
    private GameObject getButton;

    public void Init(
        PresentManager presentManager,
        PresentDto dto,
        bool history
        )
    {
        this.presentManager = presentManager;

        this.dto = dto;

        bool j = SaveData.Japanese;

        // Units take their icon from UnitManager.GetBoardSprite; every other type is looked up in
        // DataManager by pId.
        bool isUnit = (Category)dto.pType == Category.Unit;

        if (isUnit)
        {
            UnitManager.GetBoardSprite(dto.pId, iconImage);
        }
        else
        {
            iconImage.sprite = DataManager.GetItemSprite(dto.pId);
        }

        titleText.text = j ? dto.titleJp : dto.titleEn;
        numText.text = "x" + dto.pNum;
        // The end time is placed between two localized text fragments.
        timeText.text = Localization.GetText("t182") + dto.endTime + Localization.GetText("t183");

        // History rows have already been claimed, so they hide the claim button.
        getButton.SetActive(!history);
    }

    public void OpenCheck()
    {
        presentManager.OpenCheck(this);
    }
}
