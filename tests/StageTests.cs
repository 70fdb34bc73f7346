/*
 * Drives a quickplay stage in MainScene through TestBase's scripted commands (drag, click, hover,
 * inspect, wait) and checks the results through named scene objects and their label texts. Each
 * test begins with Quick, which seeds the random generator with 1, so the deal repeats from run to
 * run. Tests then overwrite chosen hand and table spots with Hand and Table to get exact cards.
 * They call "wait 0" before asserting that a used card is gone or that a card is back home.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// A stage in MainScene: the deal, seats, feeding, specials, turns, inspector, mouse, sound and display parts.
public class StageTests : TestBase
{
    /// <summary>
    /// Unity objects convert to bool, so Card(...) &amp;&amp; ... passes only when both spots hold
    /// live components.
    /// </summary>
    static VisualPred Card(string spot) => Find(spot).GetComponent<VisualPred>();

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DealFillsHandAndTableFavoriteFirst(bool fanClub)
    {
        // The favorite click count is 10 either way; only the FanClub item changes how many Wolf
        // cards lead the hand.
        Quick(10, fanClub ? new[] { "FanClub" } : new string[0]);
        int favorites = fanClub ? 2 : 1;
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(Card("Hand" + i) && Find("Table" + i).GetComponent<VisualPrey>()));
        Assert.All(Enumerable.Range(0, favorites), i => Assert.Equal("Wolf", Card("Hand" + i).GetPred().name));
        // Worked example: without FanClub, favorites is 1 and the label must read "Cards left:
        // 62"; with it, favorites is 2 and the label must read "Cards left: 63".
        Assert.Equal("Cards left: " + (61 + favorites), Text("cardsLeft"));
    }

    [Fact]
    public void SeatingPaysEnergyAndACopyLevelsUp()
    {
        Quick(1, "FanClub");
        VisualPred bear = Card("Hand0"), copy = Card("Hand1");
        Run("drag Hand0 Seat0");
        Assert.Equal(bear.gameObject, Find("Seat0"));
        Assert.Equal("Energy: 1", Text("energy"));
        Assert.NotEqual(bear.gameObject, Find("Hand0"));
        // Drop is used because the alert would not survive the frames that Run lets pass; with 1
        // energy left, the second card cannot be paid for.
        Drop("Hand1", "Seat2");
        Assert.Equal("Not enough energy!", Text("alert"));
        // After EndTurn the unpaid copy is still in Hand1, and Seat2 still holds its empty spot
        // object.
        Run("click EndTurn");
        Assert.Equal(copy.gameObject, Find("Hand1"));
        Assert.Equal("Seat2", Find("Seat2").name);
        // Dropping the copy onto the seated card raises that card to LEVEL 2 and destroys the
        // copy's object, so the stored reference converts to false.
        Run("drag Hand1 Seat0");
        Assert.Equal("LEVEL 2", TextOf(bear.gameObject, "cardLevelText"));
        Assert.Equal("Energy: 1", Text("energy"));
        Assert.False(copy);
    }

    [Fact]
    public void FeedingFitsThePredOrThePreyGoesBack()
    {
        Quick(9);
        Run("drag Hand0 Seat0");
        VisualPrey deer = Table(0, "Deer"), mouse = Table(1, "Mouse");
        // The mouse fits the seated pred, so it is listed inside Seat0 and capacity reads 1/2.
        Run("drag Table1 Seat0");
        Assert.Equal("Table1", Find("Table1").name);
        Assert.Equal(new[] { mouse }, Card("Seat0").GetPreyInside());
        Assert.Equal("1/2", TextOf(Find("Seat0"), "capacity"));
        // The deer does not fit, so the same object returns to Table0 and capacity stays 1/2.
        Run("drag Table0 Seat0");
        Assert.Equal(deer.gameObject, Find("Table0"));
        Assert.Equal("1/2", TextOf(Find("Seat0"), "capacity"));
    }

    /// <summary>
    /// Each row gives the special, where it is dropped, the cost shown while Hand0 is seated, the
    /// energy left afterwards, and the text that proves the effect. Eviction shows cost 1 and
    /// leaves 0 energy; the other rows show cost 0 and leave 1.
    /// </summary>
    [Theory]
    [InlineData("TummyRub", "Seat0", "0", 1, "3")]
    [InlineData("ShrinkRay", "Table0", "0", 1, "Doesn't take any space")]
    [InlineData("Eviction", "Seat0", "1", 0, "Seat0")]
    [InlineData("Eviction", "Table0", "1", 0, "Table0")]
    [InlineData("FreshHerd", "Field", "0", 1, "Redraw Prey (2)")]
    public void SpecialOnEachTargetCostsLessBesideBear(string special, string target, string cost, int energy, string effect)
    {
        Quick(1);
        Run("drag Hand0 Seat0");
        Table(0, "Mouse");
        VisualPred card = Hand(1, Load<Special>("Special/" + special));
        Assert.Equal(cost, TextOf(card.gameObject, "cost"));
        Drop("Hand1", target);
        // An empty alert shows that the drop onto this target was accepted.
        Assert.Equal("", Text("alert"));
        Run("wait 0");
        Assert.False(card);
        Assert.Equal("Energy: " + energy, Text("energy"));
        // Each special is checked by the text its effect changes; for Eviction, only the target's
        // object name is compared.
        Assert.Equal(effect, special switch
        {
            "TummyRub" => TextOf(Find("Seat0"), "digestion"),
            "ShrinkRay" => TextOf(Find("Table0"), "description"),
            "FreshHerd" => Text("RedrawPrey"),
            _ => Find(target).name,
        });
    }

    [Fact]
    public void EndTurnDigestsReleasesScoresAndRefills()
    {
        Quick(1);
        Run("drag Hand0 Seat0");
        VisualPrey boar = Table(1, "Boar"), rabbit = Table(2, "Rabbit");
        Table(0, "Mouse");
        Run("drag Table0 Seat0", "drag Table1 Seat0", "drag Table2 Seat0");
        // Reseeding just before EndTurn fixes the random draws at turn end, so the kept boar, the
        // rabbit released to Table0 and "Points: 6" repeat on every run.
        UnityEngine.Random.InitState(1);
        Run("click EndTurn");
        Assert.Equal(new[] { boar }, Card("Seat0").GetPreyInside());
        Assert.Equal(rabbit.gameObject, Find("Table0"));
        Assert.Equal("Points: 6", Text("points"));
        Assert.Equal("Energy: 3", Text("energy"));
        Assert.Equal("Turn 2/10", Text("turn"));
        Assert.All(Enumerable.Range(0, 5), i => Assert.True(Card("Hand" + i) && Find("Table" + i).GetComponent<VisualPrey>()));
        // Each redraw button works once per turn: the first click replaces the object in the first
        // spot and shows (0), and the second click leaves that spot unchanged.
        foreach (string kind in new[] { "Hand", "Prey" })
        {
            GameObject before = Find(kind == "Hand" ? "Hand0" : "Table0");
            Run("click Redraw" + kind);
            Assert.Equal($"Redraw {kind} (0)", Text("Redraw" + kind));
            GameObject after = Find(kind == "Hand" ? "Hand0" : "Table0");
            Assert.NotEqual(before, after);
            Run("click Redraw" + kind);
            Assert.Equal(after, Find(kind == "Hand" ? "Hand0" : "Table0"));
        }
    }

    /// <summary>
    /// Counts root objects whose VisualPrey is marked displayOnly, the copies the inspector lays
    /// out for its current page.
    /// </summary>
    static int Copies() => SceneManager.GetActiveScene().GetRootGameObjects().Count(g => g.GetComponent<VisualPrey>() is VisualPrey p && p.displayOnly);

    [Fact]
    public void InspectorPagesPreyInsideFourAtATime()
    {
        Quick(1);
        Run("drag Hand0 Seat0");
        for (int i = 0; i < 5; i++) Table(i, "Mouse");
        // Five prey inside give two pages: four copies on the first page and one on the second.
        Run("drag Table0 Seat0", "drag Table1 Seat0", "drag Table2 Seat0", "drag Table3 Seat0", "drag Table4 Seat0", "inspect Seat0");
        AudioSource noises = Find("InternalNoises").GetComponent<AudioSource>();
        Assert.True(noises.isPlaying);
        Assert.Equal("Total Prey Inside: 5", Text("AmountOfPrey"));
        Assert.Null(Find("EndTurn"));
        Assert.Equal(4, Copies());
        Assert.Null(Find("Prev"));
        Run("click Next");
        Assert.Equal(1, Copies());
        Assert.Null(Find("Next"));
        Run("click Prev");
        Assert.Equal(4, Copies());
        Run("click Close");
        Assert.Equal(0, Copies());
        Assert.Null(Find("CardInspector"));
        Assert.NotNull(Find("EndTurn"));
        Assert.False(noises.isPlaying);
    }

    [Fact]
    public void HoverGrowsOneCardAndDragTurnsItSeeThrough()
    {
        Quick(0);
        GameObject card = Find("Hand0"), other = Find("Hand1");
        Vector3 home = card.transform.position;
        Run("hover Hand0");
        // Hover scales the card to 1.1, and a second card's OnMouseOver leaves that card at 1
        // while the first one is hovered.
        Assert.Equal(1.1f, card.transform.localScale.x, 3);
        other.SendMessage("OnMouseOver");
        Assert.Equal(1f, other.transform.localScale.x);
        Run("wait 0");
        Assert.Equal(1f, card.transform.localScale.x);
        Assert.Null(PlayManager.instance.hooveringCard);
        // The mouse starts on the card before OnMouseDown, so after OnMouseDrag the card sits
        // exactly at the mouse position.
        Input.mousePosition = card.transform.position;
        card.SendMessage("OnMouseDown");
        Input.mousePosition = new Vector3(0, -5);
        card.SendMessage("OnMouseDrag");
        Assert.Equal(Input.mousePosition, card.transform.position);
        Assert.Equal(0.5f, Child(card, "Canvas").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0.5f, card.GetComponent<SpriteRenderer>().color.a);
        card.SendMessage("OnMouseUp");
        Assert.Equal(1f, card.GetComponent<SpriteRenderer>().color.a);
        // After release and the frames of "wait 0", the card is within 0.02 of its starting
        // position.
        Run("wait 0");
        Assert.True(Vector3.Distance(home, card.transform.position) < 0.02f);
    }

    [Fact]
    public void SoundManagerTakesItsThreeSourcesInTurn()
    {
        Quick(0);
        Pred wolf = Load<Pred>("Preds/Wolf");
        // The assertion expects Source0 to Source2 to hold clips named Rumble, Gurgle and Burp
        // after these five calls, one of which passes null.
        foreach (AudioClip clip in new[] { wolf.swallowNoises, null, wolf.digestionNoises, wolf.burp, wolf.internalsounds })
        {
            SoundManager.instance.PlaySound(clip);
        }
        Assert.Equal(new[] { "Rumble", "Gurgle", "Burp" }, Enumerable.Range(0, 3).Select(i => Find("Source" + i).GetComponent<AudioSource>().clip.name));
    }

    [Fact]
    public void DisplayPartsFillTheirCards()
    {
        Start(1);
        Assert.Equal("Wolf", TextOf(Find("DisplayPred"), "cardName"));
        Assert.Equal("HP 2/2", TextOf(Find("DisplayPrey"), "hp"));
        Quick(1, "LuckyCharm");
        Assert.Equal("One more try after a lost stage", TextOf(Find("Lucky Charm"), "Description"));
        Assert.Null(Find("Double Pack"));
        VisualPred pred = Object.Instantiate(Card("Hand0"));
        VisualBooster booster = new GameObject("Booster").AddComponent<VisualBooster>();
        // VisualBooster's card field is private, so reflection points it at a copied VisualPred
        // before SetBooster writes the special's name into that card.
        booster.GetType().GetField("card", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(booster, pred);
        booster.SetBooster(Load<Special>("Special/ShrinkRay"));
        Assert.Equal("Shrink Ray", TextOf(pred.gameObject, "cardName"));
        // The gift object exists half a second after GetGift and is gone after "wait 0".
        Card("Hand0").GetGift();
        Engine.RunSeconds(0.5f);
        Assert.NotNull(Find("Gift(Clone)"));
        Run("wait 0");
        Assert.Null(Find("Gift(Clone)"));
    }
}
