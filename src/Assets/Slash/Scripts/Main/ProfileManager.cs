/*
 * Loads a player profile from the server and shows it in a dialog. ConnectProfile sends the
 * request with the given user id. SuccessProfile drops empty replies, and OpenProfile fills the
 * stat texts and the unit node before opening the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Json;

public class ProfileManager : MonoBehaviour 
{
    public static ProfileManager Instance = null;

    [SerializeField] private DialogOpenClose dialog;

    [SerializeField] private Text nameText;
    [SerializeField] private Text rankText;
    [SerializeField] private Text bukunText;
    [SerializeField] private Text bestBukunText;
    [SerializeField] private Text bestWinText;
    [SerializeField] private Text battleCountText;

    [SerializeField] private UnitNodeBase unitNodeBase;

    void Awake()
    {
        // Set in Awake so other scripts can reach the profile dialog through Instance.
        Instance = this;
    }

    public void ConnectProfile(int userId)
    {
        new JsonController<ProfileJson>(Url.Data("GetProfile"), true, r =>
        {
            //成功
            SuccessProfile(r);
        }, 
        null, 
        "generate_id", MainManager.User.GenerateId, "user_id", userId);
    }

    void SuccessProfile(ProfileJson json)
    {
        // A missing reply or a missing data block leaves the dialog closed.
        if(json == null || json.dataDto == null)
        {
            return;
        }

        OpenProfile(json);
    }

    void OpenProfile(ProfileJson json)
    {
        var dto = json.dataDto;

        nameText.text = dto.name;

        // Rank is the id of the level row that DataManager.GetMstUserLevel returns for the
        // player's experience.
        int lv = DataManager.GetMstUserLevel(dto.exp).id;
        rankText.text = lv.ToString();
        bukunText.text = dto.bukun.ToString();
        bestBukunText.text = dto.best_bukun.ToString();
        bestWinText.text = dto.best_winning.ToString();
        battleCountText.text = dto.battle_total_win_count.ToString();

        // Unity's object test skips the unit display when no node is assigned.
        if (unitNodeBase)
        {
            unitNodeBase.SetInfo(null, json.userUnitDto);
        }

        dialog.Open();
    }

    public void OpenMyProfile()
    {
        // Requests a profile with user_id 0.
        ConnectProfile(0);
    }

    /// <summary>
    /// Reply shape: the player's stats and their unit data in one payload.
    /// </summary>
    public class ProfileJson : JsonBase
    {
        public DataDto dataDto;

        public UserUnitDto userUnitDto;
    }
}
