/*
 * Keeps one stage's points, energy, turn count and redraw charges, writes them to the UI texts,
 * and finds the empty seat, seated pred or table prey nearest a drop position. Start publishes the
 * manager in the static instance and deals through DeckManager for PlayerData's mode, so
 * PlayerData.instance must already exist, as MainMenu ensures before loading. EndTurn locks input,
 * releases escaping prey, digests, applies the turn rules and queued removals, then opens the end
 * screen after the last turn. Otherwise it refills the table and hand and waits for a full table
 * to run the transform rule.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Runs a stage: energy, points, turns, the targets that cards are dropped on, the turn rules and
/// the end of the stage.
/// </summary>
public class PlayManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until the stage's Start has run. InspectorComponent
    /// reaches the card inspector through it.
    /// </summary>
    public static PlayManager instance;

    public Prey foodCard;
    public Pred werewolf;
    public GameObject gift;
    public CardInspector cardInspector;

    public bool lockedInput;
    public Drag hooveringCard;
    public int copiesForExtraExp;
    public int foxgirlsDigested;

    [SerializeField] DeckManager deckManager;
    [SerializeField] EndGameScreen endGameScreen;
    [SerializeField] List<CardSpot> seats;
    [SerializeField] Transform field;
    [SerializeField] GameObject playCanvas;

    [Header("UI")]
    [SerializeField] TextMeshProUGUI pointsText;
    [SerializeField] TextMeshProUGUI energyText;
    [SerializeField] TextMeshProUGUI turnText;
    [SerializeField] TextMeshProUGUI cardsLeftText;
    [SerializeField] TextMeshProUGUI handRedrawText;
    [SerializeField] TextMeshProUGUI preyRedrawText;
    [SerializeField] TextMeshProUGUI alertText;

    const int MAX_TURNS = 10;
    const int ENERGY_PER_TURN = 3;
    const float SNAP_DISTANCE = 2f;

    int points;
    /// <summary>
    /// Turn one starts with the base 3; later turns add any temporary energy.
    /// </summary>
    int energy = ENERGY_PER_TURN;
    int temporaryEnergy;
    int turn = 1;
    int handRedrawCharges = 1;
    int preyRedrawCharges = 1;
    /// <summary>
    /// Filled by AddPredForRemoval and emptied by CheckPredsForRemoval, so removals happen together
    /// at a chosen moment.
    /// </summary>
    List<VisualPred> predsForRemoval = new List<VisualPred>();

    void Start()
    {
        instance = this;
        deckManager.Init(PlayerData.instance.Mode);
        UpdateUI();
    }

    void UpdateUI()
    {
        pointsText.text = "Points: " + points;
        energyText.text = "Energy: " + energy;
        turnText.text = "Turn " + turn + "/" + MAX_TURNS;
        handRedrawText.text = "Redraw Hand (" + handRedrawCharges + ")";
        preyRedrawText.text = "Redraw Prey (" + preyRedrawCharges + ")";
    }

    #region Energy and points
    /// <summary>
    /// A cost equal to the energy is playable: 3 energy pays a cost of 3 and leaves 0. PayEnergy
    /// doesn't check, so callers check here first.
    /// </summary>
    public bool CanIPlayThis(int cost)
    {
        return energy >= cost;
    }

    public void PayEnergy(int cost)
    {
        energy -= cost;
        UpdateUI();
    }

    /// <summary>
    /// Added to the next turn's energy only.
    /// </summary>
    public void GainTemporaryEnergy(int amount)
    {
        // EndTurn folds this into the next turn's energy and then resets it. Gaining 2 on turn 4
        // makes turn 5 start with 5 energy.
        temporaryEnergy += amount;
    }

    public void GainPoints(int amount)
    {
        points += amount;
        UpdateUI();
    }
    #endregion

    #region Targets
    /// <summary>
    /// The nearest candidate within the snap distance of the position, or null.
    /// </summary>
    T GetNearest<T>(IEnumerable<T> candidates, Vector3 position) where T : Component
    {
        T nearest = null;
        // Starting at the snap distance means nothing farther can match. With <=, exactly 2 units
        // still snaps, and on a tie the later candidate wins. For example, with seats at x -4 and
        // 0 and a drop at x -2, the seat at 0 is chosen.
        float nearestDistance = SNAP_DISTANCE;
        foreach (T candidate in candidates)
        {
            float distance = Vector3.Distance(position, candidate.transform.position);
            if (distance <= nearestDistance)
            {
                nearest = candidate;
                nearestDistance = distance;
            }
        }
        return nearest;
    }

    public CardSpot GetNearestSeat(Vector3 position)
    {
        // Only empty seats count, so a drop near an occupied seat finds another empty seat within
        // 2 units or nothing.
        return GetNearest(seats.Where(seat => seat.IsThisSpotEmpty()), position);
    }

    public VisualPred GetNearestSeatedPred(Vector3 position)
    {
        return GetNearest(GetSeatedPreds(), position);
    }

    public VisualPrey GetNearestPrey(Vector3 position)
    {
        return GetNearest(deckManager.GetPreyInTable(), position);
    }

    /// <summary>
    /// The field is the Field object's line and everything above it; the hand lies below it.
    /// </summary>
    public bool GetFieldTarget(Transform card)
    {
        // With the field at y 3, a card at exactly y 3 counts as on the field.
        return card.position.y >= field.position.y;
    }
    #endregion

    #region Preds
    List<VisualPred> GetSeatedPreds()
    {
        // The order follows the seats list, left to right as built. Each occupied seat is read as
        // holding a VisualPred.
        return seats.Where(seat => !seat.IsThisSpotEmpty()).Select(seat => seat.GetCard().GetComponent<VisualPred>()).ToList();
    }

    public List<VisualPred> SeatedPredsWithThisRule(PredRules rule)
    {
        return GetSeatedPreds().Where(pred => pred.GetRule(rule)).ToList();
    }

    public void SeatPred(VisualPred pred)
    {
        // The rules are randomized once, when the pred is seated. The refresh then recomputes
        // every seated pred and the hand's specials.
        if (pred.GetRule(PredRules.RandomizeWhenPlayed))
        {
            pred.OverrideRulesByRandom();
            pred.UpdateCard();
        }
        RefreshPreds();
    }

    /// <summary>
    /// Neighbour bonuses change the seated preds' digestion, and ReduceSpecialCost the specials'
    /// costs in the hand.
    /// </summary>
    void RefreshPreds()
    {
        foreach (VisualPred pred in GetSeatedPreds())
        {
            pred.UpdateDigestivePower();
        }
        foreach (VisualPred card in deckManager.GetCardsInHand())
        {
            card.RefreshSpecials();
        }
    }

    public void RefreshPredsWithDelay()
    {
        // Invoke finds the method by its name string after 0.1 seconds, so renaming RefreshPreds
        // would silently stop this call.
        Invoke("RefreshPreds", 0.1f);
    }

    /// <summary>
    /// A pred that can't be removed stays; any other leaves its seat with the prey inside it.
    /// </summary>
    public void RemovePred(VisualPred pred)
    {
        if (pred.GetRule(PredRules.CantBeRemoved))
        {
            return;
        }
        // The seat is cleared before anything is destroyed, so the refresh below no longer finds
        // this pred seated.
        foreach (CardSpot seat in seats)
        {
            if (seat.GetCard() == pred.gameObject)
            {
                seat.RemoveFromSpot();
            }
        }
        foreach (VisualPrey prey in pred.GetPreyInside())
        {
            Destroy(prey.gameObject);
        }
        Destroy(pred.gameObject);
        RefreshPreds();
    }

    public void AddPredForRemoval(VisualPred pred)
    {
        predsForRemoval.Add(pred);
    }

    public void CheckPredsForRemoval()
    {
        // Each queued pred goes through RemovePred, so a CantBeRemoved pred stays seated. The list
        // is emptied either way.
        foreach (VisualPred pred in predsForRemoval)
        {
            RemovePred(pred);
        }
        predsForRemoval.Clear();
    }
    #endregion

    #region Cards
    public void FillHand()
    {
        deckManager.FillEmptySpotsInHand();
    }

    public void UpdateCardsLeft(int amount)
    {
        cardsLeftText.text = "Cards left: " + amount;
    }

    public void RefreshUIPreyInTable()
    {
        foreach (VisualPrey prey in deckManager.GetPreyInTable())
        {
            prey.UpdateCard();
        }
    }

    public void ChangeHandRedrawCharges(int amount)
    {
        handRedrawCharges += amount;
        UpdateUI();
    }

    public void ChangePreyRedrawCharges(int amount)
    {
        preyRedrawCharges += amount;
        UpdateUI();
    }

    public void RedrawHand()
    {
        // The && stops early: with no charges, DeckManager isn't asked. A charge is used only when
        // the redraw reports success.
        if (handRedrawCharges > 0 && deckManager.RedrawHand())
        {
            ChangeHandRedrawCharges(-1);
        }
    }

    public void RedrawPrey()
    {
        if (preyRedrawCharges > 0 && deckManager.RedrawPrey())
        {
            ChangePreyRedrawCharges(-1);
        }
    }
    #endregion

    #region Input and alerts
    public bool IsInputLocked()
    {
        return lockedInput;
    }

    /// <summary>
    /// Hides the play canvas while the card inspector is open.
    /// </summary>
    public void SwitchCanvas(bool state)
    {
        playCanvas.SetActive(state);
    }

    public void NotEnoughEnergyAlert()
    {
        Alert("Not enough energy!");
    }

    public void NotAValidTarget()
    {
        Alert("Not a valid target!");
    }

    public void NotEnoughCards()
    {
        Alert("No cards left!");
    }

    void Alert(string text)
    {
        alertText.text = text;
        // Each alert schedules its own HideAlert one second later, and every HideAlert empties the
        // text.
        Invoke("HideAlert", 1f);
    }

    void HideAlert()
    {
        alertText.text = "";
    }
    #endregion

    #region Turns
    /// <summary>
    /// Escapes and digestion for each seated pred, then the turn rules; after the last turn the
    /// end screen, otherwise the next turn.
    /// </summary>
    public void EndTurn()
    {
        // While input is locked, End Turn presses are ignored, so one turn can't be ended twice.
        if (lockedInput)
        {
            return;
        }
        lockedInput = true;

        // Escapes come before digestion for each pred, so an escaping prey has already left when
        // DigestPreyInside runs.
        foreach (VisualPred pred in GetSeatedPreds())
        {
            foreach (VisualPrey prey in pred.EscapingPrey())
            {
                ReleaseEscapingPrey(pred, prey);
            }
            pred.DigestPreyInside(pred.GetRule(PredRules.InstaDigestPrey) ? 9999 : 0);
        }
        ApplyTurnRules();
        // Removal waits until after the turn rules, so a queued pred still counts in
        // ApplyTurnRules this turn.
        CheckPredsForRemoval();

        // The turn count starts at 1, so the tenth EndTurn ends the stage. The inspector is marked
        // game-over before the end screen opens.
        if (turn >= MAX_TURNS)
        {
            cardInspector.gameOver = true;
            endGameScreen.ActivateEndScreen(points);
            return;
        }

        turn++;
        // Energy is reset, not added to, so unspent energy doesn't carry over; only temporary
        // energy does.
        energy = ENERGY_PER_TURN + temporaryEnergy;
        temporaryEnergy = 0;
        UpdateUI();
        deckManager.FillEmptySpotsInTheTable();
        FillHand();
        // StartCoroutine is called with a string, so the name must match the method below.
        StartCoroutine("TransformPreyWhenTableIsFull");
    }

    /// <summary>
    /// The prey goes back to an empty table spot, or is gone when the table is full.
    /// </summary>
    void ReleaseEscapingPrey(VisualPred pred, VisualPrey prey)
    {
        pred.RemovePrey(prey);
        // A full table has no empty spot, and then the escaping prey is destroyed.
        CardSpot spot = deckManager.GetEmptyTableSpot();
        if (spot == null)
        {
            Destroy(prey.gameObject);
            return;
        }
        // The prey starts from the pred's position and is activated. Both the spot and the prey
        // record the pairing.
        prey.transform.position = pred.transform.position;
        prey.gameObject.SetActive(true);
        spot.AssignSpot(prey.gameObject);
        prey.AssignSpot(spot);
    }

    void ApplyTurnRules()
    {
        // The list is taken once, and the gift below picks its receiver from it.
        List<VisualPred> seatedPreds = GetSeatedPreds();
        foreach (VisualPred pred in seatedPreds)
        {
            int preyInside = pred.NumberOfPreyInside();
            if (pred.GetRule(PredRules.PointsPerPreyInside1)) GainPoints(preyInside);
            if (pred.GetRule(PredRules.PointsPerPreyInside2)) GainPoints(preyInside * 2);
            if (pred.GetRule(PredRules.PointsPerPreyInside3)) GainPoints(preyInside * 3);
            if (pred.GetRule(PredRules.PointsPerPreyInside5)) GainPoints(preyInside * 5);
            if (pred.GetRule(PredRules.GainPreyRedrawEachTurn))
            {
                ChangePreyRedrawCharges(1);
            }
            if (pred.GetRule(PredRules.GivesAGiftEachTurn))
            {
                // Random.Range with ints excludes the upper bound, so any seated pred can get the
                // gift, the giver included.
                seatedPreds[Random.Range(0, seatedPreds.Count)].GetGift();
            }
            if (pred.GetRule(PredRules.ScareRandomPrey))
            {
                deckManager.ScareRandomPrey(1);
            }
        }
        foreach (VisualPrey prey in deckManager.GetPreyInTable())
        {
            if (prey.GetRule(PreyRules.EveryTurnGainsPoints))
            {
                // Only prey still on the table gain points; prey inside preds aren't checked.
                prey.ChangePoints(4);
            }
        }
    }

    /// <summary>
    /// The table fills over time, so the transform waits for a full table and picks from all of it.
    /// </summary>
    IEnumerator TransformPreyWhenTableIsFull()
    {
        while (!deckManager.IsTheTableFull())
        {
            // Checks again once per frame until DeckManager reports every table spot filled.
            yield return null;
        }
        // TFRandomPrey(1) runs once per pred with the rule, so two such preds transform two picks.
        foreach (VisualPred pred in SeatedPredsWithThisRule(PredRules.TFRandomPrey))
        {
            deckManager.TFRandomPrey(1);
        }
    }
    #endregion
}
