/*
 * One shop entry. SetItemData fills the name, description, price button and sprite from an
 * ItemData and keeps that item, and Buy passes the stored item to StageManager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour{
    [SerializeField] TextMeshProUGUI itemName;
    [SerializeField] TextMeshProUGUI description;
    [SerializeField] TextMeshProUGUI buttonText;
    [SerializeField] Image image;


    private ItemData storedItem;

    public void SetItemData(ItemData data){
        itemName.text = data.itemName;
        description.text = data.itemDescription;

        buttonText.text = $"BUY! ({data.itemCost})";
        
        image.sprite = data.sprite;
        // SetNativeSize resizes the image to the sprite's own pixel size.
        image.SetNativeSize();

        storedItem = data;
    }

    public void Buy(){
        // The entry hides only when the purchase succeeds, so it cannot be bought twice; if
        // tickets are short it stays visible.
        if(StageManager.instance.BuyItem(storedItem))
            gameObject.SetActive(false);
    }

}
