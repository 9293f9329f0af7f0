using UnityEngine;
using Xunit;

/// <summary>Faces brought together join, snap and nest, or flash red.</summary>
public class JoinTests
{
    static readonly Vector3 P = new Vector3(8, 8, -8);
    static readonly Color Selected = new Color(0, 1, 0);

    [Theory]
    [InlineData("Default", "Cube")]
    [InlineData("Fountain", "PentagonalPrism")]
    public void PieceJoinsPieceSnappingFaceToFace(string reward, string piece)
    {
        GameScene s = Play.Start(reward);
        GameObject a = Play.Take(s, piece);
        GameObject b = Play.Take(s, piece);
        Play.Place(s, a, P);
        // b is brought a little off the contact; the join moves it so the faces meet.
        Vector3 off = reward == "Fountain" ? new Vector3(0.15f, 1, 0) : new Vector3(1, 0.15f, 0);
        Play.Bring(s, b, P + off, Vector3.up);

        Assert.Same(a.transform, b.transform.parent);
        Play.Near(reward == "Fountain" ? Vector3.up : Vector3.right, b.transform.position - a.transform.position);
        Assert.Same(a, s.sc.selectedObject);
        Assert.Equal(new Color(0, 0.9f, 0), GameScene.PieceColor(b));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PieceJoinsAssemblyWhileTheProgressDialogShows()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        GameObject b = Play.Take(s, "Cube");
        GameObject c = Play.Take(s, "Cube");
        Play.Place(s, a, P);
        Play.Bring(s, b, P + Vector3.right, Vector3.right);
        Play.Place(s, c, P + Vector3.up * 3);
        Play.Grab(s, c);
        Play.MoveTo(s, c, P + Vector3.up);
        Host.Frame();
        Assert.True(s.progressDialog.activeSelf);
        Play.Release();

        Assert.False(s.progressDialog.activeSelf);
        Assert.Same(a.transform, c.transform.parent);
        Assert.Equal(3, s.sc.computeNumNodes(a.transform));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AssemblyJoinsAssembly()
    {
        GameScene s = Play.Start("CatalanArch");
        GameObject leftBottom = Play.Take(s, "Cube");
        GameObject leftTop = Play.Take(s, "Cube");
        GameObject key = Play.Take(s, "Cube");
        GameObject rightTop = Play.Take(s, "Cube");
        Play.Place(s, leftBottom, P);
        Play.Bring(s, leftTop, P + Vector3.up, Vector3.up);
        Play.Place(s, key, P + new Vector3(4, 1, 0));
        Play.Bring(s, rightTop, P + new Vector3(5, 1, 0), Vector3.right);
        Assert.Equal(2, s.sc.computeNumNodes(key.transform));
        // The join must not hang on the order of the mappings: the one listed last here makes the
        // last combined candidate fail while earlier ones hold.
        var maps = key.GetComponent<AttributesObject3D>().map;
        maps.Add(maps[3]);
        maps.RemoveAt(3);

        Play.Bring(s, key, P + new Vector3(1, 1, 0), Vector3.right);
        // The first check of the contact holds, so on this tie the brought group moves in.
        Assert.Null(leftBottom.transform.parent);
        Assert.Same(leftTop.transform, key.transform.parent);
        Assert.Equal(4, s.sc.computeNumNodes(leftBottom.transform));
        Assert.Empty(Host.Errors);
    }

    /// <summary>Asserts the mover's faces flash dark red for a second, then get the selection green back.</summary>
    static void AssertFlashes(GameScene s, GameObject mover, GameObject other, Vector3 to)
    {
        Play.Place(s, mover, to + Vector3.up * 3);
        Play.Grab(s, mover);
        Play.MoveTo(s, mover, to);
        Host.Frames(2);
        Assert.Equal(new Color(0.5f, 0, 0), GameScene.PieceColor(mover));
        Play.Release();
        Assert.Equal(Selected, GameScene.PieceColor(mover));
        Assert.Null(mover.transform.parent);
        Assert.Null(other.transform.parent);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// A join the target does not hold (two cubes for the house; triangle faces, which no target
    /// joins), and faces of different kinds, flash red.
    /// </summary>
    [Theory]
    [InlineData("SimpleHouse", "Cube", "Cube")]
    [InlineData("Default", "TriangularPrism", "TriangularPrism")]
    [InlineData("Default", "Cube", "TriangularPrism")]
    public void RefusedContactsFlashRed(string reward, string standing, string brought)
    {
        GameScene s = Play.Start(reward);
        GameObject a = Play.Take(s, standing);
        GameObject b = Play.Take(s, brought);
        Play.Place(s, a, P);
        AssertFlashes(s, b, a, P + Vector3.up);
    }
}
