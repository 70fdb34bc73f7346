using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The state of one run: mode, favorite pred, deck, stage, tickets and items. The main menu makes a
/// new one for each run, and it outlives the scene loads in between.
/// </summary>
public class PlayerData
{
    public static PlayerData instance;

    public Pred favoritePred;
    public int stageGoal;
    public bool alreadyFailedOnce;
    public int cardsRemoved;
    public int MAX_STAGE = 10;

    List<Card> deck;
    List<ItemData> inventory = new List<ItemData>();
    int stage = 1;
    int tickets;

    public Modes Mode { get; }

    public PlayerData(Modes mode, Pred favorite)
    {
        Mode = mode;
        favoritePred = favorite;
    }

    /// <summary>
    /// Null until the first card is added, which tells the booster hub that the run is new.
    /// </summary>
    public List<Card> GetDeck()
    {
        return deck;
    }

    public void AddCard(Card card, int times)
    {
        if (deck == null)
        {
            deck = new List<Card>();
        }
        for (int i = 0; i < times; i++)
        {
            deck.Add(card);
        }
    }

    /// <summary>
    /// Removes one copy.
    /// </summary>
    public void RemoveCard(Card card)
    {
        deck.Remove(card);
    }

    public int GetStage()
    {
        return stage;
    }

    public void IncreaseStage()
    {
        stage++;
    }

    public int GetTickets()
    {
        return tickets;
    }

    public void ChangeTickets(int amount)
    {
        tickets += amount;
    }

    public List<ItemData> GetInventory()
    {
        return inventory;
    }

    public void GainItem(ItemData item)
    {
        inventory.Add(item);
    }

    public bool ContainsItem(ItemData item)
    {
        return inventory.Contains(item);
    }

    /// <summary>
    /// Sum of the amounts of every held item with that effect; 0 with none.
    /// </summary>
    public int GetEffectTypeAmount(EffectType type)
    {
        return inventory.Where(item => item.effectType == type).Sum(item => item.amount);
    }

    /// <summary>
    /// Raises the goal by the favorite pred's favoriteGoalModifier percent; unchanged with no
    /// favorite.
    /// </summary>
    public int GoalModifiedByFavoritePred(int goal)
    {
        if (favoritePred == null)
        {
            return goal;
        }
        return goal + goal * favoritePred.favoriteGoalModifier / 100;
    }
}
