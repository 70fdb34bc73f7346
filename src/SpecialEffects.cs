/*
 * Applies a special card's rules to one pred, one prey or the whole field. The plural methods
 * apply each rule in list order through the single-rule methods. Those switch on the rule and call
 * into the target or PlayManager. Rules a method does not handle fall through to default and do
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialEffects
{
    public static void ApplyEffectsToPred(VisualPred target, List<SpecialRules> rules){
        foreach(SpecialRules rule in rules){
            ApplyEffectToPred(target, rule);
        }
    }
    public static void ApplyEffectsToPrey(VisualPrey target, List<SpecialRules> rules){
        foreach(SpecialRules rule in rules){
            ApplyEffectToPrey(target, rule);
        }
    }

    public static void ApplyEffectsToTheField(List<SpecialRules> rules){
        foreach(SpecialRules rule in rules){
            ApplyEffectToTheField(rule);
        }
    }

    /// <summary>
    /// Only RedrawPrey has a field effect, and it grants one extra prey redraw charge.
    /// </summary>
    public static void ApplyEffectToTheField(SpecialRules rule){
        if(rule == SpecialRules.RedrawPrey)
            PlayManager.instance.ChangePreyRedrawCharges(1);
    }
    

    public static void ApplyEffectToPred(VisualPred target, SpecialRules rule){
        switch (rule)
        {
            // RemoveFromSpot and Remove act the same on a pred: both remove it through
            // PlayManager.
            case SpecialRules.RemoveFromSpot:
                PlayManager.instance.RemovePred(target);
                break;
            case SpecialRules.Growth:
                target.ChangeCapacity(1);
                break;
            case SpecialRules.Remove:
                PlayManager.instance.RemovePred(target);
                break;
            case SpecialRules.DigestivePill:
                target.ChangeDigestivePower(1);
                break;
            case SpecialRules.InstaDigestion:
                // After forced digestion PlayManager rechecks the preds, so any that now qualify
                // for removal are cleared in the same step.
                target.DigestPreyInside(9999);
                PlayManager.instance.CheckPredsForRemoval();
                break;
            case SpecialRules.Rub:
                // Points are twice the number of prey inside; for example, three prey give 6
                // points.
                PlayManager.instance.GainPoints(target.NumberOfPreyInside() * 2);
                break;
            case SpecialRules.Massage:
                // Runs the same digest-and-recheck sequence as InstaDigestion, but passes 0 as the
                // argument.
                target.DigestPreyInside(0);
                PlayManager.instance.CheckPredsForRemoval();
                break;
            case SpecialRules.FullTour:
                target.ReleasePreyInside();
                break;
            case SpecialRules.LevelUp:
                target.LevelUp();
                break;
            default:
                break;
        }
    }

    public static void ApplyEffectToPrey(VisualPrey target, SpecialRules rule){
        switch (rule)
        {
            case SpecialRules.Shrink:
                target.ChangeSize(0);
                break;
            case SpecialRules.Charm:
                target.OverrideHP(1);
                break;
            case SpecialRules.Remove:
                // On a prey, Remove takes it off the board through the prey itself, unlike the
                // pred case, which goes through PlayManager.
                target.RemovePreyFromBoard();
                break;
            case SpecialRules.RemoveRules:
                target.RemoveRules();
                break;
            case SpecialRules.TransformIntoFood:
                // The prey's card is replaced by PlayManager's food card, and dragging is then
                // forced on for it.
                target.SetCard(PlayManager.instance.foodCard);
                target.ForceDragEnabled();
                break;
            case SpecialRules.IncreasePoints:
                target.ChangePoints(50);
                break;
            case SpecialRules.IncreasePointsAndHP:
                // Adds 10 HP and 10 points, where IncreasePoints adds 50 points alone.
                target.ChangeHP(10);
                target.ChangePoints(10);
                break;
            default:
                break;
        }
    }
}
