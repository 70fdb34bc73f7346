using UnityEngine;

/// <summary>
/// On a deck slot of the card removal view: a click removes the card that the slot shows.
/// </summary>
public class CardRemovalSlot : MonoBehaviour
{
    [SerializeField] VisualPred card;

    void OnMouseDown()
    {
        StageManager.instance.RemoveCard(card.GetCard());
    }
}
