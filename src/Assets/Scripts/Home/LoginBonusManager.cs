/*
 * Shows the login bonus popup. Init checks its inputs, marks the login mission cleared from the
 * second login on, and fills today's and next rewards through SetItem. It then opens the dialog
 * and records the realtime it opened. After that, Update polls each frame until battleLogManager
 * has at least one history entry, then shows the movie popup once and clears loginFlag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusManager : MonoBehaviour
{
    #region 処理

    /// <summary>タップしてダイアログ内にプレゼントのゲームオブジェクト</summary>
    [SerializeField]
    private GameObject dialog;

    /// <summary>今日分の報酬のSpriteRenderer</summary>
    [SerializeField]
    private Image todayItemImage;

    /// <summary>今日分の報酬の数テキスト</summary>
    [SerializeField]
    private Text todayItemNum;

    /// <summary>次回の報酬の画像</summary>
    [SerializeField]
    private Image nextItemImage;

    /// <summary>次回の報酬の数テキスト</summary>
    [SerializeField]
    private Text nextItemNum;

    /// <summary>登録のクラス情報</summary>
    [Serializable]
    public class LoginBonusDto
    {
        /// <summary>プレゼントのタイプ</summary>
        public int itemType;

        /// <summary>アイテムのID</summary>
        public int itemId;

        /// <summary>アイテムの数</summary>
        public int itemNum;
    }

    /// <summary>ログイン報酬の初期化処理</summary>
    public void Init(LoginBonusDto todayBonus, LoginBonusDto nextBonus, int loginCount)
    {
        // A null bonus or a count of zero or less aborts before any UI change, so loginFlag stays
        // false and Update does nothing.
        if (todayBonus == null || nextBonus == null || loginCount <= 0)
        { return; } 

        // ログインミッションクリアさせておく
        if (loginCount >= 2)
        {
            MissionManager.MissionClear(MissionManager.MissionCategory.Login);
        }
       
        // SetItem below sets today's sprite again for item and unknown categories, so this line
        // matters mainly for unit rewards.
        todayItemImage.sprite = DataManager.GetItemSprite(todayBonus.itemId);

        SetItem(todayBonus, todayItemImage, todayItemNum);
        SetItem(nextBonus, nextItemImage, nextItemNum);

        dialog.SetActive(true);
        loginFlag = true;
        // loginTime is static and holds seconds since startup, so every instance shares the last
        // Init time.
        loginTime = Time.realtimeSinceStartup;;
    }
    public static float loginTime = 0;
    /// <summary>ログインボーナスの処理</summary>
    private void SetItem(LoginBonusDto dto, Image image, Text text)
    {
        if ((Category)dto.itemType == Category.Unit)
        {
            UnitManager.GetBoardSprite(dto.itemId, image);
            text.text = string.Empty;
        }
        else if ((Category)dto.itemType == Category.Item)
        {
            image.sprite = DataManager.GetItemSprite(dto.itemId);
            text.text = "x" + dto.itemNum;
        }
        else
        {
            // Unknown categories clear both the image and the count so no earlier reward stays
            // visible.
            image.sprite = null;
            text.text = string.Empty;
        }
    }

    [SerializeField] private BattleLogManager battleLogManager;

    [SerializeField] private GameObject moviePopUp;

    // ログインフラグ
    private bool loginFlag;

    private void Update()
    {
        // ログイン時・リプレイがあれば
        if (loginFlag && battleLogManager.hstBattleList.Count > 0) 
        {
            moviePopUp.SetActive(true);
            loginFlag = false;
        }
    }
    #endregion

}
