/*
 * Turns lists of pred, prey and special rule values into player-facing text, one line per rule.
 * Each static method walks its list in order, puts a newline in front of every entry once some
 * text exists, and appends a fixed string chosen by a switch. The prey version can open with a
 * line about the card's size. The figures in the texts are typed into the strings, not read from
 * any value, so changing an effect's amount means editing its text by hand.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no state; every member is static and is called without an instance.
/// </summary>
public class Descriptions
{
    /// <summary>
    /// Lines come out in list order, so a rule listed twice is written twice, and an empty list
    /// gives an empty string. For example GiveTwiceThePoints then WontRegurgitate gives the
    /// twice-the-Points line, a newline, then the never-lets-prey-escape line.
    /// </summary>
    public static string GetDescriptionPred(List<PredRules> rules)
    {
        string description = "";

        foreach (PredRules rule in rules)
        {
            // The check is on the text built so far, not on the loop position, so the first entry
            // gets no newline and every later one does once anything has been written.
            if (description != "")
            {
                description += "\n";
            }
            // A rule with no case adds no text, but if text came before it the newline is still
            // added, giving an empty line before the next rule or a trailing newline when it is
            // last; a new PredRules value needs its own case here to show anything.
            switch (rule)
            {
                case PredRules.GiveTwiceThePoints:
                    description += "Each prey digested gives twice the Points";
                    break;
                case PredRules.WontRegurgitate:
                    description += "Never lets prey escape";
                    break;

                case PredRules.IgnoreAcidResistance:
                    description += "Ignores Digestive Resistance";
                    break;
                case PredRules.GainsDigestionPerPreyDigested:
                    description += "+1 Digestion per digested prey";
                    break;
                case PredRules.GainsCapacityPerPreyDigested:
                    description += "+1 Capacity per digested prey";
                    break;
                case PredRules.GainsCapacityAndDigestionPerPreyDigested:
                    description += "+1 Capacity and Digestion per digested prey";
                    break;
                // The three adjacency rules differ only in the amount written; the level-up,
                // insta-digestion and points-per-prey groups follow the same pattern.
                case PredRules.Gives1DigestionToAdyecentPreds:
                    description += "+1 Digestive Power to adjacent preds";
                    break;
                case PredRules.Gives2DigestionToAdyecentPreds:
                    description += "+2 Digestive Power to adjacent preds";
                    break;
                case PredRules.Gives3DigestionToAdyecentPreds:
                    description += "+3 Digestive Power to adjacent preds";
                    break;
                case PredRules.GainRedrawWhenDigestPrey:
                    description += "+1 Redraw Hand each time you digest prey";
                    break;
                case PredRules.GivesPointsWhenLevelUp1:
                    description += "+10 Points each time a pred Level Ups";
                    break;
                case PredRules.GivesPointsWhenLevelUp2:
                    description += "+20 Points each time a pred Level Ups";
                    break;
                case PredRules.GivesPointsWhenLevelUp3:
                    description += "+30 Points each time a pred Level Ups";
                    break;
                case PredRules.GainRedrawPreyWhenDigestPrey:
                    description += "+1 Redraw Prey each time you digest prey";
                    break;
                // This rule's text is shown as three question marks rather than a description of
                // its effect.
                case PredRules.NegativePoints:
                    description += "???";
                    break;
                case PredRules.InstaDigestion10Chance:
                    description += "10% chance of Insta-Digestion";
                    break;
                case PredRules.InstaDigestion20Chance:
                    description += "20% chance of Insta-Digestion";
                    break;
                case PredRules.InstaDigestion30Chance:
                    description += "30% chance of Insta-Digestion";
                    break;
                // The name matches DeckManager.ScareRandomPrey, which removes prey from random
                // table spots; this method only supplies the text.
                case PredRules.ScareRandomPrey:
                    description += "Scares a random prey at the end of each turn";
                    break;
                case PredRules.CantBeRemoved:
                    description += "Can't be removed";
                    break;
                case PredRules.PointsPerPreyInside1:
                    description += "+1 Point per Prey inside each turn";
                    break;
                case PredRules.PointsPerPreyInside2:
                    description += "+2 Points per Prey each turn";
                    break;
                case PredRules.PointsPerPreyInside3:
                    description += "+3 Points per Prey inside each turn";
                    break;
                case PredRules.PointsPerPreyInside5:
                    description += "+5 Points per Prey inside each turn";
                    break;
                case PredRules.ReduceSpecialCost:
                    description += "-1 Cost for Special Cards";
                    break;
                case PredRules.RandomizeWhenPlayed:
                    description += "Gains a random effect when seated";
                    break;
                case PredRules.InstaDigestPrey:
                    description += "Insta-Digest prey";
                    break;
                case PredRules.RemovesRulesFromConsumedPrey:
                    description += "Removes Rules from consumed prey";
                    break;
                case PredRules.FoxMelter:
                    description += "Digests foxgirls twice as fast";
                    break;
                case PredRules.GainPreyRedrawEachTurn:
                    description += "+1 Redraw Prey each turn";
                    break;
                case PredRules.TFRandomPrey:
                    // The name matches DeckManager.TFRandomPrey, which turns table prey into the
                    // shared food card; this method only supplies the text.
                    description += "Transform a random prey into Food each turn";
                    break;
                case PredRules.TransformIntoWerewolfAfterDigesting:
                    description += "Transforms into a Werewolf after digesting a prey";
                    break;
                case PredRules.GivesAGiftEachTurn:
                    description += "Gives a gift to a seated pred each turn";
                    break;
            }
        }
        return description;
    }

    /// <summary>
    /// size is the capacity the prey takes. Above 1 it writes a line such as "Takes 3 capacity" for
    /// size 3; below 1, including 0 and negatives, it says the prey takes no space; exactly 1
    /// writes no size line.
    /// </summary>
    public static string GetDescriptionPrey(List<PreyRules> rules, int size)
    {
        string description = "";
        if (size > 1)
        {
            description += "Takes " + size.ToString() + " capacity";
        }
        else if (size < 1)
        {
            description += "Doesn't take any space";
        }

        // The size line counts as earlier text, so the first rule goes on a new line after it. For
        // example size 2 with EscapeChance20 gives "Takes 2 capacity", a newline, then the 20%
        // escape line.
        foreach (PreyRules rule in rules)
        {
            if (description != "")
            {
                description += "\n";
            }
            // An unlisted prey rule behaves as in the pred method: a newline if text came before,
            // and no text of its own.
            switch (rule)
            {
                // The resistance rules for 1, 2, 3 and 10 share one wording and differ only in the
                // number.
                case PreyRules.ReducedDigetionDamageBy1:
                    description += "Resist Digestion by 1";
                    break;
                case PreyRules.ReducedDigetionDamageBy2:
                    description += "Resist Digestion by 2";
                    break;
                case PreyRules.ReducedDigetionDamageBy3:
                    description += "Resist Digestion by 3";
                    break;
                case PreyRules.EscapeChance20:
                    description += "20% chance of escaping before digestion";
                    break;
                case PreyRules.EscapeChance50:
                    description += "50% chance of escaping before digestion";
                    break;
                case PreyRules.EscapesIfAlone:
                    description += "Escapes before digestion if alone";
                    break;
                case PreyRules.AllOtherCopiesAreWorth1More:
                    description += "When digested all other copies are worth + 1";
                    break;
                case PreyRules.RemovePredFromPlay:
                    description += "When Digested the pred has to leave their Seat";
                    break;
                case PreyRules.Indigestion25:
                    description += "25% chance of causing indigestion";
                    break;
                case PreyRules.ReducedDigetionDamageBy10:
                    description += "Resist Digestion by 10";
                    break;
                case PreyRules.Gives1CapacityOnDigestion:
                    description += "+1 Capacity when digested";
                    break;
                case PreyRules.WorthMoreTheMoreFoxgirls:
                    description += "+1 per foxgirl digested";
                    break;
                case PreyRules.Gives1DigestionOnDigestion:
                    description += "+1 Digestion when digested";
                    break;
                case PreyRules.Gives1EnergyOnDigestion:
                    description += "+1 Energy next turn when digested";
                    break;
                case PreyRules.EscapesIfHasCompany:
                    description += "Escapes before digestion if not alone";
                    break;
                case PreyRules.EveryTurnGainsPoints:
                    description += "+4 Points every turn on the table";
                    break;
                case PreyRules.Removes1DigestionOnDigestion:
                    description += "-1 Digestion when digested";
                    break;
                case PreyRules.Gives1DigestionAndCapacityOnDigestion:
                    description += "+1 Digestion and Capacity when digested";
                    break;

            }
        }

        return description;
    }

    /// <summary>
    /// Same pattern as the pred method without a size line; an empty list gives an empty string and
    /// an unlisted rule adds only the separating newline.
    /// </summary>
    public static string GetDescriptionSpecial(List<SpecialRules> rules)
    {
        string description = "";
        foreach (SpecialRules rule in rules)
        {
            if (description != "")
            {
                description += "\n";
            }
            switch (rule)
            {
                case SpecialRules.RemoveFromSpot:
                    description += "Remove target pred from their seat";
                    break;

                case SpecialRules.Shrink:
                    description += "Target prey no longer takes space";
                    break;
                case SpecialRules.Growth:
                    description += "Target pred has +1 capacity";
                    break;
                case SpecialRules.InstaDigestion:
                    description += "Target pred insta-digest all prey inside them";
                    break;
                case SpecialRules.DigestivePill:
                    description += "Target pred has +1 Digestion Power";
                    break;
                case SpecialRules.RedrawPrey:
                    description += "+1 Redraw Prey Charge";
                    break;
                case SpecialRules.Rub:
                    description += "+2 points per prey inside target pred";
                    break;
                case SpecialRules.Charm:
                    description += "Target prey HP is now 1";
                    break;
                case SpecialRules.RemoveRules:
                    description += "Remove Rules from Target prey";
                    break;
                case SpecialRules.Massage:
                    description += "Triggers Digestion of target pred";
                    break;
                case SpecialRules.FullTour:
                    description += "Release prey from pred target without digesting them";
                    break;
                case SpecialRules.TransformIntoFood:
                    description += "Transform Target Prey into a Food card";
                    break;
                case SpecialRules.IncreasePoints:
                    description += "+50 points to Target Prey";
                    break;

                case SpecialRules.IncreasePointsAndHP:
                    description += "+10 Points and HP to Target Prey";
                    break;
                case SpecialRules.Remove:
                    description += "Remove Target Card from the field";
                    break;
                case SpecialRules.LevelUp:
                    description += "Level Up Target Pred (If possible)";
                    break;


            }
        }
        // Returned unchanged; where the lines appear is up to the caller.
        return description;
    }
}
