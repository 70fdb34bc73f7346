using System.Collections.Generic;

/// <summary>
/// One pack offered in the booster hub.
/// </summary>
public struct Booster
{
    public List<Card> cards;
    public string boosterName;
}
