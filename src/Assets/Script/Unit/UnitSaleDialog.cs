/*
 * Sells a single unit opened from StatusDialog. It also provides the sale pieces
 * UnitBulkSaleDialog calls: the id string, the UnitSell request, the history writer and the payout
 * currency. SetInfo stores the unit, opens either a favorite warning or the confirmation, and
 * fills name, price and currency icon. SaleOK then saves the deck and sells; on success it writes
 * history, credits the currency, removes the unit and closes the status dialog.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.UI ;
using JALNEDOR.Json ;

public class UnitSaleDialog : MonoBehaviour {
    [SerializeField]
    private StatusDialog statusDialog ;
    [SerializeField]
    private DeckManager deckManager ;
    [SerializeField]
    private DialogTemp checkDialog ;
    [SerializeField]
    private DialogOpenClose finishDialog ;
    [SerializeField]
    private DialogTemp inFavoriteDialog ;
    [SerializeField]
    private Text[] nameText ;
    [SerializeField]
    private Text[] valueText ;
    [SerializeField]
    private Image[] image ;

    /// <summary>
    /// Holds just the unit from the last SetInfo, kept as a list because StringFormat, GetSumRare,
    /// SendSaleHistory and RemoveUnit all take lists.
    /// </summary>
    [HideInInspector]
    private List<UserUnitDto> userUnitDtoList = new List<UserUnitDto>() ;

    public void SetInfo( UserUnitDto userUnitDto ) {
        userUnitDtoList.Clear() ;
        userUnitDtoList.Add( userUnitDto ) ;

        // A favorite unit reaches the confirmation only through the warning's OK callback.
        if ( userUnitDto.favorite == 1 ) {
            inFavoriteDialog.SetInfo( () => {
                inFavoriteDialog.dialog.Close() ;
                checkDialog.SetInfo( SaleOK, null, "t46" ) ;
                checkDialog.dialog.Open() ;
            }, () => {
                inFavoriteDialog.dialog.Close() ;
            }, "t45", "t153", "t43" ) ;
            inFavoriteDialog.dialog.Open() ;
        } else {
            checkDialog.SetInfo( SaleOK, null, "t46" ) ;
            checkDialog.dialog.Open() ;
        }

        MstUnit mstUnit = DataManager.GetMstUnit( userUnitDto.unitId ) ;
        RareDto rareDto = DataManager.GetMstRare( mstUnit.rare ) ;

        for ( int i = 0 ; i < nameText.Length ; i++ ) {
            if ( nameText[i] ) {
                nameText[i].text = Localization.GetText( mstUnit.name ).ToString() ;
            }
        }

        for ( int i = 0 ; i < valueText.Length ; i++ ) {
            if ( valueText[i] ) {
                valueText[i].text = rareDto.num.ToString() ;
            }
        }

        for ( int i = 0 ; i < image.Length ; i++ ) {
            if ( image[i] ) {
                image[i].sprite = DataManager.GetCurrencySprite( GetCurrency ) ;
            }
        }
    }

    /// <summary>
    /// Joins unit ids with commas and no trailing comma: ids 5, 8, 13 give "5,8,13", and an empty
    /// list gives an empty string.
    /// </summary>
    public string StringFormat( List<UserUnitDto> list ) {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder() ;

        for ( int i = 0, iMax = list.Count ; i < iMax ; i++ ) {
            if ( !string.IsNullOrEmpty( stringBuilder.ToString() ) ) {
                stringBuilder.Append( "," ) ;
            }
            stringBuilder.Append( list[i].id ) ;
        }

        return stringBuilder.ToString() ;
    }

    public int GetSumRare( List<UserUnitDto> list ) {
        int rareSum = 0 ;

        for ( int i = 0 ; i < list.Count ; i++ ) {
            MstUnit mstUnit = DataManager.GetMstUnit( list[i].unitId ) ;
            RareDto rareDto = DataManager.GetMstRare( mstUnit.rare ) ;

            rareSum += rareDto.num ;
        }

        return rareSum ;
    }

    /// <summary>
    /// Writes one before/after history entry per sold unit, then one for the payout currency, using
    /// counts from before RemoveUnit and AddItem. Earlier entries with the same unit id are
    /// subtracted: selling two copies of one unit id while owning 5 logs 5→4 then 4→3. The currency
    /// entry logs the current amount and that amount plus rareSum.
    /// </summary>
    public void SendSaleHistory( List<UserUnitDto> list, int rareSum ) {
        for ( int i = 0 ; i < list.Count ; i++ ) {
            int num = DataManager.GetItemNum( Category.Unit, list[i].unitId ) - list.GetRange( 0, i ).FindAll( x => x.unitId == list[i].unitId ).Count ;
            DataManager.InsertHstItem( DataManager.GetType.Sale, Category.Unit, list[i].unitId, num, num - 1, Currency.None, 0 ) ;
        }

        DataManager.InsertHstItem( DataManager.GetType.Sale, Category.Item, (int)GetCurrency, DataManager.GetItemNum( Category.Item, (int)GetCurrency ), DataManager.GetItemNum( Category.Item, (int)GetCurrency ) + rareSum, Currency.None, 0 ) ;
    }

    public void SaleOK() {
        deckManager.SaveDeck( () => {
            UnitSell( StringFormat( userUnitDtoList ), () => {
                // 履歴
                int rareSum = GetSumRare( userUnitDtoList ) ;
                SendSaleHistory( userUnitDtoList, rareSum ) ;

                // データ反映
                DataManager.AddItem( (int)GetCurrency, rareSum ) ;

                List<UserUnitDto> removeList = new List<UserUnitDto>() ;
                removeList.AddRange( userUnitDtoList ) ;
                // RemoveUnit gets a copy, leaving userUnitDtoList with its entry so the sold unit
                // can still be passed to AllReload below.
                DataManager.RemoveUnit( removeList ) ;

                checkDialog.dialog.Close() ;

                statusDialog.Close() ;
                finishDialog.Open() ;

                deckManager.AllReload( userUnitDtoList[0], false ) ;
            } ) ;
        }, false ) ;
    }

    /// <summary>
    /// finish runs only for a non-null response; no failure callback is given.
    /// </summary>
    public static void UnitSell( string unitId, Action finish ) {
        new JsonController<JsonBase>(
            Url.Data( "UnitSell" ),
            true,
            ( JsonBase json ) => {
                if ( json != null && finish != null ) {
                    finish() ;
                }
            },
            null,
            "generate_id", MainManager.User.GenerateId,
            "unit_id", unitId
        ) ;
    }

    /// <summary>
    /// Currency credited by every sale here and in UnitBulkSaleDialog, and whose sprite both
    /// dialogs show.
    /// </summary>
    public static readonly Currency GetCurrency = Currency.Spirit ;
}
