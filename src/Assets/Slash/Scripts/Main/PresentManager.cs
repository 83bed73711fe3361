/*
 * Manages the gift box: a list of unclaimed gifts, a list of claimed history, a badge, and dialogs
 * for checking, claiming and showing results. Claims go to the server by id, either one at a time
 * through OpenCheck and GetPresentOne, or in batches of up to GetPresentMax. On success, the gifts
 * move from presentList to historyList and are applied locally through AddPresent. AddPresent
 * writes item history, adds units and items to DataManager, and fills the result dialog from a
 * pool of reusable nodes. The list is then redrawn and the badge rechecked.
 */
using JALNEDOR.Json;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PresentManager : MonoBehaviour
{
    [SerializeField]
    private DialogOpenClose presentDialog;

    [SerializeField]
    private Button tabPresent;

    [SerializeField]
    private Button tabHistory;

    [SerializeField]
    private Image tabPresentImage;

    [SerializeField]
    private Image tabHistoryImage;

    [SerializeField]
    private Sprite tabSpriteOn;

    [SerializeField]
    private Sprite tabSpriteOff;

    [SerializeField]
    private InfiniteScroll infiniteScroll;

    [SerializeField]
    private DialogOpenClose checkDialog;

    [SerializeField]
    private DialogOpenClose multiDialog;

    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Text itemText;

    [SerializeField]
    private DialogOpenClose getDialog;

    [SerializeField]
    private GameObject popAnimation;

    /// <summary>
    /// Set by OpenCheck and used by GetPresentOne and SuccessGetOne. It is cleared only after a
    /// single claim succeeds.
    /// </summary>
    PresentItem currentPresentItem;

    List<PresentDto> presentList = new List<PresentDto>();
    List<PresentDto> historyList = new List<PresentDto>();

    [SerializeField]
    private Transform getDialogContent;
    [SerializeField]
    private PresentGetNode getDialogPrefab;

    /// <summary>
    /// Pool of result lines reused across claims; extra lines are created only when a claim has
    /// more gifts than before.
    /// </summary>
    private List<PresentGetNode> presentGetNodeList = new List<PresentGetNode>();

    /// <summary>
    /// Decides which list SetItem reads; OpenPresent sets it before rebuilding the rows.
    /// </summary>
    bool isHistory;

    /// <summary>
    /// Caps how many gifts one bulk claim sends.
    /// </summary>
    const int GetPresentMax = 50;

    private void Start()
    {
        popAnimation.SetActive(false);
    }

    public void Init(List<PresentDto> presentList, List<PresentDto> historyList)
    {
        if (presentList == null || historyList == null)
        {
            return;
        }

        this.presentList = presentList;
        this.historyList = historyList;

        CheckPop();
    }

    bool CheckPop()
    {
        PresentDto dto = null;

        // Any non-null entry in the unclaimed list is enough to show the badge.
        for (int i = 0, n = presentList.Count; i < n; i++)
        {
            dto = presentList[i];

            if (dto == null)
            {
                continue;
            }

            popAnimation.SetActive(true);
            return true;
        }

        popAnimation.SetActive(false);
        return false;
    }

    public void OpenPresent(bool history)
    {
        isHistory = history;

        // The tab for the list already on screen is disabled, so only the other tab can be
        // pressed.
        tabPresent.enabled = history;
        tabHistory.enabled = !history;

        tabPresentImage.sprite = history ? tabSpriteOff : tabSpriteOn;
        tabHistoryImage.sprite = !history ? tabSpriteOff : tabSpriteOn;

        var presentList = history ? historyList : this.presentList;

        infiniteScroll.Create(presentList.Count);

        presentDialog.Open();
    }

    public void SetItem(int i, GameObject obj)
    {
        var presentItem = obj.GetComponent<PresentItem>();

        var presentList = isHistory ? historyList : this.presentList;
        
        PresentDto dto = null;

        if (presentList.Count > i && i >= 0)
        {
            dto = presentList[i];

            if (dto == null)
            {
                presentItem.gameObject.SetActive(false);
                return;
            }

            presentItem.Init(this, dto, isHistory);
            presentItem.gameObject.SetActive(true);
        }
        else
        {
            presentItem.gameObject.SetActive(false);
        }
    }

    public void OpenCheck(PresentItem ni)
    {
        currentPresentItem = ni;

        if((Category)ni.dto.pType == Category.Unit)
        {
            UnitManager.GetBoardSprite(ni.dto.pId, iconImage);

            itemText.text = Localization.GetText(DataManager.GetMstUnit(ni.dto.pId).name) + " x" + ni.dto.pNum;
        }
        else if((Category)ni.dto.pType == Category.Item)
        {
            // Item gifts can be currencies, which have their own sprite and label; other items
            // come from the item master data.
            if (DataManager.CheckCurrency(ni.dto.pId))
            {
                iconImage.sprite = DataManager.GetCurrencySprite((Currency)ni.dto.pId);
                itemText.text = DataManager.GetCurrencyText((Currency)ni.dto.pId) + " x" + ni.dto.pNum;
            }
            else
            {
                var mstItem = DataManager.GetMstItem(ni.dto.pId);
                iconImage.sprite = DataManager.GetItemSprite(mstItem.sprite_name);
                itemText.text = Localization.GetText(mstItem.GetName()) + " x" + ni.dto.pNum;
            }
        }

        checkDialog.Open();
    }

    public void GetPresentOne()
    {
        if (currentPresentItem == null)
        {
            return;
        }

        // Sends a single id as a string, in the same form as the comma-separated ids used by
        // GetPresents.
        new JsonController<JsonBase>(Url.Home("GetPresent"), true, r =>
        {
            //成功
            SuccessGetOne();
        }, 
        null, 
        "generate_id", MainManager.User.GenerateId, "id", currentPresentItem.dto.id.ToString());
    }

    void SuccessGetOne()
    {
        presentList.Remove(currentPresentItem.dto);
        historyList.Add(currentPresentItem.dto);
        // Must run before currentPresentItem is cleared, because it reads the claimed record from
        // it.
        AddPresent(currentPresentItem.dto);

        currentPresentItem = null;
        OpenPresent(false);
        checkDialog.Close();

        getDialog.Open();

        CheckPop();
    }

    void AddPresent(PresentDto dto)
    {
        if(dto == null)
        {
            return;
        }

        var pList = new List<PresentDto>();

        pList.Add(dto);

        AddPresent(pList);
    }

    void AddPresent(List<PresentDto> pdList)
    {
        PresentDto pd = null;

        var unitItemList     = new List<AddUnitDto>();
        var resourceItemList = new List<AddItemDto>();
        for (int i = 0, n = pdList.Count; i < n; i++)
        {
            pd = pdList[i];

            if (pd == null)
            {
                continue;
            }

            switch ((Category)pd.pType)
            {
                case Category.Unit:

                    // Each copy of a unit gift becomes its own AddUnitDto with a count of 1.
                    for (int j = 0, n2 = pd.pNum; j < n2; j++)
                    {
                        unitItemList.Add(new AddUnitDto(0, pd.pId, 1, 0, 0));

                        // History is written before AddNewUnit applies the batch. The offset
                        // counts copies of this unit already queued in this call, so owning 2 and
                        // receiving 3 records 2→3, 3→4 and 4→5.
                        InsertHstItem(pd, 1, unitItemList.FindAll(x => x.unitId == pd.pId).Count - 1);
                    }

                    break;
                case Category.Item:
                    resourceItemList.Add(new AddItemDto(pd.pId, pd.pNum));

                    // Each item gift makes one history row from the current count, so owning 100
                    // and receiving 50 records 100→150.
                    InsertHstItem(pd, pd.pNum);
                    break;
            }
        }

        // Units and items are applied together after the loop, which is why InsertHstItem needs
        // the queued-copy offset.
        DataManager.AddNewUnit(unitItemList);
        DataManager.AddItem(resourceItemList);

        UpdatePresentNode(pdList);
    }

    void InsertHstItem(PresentDto p, int num, int added = 0)
    {
        // The before and after counts are the current count plus the offset, and that sum plus
        // num.
        DataManager.InsertHstItem(DataManager.GetType.Present, (Category)p.pType, p.pId, DataManager.GetItemNum((Category)p.pType, p.pId) + added, DataManager.GetItemNum((Category)p.pType, p.pId) + added + num);
    }

    public void GetAllPresent()
    {
        GetPresents(SearchPresentItem(true));
    }

    public void GetNotPiecePresent()
    {
        GetPresents(SearchPresentItem(false));
    }

    List<PresentDto> SearchPresentItem(bool all)
    {
        List<PresentDto> pList = new List<PresentDto>();

        PresentDto dto = null;

        for (int i = 0, n = presentList.Count; i < n; i++)
        {
            // Stops at GetPresentMax, so a list of 70 gifts is claimed as 50 now and 20 later.
            if(pList.Count >= GetPresentMax)
            {
                break;
            }

            dto = presentList[i];

            if (dto == null)
            {
                continue;
            }

            // With all false, unit gifts are left in the list.
            if (!all && (Category)dto.pType == Category.Unit)
            {
                continue;
            }

            pList.Add(dto);
        }

        return pList;
    }

    void GetPresents(List<PresentDto> pList)
    {
        var sb = new StringBuilder();

        PresentDto dto = null;

        for (int i = 0, n = pList.Count; i < n; i++)
        {
            dto = pList[i];

            if (dto == null)
            {
                continue;
            }

            // A comma goes between ids only, giving for example "12,15,20".
            if(!string.IsNullOrEmpty(sb.ToString()))
            {
                sb.Append(",");
            }

            sb.Append(dto.id.ToString());
        }

        // If no usable id was found, no request is sent.
        if (string.IsNullOrEmpty(sb.ToString()))
        {
            return;
        }

        new JsonController<JsonBase>(Url.Home("GetPresent"), true, r =>
        {
            //成功
            SuccessGet(pList);
        }, 
        null, 
        "generate_id", MainManager.User.GenerateId, "id", sb.ToString());
    }

    void SuccessGet(List<PresentDto> pList)
    {
        PresentDto dto = null;

        for (int i = 0, n = pList.Count; i < n; i++)
        {
            dto = pList[i];

            if (dto == null)
            {
                continue;
            }

            // Only the ids that were sent are moved to history, so gifts past the cap stay
            // unclaimed.
            presentList.Remove(dto);
            historyList.Add(dto);
        }
        
        AddPresent(pList);

        OpenPresent(false);
        multiDialog.Close();
        getDialog.Open();

        CheckPop();
    }

    /// <summary>
    /// Here the parameter is the batch just claimed, not the field with the same name.
    /// </summary>
    public void UpdatePresentNode (List<PresentDto> presentList)
    {
        int index = 0;
        for (int i = 0; i < presentList.Count; ++i)
        {
            PresentGetNode node = null;
            if (index < presentGetNodeList.Count)
            {
                node = presentGetNodeList[index];
            }
            else
            {
                node = Instantiate(getDialogPrefab);
                presentGetNodeList.Add(node);
            }

            // Pooled nodes are reparented into the result content and reset to unit scale every
            // time.
            node.transform.SetParent(getDialogContent);
            node.transform.localScale = Vector3.one;

            if ((Category)presentList[i].pType == Category.Unit)
            {
                node.SetInfo("・ " + Localization.GetText(DataManager.GetMstUnit(presentList[i].pId).name) + " x" + presentList[i].pNum);
            }
            else if ((Category)presentList[i].pType == Category.Item)
            {
                node.SetInfo("・ " + Localization.GetText(DataManager.GetMstItem(presentList[i].pId).name) + " x" + presentList[i].pNum);
            }
            else
            {
                // Other gift types still use a pooled slot but stay hidden.
                node.gameObject.SetActive(false);
                ++index;
                continue;
            }

            node.gameObject.SetActive(true);
            ++index;
        }

        // Pooled lines left over from a larger earlier claim are hidden.
        for (; index < presentGetNodeList.Count; ++index)
        {
            presentGetNodeList[index].gameObject.SetActive(false);
        }
    }
}
