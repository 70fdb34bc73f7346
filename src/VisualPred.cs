/*
 * Drives one card object that shows either a predator card or a special card, and runs its
 * gameplay: swallowing prey, digesting them, levelling up, and being played from the hand by drag
 * and drop. SetCard loads the card and its bonus fields, and UpdateCard then redraws the UI from
 * them. GetCapacity, GetDigestivePower and GetPredCost each add the base value, modifiers, level
 * bonuses and player effects, and then clamp the result. The list of swallowed prey is shared
 * state that capacity, health bars, digestion and escape checks all read. On mouse release the
 * card levels up a matching seated predator, takes a seat, hits a special's target, or goes back
 * to its hand spot, paying energy through the PlayManager singleton first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Security.Cryptography;
using TMPro;
using System;
using System.Dynamic;
using System.Linq;
public class VisualPred : MonoBehaviour
{
    /// <summary>
    /// After SetCard, exactly one of pred and special holds the card and the other is null. The
    /// stat getters and UpdateCapacity read pred without a null check, so they only give results
    /// for a predator card.
    /// </summary>
    [SerializeField] Pred pred;
    [SerializeField] Special special;

    [Header("UI")]
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] TextMeshProUGUI cardName;
    [SerializeField] TextMeshProUGUI cardLevelText;
    [SerializeField] TextMeshProUGUI description;
    [SerializeField] TextMeshProUGUI specialDescription;
    [SerializeField] TextMeshProUGUI cost;
    [SerializeField] TextMeshProUGUI capacity;
    [SerializeField] Image capacityImage;
    [SerializeField] GameObject capacityBackground;
    [SerializeField] TextMeshProUGUI digestion;
    [SerializeField] TextMeshProUGUI balloonText;
    [SerializeField] TextMeshProUGUI message;
    [SerializeField] GameObject ballon;
    [SerializeField] GameObject bar;
    [SerializeField] GameObject digestionContainer;
    /// <summary>
    /// Health bars are matched to preyInside by index. Bars past the prey count are hidden, and
    /// prey past the bar count get no bar.
    /// </summary>
    [SerializeField] List<HealthBar> healthBars;
    [SerializeField] GameObject darkness;
    [SerializeField] GameObject glow;
    public Drag drag;
    public bool displayOnly = false;
    /// <summary>
    /// These caps are raised by the player's IncreasedCap effect amount before the stat getters
    /// clamp to them.
    /// </summary>
    const int MAX_DIGESTION = 20;
    const int MAX_CAPACITY = 20;

    /// <summary>
    /// seatedSpot is set when the card is seated and is used to find adjacent cards for digestion
    /// bonuses. handSpot is where the card goes back when a play is refused or has no target.
    /// </summary>
    CardSpot seatedSpot;
    List<VisualPrey> preyInside;
    CardSpot handSpot;
    /// <summary>
    /// Levels run from 1 to 3. LevelUp stops at 3, and the rule lookup and stat getters add level2
    /// bonuses from level 2 on and level3 bonuses at level 3.
    /// </summary>
    int currentLevel = 1;
    /// <summary>
    /// The seated predator that glows as the level-up target while this card is dragged. It is null
    /// when no valid target is near.
    /// </summary>
    VisualPred closestPred;
    bool seated = false;

    /// <summary>
    /// Modifiers summed by the stat getters. The additional fields collect gifts, specials and
    /// per-digestion gains. The favorite fields are non-zero only for the player's favorite pred,
    /// and the inventory fields come from player effects. Cost fields are stored negated so that
    /// adding them lowers the price.
    /// </summary>
    int additionalDigestion = 0;
    int additionalCapacity = 0;
    int costModifier = 0;
    int favoriteDigestion = 0;
    int favoriteCapacity = 0;
    int favoriteCost = 0;
    int inventoryDigestion = 0;
    int inventoryCapacity = 0;
    int inventoryFavoriteCostReduction = 0;
    int inventoryFavoriteDigestion = 0;
    int inventoryFavoriteCapacity = 0;
    /// <summary>
    /// SetCard resets this to zero for a predator card. Any positive value lets the werewolf rule
    /// fire at the end of DigestPreyInside.
    /// </summary>
    int totalAmountOfPreyDigested = 0;
    /// <summary>
    /// When non-null, this list replaces the rules of every level. OverrideRulesByRandom sets it.
    /// </summary>
    List<PredRules> overridedRules;

    /// <summary>
    /// Loads a new card into this object. For a predator it resets the digestion counter and
    /// reloads the favorite and inventory bonuses from PlayerData; for a special it only swaps the
    /// card reference. currentLevel, additionalCapacity, additionalDigestion, costModifier and
    /// overridedRules are not reset here, so a predator changed in place keeps them. The method
    /// ends by turning dragging off and redrawing the card.
    /// </summary>
    public void SetCard(Card newCard)
    {

        if (newCard.cardType == CardType.PRED)
        {
            pred = newCard as Pred;
            special = null;
            totalAmountOfPreyDigested = 0;
            // The favorite is matched by reference to the same Pred asset. Cost values are negated
            // so that GetPredCost can add them: a favoriteCost of 2 is stored as -2.
            if (PlayerData.instance != null && pred == PlayerData.instance.favoritePred)
            {
                favoriteDigestion = pred.favoriteDigestion;
                favoriteCapacity = pred.favoriteCapacity;
                favoriteCost = -pred.favoriteCost;
                inventoryFavoriteCostReduction = -PlayerData.instance.GetEffectTypeAmount(EffectType.CostDiscountFavoritePred);
                inventoryFavoriteDigestion = PlayerData.instance.GetEffectTypeAmount(EffectType.DigestionFavoritePred);
                inventoryFavoriteCapacity = PlayerData.instance.GetEffectTypeAmount(EffectType.CapacityFavoritePred);
            }
            else
            {
                favoriteDigestion = favoriteCapacity = favoriteCost = inventoryFavoriteCostReduction = inventoryFavoriteDigestion = inventoryFavoriteCapacity = 0;
            }
            // Without a PlayerData instance, the inventory bonuses keep the values they had
            // before.
            if (PlayerData.instance != null)
            {
                inventoryCapacity = PlayerData.instance.GetEffectTypeAmount(EffectType.ExtraCapacity);
                inventoryDigestion = PlayerData.instance.GetEffectTypeAmount(EffectType.ExtraDigestion);
            }
            specialDescription.gameObject.SetActive(false);
        }
        else
        {
            special = newCard as Special;
            pred = null;
        }
        glow.SetActive(false);
        // The prey list is created only once, so it survives a later SetCard, such as the werewolf
        // change at the end of DigestPreyInside.
        if (preyInside == null)
        {
            preyInside = new List<VisualPrey>();
        }
        if (drag == null)
        {
            drag = gameObject.GetComponent<Drag>();
        }
        drag.dragEnabled = false;
        UpdateCard();
    }

    /// <summary>
    /// Only levels 1 and 2 can advance, so a card stops at level 3. Points from seated preds with
    /// level-up rules are granted before the level changes. The card is then redrawn and
    /// PlayManager.RefreshPredsWithDelay is called.
    /// </summary>
    public void LevelUp()
    {
        if (currentLevel > 2)
        {
            return;
        }
        this.ApplyLevelUpRules();
        this.currentLevel += 1;
        this.UpdateCard();
        PlayManager.instance.RefreshPredsWithDelay();
    }

    public Pred GetPred()
    {
        return this.pred;
    }

    public Special GetSpecial()
    {
        return this.special;
    }

    /// <summary>
    /// Returns the predator when one is set, otherwise the special. Before SetCard, both are null.
    /// </summary>
    public Card GetCard()
    {
        if (pred != null)
        {
            return this.pred;
        }
        return this.special;
    }

    /// <summary>
    /// Only the cost label changes here, because a special's cost depends on how many seated preds
    /// have ReduceSpecialCost.
    /// </summary>
    public void RefreshSpecials()
    {
        if (special == null)
        {
            return;
        }
        cost.text = GetSpecialCost().ToString();
    }

    /// <summary>
    /// Redraws every label for the current card type; any open speech balloon is closed first. For
    /// a pred, the description comes from the active rule list, and the divider bar shows only when
    /// that text is non-empty; capacity, digestion and health bars are refreshed too. For a
    /// special, the stat widgets are hidden and the darkness overlay is shown. The checks use
    /// Unity's object truthiness, so a destroyed asset counts as absent.
    /// </summary>
    public void UpdateCard()
    {
        HideBalloon();
        if (pred)
        {
            this.spriteRenderer.sprite = pred.defaultImage;
            this.spriteRenderer.color = Color.white;
            this.cardName.text = pred.cardName;
            this.cardLevelText.text = "LEVEL " + this.currentLevel;
            string descriptionText = Descriptions.GetDescriptionPred(GetCurrentRules());
            this.description.text = descriptionText;
            this.cost.text = GetPredCost().ToString();
            this.capacityBackground.SetActive(true);
            this.capacityImage.gameObject.SetActive(true);
            this.digestionContainer.SetActive(true);
            this.digestion.gameObject.SetActive(true);
            this.capacity.gameObject.SetActive(true);
            this.description.gameObject.SetActive(true);
            bar.SetActive(!String.IsNullOrEmpty(descriptionText));
            this.UpdateCapacity();
            this.UpdateDigestivePower();
            darkness.SetActive(false);
        }
        if (special)
        {
            this.spriteRenderer.sprite = special.sprite;
            this.cardName.text = special.cardName;
            this.cardLevelText.text = "";
            this.specialDescription.text = Descriptions.GetDescriptionSpecial(special.rules);
            this.specialDescription.gameObject.SetActive(true);
            this.cost.text = GetSpecialCost().ToString();
            this.capacityBackground.SetActive(false);
            this.capacityBackground.gameObject.SetActive(false);
            this.digestionContainer.SetActive(false);
            this.digestion.gameObject.SetActive(false);
            this.capacity.gameObject.SetActive(false);
            this.description.gameObject.SetActive(false);
            bar.SetActive(false);
            darkness.SetActive(true);
            this.UpdateHPBars();
        }
    }

    /// <summary>
    /// Picks rules in this order: the override list, then the current level's list if it has at
    /// least one rule, then the base rules. For example, at level 3 with an empty level3 list,
    /// pred.rules is returned, not level2's list.
    /// </summary>
    List<PredRules> GetCurrentRules()
    {
        if (overridedRules != null)
        {
            return overridedRules;
        }
        switch (currentLevel)
        {
            case 2:
                if (pred.level2.rules != null && pred.level2.rules.Count > 0)
                {
                    return pred.level2.rules;
                }
                break;
            case 3:
                if (pred.level3.rules != null && pred.level3.rules.Count > 0)
                {
                    return pred.level3.rules;
                }
                break;
            default:
                break;
        }
        return pred.rules;
    }

    public void Glow(bool state)
    {
        this.glow.SetActive(state);
    }

    /// <summary>
    /// Shows the text in the balloon and uses Unity's Invoke to schedule HideBalloon five seconds
    /// later.
    /// </summary>
    public void Speak(string text)
    {
        this.balloonText.text = text;
        this.ballon.SetActive(true);
        this.balloonText.gameObject.SetActive(true);
        Invoke("HideBalloon", 5f);
    }

    void HideBalloon()
    {
        this.ballon.SetActive(false);
        this.balloonText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes "used/capacity" and fills the capacity image by their ratio. For example, prey of
    /// total size 3 in capacity 6 shows "3/6" with a fill of 0.5. The full image is shown whenever
    /// the total prey size is above zero, and the health bars are redrawn.
    /// </summary>
    void UpdateCapacity()
    {
        int sizeOfPrey = GetSizeOfPrey();
        int capacity = GetCapacity();

        this.capacity.text = sizeOfPrey + "/" + capacity;
        float percentage = (float)sizeOfPrey / capacity;
        this.capacityImage.fillAmount = percentage;
        spriteRenderer.sprite = sizeOfPrey > 0 ? pred.fullImage : pred.defaultImage;
        UpdateHPBars();
    }

    public void UpdateDigestivePower()
    {
        this.digestion.text = GetDigestivePower().ToString();
    }

    /// <summary>
    /// Adds the base capacity, gift and digestion gains, and favorite and inventory bonuses, then
    /// the level bonuses. It clamps to MAX_CAPACITY plus the player's IncreasedCap amount. For
    /// example, base 5 plus 1 additional at level 3 with bonuses of 2 and 3 gives 11, which is
    /// under the cap of 20. There is no lower bound.
    /// </summary>
    public int GetCapacity()
    {
        int total = pred.capacity + additionalCapacity + favoriteCapacity + inventoryCapacity + inventoryFavoriteCapacity;
        if (this.currentLevel > 1)
        {
            total += pred.level2.additionalCapacity;
        }
        if (this.currentLevel > 2)
        {
            total += pred.level3.additionalCapacity;
        }
        int playerIncreasedCaps = 0;
        if (PlayerData.instance != null)
        {
            playerIncreasedCaps = PlayerData.instance.GetEffectTypeAmount(EffectType.IncreasedCap);
        }
        int maxCap = MAX_CAPACITY + playerIncreasedCaps;
        if (total > maxCap)
        {
            total = maxCap;
        }
        return total;
    }

    /// <summary>
    /// Bar i shows preyInside[i]. With 2 prey and 4 bars, bars 0 and 1 are shown and bars 2 and 3
    /// are hidden.
    /// </summary>
    void UpdateHPBars()
    {
        int preysInside = this.preyInside.Count;
        int i = 0;
        foreach (HealthBar healthBar in healthBars)
        {
            if (i + 1 <= preysInside)
            {
                healthBar.UpdateHP(this.preyInside[i]);
                healthBar.gameObject.SetActive(true);
            }
            else
            {
                healthBar.gameObject.SetActive(false);
            }
            i++;
        }
    }

    /// <summary>
    /// True when a prey of this size would push the total past capacity. A total exactly equal to
    /// capacity still fits.
    /// </summary>
    bool IsPredFull(int size)
    {
        return GetSizeOfPrey() + size > GetCapacity();
    }

    private bool IsPredSeated()
    {
        return seated;
    }
    public bool GetRule(PredRules rule)
    {
        return GetCurrentRules().Contains(rule);
    }

    /// <summary>
    /// Sums GetCurrentSize over every swallowed prey, so the result is 0 when the pred is empty.
    /// </summary>
    int GetSizeOfPrey()
    {
        int total = 0;
        foreach (VisualPrey prey in preyInside)
        {
            total += prey.GetCurrentSize();
        }
        return total;
    }

    /// <summary>
    /// Hover preview while a prey of the given size is dragged over the card. It works only on
    /// seated, interactive preds with room for that size. The pov image shows while hovering;
    /// otherwise the full or default image is restored by prey count. When the pred is too full,
    /// the sprite is left as it is.
    /// </summary>
    public void OnHooverPred(bool isHoovering, int size = 0)
    {
        if (displayOnly)
        { return; }
        if (!IsPredSeated())
        {
            return;
        }

        if (IsPredFull(size))
        {
            return;
        }
        this.spriteRenderer.sprite = isHoovering ? this.pred.povImage : preyInside.Count > 0 ? this.pred.fullImage : this.pred.defaultImage;
    }

    /// <summary>
    /// When the pred has RemovesRulesFromConsumedPrey, prey.RemoveRules is called before the prey
    /// is stored. This method does not check capacity; CanEat is the separate test for that.
    /// </summary>
    public void Consume(VisualPrey prey)
    {
        if (GetRule(PredRules.RemovesRulesFromConsumedPrey))
        {
            prey.RemoveRules();
        }
        this.preyInside.Add(prey);
        SoundManager.instance.PlaySound(this.pred.swallowNoises);
        prey.drag.ChangeTransparecy(false);
        this.UpdateCapacity();
    }

    /// <summary>
    /// Sums the base power and modifiers, then adds bonuses from occupied adjacent spots whose card
    /// has a Gives1, Gives2 or Gives3 digestion rule. These stack, so a neighbour with both the 1
    /// and 3 rules adds 4. Level bonuses come next, then a clamp to MAX_DIGESTION plus the player's
    /// IncreasedCap amount. An unseated card gets no neighbour bonus. For example, base 3 with one
    /// Gives2 neighbour gives 5.
    /// </summary>
    int GetDigestivePower()
    {
        int total = pred.digestivePower + additionalDigestion + favoriteDigestion + inventoryDigestion + inventoryFavoriteDigestion;
        int additionals = 0;

        if (seatedSpot)
        {
            foreach (CardSpot spot in seatedSpot.GetAdyacentSpots())
            {
                if (!spot.IsThisSpotEmpty())
                {
                    VisualPred card = spot.GetCard().GetComponent<VisualPred>();
                    if (card.GetRule(PredRules.Gives1DigestionToAdyecentPreds))
                    {
                        additionals += 1;
                    }
                    if (card.GetRule(PredRules.Gives2DigestionToAdyecentPreds))
                    {
                        additionals += 2;
                    }
                    if (card.GetRule(PredRules.Gives3DigestionToAdyecentPreds))
                    {
                        additionals += 3;
                    }
                }

            }

        }
        total += additionals;

        if (this.currentLevel > 1)
        {
            total += pred.level2.additionalDigestion;
        }
        if (this.currentLevel > 2)
        {
            total += pred.level3.additionalDigestion;
        }

        int playerMaxDigestion = 0;
        if (PlayerData.instance != null)
        {
            playerMaxDigestion = PlayerData.instance.GetEffectTypeAmount(EffectType.IncreasedCap);
        }

        if (total > MAX_DIGESTION + playerMaxDigestion)
        {
            total = MAX_DIGESTION + playerMaxDigestion;
        }

        return total;
    }

    /// <summary>
    /// Adds costModifier and the two negated favorite discounts to the base cost, with a floor of
    /// zero. For example, cost 3 with -2 and -2 gives -1, which becomes 0.
    /// </summary>
    int GetPredCost()
    {
        int total = pred.cost;
        total += costModifier + favoriteCost + inventoryFavoriteCostReduction;
        if (total < 0)
        {
            total = 0;
        }
        return total;
    }
    /// <summary>
    /// Lowers the cost by one for each seated pred with ReduceSpecialCost, with a floor of zero.
    /// For example, cost 2 with three such preds gives 0. Without a PlayManager, the base cost is
    /// used.
    /// </summary>
    int GetSpecialCost()
    {
        int total = special.cost;
        if (PlayManager.instance != null)
        {
            total -= PlayManager.instance.SeatedPredsWithThisRule(PredRules.ReduceSpecialCost).Count;
        }

        if (total < 0)
        {
            total = 0;
        }
        return total;
    }

    /// <summary>
    /// One digestion pass, in this order: roll for insta-digestion, choose the power, roll for
    /// indigestion (which ends the whole pass), digest each prey and apply its point and stat
    /// effects, play the sound and dialogue, remove digested prey, and finally check the removal
    /// and werewolf rules. Digested prey are gathered in a separate list and removed after the
    /// loop, because preyInside cannot change while foreach walks it.
    /// </summary>
    public void DigestPreyInside(int overrideDigestionPower = 0)
    {
        List<VisualPrey> preyToDigest = new List<VisualPrey>();
        var ignoreAcidResistance = GetRule(PredRules.IgnoreAcidResistance);
        // Range's integer max is exclusive, so the roll is 1 to 100 and succeeds when it is at
        // most the summed chance. For example, a chance of 30 succeeds on rolls 1 to 30. A chance
        // of 0 never fires, and 100 or more always does.
        int instaDigestionChance = UnityEngine.Random.Range(1, 101);
        bool isInstaDigestion = false;
        int globalChance = 0;
        globalChance += PlayerData.instance.GetEffectTypeAmount(EffectType.GlobalInstaDigestChance);
        if (GetRule(PredRules.InstaDigestion10Chance))
        {
            globalChance += 10;
        }
        if (GetRule(PredRules.InstaDigestion20Chance))
        {
            globalChance += 20;
        }
        if (GetRule(PredRules.InstaDigestion30Chance))
        {
            globalChance += 30;
        }
        isInstaDigestion = instaDigestionChance <= globalChance;
        if (isInstaDigestion)
        {
            overrideDigestionPower = 9999;
        }
        // A zero argument means "use the normal power", so zero power cannot be asked for.
        // Insta-digestion's 9999 replaces any override passed in.
        int digestionPower = overrideDigestionPower == 0 ? GetDigestivePower() : overrideDigestionPower;


        int amountProcessed = 0;

        //Handle Indigestion
        bool hasIndigestion = false;
        // Each prey with Indigestion25 rolls 0 to 99 and triggers below 25. The first trigger
        // stops the search.
        foreach (VisualPrey prey in preyInside)
        {
            if (prey.GetRule(PreyRules.Indigestion25))
            {
                int chance = UnityEngine.Random.Range(0, 100);
                if (chance < 25)
                {
                    hasIndigestion = true;
                    break;
                }
            }
        }
        // Any power of at least 999, including insta-digestion's 9999, bypasses indigestion. On
        // indigestion, no prey is digested and no stats change.
        if (hasIndigestion && digestionPower < 999)
        {
            DisplayMessage("Indigestion!");
            SoundManager.instance.PlaySound(this.pred.digestionNoises);
            return;
        }

        if (isInstaDigestion)
        {
            DisplayMessage("Insta-Digestion");
        }

        foreach (VisualPrey prey in preyInside)
        {

            int currentDigestionPower = digestionPower;
            // FoxMelter doubles the power for this prey only. For example, 6 becomes 12 and 9999
            // becomes 19998.
            if (GetRule(PredRules.FoxMelter) && prey.IsFox())
            {
                currentDigestionPower *= 2;
            }
            prey.Digest(currentDigestionPower, ignoreAcidResistance);
            if (prey.IsDigested())
            {
                preyToDigest.Add(prey);
                int points = prey.GetPoints();
                // Points are negated before they are doubled, so a pred with both rules gives -2
                // times the prey's points.
                if (GetRule(PredRules.NegativePoints))
                {
                    points *= -1;
                }
                if (GetRule(PredRules.GiveTwiceThePoints))
                {
                    points *= 2;
                }
                PlayManager.instance.GainPoints(points);
                if (prey.GetRule(PreyRules.AllOtherCopiesAreWorth1More))
                {
                    PlayManager.instance.copiesForExtraExp++;
                    PlayManager.instance.RefreshUIPreyInTable();
                }
                if (prey.GetRule(PreyRules.Gives1EnergyOnDigestion))
                {
                    PlayManager.instance.GainTemporaryEnergy(1);
                }
                if (prey.IsFox())
                {
                    PlayManager.instance.foxgirlsDigested++;
                    PlayManager.instance.RefreshUIPreyInTable();
                }
                // Stat gains go into the modifiers at once, but digestionPower was fixed before
                // the loop, so later prey in this same pass are not affected.
                if (GetRule(PredRules.GainsCapacityPerPreyDigested) || GetRule(PredRules.GainsCapacityAndDigestionPerPreyDigested))
                {
                    additionalCapacity++;
                    UpdateCapacity();
                }
                if (GetRule(PredRules.GainsDigestionPerPreyDigested) || GetRule(PredRules.GainsCapacityAndDigestionPerPreyDigested))
                {
                    ChangeDigestivePower(1);
                }
                //Rules from Prey
                if (prey.GetRule(PreyRules.Gives1CapacityOnDigestion) || prey.GetRule(PreyRules.Gives1DigestionAndCapacityOnDigestion))
                {
                    additionalCapacity++;
                    UpdateCapacity();
                }
                if (prey.GetRule(PreyRules.Gives1DigestionOnDigestion) || prey.GetRule(PreyRules.Gives1DigestionAndCapacityOnDigestion))
                {
                    ChangeDigestivePower(1);
                }
                if (prey.GetRule(PreyRules.Removes1DigestionOnDigestion))
                {
                    ChangeDigestivePower(-1);
                }
                // amountProcessed counts the prey digested in this pass, and each step adds the
                // running count to the total. For example, 3 digested prey add 1 + 2 + 3 = 6.
                amountProcessed++;
                totalAmountOfPreyDigested += amountProcessed;
            }
        }
        if (amountProcessed > 0)
        {
            ProcessDialogue(preyToDigest);
            // The roll is 0 to 99, so values below 30 play the burp, a 30% chance.
            int chance = UnityEngine.Random.Range(0, 100);
            if (chance < 30)
            {
                SoundManager.instance.PlaySound(this.pred.burp);
            }
            else
            {
                SoundManager.instance.PlaySound(this.pred.digestionNoises);
            }
            // The redraw charges gained equal the number of prey digested in this pass.
            if (GetRule(PredRules.GainRedrawWhenDigestPrey))
            {
                PlayManager.instance.ChangeHandRedrawCharges(amountProcessed);
            }
            if (GetRule(PredRules.GainRedrawPreyWhenDigestPrey))
            {
                PlayManager.instance.ChangePreyRedrawCharges(amountProcessed);
            }
        }
        else
        {
            SoundManager.instance.PlaySound(this.pred.digestionNoises);
        }
        // A digested prey with RemovePredFromPlay queues this pred through
        // PlayManager.AddPredForRemoval after every digested prey has left the list and been
        // destroyed.
        bool removePredFromPlay = false;
        foreach (VisualPrey preyToRemove in preyToDigest)
        {
            if (preyToRemove.GetRule(PreyRules.RemovePredFromPlay))
            {
                removePredFromPlay = true;
            }
            preyInside.Remove(preyToRemove);
            Destroy(preyToRemove.gameObject);
        }
        UpdateCapacity();
        if (GetSizeOfPrey() == 0)
        {
            spriteRenderer.sprite = pred.defaultImage;
        }
        if (removePredFromPlay)
        {
            PlayManager.instance.AddPredForRemoval(this);
        }
        // SetCard keeps the current preyInside list and level, so any prey left inside stay in the
        // new card.
        if (totalAmountOfPreyDigested > 0 && GetRule(PredRules.TransformIntoWerewolfAfterDigesting))
        {
            SetCard(PlayManager.instance.werewolf);
        }
    }

    /// <summary>
    /// Shows the message for one second through Invoke.
    /// </summary>
    public void DisplayMessage(string messageText)
    {
        message.text = messageText;
        message.gameObject.SetActive(true);
        Invoke("HideMessage", 1f);
    }
    void HideMessage()
    {
        message.gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawns the gift particle at the card. Range(0, 16) then picks one of outcomes 0 to 15, each
    /// with a 1 in 16 chance, so the default branch is never reached. Outcomes 6 to 14 pair +1 to
    /// +3 digestion with +1 to +3 capacity, and 15 gives +10 digestion. The clamps in the stat
    /// getters still apply.
    /// </summary>
    public void GetGift()
    {
        GameObject particle = (GameObject.Instantiate(PlayManager.instance.gift));
        particle.transform.position = this.transform.position;
        switch (UnityEngine.Random.Range(0, 16))
        {
            case 0:
                this.ChangeDigestivePower(1);
                break;
            case 1:
                this.ChangeDigestivePower(2);
                break;
            case 2:
                this.ChangeDigestivePower(3);
                break;
            case 3:
                this.ChangeCapacity(1);
                break;
            case 4:
                this.ChangeCapacity(2);
                break;
            case 5:
                this.ChangeCapacity(3);
                break;
            case 6:
                this.ChangeDigestivePower(1);
                this.ChangeCapacity(1);
                break;
            case 7:
                this.ChangeDigestivePower(2);
                this.ChangeCapacity(1);
                break;
            case 8:
                this.ChangeDigestivePower(3);
                this.ChangeCapacity(1);
                break;
            case 9:
                this.ChangeDigestivePower(1);
                this.ChangeCapacity(2);
                break;
            case 10:
                this.ChangeDigestivePower(2);
                this.ChangeCapacity(2);
                break;
            case 11:
                this.ChangeDigestivePower(3);
                this.ChangeCapacity(2);
                break;
            case 12:
                this.ChangeDigestivePower(1);
                this.ChangeCapacity(3);
                break;
            case 13:
                this.ChangeDigestivePower(2);
                this.ChangeCapacity(3);
                break;
            case 14:
                this.ChangeDigestivePower(3);
                this.ChangeCapacity(3);
                break;
            case 15:
                this.ChangeDigestivePower(10);
                break;
            default:
                this.ChangeDigestivePower(1);
                break;
        }
    }

    /// <summary>
    /// Destroys every swallowed prey object without digesting it, so no points or rule effects
    /// apply. A new list replaces the old one after the loop, so the foreach is not disturbed.
    /// </summary>
    public void ReleasePreyInside()
    {
        foreach (VisualPrey visualPrey in this.preyInside)
        {
            Destroy(visualPrey.gameObject);
        }
        this.preyInside = new List<VisualPrey>();
        this.UpdateCapacity();
        SoundManager.instance.PlaySound(this.pred.digestionNoises);
        if (this.GetSizeOfPrey() == 0)
        {
            spriteRenderer.sprite = pred.defaultImage;
        }
    }

    /// <summary>
    /// Uses the first digested prey, in digestion order, that has a line specific to this pred;
    /// each prey takes its first matching entry. Otherwise, if there are generic lines, a random
    /// one is spoken when Range(0, 100) is at most 50, which is 51 of the 100 values.
    /// </summary>
    public void ProcessDialogue(List<VisualPrey> digestedPrey)
    {

        string dialogue = "";
        foreach (VisualPrey prey in digestedPrey)
        {
            foreach (PreyDialogue preyDialogue in pred.preyDialogues)
            {
                if (prey.GetPrey() == preyDialogue.prey)
                {
                    dialogue = preyDialogue.Dialogue;
                    break;
                }
            }
            if (dialogue != "")
            {
                break;
            }
        }
        if (dialogue != "")
        {
            this.Speak(dialogue);
        }
        else
        {
            if (pred.genericDialogues.Count > 0 && UnityEngine.Random.Range(0, 100) <= 50)
            {
                dialogue = pred.genericDialogues[UnityEngine.Random.Range(0, pred.genericDialogues.Count)];
                this.Speak(dialogue);
            }
        }
    }

    /// <summary>
    /// True when the new total fits within capacity. For example, with size 4 inside and capacity
    /// 6, a size 2 prey fits and a size 3 prey does not.
    /// </summary>
    public bool CanEat(int size)
    {
        int capacity = this.GetCapacity();
        int sizeOfPrey = this.GetSizeOfPrey();
        int newSize = sizeOfPrey + size;
        if (newSize > capacity)
        {
            return false;
        }
        return true;
    }

    public void AssignCardSpot(CardSpot spot)
    {
        this.handSpot = spot;
    }

    public int NumberOfPreyInside()
    {
        return preyInside.Count;
    }

    public List<VisualPrey> GetPreyInside()
    {
        return preyInside;
    }

    /// <summary>
    /// Acts only on prey that are inside. The prey's GameObject is not destroyed.
    /// </summary>
    public void RemovePrey(VisualPrey prey)
    {
        if (preyInside.Contains(prey))
        {
            preyInside.Remove(prey);
            UpdateCapacity();
            UpdateHPBars();
        }
    }

    /// <summary>
    /// Replaces all rules with exactly one rule. Range(1, 14) gives 1 to 13, and each value has its
    /// own case, so default is never reached. GetCurrentRules checks the override first, so it
    /// applies at every level; the description text changes on the next UpdateCard.
    /// </summary>
    public void OverrideRulesByRandom()
    {
        this.overridedRules = new List<PredRules>();


        switch (UnityEngine.Random.Range(1, 14))
        {
            case 1:
                this.overridedRules.Add(PredRules.CantBeRemoved);
                break;
            case 2:
                this.overridedRules.Add(PredRules.GainsCapacityAndDigestionPerPreyDigested);
                break;
            case 3:
                this.overridedRules.Add(PredRules.GainsCapacityPerPreyDigested);
                break;
            case 4:
                this.overridedRules.Add(PredRules.GainsDigestionPerPreyDigested);
                break;
            case 5:
                this.overridedRules.Add(PredRules.GiveTwiceThePoints);
                break;
            case 6:
                this.overridedRules.Add(PredRules.WontRegurgitate);
                break;
            case 7:
                this.overridedRules.Add(PredRules.Gives1DigestionToAdyecentPreds);
                break;
            case 8:
                this.overridedRules.Add(PredRules.Gives3DigestionToAdyecentPreds);
                break;
            case 9:
                this.overridedRules.Add(PredRules.IgnoreAcidResistance);
                break;
            case 10:
                this.overridedRules.Add(PredRules.RemovesRulesFromConsumedPrey);
                break;
            case 11:
                this.overridedRules.Add(PredRules.PointsPerPreyInside5);
                break;
            case 12:
                this.overridedRules.Add(PredRules.GainPreyRedrawEachTurn);
                break;
            case 13:
                this.overridedRules.Add(PredRules.TFRandomPrey);
                break;
            default:
                this.overridedRules.Add(PredRules.CantBeRemoved);
                break;
        }
    }

    /// <summary>
    /// The argument is added to additionalCapacity, not assigned, so a negative value lowers
    /// capacity.
    /// </summary>
    public void ChangeCapacity(int newCapacity)
    {
        this.additionalCapacity += newCapacity;
        this.UpdateCapacity();
    }

    public void ChangeDigestivePower(int newPower)
    {
        this.additionalDigestion += newPower;
        this.UpdateDigestivePower();
    }

    /// <summary>
    /// Returns the prey that escape this turn without taking them out of preyInside.
    /// WontRegurgitate gives an empty list. Each prey rolls 0 to 100 inclusive, so EscapeChance20
    /// escapes on 21 of 101 values and EscapeChance50 on 51 of 101. Only the first matching rule in
    /// the else-if chain counts. EscapesIfAlone needs this prey to be the only one inside;
    /// EscapesIfHasCompany needs at least two prey.
    /// </summary>
    public List<VisualPrey> EscapingPrey()
    {

        List<VisualPrey> escaping = new List<VisualPrey>();
        if (GetRule(PredRules.WontRegurgitate))
        {
            return escaping;
        }

        foreach (VisualPrey prey in preyInside)
        {
            int chance = UnityEngine.Random.Range(0, 101);
            if (prey.GetRule(PreyRules.EscapeChance20))
            {
                if (chance <= 20)
                {
                    escaping.Add(prey);
                }
            }
            else if (prey.GetRule(PreyRules.EscapeChance50))
            {
                if (chance <= 50)
                {
                    escaping.Add(prey);
                }
            }
            else if (prey.GetRule(PreyRules.EscapesIfAlone))
            {
                if (preyInside.Count < 2)
                {
                    escaping.Add(prey);
                }
            }
            else if (prey.GetRule(PreyRules.EscapesIfHasCompany))
            {
                if (preyInside.Count > 1)
                {
                    escaping.Add(prey);
                }
            }
        }
        return escaping;
    }
    /// <summary>
    /// Sends the release to the handler for the card type. Display-only cards ignore input.
    /// </summary>
    private void OnMouseUp()
    {
        if (displayOnly)
        { return; }

        if (pred)
        {
            OnMouseUpPred();
        }
        if (special)
        {
            OnMouseUpSpecial();
        }


    }



    #region LogicDragAndDrop
    /// <summary>
    /// Seated preds ignore releases. A glowing level-up target wins over an empty seat. In that
    /// case energy is paid, the card leaves its hand spot, the target levels up, the hand refills
    /// and this object is destroyed. Otherwise, a nearby seat takes the card, and seatedSpot is set
    /// so neighbour bonuses work. With neither a target nor a seat, the card goes back to its hand
    /// spot.
    /// </summary>
    void OnMouseUpPred()
    {
        if (this.seated)
        {
            return;
        }
        CardSpot spot = PlayManager.instance.GetNearestSeat(transform.position);
        bool canIPlayThis = PlayManager.instance.CanIPlayThis(GetPredCost());
        if (this.closestPred)
        {
            if (!canIPlayThis)
            {
                PlayManager.instance.NotEnoughEnergyAlert();
                this.handSpot.AssignSpot(gameObject);
                this.closestPred.Glow(false);
                return;
            }
            PlayManager.instance.PayEnergy(GetPredCost());
            this.handSpot.RemoveFromSpot();
            this.closestPred.LevelUp();
            this.closestPred.Glow(false);
            PlayManager.instance.FillHand();
            Destroy(this.gameObject);
            return;
        }
        if (spot)
        {
            if (!canIPlayThis)
            {
                PlayManager.instance.NotEnoughEnergyAlert();
                this.handSpot.AssignSpot(gameObject);
                return;
            }
            this.seated = true;
            this.handSpot.RemoveFromSpot();
            spot.AssignSpot(gameObject);
            this.seatedSpot = spot;
            PlayManager.instance.SeatPred(this);
            // Energy is paid after SeatPred, with the cost read again through GetPredCost.
            PlayManager.instance.PayEnergy(GetPredCost());
            PlayManager.instance.FillHand();
            return;
        }
        this.handSpot.AssignSpot(gameObject);
    }

    /// <summary>
    /// Each seated pred with GivesPointsWhenLevelUp1, 2 or 3 grants 10, 20 or 30 points each time
    /// this card levels up. For example, two preds with the first rule and one with the third give
    /// 20 + 30 = 50.
    /// </summary>
    void ApplyLevelUpRules()
    {
        List<VisualPred> predsWith = PlayManager.instance.SeatedPredsWithThisRule(PredRules.GivesPointsWhenLevelUp1);
        if (predsWith.Count > 0)
        {
            PlayManager.instance.GainPoints(predsWith.Count * 10);
        }

        predsWith = PlayManager.instance.SeatedPredsWithThisRule(PredRules.GivesPointsWhenLevelUp2);
        if (predsWith.Count > 0)
        {
            PlayManager.instance.GainPoints(predsWith.Count * 20);
        }

        predsWith = PlayManager.instance.SeatedPredsWithThisRule(PredRules.GivesPointsWhenLevelUp3);
        if (predsWith.Count > 0)
        {
            PlayManager.instance.GainPoints(predsWith.Count * 30);
        }

    }

    /// <summary>
    /// While an unseated pred is dragged, this tracks the nearest seated pred and glows it only
    /// when it is the same Pred asset below level 3. The early return when the target is unchanged
    /// avoids turning the glow off and on every frame. Moving away from all seated preds clears the
    /// glow.
    /// </summary>
    private void OnMouseDrag()
    {
        if (displayOnly)
        { return; }
        if (special)
        {
            return;
        }
        if (this.seated)
        {
            return;
        }
        VisualPred nearestPred = PlayManager.instance.GetNearestSeatedPred(transform.position);
        if (nearestPred == null)
        {
            if (this.closestPred != null)
            {
                this.closestPred.Glow(false);
            }
            this.closestPred = null;
            return;
        }
        if (nearestPred == this.closestPred)
        {
            return;
        }
        if (this.closestPred)
        {
            this.closestPred.Glow(false);
        }
        // The Pred assets are compared by reference. A different pred, or one already at level 3,
        // gives no target.
        if (this.pred == nearestPred.pred && nearestPred.currentLevel < 3)
        {
            this.closestPred = nearestPred;
            this.closestPred.Glow(true);
        }
        else
        {
            this.closestPred = null;
        }
    }
    #endregion
    private void OnMouseDown()
    {
        if (displayOnly)
        { return; }
        if (special)
        {
            return;
        }
        this.glow.SetActive(false);
    }


    /// <summary>
    /// Tries targets by the special's target type in order: a seated pred for none or anyCard, then
    /// a prey for prey or anyCard, then the field. On success it pays, leaves the hand spot,
    /// applies SpecialEffects, refills the hand and destroys this object. anyCard with no pred
    /// nearby falls through to the prey check. Each failed check shows NotAValidTarget and sends
    /// the card back to its hand spot.
    /// </summary>
    void OnMouseUpSpecial()
    {
        if (special.target == SpecialTarget.none || special.target == SpecialTarget.anyCard)
        {
            VisualPred closestSeatedPred = PlayManager.instance.GetNearestSeatedPred(transform.position);
            if (closestSeatedPred)
            {
                int cost = GetSpecialCost();
                bool didIHaveEnough = PlayManager.instance.CanIPlayThis(cost);
                if (!didIHaveEnough)
                {
                    PlayManager.instance.NotEnoughEnergyAlert();
                    this.handSpot.AssignSpot(gameObject);
                    return;
                }
                PlayManager.instance.PayEnergy(cost);
                this.handSpot.RemoveFromSpot();
                SpecialEffects.ApplyEffectsToPred(closestSeatedPred, special.rules);
                PlayManager.instance.FillHand();
                Destroy(gameObject);
                return;
            }
            if (special.target != SpecialTarget.anyCard)
            {
                PlayManager.instance.NotAValidTarget();
                this.handSpot.AssignSpot(gameObject);
            }
        }
        if (special.target == SpecialTarget.prey || special.target == SpecialTarget.anyCard)
        {
            VisualPrey prey = PlayManager.instance.GetNearestPrey(transform.position);
            if (prey)
            {

                if (!PlayManager.instance.CanIPlayThis(GetSpecialCost()))
                {
                    PlayManager.instance.NotEnoughEnergyAlert();
                    this.handSpot.AssignSpot(gameObject);
                    return;
                }
                PlayManager.instance.PayEnergy(GetSpecialCost());
                this.handSpot.RemoveFromSpot();
                SpecialEffects.ApplyEffectsToPrey(prey, special.rules);
                PlayManager.instance.FillHand();
                Destroy(gameObject);
                return;
            }
            else
            {
                PlayManager.instance.NotAValidTarget();
                this.handSpot.AssignSpot(gameObject);
            }
        }
        if (special.target == SpecialTarget.field)
        {
            if (PlayManager.instance.GetFieldTarget(transform))
            {
                if (!PlayManager.instance.CanIPlayThis(GetSpecialCost()))
                {
                    PlayManager.instance.NotEnoughEnergyAlert();
                    this.handSpot.AssignSpot(gameObject);
                    return;
                }
                PlayManager.instance.PayEnergy(GetSpecialCost());
                this.handSpot.RemoveFromSpot();
                SpecialEffects.ApplyEffectsToTheField(special.rules);
                PlayManager.instance.FillHand();
                Destroy(this.gameObject);
                return;
            }
            else
            {
                PlayManager.instance.NotAValidTarget();
                this.handSpot.AssignSpot(gameObject);
            }
        }

    }

    /// <summary>
    /// Clears the gift, cost and favorite modifiers. Inventory bonuses, level, override rules and
    /// swallowed prey are left unchanged, and the UI is not redrawn here.
    /// </summary>
    public void ResetCard()
    {
        this.additionalCapacity = 0;
        this.additionalDigestion = 0;
        this.costModifier = 0;
        this.favoriteCost = 0;
        this.favoriteCapacity = 0;
        this.favoriteDigestion = 0;
    }



}
