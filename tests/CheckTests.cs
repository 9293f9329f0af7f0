/*
 * Drives the game through Play to assemble pieces around the point P, then presses ready and
 * checks either the success path or the failure-and-retry path. The success path covers the finish
 * panel, a single inventory reward and the scene change on results. The last test saves an
 * assembly as a stock entry, then spawns a copy from it and removes it. Build puts the first piece
 * at P and brings each further piece to P plus its offset, so every offset is measured from the
 * first piece, and it returns the top of the joined hierarchy. Each test ends by asserting that
 * Host.Errors stayed empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Saved assemblies, and checking the result.</summary>
public class CheckTests
{
    static readonly Vector3 P = new Vector3(8, 8, -8);

    /// <summary>Takes the pieces and joins each onto the first, at its offset from it.</summary>
    static GameObject Build(GameScene s, string first, params (string piece, Vector3 at)[] others)
    {
        GameObject root = Play.Take(s, first);
        Play.Place(s, root, P);
        foreach ((string piece, Vector3 at) in others)
            Add(s, piece, at);
        // A join may nest the first piece under a later one, so the top of its hierarchy is
        // returned rather than root itself.
        return MovementController.GetParent(root.transform).gameObject;
    }

    /// <summary>Takes a piece and brings it to the offset from P along that offset.</summary>
    static void Add(GameScene s, string piece, Vector3 at)
    {
        // Bring starts the piece at to + away * 3, which here is P + 4 * at; for at (0, 0.5, 0) it
        // starts at P + (0, 2, 0) and is dragged in from above.
        Play.Bring(s, Play.Take(s, piece), P + at, at);
    }

    [Theory]
    [InlineData("SimpleHouse")]
    [InlineData("Default")]
    public void ReadyOnTheTargetSucceedsAndRewardsOnce(string reward)
    {
        GameScene s = Play.Start(reward);
        // Turned on so that the check after the results click shows that leaving clears it.
        s.persist.to3D = true;
        if (reward == "SimpleHouse")
            Build(s, "Cube", ("Piramide", new Vector3(0, 0.5f, 0)));
        else
            // The L is built turned about y (the side cube on the left), so the check must turn it.
            Build(s, "Cube", ("Cube", Vector3.up), ("Cube", -Vector3.right));

        // Two presses, yet a single item of quantity 1: the second press grants no further reward.
        Play.Click(s.ready);
        Play.Click(s.ready);
        Assert.True(s.success.gameObject.activeSelf);
        Assert.False(s.fail.gameObject.activeSelf);
        Assert.False(s.retry.interactable);
        InventoryItem item = Assert.Single(s.inventory.items);
        Assert.Equal(s.persist.reward, item.name);
        Assert.Equal(1, item.quantity);

        Play.Click(s.results);
        Assert.False(s.persist.to3D);
        Assert.Equal(3, SceneManager.loadedSceneIndex);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ReadyOnAnotherShapeFailsAndRetryCloses()
    {
        GameScene s = Play.Start("CatalanArch");
        Build(s, "Cube", ("Cube", Vector3.up), ("Cube", new Vector3(1, 1, 0)), ("Cube", new Vector3(2, 1, 0)));
        foreach (int pieces in new[] { 4, 5 })
        {
            // Four cubes are too few; the fifth on top of the right pillar gives the arch's pieces
            // in another shape.
            if (pieces == 5)
                Add(s, "Cube", new Vector3(2, 2, 0));
            Assert.Equal(pieces, s.sc.computeNumNodes(s.sc.selectedObject.transform));
            Play.Click(s.ready);
            Assert.True(s.finishPanel.activeSelf);
            Assert.True(s.fail.gameObject.activeSelf);
            Assert.False(s.success.gameObject.activeSelf);
            Assert.True(s.retry.interactable);
            Play.Click(s.retry);
            Assert.False(s.finishPanel.activeSelf);
            Assert.False(s.fail.gameObject.activeSelf);
        }
        Assert.Empty(s.inventory.items);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SavedAssemblySpawnsCopiesUntilRemoved()
    {
        GameScene s = Play.Start("Default");
        Build(s, "Cube", ("Cube", Vector3.right));
        Play.Click(s.save);
        Button entry = s.StockButton("Untitled");
        Assert.Equal(4, s.StockCount("Untitled"));
        Image snapshot = entry.transform.GetChild(2).GetComponent<Image>();
        Assert.Equal(s.photoCamera.pixelWidth, snapshot.sprite.texture.width);
        entry.GetComponentInChildren<InputField>().text = "Bridge";
        Assert.Same(entry, s.StockButton("Bridge"));

        Play.Click(entry);
        GameObject copy = s.sc.objects[s.sc.objects.Count - 1];
        Assert.True(copy.activeInHierarchy);
        Assert.Equal(2, s.sc.computeNumNodes(copy.transform));
        // Spawning the two-cube copy draws two from Cube (8 to 6) and one from the saved entry (4
        // to 3).
        Assert.Equal(6, s.StockCount("Cube"));
        Assert.Equal(3, s.StockCount("Bridge"));

        Play.Click(entry.transform.GetChild(entry.transform.childCount - 1).GetComponent<Button>());
        Assert.Null(s.StockButton("Bridge"));
        Play.Click(s.save);
        Play.Click(s.tool3);
        // With the third tool picked, clicking the new entry removes it.
        Play.Click(s.StockButton("Untitled"));
        Assert.Null(s.StockButton("Untitled"));
        Assert.Empty(s.sc.complexObjects);
        Assert.Empty(Host.Errors);
    }
}
