/*
 * Shows one card from a booster on its VisualPred display.
 */
using UnityEngine;
using TMPro;

public class VisualBooster : MonoBehaviour
{
    [SerializeField] VisualPred card;

    public void SetBooster(Card newCard){
        card.SetCard(newCard);
    }
}
