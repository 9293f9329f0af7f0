using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The tools: toolbar, camera, target view, scroll, save panel, wireframe, progress, joystick, pictures, test rotations.</summary>
public class ToolTests
{
    static readonly Color Grey = new Color(155 / 255f, 155 / 255f, 155 / 255f, 1);

    /// <summary>Records GL.wireframe as its camera starts to render.</summary>
    class RenderProbe : MonoBehaviour
    {
        public bool seen;

        void OnPreRender()
        {
            seen = GL.wireframe;
        }
    }

    [Fact]
    public void PickedToolTurnsGreyThePreviousWhite()
    {
        GameScene s = Play.Start("Default");
        Play.Click(s.tool3);
        Assert.True(s.tool3.GetComponent<Image>().color == Grey);
        Assert.True(s.tool1.GetComponent<Image>().color == Color.white);
        Play.Click(s.tool2);
        Assert.True(s.tool2.GetComponent<Image>().color == Grey);
        Assert.True(s.tool3.GetComponent<Image>().color == Color.white);
    }

    [Fact]
    public void CameraOrbitsZoomsAndKeepsItsDistance()
    {
        GameScene s = Play.Start("Default");
        Transform cam = s.mainCamera.transform;
        // Nothing selected: about the scene centre, 15 away, turned 10 * 120 * 0.02 = 24 degrees.
        Play.Orbit(10);
        Play.Near(GameScene.Centre + Quaternion.Euler(0, 204, 0) * new Vector3(0, 0, -15), cam.position);
        GameObject piece = Play.Take(s, "Cube");
        Play.Select(s, piece);
        Play.Orbit(-5);
        Play.Near(piece.transform.position + Quaternion.Euler(0, 192, 0) * new Vector3(0, 0, -15), cam.position);
        Play.Near(cam.forward, (piece.transform.position - cam.position).normalized);

        // Within 7 of its target (as an edge pan could put it) the camera goes back to where it was.
        Vector3 before = cam.position;
        cam.position = piece.transform.position + new Vector3(0, 0, 3);
        Host.Frame();
        Play.Near(before, cam.position);

        // The wheel moves the zoom slider only while the right button is held; the slider sets the view.
        Input.SetAxis("Mouse ScrollWheel", -0.1f);
        Host.Frame();
        Assert.Equal(60, s.zoom.value);
        Input.SetMouseButton(1, true);
        Host.Frame();
        Input.SetMouseButton(1, false);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(70, s.zoom.value, 3);
        Assert.Equal(70, s.mainCamera.fieldOfView, 3);

        // Zoom Out / Zoom In step a tenth of 20..80 and stop at the ends.
        Play.Click(s.zoomOut);
        Assert.Equal(76, s.mainCamera.fieldOfView, 3);
        Play.Click(s.zoomOut);
        Assert.Equal(80, s.mainCamera.fieldOfView, 3);
        for (int i = 0; i < 9; i++)
        {
            Play.Click(s.zoomIn);
        }
        Assert.Equal(26, s.mainCamera.fieldOfView, 3);
        Play.Click(s.zoomIn);
        Assert.Equal(20, s.mainCamera.fieldOfView, 3);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TargetViewShowsAndKeepsItsPixelSize()
    {
        GameScene s = Play.Start("SimpleHouse");
        Play.Click(s.showTarget);
        Assert.False(s.showTarget.gameObject.activeSelf);
        Assert.True(s.targetPanel.activeSelf && s.targetCamera.gameObject.activeSelf);
        foreach (int width in new[] { 1480, 1000 })
        {
            Screen.width = width;
            Host.Frame();
            Rect p = s.targetCamera.pixelRect;
            Assert.Equal(185, p.width, 2);
            Assert.Equal(0.055f * 740, width - p.x - p.width, 2);
        }
        Play.Click(s.hideTarget);
        Assert.True(s.showTarget.gameObject.activeSelf);
        Assert.False(s.targetPanel.activeSelf || s.targetCamera.gameObject.activeSelf);
    }

    [Fact]
    public void UpAndDownScrollTheStockWhileItsEndsAreOffCentre()
    {
        GameScene s = Play.Start("Default");
        // The layout puts the four entries 70 apart from the list's centre (y 300) down: the last at 60.
        Transform content = s.content.transform;
        // The last entry rises above the centre: 9 steps, then no more.
        for (int i = 0; i < 10; i++)
        {
            Play.Click(s.up);
        }
        Assert.Equal(270, content.localPosition.y, 3);
        // The first entry (y 540) sinks back below the centre: 9 steps, then no more.
        for (int i = 0; i < 10; i++)
        {
            Play.Click(s.down);
        }
        Assert.Equal(0, content.localPosition.y, 3);
    }

    [Fact]
    public void SavePanelNamesASnapshotEntryThatSpawnsTheObject()
    {
        GameScene s = Play.Start("Default");
        GameObject piece = Play.Take(s, "Cube");
        GameObject copy = Object.Instantiate(piece, new Vector3(100, 100, 100), Quaternion.identity);
        s.savePanel.showSavePanel(piece, copy);
        Assert.Equal(1, s.savePanelGroup.alpha);
        s.nameField.text = "   ";
        Assert.False(s.ok.interactable);
        s.nameField.text = "Tower";
        Assert.True(s.ok.interactable);
        Play.Click(s.ok);
        Assert.Equal(0, s.savePanelGroup.alpha);
        Button entry = s.StockButton("Tower");
        // It joins the stock list's column at the foot.
        Assert.Equal(-310, entry.transform.localPosition.y, 3);
        Sprite snapshot = entry.GetComponentInChildren<Image>().sprite;
        Assert.Equal(s.photoCamera.pixelWidth, snapshot.texture.width);
        Assert.True(copy == null);

        // Shown for another object and cancelled: hidden, and the entry still spawns its own object.
        GameObject roof = Play.Take(s, "Piramide");
        s.savePanel.showSavePanel(roof, Object.Instantiate(roof, new Vector3(100, 100, 100), Quaternion.identity));
        Play.Click(s.cancel);
        Assert.Equal(0, s.savePanelGroup.alpha);
        int count = s.sc.objects.Count;
        Play.Click(entry);
        Assert.Equal(count + 1, s.sc.objects.Count);
        Assert.Equal(BasicObjects3D.Cube, s.sc.objects[count].GetComponent<AttributesObject3D>().type);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void WireframeOnlyForTheMainCamera()
    {
        GameScene s = Play.Start("Default");
        // Probes after WireframeMode on the main camera, and on the target camera, which renders after it.
        Play.Click(s.showTarget);
        RenderProbe main = s.mainCamera.gameObject.AddComponent<RenderProbe>();
        RenderProbe other = s.targetCamera.gameObject.AddComponent<RenderProbe>();
        Play.Click(s.wireframeToggle);
        Assert.True(main.seen);
        Assert.False(other.seen || GL.wireframe);
        Play.Click(s.wireframeToggle);
        Assert.False(main.seen);
    }

    [Fact]
    public void ProgressDialogShowsTheFrameOfGameTime()
    {
        GameScene s = Play.Start("Default");
        // Shown as the join check shows it.
        s.progressDialog.SetActive(true);
        for (int i = 0; i < 25; i++)
        {
            Host.Frame();
            Assert.Same(s.progress.frames[(int)(Time.time * 20) % 8], s.progressDialog.GetComponent<Image>().sprite);
        }
    }

    [Fact]
    public void JoystickTurnsTheTouchIntoAxes()
    {
        GameScene s = Play.Start("Default");
        Assert.True(s.joystick == null);

        // On Android the joystick stays.
        s = GameScene.Build("Default");
        Application.platform = RuntimePlatform.Android;
        Host.Frame();
        Assert.True(s.joystick != null);
        VirtualJoystick j = s.virtualJoystick;
        Input.SetAxis("Horizontal", -1);
        Input.SetAxis("Vertical", 0.3f);
        // The pad spans x 1260..1460, y 20..220: a touch half right of its centre, level with it.
        j.OnPointerDown(new PointerEventData(null) { position = new Vector2(1410, 120) });
        Assert.Equal(0.5f, j.Horizontal(), 3);
        Assert.Equal(0.3f, j.Vertical(), 3);
        Play.Near(new Vector3(50, 0, 0), s.joystickKnob.rectTransform.anchoredPosition);
        // Past the pad, at (1.2, 0.9): brought back onto the unit circle.
        j.OnDrag(new PointerEventData(null) { position = new Vector2(1480, 210) });
        Assert.Equal(0.8f, j.Horizontal(), 3);
        Assert.Equal(0.6f, j.Vertical(), 3);
        Play.Near(new Vector3(80, 60, 0), s.joystickKnob.rectTransform.anchoredPosition);
        j.OnPointerUp(new PointerEventData(null));
        Play.Near(Vector3.zero, s.joystickKnob.rectTransform.anchoredPosition);
        Assert.Equal(-1, j.Horizontal());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void InventoryItemLoadsThePictureOfItsReward()
    {
        GameScene s = Play.Start("SimpleHouse");
        s.inventory.Add(s.reward, 1);
        s.inventory.Add(RewardType.Cube, 1);
        FieldInfo display = typeof(InventoryItem).GetField("displayTexture", BindingFlags.NonPublic | BindingFlags.Instance);
        s.inventory.items.ForEach(x => x.loadTexture());
        Assert.Equal("SimpleHouse", ((Texture)display.GetValue(s.inventory.items[0])).name);
        Assert.Null(display.GetValue(s.inventory.items[1]));
    }

    [Fact]
    public void TestRotationsTurnTheCheckedAssembly()
    {
        GameScene s = Play.Start("Default");
        GameObject piece = Play.Take(s, "Cube");
        Play.Select(s, piece);
        // Turned first, so that world and local axes differ.
        s.sliderZ.value = 30;
        Play.Click(s.ready);
        Transform t = piece.transform;
        Quaternion expected = t.rotation;
        s.gc.rotateObjectTestX();
        s.gc.rotateObjectTestY();
        s.gc.rotateObjectTestZ();
        foreach (Vector3 axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
        {
            expected = Quaternion.AngleAxis(90, axis) * expected;
        }
        Play.Near(expected, t.rotation);
        s.gc.X = 0.5f;
        s.gc.Y = 0.5f;
        s.gc.Z = -0.5f;
        s.gc.W = 0.5f;
        s.gc.rotateObject();
        Play.Near(new Quaternion(0.5f, 0.5f, -0.5f, 0.5f), t.rotation);
        Assert.Empty(Host.Errors);
    }
}
