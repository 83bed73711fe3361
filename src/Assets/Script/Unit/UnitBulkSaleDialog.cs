/*
 * Lets the player pick many owned units that are not in a deck and sell them together for
 * UnitSaleDialog.GetCurrency. Open saves the deck, then NodeUpdate fills a pooled node list, and
 * nodes call ChengeSelect to update the running total. SaleCheck rebuilds removeList and saleSum
 * from selected visible nodes and warns if a favorite is included. SaleOK saves again, sells, and
 * only after the server answers writes history, credits the currency, removes the units and
 * reloads the decks. removeList and saleSum are the state SaleCheck hands to SaleOK.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.UI ;
using JALNEDOR.Json ;

public class UnitBulkSaleDialog : MonoBehaviour {
    [SerializeField]
    private DeckManager deckManager ;

    [SerializeField]
    private UnitSaleDialog unitSaleDialog ;
    [SerializeField]
    private DialogOpenClose unitBulkDialog ;
    [SerializeField]
    private DialogTemp inFavoriteDialog ;
    [SerializeField]
    private DialogTemp checkDialog ;
    [SerializeField]
    private DialogOpenClose finishDialog ;

    [SerializeField]
    private UnitSaleNode nodePrefab ;

    [SerializeField]
    private Transform content ;

    [SerializeField]
    private Text[] valueText ;
    [SerializeField]
    private Image[] image ;
    [SerializeField]
    private Text nowValueText ;
    [SerializeField]
    private Text saleResultText ;

    /// <summary>
    /// Node pool reused by index across NodeUpdate calls; surplus nodes are hidden, never
    /// destroyed.
    /// </summary>
    private List<UnitSaleNode> nodeList = new List<UnitSaleNode>() ;

    /// <summary>
    /// Units currently selected, rebuilt by ChengeSelect and SaleCheck; SaleOK sells whatever this
    /// holds when it runs.
    /// </summary>
    private List<UserUnitDto> removeList = new List<UserUnitDto>() ;
    private int saleSum ;

    /// <summary>
    /// When every unit is in a deck, a message dialog opens instead of the list.
    /// </summary>
    public void Open() {
        deckManager.SaveDeck( () => {
            if ( NodeUpdate( DataManager.UserUnit ) ) {
                content.localPosition = Vector2.zero ;
                nowValueText.text = "0" ;
                unitBulkDialog.Open() ;
            } else {
                inFavoriteDialog.SetInfo( () => {
                    inFavoriteDialog.dialog.Close() ;
                }, () => {
                    inFavoriteDialog.dialog.Close() ;
                }, "t45", "t235", "t51" ) ;
                inFavoriteDialog.dialog.Open() ;
            }
        }, false ) ;
    }

    /// <summary>
    /// Adds the num of each selected unit's rare entry, ignoring hidden pooled nodes and counting a
    /// unit once even if two nodes hold it. Example: two selected units whose rare entries have num
    /// 10 and 30 display 40.
    /// </summary>
    public void ChengeSelect() {
        int rareSum = 0 ;

        removeList.Clear() ;

        for ( int i = 0 ; i < nodeList.Count ; i++ ) {
            if ( nodeList[i].gameObject.activeSelf ) {
                if( nodeList[i].selected && !removeList.Contains( nodeList[i].userUnitDto ) ) {
                    MstUnit mstUnit = DataManager.GetMstUnit( nodeList[i].userUnitDto.unitId ) ;
                    RareDto rareDto = DataManager.GetMstRare( mstUnit.rare ) ;

                    rareSum += rareDto.num ;

                    removeList.Add( nodeList[i].userUnitDto ) ;
                }
            }
        }

        nowValueText.text = rareSum.ToString() ;
    }

    /// <summary>
    /// Assigns nodes in list order to units outside every deck, reusing pooled nodes and
    /// instantiating only when the pool runs out. content is hidden during the rebuild and shown at
    /// the end. Returns true when at least one node was filled.
    /// </summary>
    public bool NodeUpdate( List<UserUnitDto> unitList ) {
        content.gameObject.SetActive( false ) ;

        int index = 0 ;
        for ( int i = 0 ; i < unitList.Count ; i++ ) {
            if ( deckManager.IsInDeck( unitList[i] ) ) {
                continue ;
            }

            UnitSaleNode node = null ;
            if ( index < nodeList.Count ) {
                node = nodeList[index] ;
            } else {
                node = Instantiate<UnitSaleNode>( nodePrefab ) ;
                nodeList.Add( node ) ;
            }

            node.transform.SetParent( content ) ;
            node.transform.localScale = Vector3.one ;
            node.transform.localPosition = Vector3.zero ;

            node.SetInfo( deckManager, this, unitList[i] ) ;

            node.gameObject.SetActive( true ) ;

            index++ ;
        }
        bool hit = index > 0 ;

        for ( ; index < nodeList.Count ; index++ ) {
            nodeList[index].gameObject.SetActive( false ) ;
        }

        content.gameObject.SetActive( true ) ;

        return hit ;
    }

    public void SaleCheck() {
        saleSum = 0 ;

        removeList.Clear() ;

        bool favoriteFlag = false ;
        for ( int i = 0 ; i < nodeList.Count ; i++ ) {
            if ( nodeList[i].gameObject.activeSelf ) {
                if( nodeList[i].selected && !removeList.Contains( nodeList[i].userUnitDto ) ) {
                    MstUnit mstUnit = DataManager.GetMstUnit( nodeList[i].userUnitDto.unitId ) ;
                    RareDto rareDto = DataManager.GetMstRare( mstUnit.rare ) ;

                    saleSum += rareDto.num ;

                    if ( nodeList[i].userUnitDto.favorite == 1 ) {
                        favoriteFlag = true ;
                    }

                    removeList.Add( nodeList[i].userUnitDto ) ;
                }
            }
        }

        // Nothing selected, or a zero total, ends here without opening any dialog.
        if ( saleSum <= 0 || removeList.Count <= 0 ) {
            return ;
        }

        for ( int i = 0 ; i < valueText.Length ; i++ ) {
            if ( valueText[i] ) {
                valueText[i].text = saleSum.ToString() ;
            }
        }

        for ( int i = 0 ; i < image.Length ; i++ ) {
            if ( image[i] ) {
                image[i].sprite = DataManager.GetCurrencySprite( UnitSaleDialog.GetCurrency ) ;
            }
        }

        // With a favorite selected, the final confirmation opens only from the warning's OK
        // callback; cancel just closes the warning.
        if( favoriteFlag ) {
            inFavoriteDialog.SetInfo( () => {
                inFavoriteDialog.dialog.Close() ;
                checkDialog.SetInfo( SaleOK, null, "t231" ) ;
                checkDialog.dialog.Open() ;
            }, () => {
                inFavoriteDialog.dialog.Close() ;
            }, "t45", "t153", "t43" ) ;
            inFavoriteDialog.dialog.Open() ;
        } else {
            checkDialog.SetInfo( SaleOK, null, "t231" ) ;
            checkDialog.dialog.Open() ;
        }
    }

    /// <summary>
    /// The deck is saved before the sale request. The success callback runs only when UnitSell gets
    /// a non-null response. History is written before AddItem and RemoveUnit because
    /// SendSaleHistory reads the counts from before the sale.
    /// </summary>
    public void SaleOK() {
        deckManager.SaveDeck( () => {
            UnitSaleDialog.UnitSell( unitSaleDialog.StringFormat( removeList ), () => {
                checkDialog.dialog.Close() ;
                unitBulkDialog.Close() ;
                finishDialog.Open() ;

                // The finish message shows how many units were sold.
                saleResultText.text = Localization.GetTextAndValue( "t232", removeList.Count.ToString() ) ;

                // 履歴
                unitSaleDialog.SendSaleHistory( removeList, saleSum ) ;

                // データ反映
                DataManager.AddItem( (int)UnitSaleDialog.GetCurrency, saleSum ) ;
                DataManager.RemoveUnit( removeList ) ;
                deckManager.AllReload( default( UserUnitDto ), false ) ;
            } ) ;
        }, false ) ;
    }
}
