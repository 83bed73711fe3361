/*
 * Runs the unit evolution screen. SetInfo fills the start dialog and one page per available path,
 * normal from evolution_unit_id_1 and itan from evolution_unit_id_2. The Open methods snap the
 * scroll to the chosen page once the layout has settled. Evolution saves the deck, then UnitShinka
 * sends the request. On a reply it picks material units, spends items and currency, removes the
 * materials, starts the animation, adds the evolved unit and reloads the deck screen; the
 * animation's finish callback writes the history entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvolutionController : MonoBehaviour
{
    [SerializeField]
    private StatusDialog statusDialog;
    [SerializeField]
    private DeckManager deckManager;
    [SerializeField]
    private EvolutionDialog startEvolutionDialog;
    [SerializeField]
    private GameObject startRoot;
    [SerializeField]
    private GameObject secountRoot;
    [SerializeField]
    private RecordScrollManager recordScrollManager;
    [SerializeField]
    private EvolutionDialog normalEvolutionDialog;
    [SerializeField]
    private EvolutionDialog itanEvolutionDialog;
    [SerializeField]
    private EvolutionAnimation evolutionAnimation;
    [SerializeField]
    private UnitInfoDialog toStatusDialog;
    [SerializeField]
    private DialogOpenClose toStatusOpenClose;
    private UserUnitDto userUnitDto;
    /// <summary>
    /// Holds the pending layout wait started by an Open method, kept so a new request can stop it
    /// first.
    /// </summary>
    private UnityEngine.Coroutine c;
    /// <summary>
    /// Number of evolution pages: 2 when both paths exist, otherwise 1.
    /// </summary>
    private int maxCount = 2;

    public void SetInfo(UserUnitDto userUnitDto)
    {
        this.userUnitDto = userUnitDto;
        MstUnit mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
        startEvolutionDialog.SetInfo(userUnitDto);
        maxCount = 2;
        // Any missing path drops the count to 1. For example, evolution_unit_id_1 = 20 and
        // evolution_unit_id_2 = 0 give one page holding the normal dialog.
        if (mstUnit.evolution_unit_id_1 <= 0 || mstUnit.evolution_unit_id_2 <= 0)
        {
            maxCount = 1;
        }
        recordScrollManager.SetMaxPage(maxCount);
        if (mstUnit.evolution_unit_id_1 > 0)
        {
            normalEvolutionDialog.SetInfo(userUnitDto);
        }
        if (mstUnit.evolution_unit_id_2 > 0)
        {
            itanEvolutionDialog.SetInfo(userUnitDto);
        }
        startRoot.SetActive(true);
    }

    public void OpenNormalEvo()
    {
        if (c != null)
        {
            // Stops an earlier wait so that quick repeated taps do not snap twice or land on the
            // wrong page.
            StopCoroutine(c);
        }
        c = StartCoroutine(LayoutUpdateWait(() =>
        {
            recordScrollManager.SnapScrollRect(0,true);
            secountRoot.SetActive(true);
        }));
    }

    public void OpenItanEvo()
    {
        if (c != null)
        {
            StopCoroutine(c);
        }
        c = StartCoroutine(LayoutUpdateWait(() =>
        {
            // With only one page, the itan dialog, when it exists, is that page and sits at index
            // 0.
            if (maxCount == 1)
            {
                recordScrollManager.SnapScrollRect(0, true);
            }
            else
            {
                recordScrollManager.SnapScrollRect(1, true);
            }
            
            secountRoot.SetActive(true);
            
        }));
    }

    System.Collections.IEnumerator LayoutUpdateWait(System.Action action)
    {
        // Waits until the end of the frame so the newly shown pages have their layout before
        // SnapScrollRect runs.
        yield return new WaitForEndOfFrame();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Keeps the unit's id and other fields, sets level to 1, and sets unitId to the chosen path's
    /// target. For example, unitId 10 at level 35 with evolution_unit_id_1 = 20 becomes unitId 20
    /// at level 1 on the normal path.
    /// </summary>
    public static UserUnitDto GetEvolutionUnit(UserUnitDto userUnitDto, MstUnit mstUnit, bool normal)
    {
        UserUnitDto dto = userUnitDto;
        dto.level = 1;
        if (normal)
        {
            dto.unitId = mstUnit.evolution_unit_id_1;
        }
        else
        {
            dto.unitId = mstUnit.evolution_unit_id_2;
        }
        return dto;
    }

    public void Evolution(UserUnitDto userUnitDto, bool normal)
    {
        EvolutionDialog evolutionDialog = normal ? normalEvolutionDialog : itanEvolutionDialog;
        bool saveDake = true;
        if (saveDake)
        {
            // The deck is saved first, and the evolution request is sent only from the save's
            // completion callback; this call passes false where the footer passes true.
            deckManager.SaveDeck(() =>
            {
                UnitShinka(userUnitDto, normal);
            } ,false);
        }
        else
        {
            UnitShinka(userUnitDto, normal);
        }
    }

    private void UnitShinka(UserUnitDto userUnitDto, bool normal)
    {
        // Read before the request from the unit's current id, so the material and target lookups
        // below use the pre-evolution master data.
        MstUnit mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
        new JALNEDOR.Json.JsonController<JALNEDOR.Json.JsonBase>(JALNEDOR.Url.Data("UnitShinka"),
            true,
           (json) =>
           {
               // A null reply leaves everything unchanged.
               if (json != null)
               {
                   List<int> unitIdList = new List<int>();
                   List<int> unitNumList = new List<int>();
                   List<int> itemIdList = new List<int>();
                   List<int> itemNumList = new List<int>();

                   // The item group of the chosen path has three material slots, and each slot is
                   // passed to SetInSozai along with the four lists it fills.
                   int itemGroupId = normal ? mstUnit.evolution_item_id_1 : mstUnit.evolution_item_id_2;
                   EvolutionItemDto evolutionItemDto = DataManager.GetEvolutionItemDto(itemGroupId);

                   EvolutionDialog.SetInSozai(evolutionItemDto.itemType1, evolutionItemDto.itemId1, evolutionItemDto.itemNum1, unitIdList, unitNumList, itemIdList, itemNumList);
                   EvolutionDialog.SetInSozai(evolutionItemDto.itemType2, evolutionItemDto.itemId2, evolutionItemDto.itemNum2, unitIdList, unitNumList, itemIdList, itemNumList);
                   EvolutionDialog.SetInSozai(evolutionItemDto.itemType3, evolutionItemDto.itemId3, evolutionItemDto.itemNum3, unitIdList, unitNumList, itemIdList, itemNumList);

                   List<UserUnitDto> replaceUnitList = new List<UserUnitDto>();
                   if (unitIdList.Count > 0)
                   {
                       int baseId = 0;
                       int count = 0;
                       for (int i = 0, max = unitIdList.Count; i < max; i++)
                       {
                           bool cheak = false;
                           List<UserUnitDto> userUnits = DataManager.GetUserUnitListFromUnitID(DataManager.UserUnit, unitIdList[i]);
                           baseId = unitIdList[i];
                           count = unitNumList[i];
                           // Sorts by lowest level first, then lowest id, so the weakest copies
                           // are spent. For example, needing 2 copies with (id 3, Lv1), (id 9,
                           // Lv1) and (id 7, Lv4) on hand takes ids 3 and 9.
                           userUnits.Sort((a, b) =>
                           {
                               if (a.level != b.level)
                               {
                                   return a.level - b.level;
                               }
                               return a.id - b.id;
                           });

                           for (int j = 0, max2 = userUnits.Count; j < max2; j++)
                           {
                               UserUnitDto unit = userUnits[j];
                               // The unit being evolved and any unit placed in the deck are never
                               // used as material.
                               if (unit.id == userUnitDto.id)
                               {
                                   continue;
                               }
                               if (deckManager.IsInDeck(unit))
                               {
                                   continue;
                               }
                               if (unit.unitId == baseId)
                               {
                                   count--;
                                   replaceUnitList.Add(unit);
                                   if (count <= 0)
                                   {
                                       cheak = true;
                                       break;
                                   }
                               }
                           }
                           if (cheak == false)
                           {
                               // If any required unit cannot be fully covered, the reply is
                               // dropped here, before any item, currency or unit is touched.
                               return;
                           }
                       }
                   }

                   // Currency ids are charged through CheckCurrency with its third argument set to
                   // true. Other items are reduced only when the amount held covers the cost;
                   // otherwise they are left as they are.
                   for (int i = 0; i < itemIdList.Count && i < itemNumList.Count; i++)
                   {
                       if (DataManager.CheckCurrency(itemIdList[i]))
                       {
                           Currency currency = (Currency)itemIdList[i];
                           DataManager.CheckCurrency(currency, itemNumList[i] ,true);
                       }
                       else if(DataManager.GetUserItemDto(DataManager.UserItem ,itemIdList[i]).num >= itemNumList[i])
                       {
                           DataManager.AddItem(itemIdList[i] ,-itemNumList[i]);
                       }
                   }

                   // Kept because the lambda below captures the userUnitDto variable itself, which
                   // is reassigned to the evolved unit before the animation can finish; inside the
                   // lambda, userUnitDto.unitId is therefore the new id.
                   int beforeUnitID = userUnitDto.unitId;
                   DataManager.RemoveUnit(replaceUnitList);
                   evolutionAnimation.SetInfo(userUnitDto, normal, () =>
                   {
                       // Runs after the items were already deducted, so each entry gets the
                       // current amount plus the cost, then the current amount. For example,
                       // holding 100 and spending 30 leaves 70 and records 100 then 70.
                       for (int i = 0; i < itemIdList.Count && i < itemNumList.Count; i++)
                       {
                           if (DataManager.CheckCurrency(itemIdList[i]))
                           {
                               Currency currency = (Currency)itemIdList[i];
                               DataManager.InsertHstItem(DataManager.GetType.Shinka,Category.Item ,itemIdList[i], DataManager.GetCurrencyValue(currency) + itemNumList[i], DataManager.GetCurrencyValue(currency), Currency.None, 0);
                           }
                           else
                           {
                               UserItemDto userItemDto = DataManager.GetUserItemDto(DataManager.UserItem ,itemIdList[i]);
                               DataManager.InsertHstItem(DataManager.GetType.Shinka, Category.Item, itemIdList[i], userItemDto.num + itemNumList[i], userItemDto.num, Currency.None, 0);
                           }
                       }
                       // Each removed material unit and the pre-evolution unit are logged with one
                       // more than the current count. The evolved unit is logged with one fewer,
                       // since AddUnit has already run.
                       for(int i = 0; i < replaceUnitList.Count; i++)
                       {
                           DataManager.InsertHstItem(DataManager.GetType.Shinka, Category.Unit, replaceUnitList[i].unitId, DataManager.GetItemNum(Category.Unit, replaceUnitList[i].unitId) + 1, DataManager.GetItemNum(Category.Unit, replaceUnitList[i].unitId), Currency.None, 0);
                       }
                       DataManager.InsertHstItem(DataManager.GetType.Shinka, Category.Unit, beforeUnitID, DataManager.GetItemNum(Category.Unit, beforeUnitID) + 1, DataManager.GetItemNum(Category.Unit, beforeUnitID), Currency.None, 0);
                       DataManager.InsertHstItem(DataManager.GetType.Shinka, Category.Unit, userUnitDto.unitId, DataManager.GetItemNum(Category.Unit, userUnitDto.unitId) - 1, DataManager.GetItemNum(Category.Unit, userUnitDto.unitId), Currency.None, 0);
                   });
                   userUnitDto = GetEvolutionUnit(userUnitDto, mstUnit, normal);

                   List<AddUnitDto> adds = new List<AddUnitDto>();
                   // The evolved unit keeps the original id and favorite flag, starts at level 1,
                   // and gets the current local time as insertDateTime.
                   AddUnitDto dto = new AddUnitDto(userUnitDto.id, userUnitDto.unitId, userUnitDto.level, 0, userUnitDto.favorite);
                   dto.insertDateTime = System.DateTime.Now;
                   adds.Add(dto);
                   DataManager.AddUnit(adds);
                   
                   SoundManager.PlaySe("evolution", false);
                   startRoot.gameObject.SetActive(false);
                   secountRoot.gameObject.SetActive(false);
                   statusDialog.SetInfo(userUnitDto);
                   deckManager.AllReload(userUnitDto, false);
                   MissionManager.MissionClear(MissionManager.MissionCategory.Shinka);
               }
           },
           null,
           "generate_id", MainManager.User.GenerateId,
           "unit_id", userUnitDto.id,
           "itan", normal ? 0 : 1);
    }

    /// <summary>
    /// Returns true only when the chosen path has a target and that target's master type differs
    /// from the current unit's type.
    /// </summary>
    public static bool IsEvolutionChengeKomaType(MstUnit mstUnit, bool normal)
    {
        int unitId = normal ? mstUnit.evolution_unit_id_1 : mstUnit.evolution_unit_id_2;
        if (unitId <= 0)
        {
            return false;
        }
        return DataManager.GetMstUnit(unitId).type != mstUnit.type;
    }

    public void OpenEvoToStatsuDialog(int type)
    {
        MstUnit mstUnit = DataManager.GetMstUnit(userUnitDto.unitId);
        // A type of 0 previews the normal result and 1 the itan result; any other value shows the
        // unit as it is.
        if (type == 0)
        {
            toStatusDialog.SetInfo(GetEvolutionUnit(userUnitDto ,mstUnit ,true));
        }
        else if(type == 1)
        {
            toStatusDialog.SetInfo(GetEvolutionUnit(userUnitDto, mstUnit, false));
        }
        else
        {
            toStatusDialog.SetInfo(userUnitDto);
        }
        toStatusOpenClose.Open();
    }
}

/// <summary>
/// Holds flags about an evolution attempt; the constructor sets only isNormal, and the other flags
/// start false.
/// </summary>
public class EvolutionResultInfo
{
    public bool isNormal;
    public bool notCurrencyFlag;
    public bool notItemFlag;
    public bool unitMaterialFlag;
    public bool contaionFavoritFlag;

    public EvolutionResultInfo(bool normal)
    {
        isNormal = normal;
    }
}
