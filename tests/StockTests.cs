/*
 * Plays the stock panel as a player would, checking counts, colours, positions and panels after
 * opening, taking, selecting, dragging, turning with sliders, deleting and resetting. Pieces come
 * from Play.Take, which returns the newest entry of sc.objects, and counts are read back through
 * StockCount. Painted compares the colours of a piece's own faces and skips nested pieces, so the
 * selection's green can be told apart by level. Every test ends by asserting that Host.Errors
 * stayed empty.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The stock as a player uses it: open, take, select, drag, turn, delete, reset.</summary>
public class StockTests
{
    static readonly Color Green = new Color(0, 1, 0);

    /// <summary>Whether every face of the piece itself (not of pieces nested in it) has colour c.</summary>
    static bool Painted(GameObject piece, Color c)
    {
        // Children tagged Object3D are nested pieces and are skipped; a piece with no other
        // children counts as painted.
        return piece.transform.Cast<Transform>().Where(f => f.tag != "Object3D").All(f => f.GetComponent<Renderer>().material.color == c);
    }

    [Fact]
    public void OpeningShowsTheRewardsTargetAndAFullStock()
    {
        // "None" matches none of the named targets and is expected to fall to the default one.
        foreach (string reward in new[] { "SimpleHouse", "Fountain", "CatalanArch", "None" })
        {
            GameScene s = Play.Start(reward);
            GameObject target = reward == "SimpleHouse" ? s.targetSimpleHouse : reward == "Fountain" ? s.targetFountain
                : reward == "CatalanArch" ? s.targetCatalanArch : s.targetDefault;
            Assert.Same(target, s.sc.getTarget());
            GameObject copy = GameObject.Find(target.name + "(Clone)");
            Assert.Equal(target.transform.position, copy.transform.position);
            // Every piece and face of the target is registered once.
            int parts = copy.GetComponentsInChildren<AttributesObject3D>().Length + copy.GetComponentsInChildren<AttributesFigures>().Length;
            // Only registered objects under the original target are counted, each once however
            // many ids map to it, and that must match the pieces plus faces found in its clone.
            Assert.Equal(parts, s.sc.target_ids.Values.Distinct().Count(go => Commands.Under(go.transform, target.transform)));
            Assert.Equal(4, s.content.transform.childCount);
            string[] names = { "Cube", "TriangularPrism", "PentagonalPrism", "Piramide" };
            for (int i = 0; i < 4; i++)
            {
                Transform entry = s.content.transform.GetChild(i);
                Assert.Equal(new[] { names[i], "10" }, entry.GetComponentsInChildren<Text>().Select(t => t.text));
                // The last entry's sprite is named Pyramide, unlike its label Piramide.
                Assert.Equal(i < 3 ? names[i] : "Pyramide", entry.GetChild(2).GetComponent<Image>().sprite.name);
                Assert.True(entry.GetComponent<Button>().IsInteractable());
            }
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void TakingPiecesPlacesThemApartInTheBoxAndCountsTheStockDown()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        Color first = GameScene.PieceColor(a);
        Assert.Equal(9, s.StockCount("Cube"));
        Play.Select(s, a);
        Play.Click(s.save);
        // The saved one-cube entry shows 9, the same as Cube; as Cube later falls to 8 and to 0,
        // it follows to 8 and 0.
        Assert.Equal(9, s.StockCount("Untitled"));
        // With the finish panel open nothing is put in play, so nothing is taken.
        Play.Click(s.ready);
        Play.Click(s.StockButton("Cube"));
        Assert.True(s.sc.objects.Count == 1 && s.StockCount("Cube") == 9);
        Play.Click(s.retry);
        Play.Take(s, "Cube");
        Assert.Equal(8, s.StockCount("Untitled"));
        for (int i = 0; i < 8; i++)
        {
            Play.Take(s, "Cube");
        }
        // An eleventh click on the emptied button adds nothing: ten pieces stay in play and both
        // counts stay at 0.
        Play.Click(s.StockButton("Cube"));

        Assert.Equal(10, s.sc.objects.Count);
        Assert.True(s.StockCount("Cube") == 0 && s.StockCount("Untitled") == 0);
        Assert.False(s.StockButton("Cube").IsInteractable() || s.StockButton("Untitled").IsInteractable());
        // a was selected and painted green, so its colour from before the selection stands first.
        Color[] colours = s.sc.objects.Skip(1).Select(GameScene.PieceColor).Prepend(first).ToArray();
        Assert.Equal(10, colours.Select(c => (c.r, c.g, c.b)).Distinct().Count());
        // No colour has all three channels above 0.75, so none is close to white, and all ten
        // differ.
        Assert.DoesNotContain(colours, c => c.r > .75f && c.g > .75f && c.b > .75f);
        for (int i = 0; i < 10; i++)
        {
            Vector3 p = s.sc.objects[i].transform.position;
            Assert.True(p.x >= .5f && p.x <= 16.4f && p.y >= .5f && p.y <= 16.4f && p.z >= -16.4f && p.z <= -.5f);
            Assert.True(i == 0 || Painted(s.sc.objects[i], colours[i]));
            // Each piece stands more than 1.7 from every piece taken before it.
            Assert.All(s.sc.objects.Take(i), o => Assert.True((o.transform.position - p).magnitude > 1.7f));
        }
        // A piece put back turns the button on again.
        Play.Select(s, a);
        Play.Click(s.delete);
        Play.Click(s.destroyYes);
        Assert.True(s.StockCount("Cube") == 1 && s.StockButton("Cube").IsInteractable());
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The assembly is the default target's L: b joined on top of a, then c beside the root, so two
    /// pieces are nested side by side under the root.
    /// </summary>
    [Fact]
    public void SelectingPaintsTheRootGreenByLevelAndAnotherClickGivesItsColoursBack()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        // Colours are read right after each take, before selection or joining repaints the faces.
        Color[] colours = { GameScene.PieceColor(a), default, default };
        Play.Place(s, a, new Vector3(8, 8, -8));
        GameObject b = Play.Take(s, "Cube");
        colours[1] = GameScene.PieceColor(b);
        Play.Bring(s, b, a.transform.position + Vector3.up, Vector3.up);
        // Either a or b may end up as the root after the join, so the root is looked up.
        GameObject root = MovementController.GetParent(a.transform).gameObject;
        GameObject c = Play.Take(s, "Cube");
        colours[2] = GameScene.PieceColor(c);
        Play.Bring(s, c, root.transform.position + Vector3.right, Vector3.right);
        Assert.Equal(2, root.transform.Cast<Transform>().Count(t => t.tag == "Object3D"));
        GameObject d = Play.Take(s, "Cube");
        Color own = GameScene.PieceColor(d);
        Play.Select(s, d);
        // d keeps a turn of 90 about Y, so the slider can be seen to follow the selection.
        new Commands(s, TextWriter.Null).Execute("slide Y 90");

        // Clicking a nested piece selects the whole assembly's root.
        Play.Select(s, b == root ? a : b);
        Assert.Same(root, s.sc.selectedObject);
        Assert.True(Painted(root, Green));
        // Nested pieces under the selected root get a darker 0.9 green instead of full green.
        Assert.All(new[] { a, b, c }.Where(x => x != root), x => Assert.True(Painted(x, new Color(0, .9f, 0))));
        Assert.True(Painted(d, own));
        Assert.True(s.save.IsInteractable() && s.delete.IsInteractable() && s.ready.IsInteractable() && s.rotatePanel.activeSelf);
        // The slider shows the selected root's own turn, 0 here, and d's 90 comes back once d is
        // selected.
        Assert.Equal(0, s.sliderY.value);

        Play.Select(s, d);
        // Selecting d gives the assembly its own colours back.
        Assert.True(Painted(a, colours[0]) && Painted(b, colours[1]) && Painted(c, colours[2]));
        Assert.True(Painted(d, Green));
        Assert.Equal(90, s.sliderY.value);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DraggingMovesThePieceAcrossTheViewFreezesItAndPansAtTheEdge()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        // Seen from the front, a drag moves only x and y, so z is kept.
        float z = a.transform.position.z;
        Play.Drag(s, a, new Vector3(6, 10, -3));
        Play.Near(new Vector3(6, 10, z), a.transform.position);
        Assert.Equal(RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation, a.GetComponent<Rigidbody>().constraints);

        // Held at the right edge: the camera pans right (-x here) 5 units a second; the piece stays in the box.
        Vector3 camera = s.mainCamera.transform.position;
        Input.mousePosition = s.ClickPoint(a);
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.mousePosition = new Vector3(Screen.width - 10, Input.mousePosition.y, 0);
        Host.Frames(10);
        Input.SetMouseButton(0, false);
        Host.Frames(56);
        // Ten frames at 5 units a second pan the camera by 50 * Time.deltaTime along -x, while the
        // released piece stays where it was.
        Play.Near(camera - new Vector3(10 * 5 * Time.deltaTime, 0, 0), s.mainCamera.transform.position);
        Play.Near(new Vector3(6, 10, z), a.transform.position);

        // Seen from the side it moves in y and z only.
        Play.Orbit(37.5f);
        Play.Drag(s, a, new Vector3(12, 7, -5));
        // From the side the target's x of 12 is ignored; the piece keeps x 6 and takes y 7 and z
        // -5.
        Play.Near(new Vector3(6, 7, -5), a.transform.position);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SlidersTurnThePieceAboutItsCentreByTheChangeOfAngle()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        Vector3 at = a.transform.position;
        Play.Select(s, a);
        var host = new Commands(s, TextWriter.Null);
        // Each slide sets a new angle and the piece turns by the change: Y going from 90 to 60
        // turns it by -30, leaving 60 about Y overall.
        Assert.True(host.Execute("slide Y 90") && host.Execute("slide Y 60") && host.Execute("slide X 30"));

        // The X turn comes after the Y turn and is about the world x axis, which is why it
        // multiplies from the left.
        Quaternion turn = Quaternion.AngleAxis(30, Vector3.right) * Quaternion.AngleAxis(60, Vector3.up);
        Play.Near(at, a.transform.position);
        Play.Near(turn, a.transform.rotation);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void DeleteAfterYesPutsThePieceBackAndNoKeepsIt()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        Play.Select(s, a);
        Play.Click(s.save);
        GameObject b = Play.Take(s, "Cube");
        Play.Click(s.delete);
        Assert.True(s.destroyPanel.activeSelf);
        Play.Click(s.destroyNo);
        Assert.False(s.destroyPanel.activeSelf);
        // No closes the panel and keeps a; with two cubes out, Cube and Untitled both read 8.
        Assert.True(a != null && s.StockCount("Cube") == 8 && s.StockCount("Untitled") == 8);

        Play.Click(s.delete);
        Play.Click(s.destroyYes);
        // Destroyed objects compare equal to null under Unity's equality, so a == null shows a is
        // gone while b stays.
        Assert.True(a == null && b != null);
        Assert.Equal(new[] { b }, s.sc.objects);
        Assert.True(s.StockCount("Cube") == 9 && s.StockCount("Untitled") == 9);
        Assert.False(s.destroyPanel.activeSelf || s.rotatePanel.activeSelf || s.save.IsInteractable() || s.delete.IsInteractable());
        Assert.Empty(Host.Errors);
    }

    /// <summary>Two cubes joined and a pyramid: the nested cube must not be refunded twice.</summary>
    [Fact]
    public void ResetAfterYesPutsEveryPieceBackOnceAndNoKeepsThem()
    {
        GameScene s = Play.Start("Default");
        GameObject a = Play.Take(s, "Cube");
        Play.Place(s, a, new Vector3(8, 8, -8));
        GameObject b = Play.Take(s, "Cube");
        Play.Bring(s, b, a.transform.position + Vector3.up, Vector3.up);
        Assert.True(b.transform.parent == a.transform || a.transform.parent == b.transform);
        GameObject p = Play.Take(s, "Piramide");
        Play.Click(s.reset);
        Assert.True(s.resetPanel.activeSelf);
        Play.Click(s.resetNo);
        Assert.False(s.resetPanel.activeSelf);
        Assert.True(a != null && b != null && p != null && s.StockCount("Cube") == 8 && s.StockCount("Piramide") == 9);

        Play.Click(s.reset);
        Play.Click(s.resetYes);
        Assert.True(a == null && b == null && p == null);
        Assert.Empty(s.sc.objects);
        // Both counts return to exactly 10, so the nested cube b is not counted again on top of a.
        Assert.Equal(new[] { 10, 10 }, new[] { s.StockCount("Cube"), s.StockCount("Piramide") });
        Assert.False(s.resetPanel.activeSelf || s.reset.IsInteractable() || s.ready.IsInteractable());
        Assert.Empty(Host.Errors);
    }
}
