/*
 * Drives one banner card on the gacha list. GachaManager calls Init once per offer, so the
 * single-pull and multi-pull offers of one gacha share a card. The first call sets the artwork,
 * title and period, and each call fills the matching button and its price. The button and details
 * taps pass the stored offer back to GachaManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaItem : MonoBehaviour
{
    GachaManager gachaManager;

    [SerializeField] Image gachaImage;
    [SerializeField] Image gachaFrame;
    [SerializeField] Sprite frame1;
    [SerializeField] Sprite frame2;
    [SerializeField] Image gachaTimeFrame;
    [SerializeField] Sprite timeFrame1;
    [SerializeField] Sprite timeFrame2;
    [SerializeField] Text titleText;

    [SerializeField] GameObject button1;
    [SerializeField] GameObject button10;
    [SerializeField] Text buttonText1;
    [SerializeField] Text buttonText10;
    [SerializeField] Image[] currencyImage1;
    [SerializeField] Image[] currencyImage10;
    [SerializeField] Text[] currencyText1;
    [SerializeField] Text[] currencyText10;

    [SerializeField] GameObject discountRoot1;
    [SerializeField] GameObject discountRoot10;
    [SerializeField] Text currencyDiscountText1;
    [SerializeField] Text currencyDiscountText10;

    [SerializeField] Text currencyDiscountDispText1;
    [SerializeField] Text currencyDiscountDispText10;

    [SerializeField] Text timeText;

    public GachaDto dto1;
    public GachaDto dto10;
    public int gachaId;

    /// <summary>
    /// Makes repeat Init calls skip the artwork setup and keep any buttons enabled by earlier
    /// calls.
    /// </summary>
    bool create = false;
    public void Init(GachaManager gachaManager, GachaDto dto)
    {
        if (!create)
        {
            // No end time, or a zero dispTime, selects the plain frames and leaves the period text
            // empty.
            var time = string.IsNullOrEmpty(dto.endTime) || dto.dispTime == 0;
            this.gachaManager = gachaManager;
            gachaId = dto.gachaId;
            gachaImage.sprite = Resources.Load<Sprite>("Gacha/" + dto.spriteName);
            gachaFrame.sprite = time ? frame1 : frame2;
            gachaTimeFrame.sprite = time ? timeFrame1 : timeFrame2;
            titleText.text = SaveData.Japanese ? dto.title : dto.titleEn;
            timeText.text = time ? string.Empty : Localization.GetText("t181") + dto.endTime + Localization.GetText("t183");
            create = true;
            button1.SetActive(false);
            button10.SetActive(false);
        }

        // The first-pull discount applies only when isFirst is 1 and firstDiscount is between 1
        // and 100. disPrice is written onto the offer itself because GachaManager later charges
        // and displays it. Price 3000 at 30 gives 2100; price 99 at 10 gives 89.1, truncated to
        // 89.
        var discountTime = dto.isFirst == 1 && dto.firstDiscount > 0 && !(dto.firstDiscount > 100);

        dto.disPrice = dto.price;

        if (discountTime)
        {
            dto.disPrice = (int)(dto.price * (100f - dto.firstDiscount) / 100.0f);
        }

        // Volume 1 is the single pull; every other volume fills the ten-pull button.
        if (dto.volume == 1)
        {
            dto1 = dto;
            button1.SetActive(true);
            foreach (var c in currencyImage1)
            {
                c.sprite = DataManager.GetCurrencySprite((Currency)dto.salesType);
            }
            foreach (var c in currencyText1)
            {
                c.text = "x" + dto.price.ToString();
            }
            discountRoot1.SetActive(discountTime);
            if (discountTime)
            {
                currencyDiscountText1.text = "x" + dto.disPrice.ToString();
                currencyDiscountDispText1.text = Localization.GetTextAndValue("t247", dto.firstDiscount.ToString());
            }
        }
        else
        {
            dto10 = dto;
            button10.SetActive(true);
            foreach (var c in currencyImage10)
            {
                c.sprite = DataManager.GetCurrencySprite((Currency)dto.salesType);
            }
            foreach (var c in currencyText10)
            {
                c.text = "x" + dto.price.ToString();
            }
            discountRoot10.SetActive(discountTime);
            if(discountTime)
            {
                currencyDiscountText10.text = "x" + dto.disPrice.ToString();
                currencyDiscountDispText10.text = Localization.GetTextAndValue("t247", dto.firstDiscount.ToString());
            }
        }
    }

    public void OpenCheck(bool one)
    {
        // The pull proceeds only when no PossessionManager exists or its OpenNumWarning returns
        // false.
        if (PossessionManager.Instance == null || !PossessionManager.Instance.OpenNumWarning())
        {
            gachaManager.OpenCheck(one ? dto1 : dto10, one ? buttonText1.text : buttonText10.text);
        }
    }

    public void OpenDetails()
    {
        gachaManager.OpenDetails(dto1);
    }
}
