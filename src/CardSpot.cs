/*
 * Board slot that holds at most one card and eases an assigned card onto its own position every
 * frame. Once the card arrives, dragging is enabled, except on seat spots. The left and right
 * links give neighbouring spots through GetAdyacentSpots.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardSpot : MonoBehaviour
{
    public TypesOfSpot typesOfSpot;
    [SerializeField]
    CardSpot left, right;

    GameObject card;

    float minDistance = 0.01f;

    bool cardInTheRightPlace;
    /// <summary>
    /// Easing progress, reset on every assignment so a reassigned card starts its glide over.
    /// </summary>
    float accum;

    public void AssignSpot(GameObject newCard) 
    {
        accum = 0;
        card = newCard;
        cardInTheRightPlace = false;
    }

    public void RemoveFromSpot() 
    {
        card = null;
    }

    public bool IsThisSpotEmpty() 
    {
        return card == null;
    }

    public List<CardSpot> GetAdyacentSpots() 
    {
        List<CardSpot> adyacentSpots = new List<CardSpot>();

        if (left) 
        {
            adyacentSpots.Add(left);
        }
        if (right)
        {
            adyacentSpots.Add(right);
        }

        return adyacentSpots;
    }

    private void Update()
    {
        if (card && !cardInTheRightPlace) 
        {
            // accum grows by 1.1 per second, so the smoothstep weight reaches 1 after about 0.91
            // s. Lerping from the current position each frame closes the gap faster than the curve
            // alone would.
            accum += 1.1f * Time.deltaTime;
            card.transform.position = Vector2.Lerp(card.transform.position, transform.position, Mathf.SmoothStep(0f, 1f, accum));
            if (Vector3.Distance(card.transform.position, transform.position)<=minDistance) 
            {
                ReachDestination();
            }
        }
    }

    private void ReachDestination()
    {
        cardInTheRightPlace = true;
        // Seat spots lock the card in place; any other spot type lets it be dragged again once it
        // has arrived.
        if (typesOfSpot != TypesOfSpot.SeatSpot)
        {
            card.GetComponent<Drag>().dragEnabled = true;
        }
        else 
        {
            card.GetComponent<Drag>().dragEnabled = false;
        }
    }

    public GameObject GetCard() 
    {
        return card;
    }
}
