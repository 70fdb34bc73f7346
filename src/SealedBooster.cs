/*
 * Shows an unopened booster pack. SetBooster puts the booster's first three cards on three preview
 * slots and its name on a label. Clicking the pack passes the booster's full card list to
 * BoosterHub to open.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SealedBooster : MonoBehaviour
{
    private List<Card> boosterCards;
    [SerializeField] private VisualPred card1, card2, card3;
    [SerializeField] private TextMeshProUGUI packName;

    public void SetBooster(Booster booster){
        // Indexes 0 to 2 are read directly, so a booster with fewer than three cards throws here.
        card1.SetCard(booster.cards[0]);
        card2.SetCard(booster.cards[1]);
        card3.SetCard(booster.cards[2]);
        boosterCards = booster.cards;

        packName.text = booster.boosterName;
    }
    void OnMouseDown(){
        BoosterHub.instance.OpenBooster(boosterCards);
    }

}
