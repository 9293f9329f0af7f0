/*
 * Holds one serializable inventory entry with its reward kind, counts, goals, type and a five-slot
 * cost array. loadTexture must run first, or getDisplayTexture returns null, and it builds a
 * Resources path from the name.
 */
using UnityEngine;

[System.Serializable]
public class InventoryItem {
    public RewardType name;
    public int quantity;
    public int campaignGoal;
    public int initialGoal;
    private string texturePath;
    private Texture displayTexture;
    public InventoryItemType type;
    public int[] cost = new int[5];

    public void loadTexture() {
        texturePath = "Textures/" + name.ToString();
        displayTexture = getTextureFromPath();
    }

    private Texture getTextureFromPath() {
        return Resources.Load<Texture>(texturePath);
    }

    internal Texture getDisplayTexture() {
        return displayTexture;
    }
}
