/*
 * Checks a deck of user unit ids for a missing or wrong-sized deck, repeated characters and
 * per-type limits, and shows a localized message in a dialog on failure. SetInfo runs the static
 * CheckDeck and uses its code both as the result and as the index into errorStrings, so codes must
 * stay within 0 to 3.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeckErrorDialog : MonoBehaviour {

    [SerializeField]
    Text text;
    [SerializeField]
    DialogOpenClose dialog;

    /// <summary>
    /// Entry 0 is never read, since the dialog opens only for codes above 0.
    /// </summary>
    readonly string[] errorStrings = new string[]
    {
        "",
        "t176",
        "t177",
        "t178",
    };

    /// <summary>
    /// ダイアログ情報変更
    /// </summary>
    /// <returns>
    /// 0 … エラーなし
    /// 1 … デッキが設定されていない
    /// 2 … 同キャラ配置
    /// 3 … コマ単位の配置制限
    /// </returns>
    public int SetInfo(List<int> deck, bool checkDeckCount = false)
    {
        int errorCode = CheckDeck(deck, checkDeckCount);

        if (errorCode > 0) {
            text.text = Localization.GetText(errorStrings[errorCode]);
            dialog.Open();
        }
        return errorCode;
    }
    public static int CheckDeck(List<int> deck, bool checkDeckCount = false) {
        // The count is checked only when checkDeckCount is set; an empty deck otherwise passes
        // with 0.
        if (deck == null || (checkDeckCount && deck.Count != DeckManager.deckSetMax)) {
            return 1;
        }
        List<MstUnit> mstUnitList = new List<MstUnit>();
        for (int i = 0; i < deck.Count; i++) {
            mstUnitList.Add(DataManager.GetMstUnit(DataManager.GetUserUnitDto(DataManager.UserUnit, deck[i]).unitId));
        }

        List<int> charaIdList = new List<int>();
        // One counter per restriction entry, indexed by restriction id minus 1, so ids are taken
        // as 1-based and contiguous.
        int[] typeCountArray = new int[DataManager.DeckRestrictionDtoList.Count];
        for (int i = 0; i < mstUnitList.Count; i++) {
            //同キャラ
            if (charaIdList.Contains(mstUnitList[i].chara_id))
            {
                return 2;
            }
            charaIdList.Add(mstUnitList[i].chara_id);
            //コマ単位の制限
            DeckRestrictionDto restrictionDto = DataManager.GetDeckRestrictionDto(mstUnitList[i].type);
            // A limit of 0 or less means no limit; with a limit of 2, the third unit of that type
            // returns 3. Checks run in deck order and stop at the first failure, with the
            // character check done first for each unit.
            if (restrictionDto.limit > 0 && typeCountArray[restrictionDto.id - 1] >= restrictionDto.limit) {
               
                return 3;
            }
            typeCountArray[restrictionDto.id - 1]++;
        }
        return 0;
    }

}
