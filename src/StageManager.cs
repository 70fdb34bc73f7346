/*
 * Runs the screen between stages. It sets the stage goal and lets the player spend tickets in a
 * shop or on removing a deck card before the main scene loads. Start builds the stage, shop and
 * removal panels once, and panel buttons then switch between selection, shop and removal, with
 * Back returning to selection. Each ticket purchase checks the balance first, deducts through
 * PlayerData, then refreshes the ticket label. A shortfall shows a warning that clears after one
 * second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;

public class StageManager : MonoBehaviour{

    public static StageManager instance;
    [SerializeField] TextMeshProUGUI textButton;
    [SerializeField] GameObject stageSelection, shop, cardRemoval;
    [SerializeField] ShopItem shopItemPrefab;
    [SerializeField] GameObject shopItemContainer;
    [SerializeField] TextMeshProUGUI tickets, warningMessage;
    [SerializeField] TextMeshProUGUI costRemovalText;
    [SerializeField] GameObject shopButton, removalButton;
    [SerializeField] DeckInspector deckInspector;
    private bool alreadyRemovedACard = false;

    private List<ShopItem> _currentShopItems;

    int shopRefreshCost = 20; // Execpt first

    void Start(){
        // Assigned unconditionally, so the latest StageManager to start replaces any earlier one.
        instance = this;

        stageSelection.SetActive(true);
        shop.SetActive(false);
        PopulateStage();
        PopulateShop();
        PopulateRemoval();

        
        UpdateTickets();
    }

    private void PopulateStage(){
        var stage = PlayerData.instance.GetStage();
        int goal = 0;

        // Stages 1 to 5 use fixed goals, and later stages double from 2000 each stage; for
        // example, stage 6 gives 2000 << 1 = 4000 and stage 7 gives 8000.
        switch (stage)
        {
            case 1: goal = 100; break;
            case 2: goal = 200; break;
            case 3: goal = 500; break;
            case 4: goal = 1000; break;
            case 5: goal = 2000; break;
            // Counted from the stage, so a retry of the same stage has the same goal.
            default: goal = 2000 << (stage - 5); break;
        }

        // PlayerData adjusts the base goal before it is shown and stored as the stage goal.
        goal = PlayerData.instance.GoalModifiedByFavoritePred(goal);

        textButton.text = "Goal: " + goal;
        PlayerData.instance.stageGoal = goal;  

        // The shop and removal buttons appear only when the player has at least one ticket.
        shopButton.SetActive(PlayerData.instance.GetTickets() > 0);
        removalButton.SetActive(PlayerData.instance.GetTickets() > 0);
    }

    private void PopulateRemoval(){
        deckInspector.Refresh();
        UpdateRemovalText();
    }

    private void UpdateRemovalText(){
        costRemovalText.text = $"Remove a card for {GetCardRemovalCost()} tickets";
    }

    public void RefreshShop(){
        // Refuses when the balance is below the refresh cost; a balance exactly equal to the cost
        // is enough.
        if(shopRefreshCost > PlayerData.instance.GetTickets()) {
            SendWarning("Not enough tickets!");
            return;
        }

        PlayerData.instance.ChangeTickets(-shopRefreshCost);
        UpdateTickets();
        PopulateShop();
    }

    private void PopulateShop(){
        // Previous entries are destroyed first; on the first call the list is still null.
        if(_currentShopItems != null){
            foreach (ShopItem s in _currentShopItems){
                Destroy(s.gameObject);
            }
        }

        _currentShopItems = new List<ShopItem>();

        var pool = Resources.LoadAll<ItemData>("Items").ToList();
        var inventory = PlayerData.instance.GetInventory();
        // Owned items are dropped from the pool, so the shop never offers something already in the
        // inventory.
        if(inventory != null) foreach(var owned in inventory) pool.Remove(owned); // Remove items in inventory.
        var offered = new List<ItemData>();

        // Offers six items, or fewer when the pool is smaller; for example, 4 unowned items give 4
        // entries.
        var amount = 6; if(pool.Count < amount) amount = pool.Count;
        for(int i=0; i<amount; i++){
            var index = Random.Range(0, pool.Count);
            var item = pool[index];
            // Each pick leaves the pool, so one build never offers the same item twice.
            pool.Remove(item);
            offered.Add(item);
        }

        foreach(var item in offered){
            var shopItem = Instantiate(shopItemPrefab);
            shopItem.SetItemData(item);
            // Passing false keeps the prefab's local layout inside the container instead of its
            // world position.
            shopItem.transform.SetParent(shopItemContainer.transform, false);
            _currentShopItems.Add(shopItem);
        }

    }

    public bool BuyItem(ItemData item){
        // Returns false when tickets are short so the ShopItem stays visible; on success the item
        // is charged and added to the inventory.
        if(item.itemCost > PlayerData.instance.GetTickets()) {
            SendWarning("Not enough tickets!");
            return false;
        }

        PlayerData.instance.ChangeTickets(-item.itemCost);
        PlayerData.instance.GainItem(item);
        UpdateTickets();
        return true;
    }

    public void RemoveCard(Card card){
        if(GetCardRemovalCost() > PlayerData.instance.GetTickets()){
            SendWarning("Not enough tickets!");
            return;
        } 

        // The cost is read before cardsRemoved is incremented, so this charge uses the current
        // count.
        PlayerData.instance.ChangeTickets(-GetCardRemovalCost());
        PlayerData.instance.RemoveCard(card);
        // Records a removal in this scene so that Back hides the removal button afterwards.
        alreadyRemovedACard = true;
        PlayerData.instance.cardsRemoved++;

        UpdateTickets();
        Back();
    }

    private void UpdateTickets(){
        tickets.text = PlayerData.instance.GetTickets().ToString();
    }

    public void SelectStage(){
        SceneManager.LoadScene("MainScene");
    }

    public void GoToShop(){
        shop.SetActive(true);
        stageSelection.SetActive(false);
    }

    public void GoToCardRemoval(){
        stageSelection.SetActive(false);
        cardRemoval.SetActive(true);
        deckInspector.gameObject.SetActive(true);
    }

    private int GetCardRemovalCost(){
        // Grows by 20 for each card already removed: 20 for the first removal, 40 for the second,
        // 60 for the third.
        return 20 * (1 + PlayerData.instance.cardsRemoved);
    }

    public void Back(){
        shop.SetActive(false);
        cardRemoval.SetActive(false);
        stageSelection.SetActive(true);

        removalButton.SetActive(!alreadyRemovedACard);

        deckInspector.gameObject.SetActive(false);
    }

    private void SendWarning(string text){
        warningMessage.text = text;
        // HideWarning runs by name after one second, and each warning schedules its own clear.
        Invoke("HideWarning",1);
    }

    private void HideWarning(){
        warningMessage.text = "";
    }
}
