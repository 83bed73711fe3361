/*
 * List node for bulk sale: SetInfo clears the selection and wires taps to ChengeSelect, which
 * flips the flag, shows the mark and notifies the dialog.
 */
using UnityEngine ;
using UnityEngine.Events ;
using UnityEngine.EventSystems ;
using UnityEngine.UI ;

public class UnitSaleNode : UnitNodeBase {
    [SerializeField]
    private TapActionCaller tapActionCaller = default ;

    [HideInInspector]
    public bool selected ;
    [SerializeField]
    private GameObject selectMark = default ;

    private UnitBulkSaleDialog unitBulkSaleDialog ;

    public void SetInfo( DeckManager deckManager, UnitBulkSaleDialog unitBulkSaleDialog, UserUnitDto userUnitDto ) {
        base.SetInfo( deckManager, userUnitDto ) ;

        this.unitBulkSaleDialog = unitBulkSaleDialog ;
        selected = false ;
        selectMark.SetActive( selected ) ;

        // Taps toggle selection only when a caller is assigned.
        if ( tapActionCaller ) {
            tapActionCaller.tapAction = ChengeSelect ;
        }
    }

    // 選択変更
    public void ChengeSelect() {
        selected = !selected ;

        selectMark.SetActive( selected ) ;

        // Called after selected changes, so the dialog sees the new value; SetInfo must run first
        // or the dialog is null.
        unitBulkSaleDialog.ChengeSelect() ;
    }
}
