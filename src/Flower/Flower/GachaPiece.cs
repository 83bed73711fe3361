/*
 * Shows one unit of a multi pull as a piece and routes its tap: before the reveal ends it acts as
 * a skip, and afterwards it opens that unit's status dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaPiece : MonoBehaviour
{
    GachaEffect gachaEffect;
    [SerializeField] Image pieceImage;
    [SerializeField] Image pieceImage2;
    [SerializeField] Image charaImage;
    [SerializeField] Image newImage;
    public Animator animator;
    AddUnitDto dto;
    public void Init(GachaEffect gachaEffect, AddUnitDto dto)
    {
        this.gachaEffect = gachaEffect;
        this.dto = dto;
        pieceImage.sprite = pieceImage2.sprite = UnitManager.GetPieceSpriteWithRare(dto.unitId);
        UnitManager.GetDeckIconSprite(dto.unitId, charaImage);
        // The badge reflects newGet as it was when Shake called Init.
        newImage.gameObject.SetActive(dto.newGet == 1);
    }

    public void OpenStatusDialog()
    {
        if (gachaEffect.allEnd)
        {
            gachaEffect.OpenStatusDialog(dto, true);
        }
        else
        {
            gachaEffect.Skip();
        }
    }
}
