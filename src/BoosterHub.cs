/*
 * Runs the booster-picking screen. On start it loads every Pred and Special asset from Resources,
 * then keeps dealing three randomly built three-card boosters into the sealed slots until the
 * player has accepted the required number. A sealed booster's cards come back through OpenBooster,
 * which switches to the face-up view. Accept copies them into PlayerData and then either deals
 * again or loads the stage selection scene, while Cancel goes back to the sealed view. Reroll
 * redeals a limited number of times, shared across all picks.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class BoosterHub : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so the most recently started BoosterHub is the one reached through this field.
    /// </summary>
    public static BoosterHub instance;

    /// <summary>
    /// Cards of the booster currently opened; written by OpenBooster and read by Accept.
    /// </summary>
    [SerializeField]
    List<Card> choosenBooster;

    [SerializeField]
    GameObject buttonHolder;
    [SerializeField]
    TextMeshProUGUI callToAction;
    [SerializeField]
    TextMeshProUGUI rerollButtonText;
    [SerializeField]
    GameObject rerollButton;
    /// <summary>
    /// Number of picks when the player has no deck yet; with an existing deck only one pick is
    /// asked for (see Start).
    /// </summary>
    int AMOUNT_OF_INITIAL_BOOSTERS = 5;
    int amountOfBoosters = 1;
    /// <summary>
    /// Accepted boosters so far; it starts at 0, which is why the prompt shows it plus one.
    /// </summary>
    int amountOfPickedBoosters;
    /// <summary>
    /// Rerolls left for the whole screen, not per pick; nothing here ever refills it.
    /// </summary>
    int rerollAmount = 3;

    [SerializeField]
    GameObject sealedContainer;
    [SerializeField]
    GameObject visualContainer;
    [SerializeField]
    List<SealedBooster> sealedBoosters;
    [SerializeField]
    List<VisualPred> visualBoosters;

    /// <summary>
    /// Full card pools, loaded once in Start; CreateBoosters draws from copies so these stay
    /// complete for later deals.
    /// </summary>
    List<Pred> allPreds;
    List<Special> allSpecials;

    /// <summary>
    /// Returned whenever a pool copy runs dry, so a booster still gets three entries even when the
    /// Preds or Special folder holds few assets.
    /// </summary>
    [SerializeField]
    Pred emergencyPred;
    [SerializeField]
    Special emergencySpecial;

    void Start()
    {
        instance = this;
        // When GetDeck returns null this is treated as a new player: null gives 5 picks, and
        // anything else gives 1.
        amountOfBoosters = PlayerData.instance.GetDeck() == null ? AMOUNT_OF_INITIAL_BOOSTERS : 1;
        allPreds = Resources.LoadAll<Pred>("Preds").ToList<Pred>();
        allSpecials = Resources.LoadAll<Special>("Special").ToList<Special>();
        rerollButtonText.text = "Re-Roll Boosters (" + rerollAmount + ")";
        // Must come after the pools are loaded, because CreateBoosters reads them.
        PickAnotherBooster();
    }

    void PickAnotherBooster()
    {
        List<Booster> newBoosters = CreateBoosters();
        // For example, after one accept out of five the prompt reads "(2/5)".
        callToAction.text = "Pick a Booster! (" + (amountOfPickedBoosters + 1) + "/" + amountOfBoosters + ")";
        // Exactly three boosters are built, so sealedBoosters must hold at least three slots.
        for (int i = 0; i < 3; i++)
        {
            sealedBoosters[i].SetBooster(newBoosters[i]);
        }
        DefaultScreen();
    }


    

    /// <summary>
    /// Builds three three-card boosters. 40% are mixed packs; of the rest, 60% hold only preds and
    /// 40% only specials, which is about 36% and 24% of all boosters.
    /// </summary>
    List<Booster> CreateBoosters()
    {
        List<Booster> boosters = new List<Booster>();
        // Draws remove cards from these copies only, so no card is drawn twice within one deal,
        // yet every card is available again on the next deal.
        List<Pred> tempPreds = new List<Pred>(allPreds);
        List<Special> tempSpecial = new List<Special>(allSpecials);

        for (int i = 0; i < 3; i++)
        {
            Booster booster = default(Booster);
            booster.cards = new List<Card>();

            // Integer Random.Range excludes its maximum, so values run 0 to 99 and 0 to 39 give
            // the 40% chance.
            if (Random.Range(0,100) < 40)
            {
                // All four cards are drawn before a layout is picked, so each one leaves the pool
                // copies even when the chosen layout does not place it.
                Pred rPred = GetRandomPred(tempPreds);
                Pred rPred2 = GetRandomPred(tempPreds);
                Special rSpecial = GetRandomSpecial(tempSpecial);
                Special rSpecial2 = GetRandomSpecial(tempSpecial);


                // Yields 0 to 3; 0 falls through to default, so each of the four layouts has a 25%
                // chance.
                switch (Random.Range(0, 4))
                {
                    case 1:
                        booster.cards.Add(rPred);
                        booster.cards.Add(rSpecial);
                        booster.cards.Add(rSpecial);
                        break;
                    case 2:
                        booster.cards.Add(rPred);
                        booster.cards.Add(rPred);
                        booster.cards.Add(rSpecial);
                        break;
                    case 3:
                        booster.cards.Add(rPred);
                        booster.cards.Add(rPred2);
                        booster.cards.Add(rSpecial);
                        break;
                    default:
                        booster.cards.Add(rPred);
                        booster.cards.Add(rSpecial);
                        booster.cards.Add(rSpecial2);
                        break;
                }

                booster.boosterName = "Mixed Pack";

            }
            else
            {
                // Yields 0 to 2: 1 is the triple, 2 is the reinforcement and 0 is three different
                // cards. It is rolled before the pred/special split, so both branches share the
                // same layout odds.
                int packKind = Random.Range(0, 3);

                if (Random.Range(0, 100) < 60)
                {
                    //Preds
                    switch (packKind)
                    {
                        case 1:


                            Pred rPred = GetRandomPred(tempPreds);

                            booster.cards.Add(rPred);
                            booster.cards.Add(rPred);
                            booster.cards.Add(rPred);

                            // Named after the repeated card; once the pool is empty this becomes
                            // the fallback pred's name.
                            booster.boosterName = rPred.cardName + "'s Pack";

                            break;
                        case 2:
                            Pred rPred1 = GetRandomPred(tempPreds);
                            Pred rPred2 = GetRandomPred(tempPreds);

                            booster.cards.Add(rPred1);
                            booster.cards.Add(rPred1);
                            // Two copies of the first pred plus one other, for example A, A, B.
                            booster.cards.Add(rPred2);

                            booster.boosterName = rPred1.cardName + "'s Reinforcement";

                            break;
                        default:
                            booster.cards.Add(GetRandomPred(tempPreds));
                            booster.cards.Add(GetRandomPred(tempPreds));
                            booster.cards.Add(GetRandomPred(tempPreds));

                            booster.boosterName = "Ooops, it's all preds!";
                            break;
                    }

                }
                else
                {


                    switch (packKind)
                    {
                        case 1:
                            Special rSpecial = GetRandomSpecial(tempSpecial);

                            booster.cards.Add(rSpecial);
                            booster.cards.Add(rSpecial);
                            booster.cards.Add(rSpecial);

                            booster.boosterName = rSpecial.cardName + "'s Pack";

                            break;
                        case 2:
                            Special rSpecial1 = GetRandomSpecial(tempSpecial);
                            Special rSpecial2 = GetRandomSpecial(tempSpecial);

                            booster.cards.Add(rSpecial1);
                            booster.cards.Add(rSpecial1);
                            booster.cards.Add(rSpecial2);

                            booster.boosterName = rSpecial1.cardName + "'s Reinforcement";

                            break;
                        default:
                            booster.cards.Add(GetRandomSpecial(tempSpecial));
                            booster.cards.Add(GetRandomSpecial(tempSpecial));
                            booster.cards.Add(GetRandomSpecial(tempSpecial));

                            booster.boosterName = "Support Pack";
                            break;
                    }

                }

            }


            boosters.Add(booster);
        }

        return boosters;
    }

    /// <summary>
    /// Draws a uniformly random special and removes it from the list passed in. On an empty list it
    /// returns emergencySpecial without removing anything, so the fallback can come back any number
    /// of times.
    /// </summary>
    Special GetRandomSpecial(List<Special> allCards)
    {
        int amount = allCards.Count;
        if (amount <= 0)
        {
            return emergencySpecial;
        }

        // Random.Range(0, amount) gives indices 0 to amount-1, so every entry is reachable.
        int index = Random.Range(0, amount);
        Special special = allCards[index];
        allCards.Remove(special);
        return special;
    }

    /// <summary>
    /// Same as GetRandomSpecial for preds: only the list passed in, the caller's copy, shrinks.
    /// </summary>
    Pred GetRandomPred(List<Pred> preds)
    {
        int amount = preds.Count;
        if (amount <= 0)
        {
            return emergencyPred;
        }

        int index = Random.Range(0, amount);
        Pred pred = preds[index];
        preds.Remove(pred);
        return pred;
    }

    /// <summary>
    /// Picks a random pred of the requested rarity and removes it from preds. When nothing matches,
    /// it logs and returns emergencyPred whatever that card's rarity is.
    /// </summary>
    Pred GetCompatiblePred(Rarity rarity, List<Pred> preds)
    {

        // The filter builds a separate list, so the removal below has to act on preds itself. For
        // example, with two Rare entries among five and Rare asked for, the index is 0 or 1 of
        // those two.
        List<Pred> filteredPreds = preds.Where(x => x.rarity == rarity).ToList();
        int amount = filteredPreds.Count;
        if (amount < 1)
        {
            print("NOT ENOUGH CARDS");
            return emergencyPred;
        }
        Pred pred = filteredPreds[Random.Range(0, amount)];
        preds.Remove(pred);
        return pred;
    }


    /// <summary>
    /// Special counterpart of GetCompatiblePred: it filters by rarity, removes the pick from
    /// specials, and falls back to emergencySpecial.
    /// </summary>
    Special GetCompatibleSpecial(Rarity rarity, List<Special> specials)
    {

        List<Special> filteredSpecials = specials.Where(x => x.rarity == rarity).ToList();
        int amount = filteredSpecials.Count;
        if (amount <  1)
        {
            print("NOT ENOUGH CARDS");
            return emergencySpecial;
        }
        Special special = filteredSpecials[Random.Range(0, amount)];
        specials.Remove(special);
        return special;
    }






    /// <summary>
    /// Shows a chosen booster face up: it hides the prompt and the reroll button and shows the
    /// buttonHolder. Only the first three cards are displayed, so the list needs at least three
    /// entries. The list itself is kept, so Accept adds exactly what was passed in.
    /// </summary>
    public void OpenBooster(List<Card> newBooster)
    {
        choosenBooster = newBooster;
        callToAction.gameObject.SetActive(false);
        rerollButton.SetActive(false);
        buttonHolder.SetActive(true);
        visualBoosters[0].SetCard(choosenBooster[0]);
        visualBoosters[1].SetCard(choosenBooster[1]);
        visualBoosters[2].SetCard(choosenBooster[2]);

        sealedContainer.SetActive(false);
        visualContainer.SetActive(true);
    }

    /// <summary>
    /// Returns how many slots a rarity fills for the given remainingCards. Rare is always 1, and
    /// the result is at least 1 even when remainingCards is 0 or negative; for example, Common with
    /// 2 remaining gives 2.
    /// </summary>
    int GetAmountOfCardsPerRarity(Rarity rarity, int remainingCards)
    {
        int amount = 1;
        if (rarity == Rarity.Rare)
        {
            amount = 1;
        }
        else if (rarity == Rarity.Uncommon)
        {
            //2 Uncommons si te quedan 2 cartas o mas, sino 1
            if (remainingCards >= 2)
            {
                amount = 2;
            }
            else
            {
                amount = 1;
            }
        }
        else
        {
            //3 comunes: 3 cartas , 2 cartas, 1 carta
            if (remainingCards >= 3)
            {
                amount = 3;
            }
            else if (remainingCards >= 2)
            {
                amount = 2;
            }
            else
            {
                amount = 1;
            }
        }
        return amount;
    }





   

    public void Accept()
    {
        // With any TwiceAsCardsPerPack effect active, each card is passed to AddCard with a repeat
        // count of 2 instead of 1.
        int repeat = PlayerData.instance.GetEffectTypeAmount(EffectType.TwiceAsCardsPerPack) > 0 ? 2 : 1;
        foreach (Card c in choosenBooster)
        {
            PlayerData.instance.AddCard(c,repeat);
        }
        // Only accepting advances this counter, so Cancel and Reroll never use up a pick.
        amountOfPickedBoosters++;
        // For a new player, the fifth accept makes 5 >= 5 and loads StageSelection.
        if (amountOfPickedBoosters >= amountOfBoosters)
        {
            SceneManager.LoadScene("StageSelection");
        }
        else
        {
            // A fresh deal, drawn again from the full pools.
            PickAnotherBooster();
        }
    }

    public void Cancel()
    {
        DefaultScreen();
    }

    public void Reroll()
    {

        // At zero nothing is dealt, but the label and button are still refreshed below.
        if (rerollAmount > 0)
        {
            rerollAmount--;
            // amountOfPickedBoosters is unchanged, so the prompt keeps the same pick number.
            PickAnotherBooster();
        }
        
        rerollButtonText.text = "Re-Roll Boosters (" + rerollAmount + ")";
        // Starting from 3, three rerolls show 2, 1 and 0, and the third one hides the button.
        if (rerollAmount < 1)
        {
            rerollButton.SetActive(false);
        }
    }

    void DefaultScreen()
    {
        callToAction.gameObject.SetActive(true);
        // DefaultScreen is where the reroll button reappears after OpenBooster hid it, but only
        // while rerolls remain.
        if (rerollAmount > 0)
        {
            rerollButton.SetActive(true);
        }
        buttonHolder.SetActive(false);
        sealedContainer.SetActive(true);
        visualContainer.SetActive(false);
    }
}
