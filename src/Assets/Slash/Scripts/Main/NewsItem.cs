/*
 * Shows one news entry in a list. Init stores the owning manager and the entry data, fills the
 * title and end-time label, and sets the read or unread visuals. OpenPage hands this item and its
 * data back to the manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsItem : MonoBehaviour 
{
    private NewsManager newsManager;

    NewsDto dto;

    [SerializeField] private Image iconImage;
    [SerializeField] private Sprite openSprite;
    [SerializeField] private Sprite closeSprite;

    [SerializeField] private Text titleText;
    [SerializeField] private Text timeText;

    [SerializeField] private Image buttonImage;
    [SerializeField] private Text buttonText;

    public void Init(NewsManager newsManager, NewsDto dto)
    {
        this.newsManager = newsManager;

        this.dto = dto;

        var j = SaveData.Japanese;

        // SaveData.Japanese picks the Japanese title; otherwise the English one is shown.
        titleText.text = j ? dto.titleJp : dto.titleEn;
        timeText.text = Localization.GetText("t182") + dto.endTime + Localization.GetText("t183");

        SetIconSprite();
    }

    public void OpenPage()
    {
        newsManager.OpenPage(this, dto);
    }

    public void SetIconSprite()
    {
        // Only an isRead value of exactly 1 counts as read, giving the open icon and a gray
        // button; any other value gives the closed icon and white.
        iconImage.sprite = dto.isRead == 1 ? openSprite : closeSprite;
        buttonImage.color = dto.isRead == 1 ? Color.gray : Color.white;
        buttonText.color = dto.isRead == 1 ? Color.gray : Color.white;
    }
}
