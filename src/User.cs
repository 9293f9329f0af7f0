using System.Collections.Generic;

/// <summary>
/// The player; inventories is indexed by campaign id.
/// </summary>
[System.Serializable]
public class User {
    public List<Inventory> inventories = new List<Inventory>();
}
