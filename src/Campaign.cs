/// <summary>
/// A serializable holder for one campaign's integer id and nothing else.
/// </summary>
[System.Serializable]
public class Campaign {
    public int id;
}
