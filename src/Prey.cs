/*
 * Card asset describing a prey: its name, image, rules, gender, fox flag, dialogue lines, and
 * experience, health and size, each of the last three defaulting to 1.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Prey", menuName = "ScriptableObjects/Prey", order = 2)]
public class Prey : Card{
    public string cardName;
    public Sprite image;
    public List<PreyRules> rules;

    public Gender gender;
    public bool isFox = false;

    [Header("Dialogues")]
    public List<string> genericDialogues;
    public List<PredDialogue> predDialogues;

    public int exp = 1, health = 1, size = 1;
}
