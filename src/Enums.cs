/// <summary>
/// The kinds, rarities, targets, modes, spots and rules that the cards and items name.
/// </summary>
public enum CardType { PRED, PREY, SPECIAL }

/// <summary>
/// Declared in the order Common, Uncommon, Rare, so their underlying values are 0, 1 and 2.
/// </summary>
public enum Rarity { Common, Uncommon, Rare }

/// <summary>
/// none means a seated pred; anyCard takes a pred first, then a prey.
/// </summary>
public enum SpecialTarget { none, prey, anyCard, field }

/// <summary>
/// MainMenu starts Quickplay in MainScene directly, and Campaign and Infinite in BoosterHub.
/// </summary>
public enum Modes { Quickplay, Campaign, Infinite }

/// <summary>
/// The main scene builder marks only the five seats as SeatSpot.
/// </summary>
public enum TypesOfSpot { HandSpot, TableSpot, SeatSpot }

public enum Gender { Female, Male }

public enum EffectType
{
    CapacityFavoritePred, CostDiscountFavoritePred, DigestionFavoritePred, ExtraCapacity, ExtraDigestion,
    GlobalInstaDigestChance, IncreasedCap, MultipleFavoritePredCopies, OneMoreTry, ShuffleWhenOutOfCards,
    TwiceAsCardsPerPack
}

/// <summary>
/// PlayManager checks these at each end of turn. Each PointsPerPreyInside rule adds its multiple of
/// the prey inside; for example, three prey under PointsPerPreyInside2 give 6 points. A pred with
/// several of these rules scores each one. InstaDigestPrey makes that turn's digestion call pass
/// 9999 instead of 0.
/// </summary>
public enum PredRules
{
    GiveTwiceThePoints, WontRegurgitate, IgnoreAcidResistance, GainsDigestionPerPreyDigested,
    GainsCapacityPerPreyDigested, GainsCapacityAndDigestionPerPreyDigested, Gives1DigestionToAdyecentPreds,
    Gives2DigestionToAdyecentPreds, Gives3DigestionToAdyecentPreds, GainRedrawWhenDigestPrey,
    GivesPointsWhenLevelUp1, GivesPointsWhenLevelUp2, GivesPointsWhenLevelUp3, GainRedrawPreyWhenDigestPrey,
    NegativePoints, InstaDigestion10Chance, InstaDigestion20Chance, InstaDigestion30Chance, ScareRandomPrey,
    CantBeRemoved, PointsPerPreyInside1, PointsPerPreyInside2, PointsPerPreyInside3, PointsPerPreyInside5,
    ReduceSpecialCost, RandomizeWhenPlayed, InstaDigestPrey, RemovesRulesFromConsumedPrey, FoxMelter,
    GainPreyRedrawEachTurn, TFRandomPrey, TransformIntoWerewolfAfterDigesting, GivesAGiftEachTurn
}

/// <summary>
/// EveryTurnGainsPoints raises a table prey's points by 4 at each end of turn.
/// </summary>
public enum PreyRules
{
    ReducedDigetionDamageBy1, ReducedDigetionDamageBy2, ReducedDigetionDamageBy3, EscapeChance20, EscapeChance50,
    EscapesIfAlone, AllOtherCopiesAreWorth1More, RemovePredFromPlay, Indigestion25, ReducedDigetionDamageBy10,
    Gives1CapacityOnDigestion, WorthMoreTheMoreFoxgirls, Gives1DigestionOnDigestion, Gives1EnergyOnDigestion,
    EscapesIfHasCompany, EveryTurnGainsPoints, Removes1DigestionOnDigestion, Gives1DigestionAndCapacityOnDigestion
}

public enum SpecialRules
{
    RemoveFromSpot, Shrink, Growth, InstaDigestion, DigestivePill, RedrawPrey, Rub, Charm, RemoveRules, Massage,
    FullTour, TransformIntoFood, IncreasePoints, IncreasePointsAndHP, Remove, LevelUp
}
