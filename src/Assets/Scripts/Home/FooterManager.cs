/*
 * Sets the footer button images when the scene starts and moves between the main scenes. Start
 * reads the active scene's name and passes it to each FooterButton, which picks its on or off
 * sprite. Each Go method fades to a fixed scene name through SceneChange.FadeInOut, and because
 * they are virtual a subclass can replace a transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FooterManager : MonoBehaviour
{
    #region フッターの処理

    /// <summary>フッターの情報</summary>
    [Serializable]
    public class FooterButton
    {
        /// <summary>フッターボタン</summary>
        public Button button;

        /// <summary>フッター画像</summary>
        public Image image;

        /// <summary>フッター画像（on）</summary>
        public Sprite onSprite;

        /// <summary>フッター画像（off）</summary>
        public Sprite offSprite;

        /// <summary>シーン名</summary>
        public string sceneName = string.Empty;

        /// <summary>フッター画像の表示・非表示処理</summary>
        public void SetButton(string sceneName)
        {
            // Buttons whose sceneName differs from the active scene get onSprite, and buttons for
            // the current scene get offSprite. For example, in "Home" the Home button shows
            // offSprite and the others show onSprite.
            if (this.sceneName != sceneName)
            {
                image.sprite = onSprite;
                return;
            }
            image.sprite = offSprite;
        }
    }

    /// <summary>フッターのボタンのリスト</summary>
    [SerializeField]
    private List<FooterButton> footerButtonList = new List<FooterButton>();

    /// <summary>フッターのボタン判定</summary>
    private void Start()
    {
        string sceneName = SceneManager.GetActiveScene().name;

        // This runs once in Start, so the images match the scene this footer was loaded in.
        for (int i = 0, num = footerButtonList.Count; i < num; i++)
        {
            footerButtonList[i].SetButton(sceneName);
        }
    }

    #endregion

    #region ボタン処理

    /// <summary>イベントシーンの遷移処理</summary>
    private const string EventScene = "Event";

    /// <summary>デッキ画面に遷移する処理</summary>
    public virtual void GoEvent()
    {
        SceneChange.FadeInOut(EventScene);
    }

    /// <summary>デッキシーンの遷移処理</summary>
    private const string DeckScene = "Deck";

    /// <summary>デッキシーンの遷移処理</summary>
    public virtual void GoDeck()
    {
        SceneChange.FadeInOut(DeckScene);
    }

    /// <summary>ホームシーンの遷移処理</summary>
    private const string HomeScene = "Home";

    /// <summary>ホームシーンの遷移処理</summary>
    public virtual void GoHome()
    {
        SceneChange.FadeInOut(HomeScene);
    }

    /// <summary>ガチャシーンの遷移処理</summary>
    private const string GachaScene = "Gacha";

    /// <summary>ガチャシーンの遷移処理</summary>
    public virtual void GoGacha()
    {
        SceneChange.FadeInOut(GachaScene);
    }

    /// <summary>ショップシーンの遷移処理</summary>
    private const string ShopScene = "Shop";

    /// <summary>ショップシーンの遷移処理</summary>
    public virtual void GoShop()
    {
        SceneChange.FadeInOut(ShopScene);
    }

    #endregion
}
