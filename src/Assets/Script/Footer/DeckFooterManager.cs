/*
 * Serves as the footer of the deck screen. Every navigation first saves the deck through
 * DeckManager.SaveDeck. The normal FooterManager navigation then runs only from that save's
 * completion callback.
 */
using UnityEngine;

public class DeckFooterManager : FooterManager
{
    [SerializeField]
    private DeckManager deckManager;

    public override void GoDeck()
    {
        deckManager.SaveDeck(() =>
        {
            base.GoDeck();
        }, true);
    }

    public override void GoEvent()
    {
        deckManager.SaveDeck(() =>
        {
            base.GoEvent();
        }, true);
    }

    public override void GoGacha()
    {
        deckManager.SaveDeck(() =>
        {
            base.GoGacha();
        }, true);
    }

    public override void GoHome()
    {
        deckManager.SaveDeck(() =>
        {
            base.GoHome();
        }, true);
    }

    public override void GoShop()
    {
        deckManager.SaveDeck(() =>
        {
            base.GoShop();
        }, true);
    }
}
