/*
 * Tracks the regular and daily mission lists, decides whether the mission button and the two
 * "claimable" badges are shown, and fills the mission dialog. Init stores the lists and runs
 * CheckPop, which sets the button and badge and returns whether a reward is waiting; a true result
 * opens the dialog automatically once per static flag. Regular lists end with an "end mission"
 * entry that is shown in its own slot, and its clear flag is worked out from the other entries.
 * Claiming goes through OpenPresentGetDialog, then GetItem, then a server call, then Success. The
 * static MissionClear marks progress from anywhere and can re-run Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Json;

[System.Serializable]
public class MissionDto
{
    public int id;
    public string text;
    public int itemCategory;
    public int itemId;
    public int volume;
    public bool clear;
    public bool received;
    public int missionCategory;
    public bool isDaily;

	public MissionDto() {}
}

public class MissionManager : MonoBehaviour 
{
    /// <summary>
    /// MissionClear turns a category into its ordinal plus one (Kassen gives 1, Login gives 6). It
    /// matches that number against mission ids or daily categories, so member order matters.
    /// </summary>
    public enum MissionCategory
    {
        Kassen,
        Kyouka,
        Shinka,
        Event,
        Gacha,
        Login,

        AllClear,

        Video,
		Shop
    }

    /// <summary>
    /// Set by Init and read by the static MissionClear, whose Login callback calls Instance.Init;
    /// that path needs Init to have run first.
    /// </summary>
    private static MissionManager Instance = null;

    [SerializeField] private DialogOpenClose missionDialog;
    [SerializeField] private InfiniteScroll infiniteScroll;
    [SerializeField] private Text titleText;

    [SerializeField] private GameObject missionButton;
    [SerializeField] private GameObject popAnimation;

    [SerializeField] private GameObject dailyPopAnimation;

    [SerializeField] private MissionItem endMissionItem;
    [SerializeField] private GameObject dailyMissionFrame;

    /// <summary>
    /// Init sets this to true and nothing here sets it back. It picks the list that CheckPop,
    /// OpenMission and SetItem read, and whether the last entry counts as the end mission.
    /// </summary>
    bool isDaily = false;

    /// <summary>
    /// Static, so the lists outlive a manager instance and MissionClear can reach them without one.
    /// </summary>
    static List<MissionDto> Mission = new List<MissionDto>();
    static List<MissionDto> DailyMission = new List<MissionDto>();

    /// <summary>
    /// Static, so each list opens its dialog automatically at most once, the first time CheckPop
    /// reports a claimable reward.
    /// </summary>
    static bool First = true;
    static bool DailyFirst = true;

    private void Start()
    {
        popAnimation.SetActive(false);
        dailyPopAnimation.SetActive(false);
        missionButton.SetActive(false);
    }

    void Update()
    {
        // Keeps the badges exclusive: while the regular badge shows, the daily badge is switched
        // off every frame.
        if (popAnimation.activeSelf)
        {
            dailyPopAnimation.SetActive(false);
        }
    }

    public void Init(List<MissionDto> mission, List<MissionDto> dailyMission, bool loginBonus)
    {
        // Stored before the null check, so MissionClear's callback targets this object even when
        // no data arrived.
        Instance = this;

        if (mission == null)
        {
            return;
        }

        Mission = mission;

        if(CheckPop() && First)
        {
            First = false;
            OpenMission();
        }

        if (dailyMission == null || dailyMission.Count <= 0)
        {
            return;
        }

        {
            // The daily list is adopted only while the mission button is hidden. CheckPop hides it
            // only when every counted regular mission and the end mission are cleared and
            // received.
            if (!missionButton.activeSelf)
            {
                isDaily = true;

                DailyMission = dailyMission;

                if (CheckPop() && DailyFirst)
                {
                    DailyFirst = false;
                    OpenMission();
                }

                if(loginBonus)
                {
                    // After a login bonus, the daily badge appears only if the regular badge is
                    // not already showing.
                    if (!popAnimation.activeSelf)
                    {
                        dailyPopAnimation.SetActive(true);
                    }
                }
            }
        }
    }

    static List<MissionDto> GetMission(bool daily)
    {
        return daily ? DailyMission : Mission;
    }

    /// <summary>
    /// Regular lists drop their last entry (the end mission) from the row count, so 5 entries give
    /// 4 rows; an empty regular list gives -1, which the loops treat as no rows.
    /// </summary>
    int GetMissionNum(List<MissionDto> mission)
    {
        return isDaily ? mission.Count : mission.Count-1;
    }

    bool CheckPop()
    {
        var mission = GetMission(isDaily);

        MissionDto dto = null;
        MissionDto endDto = isDaily ? null : GetEndMission();

        bool clearAll = true;

        // The first pass decides whether the button stays visible. The second pass decides the
        // badge and the return value.
        for (int i = 0, n = GetMissionNum(mission); i < n; i++)
        {
            dto = mission[i];

            if (dto == null)
            {
                continue;
            }

            if (!dto.clear || !dto.received)
            {
                clearAll = false;
                break;
            }
        }

        if(endDto != null)
        {
            if (!endDto.clear || !endDto.received)
            {
                clearAll = false;
            }
        }

        // The button hides only when nothing is left unclaimed, including the end mission.
        missionButton.SetActive(!clearAll);

        for (int i = 0, n = GetMissionNum(mission); i < n; i++)
        {
            dto = mission[i];

            if (dto == null)
            {
                continue;
            }

            // A mission that is cleared but not yet received turns the badge on and returns true,
            // which Init uses to auto-open the dialog.
            if (dto.clear && !dto.received)
            {
                popAnimation.SetActive(true);
                return true;
            }
        }

        if (endDto != null && endDto.clear && !endDto.received)
        {
            popAnimation.SetActive(true);
            return true;
        }

        popAnimation.SetActive(false);
        return false;
    }

    public void OpenMission()
    {
        var mission = GetMission(isDaily);

        if (mission == null || GetMissionNum(mission) <= 0)
        {
            return;
        }

        // Row count matches the range SetItem accepts, so every index it gets maps to a list
        // entry.
        infiniteScroll.Create(GetMissionNum(mission));

        if (isDaily)
        {
            dailyMissionFrame.SetActive(true);
            endMissionItem.gameObject.SetActive(false);
        }
        else
        {
            endMissionItem.Init(this, GetEndMission());
            endMissionItem.gameObject.SetActive(true);
        }

        titleText.text = Localization.GetText(isDaily ? "t266" : "t128");

        dailyPopAnimation.SetActive(false);

        missionDialog.Open();
    }

    /// <summary>
    /// Needs at least two entries. The last one's clear flag is overwritten to say whether every
    /// other non-null entry is cleared, so with entries 1–3 cleared and entry 2 not, the end
    /// mission becomes not cleared.
    /// </summary>
    MissionDto GetEndMission()
    {
        var mission = GetMission(false);

        if (mission == null || mission.Count <= 1)
        {
            return null;
        }

        var end = mission[mission.Count - 1];
        end.clear = true;

        for (int i = 0, n = mission.Count-1; i < n; i++)
        {
            var dto = mission[i];

            if (dto == null)
            {
                continue;
            }

            if(!dto.clear)
            {
                end.clear = false;
                break;
            }
        }
        
        return end;
    }

    public void SetItem(int i, GameObject obj)
    {
        var missionItem = obj.GetComponent<MissionItem>();

        var mission = GetMission(isDaily);

        MissionDto dto = null;

        // Indices outside the counted rows, including the end mission's slot, hide the row.
        if (GetMissionNum(mission) > i && i >= 0)
        {
            dto = mission[i];

            if (dto == null)
            {
                missionItem.gameObject.SetActive(false);
                return;
            }

            missionItem.Init(this, dto);
            missionItem.gameObject.SetActive(true);
        }
        else
        {
            missionItem.gameObject.SetActive(false);
        }
    }

    void GetItem(MissionItem ni, MissionDto dto)
    {
        // Sends the claim only for a cleared and unreceived mission, so repeat presses after
        // success do nothing.
        if (dto.clear && !dto.received)
        {
            new JsonController<JsonBase>(Url.Home("MissionReceived"), true, r =>
            {
                //成功
                Success(ni, dto);
            },
            null,
            "generate_id", MainManager.User.GenerateId, "id", dto.id);
        }
    }

    MissionItem currentMissionItem;

    void Success(MissionItem mi, MissionDto dto)
    {
        // Read from the entry rather than the field, so the history type follows the claimed
        // mission.
        bool isDaily = dto.isDaily;

        dto.received = true;

        mi.SetReceived();

        // Refreshes the button and badges right away, before the server fetch of units and items
        // finishes.
        CheckPop();
        
        MainManager.Instance.GetUserUnitItem(() =>
        {
            // Runs after the user's items are refetched. With a new count of 150 and a volume of
            // 50, it records the change as 100 → 150.
            DataManager.InsertHstItem(isDaily ? DataManager.GetType.DailyMission : DataManager.GetType.Mission, (Category)dto.itemCategory, dto.itemId, DataManager.GetItemNum((Category)dto.itemCategory, dto.itemId) - dto.volume, DataManager.GetItemNum((Category)dto.itemCategory, dto.itemId));
        });

        presentGetDialog.Close();

        currentMissionItem = null;
        currentMissionDto = null;
    }

    public static void MissionClear(MissionCategory category)
    {
        // The daily list takes priority whenever it has entries, even if regular missions remain.
        bool isDaily = DailyMission != null && DailyMission.Count > 0;
        var mission = GetMission(isDaily);

        if (mission == null || mission.Count <= 0)
        {
            return;
        }

        int missionId = (int)category + 1;

        MissionDto dto = null;

        for (int i = 0, n = mission.Count; i < n; i++)
        {
            var m = mission[i];

            if (m == null)
            {
                continue;
            }

            int id = -1;

            // Daily entries are matched by missionCategory and regular entries by id, both against
            // the category ordinal plus one.
            if (isDaily)
            {
                id = m.missionCategory;
            }
            else
            {
                id = m.id;
            }

            if (id == missionId)
            {
                dto = m;
                break;
            }
        }
        
        if (dto == null)
        {
            return;
        }

        // The local flag is set only in the success callback, so a failed request leaves the
        // mission claimable later.
        if (!dto.clear)
        {
            new JsonController<JsonBase>(Url.Home("MissionClear"), true, j =>
            {
                dto.clear = true;

                // Re-running Init after a login clear refreshes the lists and may switch to daily
                // mode; loginBonus false keeps the daily badge off.
                if (category == MissionManager.MissionCategory.Login)
                {
                    Instance.Init(Mission, DailyMission, false);
                }
            },
            null,
            "generate_id", MainManager.User.GenerateId, "id", dto.id);
        }
    }

    [SerializeField] private DialogOpenClose presentGetDialog;
    [SerializeField] private Image itemSprite;
    [SerializeField] private Text numText;

    public void OpenPresentGetDialog(MissionItem mi, MissionDto dto, Image itemSprite, Text numText)
    {
        this.itemSprite.sprite = itemSprite.sprite;
        // A null numText is allowed and shows as an empty count.
        this.numText.text = numText != null ? numText.text : string.Empty;

        currentMissionItem = mi;
        currentMissionDto = dto;

        presentGetDialog.Open();
    }

    MissionDto currentMissionDto;

    public void GetItem()
    {
        GetItem(currentMissionItem, currentMissionDto);
    }
}
