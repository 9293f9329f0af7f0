using System.Collections.Generic;

[System.Serializable]
public class Inventory {
    public List<InventoryItem> items = new List<InventoryItem>();

    /// <summary>
    /// Adds quantity to the item of that reward, making the item if there is none yet.
    /// </summary>
    public void Add(RewardType reward, int quantity) {
        InventoryItem item = items.Find(x => x.name == reward);
        if (item == null) {
            item = new InventoryItem();
            item.name = reward;
            items.Add(item);
        }
        item.quantity += quantity;
    }
}
