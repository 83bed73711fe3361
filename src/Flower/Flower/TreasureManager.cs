/*
 * Handles stage results. GetTreasure sends the stage id and outcome to FinishStage and keeps the
 * reward only on a win. NodeCreate lists that reward once, applies it to the player data and
 * clears it. Open picks the next screen by mode: the tutorial reward dialog, the stage reward
 * view, the league result or a return to Home. The stage passed to SetStage is shared by these
 * static members.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JALNEDOR;

public class TreasureManager : MonoBehaviour
{
    /// <summary>
    /// Pending reward; null means there is nothing to show, and NodeCreate clears it after applying
    /// it.
    /// </summary>
    static GachaManager.GachaItemJson treasure = null;

    [SerializeField] ItemCountInfo itemCountPrefab;
    [SerializeField] Transform content;
    [SerializeField] GameObject nonTreasure;

    [SerializeField] GameObject root;

    [SerializeField] Text eventName;

    [SerializeField] DialogOpenClose tutorialRewardDialog;

    /// <summary>
    /// Pooled rows, reused by position across NodeCreate calls.
    /// </summary>
    List<ItemCountInfo> itemCountList = new List<ItemCountInfo>();

    static StageDto StageDto = null;

    public void Open()
    {
        if (BoardManager.Tutorial)
        {
            tutorialRewardDialog.Open();
            return;
        }
        else if (BoardManager.Stage)
        {
            itemCountPrefab.gameObject.SetActive(false);
            root.gameObject.SetActive(true);
            // eventName is optional; without it, the stage name is not shown.
            if (eventName)
            {
                eventName.text = Localization.GetText(StageDto.name);
            }
            MissionManager.MissionClear(MissionManager.MissionCategory.Event);
        }
        else if(BoardManager.NetPlay)
        {
            BoardManager.Instance.gameInfo.OpenLeagueResult();
        }
        else
        {
            SceneChange.FadeInOut("Home");
        }
    }

    /// <summary>
    /// Lists units first, then items, reusing pooled rows and hiding the rest. With 2 units, 1 item
    /// and 5 pooled rows, rows 0-2 are filled and rows 3-4 are hidden.
    /// </summary>
    public void NodeCreate()
    {
        if (treasure == null)
        {
            nonTreasure.SetActive(true);
            return;
        }

        int count = 0;
        content.gameObject.SetActive(false);
        for (int i = 0; i < treasure.unit.Count; i++)
        {
            ItemCountInfo info = null;
            if (count < itemCountList.Count)
            {
                info = itemCountList[count];
            }
            else
            {
                info = Instantiate(itemCountPrefab);
                itemCountList.Add(info);
            }
            
            info.transform.SetParent(content);
            info.transform.localScale = Vector3.one;
            info.transform.localPosition = Vector3.zero;
            info.SetInfoTreasureUnit(1, treasure.unit[i].unitId, treasure.unit[i].newGet == 1);

            // Logged before AddNewUnit runs, so the current count is the before value and one more
            // is the after value.
            DataManager.InsertHstItem(DataManager.GetType.Stage, Category.Unit, treasure.unit[i].unitId, DataManager.GetItemNum(Category.Unit, treasure.unit[i].unitId), DataManager.GetItemNum(Category.Unit, treasure.unit[i].unitId) + 1, Currency.None, 0);

            info.gameObject.SetActive(true);

            count++;
        }

        for(int i = 0; i < treasure.item.Count; i++)
        {
            ItemCountInfo info = null;
            if (count < itemCountList.Count)
            {
                info = itemCountList[count];
            }
            else
            {
                info = Instantiate(itemCountPrefab);
                itemCountList.Add(info);
            }

            info.transform.SetParent(content);
            info.transform.localScale = Vector3.one;
            info.transform.localPosition = Vector3.zero;
            info.SetInfoTreasureItem(treasure.item[i].addNum, treasure.item[i].itemId);

            DataManager.InsertHstItem(DataManager.GetType.Stage, Category.Item, treasure.item[i].itemId, DataManager.GetItemNum(Category.Item, treasure.item[i].itemId), DataManager.GetItemNum(Category.Item, treasure.item[i].itemId) + treasure.item[i].addNum, Currency.None, 0);

            info.gameObject.SetActive(true);

            count++;
        }
        
        int value = count;
        for (; count < itemCountList.Count; count++)
        {
            itemCountList[count].gameObject.SetActive(false);
        }

        nonTreasure.SetActive(value <= 0);
        content.gameObject.SetActive(true);
        DataManager.AddNewUnit(treasure.unit);
        DataManager.AddItem(treasure.item);        
        // Clearing the reward makes a second call show the empty-reward view instead of granting
        // the reward again.
        treasure = null;
    }

    public static void SetStage(StageDto stageDto)
    {
        StageDto = stageDto;
    }

    /// <summary>
    /// Outside stage mode nothing is sent; a loss still reports the result but leaves no reward.
    /// </summary>
    public static void GetTreasure(bool win)
    {
        if (!BoardManager.Stage)
        {
            return;
        }

        int stageId = StageDto.id;

        new JALNEDOR.Json.JsonController<GachaManager.GachaItemJson>(Url.Stage("FinishStage"), true, (j) =>
        {
            if (j != null)
            {
                j.Init();
                if (win)
                {
                    treasure = j;
                }
            }
        }, null,
        "generate_id", MainManager.User.GenerateId,
        "stageId", stageId,
        "win", win);
    }

    public static int GetStageId()
    {
        if (!BoardManager.Stage)
        {
            return 0;
        }

        return StageDto.id;
    }

    public static int GetStageCategory()
    {
        if (!BoardManager.Stage)
        {
            return 0;
        }

        // Offsets the category by one so that 0 can mean "not a stage"; category 0 returns 1.
        return StageDto.category + 1;
    }

    public void TutorialFinish()
    {
        BoardManager.Tutorial = false;
        
        MainManager.Instance.TutorialProgressUpdate(2, () =>
        {
            SceneChange.FadeInOut("Home");
        });
    }
}
