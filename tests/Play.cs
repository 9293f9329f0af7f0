using UnityEngine;
using Xunit;

// The stand-in engine holds one scene at a time, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host as a player would: starts the example's scene, clicks, moves the mouse and runs
/// frames.
/// </summary>
static class Play
{
    /// <summary>Builds the example's scene for the reward and runs its first frame (the scripts' Start).</summary>
    public static GameScene Start(string reward)
    {
        GameScene s = GameScene.Build(reward);
        SceneController.ran = new System.Random(7);
        UnityEngine.Random.InitState(7);
        Host.Frame();
        return s;
    }

    public static void Click(Component button)
    {
        Host.Click((UnityEngine.UI.Selectable)button);
        Host.Frame();
    }

    /// <summary>Clicks the stock entry and returns the piece it put in play.</summary>
    public static GameObject Take(GameScene s, string label, int n = 1)
    {
        Click(s.StockButton(label, n));
        return s.sc.objects[s.sc.objects.Count - 1];
    }

    /// <summary>Left click on a screen point; then waits out the double-click time.</summary>
    public static void ClickAt(Vector3 point)
    {
        Input.mousePosition = point;
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        Host.Frame();
        Host.Frames(55);
    }

    public static void Select(GameScene s, GameObject piece)
    {
        ClickAt(s.ClickPoint(piece));
    }

    /// <summary>Presses on the piece, which selects and grabs it (its root follows the mouse).</summary>
    public static void Grab(GameScene s, GameObject piece)
    {
        Input.mousePosition = s.ClickPoint(piece);
        Input.SetMouseButton(0, true);
        Host.Frame();
    }

    /// <summary>Moves the mouse so that the grabbed root would stand at "to" in the plane the camera sees.</summary>
    public static void MoveTo(GameScene s, GameObject piece, Vector3 to)
    {
        Camera cam = s.mainCamera;
        Transform root = MovementController.GetParent(piece.transform);
        to = to + cam.transform.forward * Vector3.Dot(root.position - to, cam.transform.forward);
        Vector3 aim = cam.WorldToScreenPoint(to - s.mc.offset);
        Input.mousePosition = new Vector3(aim.x, aim.y, 0);
        Host.Frame();
    }

    /// <summary>Lets go, then waits out the double-click time.</summary>
    public static void Release()
    {
        Input.SetMouseButton(0, false);
        Host.Frame();
        Host.Frames(55);
    }

    public static void Drag(GameScene s, GameObject piece, Vector3 to)
    {
        Grab(s, piece);
        MoveTo(s, piece, to);
        Release();
    }

    /// <summary>Right-drag: turns the camera about its target by 2.4 degrees per unit of mouseX.</summary>
    public static void Orbit(float mouseX)
    {
        Input.SetMouseButton(1, true);
        Input.SetAxis("Mouse X", mouseX);
        Host.Frame();
        Input.SetAxis("Mouse X", 0);
        Input.SetMouseButton(1, false);
        Host.Frame();
    }

    /// <summary>Puts the piece 3 units off "to" along "away" (not z), then drags it onto "to" in one move.</summary>
    public static void Bring(GameScene s, GameObject piece, Vector3 to, Vector3 away)
    {
        Place(s, piece, to + away * 3);
        Drag(s, piece, to);
    }

    /// <summary>
    /// Puts a piece's root at a point: x and y seen from the front, then z seen from the side; the
    /// camera ends in front of the piece again.
    /// </summary>
    public static void Place(GameScene s, GameObject piece, Vector3 to)
    {
        Drag(s, piece, to);
        Orbit(37.5f);
        Drag(s, piece, to);
        Orbit(-37.5f);
    }

    /// <summary>Asserts two points lie within a thousandth of each other.</summary>
    public static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }

    /// <summary>Same rotation: both turn right and up alike.</summary>
    public static void Near(Quaternion expected, Quaternion actual)
    {
        Near(expected * Vector3.right, actual * Vector3.right);
        Near(expected * Vector3.up, actual * Vector3.up);
    }
}
