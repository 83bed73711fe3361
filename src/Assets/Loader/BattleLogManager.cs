/*
 * Fetches a battle log list from the server, drops entries from older app versions and shows the
 * rest in a scrolling dialog. Start can preload the list, and Open loads it only while it is still
 * empty before opening the dialog. Rows are filled through SetItem. Choosing a row goes through
 * OpenPage to a confirmation dialog, and Watch then replays the chosen record.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Json;

public class BattleLogManager : MonoBehaviour
{
    [SerializeField]
    DialogOpenClose battlLogDialog;
    [SerializeField]
    InfiniteScroll infiniteScroll;
    [SerializeField]
    DialogOpenClose checkDialog;
    [SerializeField]
    bool _userLogLoad = true;
    [SerializeField]
    bool _startLoad = true;

    /// <summary>
    /// This is a static copy of _userLogLoad that Open writes and OpenProfile reads, so profile
    /// links stay disabled until some instance has run Open.
    /// </summary>
    public static bool UserLogLoad = false;

    private const string AllowanceAppVer = "1.1.9";

    [HideInInspector]
    public List<HstBattleDto> hstBattleList = new List<HstBattleDto>();

    HstBattleDto selectDto = new HstBattleDto();

    void Start()
    {
        //データが少ないためスタート時に取得する
        if (_startLoad)
        {
            Load(null);
        }
    }

    public void Open()
    {
        UserLogLoad = _userLogLoad;

        if (hstBattleList.Count == 0)
        {
            Load(OpenDialog);
        }
        else
        {
            OpenDialog();
        }
    }

    void Load(Action result)
    {
        // The endpoint is the personal history or the pick-up list, depending on _userLogLoad. If
        // the response or its list is null, the method returns without calling result, so an Open
        // that waited on this load never shows the dialog.
        new JsonController<HstBattleJson>(_userLogLoad ? Url.History("GetHstBattle") : Url.Picup("GetPicUp"), j =>
        {
            if (j == null || j.hstBattleList == null)
            {
                return;
            }
            hstBattleList = j.hstBattleList;
            for (int i = 0; i < hstBattleList.Count; i++)
            {
                if (hstBattleList[i] == null)
                {
                    continue;
                }
                // Entries with an empty app_ver are kept, and null entries are skipped here and
                // hidden later by SetItem.
                if (!string.IsNullOrEmpty(hstBattleList[i].app_ver) && ApplicationExtensions.CompareVersion(hstBattleList[i].app_ver, AllowanceAppVer) < 0)
                {
                    hstBattleList.RemoveAt(i);
                    // Stepping i back after RemoveAt re-checks the entry that shifted into this
                    // slot. For example, removing index 2 sets i to 1, and the loop raises it back
                    // to 2.
                    i--;
                }
            }

            if (result != null)
            {
                result();
            }
        }, null, new object[] 
        { 
            "generate_id", MainManager.User.GenerateId,
        });
    }

    //バトルログ起動
    private void OpenDialog()
    {
        if (hstBattleList.Count > 0)
        {
            //スクロール作成
            infiniteScroll.Create(hstBattleList.Count);
        }
        //バトルログ起動
        battlLogDialog.Open();
    }

    //スクロール要素
    public void SetItem(int i, GameObject obj)
    {
        BattleLogItem item = obj.GetComponent<BattleLogItem>();

        List<HstBattleDto> list = hstBattleList;
        HstBattleDto dto = null;
        // An index outside the list, or a null entry, deactivates the object instead of
        // initialising it.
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

    public void OpenPage(HstBattleDto dto)
    {
        selectDto = dto;
        checkDialog.Open();
    }

    public void Watch()
    {
        // selectDto is set only by OpenPage, so Watch expects OpenPage to run first. Otherwise it
        // passes the kifu of the blank default record.
        DataManager.GameStart(selectDto.kifu, false, false, false);
        MissionManager.MissionClear(MissionManager.MissionCategory.Video);
    }

    public void OpenProfile(bool enemy, HstBattleDto dto)
    {
        if (!UserLogLoad)
        {
            return;
        }
        if (enemy)
        {
            ProfileManager.Instance.ConnectProfile(dto.enemy_id);
        }
        else
        {
            ProfileManager.Instance.OpenMyProfile();
        }
    }

    public class KifuJson : JsonBase
    {
        public string kifu;
    }

    public class HstBattleJson : JsonBase
    {
        public List<HstBattleDto> hstBattleList = new List<HstBattleDto>();
    }
}
