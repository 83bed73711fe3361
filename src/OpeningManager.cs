/*
 * Start writes "x" followed by the stored coin, diamond and ticket counts into every label of the
 * matching array. MojiAnimationFinish opens the reward dialog. OpeningFinish sets tutorial
 * progress to 1 and only then, in its callback, turns on board tutorial mode and fades to the Game
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpeningManager : MonoBehaviour
{
    [SerializeField]
    private Text[] coinText = null;
    [SerializeField]
    private Text[] diamondText = null;
    [SerializeField]
    private Text[] ticketText = null;
    [SerializeField]
    private DialogOpenClose rewardDialog = null;

    private void Start()
    {
        var h = "x";
        foreach (var i in coinText) { i.text = h + DataManager.Data.coin; }
        foreach (var i in diamondText) { i.text = h + DataManager.Data.diamond; }
        foreach (var i in ticketText) { i.text = h + DataManager.Data.ticket; }
    }

    public void MojiAnimationFinish()
    {
        rewardDialog.Open();
    }

    public void OpeningFinish()
    {
        // The scene change sits in the callback so that it runs only once the progress update has
        // finished.
        MainManager.Instance.TutorialProgressUpdate(1, () =>
        {
            BoardManager.Tutorial = true;
            SceneChange.FadeInOut("Game");
        });
    }
}
