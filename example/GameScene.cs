using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the assembly scene in code, as Unity loads it from the scene file: the objects, the
/// prefabs and every inspector link. Build runs no frame: the caller runs them (Host.Frame()), and
/// the first one runs the scripts' Start.
/// </summary>
public class GameScene
{
    /// <summary>Centre of the play box (x, y in 0.5..16.4, z in -16.4..-0.5).</summary>
    public static readonly Vector3 Centre = new Vector3(8.45f, 8.45f, -8.45f);
    /// <summary>Where the target prefabs (so the target copy too) stand, away from the play box.</summary>
    public static readonly Vector3 TargetSpot = new Vector3(40, 0, 0);
    /// <summary>Apex height of the pyramid (square base of side 1, equilateral sides).</summary>
    public static readonly float PyramidHeight = 1 / MathF.Sqrt(2);
    /// <summary>
    /// How far the pyramid's root stands above its base: 0, the base's centre, which is where the
    /// normals through the centres of all five faces meet, as the join's check of root-to-face
    /// directions needs.
    /// </summary>
    public static readonly float PyramidBase = 0;

    public RewardType reward;
    public GameObject dontDestroy;
    public noDestroy persist;
    public User user;
    public Inventory inventory;
    public Campaign campaign;

    public GameObject prefabs;
    public GameObject cube, triangularPrism, pentagonalPrism, pyramide;
    public GameObject targetDefault, targetSimpleHouse, targetFountain, targetCatalanArch;
    public GameObject stockButtonPrefab, savedEntryPrefab;

    public GameObject sceneControllerObject, line1, line2;
    public SceneController sc;
    public MovementController mc;
    public GraphController gc;
    public FaceCollisionController fcc;

    public Camera mainCamera, photoCamera, targetCamera;
    public MouseOrbitImproved orbit;
    public ReglaZoom reglaZoom;
    public WireframeMode wireframe;
    public fitViewportRect fitViewport;

    public GameObject canvas, content, toolbar, targetView, targetPanel, joystick, progressDialog, savePanelObject;
    public GameObject destroyPanel, resetPanel, finishPanel, rotatePanel;
    public ScrollRect scrollRect;
    public ControlButtons controlButtons;
    public MoveScrollButtons moveScroll;
    public Button up, down, save, delete, ready, reset, destroyYes, destroyNo, resetYes, resetNo, retry, results;
    public Button zoomIn, zoomOut, tool1, tool2, tool3, ok, cancel, showTarget, hideTarget;
    public Text success, fail, nameText;
    public Slider sliderX, sliderY, sliderZ, zoom;
    public ButtonZoom buttonZoom;
    public SeleccionarHerramienta tool;
    public ProgressDialog progress;
    public SavePanel savePanel;
    public CanvasGroup savePanelGroup;
    public InputField nameField;
    public TextChanged textChanged;
    public ViewportTargetController viewport;
    public Toggle wireframeToggle;
    public VirtualJoystick virtualJoystick;
    public Image joystickKnob;
    /// <summary>The panels `show` reports as open (the save panel while its alpha is above 0).</summary>
    public List<GameObject> panels = new List<GameObject>();

    /// <summary>The scene for a reward name: SimpleHouse, Fountain, CatalanArch; else the default target.</summary>
    public static GameScene Build(string reward)
    {
        RewardType r;
        if (reward == null || !Enum.TryParse<RewardType>(reward, out r))
        {
            r = RewardType.NoRewardType;
        }
        return Build(r);
    }

    /// <summary>Resets the host, then builds every object; runs no frame.</summary>
    public static GameScene Build(RewardType reward)
    {
        Host.Reset();
        var s = new GameScene();
        s.reward = reward;
        s.dontDestroy = new GameObject("DontDestroyOnLoad");
        s.persist = s.dontDestroy.AddComponent<noDestroy>();
        s.persist.reward = reward;
        s.persist.u = s.user = new User();
        s.user.inventories.Add(s.inventory = new Inventory());
        s.persist.c = s.campaign = new Campaign { id = 0 };
        s.BuildPrefabs();
        s.BuildController();
        s.BuildUI();
        return s;
    }

    // ---------------------------------------------------------------- pieces and targets

    void BuildPrefabs()
    {
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        cube = Keep(MakePiece(BasicObjects3D.Cube, Vector3.zero));
        triangularPrism = Keep(MakePiece(BasicObjects3D.TriangularPrism, Vector3.zero));
        pentagonalPrism = Keep(MakePiece(BasicObjects3D.PentagonalPrism, Vector3.zero));
        pyramide = Keep(MakePiece(BasicObjects3D.Pyramide, Vector3.zero));

        Vector3 t = TargetSpot;
        var C = BasicObjects3D.Cube;
        // default: three cubes in an L, one on top of the root and one beside it.
        targetDefault = Keep(MakePiece(C, t), "Target Default");
        Link(targetDefault, Nest(targetDefault, C, t + Vector3.up), Vector3.up);
        Link(targetDefault, Nest(targetDefault, C, t + Vector3.right), Vector3.right);
        // SimpleHouse: a cube with a pyramid on top, the cube's top square on the pyramid's base.
        targetSimpleHouse = Keep(MakePiece(C, t), "Target SimpleHouse");
        var roof = Nest(targetSimpleHouse, BasicObjects3D.Pyramide, t + new Vector3(0, 0.5f + PyramidBase, 0));
        Link(targetSimpleHouse, roof, Vector3.up);
        // Fountain: a pentagonal prism with another on top, caps aligned.
        targetFountain = Keep(MakePiece(BasicObjects3D.PentagonalPrism, t), "Target Fountain");
        Link(targetFountain, Nest(targetFountain, BasicObjects3D.PentagonalPrism, t + Vector3.up), Vector3.up);
        // CatalanArch: pillars of two cubes at x 0 and 2, a keystone cube between their tops.
        targetCatalanArch = Keep(MakePiece(C, t), "Target CatalanArch");
        var leftTop = Nest(targetCatalanArch, C, t + Vector3.up);
        var rightBottom = Nest(targetCatalanArch, C, t + new Vector3(2, 0, 0));
        var rightTop = Nest(targetCatalanArch, C, t + new Vector3(2, 1, 0));
        var key = Nest(targetCatalanArch, C, t + new Vector3(1, 1, 0));
        Link(targetCatalanArch, leftTop, Vector3.up);
        Link(rightBottom, rightTop, Vector3.up);
        Link(leftTop, key, Vector3.right);
        Link(key, rightTop, Vector3.right);

        // Stock button: Text type, Text count, "Image". Saved entry: title (Text + InputField),
        // Text count, "Image", and last the delete button, which has no Text.
        stockButtonPrefab = UI("Stock Button", prefabs.transform, 0, 0, typeof(Image), typeof(Button));
        Label(stockButtonPrefab.transform, "type", "type");
        Label(stockButtonPrefab.transform, "count", "0");
        UI("Image", stockButtonPrefab.transform, 0, 0, typeof(Image));
        ((RectTransform)stockButtonPrefab.transform).sizeDelta = new Vector2(160, 60);
        savedEntryPrefab = UI("Saved Entry", prefabs.transform, 0, 0, typeof(Image), typeof(Button), typeof(AttributesButton));
        var title = Label(savedEntryPrefab.transform, "Title", "");
        title.gameObject.AddComponent<InputField>().textComponent = title;
        Label(savedEntryPrefab.transform, "count", "0");
        UI("Image", savedEntryPrefab.transform, 0, 0, typeof(Image));
        UI("Delete", savedEntryPrefab.transform, 40, 0, typeof(Image), typeof(Button));
        ((RectTransform)savedEntryPrefab.transform).sizeDelta = new Vector2(160, 60);
    }

    /// <summary>Puts an object under the inactive prefab holder, out of the running scene.</summary>
    public GameObject Keep(GameObject go, string name = null)
    {
        go.transform.parent = prefabs.transform;
        go.name = name ?? go.name;
        return go;
    }

    /// <summary>
    /// A piece of edge 1 with its root at the solid's centre (the pyramid's at its base's centre): tag
    /// Object3D, AttributesObject3D, Rigidbody, and one child per face at the face's centre, its
    /// forward pointing out of the solid, with a SphereCollider of radius 0.2 and its own material.
    /// </summary>
    public static GameObject MakePiece(BasicObjects3D type, Vector3 position)
    {
        var v = new List<Vector3>();
        var faces = new List<int[]>();
        if (type == BasicObjects3D.Cube)
        {
            for (int i = 0; i < 8; i++)
            {
                v.Add(new Vector3((i & 1) != 0 ? .5f : -.5f, (i & 2) != 0 ? .5f : -.5f, (i & 4) != 0 ? .5f : -.5f));
            }
            faces.AddRange(new[] { new[] { 2, 3, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 1, 3, 7, 5 },
                new[] { 0, 2, 6, 4 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 3, 2 } });
        }
        else if (type == BasicObjects3D.Pyramide)
        {
            float b = -PyramidBase;
            v.AddRange(new[] { new Vector3(-.5f, b, -.5f), new Vector3(.5f, b, -.5f), new Vector3(.5f, b, .5f),
                new Vector3(-.5f, b, .5f), new Vector3(0, b + PyramidHeight, 0) });
            faces.Add(new[] { 0, 1, 2, 3 });
            for (int i = 0; i < 4; i++)
            {
                faces.Add(new[] { i, (i + 1) % 4, 4 });
            }
        }
        else
        {
            // Regular n-gons of side 1 as caps at y -0.5 and 0.5, squares around.
            int n = type == BasicObjects3D.TriangularPrism ? 3 : 5;
            float r = 0.5f / MathF.Sin(MathF.PI / n);
            var top = new int[n];
            var bottom = new int[n];
            for (int k = 0; k < 2 * n; k++)
            {
                float a = 2 * MathF.PI * (k % n) / n;
                v.Add(new Vector3(r * MathF.Cos(a), k < n ? -.5f : .5f, r * MathF.Sin(a)));
            }
            for (int k = 0; k < n; k++)
            {
                bottom[k] = k;
                top[k] = n + k;
            }
            faces.Add(top);
            faces.Add(bottom);
            for (int k = 0; k < n; k++)
            {
                faces.Add(new[] { k, (k + 1) % n, n + (k + 1) % n, n + k });
            }
        }

        var root = new GameObject(type.ToString());
        root.tag = "Object3D";
        var atr = root.AddComponent<AttributesObject3D>();
        atr.type = type;
        atr.relateds = new List<AttributesObject3D>();
        root.AddComponent<Rigidbody>();
        var attrs = new AttributesFigures[faces.Count];
        for (int i = 0; i < faces.Count; i++)
        {
            int[] f = faces[i];
            string tag = f.Length == 3 ? "Triangle" : f.Length == 4 ? "Square" : "Pentagon";
            Vector3 c = Vector3.zero;
            foreach (int k in f)
            {
                c += v[k] / f.Length;
            }
            Vector3 normal = Vector3.Cross(v[f[1]] - v[f[0]], v[f[2]] - v[f[0]]).normalized;
            normal = Vector3.Dot(normal, c) < 0 ? -normal : normal;
            var face = new GameObject(tag + (i + 1));
            face.tag = tag;
            face.transform.parent = root.transform;
            face.transform.localPosition = c;
            // forward = normal: pitch about x, then yaw about y.
            face.transform.localRotation = Quaternion.Euler(-Mathf.Rad2Deg * MathF.Asin(Math.Clamp(normal.y, -1f, 1f)),
                Mathf.Rad2Deg * Mathf.Atan2(normal.x, normal.z), 0);
            face.AddComponent<SphereCollider>().radius = 0.2f;
            var mat = new Material(Shader.Find("Standard"));
            mat.color = new Color(1, 1, 1, 1);
            face.AddComponent<MeshRenderer>().material = mat;
            attrs[i] = tag == "Triangle" ? face.AddComponent<AttributesTriangle>()
                : tag == "Square" ? face.AddComponent<AttributesSquare>() : (AttributesFigures)face.AddComponent<AttributesPentagon>();
            attrs[i].angle = 20;
            attrs[i].adjacents = new List<GameObject>();
        }
        // Faces that share an edge (two vertices) are adjacent; adjK is the face across edge K.
        for (int i = 0; i < faces.Count; i++)
        {
            int[] f = faces[i];
            for (int e = 0; e < f.Length; e++)
            {
                for (int j = 0; j < faces.Count; j++)
                {
                    if (j != i && Array.IndexOf(faces[j], f[e]) >= 0 && Array.IndexOf(faces[j], f[(e + 1) % f.Length]) >= 0)
                    {
                        attrs[i].adjacents.Add(attrs[j].gameObject);
                        attrs[i].GetType().GetField("adj" + (e + 1))?.SetValue(attrs[i], attrs[j].gameObject);
                    }
                }
            }
        }
        root.transform.position = position;
        return root;
    }

    /// <summary>A new piece at position, nested directly under root (for targets).</summary>
    public static GameObject Nest(GameObject root, BasicObjects3D type, Vector3 position)
    {
        var piece = MakePiece(type, position);
        piece.transform.parent = root.transform;
        return piece;
    }

    /// <summary>The face of a piece whose centre lies most in the world direction dir from its root.</summary>
    public static AttributesFigures FaceToward(GameObject piece, Vector3 dir)
    {
        AttributesFigures best = null;
        float bestDot = float.NegativeInfinity;
        foreach (Transform child in piece.transform)
        {
            float d = Vector3.Dot((child.position - piece.transform.position).normalized, dir);
            if (child.tag != "Object3D" && d > bestDot)
            {
                bestDot = d;
                best = child.GetComponent<AttributesFigures>();
            }
        }
        return best;
    }

    /// <summary>Joins a's face toward dir with b's face toward -dir, both ways (related, relateds).</summary>
    public static void Link(GameObject a, GameObject b, Vector3 dir)
    {
        var fa = FaceToward(a, dir);
        var fb = FaceToward(b, -dir);
        fa.related = fb.gameObject;
        fb.related = fa.gameObject;
        a.GetComponent<AttributesObject3D>().relateds.Add(b.GetComponent<AttributesObject3D>());
        b.GetComponent<AttributesObject3D>().relateds.Add(a.GetComponent<AttributesObject3D>());
    }

    // ---------------------------------------------------------------- controller and cameras

    void BuildController()
    {
        sceneControllerObject = new GameObject("SceneController");
        sceneControllerObject.tag = "SceneController";
        sceneControllerObject.transform.position = Centre;
        sc = sceneControllerObject.AddComponent<SceneController>();
        fcc = sceneControllerObject.AddComponent<FaceCollisionController>();
        gc = sceneControllerObject.AddComponent<GraphController>();
        mc = sceneControllerObject.AddComponent<MovementController>();
        sc.line1 = gc.line1 = line1 = new GameObject("Line1");
        sc.line2 = gc.line2 = line2 = new GameObject("Line2");
        sc.cube = cube;
        sc.triangularPrism = triangularPrism;
        sc.pentagonalPrism = pentagonalPrism;
        sc.piramide = pyramide;
        sc.target_SimpleHouse = targetSimpleHouse;
        sc.target_Fountain = targetFountain;
        sc.target_CatalanArch = targetCatalanArch;
        sc.target_default = targetDefault;
        sc.prefab = mc.prefab = savedEntryPrefab;
        sc.prefabSimple = stockButtonPrefab;
        sc.materials = new List<Material>();
        mc.sc = sc;

        // The main camera stands 15 units in front of the play box's centre, where the orbit starts.
        var main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.transform.position = Centre + new Vector3(0, 0, 15);
        main.transform.rotation = Quaternion.Euler(0, 180, 0);
        mc.cam = mainCamera = main.AddComponent<Camera>();
        mainCamera.fieldOfView = 60;
        orbit = main.AddComponent<MouseOrbitImproved>();
        orbit.target = sceneControllerObject.transform;
        reglaZoom = main.AddComponent<ReglaZoom>();
        wireframe = main.AddComponent<WireframeMode>();

        mc.camFoto = photoCamera = new GameObject("Photo Camera").AddComponent<Camera>();
        photoCamera.enabled = false;

        var target = new GameObject("Target Camera");
        target.transform.position = TargetSpot + new Vector3(1, 1, 7);
        target.transform.rotation = Quaternion.Euler(0, 180, 0);
        targetCamera = target.AddComponent<Camera>();
        fitViewport = target.AddComponent<fitViewportRect>();
        target.SetActive(false);
    }

    // ---------------------------------------------------------------- UI

    void BuildUI()
    {
        canvas = UI("Canvas", null, 0, 0);
        Transform ui = canvas.transform;

        sc.save = save = MakeButton("Save", ui, 300, 700, () => sc.saveObject());
        sc.delete = delete = MakeButton("Delete", ui, 420, 700, () => sc.activeDestroyPanel());
        sc.ready = ready = MakeButton("Ready", ui, 540, 700, () => sc.checkGraphTarget());
        sc.reset = reset = MakeButton("Reset", ui, 660, 700, () => sc.activeResetPanel());
        save.interactable = delete.interactable = ready.interactable = reset.interactable = false;

        // The stock list, after Delete so that `click Delete` finds the main one before any saved
        // entry's; the ScrollRect's RectTransform is the centre Up / Down test against.
        var stock = UI("Stock", ui, 80, 300, typeof(Image), typeof(ScrollRect));
        sc.sr = scrollRect = stock.GetComponent<ScrollRect>();
        content = UI("Content", stock.transform, 0, 0, typeof(ControlButtons), typeof(MoveScrollButtons), typeof(VerticalLayoutGroup));
        content.GetComponent<VerticalLayoutGroup>().spacing = 10;
        sc.scrollObjects = mc.scrollObjects = content;
        sc.cb = controlButtons = content.GetComponent<ControlButtons>();
        moveScroll = content.GetComponent<MoveScrollButtons>();
        up = MakeButton("Up", ui, 80, 600, () => moveScroll.moveScrollUp());
        down = MakeButton("Down", ui, 80, 40, () => moveScroll.moveScrollDown());

        toolbar = UI("Toolbar", ui, 900, 700, typeof(SeleccionarHerramienta));
        sc.tool = mc.tool = tool = toolbar.GetComponent<SeleccionarHerramienta>();
        tool1 = MakeButton("Tool1", toolbar.transform, -60, 0, () => tool.seleccionarHerramienta(1));
        tool2 = MakeButton("Tool2", toolbar.transform, 0, 0, () => tool.seleccionarHerramienta(2));
        tool3 = MakeButton("Tool3", toolbar.transform, 60, 0, () => tool.seleccionarHerramienta(3));
        tool1.tag = "Button1";
        tool2.tag = "Button2";
        tool3.tag = "Button3";
        tool1.GetComponent<Image>().color = new Color(155 / 255f, 155 / 255f, 155 / 255f, 1);

        wireframeToggle = UI("Wireframe", ui, 1100, 700, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        Label(wireframeToggle.transform, "Label", "Wireframe");
        wireframeToggle.onValueChanged.AddListener(b => wireframe.activeWireframeMode(b));

        orbit.slider = zoom = MakeSlider("Zoom", ui, 1420, 400, 20, 80, 60);
        buttonZoom = zoom.gameObject.AddComponent<ButtonZoom>();
        zoom.onValueChanged.AddListener(x => reglaZoom.zoom(x));
        zoomIn = MakeButton("Zoom In", ui, 1420, 600, () => buttonZoom.setZoomIn());
        zoomOut = MakeButton("Zoom Out", ui, 1420, 200, () => buttonZoom.setZoomOut());

        targetView = UI("Target View", ui, 1300, 600, typeof(ViewportTargetController));
        viewport = targetView.GetComponent<ViewportTargetController>();
        showTarget = MakeButton("Show Target", targetView.transform, 0, 0, () => viewport.showMenuTarget());
        targetPanel = UI("Target Panel", targetView.transform, 0, -100, typeof(Image));
        hideTarget = MakeButton("Hide Target", targetPanel.transform, 0, 80, () => viewport.hideMenuTarget());
        targetPanel.SetActive(false);
        viewport.camTarget = targetCamera;
        viewport.targetHide = showTarget.gameObject;
        viewport.targetShow = targetPanel;

        sc.rotatePanel = rotatePanel = UI("Rotate Panel", ui, 1250, 150, typeof(Image));
        sc.sliderX = sliderX = MakeSlider("X", rotatePanel.transform, 0, 60, 0, 360, 0);
        sc.sliderY = sliderY = MakeSlider("Y", rotatePanel.transform, 0, 0, 0, 360, 0);
        sc.sliderZ = sliderZ = MakeSlider("Z", rotatePanel.transform, 0, -60, 0, 360, 0);
        sliderX.onValueChanged.AddListener(x => sc.rotateObjectX(x));
        sliderY.onValueChanged.AddListener(x => sc.rotateObjectY(x));
        sliderZ.onValueChanged.AddListener(x => sc.rotateObjectZ(x));

        sc.destroyPanel = destroyPanel = UI("Destroy Panel", ui, 740, 370, typeof(Image));
        Label(destroyPanel.transform, "Question", "Delete the selected object?");
        destroyYes = MakeButton("Yes", destroyPanel.transform, -60, -60, () => sc.destroyOption());
        destroyNo = MakeButton("No", destroyPanel.transform, 60, -60, () => sc.saveOption());

        sc.resetPanel = resetPanel = UI("Reset Panel", ui, 740, 370, typeof(Image));
        Label(resetPanel.transform, "Question", "Remove every piece?");
        resetYes = MakeButton("Yes", resetPanel.transform, -60, -60, () => sc.resetGame());
        resetNo = MakeButton("No", resetPanel.transform, 60, -60, () => sc.desactiveResetPanel());

        sc.finishPanel = gc.finishPanel = finishPanel = UI("Finish Panel", ui, 740, 370, typeof(Image));
        finishPanel.tag = "FinishPanel";
        sc.success = success = Label(finishPanel.transform, "Success", "Well done! You built the target.");
        sc.fail = fail = Label(finishPanel.transform, "Fail", "That is not the target yet.");
        success.gameObject.SetActive(false);
        fail.gameObject.SetActive(false);
        sc.retry = retry = MakeButton("Retry", finishPanel.transform, -60, -60, () => sc.desactiveFinishPanel());
        results = MakeButton("Results", finishPanel.transform, 60, -60, () => sc.resultButton());

        progressDialog = UI("Progress Dialog", ui, 740, 370, typeof(Image), typeof(ProgressDialog));
        gc.progressDialog = fcc.progressDialogPanel = progressDialog;
        progress = progressDialog.GetComponent<ProgressDialog>();
        progress.frames = new Sprite[8];
        for (int i = 0; i < progress.frames.Length; i++)
        {
            var tex = new Texture2D(4, 4);
            tex.name = "Progress" + i;
            progress.frames[i] = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(.5f, .5f), 100);
        }

        // The save panel is hidden by its CanvasGroup's alpha; the object itself stays active.
        savePanelObject = UI("Save Panel", ui, 740, 370, typeof(Image), typeof(CanvasGroup), typeof(SavePanel));
        savePanelGroup = savePanelObject.GetComponent<CanvasGroup>();
        mc.panel = savePanel = savePanelObject.GetComponent<SavePanel>();
        Label(savePanelObject.transform, "Title", "Name the object");
        nameField = UI("Name", savePanelObject.transform, 0, 20, typeof(Image), typeof(InputField)).GetComponent<InputField>();
        nameField.textComponent = nameText = Label(nameField.transform, "Text", "");
        nameText.tag = "nameObject";
        ok = MakeButton("OK", savePanelObject.transform, -60, -60, () => savePanel.hideSavePanel());
        textChanged = ok.gameObject.AddComponent<TextChanged>();
        ok.interactable = false;
        nameField.onValueChanged.AddListener(x => textChanged.checkText(x));
        cancel = MakeButton("Cancel", savePanelObject.transform, 60, -60, () => savePanel.cancelSavePanel());
        savePanel.sc = sc;
        savePanel.scrollObjects = content;
        savePanel.prefab = savedEntryPrefab;
        savePanel.cam2 = photoCamera;
        savePanel.text = nameText;

        // The joystick, pivot at its lower right corner, with a knob; removed at start off Android.
        joystick = UI("Joystick", ui, 1460, 20, typeof(Image), typeof(VirtualJoystick), typeof(JoystickOnlyAndroid));
        var rt = joystick.GetComponent<RectTransform>();
        rt.pivot = new Vector2(1, 0);
        rt.sizeDelta = new Vector2(200, 200);
        orbit.joystick = virtualJoystick = joystick.GetComponent<VirtualJoystick>();
        joystickKnob = UI("Knob", joystick.transform, 0, 0, typeof(Image)).GetComponent<Image>();
        joystickKnob.rectTransform.sizeDelta = new Vector2(80, 80);

        panels.AddRange(new[] { rotatePanel, destroyPanel, resetPanel, finishPanel, progressDialog, savePanelObject, targetPanel });
        foreach (GameObject p in new[] { rotatePanel, destroyPanel, resetPanel, finishPanel, progressDialog })
        {
            p.SetActive(false);
        }
    }

    static GameObject UI(string name, Transform parent, float x, float y, params Type[] components)
    {
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        var go = new GameObject(name, types.ToArray());
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Label(Transform parent, string name, string text)
    {
        var t = UI(name, parent, 0, 0, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    static Button MakeButton(string label, Transform parent, float x, float y, Action onClick)
    {
        var b = UI(label, parent, x, y, typeof(Image), typeof(Button)).GetComponent<Button>();
        Label(b.transform, "Text", label);
        b.onClick.AddListener(onClick);
        return b;
    }

    static Slider MakeSlider(string name, Transform parent, float x, float y, float min, float max, float value)
    {
        var s = UI(name, parent, x, y, typeof(Slider)).GetComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        return s;
    }

    // ---------------------------------------------------------------- helpers for tests

    /// <summary>The Nth active entry (stock button or saved entry) in Content whose first Text reads label.</summary>
    public Button StockButton(string label, int n = 1)
    {
        foreach (Transform child in content.transform)
        {
            var texts = child.GetComponentsInChildren<Text>();
            if (texts.Length > 0 && texts[0].text == label && --n == 0)
            {
                return child.GetComponent<Button>();
            }
        }
        return null;
    }

    /// <summary>The counter (second Text) of an entry, or -1 where there is none.</summary>
    public int StockCount(string label)
    {
        var b = StockButton(label);
        return b == null ? -1 : int.Parse(b.GetComponentsInChildren<Text>()[1].text);
    }

    /// <summary>
    /// A screen point that selects the piece when clicked: that of its face nearest the main camera
    /// (the colliders are small spheres at the face centres, so the piece's centre may miss).
    /// </summary>
    public Vector3 ClickPoint(GameObject piece)
    {
        Camera cam = Camera.main ?? mainCamera;
        Vector3 best = piece.transform.position;
        float bestDistance = float.PositiveInfinity;
        foreach (Transform child in piece.transform)
        {
            float d = (child.position - cam.transform.position).magnitude;
            if (child.tag != "Object3D" && d < bestDistance)
            {
                bestDistance = d;
                best = child.position;
            }
        }
        return cam.WorldToScreenPoint(best);
    }

    /// <summary>The colour of a piece: its first face's material colour.</summary>
    public static Color PieceColor(GameObject piece)
    {
        foreach (Transform child in piece.transform)
        {
            if (child.tag != "Object3D" && child.GetComponent<Renderer>() != null)
            {
                return child.GetComponent<Renderer>().material.color;
            }
        }
        return Color.black;
    }
}
