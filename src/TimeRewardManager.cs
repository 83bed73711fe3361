/*
 * Runs a timed reward. A static EndTime, set from the server's remaining seconds, gates the reward
 * button, and Update compares it with Time.realtimeSinceStartup each frame to switch between the
 * countdown and the ready state. The reply to GetTimeReward goes to Success, which keeps up to
 * three items, restarts the timer, grants the items and opens the dialog. Each tap then calls
 * NextAnimation, which reveals the items one at a time, shows them all together, and finally
 * closes the dialog.
 */
using JALNEDOR;
using JALNEDOR.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimeRewardManager : MonoBehaviour
{
    [SerializeField]
    private DialogOpenClose timeRewardDialog = null;
    [SerializeField]
    private Animator animator = null;
    [SerializeField]
    private GameObject footer = null;
    [SerializeField]
    private Button button = null;
    [SerializeField]
    private GameObject btReward = null;
    [SerializeField]
    private GameObject effect = null;
    [SerializeField]
    private GameObject timeFrame = null;
    [SerializeField]
    private GameObject popAnimation = null;
    [SerializeField]
    private Text text = null;
    [SerializeField]
    private Animator tuboAnimation = null;
    [SerializeField]
    private GameObject itemParent = null;
    [SerializeField]
    private GameObject descriptionParent = null;
    [SerializeField]
    private GameObject particle = null;
    [SerializeField]
    private Image itemImage = null;
    [SerializeField]
    private Text itemNum = null;
    [SerializeField]
    private Text itemName = null;
    [SerializeField]
    private Text itemHaveNum = null;
    /// <summary>
    /// Position in getItemList of the next item to reveal; NextAnimation moves it one past Count
    /// once the summary is shown.
    /// </summary>
    private int index = 0;
    private const string TuboStateName = "Open Effect Animation";
    [SerializeField]
    private Animator getItemAnimation = null;
    private const string GetItemStateName = "Get Item Parent";
    private List<GetItem> getItemList = new List<GetItem>();
    [SerializeField]
    private List<Image> getItemImageList = new List<Image>();
    [SerializeField]
    private List<Text> getItemNumList = new List<Text>();

    public class GachaItemJson : JsonBase
    {
        public List<AddItemDto> item = null;
        /// <summary> 残り時間 </summary>
        public float restTime = 0;
    }

    /// <summary>
    /// Static, so all instances share the countdown; a value of 0 makes the reward available at
    /// once.
    /// </summary>
    private static float EndTime = 0;

    public void InitEndTime()
    {
        EndTime = 0;
    }

    /// <summary>
    /// Whole seconds left, truncated toward zero; the value is negative once the end time has
    /// passed.
    /// </summary>
    public static int GetRestTime()
    {
        return (int)(EndTime - Time.realtimeSinceStartup);
    }

    private void Update()
    {

        var restTime = EndTime - Time.realtimeSinceStartup;
        // The reward is available once the remaining time reaches zero, and this one flag switches
        // the button, the animations and the countdown frame together.
        var isOpen = restTime <= 0.0f;
        button.enabled = isOpen;
        animator.enabled = isOpen;
        effect.SetActive(isOpen);
        timeFrame.SetActive(!isOpen);
        popAnimation.SetActive(isOpen);
        if (!isOpen)
        {
            btReward.transform.localPosition = Vector3.zero;
            btReward.transform.localEulerAngles = Vector3.zero;
            // Formats the time as hh:mm:ss with two digits each; for example, 3725 seconds gives
            // 01:02:05.
            text.text = ((int)(restTime / 60 / 60) % 60).ToString("00") + ":" + ((int)(restTime / 60) % 60).ToString("00") + ":" + ((int)restTime % 60).ToString("00");
        }
    }

    public void Init(float timeRewardRestTime)
    {
        // Converts a remaining duration into an absolute time on the realtime clock; for example,
        // 600 seconds set at time 100 gives an EndTime of 700.
        EndTime = Time.realtimeSinceStartup + timeRewardRestTime;
    }

    public void GetTimeReward()
    {
        new JsonController<GachaItemJson>(Url.Gacha("GetTimeReward")
            , true
            , (r) =>
            {
                Success(r);
            }
            , null,
            new object[]
            {
                "generate_id", MainManager.User.GenerateId
            }
        );
    }

    private void Success(GachaItemJson j)
    {
        if (j == null)
        {
            return;
        }
        index = 0;
        getItemList.Clear();
        if (j.item != null && j.item.Count > 0)
        {
            for (int i = 0, max = j.item.Count; i < max; i++)
            {
                var item = j.item[i];
                // Entries with an itemId of 0 or less are skipped, and collection stops once three
                // items are kept for the reveal.
                if (item.itemId > 0)
                {
                    getItemList.Add(new GetItem(item.itemId, item.addNum));
                    if (getItemList.Count >= 3)
                    {
                        break;
                    }
                }
            }
        }
        // With nothing to show, the method returns before the timer restart, the item grant and
        // the dialog.
        if (getItemList == null || getItemList.Count <= 0)
        {
            return;
        }
        Init(j.restTime);
        // The whole j.item list is passed here, not only the items kept for the reveal.
        DataManager.AddItem(j.item);

        // History is written inside the callback after GetUserUnitItem, and each entry logs its
        // current count minus addNum as the before value.
        MainManager.Instance.GetUserUnitItem(() =>
        {
            if (j.item != null)
            {
                for (int i = 0, max = j.item.Count; i < max; i++)
                {
                    var item = j.item[i];
                    DataManager.InsertHstItem(DataManager.GetType.TimeReward, Category.Item, item.itemId, DataManager.GetItemNum(Category.Item, item.itemId) - item.addNum, DataManager.GetItemNum(Category.Item, item.itemId), Currency.None, 0);
                }
            }
        });
        timeRewardDialog.Open();

        // Resets the dialog to its opening state: the pot is shown with its animator paused, and
        // the item panels and summary stay hidden until the first NextAnimation.
        footer.SetActive(false);
        itemParent.SetActive(false);
        descriptionParent.SetActive(false);
        particle.SetActive(true);
        tuboAnimation.gameObject.SetActive(true);
        tuboAnimation.enabled = false;
        getItemAnimation.gameObject.SetActive(false);
    }

    public void NextAnimation()
    {
        var currentTime = tuboAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime;

        // Reveals the next item when one remains and the pot animation is at rest, either not yet
        // started (0) or finished (1 or more).
        if (index < getItemList.Count && (currentTime == 0 || currentTime >= 1.0f))
        {
            var item = getItemList[index];
            itemImage.sprite = DataManager.GetItemSprite(item.id);
            itemNum.text = "x" + item.num;
            itemName.text = Localization.GetText(DataManager.GetMstItem(item.id).name);
            itemHaveNum.text = DataManager.GetUserItemNum(item.id).ToString();
            itemParent.SetActive(true);
            descriptionParent.SetActive(true);
            tuboAnimation.Play(TuboStateName, 0, 0.0f);
            tuboAnimation.enabled = true;
            index += 1;
            SoundManager.PlaySe("timereward");
        }
        else if (index <= getItemList.Count && currentTime < 1.0f)
        {
            tuboAnimation.Play(TuboStateName, 0, 1.0f);
            SoundManager.StopSe("timereward");
        }
        else if (!getItemAnimation.gameObject.activeSelf)
        {
            index += 1;
            for (int i = 0, max = getItemImageList.Count; i < max; i++)
            {
                getItemImageList[i].enabled = false;
            }
            for (int i = 0, max = getItemNumList.Count; i < max; i++)
            {
                getItemNumList[i].enabled = false;
            }
            for (int i = 0, max = getItemList.Count; i < max; i++)
            {
                var item = getItemList[i];
                getItemImageList[i].sprite = DataManager.GetItemSprite(item.id);
                getItemImageList[i].enabled = true;
                getItemNumList[i].text = "x" + item.num;
                getItemNumList[i].enabled = true;
            }
            getItemAnimation.gameObject.SetActive(true);
            itemParent.SetActive(false);
            descriptionParent.SetActive(false);
        }
        else if (getItemAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
        {
            getItemAnimation.Play(GetItemStateName, 0, 1.0f);
        }
        else
        {
            particle.SetActive(false);
            timeRewardDialog.Close();
            footer.SetActive(true);
        }
    }

    /// <summary>
    /// Id and amount pair for one revealed item, filled from AddItemDto in Success.
    /// </summary>
    public struct GetItem
    {
        public int id;
        public int num;
        public GetItem(int id, int num)
        {
            this.id = id;
            this.num = num;
        }
    }
}
