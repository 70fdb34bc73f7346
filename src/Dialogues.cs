/// <summary>
/// A line a pred says after digesting that prey.
/// </summary>
[System.Serializable]
public class PreyDialogue
{
    public Prey prey;
    public string Dialogue;
}

/// <summary>
/// A line a prey says inside that pred.
/// </summary>
[System.Serializable]
public class PredDialogue
{
    public Pred pred;
    public string Dialogue;
}
