using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Card asset for a predator; level2 and level3 add to capacity and digestion and may replace the
/// rules, and the favorite bonuses apply while it is the player's favorite pred.
/// </summary>
[CreateAssetMenu(fileName = "Pred", menuName = "ScriptableObjects/Pred", order = 0)]
public class Pred : Card
{
    [Header("Stats")]
    public string cardName;
    public int cost = 1;
    public int capacity = 1;
    public int digestivePower = 1;
    public List<PredRules> rules;
    public PredLevel level2;
    public PredLevel level3;

    [Header("Favorite")]
    public int favoriteDigestion;
    public int favoriteCapacity;
    public int favoriteCost;
    /// <summary>
    /// Percentage by which each stage goal rises while this pred is the favorite.
    /// </summary>
    public int favoriteGoalModifier;

    [Header("Images")]
    public Sprite defaultImage;
    public Sprite fullImage;
    public Sprite povImage;
    public Sprite internalImage;
    public Color internalColor = Color.white;

    [Header("Sounds")]
    public AudioClip swallowNoises;
    public AudioClip digestionNoises;
    public AudioClip burp;
    public AudioClip internalsounds;

    [Header("Dialogues")]
    public List<PreyDialogue> preyDialogues;
    public List<string> genericDialogues;
}

[System.Serializable]
public class PredLevel
{
    public List<PredRules> rules;
    public int additionalCapacity;
    public int additionalDigestion;
}
