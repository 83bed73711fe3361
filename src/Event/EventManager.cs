/*
 * Loads the event stage list from the server, sorts it into normal, item and unit lists, and
 * drives the dialogs for browsing and starting a stage. Start waits for the user's units and items
 * before it requests stages, and Success fills the three lists. OpenDialog picks one list for the
 * scroll view, and SetItem binds each cell to an EventItem. A tapped EventItem calls OpenCheck,
 * which stores the stage that GoGame later starts. stageCategory and the dto field are shared
 * between these steps, so GoGame must follow OpenCheck.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR.Json;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using JALNEDOR;

public class EventManager : MonoBehaviour
{
    public class StageJson : JsonBase
    {
        public List<StageDto> stage;
    }

    private StageJson stageJson;

    [SerializeField] Text titleText;
    [SerializeField] Text ticketText;
    [SerializeField] DialogOpenClose dialog;
    [SerializeField] InfiniteScroll infiniteScroll;
    StageCategory stageCategory = StageCategory.Normal;

    [SerializeField] DialogOpenClose checkDialog;
    [SerializeField] Text stageTitleText;
    [SerializeField] Text needTicketText;

    [SerializeField] DialogOpenClose notEnoughDialog;
    [SerializeField] Text haveTicketText;

    StageDto dto;

    public static bool StageWhite = true;

    [SerializeField] List<GameObject> dropUpList = new List<GameObject>();
    [SerializeField] private List<Text> titleTextList = new List<Text>();

    List<StageDto> normalStageList = new List<StageDto>();
    List<StageDto> itemStageList = new List<StageDto>();
    List<StageDto> unitStageList = new List<StageDto>();

    /// <summary>
    /// Returns the list for the current stageCategory; an unknown category yields a new empty list,
    /// so the scroll shows no rows.
    /// </summary>
    private List<StageDto> GetStageList()
    {
        switch (stageCategory)
        {
            case StageCategory.Normal:
                return normalStageList;
            case StageCategory.Item:
                return itemStageList;
            case StageCategory.Unit:
                return unitStageList;
        }
        return new List<StageDto>();
    }

    private void Start()
    {
        MainManager.Instance.GetUserUnitItem(() => 
        {
            new JALNEDOR.Json.JsonController<StageJson>(Url.Stage("GetStage"), Success, null, "generate_id", MainManager.User.GenerateId);
        });
    }

    /// <summary>
    /// Refreshes both ticket labels every frame so they follow any change in
    /// DataManager.Data.ticket.
    /// </summary>
    private void Update()
    {
        ticketText.text = DataManager.Data.ticket.ToString();
        haveTicketText.text = DataManager.Data.ticket.ToString();
    }

    /// <summary>
    /// A null response leaves the previous lists and badges untouched. Otherwise every drop-up
    /// badge is reset, then re-enabled for each category that has a stage with dropUp above 100.
    /// dropUpList is indexed by the raw category value, so it needs an entry for every category the
    /// server sends. The local dto here is separate from the field that GoGame reads.
    /// </summary>
    private void Success(StageJson j)
    {
        if (j == null)
        {
            return;
        }
        stageJson = j;
        for (int i = 0, max = dropUpList.Count; i < max; i++)
        {
            dropUpList[i].SetActive(false);
        }

        var stages = j.stage;
        normalStageList.Clear();
        itemStageList.Clear();
        unitStageList.Clear();
        StageDto dto = null;
        for (int i = 0, max = stages.Count; i < max; i++)
        {
            dto = stages[i];
            if (dto != null && dto.dropUp > 100)
            {
                dropUpList[dto.category].SetActive(true);
            }
            if (dto == null)
            {
                continue;
            }
            // Stages whose category matches none of the three cases are dropped.
            switch ((StageCategory)dto.category)
            {
                case StageCategory.Normal:
                    normalStageList.Add(dto);
                    break;
                case StageCategory.Item:
                    itemStageList.Add(dto);
                    break;
                case StageCategory.Unit:
                    unitStageList.Add(dto);
                    break;
            }
        }
    }

    /// <summary>
    /// index serves both as the StageCategory value and as the position in titleTextList, so the
    /// two orders must line up.
    /// </summary>
    public void OpenDialog(int index)
    {
        stageCategory = (StageCategory)index;

        titleText.text = titleTextList[index].text;
        infiniteScroll.Create(GetStageList().Count, 35);
        dialog.Open();
    }

    public void SetItem(int i, GameObject obj)
    {
        var item = obj.GetComponent<EventItem>();
        var list = GetStageList();
        StageDto dto;
        // Indices outside the current list and null entries hide the cell instead of binding it.
        if (list.Count > i && i >= 0)
        {
            dto = list[i];
            if (dto == null)
            {
                item.gameObject.SetActive(false);
                return;
            }
            item.Init(this, dto);
            item.gameObject.SetActive(true);
        }
        else
        {
            item.gameObject.SetActive(false);
        }
    }
    public void OpenCheck(StageDto dto)
    {
        this.dto = dto;
        stageTitleText.text = Localization.GetText(dto.name);
        needTicketText.text = dto.needTicket.ToString();
        checkDialog.Open();
    }

    public void GoGame()
    {
        // The ticket check is local, so the shortage dialog opens without contacting the server.
        if (DataManager.Data.ticket >= dto.needTicket)
        {
            new JALNEDOR.Json.JsonController<StageEnemyJson>(Url.Stage("SetPlay"), (j) => 
            {
                // The stage starts only when both the enemy and user unit lists hold at least
                // HandManager.DeckNum entries; otherwise the response is ignored and nothing
                // changes.
                if (j != null && j.enemyUnitList != null && j.enemyUnitList.Count >= HandManager.DeckNum && j.userUnitList != null && j.userUnitList.Count >= HandManager.DeckNum)
                {
                    DataManager.EnemyJson = j;
                    TreasureManager.SetStage(dto);

                    AIManager.AiLevel = dto.aiLevel;
                    // sente 0 makes the player white. sente 2 picks white when Random.Range(0, 2)
                    // returns 0, about half the time. Any other value makes the player not white.
                    StageWhite = dto.sente == 0 || (dto.sente == 2 && UnityEngine.Random.Range(0, 2) == 0);
                    DataManager.GameStart();
                }
            }, null, "generate_id", MainManager.User.GenerateId, "stageId", dto.id);
        }
        else
        {
            notEnoughDialog.Open();
        }
    }

    public void GoShop()
    {
        ShopManager.ShopCategory = Category.Item;
        SceneChange.FadeInOut("Shop");
    }

}
