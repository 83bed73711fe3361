/*
 * Lists the available gachas and runs purchases. Start requests the gacha list, and Success
 * rebuilds the cards from a hidden template, one card per gacha id. A card's button calls
 * OpenCheck, which stores the chosen offer for BuyGacha. A successful purchase marks new units,
 * stores the result in the static GachaItem and moves to the Gacha Effect scene, which reads it.
 * The nested types carry the server payloads and parse per-gacha pull counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using JALNEDOR;


public class GachaManager : MonoBehaviour
{
    public class GachaJson : JALNEDOR.Json.JsonBase
    {
        public DataDto dataDto;
        public List<GachaDto> gacha;
    }

    /// <summary>
    /// Holds the last purchase result, which the effect scene reads; it is set before the scene
    /// change.
    /// </summary>
    public static GachaItemJson GachaItem = null;
    public class GachaItemJson : JALNEDOR.Json.JsonBase
    {
        public List<AddUnitDto> unit;
        public List<AddItemDto> item;
        public List<int> newUnitId;

        /// <summary>
        /// Marks entries whose unitId appears in newUnitId with newGet 1, removing each matched id
        /// so one id marks only one entry. For units 5, 5, 8 with new ids [5], only the first 5 is
        /// marked. Afterwards newUnitId holds only the ids that matched nothing.
        /// </summary>
        public void Init()
        {
            for(int i = 0, max = unit.Count; i < max; i++)
            {
                for (int j = 0, maxNew = newUnitId.Count; j < maxNew; j++)
                {
                    if (unit[i].unitId == newUnitId[j])
                    {
                        var u = unit[i];
                        u.newGet = 1;
                        unit[i] = u;
                        newUnitId.RemoveAt(j);
                        break;
                    }
                }
            }
        }
    }

    public class UserGachaDto : JALNEDOR.Json.JsonBase
    {
        public int id;
        public int userId;
        public int gachaId;
        public string rescue;
        public string gacha_id_count;
    }

    GachaJson gachaJson;
    const char SplitRare = '&';
    const char SplitData = '_';

    [SerializeField] HeaderManager headerManager;
    [SerializeField] RectTransform content;
    [SerializeField] GachaItem gachaItem;
    [SerializeField] List<GachaItem> gachaItemList = new List<GachaItem>();
    
    Vector2 contentSize;

    [SerializeField] DialogOpenClose checkDialog;
    [SerializeField] Text checkButtonText;
    [SerializeField] Image currencyImage;
    [SerializeField] Text needCurrencyText;
    GachaDto dto;

    [SerializeField] DialogOpenClose detailsDialog;
    [SerializeField] Text detailsText;

    public class GachaContent
    {
        public int id;
        public int num;
        public GachaContent(int _id, int _num)
        {
            id = _id;
            num = _num;
        }
    }
    
    /// <summary>
    /// Returns the first parsed entry with a matching id across all rows, or null when there is
    /// none.
    /// </summary>
    public GachaContent GetUserGachaCount(int gacha_id, List<UserGachaDto> list)
    {
        if (list == null || list.Count <= 0)
        {
            return null;
        }

        for(int i = 0; i < list.Count; i++)
        {
            var count = SplitGachaContent(list[i].gacha_id_count);
            for(int j = 0; j < count.Count; j++)
            {
                if(count[j].id == gacha_id)
                {
                    return count[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Parses text like "3_2&amp;7_10" into (3,2) and (7,10). Empty segments, segments that do not
    /// split into exactly two parts and non-integer parts are skipped, so "3_2&amp;&amp;x_1&amp;4"
    /// yields only (3,2).
    /// </summary>
    List<GachaContent> SplitGachaContent(string rescue)
    {
        List<GachaContent> list = new List<GachaContent>();
        if (string.IsNullOrEmpty(rescue))
        {
            return list;
        }
        var gData = rescue.Split(SplitRare);
        if(gData != null)
        {
            for(int i = 0, max = gData.Length; i < max; i++)
            {
                if(string.IsNullOrEmpty(gData[i]))
                {
                    continue;
                }
                var d = gData[i].Split(SplitData);
                if(d != null && d.Length == 2)
                {
                    int id;
                    if(!int.TryParse(d[0], out id))
                    {
                        continue;
                    }
                    int num;
                    if(!int.TryParse(d[1], out num))
                    {
                        continue;
                    }
                    list.Add(new GachaContent(id, num));
                }
            }
        }

        return list;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The template's size is one card's size; Success multiplies its height by the card count.
        contentSize = content.sizeDelta;
        new JALNEDOR.Json.JsonController<GachaJson>(Url.Gacha("GetGacha"), Success, null,
            "generate_id", MainManager.User.GenerateId);
    }

    void Success(GachaJson json)
    {
        if (json == null)
        {
            return;
        }

        gachaJson = json;

        DataManager.Data = json.dataDto;
        
        GachaItem work = null;
        for (int i = 0, max = gachaItemList.Count; i < max; i++)
        {
            work = gachaItemList[i];
            if(work == null)
            {
                continue;
            }
            Destroy(work.gameObject);
        }
        gachaItemList.Clear();

        gachaItem.gameObject.SetActive(true);

        GachaDto gachaDto = null;
        for (int i = 0, max = json.gacha.Count; i < max; i++)
        {
            gachaDto = json.gacha[i];
            if(gachaDto == null)
            {
                continue;
            }
            work = null;
            // Offers with the same gachaId reuse one card, so the single-pull and ten-pull offers
            // land on the same card.
            for(int j = 0, maxG = gachaItemList.Count; j < maxG; j++)
            {
                if(gachaDto.gachaId == gachaItemList[j].gachaId)
                {
                    work = gachaItemList[j];
                    break;
                }
            }
            if(work == null)
            {
                work = Instantiate(gachaItem);
                work.transform.SetParent(gachaItem.transform.parent);
                work.transform.localScale = gachaItem.transform.localScale;
                work.transform.localEulerAngles = gachaItem.transform.localEulerAngles;
                work.transform.localPosition = gachaItem.transform.localPosition;
                work.name = gachaItem.name + i;
                work.gameObject.SetActive(true);
                gachaItemList.Add(work);
            }
            work.Init(this, gachaDto);
        }

        gachaItem.gameObject.SetActive(false);

        // For example, three cards on a 200-high template give a 600-high scroll content.
        content.sizeDelta = new Vector2(contentSize.x, contentSize.y * gachaItemList.Count);

        content.anchoredPosition = Vector2.zero;
    }

    public void OpenCheck(GachaDto dto, string buttonText)
    {
        // Stored for BuyGacha, which charges the same discounted price shown here.
        this.dto = dto;
        checkButtonText.text = buttonText;
        currencyImage.sprite = DataManager.GetCurrencySprite((Currency)dto.salesType);
        needCurrencyText.text = dto.disPrice.ToString();

        checkDialog.Open();
    }

    public void BuyGacha()
    {
        // CheckCurrency is called with false before the request and with true only after the
        // server answers. A failing first check opens the shop instead.
        if (DataManager.CheckCurrency((Currency)dto.salesType, dto.disPrice, false))
        {
            new JALNEDOR.Json.JsonController<GachaItemJson>(Url.Gacha("BuyGacha"), (j) =>
            {
                if (j != null)
                {
                    // Init marks new units before the scene change so that the effect scene sees
                    // the newGet flags.
                    j.Init();
                    GachaItem = j;
                    DataManager.CheckCurrency((Currency)dto.salesType, dto.disPrice, true);
                    DataManager.AddNewUnit(j.unit);
                    JALNEDOR.SceneChange.FadeInOut("Gacha Effect");
                    MissionManager.MissionClear(MissionManager.MissionCategory.Gacha);
                    if (j.unit != null)
                    {
                        for(int i = 0, max = j.unit.Count; i < max; i++)
                        {
                            var getUnit = j.unit[i];
                            // This runs after AddNewUnit, so the current count is the after value
                            // and one less is the before value.
                            DataManager.InsertHstItem(DataManager.GetType.Gacha, Category.Unit, getUnit.unitId, DataManager.GetItemNum(Category.Unit, getUnit.unitId) - 1, DataManager.GetItemNum(Category.Unit, getUnit.unitId), (Currency)dto.salesType, dto.disPrice);
                        }
                    }                    
                }
            }, null,
            "generate_id", MainManager.User.GenerateId,
            "mst_gacha_id", dto.id);
        }
        else
        {
            headerManager.OpenShopDialog();
        }
    }

    public void OpenDetails(GachaDto dto)
    {
        detailsText.text = SaveData.Japanese ? dto.description : dto.descriptionEn;
        detailsDialog.Open();
    }
}
