using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// A prey card on the table or inside a pred. The card keeps its own copy of the asset's rules,
/// HP, size and extra points, so specials and digestion never change the asset.
/// </summary>
public class VisualPrey : MonoBehaviour
{
    [SerializeField] Prey prey;

    [Header("UI")]
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] TextMeshProUGUI cardName;
    [SerializeField] TextMeshProUGUI description;
    [SerializeField] TextMeshProUGUI hp;
    [SerializeField] TextMeshProUGUI points;
    [SerializeField] GameObject slime;
    [SerializeField] TextMeshProUGUI balloonText;
    [SerializeField] GameObject ballon;
    public Drag drag;
    public bool displayOnly = false;

    CardSpot tableSpot;
    VisualPred closestPred;
    List<PreyRules> rules;
    int currentHP;
    int maxHP;
    int size;
    int extraPoints;

    public void SetCard(Prey newPrey)
    {
        prey = newPrey;
        rules = new List<PreyRules>(prey.rules);
        currentHP = maxHP = prey.health;
        size = prey.size;
        extraPoints = 0;
        if (drag == null)
        {
            drag = gameObject.GetComponent<Drag>();
        }
        // Cards start undraggable, as preds do; the table spot enables dragging on arrival.
        drag.dragEnabled = false;
        UpdateCard();
    }

    public Prey GetPrey()
    {
        return prey;
    }

    public void AssignSpot(CardSpot spot)
    {
        tableSpot = spot;
    }

    public void ForceDragEnabled()
    {
        drag.dragEnabled = true;
    }

    public void UpdateCard()
    {
        spriteRenderer.sprite = prey.image;
        cardName.text = prey.cardName;
        description.text = Descriptions.GetDescriptionPrey(rules, size);
        hp.text = "HP " + currentHP + "/" + maxHP;
        points.text = GetPoints().ToString();
    }

    public bool GetRule(PreyRules rule)
    {
        return rules.Contains(rule);
    }

    /// <summary>
    /// Clears this card's rules only; the asset keeps its own.
    /// </summary>
    public void RemoveRules()
    {
        rules = new List<PreyRules>();
        UpdateCard();
    }

    public int GetCurrentSize()
    {
        return size;
    }

    public void ChangeSize(int newSize)
    {
        size = newSize;
        UpdateCard();
    }

    public bool IsFox()
    {
        return prey.isFox;
    }

    public int GetCurrentHP()
    {
        return currentHP;
    }

    public int GetMaxHP()
    {
        return maxHP;
    }

    /// <summary>
    /// The damage is the power less every resistance rule held, never below zero; ignoring acid
    /// resistance deals the whole power.
    /// </summary>
    public void Digest(int power, bool ignoreAcidResistance)
    {
        int resistance = 0;
        if (!ignoreAcidResistance)
        {
            if (GetRule(PreyRules.ReducedDigetionDamageBy1)) resistance += 1;
            if (GetRule(PreyRules.ReducedDigetionDamageBy2)) resistance += 2;
            if (GetRule(PreyRules.ReducedDigetionDamageBy3)) resistance += 3;
            if (GetRule(PreyRules.ReducedDigetionDamageBy10)) resistance += 10;
        }
        int damage = power - resistance;
        if (damage < 0)
        {
            damage = 0;
        }
        currentHP -= damage;
        if (currentHP < 0)
        {
            currentHP = 0;
        }
        UpdateCard();
    }

    public bool IsDigested()
    {
        return currentHP <= 0;
    }

    /// <summary>
    /// The asset's exp plus added points, plus the stage's bonuses for the rules that count digested
    /// copies and foxgirls.
    /// </summary>
    public int GetPoints()
    {
        int total = prey.exp + extraPoints;
        if (PlayManager.instance != null)
        {
            if (GetRule(PreyRules.AllOtherCopiesAreWorth1More))
            {
                total += PlayManager.instance.copiesForExtraExp;
            }
            if (GetRule(PreyRules.WorthMoreTheMoreFoxgirls))
            {
                total += PlayManager.instance.foxgirlsDigested;
            }
        }
        return total;
    }

    public void ChangePoints(int amount)
    {
        extraPoints += amount;
        UpdateCard();
    }

    /// <summary>
    /// Raises both the current and the full HP.
    /// </summary>
    public void ChangeHP(int amount)
    {
        currentHP += amount;
        maxHP += amount;
        UpdateCard();
    }

    public void OverrideHP(int newHP)
    {
        currentHP = newHP;
        UpdateCard();
    }

    public void RemovePreyFromBoard()
    {
        if (tableSpot)
        {
            tableSpot.RemoveFromSpot();
        }
        Destroy(gameObject);
    }

    public void ChangeSlime(bool state)
    {
        slime.SetActive(state);
    }

    /// <summary>
    /// Says its line for that pred, or else one of its generic lines at random.
    /// </summary>
    public void TriggerDialogue(Pred pred)
    {
        foreach (PredDialogue predDialogue in prey.predDialogues)
        {
            if (predDialogue.pred == pred)
            {
                Speak(predDialogue.Dialogue);
                return;
            }
        }
        if (prey.genericDialogues.Count > 0)
        {
            Speak(prey.genericDialogues[Random.Range(0, prey.genericDialogues.Count)]);
        }
    }

    void Speak(string text)
    {
        balloonText.text = text;
        ballon.SetActive(true);
        Invoke("HideBalloon", 5f);
    }

    void HideBalloon()
    {
        ballon.SetActive(false);
    }

    #region LogicDragAndDrop
    bool CanBeMoved()
    {
        return !displayOnly && drag.dragEnabled && !PlayManager.instance.IsInputLocked();
    }

    private void OnMouseDrag()
    {
        if (!CanBeMoved())
        {
            return;
        }
        VisualPred pred = PlayManager.instance.GetNearestSeatedPred(transform.position);
        if (pred == closestPred)
        {
            return;
        }
        if (closestPred)
        {
            closestPred.OnHooverPred(false);
        }
        closestPred = pred;
        if (closestPred)
        {
            closestPred.OnHooverPred(true, size);
        }
    }

    /// <summary>
    /// Dropped on a seated pred with room, the prey leaves the table and is hidden inside it;
    /// otherwise it goes back to its spot.
    /// </summary>
    private void OnMouseUp()
    {
        if (!CanBeMoved())
        {
            return;
        }
        if (closestPred)
        {
            closestPred.OnHooverPred(false);
            closestPred = null;
        }
        VisualPred pred = PlayManager.instance.GetNearestSeatedPred(transform.position);
        if (pred && pred.CanEat(size))
        {
            tableSpot.RemoveFromSpot();
            tableSpot = null;
            gameObject.SetActive(false);
            pred.Consume(this);
            return;
        }
        tableSpot.AssignSpot(gameObject);
    }
    #endregion
}
