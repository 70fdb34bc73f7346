/*
 * Asset base holding a card's type and rarity; rarity is the value the BoosterHub filters compare.
 */
using UnityEngine;

public class Card : ScriptableObject
{
    public CardType cardType;
    public Rarity rarity;
}
