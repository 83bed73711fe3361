/*
 * Holds the news list, shows a badge while any eligible entry is unread, and fills the news dialog
 * and its page view. Init stores the list and runs CheckPop; the first time it finds unread news,
 * the dialog opens automatically. Opening an unread page tells the server first, then shows the
 * text, marks the entry read locally and refreshes the badge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Json;

[System.Serializable]
public class NewsDto
{
    public int id;

    public int active;

    public int sort;

    public string titleJp;

    public string titleEn;

    public string textJp;

    public string textEn;

    public int imageId;

    public string updateVer;

    public string endTime;

    public int isRead;

	public NewsDto() {}
}

public class NewsManager : MonoBehaviour 
{
    [SerializeField] private DialogOpenClose newsDialog;
    [SerializeField] private InfiniteScroll infiniteScroll;

    [SerializeField] private DialogOpenClose pageDialog;
    [SerializeField] private Text titleText;
    [SerializeField] private Text messageText;

    List<NewsDto> news = new List<NewsDto>();

    [SerializeField] private GameObject popAnimation;

    /// <summary>
    /// Static, so the automatic open happens only once while the flag holds, even across manager
    /// instances.
    /// </summary>
    static bool First = true;

    void Start()
    {
        popAnimation.SetActive(false);
    }

    public void Init(List<NewsDto> news)
    {
        if (news == null)
        {
            return;
        }

        this.news = news;

        if(CheckPop() && First)
        {
            First = false;
            OpenNews();
        }
    }

    bool CheckPop()
    {
        NewsDto dto = null;

        for (int i = 0, n = news.Count; i < n; i++)
        {
            dto = news[i];

            if (dto == null)
            {
                continue;
            }

            // Entries for which CompareVersion(updateVer, Application.version) returns 1 are
            // skipped, so they never light the badge.
            if (JALNEDOR.ApplicationExtensions.CompareVersion(dto.updateVer, Application.version) == 1)
            {
                continue;
            }

            // Only the first unread eligible entry matters; finding one stops the scan.
            if (dto.isRead == 0)
            {
                popAnimation.SetActive(true);
                return true;
            }
        }

        popAnimation.SetActive(false);
        return false;
    }

    public void OpenNews()
    {
        // Every entry gets a row, including ones skipped by CheckPop; SetItem hides rows for null
        // entries.
        infiniteScroll.Create(news.Count);

        newsDialog.Open();
    }

    public void SetItem(int i, GameObject obj)
    {
        var newsItem = obj.GetComponent<NewsItem>();

        var newsList = news;

        NewsDto dto = null;

        if(newsList.Count > i && i >= 0)
        {
            dto = newsList[i];

            if (dto == null)
            {
                newsItem.gameObject.SetActive(false);
                return;
            }

            newsItem.Init(this, dto);
            newsItem.gameObject.SetActive(true);
        }
        else
        {
            newsItem.gameObject.SetActive(false);
        }
    }

    public void OpenPage(NewsItem ni, NewsDto dto)
    {
        if (dto.isRead == 0)
        {
            // For unread news, the page and icon update only after the server accepts the read; if
            // the request fails, the page stays closed.
            new JsonController<JsonBase>(Url.Home("SetRead"), r =>
            {
                //成功
                SuccessPage(dto);
                ni.SetIconSprite();
            },
            null,
            "generate_id", MainManager.User.GenerateId, "mstId", dto.id);
        }
        else
        {
            SuccessPage(dto);
        }
    }

    void SuccessPage(NewsDto dto)
    {
        // The language flag picks between the Japanese and English title and text.
        var j = SaveData.Japanese;

        titleText.text = j ? dto.titleJp : dto.titleEn;
        messageText.text = j ? dto.textJp : dto.textEn;

        pageDialog.Open();

        // Marked read locally after the page opens, so the following CheckPop can clear the badge
        // when nothing unread remains.
        dto.isRead = 1;
        CheckPop();
    }
}
