/*
 * Builds a shuffled pred pile and prey pile, then deals cards from them into hand spots and table
 * spots, each card becoming an instantiated prefab placed on its spot. Init must run first: it
 * picks the piles by mode, tags every spot, deals any favorite-pred copies and then starts filling
 * through DrawCards. Every draw goes through GetCard, which moves the top card into the matching
 * discard and, when a pile runs dry, reshuffles the discard back in, with a limit on the player's
 * pile outside Quickplay. Redraw and fill methods set PlayManager's lockedInput and clear it later
 * through a delayed FlipCanEndTurn, and the ability methods remove or transform prey on the table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckManager : MonoBehaviour
{
    [SerializeField] private List<CardSpot> handSpots;
    [SerializeField] private List<CardSpot> tableSpots;

    [SerializeField] private VisualPrey preyPrefab;
    [SerializeField] private VisualPred predPrefab;

    [SerializeField] private Transform initialPositionPred;
    [SerializeField] private Transform initialPositionPrey;

    [Header("Debug")]
    [SerializeField] private List<Card> debugPredCards;
    [SerializeField] private List<Card> debugPreyCards;


    /// <summary>
    /// Draws move a card from a pile to its discard; a discard returns to its pile only on
    /// reshuffle, and hand cards also on RedrawHand.
    /// </summary>
    [SerializeField] private List<Card> preyDeck;
    [SerializeField] private List<Card> preyDiscard;
    [SerializeField] private List<Card> predDeck;
    [SerializeField] private List<Card> predDiscard;
    
    Modes _mode;
    /// <summary>
    /// Set once the player's pile has been reshuffled; nothing here clears it, so the
    /// ShuffleWhenOutOfCards reshuffle happens at most once.
    /// </summary>
    bool _shuffled;
    /// <summary>
    /// Next hand spot for a favorite-pred copy; only the favorite deal uses it.
    /// </summary>
    int _handIndex;

    public void Init(Modes mode)
    {
        _mode = mode;

        if(mode == Modes.Quickplay)
        {
            // The pred pile gets Preds twice plus Special, so a common pred appears six times and
            // a rare one twice.
            preyDeck = CreateDeckPerRarity("Prey");
            preyDeck = ShuffleCards(preyDeck);
            predDeck = CreateDeckPerRarity("Preds");
            predDeck.AddRange(CreateDeckPerRarity("Special"));
            predDeck.AddRange(CreateDeckPerRarity("Preds"));
            predDeck = ShuffleCards(predDeck);
        }
        else
        {
            // The list constructor copies the player's deck, so draws change this copy only.
            predDeck = new List<Card>(PlayerData.instance.GetDeck());
            predDeck = ShuffleCards(predDeck);

            preyDeck = CreateDeckPerRarity("Prey");
            preyDeck = ShuffleCards(preyDeck);


        }

        preyDiscard = new List<Card>();
        predDiscard = new List<Card>();

        foreach (var spot in handSpots)
        {
            spot.typesOfSpot = TypesOfSpot.HandSpot;
        }

        foreach (var spot in tableSpots)
        {
            spot.typesOfSpot = TypesOfSpot.TableSpot;
        }

        // Dealt before DrawCards, so the copies take the first hand spots and FillHand fills only
        // the rest. No perk deals one copy and a perk amount of 3 deals three; the amount must not
        // exceed the number of hand spots.
        if (PlayerData.instance.favoritePred)
        {
            _handIndex = 0;

            int perkAmount = PlayerData.instance.GetEffectTypeAmount(EffectType.MultipleFavoritePredCopies);

            print("Perk amount " + perkAmount);

            if(perkAmount > 0)
            {
                for (int i = 0; i < perkAmount; ++i)
                {
                    DrawFavoritePred();
                }
            }
            else
            {
                DrawFavoritePred();
            }
        }
        

        DrawCards();
    }

    #region Cards related logic

    /// <summary>
    /// Appends the favorite to the pred pile and draws it straight back out, so it lands in the
    /// discard like any drawn card, then seats it in hand spot _handIndex.
    /// </summary>
    private void DrawFavoritePred()
    {
        print("DrawFavoritePred");
        predDeck.Add(PlayerData.instance.favoritePred);
        VisualPred favoritePredCard = DrawFavoriteCard();
        favoritePredCard.transform.position = initialPositionPred.position;
        handSpots[_handIndex].AssignSpot(favoritePredCard.gameObject);
        favoritePredCard.AssignCardSpot(handSpots[_handIndex]);
        _handIndex++;
    }

    /// <summary>
    /// Adds each Card asset under the path once if Rare, twice if Uncommon and three times
    /// otherwise; two commons and a rare give seven entries, the repeats being the same object.
    /// </summary>
    List<Card> CreateDeckPerRarity(string loadPath)
    {
        List<Card> deck = new List<Card>();

        Card[] cards = Resources.LoadAll<Card>(loadPath);

        foreach (Card card in cards)
        {
            int timesToAdd = 3;
            if (card.rarity == Rarity.Uncommon)
            {
                timesToAdd = 2;
            }
            else if (card.rarity == Rarity.Rare)
            {
                timesToAdd = 1;
            }

            for (int i = 0; i < timesToAdd; ++i)
            {
                deck.Add(card);
            }
        }

        return deck;
    }
    /// <summary>
    /// First empty spot in list order, or null if the table is full.
    /// </summary>
    public CardSpot GetEmptyTableSpot()
    {
        foreach (CardSpot spot in tableSpots)
        {
            if (spot.IsThisSpotEmpty())
            {
                return spot;
            }
        }
        return null;
    }

    public List<VisualPred> GetCardsInHand()
    {
        List<VisualPred> vPreds = new List<VisualPred>();

        foreach (CardSpot spot in handSpots)
        {
            if(spot.GetCard() != null)
            {
                vPreds.Add(spot.GetCard().GetComponent<VisualPred>());
            }
        }

        return vPreds;
    }

    public CardSpot GetRandomTableSpot()
    {
        return tableSpots[Random.Range(0, tableSpots.Count)];
    }

    /// <summary>
    /// Hand and table fill side by side; the coroutines are started by name, so renaming either
    /// method breaks these calls.
    /// </summary>
    public void DrawCards()
    {
        StartCoroutine("FillHand");
        StartCoroutine("FillWithPrey");
    }

    /// <summary>
    /// Waits 0.2 s per empty spot, so three gaps take about 0.6 s. A null draw reports
    /// NotEnoughCards and stops, leaving later spots empty.
    /// </summary>
    public IEnumerator FillHand()
    {
        foreach (CardSpot spot in handSpots)
        {
            if (spot.IsThisSpotEmpty())
            {
                yield return new WaitForSeconds(0.2f);
                VisualPred pred = DrawPredCard();
                if(pred == null)
                {
                    PlayManager.instance.NotEnoughCards();
                    break;
                }
                pred.transform.position = initialPositionPred.position;
                spot.AssignSpot(pred.gameObject);
                pred.AssignCardSpot(spot);

                PlayManager.instance.UpdateCardsLeft(predDeck.Count);
            }
        }
    }

    /// <summary>
    /// Returns false while input is locked; otherwise sends the hand's pred and special cards back
    /// to the pred pile, destroys them, refills and unlocks input after 1.5 s.
    /// </summary>
    public bool RedrawHand()
    {
        if (PlayManager.instance.lockedInput) return false;

        PlayManager.instance.lockedInput = true;

        foreach (CardSpot spot in handSpots)
        {
            VisualPred vp = null;
            // When a spot holds no card, GetCard gives null, the GetComponent call throws, and the
            // catch skips that spot.
            try
            {
                vp = spot.GetCard().GetComponent<VisualPred>();
            }
            catch
            {
                continue;
            }

            // Returned cards go to the end of the pile, so they are drawn only after the cards
            // already waiting. Drawing put them in the discard, so they leave it again.
            if(vp.GetPred() != null)
            {
                predDeck.Add(vp.GetPred());
                predDiscard.Remove(vp.GetPred());
            }
            else if(vp.GetSpecial() != null)
            {
                predDeck.Add(vp.GetSpecial());
                predDiscard.Remove(vp.GetSpecial());
            }
            
            Destroy(spot.GetCard());
            spot.RemoveFromSpot();
        }

        StartCoroutine("FillHand");
        Invoke("FlipCanEndTurn", 1.5f);
        return true;
    }

    public bool RedrawPrey()
    {
        if (PlayManager.instance.lockedInput) return false;

        PlayManager.instance.lockedInput = true;

        // Table prey are not returned to the prey pile; they stay in preyDiscard until a
        // reshuffle.
        foreach (CardSpot spot in tableSpots)
        {
            if (spot.GetCard() != null)
            {
                Destroy(spot.GetCard().gameObject);
            }
            spot.RemoveFromSpot();
        }

        StartCoroutine("FillWithPrey");
        Invoke("FlipCanEndTurn", 1.5f);
        return true;
    }

    /// <summary>
    /// The 0.5 s unlock does not wait for the coroutine, which takes 0.2 s per empty spot.
    /// </summary>
    public void FillEmptySpotsInTheTable()
    {
        PlayManager.instance.lockedInput = true;
        StartCoroutine("FillWithPrey");
        Invoke("FlipCanEndTurn", 0.5f);
    }

    public void FillEmptySpotsInHand()
    {
        PlayManager.instance.lockedInput = true;
        StartCoroutine("FillHand");
        Invoke("FlipCanEndTurn", 0.5f);
    }

    void FlipCanEndTurn()
    {
        PlayManager.instance.lockedInput = false;
    }

    /// <summary>
    /// Prey draws pass no player flag, so an empty prey pile is always refilled from its discard
    /// here.
    /// </summary>
    public IEnumerator FillWithPrey()
    {

        foreach (CardSpot spot in tableSpots)
        {
            if (spot.IsThisSpotEmpty())
            {

                yield return new WaitForSeconds(0.2f);
                VisualPrey prey = DrawPreyCard();
                prey.transform.position = initialPositionPrey.position;
                spot.AssignSpot(prey.gameObject);
                prey.AssignSpot(spot);
            }
        }
    }

    /// <summary>
    /// An empty spot list counts as full.
    /// </summary>
    public bool IsTheTableFull()
    {
        foreach (CardSpot spot in tableSpots)
        {
            if (spot.IsThisSpotEmpty())
            {
                return false;
            }
        }
        return true;
    }

    public List<VisualPrey> GetPreyInTable()
    {
        List<VisualPrey> vPrey = new List<VisualPrey>();
        foreach (CardSpot spot in tableSpots)
        {
            if (!spot.IsThisSpotEmpty())
            {
                vPrey.Add(spot.GetCard().GetComponent<VisualPrey>());
            }
        }

        return vPrey;
    }

    /// <summary>
    /// Null when GetCard declines to reshuffle; FillHand treats that as out of cards.
    /// </summary>
    public VisualPred DrawPredCard()
    {
        Card predCard = GetCard(predDeck, predDiscard, true);
        if(predCard == null)
        {
            return null;
        }

        VisualPred pred = Instantiate(predPrefab);
        pred.SetCard(predCard);
        return pred;
    }

    public VisualPred DrawFavoriteCard()
    {
        Card predCard = GetFavoriteCard(predDeck, predDiscard);
        if (predCard == null)
        {
            return null;
        }

        VisualPred pred = Instantiate(predPrefab);
        pred.SetCard(predCard);
        return pred;
    }

    public VisualPrey DrawPreyCard()
    {
        Prey preyCard = GetCard(preyDeck, preyDiscard) as Prey;

        VisualPrey prey = Instantiate(preyPrefab);
        prey.SetCard(preyCard);
        return prey;
    }

    /// <summary>
    /// Returns the top card (index 0) after moving it to the discard. An empty player pile outside
    /// Quickplay gives null unless ShuffleWhenOutOfCards is held and unspent; any other empty pile
    /// takes back its discard, shuffled.
    /// </summary>
    Card GetCard(List<Card> cards, List<Card> discardedCards, bool playerCard = false)
    {
        if(cards.Count < 1)
        {
            if(PlayerData.instance.Mode != Modes.Quickplay && playerCard && (PlayerData.instance.GetEffectTypeAmount(EffectType.ShuffleWhenOutOfCards) <= 0 || _shuffled))
            {
                return null;
            }

            // Only a reshuffle of the player's pile spends the single ShuffleWhenOutOfCards
            // reshuffle.
            if (playerCard) _shuffled = true;

            cards.AddRange(discardedCards);
            cards = ShuffleCards(cards);
            discardedCards.Clear();
        }



        Card card = cards[0];
        cards.Remove(card);
        discardedCards.Add(card);

        return card;
    }

    /// <summary>
    /// Moves randomly chosen remaining cards one by one into a new list, then refills the same list
    /// in that order and returns it, so callers keep their reference. Remove takes the first equal
    /// entry rather than the one picked, which is the same Card anyway.
    /// </summary>
    List<Card> ShuffleCards(List<Card> cards)
    {
        List<Card> shuffledCards = new List<Card>();
        int cardsAmountInitial = cards.Count;

        for (int i = 0; i < cardsAmountInitial; ++i)
        {
            int randomInt = Random.Range(0, cards.Count);
            Card card = cards[randomInt];
            cards.Remove(card);
            shuffledCards.Add(card);
        }

        cards.AddRange(shuffledCards);

        return cards;
    }

    /// <summary>
    /// Moves the first entry that is the favorite pred by reference into the discard;
    /// DrawFavoritePred has just appended one, so a match exists.
    /// </summary>
    Card GetFavoriteCard(List<Card> cards, List<Card> discartedCards)
    {
        Card favCard = null;

        foreach(Card card in cards)
        {
            if(card == PlayerData.instance.favoritePred)
            {
                favCard = card;
                break;
            }
        }

        cards.Remove(favCard);
        discartedCards.Add(favCard);

        return favCard;
    }
    #endregion

    #region Related to Abilities
    /// <summary>
    /// At or above the spot count every spot is cleared; otherwise distinct spots are drawn from a
    /// shrinking copy, and since empty spots count too, fewer prey than amount may go.
    /// </summary>
    public void ScareRandomPrey(int amount)
    {
        int spotsAmount = tableSpots.Count;
        if(amount >= spotsAmount)
        {
            foreach (var spot in tableSpots)
            {
                RemovePreyFromSpot(spot);
            }
        }
        else
        {
            List<CardSpot> spotsLeft = new List<CardSpot>(tableSpots);
            for(int i = 0; i < amount; i++)
            {
                int randomInt = Random.Range(0, spotsLeft.Count);

                CardSpot cardSpot = spotsLeft[randomInt];

                RemovePreyFromSpot(cardSpot);

                spotsLeft.Remove(cardSpot);

            }
        }

    }

    /// <summary>
    /// Turns prey into the shared food card and makes it draggable; picks distinct spots the same
    /// way as ScareRandomPrey, but only among the spots that hold a prey.
    /// </summary>
    public void TFRandomPrey(int amount)
    {
        // Only occupied spots are candidates, and each picked spot is removed from the list so no
        // prey is transformed twice.
        List<CardSpot> filledSpots = tableSpots.FindAll(spot => !spot.IsThisSpotEmpty());
        int spotsAmount = filledSpots.Count;
        Prey food = PlayManager.instance.foodCard;
        if (amount >= spotsAmount)
        {
            foreach (var spot in filledSpots)
            {
                VisualPrey prey = spot.GetCard().GetComponent<VisualPrey>();
                prey.SetCard(food);
                prey.ForceDragEnabled();
            }
        }
        else
        {
            for (int i = 0; i < amount; i++)
            {
                int randomInt = Random.Range(0, filledSpots.Count);

                CardSpot cardSpot = filledSpots[randomInt];

                VisualPrey prey = cardSpot.GetCard().GetComponent<VisualPrey>();
                print("Transforming " + prey.GetPrey().cardName);
                prey.SetCard(food);
                prey.ForceDragEnabled();
                filledSpots.Remove(cardSpot);
            }

        }
    }

    /// <summary>
    /// Clears the spot before destroying its object.
    /// </summary>
    public void RemovePreyFromSpot(CardSpot spot)
    {
        GameObject prey = spot.GetCard();
        spot.RemoveFromSpot();
        Destroy(prey);
    }
    #endregion
}
