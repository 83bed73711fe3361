/*
 * Before a unit is granted, checks the owned unit count against the limit from the first
 * unit-have-max row, and opens a warning dialog when it is reached. The scene's instance registers
 * itself in Awake and unregisters in OnDestroy, so callers reach it through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユニットの所持数が上限に達した時の警告(ショップ・ガチャ・イベントでユニットを得る前に確かめる)
/// </summary>
public class PossessionManager : MonoBehaviour
{
    /// <summary>シーンにある警告マネージャー(無ければ null)</summary>
    public static PossessionManager Instance = null;

    /// <summary>所持数上限の段階(所持数上限解放マスタの id、解放する処理は無いので最初の段階)</summary>
    private const int HaveMaxId = 1;

    /// <summary>所持数が上限の時に開く警告ダイアログ</summary>
    [SerializeField]
    private DialogOpenClose warningDialog;

    /// <summary>警告に出す「所持数/上限」</summary>
    [SerializeField]
    private Text numText;

    private void Awake()
    {
        // The last object to wake becomes Instance.
        Instance = this;
    }

    private void OnDestroy()
    {
        // Only clears Instance if it still points here, so a newer instance isn't unset by an
        // older one being destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// 所持数が上限に達していれば警告を開く
    /// </summary>
    /// <returns>警告を開いたか(true なら呼び出し側はユニットを得る処理をやめる)</returns>
    public bool OpenNumWarning()
    {
        int max = DataManager.GetUnitHaveMaxDto(HaveMaxId).max;
        int num = DataManager.UserUnit.Count;
        // For example, with max 50 and 49 units the check passes; at 50 the warning opens, so it
        // fires at the limit, not past it.
        if (num < max)
        {
            return false;
        }

        // numText is optional; the dialog opens even without it.
        if (numText)
        {
            numText.text = num + "/" + max;
        }
        warningDialog.Open();
        return true;
    }
}
