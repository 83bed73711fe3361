/*
 * Shows one owned unit with buttons to upgrade, evolve and sell, and flips its favorite mark
 * through a server call. SetInfo stores the unit that OpenUpgrade, OpenEvolution and OpenSale pass
 * on, so it must run first. It also covers each button whose action cannot apply. Update rewrites
 * the soul count every frame.
 */
using System ;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.UI ;
using JALNEDOR.Json ;

public class StatusDialog : MonoBehaviour {
    [SerializeField]
    private DeckManager deckManager ;

    [SerializeField]
    private DialogOpenClose root ;
    [SerializeField]
    private UnitInfoDialog unitInfoDialog ;
    [SerializeField]
    private UpgradeDialog upgradeDialog ;
    [SerializeField]
    private EvolutionController evolutionController ;
    [SerializeField]
    private UnitSaleDialog unitSaleDialog ;
    [SerializeField]
    private GameObject evolutionButtonCover ;
    [SerializeField]
    private GameObject upgradeButtonCover ;
    [SerializeField]
    private GameObject saleButtonCover ;
    [SerializeField]
    private Text soulText ;

    [SerializeField]
    private Image favoriteImage ;
    [SerializeField]
    private Sprite[] favoriteSprites ;

    private UserUnitDto unitDto ;

    public void SetInfo( UserUnitDto unitDto ) {
        this.unitDto = unitDto ;

        unitInfoDialog.SetInfo( unitDto ) ;
        unitInfoDialog.gameObject.SetActive( true ) ;

        MstUnit unitMstUnit = DataManager.GetMstUnit( unitDto.unitId ) ;

        // Evolution is covered only when neither path has a target id above zero.
        evolutionButtonCover.SetActive( unitMstUnit.evolution_unit_id_1 <= 0 && unitMstUnit.evolution_unit_id_2 <= 0 ) ;
        upgradeButtonCover.SetActive( unitDto.level >= unitMstUnit.GetMaxLevel() ) ;

        // A unit in a deck gets its sale button covered.
        saleButtonCover.SetActive( deckManager.IsInDeck( unitDto ) ) ;

        // favorite is used directly as the index, so 0 picks the first sprite and 1 the second.
        favoriteImage.sprite = favoriteSprites[unitDto.favorite] ;
    }

    public void OpenUpgrade() {
        upgradeDialog.SetInfo( this.unitDto ) ;
    }

    public void OpenEvolution() {
        evolutionController.SetInfo( this.unitDto ) ;
    }

    public void OpenSale() {
        unitSaleDialog.SetInfo( this.unitDto ) ;
    }

    public void Close() {
        root.Close() ;
    }

    private void Update() {
        soulText.text = DataManager.Data.soul.ToString() ;
    }

    /// <summary>
    /// Flips favorite between 0 and 1. The local value changes only inside the success callback,
    /// after the server accepts. The callback then redraws this dialog, pushes the updated fields
    /// to DataManager.AddUnit and reloads that unit in the deck view.
    /// </summary>
    public void ChengeFavorite() {
        int value = ( unitDto.favorite == 0 ) ? 1 : 0 ;

        UnitFavorite( unitDto, value, () => {
            unitDto.favorite = value ;
            SetInfo( unitDto ) ;

            DataManager.AddUnit( new List<AddUnitDto>() { new AddUnitDto( unitDto.id, unitDto.unitId, unitDto.level, 0, unitDto.favorite ) } );

            deckManager.UnitReload( unitDto ) ;
        } ) ;
    }

    /// <summary>
    /// Calls finish on success; the failure callback is empty, so a failed request leaves the local
    /// favorite and the display unchanged.
    /// </summary>
    public void UnitFavorite( UserUnitDto dto, int value, Action finish ) {
        new JsonController<DataJson>(
            Url.Data( "UnitFavorite" ),
            true,
            ( DataJson j ) => {
                if ( finish != null ) {
                    finish() ;
                }
            },
            () => {
            },
            "generate_id", MainManager.User.GenerateId,
            "unit_id", dto.id,
            "value", value
        ) ;
    }
}
