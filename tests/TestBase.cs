using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the game at MainMenu and fails a test when the engine logged an exception.
public abstract class TestBase : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stderr = Console.Error;

    protected TestBase() => Console.SetError(log);

    public void Dispose()
    {
        Console.SetError(stderr);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    protected static void Start(int seed, params string[] lines)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Program.Start();
        Run(lines);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Assert.Equal("", Program.Execute(line));
    }

    /// Quickplay after some clicks on Favorite, with items held before the stage starts.
    protected static void Quick(int favoriteClicks, params string[] items)
    {
        Start(1, Enumerable.Repeat("click Favorite", favoriteClicks).ToArray());
        Press("Quickplay");
        foreach (string item in items) Data.GainItem(Load<ItemData>("Items/" + item));
        Run("wait 0");
    }

    /// A Campaign run through its five boosters to StageSelection, with tickets.
    protected static void Campaign(int tickets = 0, params string[] items)
    {
        Start(1, "click Campaign");
        Data.ChangeTickets(tickets);
        foreach (string item in items) Data.GainItem(Load<ItemData>("Items/" + item));
        for (int i = 0; i < 5; i++) Run("click Booster0", "click Accept");
    }

    protected static PlayerData Data => PlayerData.instance;
    protected static string Scene => SceneManager.GetActiveScene().name;
    protected static GameObject Find(string name) => Program.Find(name);
    protected static T Load<T>(string path) where T : UnityEngine.Object => Resources.Load<T>(path);
    protected static DeckManager Deck => Find("DeckManager").GetComponent<DeckManager>();
    protected static void Press(string name) => Find(name).GetComponent<Button>().Press();

    protected static GameObject Child(GameObject go, string name)
    {
        foreach (Transform t in go.transform)
        {
            GameObject found = t.name == name ? t.gameObject : Child(t.gameObject, name);
            if (found) return found;
        }
        return null;
    }

    /// The text of an object, of its button label, or of a named object inside it.
    protected static string Text(string name) => TextOf(Find(name));
    protected static string TextOf(GameObject go, string child = "Label") =>
        (go.GetComponent<TextMeshProUGUI>() ?? Child(go, child).GetComponent<TextMeshProUGUI>()).text;

    protected static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

    /// Puts a card in a spot's card object, draggable, as if it had been dealt there.
    protected static VisualPred Hand(int i, Card card)
    {
        VisualPred v = Find("Hand" + i).GetComponent<VisualPred>();
        v.SetCard(card);
        v.drag.dragEnabled = true;
        return v;
    }

    protected static VisualPrey Table(int i, string prey) => Table(i, Load<Prey>("Prey/" + prey));
    protected static VisualPrey Table(int i, Prey prey)
    {
        VisualPrey v = Find("Table" + i).GetComponent<VisualPrey>();
        v.SetCard(prey);
        v.ForceDragEnabled();
        return v;
    }

    /// Mouse messages of a drag, without the frames after it, to read short-lived alerts.
    protected static void Drop(string from, string to)
    {
        GameObject card = Find(from);
        Input.mousePosition = card.transform.position;
        card.SendMessage("OnMouseDown");
        Input.mousePosition = Find(to).transform.position;
        card.SendMessage("OnMouseDrag");
        card.SendMessage("OnMouseUp");
    }
}
