/*
 * Counts the deck's units per type and shows each count against that type's restriction limit in
 * the ItemCountInfo slots, hiding slots with no type.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckKomaCounter : MonoBehaviour {


    [SerializeField]
    ItemCountInfo[] itemCountInfo;

    public void UpdateKomaTypeLayout(List<int> deck)
    {
        if(deck == null) {
            return;
        }

        int[] typeCountArray = new int[DataManager.DeckRestrictionDtoList.Count];

        for (int i = 0; i < deck.Count; i++) {
            MstUnit mstUnit = DataManager.GetMstUnit(DataManager.GetUserUnitDto(DataManager.UserUnit, deck[i]).unitId);
            // Types outside 1 to the restriction count are skipped rather than indexed.
            if (mstUnit.type > 0 && mstUnit.type - 1 < typeCountArray.Length) {
                typeCountArray[mstUnit.type - 1]++;
            }
        }

        // i2 is shared by both loops; with 3 types and 5 slots, slots 0 to 2 are filled and shown,
        // and 3 and 4 are hidden.
        int i2 = 0;
        for (; i2 < typeCountArray.Length && i2 < itemCountInfo.Length; i2++) {
            itemCountInfo[i2].SetInfoDeckKomaLimit(typeCountArray[i2], DataManager.GetDeckRestrictionDto(i2 + 1).limit, i2 + 1);
            itemCountInfo[i2].gameObject.SetActive(true);
        }

        for (; i2 < itemCountInfo.Length; i2++) {
            itemCountInfo[i2].gameObject.SetActive(false);
        }
    }

}
