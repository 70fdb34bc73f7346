// The part of Unity's scene files: builds each scene's objects, wires their serialized fields by name,
// and registers the builders with the engine stand-in.
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public static class Scenes
{
    /// <summary>
    /// Register builds these once, and they are kept across scene loads. Scene builders clone them
    /// or hand them to scripts instead of building new cards.
    /// </summary>
    static VisualPred predPrefab;
    static VisualPrey preyPrefab;
    static ShopItem shopItemPrefab;
    static GameObject giftPrefab;

    /// <summary>
    /// Builds the prefabs once and registers the four scenes.
    /// </summary>
    public static void Register()
    {
        // predPrefab doubles as the done flag. A second Register call returns before building
        // duplicate prefabs or registering the scenes again.
        if (predPrefab) return;
        predPrefab = Prefab(BuildPredCard());
        preyPrefab = Prefab(BuildPreyCard());
        shopItemPrefab = Prefab(BuildShopItem());
        // The gift has no card script. Only its image and a timeToDestroy of 1 are set, by name,
        // through Set.
        giftPrefab = Obj("Gift");
        Image(giftPrefab, "Gift");
        Set(giftPrefab.AddComponent<DestroyAfterAfewSeconds>(), "timeToDestroy", 1f);
        Engine.MakePrefab(giftPrefab);
        // These names are the ones that LoadScene is called with: MainMenu from Program, and
        // BoosterHub and MainScene from MainMenu's buttons.
        SceneManager.RegisterScene("MainMenu", BuildMainMenu);
        SceneManager.RegisterScene("BoosterHub", BuildBoosterHub);
        SceneManager.RegisterScene("StageSelection", BuildStageSelection);
        SceneManager.RegisterScene("MainScene", BuildMainScene);
    }

    #region Helpers
    static T Prefab<T>(T component) where T : Component
    {
        Engine.MakePrefab(component.gameObject);
        // Returns the same component so that callers keep its typed reference.
        return component;
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the x and y below relative to the parent. With no parent, local and
        // world position are the same.
        if (parent) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y);
        // Activation comes last, so an inactive object still has its parent and position.
        // Program's Find and Show skip it until a script turns it on.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Sets a field by name, private [SerializeField] ones included, as scene loading does.
    /// </summary>
    static T Set<T>(T target, string field, object value)
    {
        // The walk climbs from the runtime type through its base types, because GetField with
        // NonPublic doesn't return private fields that a base class declares. Such a field is
        // found on a later pass.
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info == null) continue;
            info.SetValue(target, value);
            return target;
        }
        // A wrong field name throws instead of leaving a field unset, so a renamed field stops the
        // scene build at once.
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text = "", bool active = true)
    {
        TextMeshProUGUI tmp = Obj(name, parent, 0, 0, active).AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    static SpriteRenderer Image(GameObject go, string sprite)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        // This sprite carries only a name, which Program.Show prints in brackets, such as [Card].
        renderer.sprite = new Sprite { name = sprite };
        return renderer;
    }

    /// <summary>
    /// A button whose call is kept as its target and method name, with its label as a child text.
    /// </summary>
    static GameObject Button(string name, GameObject parent, Object target, string method, string label, float x = 0, float y = 0)
    {
        GameObject go = Obj(name, parent, x, y);
        Button button = go.AddComponent<Button>();
        button.target = target;
        button.methodName = method;
        // The child is named "Label", which is the name Label() looks up later.
        Text("Label", go, label);
        return go;
    }

    /// <summary>
    /// Searches direct children only and returns the first match. It returns null when no child
    /// matches, so Label throws on a button without a Label child.
    /// </summary>
    static GameObject Child(Component parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name) return child.gameObject;
        }
        return null;
    }

    static TextMeshProUGUI Label(GameObject button)
    {
        return Child(button.transform, "Label").GetComponent<TextMeshProUGUI>();
    }

    static List<T> Row<T>(int count, System.Func<int, T> make)
    {
        // Select calls make with each index in order. For example, Row(3, f) gives the list f(0),
        // f(1), f(2).
        return Enumerable.Range(0, count).Select(make).ToList();
    }

    /// <summary>
    /// A card that only shows a card: it never takes input.
    /// </summary>
    static VisualPred DisplayCard(string name, GameObject parent, float x, float y) => DisplayCard(predPrefab, name, parent, x, y);

    static T DisplayCard<T>(T prefab, string name, GameObject parent, float x, float y) where T : MonoBehaviour
    {
        // displayOnly is set on the copy only, so the prefab used for playable cards is left
        // unchanged.
        T card = Object.Instantiate(prefab);
        Set(card, "displayOnly", true);
        card.name = name;
        // Passing false keeps x and y relative to the parent, as in Obj.
        card.transform.SetParent(parent.transform, false);
        card.transform.localPosition = new Vector3(x, y);
        return card;
    }

    /// <summary>
    /// A card with its Drag, card script, InspectorComponent, sprite, texts and speech balloon. Drag
    /// comes first so that a card has moved before its card script reads where it is.
    /// </summary>
    static T Card<T>(string name, out GameObject canvas, params string[] texts) where T : MonoBehaviour
    {
        GameObject card = Obj(name);
        Drag drag = card.AddComponent<Drag>();
        // The Card renderer is the first entry of drag.sprites. spriteRenderer below reuses that
        // same renderer, so InspectorComponent's layer change covers it too.
        drag.sprites = new List<SpriteRenderer> { Image(card, "Card") };
        // The canvas is handed out so that BuildPredCard and BuildPreyCard can attach their own
        // pieces to it.
        canvas = Obj("Canvas", card);
        drag.canvas = canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasGroup>();
        T script = card.AddComponent<T>();
        Set(script, "drag", drag);
        // The field chosen depends on the script type, so only one of visualPred or visualPrey is
        // set. Any T other than VisualPred fills visualPrey, and SetValue throws if the types
        // don't fit.
        Set(card.AddComponent<InspectorComponent>(), script is VisualPred ? "visualPred" : "visualPrey", script);
        Set(script, "spriteRenderer", drag.sprites[0]);
        // Each name is both the child's name and the script field it fills. For example, "cost"
        // becomes a child called cost wired to the cost field.
        foreach (string field in texts)
        {
            Set(script, field, Text(field, canvas));
        }
        // The balloon starts inactive, three units above the card's canvas.
        GameObject balloon = Obj("Balloon", canvas, 0, 3, false);
        Set(script, "ballon", balloon);
        Set(script, "balloonText", Text("BalloonText", balloon));
        return script;
    }
    #endregion

    #region Prefabs
    static VisualPred BuildPredCard()
    {
        VisualPred pred = Card<VisualPred>("PredCard", out GameObject canvas, "cardName", "cardLevelText", "description", "specialDescription", "cost", "capacity", "digestion", "message");
        GameObject capacityBackground = Obj("CapacityBackground", canvas);
        Set(pred, "capacityBackground", capacityBackground);
        Set(pred, "capacityImage", Obj("CapacityBar", capacityBackground).AddComponent<Image>());
        Set(pred, "bar", Obj("Bar", canvas));
        Set(pred, "digestionContainer", Obj("DigestionContainer", canvas));
        Set(pred, "darkness", Obj("Darkness", canvas));
        Set(pred, "glow", Obj("Glow", canvas));
        // Five health bars sit side by side at local x 0 to 4, two units below, and all start
        // inactive. HP and Fill are wired inside each bar.
        Set(pred, "healthBars", Row(5, i =>
        {
            GameObject bar = Obj("HealthBar" + i, canvas, i, -2, false);
            HealthBar healthBar = bar.AddComponent<HealthBar>();
            Set(healthBar, "fill", Obj("Fill", bar).AddComponent<Image>());
            Set(healthBar, "hpText", Text("HP", bar));
            return healthBar;
        }));
        return pred;
    }

    static VisualPrey BuildPreyCard()
    {
        VisualPrey prey = Card<VisualPrey>("PreyCard", out GameObject canvas, "cardName", "description", "hp", "points");
        // The slime image starts inactive, so it shows only once a script activates it.
        GameObject slime = Obj("Slime", prey.gameObject, 0, 0, false);
        Image(slime, "Slime");
        Set(prey, "slime", slime);
        return prey;
    }

    static ShopItem BuildShopItem()
    {
        GameObject go = Obj("ShopItem");
        ShopItem item = go.AddComponent<ShopItem>();
        Set(item, "itemName", Text("ItemName", go));
        Set(item, "description", Text("Description", go));
        Set(item, "image", Obj("Image", go).AddComponent<Image>());
        // The Buy button calls Buy on its own ShopItem. Its empty label becomes buttonText, so the
        // item sets that text itself.
        GameObject buy = Button("Buy", go, item, "Buy", "");
        Set(item, "buttonText", Label(buy));
        return item;
    }
    #endregion

    #region Scenes
    static void BuildMainMenu()
    {
        GameObject menu = Obj("MainMenu");
        MainMenu mainMenu = menu.AddComponent<MainMenu>();
        Set(mainMenu, "favoriteText", Text("FavoriteText", menu));
        Button("Favorite", menu, mainMenu, "NextFavorite", "Change Favorite");
        Button("Quickplay", menu, mainMenu, "Quickplay", "Quickplay");
        Button("Campaign", menu, mainMenu, "Campaign", "Campaign");
        Button("Infinite", menu, mainMenu, "Infinite", "Infinite");
        CardDisplay display = Obj("CardDisplay", menu, 0, -6).AddComponent<CardDisplay>();
        // Set returns its target, so each display card is stored after its asset field is set:
        // Wolf for the pred and Mouse for the prey. Both are display-only, so a right click on
        // them opens nothing.
        display.pred = Set(DisplayCard("DisplayPred", display.gameObject, -3, 0), "pred", Resources.Load<Pred>("Preds/Wolf"));
        display.prey = Set(DisplayCard(preyPrefab, "DisplayPrey", display.gameObject, 3, 0), "prey", Resources.Load<Prey>("Prey/Mouse"));
    }

    static void BuildBoosterHub()
    {
        GameObject go = Obj("BoosterHub");
        BoosterHub hub = go.AddComponent<BoosterHub>();
        Set(hub, "callToAction", Text("CallToAction", go));
        // The Reroll label starts empty and is handed to the hub as rerollButtonText.
        GameObject reroll = Button("Reroll", go, hub, "Reroll", "");
        Set(hub, "rerollButton", reroll);
        Set(hub, "rerollButtonText", Label(reroll));
        // Accept and Cancel sit in an inactive holder and stay hidden until the hub activates
        // buttonHolder.
        GameObject buttons = Obj("Buttons", go, 0, 0, false);
        Button("Accept", buttons, hub, "Accept", "Accept");
        Button("Cancel", buttons, hub, "Cancel", "Cancel");
        Set(hub, "buttonHolder", buttons);
        GameObject sealedContainer = Obj("Sealed", go);
        Set(hub, "sealedContainer", sealedContainer);
        // Three sealed boosters sit ten units apart, at x 0, 10 and 20. Each has preview cards at
        // local x 3, 6 and 9. The fields card1 to card3 come from the loop counter, so c must run
        // from 1 to 3.
        Set(hub, "sealedBoosters", Row(3, i =>
        {
            GameObject boosterObject = Obj("Booster" + i, sealedContainer, i * 10);
            Image(boosterObject, "Booster");
            SealedBooster booster = boosterObject.AddComponent<SealedBooster>();
            Set(booster, "packName", Text("PackName", boosterObject));
            for (int c = 1; c <= 3; c++)
            {
                Set(booster, "card" + c, DisplayCard("Preview" + c, boosterObject, c * 3, 0));
            }
            return booster;
        }));
        // The opened view starts inactive. It holds three display cards five units apart, at x 0,
        // 5 and 10.
        GameObject visualContainer = Obj("Opened", go, 0, 0, false);
        Set(hub, "visualContainer", visualContainer);
        Set(hub, "visualBoosters", Row(3, i => DisplayCard("OpenedCard" + i, visualContainer, i * 5, 0)));
        // These assets are handed to the hub by field name; both load from Resources when the
        // scene is built.
        Set(hub, "emergencyPred", Resources.Load<Pred>("Preds/Wolf"));
        Set(hub, "emergencySpecial", Resources.Load<Special>("Special/TummyRub"));
    }

    static void BuildStageSelection()
    {
        GameObject go = Obj("StageManager");
        StageManager manager = go.AddComponent<StageManager>();
        Set(manager, "tickets", Text("Tickets", go));
        Set(manager, "warningMessage", Text("Warning", go));

        GameObject stagePanel = Obj("StagePanel", go);
        Set(manager, "stageSelection", stagePanel);
        Set(manager, "textButton", Text("Goal", stagePanel));
        Button("Play", stagePanel, manager, "SelectStage", "Play");
        Set(manager, "shopButton", Button("Shop", stagePanel, manager, "GoToShop", "Shop"));
        // Set returns the button's object, so the shop and removal buttons are both wired to their
        // targets and kept by the manager.
        Set(manager, "removalButton", Button("Removal", stagePanel, manager, "GoToCardRemoval", "Remove a card"));

        GameObject shop = Obj("ShopPanel", go);
        Set(manager, "shop", shop);
        Set(manager, "shopItemContainer", Obj("ShopItems", shop));
        Set(manager, "shopItemPrefab", shopItemPrefab);
        // Buttons built without Set are reached only through the method names they store.
        Button("Refresh", shop, manager, "RefreshShop", "Refresh (20)");
        Button("Back", shop, manager, "Back", "Back");

        // The removal panel and its deck inspector both start inactive.
        GameObject removal = Obj("RemovalPanel", go, 0, 0, false);
        Set(manager, "cardRemoval", removal);
        Set(manager, "costRemovalText", Text("RemovalCost", removal));
        Button("Back", removal, manager, "Back", "Back");
        GameObject inspectorObject = Obj("DeckInspector", removal, 0, 0, false);
        DeckInspector deckInspector = inspectorObject.AddComponent<DeckInspector>();
        Set(manager, "deckInspector", deckInspector);
        Set(deckInspector, "visualCards", Row(8, i =>
        {
            // Eight slots form two rows of four: i % 4 picks the column and i / 4 the row. For
            // example, i = 5 gives column 1 and row 1, so local x 5 and y -6.
            VisualPred card = DisplayCard("Card" + i, inspectorObject, i % 4 * 5, i / 4 * -6);
            // Each slot's CardRemovalSlot points at its own display card. A click on it removes
            // whatever card that display holds at the time.
            Set(card.gameObject.AddComponent<CardRemovalSlot>(), "card", card);
            return card;
        }));
        Set(deckInspector, "prevArrow", Button("Prev", inspectorObject, deckInspector, "Prev", "<"));
        Set(deckInspector, "nextArrow", Button("Next", inspectorObject, deckInspector, "Next", ">"));
    }

    static void BuildMainScene()
    {
        // Three rows: the hand at y 0, the seats at y 6 and the table at y 12, four units apart in
        // each row, so a drop is within the 2-unit snap distance of one target at most.
        List<CardSpot> Spots(string name, float y) => Row(5, i => Obj(name + i, null, i * 4 - 8, y).AddComponent<CardSpot>());
        List<CardSpot> hand = Spots("Hand", 0), seats = Spots("Seat", 6), table = Spots("Table", 12);
        for (int i = 0; i < 5; i++)
        {
            // The seats form a chain: seat 0 has no left neighbour and seat 4 has no right one.
            // Only the seats are marked SeatSpot here.
            seats[i].typesOfSpot = TypesOfSpot.SeatSpot;
            if (i > 0) Set(seats[i], "left", seats[i - 1]);
            if (i < 4) Set(seats[i], "right", seats[i + 1]);
        }

        GameObject deckObject = Obj("DeckManager");
        DeckManager deckManager = deckObject.AddComponent<DeckManager>();
        Set(deckManager, "handSpots", hand);
        Set(deckManager, "tableSpots", table);
        Set(deckManager, "predPrefab", predPrefab);
        Set(deckManager, "preyPrefab", preyPrefab);
        // Both decks sit off to the right at x 14: the pred deck level with the hand at y 0, and
        // the prey deck level with the table at y 12.
        Set(deckManager, "initialPositionPred", Obj("PredDeck", null, 14, 0).transform);
        Set(deckManager, "initialPositionPrey", Obj("PreyDeck", null, 14, 12).transform);

        GameObject playObject = Obj("PlayManager");
        PlayManager playManager = playObject.AddComponent<PlayManager>();
        // Public fields are assigned directly; private ones go through Set.
        playManager.foodCard = Resources.Load<Prey>("Food");
        playManager.werewolf = Resources.Load<Pred>("Werewolf");
        playManager.gift = giftPrefab;
        Set(playManager, "deckManager", deckManager);
        Set(playManager, "seats", seats);
        // The Field line sits at y 3, between the hand at 0 and the seats at 6. GetFieldTarget
        // counts a card at or above y 3 as dropped on the field.
        Set(playManager, "field", Obj("Field", null, 0, 3).transform);
        GameObject canvas = Obj("PlayCanvas");
        Set(playManager, "playCanvas", canvas);
        foreach (string field in new[] { "pointsText", "energyText", "turnText", "cardsLeftText", "alertText" })
        {
            // The child name drops "Text" while the field keeps its full name. For example,
            // pointsText fills a child named points.
            Set(playManager, field, Text(field.Replace("Text", ""), canvas));
        }
        Button("EndTurn", canvas, playManager, "EndTurn", "End Turn");
        // Label returns each redraw button's text child. PlayManager.UpdateUI writes the charge
        // counts there.
        Set(playManager, "handRedrawText", Label(Button("RedrawHand", canvas, playManager, "RedrawHand", "")));
        Set(playManager, "preyRedrawText", Label(Button("RedrawPrey", canvas, playManager, "RedrawPrey", "")));

        // The inspector starts inactive at y 20. Its positions sit at local x 0, -7 and -14.
        GameObject inspectorObject = Obj("CardInspector", null, 0, 20, false);
        CardInspector inspector = inspectorObject.AddComponent<CardInspector>();
        playManager.cardInspector = inspector;
        Set(inspector, "centerPosition", Obj("Center", inspectorObject).transform);
        Set(inspector, "centerLeftPosition", Obj("CenterLeft", inspectorObject, -7).transform);
        Set(inspector, "leftPosition", Obj("Left", inspectorObject, -14).transform);
        Set(inspector, "newScale", new Vector3(1, 1, 1));
        Set(inspector, "prevButton", Button("Prev", inspectorObject, inspector, "Prev", "<"));
        Set(inspector, "nextButton", Button("Next", inspectorObject, inspector, "Next", ">"));
        Button("Close", inspectorObject, inspector, "Close", "Close");
        GameObject internalObject = Obj("Internal", inspectorObject);
        Set(inspector, "internalImage", internalObject.AddComponent<SpriteRenderer>());
        Set(inspector, "amountOfPreyText", Text("AmountOfPrey", inspectorObject));

        GameObject endObject = Obj("EndGameScreen");
        EndGameScreen endScreen = endObject.AddComponent<EndGameScreen>();
        Set(playManager, "endGameScreen", endScreen);
        GameObject visual = Obj("EndScreen", endObject);
        Set(endScreen, "visualScreen", visual);
        foreach (string field in new[] { "pointMessages", "favoritePred", "goalText", "gameMode" })
        {
            Set(endScreen, field, Text(field, visual));
        }
        // The victory text starts inactive, with its words already set.
        Set(endScreen, "victoryText", Text("VictoryText", visual, "Victory!", false));
        GameObject tickets = Obj("Tickets", visual, 0, 0, false);
        Set(endScreen, "ticketContainer", tickets);
        Set(endScreen, "ticketText", Text("TicketText", tickets));
        Set(endScreen, "continueButton", Button("Continue", visual, endScreen, "Continue", "Continue"));
        Set(endScreen, "resetButton", Button("Restart", visual, endScreen, "Restart", "Restart"));

        GameObject soundObject = Obj("SoundManager");
        SoundManager soundManager = soundObject.AddComponent<SoundManager>();
        // Three general sources are built, plus a separate one for internal noises.
        Set(soundManager, "audioSources", Row(3, i => Obj("Source" + i, soundObject).AddComponent<AudioSource>()));
        Set(soundManager, "internalNoises", Obj("InternalNoises", soundObject).AddComponent<AudioSource>());

        GameObject items = Obj("Items", null, 0, -6);
        // Each ItemData asset under Items gets a shop view with its Buy button turned off. A
        // DisplayShopItem holding both the view and the data is added, along with a ShowIfItem
        // given the same asset.
        foreach (ItemData data in Resources.LoadAll<ItemData>("Items"))
        {
            ShopItem view = Object.Instantiate(shopItemPrefab);
            view.name = data.itemName;
            view.transform.SetParent(items.transform, false);
            // Child searches direct children only, and Buy is one in the ShopItem prefab.
            Child(view, "Buy").SetActive(false);
            DisplayShopItem display = view.gameObject.AddComponent<DisplayShopItem>();
            display.item = view;
            display.data = data;
            Set(view.gameObject.AddComponent<ShowIfItem>(), "item", data);
        }
    }
    #endregion
}
