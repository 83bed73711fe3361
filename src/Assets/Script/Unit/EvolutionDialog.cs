/*
 * Fills the evolution dialog for one owned unit with two paths, normal and itan. Each path reads
 * two fields of the unit's master record: a target unit id decides whether the preview panel
 * shows, and a material id is expanded by SetItemCountInfo into up to three requirement rows.
 * Those rows are checked against the player's units, items and currencies. SetInfo must run before
 * OpenCheck, because it stores the unit and rebuilds normalResult and itanResult. OpenCheck reads
 * those flags to decide whether to warn about favorite units before opening evolutionCheckDialog.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.UI ;
using JALNEDOR ;
using JALNEDOR.Json ;

public class EvolutionDialog : MonoBehaviour {
    [SerializeField]
    private DeckManager deckManager = default ;

    [SerializeField]
    private UnitInfoDialog beforeDialog = default ;
    [SerializeField]
    private UnitInfoDialog normalEvoDialog = default ;
    [SerializeField]
    private UnitInfoDialog itanEvoDialog = default ;
    [SerializeField]
    private ItemCountInfo[] normalItemCountInfo = default ;
    [SerializeField]
    private ItemCountInfo[] itanItemCountInfo = default ;
    [SerializeField]
    private GameObject normalButtonCover = default ;
    [SerializeField]
    private GameObject itanButtonCover = default ;

    [SerializeField]
    private EvolutionCheckDialog evolutionCheckDialog = default ;

    /// <summary>
    /// Unit from the last SetInfo call; OpenCheck forwards it, and SetItemCountInfo skips it so it
    /// is never counted as its own material.
    /// </summary>
    private UserUnitDto userUnitDto ;

    [SerializeField]
    private GameObject normalInDeckWaring = default ;
    [SerializeField]
    private GameObject itanInDeckWaring = default ;

    [SerializeField]
    private DialogTemp dialogTemp = default ;

    /// <summary>
    /// Per-path flags, replaced with new instances on every SetInfo so flags gathered for a
    /// previously shown unit are dropped.
    /// </summary>
    public EvolutionResultInfo normalResult ;
    public EvolutionResultInfo itanResult ;

    public void SetInfo( UserUnitDto userUnitDto ) {
        this.userUnitDto = userUnitDto ;

        MstUnit mstUnit = DataManager.GetMstUnit( userUnitDto.unitId ) ;

        normalResult = new EvolutionResultInfo( true ) ;
        itanResult = new EvolutionResultInfo( false ) ;

        if ( beforeDialog ) {
            beforeDialog.SetInfo( userUnitDto ) ;
        }

        // Computed once for both paths; on its own it covers nothing and only counts together with
        // IsEvolutionChengeKomaType below.
        bool isInDeck = deckManager.IsInDeck( userUnitDto ) ;

        // 通常進化
        if ( normalEvoDialog ) {
            // A target id of zero or below means the unit has no normal evolution, so its preview
            // panel is hidden.
            if ( mstUnit.evolution_unit_id_1 <= 0 ) {
                normalEvoDialog.gameObject.SetActive( false ) ;
            } else {
                normalEvoDialog.gameObject.SetActive( true ) ;
                UserUnitDto evoUnit = EvolutionController.GetEvolutionUnit( userUnitDto, mstUnit, true ) ;
                normalEvoDialog.SetInfo( evoUnit ) ;
            }
        }

        // A null or empty row array skips row filling, so normalResult keeps the values its
        // constructor gave it.
        if ( normalItemCountInfo != null && normalItemCountInfo.Length > 0 ) {
            SetItemCountInfo( mstUnit.evolution_item_id_1, normalItemCountInfo, normalResult ) ;
        }

        bool normalInDeck = isInDeck && EvolutionController.IsEvolutionChengeKomaType( mstUnit, true ) ;
        // The cover blocks the button when any row reports isOK false or the deck condition holds;
        // all rows OK and no deck conflict leaves the button usable.
        if ( normalButtonCover ) {
            bool isOK = true ;
            for ( int i = 0 ; i < normalItemCountInfo.Length ; i++ ) {
                if( !normalItemCountInfo[i].isOK ) {
                    isOK = false ;
                    break ;
                }
            }

            normalButtonCover.gameObject.SetActive( !isOK || normalInDeck ) ;
        }

        if ( normalInDeckWaring ) {
            normalInDeckWaring.gameObject.SetActive( normalInDeck ) ;
        }

        // 極進化
        if ( itanEvoDialog ) {
            // Same rule as the normal path, driven by the second target id.
            if ( mstUnit.evolution_unit_id_2 <= 0 ) {
                itanEvoDialog.gameObject.SetActive( false ) ;
            } else {
                itanEvoDialog.gameObject.SetActive( true ) ;
                UserUnitDto evoUnit = EvolutionController.GetEvolutionUnit( userUnitDto, mstUnit, false ) ;
                itanEvoDialog.SetInfo( evoUnit ) ;
            }
        }

        if ( itanItemCountInfo != null && itanItemCountInfo.Length > 0 ) {
            SetItemCountInfo( mstUnit.evolution_item_id_2, itanItemCountInfo, itanResult ) ;
        }

        // The itan path uses the same deck check with false selecting the second evolution.
        bool itanInDeck = isInDeck && EvolutionController.IsEvolutionChengeKomaType( mstUnit, false ) ;
        if ( itanButtonCover ) {
            bool isOK = true ;
            for ( int i = 0 ; i < itanItemCountInfo.Length ; i++ ) {
                if ( !itanItemCountInfo[i].isOK ) {
                    isOK = false ;
                    break ;
                }
            }

            itanButtonCover.gameObject.SetActive( !isOK || itanInDeck ) ;
        }

        if ( itanInDeckWaring ) {
            itanInDeckWaring.gameObject.SetActive( itanInDeck ) ;
        }
    }

    /// <summary>
    /// Appends one material slot to parallel id and count lists by type: 0 goes to the unit lists,
    /// 1 to the item lists, and any other type is dropped. Slots with a non-positive id or amount
    /// add nothing. Example: (0, 12, 2) appends 12 to unitIdList and 2 to unitNumList at the same
    /// index, so the two lists stay paired.
    /// </summary>
    public static void SetInSozai( int itemType, int itemId, int itemNum, List<int> unitIdList, List<int> unitNumList, List<int> itemIdList, List<int> itemNumList ) {
        if( itemId <= 0 || itemNum <= 0 ) {
            return ;
        }

        if ( itemType == 0 ) {
            unitIdList.Add( itemId ) ;
            unitNumList.Add( itemNum ) ;
        } else if ( itemType == 1 ) {
            itemIdList.Add( itemId ) ;
            itemNumList.Add( itemNum ) ;
        }
    }

    /// <summary>
    /// Fills the rows for one path, unit materials first, then items and currencies in slot order,
    /// and hides what is left. nowCount is the next free row; requirements beyond the number of
    /// rows are not shown. resultInfo collects whether unit materials exist, whether favorites
    /// would be consumed, and whether currency or items fall short.
    /// </summary>
    private void SetItemCountInfo( int evolution_item_id, ItemCountInfo[] itemCountInfo, EvolutionResultInfo resultInfo ) {
        int nowCount = 0 ;

        List<int> unitIdList = new List<int>() ;
        List<int> unitNumList = new List<int>() ;
        List<int> itemIdList = new List<int>() ;
        List<int> itemNumList = new List<int>() ;

        EvolutionItemDto evolutionItemDto = DataManager.GetEvolutionItemDto( evolution_item_id ) ;

        SetInSozai( evolutionItemDto.itemType1, evolutionItemDto.itemId1, evolutionItemDto.itemNum1, unitIdList, unitNumList, itemIdList, itemNumList ) ;
        SetInSozai( evolutionItemDto.itemType2, evolutionItemDto.itemId2, evolutionItemDto.itemNum2, unitIdList, unitNumList, itemIdList, itemNumList ) ;
        SetInSozai( evolutionItemDto.itemType3, evolutionItemDto.itemId3, evolutionItemDto.itemNum3, unitIdList, unitNumList, itemIdList, itemNumList ) ;

        // One candidate list per unit requirement, aligned by index with unitIdList. It has length
        // 0 when there are no unit materials, so the first display loop does nothing.
        List<UserUnitDto>[] userUnitDtoLists = new List<UserUnitDto>[unitIdList.Count] ;

        if ( unitIdList.Count > 0 ) {
            int targetId = 0 ;
            int targetCount = 0 ;
            resultInfo.unitMaterialFlag = true ;

            for ( int i = 0, iMax = unitIdList.Count ; i < iMax ; i++ ) {
                userUnitDtoLists[i] = new List<UserUnitDto>() ;

                List<UserUnitDto> userUnitDtos = DataManager.GetUserUnitListFromUnitID( DataManager.UserUnit, unitIdList[i] ) ;

                targetId = unitIdList[i] ;
                targetCount = unitNumList[i] ;

                // levelが低い順、idが小さい順に並び替える
                userUnitDtos.Sort( ( UserUnitDto a, UserUnitDto b ) => {
                    // Ascending level, with ascending id as tiebreak, so the lowest-level copies
                    // are visited first by the favorite check below.
                    if ( a.level != b.level ) {
                        return (a.level - b.level) ;
                    } else {
                        return ( a.id - b.id ) ;
                    }
                } ) ;

                // Skips the unit being evolved and every deck member. targetCount drops on each
                // match but the loop never stops early, so the list holds every eligible copy. A
                // favorite raises the flag only while targetCount is still positive. Example: need
                // 2, sorted A (lv1), B (lv3, favorite), C (lv5, favorite): A takes 2→1, B flags
                // and takes 1→0, C is past the need and does not flag.
                for ( int j = 0, jMax = userUnitDtos.Count ; j < jMax ; j++ ) {
                    UserUnitDto userUnit = userUnitDtos[j] ;

                    if ( userUnitDto.id == userUnit.id ) {
                        continue ;
                    }
                    if ( deckManager.IsInDeck( userUnit ) ) {
                        continue ;
                    }

                    // お気に入りが素材に含まれる
                    if ( userUnit.favorite == 1 && targetCount > 0 ) {
                        resultInfo.contaionFavoritFlag = true ;
                    }

                    if (userUnit.unitId == targetId) {
                        targetCount-- ;
                        userUnitDtoLists[i].Add( userUnit ) ;
                    }
                }
            }
        }

        // i and nowCount advance together, so unit rows take the first slots in unitIdList order
        // and report every eligible copy against the required count.
        for ( int i = 0, iMax = userUnitDtoLists.Length ; i < iMax && nowCount < itemCountInfo.Length ; nowCount++, i++ ) {
            itemCountInfo[nowCount].SetInfoEvolutionUnitMaterial( unitNumList[i], userUnitDtoLists[i].Count, unitIdList[i] ) ;
            itemCountInfo[nowCount].gameObject.SetActive( true ) ;
        }
        for ( int i = 0, iMax = itemIdList.Count ; i < iMax && nowCount < itemCountInfo.Length ; i++ ) {
            // Ids that DataManager.CheckCurrency accepts are cast to Currency and compared with
            // the wallet; any other id is read as an owned item.
            if ( DataManager.CheckCurrency(itemIdList[i]) ) {
                Currency currency = (Currency)itemIdList[i] ;

                itemCountInfo[nowCount].SetInfoCurrency( itemNumList[i], DataManager.GetCurrencyValue( currency ), currency ) ;
                itemCountInfo[nowCount].gameObject.SetActive( true ) ;

                // A short currency row sets notCurrencyFlag, while a short item row sets
                // notItemFlag below, so callers can tell the two cases apart.
                if (!itemCountInfo[nowCount].isOK) {
                    resultInfo.notCurrencyFlag = true ;
                }

                nowCount++ ;
            } else {
                UserItemDto userItem = DataManager.GetUserItemDto( DataManager.UserItem, itemIdList[i] ) ;

                itemCountInfo[nowCount].SetInfoEvolutionItem( itemNumList[i], userItem.num, itemIdList[i] ) ;
                itemCountInfo[nowCount].gameObject.SetActive( true ) ;

                if ( !itemCountInfo[nowCount].isOK ) {
                    resultInfo.notItemFlag = true ;
                }

                nowCount++ ;
            }
        }

        // Rows after the last used one are hidden; null entries are skipped here.
        for ( int i = nowCount ; i < itemCountInfo.Length ; i++ ) {
            if ( itemCountInfo[i] != null ) {
                itemCountInfo[i].gameObject.SetActive( false ) ;
            }
        }
    }

    /// <summary>
    /// Uses the flags from the last SetInfo for the chosen path. If a favorite would be consumed, a
    /// confirmation opens first; only its OK callback opens evolutionCheckDialog, and cancel just
    /// closes it. Otherwise the check dialog opens directly.
    /// </summary>
    public void OpenCheck( bool normal ) {
        // お気に入り警告
        EvolutionResultInfo resultInfo = ( normal ? normalResult : itanResult ) ;

        if ( resultInfo.contaionFavoritFlag ) {
            dialogTemp.SetInfo( () => {
                evolutionCheckDialog.SetInfo( this.userUnitDto, normal ) ;
                dialogTemp.dialog.Close() ;
            }, () => {
                dialogTemp.dialog.Close() ;
            }, "t54", "t156", "t1" ) ;
            dialogTemp.dialog.Open() ;
        } else {
            evolutionCheckDialog.SetInfo( this.userUnitDto, normal ) ;
        }
    }

    /// <summary>
    /// Message-only dialog: both callbacks just close it.
    /// </summary>
    public void OpenError() {
        dialogTemp.SetInfo( () => {
            dialogTemp.dialog.Close() ;
        }, () => {
            dialogTemp.dialog.Close() ;
        }, "t57", "t144", "t1" ) ;
        dialogTemp.dialog.Open() ;
    }
}
