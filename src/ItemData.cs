using UnityEngine;

/// <summary>
/// Shop item asset; while held, its amount adds to the player's total of its effectType.
/// </summary>
[CreateAssetMenu(fileName = "Item", menuName = "ScriptableObjects/Item", order = 3)]
public class ItemData : ScriptableObject
{
    public string itemName;
    public string itemDescription;
    public int itemCost;
    public Sprite sprite;
    public EffectType effectType;
    public int amount = 1;
}
