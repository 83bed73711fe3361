/*
 * Shows one status effect's icon, loaded by its id, with the number of turns left.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusIcon : MonoBehaviour
{
    [SerializeField] private Image image = null;
    [SerializeField] private Text turn = null;

    public void Init(int statusId, int turnNum)
    {
        image.sprite = Resources.Load<Sprite>("Skill Effect/Skill Icon/icon_status_" + statusId);
        // Zero turns, or 100 or more, shows ∞.
        turn.text = (turnNum == 0 || turnNum >= 100) ? "∞" : turnNum.ToString();
    }
}
