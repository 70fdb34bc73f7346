/*
 * Checks single game rules in isolation. A test starts a game through the TestBase shortcuts and
 * places cards, either built in code or loaded from assets, into hand and table slots. It then
 * drives turns with drag and click commands and compares shown texts, or private piles read
 * through Field, with expected values. Chance-based outcomes are pinned by seeding
 * UnityEngine.Random before the turn ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The rules under the jobs: digestion, descriptions, draws, boosters, caps and item effects.
public class RuleTests : TestBase
{
    /// <summary>
    /// An empty or comma-only string gives an empty list because of RemoveEmptyEntries, and any
    /// entry that names no value of T makes Enum.Parse throw.
    /// </summary>
    static List<T> Rules<T>(string names) where T : struct =>
        names.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<T>).ToList();

    static Pred MakePred(int power, int capacity, string rules)
    {
        Pred pred = ScriptableObject.CreateInstance<Pred>();
        pred.cardName = "Test";
        pred.cost = 0;
        pred.digestivePower = power;
        pred.capacity = capacity;
        pred.rules = Rules<PredRules>(rules);
        return pred;
    }

    /// A data prey by name, or else a mouse-like prey with that one rule.
    static Prey MakePrey(string name)
    {
        // A name with no Prey asset is parsed as a single PreyRules value. "Indigestion25" thus
        // gives a 2 HP, 5 exp prey with that rule, while a name that is neither an asset nor a
        // rule throws.
        if (Load<Prey>("Prey/" + name) is Prey data) return data;
        Prey prey = ScriptableObject.CreateInstance<Prey>();
        prey.cardName = name;
        prey.health = 2;
        prey.exp = 5;
        prey.rules = Rules<PreyRules>(name);
        return prey;
    }

    /// Points, then the seated pred's name, capacity, digestion and the HP of the prey inside it.
    static string State()
    {
        // Gives a string such as "Points: 0 Test 2/10 3 [4]", or "Points: 5 empty" when Seat0
        // holds no pred.
        VisualPred pred = Find("Seat0").GetComponent<VisualPred>();
        if (!pred) return Text("points") + " empty";
        string hp = string.Join(",", pred.GetPreyInside().Select(p => p.GetCurrentHP()));
        return $"{Text("points")} {TextOf(pred.gameObject, "cardName")} {TextOf(pred.gameObject, "capacity")} {TextOf(pred.gameObject, "digestion")} [{hp}]";
    }

    /// <summary>
    /// Each pred has power 3 and capacity 10. Against a Deer, IgnoreAcidResistance leaves 3 HP
    /// instead of 4, because its resistance of 1 no longer cuts the damage. GiveTwiceThePoints
    /// turns a Mouse's 5 points into 10, and NegativePoints makes that -10.
    /// </summary>
    [Theory]
    [InlineData("", "Deer", 1, "Points: 0 Test 2/10 3 [4]")]
    [InlineData("IgnoreAcidResistance", "Deer", 1, "Points: 0 Test 2/10 3 [3]")]
    [InlineData("InstaDigestion10Chance,InstaDigestion20Chance,InstaDigestion30Chance", "Deer", 6, "Points: 15 Test 0/10 3 []")]
    [InlineData("", "Indigestion25", 35, "Points: 0 Test 1/10 3 [2]")]
    [InlineData("", "Indigestion25", 5, "Points: 5 Test 0/10 3 []")]
    [InlineData("", "Fox", 1, "Points: 0 Test 1/10 3 [1]")]
    [InlineData("FoxMelter", "Fox", 1, "Points: 10 Test 0/10 3 []")]
    [InlineData("GiveTwiceThePoints", "Mouse", 1, "Points: 10 Test 0/10 3 []")]
    [InlineData("NegativePoints,GiveTwiceThePoints", "Mouse", 1, "Points: -10 Test 0/10 3 []")]
    [InlineData("GainsCapacityAndDigestionPerPreyDigested", "Mouse", 1, "Points: 5 Test 0/11 4 []")]
    [InlineData("", "Removes1DigestionOnDigestion", 1, "Points: 5 Test 0/10 2 []")]
    [InlineData("", "RemovePredFromPlay", 1, "Points: 5 empty")]
    [InlineData("TransformIntoWerewolfAfterDigesting", "Mouse", 1, "Points: 5 Werewolf 0/6 5 []")]
    public void DigestionAtTheEndOfTurn(string predRules, string prey, int seed, string state)
    {
        Quick(0);
        Hand(0, MakePred(3, 10, predRules));
        Table(0, MakePrey(prey));
        Run("drag Hand0 Seat0", "drag Table0 Seat0");
        // The seed is set after the drags, just before EndTurn. Seeds 35 and 5 give the two
        // outcomes of Indigestion25: the prey survives at 2 HP, or it is digested for 5 points.
        UnityEngine.Random.InitState(seed);
        Run("click EndTurn");
        Assert.Equal(state, State());
    }

    [Theory]
    [InlineData("Preds/Bear", "description", "+1 Point per Prey inside each turn\n-1 Cost for Special Cards")]
    [InlineData("Werewolf", "description", "Each prey digested gives twice the Points")]
    [InlineData("Special/TummyRub", "specialDescription", "+2 points per prey inside target pred\nTarget pred has +1 Digestion Power")]
    [InlineData("Special/Eviction", "specialDescription", "Remove Target Card from the field")]
    [InlineData("Prey/Deer", "description", "Takes 2 capacity\nResist Digestion by 1")]
    [InlineData("Prey/Boar", "description", "Resist Digestion by 2\n+1 Digestion when digested")]
    [InlineData("Prey/Mouse", "description", "")]
    public void CardsDescribeTheirRules(string path, string field, string text)
    {
        Quick(0);
        Card card = Load<Card>(path);
        // Prey are shown in a table slot and other cards in hand, and specials show their text in
        // specialDescription.
        GameObject shown = card is Prey prey ? Table(0, prey).gameObject : Hand(0, card).gameObject;
        Assert.Equal(text, TextOf(shown, field));
    }

    [Fact]
    public void TheDealCarriesEveryRuleAndTheShopEveryEffect()
    {
        Quick(0);
        // The dealt piles plus the werewolf must together use every PredRules value across base,
        // level 2 and level 3 rules. Except leaves exactly the values that no card or item uses.
        List<Card> cards = new[] { "predDeck", "predDiscard", "preyDeck", "preyDiscard" }.SelectMany(pile => Field<List<Card>>(Deck, pile)).ToList();
        List<Pred> preds = cards.OfType<Pred>().Append(PlayManager.instance.werewolf).ToList();
        Assert.Empty(Enum.GetValues<PredRules>().Except(preds.SelectMany(p => p.rules.Concat(p.level2.rules).Concat(p.level3.rules))));
        Assert.All(preds, p => Assert.True(p.level2.additionalCapacity > 0 && p.level2.additionalDigestion > 0 && p.level3.additionalCapacity > 0 && p.level3.additionalDigestion > 0));
        Assert.Empty(Enum.GetValues<PreyRules>().Except(cards.OfType<Prey>().SelectMany(p => p.rules)));
        Assert.Empty(Enum.GetValues<SpecialRules>().Except(cards.OfType<Special>().SelectMany(s => s.rules)));
        Assert.Empty(Enum.GetValues<EffectType>().Except(Resources.LoadAll<ItemData>("Items").Select(i => i.effectType)));
    }

    [Theory]
    [InlineData(Modes.Quickplay, false, 99)]
    [InlineData(Modes.Campaign, false, 10)]
    [InlineData(Modes.Campaign, true, 25)]
    public void PredPileRunsDryOnlyOutsideQuickplay(Modes mode, bool spareDeck, int draws)
    {
        if (mode == Modes.Quickplay) Quick(0);
        else Campaign(0, spareDeck ? new[] { "SpareDeck" } : new string[0]);
        if (mode != Modes.Quickplay) Run("click Play");
        // Pred draws are counted until one fails, capped at 99. Quickplay reaches the cap, a
        // Campaign deck yields 10, or 25 with SpareDeck, and the player's deck stays at 15 cards.
        for (int i = 0; i < 12; i++) Assert.NotNull(Deck.DrawPreyCard().GetPrey());
        int n = 0;
        while (n < 99 && Deck.DrawPredCard()) n++;
        Assert.Equal(draws, n);
        if (mode != Modes.Quickplay) Assert.Equal(15, Data.GetDeck().Count);
    }

    [Fact]
    public void HandRedrawPutsItsCardsBackInThePileOnce()
    {
        Quick(1);
        List<Card> pile = Field<List<Card>>(Deck, "predDeck"), discard = Field<List<Card>>(Deck, "predDiscard");
        // Sorting by name compares the piles as a multiset, so the redraw must return each hand
        // card once, losing and duplicating none.
        List<Card> cards = pile.Concat(discard).OrderBy(c => c.name).ToList();
        Run("click RedrawHand");
        Assert.Equal(cards, pile.Concat(discard).OrderBy(c => c.name));
    }

    [Fact]
    public void TransformTurnsOnlyTheTablePreyIntoFood()
    {
        Quick(0);
        List<CardSpot> spots = Field<List<CardSpot>>(Deck, "tableSpots");
        // Emptying every spot from index 3 on leaves three table prey. TFRandomPrey(2) then turns
        // exactly two of them into food, and 99 turns all three without filling the emptied spots.
        for (int i = 3; i < spots.Count; i++) Deck.RemovePreyFromSpot(spots[i]);
        Deck.TFRandomPrey(2);
        Assert.Equal(2, Deck.GetPreyInTable().Count(p => p.GetPrey() == PlayManager.instance.foodCard));
        Deck.TFRandomPrey(99);
        Assert.All(Deck.GetPreyInTable(), p => Assert.Equal(PlayManager.instance.foodCard, p.GetPrey()));
        Assert.Equal(3, Deck.GetPreyInTable().Count);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BoostersHoldThreeCardsEvenFromEmptyPools(bool emptyPools)
    {
        Start(3, "click Campaign");
        BoosterHub hub = BoosterHub.instance;
        if (emptyPools)
        {
            // With both pools cleared, each booster still holds three cards, all named Wolf or
            // TummyRub.
            Field<List<Pred>>(hub, "allPreds").Clear();
            Field<List<Special>>(hub, "allSpecials").Clear();
        }
        for (int set = 0; set < 3; set++)
        {
            Run("click Reroll");
            foreach (SealedBooster booster in Field<List<SealedBooster>>(hub, "sealedBoosters"))
            {
                List<Card> cards = Field<List<Card>>(booster, "boosterCards");
                Assert.Equal(3, cards.Count);
                Assert.All(cards, c => Assert.True(emptyPools ? c.name is "Wolf" or "TummyRub" : c));
            }
        }
    }

    [Theory]
    [InlineData(new int[0], 20)]
    [InlineData(new[] { 2 }, 22)]
    [InlineData(new[] { 1, 2 }, 23)]
    public void CapsRiseByTheIncreasedCapAmounts(int[] amounts, int cap)
    {
        // The base cap is 20, and IncreasedCap amounts add to it: 2 gives 22, and 1 plus 2 gives
        // 23. A 30/30 pred then shows capacity 0/22 and digestion 22.
        Quick(0, "LuckyCharm");
        foreach (int amount in amounts)
        {
            ItemData item = ScriptableObject.CreateInstance<ItemData>();
            item.effectType = EffectType.IncreasedCap;
            item.amount = amount;
            Data.GainItem(item);
        }
        Assert.Equal(cap - 20, Data.GetEffectTypeAmount(EffectType.IncreasedCap));
        VisualPred pred = Hand(0, MakePred(30, 30, ""));
        Assert.Equal($"0/{cap}", TextOf(pred.gameObject, "capacity"));
        Assert.Equal(cap.ToString(), TextOf(pred.gameObject, "digestion"));
    }
}
