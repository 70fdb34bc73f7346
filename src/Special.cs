/*
 * Card asset for a special: its name, a cost defaulting to 1, a sprite, the rules it applies and
 * the kind of target it takes.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Special", menuName = "ScriptableObjects/Special", order = 1)]
public class Special : Card
{
    [Header("Stats")]
    public string cardName;
    public int cost = 1;
    public Sprite sprite;
    public List<SpecialRules> rules;
    public SpecialTarget target;
}
