/*
 * Fills the image, piece icon and level text for a unit and then shows the object; each part is
 * null-checked, so a prefab may leave any of them out.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitIcon : MonoBehaviour {

    [SerializeField]
    Image charaImage;
    [SerializeField]
    Image pieceIcon;
    [SerializeField]
    Text levelText;

    public void SetInfo(int unitId, int level) {

        if (charaImage != null) {
            UnitManager.GetBoardSprite(unitId, charaImage);
        }

        if (pieceIcon != null) {
            pieceIcon.sprite = UnitManager.GetPieceSpriteWithRare(unitId);
        }

        if (levelText != null) {
            // For level 5 this gives "Lv5".
            levelText.text = "Lv" + level;
        }
        this.gameObject.SetActive(true);
    }
}
