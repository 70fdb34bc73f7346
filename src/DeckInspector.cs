/*
 * Paged deck view. Refresh reads the player's deck and fills a fixed set of VisualPred slots eight
 * cards per page, hiding the unused slots. Next and Prev do not clamp the page; the arrow
 * visibility set by RefreshButtons keeps it in range.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DeckInspector : MonoBehaviour
{
    [SerializeField]
    List<VisualPred> visualCards;
    [SerializeField]
    GameObject prevArrow, nextArrow;

    List<Card> cards;

    int currentSegment;
    int maxSegments;
    const int CARDS_PER_SEGMENT = 8;


    public void Refresh()
    {
        cards = PlayerData.instance.GetDeck();
        // Same paging rule as the card inspector: 17 cards gives pages 0 to 2. currentSegment is
        // not reset here, so a reopened view stays on its last page, or on the last page left.
        float total = cards.Count / (float)CARDS_PER_SEGMENT;
        maxSegments = Mathf.CeilToInt(total)-1;
        if (currentSegment > maxSegments) currentSegment = Mathf.Max(maxSegments, 0);
        RefreshButtons();
        RefreshCards();
    }

    void RefreshCards()
    {
        // With 17 cards, page 2 takes one card and the remaining slots are hidden below.
        List<Card> selectedCards = cards.Skip(currentSegment * CARDS_PER_SEGMENT).Take(CARDS_PER_SEGMENT).ToList();
        int cardAmount = selectedCards.Count;
        int index = 0;
        // index advances only on filled slots, so the cards fill the first slots in order.
        foreach (VisualPred visual in visualCards)
        {
            if (index >= cardAmount)
            {
                visual.gameObject.SetActive(false);
                continue;
            }

            visual.SetCard(selectedCards[index]);
            visual.gameObject.SetActive(true);
            index++;
        }

    }


    public void Next() 
    {
        currentSegment += 1;
        RefreshCards();
        RefreshButtons();
    }
    public void Prev()
    {
        currentSegment -= 1;
        RefreshCards();
        RefreshButtons();
    }

    void RefreshButtons()
    {
        // Uses < rather than !=, so an empty deck, where maxSegments is -1 and the page is clamped
        // to 0, shows neither arrow.
        nextArrow.SetActive(currentSegment < maxSegments);
        prevArrow.SetActive(currentSegment != 0);
    }

}
