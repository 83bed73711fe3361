/*
 * Sums the damage from repeated SetDamage calls into one displayed total, and activates this
 * object once per batch when SetAnimation follows.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageAnimation : MonoBehaviour
{
    [SerializeField] Text damageText;

    bool play = false;

    int total = 0;


    public void SetDamage(int damage)
    {
        total += damage;
        damageText.text = total.ToString();
        play = true;
    }

    public void SetAnimation()
    {
        // Without a pending SetDamage call, nothing is shown.
        if ( play )
        {
            play = false;
            gameObject.SetActive( true );
            total = 0;
        }
    }

    public void ResetAnimation()
    {
        play = false;
        total = 0;
    }

}
