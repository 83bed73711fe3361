// Stand-in for the uGUI InfiniteScroll script (a recycling list): a fixed pool of clones of the item prototype, each filled through onUpdateItem(index, item).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class InfiniteScroll : UIBehaviour
{
    [Serializable]
    public class OnItemPositionChange : UnityEvent<int, GameObject> { }

    /// <summary>The item template; it is switched off and cloned into the pool.</summary>
    public GameObject itemPrototype;
    public int instantieteItemCount = 9;
    public OnItemPositionChange onUpdateItem = new OnItemPositionChange();

    private readonly List<GameObject> m_Items = new List<GameObject>();

    /// <summary>Shows a list of count entries from its top: the pooled items get the indexes 0.. (an index at or past count is the callback's to hide).</summary>
    public void Create(int count, float x = 0f)
    {
        if (m_Items.Count == 0 && itemPrototype != null)
        {
            itemPrototype.SetActive(false);
            for (int i = 0; i < instantieteItemCount; i++)
            {
                GameObject item = Instantiate(itemPrototype, transform, false);
                item.name = i.ToString();
                m_Items.Add(item);
            }
        }
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i] == null) continue;
            m_Items[i].SetActive(true);
            onUpdateItem.Invoke(i, m_Items[i]);
        }
    }
}
