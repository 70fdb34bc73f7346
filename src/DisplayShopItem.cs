/*
 * Passes the assigned item data to its shop item once at Start.
 */
using UnityEngine;

public class DisplayShopItem : MonoBehaviour
{
    public ShopItem item;
    public ItemData data;

    private void Start()
    {
        item.SetItemData(data);
    }
}
