/*
 * Drives the game's scenes as a player would. Each test reaches a screen through the menu or the
 * TestBase shortcuts, sends commands such as "click Name", "click #id" and "wait 0" through Run,
 * and compares shown texts and the shared Data state with expected values. Many checks assert that
 * Find gives null for buttons and cards that should be gone. Wherever a test loads a scene itself,
 * it runs "wait 0" before reading that scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// The menu, boosters, stage selection, shop, card removal and end screen, as a player clicks them.
public class FlowTests : TestBase
{
    /// <summary>
    /// The number of Favorite clicks sets the favorite pred: one click gives Bear, three give
    /// Crocodile and eleven give none, and that choice carries into Data. Quickplay goes straight
    /// to MainScene, while Campaign and Infinite open BoosterHub first.
    /// </summary>
    [Theory]
    [InlineData("Quickplay", "MainScene", Modes.Quickplay, 1, "Bear")]
    [InlineData("Campaign", "BoosterHub", Modes.Campaign, 3, "Crocodile")]
    [InlineData("Infinite", "BoosterHub", Modes.Infinite, 11, "none")]
    public void MenuStartsTheModeWithTheFavorite(string button, string scene, Modes mode, int clicks, string favorite)
    {
        Start(1, Enumerable.Repeat("click Favorite", clicks).ToArray());
        Assert.Equal("Favorite Pred: " + favorite, Text("FavoriteText"));
        Run("click " + button);
        Assert.Equal(scene, Scene);
        Assert.Equal(mode, Data.Mode);
        Assert.Equal(favorite, Data.favoritePred ? Data.favoritePred.cardName : "none");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BoostersOpenAcceptCancelAndReroll(bool doublePack)
    {
        Start(1, "click Campaign");
        if (doublePack) Data.GainItem(Load<ItemData>("Items/DoublePack"));
        // With Double Pack every accepted card is added twice, so each deck size below doubles: 15
        // becomes 30 after five boosters and 18 becomes 36 after the extra one.
        int copies = doublePack ? 2 : 1;
        Assert.Equal("Pick a Booster! (1/5)", Text("CallToAction"));
        Run("click Booster0");
        Assert.Null(Find("Booster0"));
        Run("click Cancel");
        Assert.Null(Find("Accept"));
        // One reroll leaves the label at (2), and two more remove the button, so one round allows
        // three rerolls.
        Run("click Reroll");
        Assert.Equal("Re-Roll Boosters (2)", Text("Reroll"));
        Run("click Reroll", "click Reroll");
        Assert.Null(Find("Reroll"));
        Run("click Booster1");
        List<Card> shown = Enumerable.Range(0, 3).Select(i => Find("OpenedCard" + i).GetComponent<VisualPred>().GetCard()).ToList();
        Run("click Accept");
        // Order is checked too: shown cards A, B, C must give A, B, C, or A, A, B, B, C, C with
        // Double Pack.
        Assert.Equal(shown.SelectMany(c => Enumerable.Repeat(c, copies)), Data.GetDeck());
        Assert.Equal("Pick a Booster! (2/5)", Text("CallToAction"));
        for (int i = 0; i < 4; i++) Run("click Booster2", "click Accept");
        Assert.Equal("StageSelection", Scene);
        Assert.Equal(15 * copies, Data.GetDeck().Count);
        // Reopening BoosterHub after the first round offers a single booster, labelled (1/1).
        SceneManager.LoadScene("BoosterHub");
        Run("wait 0");
        Assert.Equal("Pick a Booster! (1/1)", Text("CallToAction"));
        Run("click Booster0", "click Accept");
        Assert.Equal("StageSelection", Scene);
        Assert.Equal(18 * copies, Data.GetDeck().Count);
    }

    /// <summary>
    /// Without a favorite the goals run 100, 200, 500 and on up to 8000. One Favorite click, which
    /// gives Bear, raises each by a quarter, so 100 becomes 125 and 8000 becomes 10000. Each goal
    /// is checked before and after reloading StageSelection, and then IncreaseStage moves on to the
    /// next.
    /// </summary>
    [Theory]
    [InlineData(0, new[] { 100, 200, 500, 1000, 2000, 4000, 8000 })]
    [InlineData(1, new[] { 125, 250, 625, 1250, 2500, 5000, 10000 })]
    public void StageGoalsThenPlay(int favoriteClicks, int[] goals)
    {
        Start(1, Enumerable.Repeat("click Favorite", favoriteClicks).ToArray());
        Run("click Campaign");
        for (int i = 0; i < 5; i++) Run("click Booster0", "click Accept");
        Assert.Null(Find("Shop"));
        foreach (int goal in goals)
        {
            Assert.Equal("Goal: " + goal, Text("Goal"));
            Assert.Equal(goal, Data.stageGoal);
            SceneManager.LoadScene("StageSelection");
            Run("wait 0");
            Assert.Equal("Goal: " + goal, Text("Goal"));
            Data.IncreaseStage();
            SceneManager.LoadScene("StageSelection");
            Run("wait 0");
        }
        Run("click Play");
        Assert.Equal("MainScene", Scene);
    }

    /// <summary>
    /// Only active rows count, so a bought item yields null afterwards, as does a name that is not
    /// on sale.
    /// </summary>
    static GameObject ShopItem(string name) => Find("ShopItems").transform.Cast<Transform>()
        .Select(t => t.gameObject).FirstOrDefault(g => g.activeSelf && TextOf(g, "ItemName") == name);

    [Fact]
    public void ShopSellsRefusesAndRefreshes()
    {
        // From 120 tickets, Double Pack takes 90 and leaves 30, which is too few for Sharp Fangs.
        // A refresh then takes 20 and leaves 10, which is too few for a second refresh.
        Campaign(120);
        Assert.Equal("120", Text("Tickets"));
        Run("click Shop");
        Assert.Equal(6, Find("ShopItems").transform.childCount);
        Run("click #" + Child(ShopItem("Double Pack"), "Buy").GetInstanceID());
        Assert.Equal("30", Text("Tickets"));
        Assert.True(Data.ContainsItem(Load<ItemData>("Items/DoublePack")));
        Assert.Null(ShopItem("Double Pack"));
        Child(ShopItem("Sharp Fangs"), "Buy").GetComponent<UnityEngine.UI.Button>().Press();
        Assert.Equal("Not enough tickets!", Text("Warning"));
        Run("wait 0");
        Assert.Equal("", Text("Warning"));
        Assert.NotNull(ShopItem("Sharp Fangs"));
        Run("click Refresh");
        Assert.Equal(10, Data.GetTickets());
        Assert.Equal(6, Find("ShopItems").transform.childCount);
        Assert.Null(ShopItem("Double Pack"));
        Press("Refresh");
        Assert.Equal("Not enough tickets!", Text("Warning"));
        Assert.Equal("10", Text("Tickets"));
    }

    [Fact]
    public void RemovalPagesTheDeckAndCostsMoreEachTime()
    {
        // The 15-card deck is paged eight cards at a time. Page one shows Card0 to Card7, and page
        // two has no Card7 and its Card6 is deck[14], so it holds deck[8] to deck[14].
        Campaign(100);
        // The counts taken later on this list rely on a removal changing this same list.
        List<Card> deck = Data.GetDeck();
        Run("click Removal");
        Assert.Equal("Remove a card for 20 tickets", Text("RemovalCost"));
        Assert.NotNull(Find("Card7"));
        Assert.Null(Find("Prev"));
        Run("click Next");
        Assert.Null(Find("Card7"));
        Assert.Null(Find("Next"));
        Assert.Equal(deck[14], Find("Card6").GetComponent<VisualPred>().GetCard());
        Run("click Prev");
        Card first = Find("Card0").GetComponent<VisualPred>().GetCard();
        int copies = deck.Count(c => c == first);
        Run("click Card0");
        // Removal costs 20 the first time and 40 the second, so 100 tickets fall to 80 and then to
        // 40. After the first removal, the Removal button gives way to Play.
        Assert.Equal(80, Data.GetTickets());
        Assert.Equal(copies - 1, deck.Count(c => c == first));
        Assert.Equal(14, deck.Count);
        Assert.NotNull(Find("Play"));
        Assert.Null(Find("Removal"));
        SceneManager.LoadScene("StageSelection");
        Run("wait 0", "click Removal");
        Assert.Equal("Remove a card for 40 tickets", Text("RemovalCost"));
        Run("click Card0");
        Assert.Equal(40, Data.GetTickets());
    }

    /// <summary>
    /// Meeting the goal of 100 ends with Continue and 150 tickets. Scoring 99 ends with Restart and
    /// no tickets, except when a Lucky Charm is held and no earlier failure is recorded: then
    /// Continue is offered and alreadyFailedOnce becomes true.
    /// </summary>
    [Theory]
    [InlineData(Modes.Campaign, 100, false, false, "Continue", 150, "1/10")]
    [InlineData(Modes.Infinite, 100, false, false, "Continue", 150, "Reached Stage 1!")]
    [InlineData(Modes.Campaign, 99, false, false, "Restart", 0, "1/10")]
    [InlineData(Modes.Campaign, 99, true, false, "Continue", 0, "1/10")]
    [InlineData(Modes.Infinite, 99, true, true, "Restart", 0, "Reached Stage 1!")]
    [InlineData(Modes.Quickplay, 99, false, false, "Restart", 0, "Gamemode: Quickplay")]
    public void EndScreenAfterTheLastTurn(Modes mode, int points, bool charm, bool failedBefore, string button, int tickets, string modeText)
    {
        if (mode == Modes.Quickplay) Quick(0);
        else
        {
            Start(1, "click " + mode);
            if (charm) Data.GainItem(Load<ItemData>("Items/LuckyCharm"));
            Data.alreadyFailedOnce = failedBefore;
            for (int i = 0; i < 5; i++) Run("click Booster0", "click Accept");
            Run("click Play");
        }
        PlayManager.instance.GainPoints(points);
        for (int i = 0; i < 10; i++) Run("click EndTurn");
        Assert.Equal("Total Points: " + points, Text("pointMessages"));
        Assert.Equal(modeText, Text("gameMode"));
        Assert.Equal(mode == Modes.Quickplay ? "" : "Goal: 100", Text("goalText"));
        Assert.Equal(tickets, Data.GetTickets());
        Assert.Equal(charm, Data.alreadyFailedOnce);
        Assert.Equal(tickets > 0, Find("TicketText") is GameObject t && TextOf(t) == "+" + tickets);
        Assert.Equal(mode != Modes.Quickplay && button == "Restart" ? "Game Over" : null, Find("VictoryText") is GameObject v ? TextOf(v) : null);
        Assert.Null(Find(button == "Continue" ? "Restart" : "Continue"));
        Run("click " + button);
        if (button == "Restart")
        {
            Assert.Equal("MainMenu", Scene);
            return;
        }
        Run("click Booster0", "click Accept");
        // After Continue and one booster pick, a met goal moves on to 200, while a missed one
        // saved by the charm stays at 100.
        Assert.Equal(points >= 100 ? "Goal: 200" : "Goal: 100", Text("Goal"));
    }
}
