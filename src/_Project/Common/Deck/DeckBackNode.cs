/*
 * Shows one unit in either of two modes picked by an index: 0 shows the deck objects and allows
 * removing the unit or making it leader, and 1 shows the unit-list objects and allows inserting
 * it. Each action forwards to deckManager only in its matching mode, so SetIndex decides which
 * calls take effect.
 */
using UnityEngine;

public class DeckBackNode : UnitListNode
{

    
    [SerializeField]
    GameObject[] deckObjes;
    [SerializeField]
    GameObject[] unitListObjes;
    [SerializeField]
    GameObject insertButtonCover;

    int index;

    public void SetIndex(int index)
    {
        this.index = index;

        for (int i = 0; i < deckObjes.Length; i++) {
            deckObjes[i].gameObject.SetActive(index == 0);
        }
        for (int i = 0; i < unitListObjes.Length; i++) {
            unitListObjes[i].gameObject.SetActive(index == 1);
        }

        // The cover is cleared first so mode 0 never keeps it from an earlier call; in mode 1 it
        // covers the insert button when InsertCheck rejects this unit.
        insertButtonCover.SetActive(false);
        if(index == 1) {
            bool flag = deckManager.InsertCheck(userUnitDto);
            insertButtonCover.SetActive(!flag);
            
        }

        // The tap action is rebound on every SetIndex call.
        if (tapActionCaller) {
            tapActionCaller.tapAction = deckManager.RefreshDeckBackNode;
        }
        
    }

    public void RemoveUnit()
    {
        if(index == 0)
        {
            deckManager.RemoveDeckUnit(userUnitDto);
        }
    }
    public void InsertUnit()
    {
        if (index == 1)
        {
            deckManager.InsertDeckUnit(this);
        }
    }
    public void SetLeader()
    {
        if (index == 0)
        {
            deckManager.SetLeaderDeckUnit(this);
        }
    }
}
