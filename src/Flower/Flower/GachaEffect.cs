/*
 * Plays the reveal for the pull result that GachaManager.GachaItem holds after a purchase. Tap
 * picks an intro by the best rarity and leads to Shake, which fills either one piece or the
 * multi-piece layout. Open then shows the single unit's dialog or the open effect. NextCheck
 * reveals pieces one at a time through the shared index and pauses on each new unit's get dialog.
 * It sets allEnd at the end, after which the Gacha scene is reloaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using JALNEDOR;

public class GachaEffect : MonoBehaviour
{
    [SerializeField] List<GachaPiece> gachaPieceList = new List<GachaPiece>();
    [SerializeField] List<Sprite> raritySpriteList = new List<Sprite>();

    [SerializeField] GameObject effectNormal;
    [SerializeField] GameObject effectUR;
    [SerializeField] GameObject effectSR;
    [SerializeField] GameObject effect1;
    [SerializeField] Image piece1;
    [SerializeField] GameObject effect10;
    [SerializeField] List<Image> piece10List;
    [SerializeField] GameObject openEffect;

    [SerializeField] UnitInfoDialog getEffectDialog;
    [SerializeField] UnitInfoDialog unitInfoDialog;
    [SerializeField] DialogOpenClose statusDialog;

    [SerializeField] GameObject newIcon;
    [SerializeField] Image logoRarity;

    bool oneGacha;
    /// <summary>
    /// Number of pieces revealed so far; index - 1 is the piece revealed last.
    /// </summary>
    int index;
    /// <summary>
    /// Set by NextCheck when revealing is done; after that, tapping a piece opens its status dialog
    /// instead of skipping.
    /// </summary>
    public bool allEnd;

    /// <summary>
    /// While false, Skip does nothing until allEnd is set, and then it reloads the Gacha scene.
    /// </summary>
    bool skipUse = false;

    bool open = false;
    
    /// <summary>
    /// A unit with rare 7 or more picks the UR effect and stops the scan; otherwise any rare 5 or 6
    /// picks SR. Rarities 3, 5, 8 give UR; 3, 5, 4 give SR; all below 5 go straight to Shake.
    /// </summary>
    public void Tap()
    {
        effectNormal.SetActive(false);
        bool ur = false;
        bool sr = false;
        for (int i = 0, max = GachaManager.GachaItem.unit.Count; i < max; i++)
        {
            var getUnit = DataManager.GetMstUnit(GachaManager.GachaItem.unit[i].unitId);
            if(getUnit.rare >= 7)
            {
                ur = true;
                break;
            }
            if (getUnit.rare >= 5)
            {
                sr = true;
            }
        }
        if (ur)
        {
            effectUR.SetActive(true);
        }
        else if (sr)
        {
            effectSR.SetActive(true);
        }
        else
        {
            Shake();
        }
    }

    public void Shake()
    {
        effectUR.SetActive(false);
        effectSR.SetActive(false);
        oneGacha = GachaManager.GachaItem.unit.Count == 1;
        if (oneGacha)
        {
            SoundManager.PlaySe("gacha1");
            effect1.SetActive(true);
            piece1.sprite = UnitManager.GetPieceSpriteWithRare(GachaManager.GachaItem.unit[0].unitId);
        }
        else
        {
            SoundManager.PlaySe("gacha10");
            effect10.SetActive(true);
            // Fills the images by index, so the result needs at least as many units as piece10List
            // has images.
            for (int i = 0, max = piece10List.Count; i < max; i++)
            {
                piece10List[i].sprite = UnitManager.GetPieceSpriteWithRare(GachaManager.GachaItem.unit[i].unitId);
            }

            for(int i = 0, max = gachaPieceList.Count; i < max; i++)
            {
                var get = GachaManager.GachaItem.unit.Count > i;
                if (get)
                {
                    gachaPieceList[i].Init(this, GachaManager.GachaItem.unit[i]);
                }
                gachaPieceList[i].gameObject.SetActive(get);
            }
        }        
    }

    public void Skip()
    {
        if (!skipUse)
        {
            if (allEnd)
            {
                JALNEDOR.SceneChange.FadeInOut("Gacha");
            }
            return;
        }
        if (statusDialog.gameObject.activeInHierarchy || getEffectDialog.gameObject.activeInHierarchy)
        {
            return;
        }
        effectNormal.SetActive(false);
        effect1.SetActive(false);
        effect10.SetActive(false);
        SoundManager.StopSe("gacha1");
        SoundManager.StopSe("gacha10");
        if (allEnd)
        {
            JALNEDOR.SceneChange.FadeInOut("Gacha");
        }
        else if (!open)
        {
            Open();
        }
        else
        {
            // NextCheck returns false once a new unit's get dialog is open or allEnd is set, so
            // skipping still stops on every new unit.
            while (NextCheck()) { }
        }
    }

    public void Open()
    {
        if (open)
        {
            return;
        }
        open = true;
        if (oneGacha)
        {
            OpenStatusDialog(0);        
        }
        else
        {
            openEffect.SetActive(true);            
        }
    }

    public void CloseStatusDialog()
    {
        if (oneGacha)
        {
            JALNEDOR.SceneChange.FadeInOut("Gacha");
        }
        else
        {
            statusDialog.Close();
        }
    }

    void OpenStatusDialog(int i)
    {
        OpenStatusDialog(GachaManager.GachaItem.unit[i]);
    }

    public void OpenStatusDialog(AddUnitDto dto, bool status = false)
    {
        // Any nonzero newGet shows the badge, including the -1 that NextCheck leaves after
        // announcing a unit.
        newIcon.SetActive(dto.newGet != 0);
        var getDto = new UserUnitDto();
        getDto.Convert(dto);
        getEffectDialog.SetInfo(getDto);
        unitInfoDialog.SetInfo(getDto);
        var unit = DataManager.GetMstUnit(getDto.unitId);
        // Rarities map to sprites in pairs: rare 1-2 give 0, 3-4 give 1, 5-6 give 2 and 7-8 give
        // 3. With three sprites, rare 7 is clamped to 2.
        var num = (unit.rare - 1) / 2;
        if (num >= raritySpriteList.Count)
        {
            num = raritySpriteList.Count - 1;
        }
        else if (num < 0)
        {
            num = 0;
        }
        logoRarity.sprite = raritySpriteList[num];

        if (status)
        {
            statusDialog.Open();
        }
        else
        {
            getEffectDialog.gameObject.SetActive(true);
            SoundManager.PlaySe("charaget");
        }
    }

    public void Next()
    {
        NextCheck();
    }

    public void NextWindow()
    {
        NextCheck(false);
    }

    /// <summary>
    /// Announces the last revealed unit if it is new; otherwise reveals the next piece. With three
    /// units where the second is new, successive calls reveal piece 0, then piece 1, then show unit
    /// 1's dialog and mark it -1, then reveal piece 2.
    /// </summary>
    bool NextCheck(bool checkDialog = true)
    {
        if (checkDialog)
        {
            if (statusDialog.gameObject.activeInHierarchy || getEffectDialog.gameObject.activeInHierarchy)
            {
                return false;
            }
        }
        if (allEnd)
        {
            return false;
        }
        var getIndex = index - 1; 
        if(getIndex >= 0 && getIndex < GachaManager.GachaItem.unit.Count)
        {
            if (GachaManager.GachaItem.unit[getIndex].newGet == 1)
            {
                var item = GachaManager.GachaItem.unit[getIndex];
                // Storing -1 back into the list keeps the same unit from being announced twice.
                item.newGet = -1;
                GachaManager.GachaItem.unit[getIndex] = item;
                OpenStatusDialog(getIndex);
                if(index >= GachaManager.GachaItem.unit.Count)
                {
                    allEnd = true;
                }
                return true;
            }
        }
        if (gachaPieceList.Count > index)
        {
            gachaPieceList[index].animator.enabled = true;
            index++;
        }
        else
        {
            allEnd = true;
        }
        return true;
    }
}
