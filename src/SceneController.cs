/*
 * Runs a scene where the player assembles 3D pieces to match a target structure. Start picks one
 * of four target objects from a reward value on a persistent object, indexes the target's pieces
 * by type and by attribute-component id, and builds four basic-piece buttons that each hold a
 * stock counter in their text. Clicking a button spawns a piece at a random free spot and takes
 * its pieces from the counters. Saving turns the selected piece into a complex button, and
 * deleting or resetting gives the pieces back to the counters. Selection state lives in
 * selectedObject and previousColors: getSelectedColors must fill the colour list before
 * undoPaintSelectedObject reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;


public class SceneController : MonoBehaviour {
    public Text success;
    public Text fail;
    public Button save;
    public Button delete;
    private User u;
    private int cId;
    private Inventory inv;
    public GameObject destroyPanel;
    public GameObject resetPanel;
    public GameObject finishPanel;
    public GameObject triangularPrism;
    private GameObject toPreview;
    public GameObject cube;
    public GameObject pentagonalPrism;
    public GameObject piramide;
    public GameObject scrollObjects;
    public GameObject prefab;
    public GameObject prefabSimple;
    private GameObject go;
    public ControlButtons cb;
    public SeleccionarHerramienta tool;
    public ScrollRect sr;
    /// <summary>
    /// Pieces spawned into play. Pieces nested under others later keep their entries until
    /// removeObjectRecursively or resetGame drops them.
    /// </summary>
    public List<GameObject> objects;
    /// <summary>
    /// Target pieces grouped by type. checkReadyGame compares counts against these lists, and
    /// GetListPossibleObjects hands them out.
    /// </summary>
    private List<GameObject> cubesTarget;
    private List<GameObject> pentagonalPrismsTarget;
    private List<GameObject> triangularPrismsTarget;
    private List<GameObject> pyramidesTarget;
    /// <summary>
    /// Maps the instance id of an attributes component to the GameObject it sits on, for every
    /// target piece and face.
    /// </summary>
    public Dictionary<int, GameObject> target_ids;
    /// <summary>
    /// Number appended to each spawned piece's name, so the first spawn of "Cube(Clone)" becomes
    /// "Cube(Clone)1" and the next "…2".
    /// </summary>
    private int counter = 0;
    public Transform parent;
    public Button ready;
    public Button reset;
    public Button retry;

    public List<Button> basicObjects;
    public List<Button> complexObjects;
    public List<Material> materials;

    /// <summary>
    /// One generator shared by every instance, used for spawn positions.
    /// </summary>
    public static System.Random ran = new System.Random();
    public GameObject line1;
    public GameObject line2;
    private GraphController g_c;
    private FaceCollisionController f_c_c;
    private MovementController m_c;
    private GameObject target;
    /// <summary>
    /// The piece currently painted green. Null means nothing is selected.
    /// </summary>
    public GameObject selectedObject = null;
    /// <summary>
    /// One saved colour per piece node, in the order getSelectedColors visits them.
    /// </summary>
    public List<Color> previousColors = new List<Color>();
    public float previousNumChild = 0;
    public GameObject rotatePanel;
    public Slider sliderX;
    public Slider sliderY;
    public Slider sliderZ;
    public GameObject target_SimpleHouse;
    public GameObject target_Fountain;
    public GameObject target_CatalanArch;
    public GameObject target_default;

    /// <summary>
    /// Returns the referenced target object chosen in Start, not the copy that Instantiate made.
    /// </summary>
    public GameObject getTarget()
    {
        return target;
    }

    /// <summary>
    /// Scans all active GameObjects and returns the first one whose name contains "Target", or null
    /// when none does. Which match comes first depends on the order FindObjectsOfType returns.
    /// </summary>
    private GameObject findTarget()
    {
        GameObject[] gameObjs = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        int i = 0;
        bool found = false;
        GameObject targetObj = null;
        while (i < gameObjs.Length && !found)
        {
            if (gameObjs[i].name.Contains("Target"))
            {
                found = true;
                targetObj = gameObjs[i];
            }
            i++;
        }
        return targetObj;
    }

    /// <summary>
    /// Rebuilds the four per-type lists and the id map from scratch, starting with the root's own
    /// type and faces before recursing. Dictionary.Add throws on a repeated id. A face whose tag
    /// has no matching "Attributes"+tag component makes GetInstanceID fail on null.
    /// </summary>
    private void initRegisterTargetObjects()
    {
        cubesTarget = new List<GameObject>();
        pentagonalPrismsTarget = new List<GameObject>();
        triangularPrismsTarget = new List<GameObject>();
        pyramidesTarget = new List<GameObject>();
        target_ids = new Dictionary<int, GameObject>();

        addObjectTargetList(target.transform);
        target_ids.Add(target.GetComponent<AttributesObject3D>().GetInstanceID(), target);
        foreach (Transform child in target.transform)
        {
            if (child.tag != "Object3D")
            {
                target_ids.Add(child.GetComponent("Attributes" + child.tag).GetInstanceID(), child.gameObject);
            }
        }
        registerTargetObjects(target.transform);
    }

    /// <summary>
    /// Each nested piece is added to its type list, then its own subtree is registered, and only
    /// then its id and faces. Deeper pieces therefore enter target_ids before their parent.
    /// </summary>
    private void registerTargetObjects(Transform target)
    {
        foreach (Transform child in target)
        {
            if (child.tag == "Object3D")
            {
                addObjectTargetList(child);
                registerTargetObjects(child);
                target_ids.Add(child.GetComponent<AttributesObject3D>().GetInstanceID(), child.gameObject);

                foreach (Transform child_grandson in child)
                {
                    if (child_grandson.tag != "Object3D")
                    {
                        target_ids.Add(child_grandson.GetComponent("Attributes" + child_grandson.tag).GetInstanceID(), child_grandson.gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the four listed types are grouped. A piece of any other type is kept out of all four
    /// lists.
    /// </summary>
    private void addObjectTargetList(Transform child)
    {
        AttributesObject3D obj = child.GetComponent<AttributesObject3D>();
        if (obj.type == BasicObjects3D.Cube)
        {
            cubesTarget.Add(obj.gameObject);
        }
        else if (obj.type == BasicObjects3D.PentagonalPrism)
        {
            pentagonalPrismsTarget.Add(obj.gameObject);
        }
        else if (obj.type == BasicObjects3D.TriangularPrism)
        {
            triangularPrismsTarget.Add(obj.gameObject);
        }
        else if (obj.type == BasicObjects3D.Pyramide)
        {
            pyramidesTarget.Add(obj.gameObject);
        }
    }

    /// <summary>
    /// Requires an object named "DontDestroyOnLoad" carrying noDestroy. Any reward other than the
    /// three named ones falls back to target_default.
    /// </summary>
    void Start () {

        GameObject noData = GameObject.Find("DontDestroyOnLoad");
        noDestroy script = noData.GetComponent<noDestroy>();
        if (script.reward == RewardType.SimpleHouse)
        {
            target = target_SimpleHouse;
        }
        else if (script.reward == RewardType.Fountain)
        {
            target = target_Fountain;
        }
        else if (script.reward == RewardType.CatalanArch)
        {
            target = target_CatalanArch;
        }
        else
        {
            target = target_default;
        }
        // The copy is not kept, so the registration below reads the referenced target, not this
        // instance.
        Instantiate(target);

        selectedObject = null;
        previousColors = new List<Color>();
        f_c_c = gameObject.GetComponent<FaceCollisionController>();
        g_c = gameObject.GetComponent<GraphController>();
        m_c = gameObject.GetComponent<MovementController>();
        basicObjects = new List<Button>();
        complexObjects = new List<Button>();
        
        initRegisterTargetObjects();
        objects = new List<GameObject>();
        cb.deleteChildren();
        Button b;
        // Each button is parented under the scroll content, scaled to 0.95 by 0.7 and given local
        // z 0 and no rotation, so it lies flat in the list.
        go = Instantiate(prefabSimple, new Vector3(), Quaternion.identity);
        go.transform.parent = scrollObjects.transform;
        var rectTransform = go.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(.95f, .7f, .95f);
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
        rectTransform.localRotation = Quaternion.identity;
        b = go.GetComponent<Button>();
        // b is not reassigned after this, and each later button has its own local, so every
        // listener passes its own button.
        b.onClick.AddListener(() => previewCube(b));
        Text[] texts = b.GetComponentsInChildren<Text>();
        // The second text is the stock counter that showPreviewUpdate and getAndSetNumBasicObjects
        // parse, so it must stay a plain integer.
        if (texts.Length > 1)
        {
            // el primero es el type
            texts[0].text = "Cube";
            // el segundo es el numero de objectos
            texts[1].text = "" + 10;
        }
        // Looks for the first direct child named "Image". If none exists, the button keeps its
        // prefab sprite.
        int iter = 0;
        bool found = false;
        Transform child = null;
        while(iter < b.transform.childCount && !found)
        {
            child = b.transform.GetChild(iter);
            if(child.name == "Image")
            {
                found = true;
            }
            iter++;
        }

        Image image;
        if (found)
        {
            image = child.GetComponent<Image>();
            // Resources.Load looks the sprite up by path under a Resources folder and returns null
            // if nothing is there.
            image.sprite = Resources.Load<Sprite>("Sprites3D/Cube");
        }
        // The order of basicObjects is Cube, TriangularPrism, PentagonalPrism, Pyramide. Counter
        // lists are indexed by this position while piece counts are indexed by enum value, so the
        // two only agree if the enum follows the same order.
        basicObjects.Add(b);
        // <===================================================>
        // TriangularPrism
        // =====================================================>
        go = Instantiate(prefabSimple, new Vector3(), Quaternion.identity);
        go.transform.parent = scrollObjects.transform;
        rectTransform = go.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(.95f, .7f, .95f);
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
        rectTransform.localRotation = Quaternion.identity;
        Button b1 = go.GetComponent<Button>();
        b1.onClick.AddListener(() => previewTriangularPrism(b1));
        texts = b1.GetComponentsInChildren<Text>();
        if (texts.Length > 1)
        {
            // el primero es el type
            texts[0].text = "TriangularPrism";
            // el segundo es el numero de objectos
            texts[1].text = "" + 10;
        }
        iter = 0;
        found = false;
        child = null;
        while (iter < b1.transform.childCount && !found)
        {
            child = b1.transform.GetChild(iter);
            if (child.name == "Image")
            {
                found = true;
            }
            iter++;
        }

        if (found)
        {
            image = child.GetComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Sprites3D/TriangularPrism");
        }
        basicObjects.Add(b1);

        // <===================================================>
        // PENTAGONAL PRISM
        // =====================================================>
        go = Instantiate(prefabSimple, new Vector3(), Quaternion.identity);
        go.transform.parent = scrollObjects.transform;
        rectTransform = go.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(.95f, .7f, .95f);
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
        rectTransform.localRotation = Quaternion.identity;
        Button b2 = go.GetComponent<Button>();
        b2.onClick.AddListener(() => previewPentagonalPrism(b2));
        texts = b2.GetComponentsInChildren<Text>();
        if (texts.Length > 1)
        {
            // el primero es el type
            texts[0].text = "PentagonalPrism";
            // el segundo es el numero de objectos
            texts[1].text = "" + 10;
        }

        iter = 0;
        found = false;
        child = null;
        while (iter < b2.transform.childCount && !found)
        {
            child = b2.transform.GetChild(iter);
            if (child.name == "Image")
            {
                found = true;
            }
            iter++;
        }

        if (found)
        {
            image = child.GetComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Sprites3D/PentagonalPrism");
        }
        basicObjects.Add(b2);

        // <===================================================>
        // PIRAMIDE
        // =====================================================>
        go = Instantiate(prefabSimple, new Vector3(), Quaternion.identity);
        go.transform.parent = scrollObjects.transform;
        rectTransform = go.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(.95f, .7f, .95f);
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
        rectTransform.localRotation = Quaternion.identity;
        Button b3 = go.GetComponent<Button>();
        b3.onClick.AddListener(() => previewPiramide(b3));
        texts = b3.GetComponentsInChildren<Text>();
        if (texts.Length > 1)
        {
            // el primero es el type
            texts[0].text = "Piramide";
            // el segundo es el numero de objectos
            texts[1].text = "" + 10;
        }
        iter = 0;
        found = false;
        child = null;
        while (iter < b3.transform.childCount && !found)
        {
            child = b3.transform.GetChild(iter);
            if (child.name == "Image")
            {
                found = true;
            }
            iter++;
        }

        if (found)
        {
            image = child.GetComponent<Image>();
            image.sprite = Resources.Load<Sprite>("Sprites3D/Pyramide");
        }
        basicObjects.Add(b3);
    }

    /// <summary>
    /// With tool index 3 active, a click removes the complex button and its stored object without
    /// touching the counters. Otherwise it spawns a copy like a basic button.
    /// </summary>
    public void showPreviewsComplex(GameObject gameObject, GameObject botonGo)
    {
        if(tool.button_index == 3)
        {
            complexObjects.Remove(botonGo.GetComponent<Button>());
            Destroy(botonGo);
            Destroy(gameObject);
        }
        else 
        {
            Button b = botonGo.GetComponent<Button>();
            showPreviewUpdate(gameObject, b);
        }
        
    }

    /// <summary>
    /// actual is a local copy used only to disable the button. For a basic button,
    /// getAndSetNumBasicObjects lowers the shown counter, because a single piece counts 1 in its
    /// own slot. Example: a cube button at 1 spawns, its text becomes 0, actual becomes 0, and the
    /// button is disabled. A saved object with 2 cubes and 1 pyramid lowers those counters by 2 and
    /// 1. int.Parse throws if the second text is not a number.
    /// </summary>
    private void showPreviewUpdate(GameObject gameObject, Button b)
    {
        Text[] texts = b.GetComponentsInChildren<Text>();
        if (texts.Length > 1)
        {
            if (b.IsInteractable())
            {
                int actual = int.Parse(texts[1].text);
                // The stock is taken only when a piece was put in play.
                if (actual > 0 && showPreviews(gameObject))
                {
                    actual--;

                    List<int> listNewObjects = calculateNumObjects(gameObject.transform);
                    List<int> changedValues = getAndSetNumBasicObjects(listNewObjects, -1);

                    // Every complex button gets the new counters, so their capacity tracks the
                    // pieces left.
                    foreach (Button buttonComp in complexObjects)
                    {
                        buttonComp.GetComponent<AttributesButton>().setCapacity(changedValues);
                    }
                }
                // A button entered at 0 spawns nothing and is disabled here.
                if (actual == 0)
                {
                    b.interactable = false;
                }
            }
        }
    }

    void Update()
    {}

    public bool checkObjective(Transform This, Transform Other)
    {
        return g_c.checkObjectiveFaces(This, Other);
    }    

    /// <summary>
    /// NextDouble lies in [0,1), so the result lies in [minimum, maximum). With 0.5 to 16.4 and a
    /// draw of 0.5, the result is 8.45.
    /// </summary>
    public float GetRandomNumber(float minimum, float maximum)
    {
        return (float) ran.NextDouble() * (maximum - minimum) + minimum;
    }

    /// <summary>
    /// Returns false without spawning while the finish panel is shown. On success it registers,
    /// names, colours and maps the new copy and enables reset.
    /// </summary>
    public bool showPreviews(GameObject figuraPreview)
    {
        if (finishPanel.activeSelf)
        {
            return false;
        }
        float x, y, z;
        float size = 1;
        int iter = 0;
        // A piece with no children is probed with radius 2, and any other with radius 1.
        if (figuraPreview.transform.childCount == 0)
        {
            size = 2;
        }
        // Tries up to 1000 random points in the box x,y in [0.5,16.4], z in [-16.4,-0.5] until no
        // collider overlaps; if none is free the spawn is dropped and false returned.
        do
        {
            iter++;
            x = GetRandomNumber(.5f, 16.4f);
            y = GetRandomNumber(.5f, 16.4f);
            z = -GetRandomNumber(.5f, 16.4f);
        } while (Physics.OverlapSphere(new Vector3(x, y, z), size).Length > 0 && iter < 1000);
        if (iter >= 1000)
        {
            return false;
        }
        GameObject go = Instantiate(figuraPreview, new Vector3(x, y, z), Quaternion.identity);
        // The template may be stored inactive, so the copy is switched on.
        if(go.activeInHierarchy == false)
        {
            go.SetActive(true);
        }
        objects.Add(go);

        counter++;
        go.name += counter;
        // Random colours are used when no materials are configured. Otherwise one of the materials
        // is picked.
        if(materials == null || materials.Count == 0)
        {
            paintObject(go.transform);
        }
        else
        {
            assignMaterials(go.transform);
        }
        updateMap(go, figuraPreview);
        reset.interactable = true;
        return true;
    }

    /// <summary>
    /// Faces directly under one node share a colour, and each nested piece draws its own. The loop
    /// retries up to 1000 times while all three channels are above 0.75, keeping colours away from
    /// near-white.
    /// </summary>
    private void paintObject(Transform go)
    {
        int iter = 0;
        var color = new Color();
        do
        {
            iter++;
            color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1f);
        } while (color.r > .75 &&
            color.g > .75 &&
            color.b > .75 &&
            iter < 1000);

        foreach (Transform child in go.transform)
        {
            if (child.tag != "Object3D")
            {
                child.GetComponent<Renderer>().material.color = color;
            }
            else
            {
                paintObject(child);
            }
        }
    }

    /// <summary>
    /// Picks a material per node. Random.value can return exactly 1, so with 3 materials d can be
    /// 3.0, and the index is pulled back to 2. Each nested piece draws again.
    /// </summary>
    private void assignMaterials(Transform go)
    {
        float d = UnityEngine.Random.value * materials.Count;
        int index = (int)d;

        if (index == materials.Count)
        {
            index--;
        }
        Material mater = materials[index];

        foreach (Transform child in go)
        {
            if (child.tag != "Object3D")
            {
                child.GetComponent<Renderer>().material = mater;
            }
            else
            {
                assignMaterials(child);
            }
        }
    }

    /// <summary>
    /// The template's map holds dictionaries keyed by the instance ids of its attribute components.
    /// Each one is rebuilt with the matching ids of the new copy. With no map on the template, the
    /// copy's map is left as it was.
    /// </summary>
    private void updateMap(GameObject figura, GameObject figuraPreview)
    {
        AttributesObject3D atr_figura = figura.GetComponent<AttributesObject3D>();
        AttributesObject3D atr_preview = figuraPreview.GetComponent<AttributesObject3D>();
        List<Dictionary<int, int>> map = new List<Dictionary<int, int>>();

        if(atr_preview.map != null)
        {
            Dictionary<int, int> newDict;
            foreach (Dictionary<int, int> dict in atr_preview.map)
            {
                newDict = new Dictionary<int, int>();
                iterateObject(figura, figuraPreview, newDict, dict);
                map.Add(newDict);
            }
            atr_figura.map = map;
        }
    }

    /// <summary>
    /// Pairs nodes by child position, so the copy must have the template's exact hierarchy and
    /// child order. The root's id must be in dict, or the indexer throws, while face ids are copied
    /// only when present. The face component found by tag must be an AttributesFigures, or the cast
    /// throws.
    /// </summary>
    private void iterateObject(GameObject figura, GameObject figuraPreview, Dictionary<int, int> newDict, Dictionary<int, int> dict)
    {
        AttributesObject3D atr_figura = figura.GetComponent<AttributesObject3D>();
        AttributesObject3D atr_preview = figuraPreview.GetComponent<AttributesObject3D>();
        newDict.Add(atr_figura.GetInstanceID(), dict[atr_preview.GetInstanceID()]);
        Transform child_figura, child_figuraPreview;
        AttributesFigures atr_figuraFigura, atr_figuraPreview;
        for (int i=0; i< figura.transform.childCount; i++)
        {
            child_figura = figura.transform.GetChild(i);
            child_figuraPreview = figuraPreview.transform.GetChild(i);
            if (child_figura.tag == "Object3D")
            {
                iterateObject(child_figura.gameObject, child_figuraPreview.gameObject, newDict, dict);
            }
            else
            {
                atr_figuraFigura = (AttributesFigures) child_figura.GetComponent("Attributes"+ child_figura.tag);
                atr_figuraPreview = (AttributesFigures) child_figuraPreview.GetComponent("Attributes" + child_figura.tag);
                if (dict.ContainsKey(atr_figuraPreview.GetInstanceID()))
                {
                    newDict.Add(atr_figuraFigura.GetInstanceID(), dict[atr_figuraPreview.GetInstanceID()]);
                }
            }
        }
    }

    /// <summary>
    /// The first selection saves colours before painting, or they would be lost. Setting the
    /// sliders to the stored angles makes a later rotate call with the same value turn by 0.
    /// Clicking the already selected piece does nothing.
    /// </summary>
    public void updateSelectedObject(GameObject clickedObject)
    {
        if (selectedObject == null)
        {
            getSelectedColors(clickedObject.transform);
            paintSelectedObject(clickedObject.transform, 0);
            selectedObject = clickedObject;

            save.interactable = true;
            delete.interactable = true;
            rotatePanel.SetActive(true);
            AttributesObject3D attributes = selectedObject.GetComponent<AttributesObject3D>();
            sliderX.value = attributes.X;
            sliderY.value = attributes.Y;
            sliderZ.value = attributes.Z;
            ready.interactable = true;
        }
        else
        {
            /* Aqui entra cuando se selecciona un objeto sin antes clicar deselect */
            if (selectedObject.GetInstanceID()!= clickedObject.GetInstanceID())
            {
                // Colours go back on the old piece and the list is emptied before the new piece
                // appends its own.
                undoPaintSelectedObject(selectedObject.transform, 0);
                previousColors = new List<Color>();
                changeSelectedObject(clickedObject);
            }           
        }
    }

    /// <summary>
    /// Appends to previousColors without clearing it, so the caller must empty the list first.
    /// </summary>
    public void changeSelectedObject(GameObject clickedObject)
    {
        getSelectedColors(clickedObject.transform);
        paintSelectedObject(clickedObject.transform, 0);
        selectedObject = clickedObject;

        AttributesObject3D attributes = selectedObject.GetComponent<AttributesObject3D>();
        sliderX.value = attributes.X;
        sliderY.value = attributes.Y;
        sliderZ.value = attributes.Z;
    }

    /// <summary>
    /// Saves, for each node, the colour of its first face and then recurses into nested pieces in
    /// child order. The positions match undoPaintSelectedObject only when each node has a face
    /// listed before its nested pieces.
    /// </summary>
    public void getSelectedColors(Transform obj)
    {
        Material mat;
        bool getted = false;
        foreach (Transform child in obj.transform)
        {
            if (child.tag != "Object3D")
            {
                if (!getted)
                {
                    mat = child.GetComponent<Renderer>().material;
                    previousColors.Add(mat.color);
                    getted = true;
                }
            }
            else
            {
                getSelectedColors(child);
            }
        }
    }

    /// <summary>
    /// Faces get a green of 1 - decolor, and each nesting level adds 0.1 while the sum stays below
    /// 1. Root faces are (0,1,0), a child's (0,0.9,0), a grandchild's (0,0.8,0). The green stops
    /// falling near 0.1.
    /// </summary>
    public void paintSelectedObject(Transform obj, float decolor)
    {
        Material mat;
        float tocolor = decolor;
        foreach (Transform child in obj)
        {       
           if (child.tag != "Object3D")
           {
                mat = child.GetComponent<Renderer>().material;
                mat.color = new Color(0,1-decolor,0);
           }
           else
           {
                if (decolor + .1f < 1)
                {
                    tocolor = decolor + .1f;
                }
                paintSelectedObject(child, tocolor);
           }
        }
    }

    /// <summary>
    /// Must run through StartCoroutine. It shows newOne for one second, then previousOne, and only
    /// on the node's own faces.
    /// </summary>
    public IEnumerator paintFailObject(Transform obj, Color previousOne, Color newOne)
    {
        paintSimpleObject(obj, newOne);
        yield return new WaitForSeconds(1);
        paintSimpleObject(obj, previousOne);
    }

    /// <summary>
    /// Not recursive, so nested pieces keep their colours.
    /// </summary>
    private void paintSimpleObject(Transform obj, Color c)
    {
        Material mat;
        foreach (Transform child in obj)
        {
            if (child.tag != "Object3D")
            {
                mat = child.GetComponent<Renderer>().material;
                mat.color = c;
            }
        }
    }

    /// <summary>
    /// Gives each node the colour at its place in the depth-first order getSelectedColors used, and
    /// returns the place after its subtree.
    /// </summary>
    public int undoPaintSelectedObject(Transform obj, int pos)
    {
        Material mat;
        // Example: a root with faces and one nested piece takes previousColors[0], the nested
        // piece takes [1], and the call returns 2. A list shorter than the node count throws.
        int next = pos + 1;
        foreach (Transform child in obj)
        {
            if (child.tag != "Object3D")
            {
                mat = child.GetComponent<Renderer>().material;
                mat.color = previousColors[pos];
            }
            else
            {
                next = undoPaintSelectedObject(child, next);
            }
        }
        return next;
    }

    /// <summary>
    /// Waits for the end of the frame so the photo camera's view is rendered before ReadPixels
    /// copies its pixel rect into the texture.
    /// </summary>
    IEnumerator saveImage(Button b, GameObject objectCreated)
    {
        yield return new WaitForEndOfFrame();
        Texture2D tex = new Texture2D(m_c.camFoto.pixelWidth, m_c.camFoto.pixelHeight);

        tex.ReadPixels(m_c.camFoto.pixelRect, 0, 0);
        tex.Apply();
        // <========================================================>
        int iter = 0;
        bool found = false;
        Transform child = null;
        while (iter < b.transform.childCount && !found)
        {
            child = b.transform.GetChild(iter);
            if (child.name == "Image")
            {
                found = true;
            }
            iter++;
        }

        if (found)
        {
            Image image = child.GetComponent<Image>();
            image.sprite = Sprite.Create(tex, new Rect(0, 0, m_c.camFoto.pixelWidth, m_c.camFoto.pixelHeight), new Vector2(0.5f, 0.5f), 100);
        }
        // After the shot, the copy is moved 200 units down and deactivated, so it stays out of the
        // scene while the button keeps it for later spawns.
        objectCreated.transform.position = objectCreated.transform.position + new Vector3(0, -200, 0);
        objectCreated.SetActive(false);
        m_c.camFoto.GetComponent<Camera>().enabled = false;
        // <========================================================>

        sr.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Needs a selected piece. It clones that piece in front of a photo camera placed 100 units off
    /// on each axis from the main camera, then builds a complex button from the clone and captures
    /// its picture next frame.
    /// </summary>
    public void saveObject()
    {
        Vector3 start = new Vector3(100, 100, 100);
        Transform selected = selectedObject.transform;
        Camera c = m_c.camFoto;
        c.transform.position = m_c.cam.transform.position + start;
        c.transform.rotation = m_c.cam.transform.rotation;
        c.GetComponent<Camera>().enabled = true;
        Vector3 center_AABB = m_c.CalculateCenterObject(selected);
        int margin = 2;
        // Bounding-box size plus a margin of 2 on each axis.
        Vector3 extents = new Vector3(m_c.xMax - m_c.xMin, m_c.yMax - m_c.yMin, m_c.zMax - m_c.zMin) +
            new Vector3(margin, margin, margin);
        float optimalSizeX = Mathf.Max(extents.x, extents.y, extents.z);
        // The distance at which the largest span fills the vertical field of view is span /
        // (2·tan(fov/2)). Example: a span of 4 plus 2 gives 6, and with a fov of 60 that is 6 /
        // 1.155 ≈ 5.2.
        optimalSizeX = optimalSizeX / (2.0f * Mathf.Tan(0.5f * c.fieldOfView * Mathf.Deg2Rad));
        
        Vector3 position = center_AABB - selected.position;
        Vector3 screen_position = c.WorldToScreenPoint(position);
        // Takes the point at screen centre, that far past the near plane, then shifts it by the
        // pivot-to-centre offset so the box centre, not the pivot, lands mid-screen.
        Vector3 world_position = c.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, c.nearClipPlane + optimalSizeX));
        world_position = new Vector3(world_position.x - position.x, world_position.y - position.y, world_position.z - position.z);

        GameObject objectCreated =  Instantiate(selected.gameObject, world_position, Quaternion.identity);
        // The clone was made while painted green, so the saved colours are put back on it.
        undoPaintSelectedObject(objectCreated.transform, 0);

        AttributesObject3D selected_atr = selected.GetComponent<AttributesObject3D>();
        AttributesObject3D atr_obj = objectCreated.GetComponent<AttributesObject3D>();
        if (atr_obj.map == null)
        {
            updateMap(objectCreated, selected.gameObject);
        }

        GameObject botonGo = Instantiate(prefab, new Vector3(), Quaternion.identity);
        botonGo.transform.parent = scrollObjects.transform;
        RectTransform rectTransform = botonGo.GetComponent<RectTransform>();
        rectTransform.localScale = new Vector3(.95f, .7f, .95f);
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
        rectTransform.localRotation = Quaternion.identity;
        Button b = botonGo.GetComponent<Button>();
        b.onClick.AddListener(() => showPreviewsComplex(objectCreated, botonGo));
        Text[] texts = b.GetComponentsInChildren<Text>();
        if (texts.Length > 0)
        {
            // el primero es el title
            texts[0].text = "Untitled";
        }
        texts[0].GetComponent<InputField>().text = "Untitled";

        // The button's last child is expected to be its delete button.
        Transform transformAux = botonGo.transform.GetChild(botonGo.transform.childCount - 1);
        Button delete = transformAux.GetComponent<Button>();
        delete.onClick.AddListener(() => deleteButton(botonGo, objectCreated));

        List<int> listNewObjects = calculateNumObjects(objectCreated.transform);
        AttributesButton attrB = b.GetComponent<AttributesButton>();
        // Sized to one slot per enum value and filled with the clone's piece counts. The capacity
        // then starts from the current counters.
        attrB.num_objects = new List<int>(new int[Enum.GetValues(typeof(BasicObjects3D)).Length]);
        for (int k = 0; k < listNewObjects.Count; k++)
        {
            attrB.num_objects[k] = listNewObjects[k];
        }
        complexObjects.Add(b);
        attrB.setCapacity(getNumBasicObjects());
        StartCoroutine(saveImage(b, objectCreated));
    }

    /// <summary>
    /// Needs a selected piece. It drops the piece and its nested pieces from objects, returns their
    /// counts to the counters, destroys it and clears the selection controls.
    /// </summary>
    public void deleteObject()
    {
        removeObjectRecursively(selectedObject.transform);

        // Runs while selectedObject still exists, because it reads selectedObject.transform
        // whenever a root remains in objects.
        checkReadyGame();
            
        List<int> listNewObjects = calculateNumObjects(selectedObject.transform);
        // Example: deleting a piece of 1 cube and 2 triangular prisms adds 1 and 2 back to those
        // counters.
        List<int> changedValues = getAndSetNumBasicObjects(listNewObjects, 1);

        foreach (Button b in complexObjects)
        {
            b.GetComponent<AttributesButton>().setCapacity(changedValues);
        }

        Destroy(selectedObject);
        selectedObject = null;
        previousColors = new List<Color>();
        save.interactable = false;
        delete.interactable = false;
        rotatePanel.SetActive(false);
        if(objects.Count == 0)
        {
            reset.interactable = false;  
        }
        ready.interactable = false;
    }    

    /// <summary>
    /// Removes a complex button and its stored object. The counters are not changed.
    /// </summary>
    public void deleteButton(GameObject button, GameObject obj)
    {
        complexObjects.Remove(button.GetComponent<Button>());
        Destroy(button);
        Destroy(obj);
    }

    public void previewTriangularPrism(Button b)
    {
        toPreview = triangularPrism;
        showPreviewUpdate(toPreview, b);
    }

    public void previewCube(Button b)
    {
        toPreview = cube;
        showPreviewUpdate(toPreview, b);
    }

    public void previewPentagonalPrism(Button b)
    {
        toPreview = pentagonalPrism;
        showPreviewUpdate(toPreview, b);
    }

    public void previewPiramide(Button b)
    {
        toPreview = piramide;
        showPreviewUpdate(toPreview, b);
    }

    public void desactiveFinishPanel()
    {
        finishPanel.SetActive(false);
        fail.gameObject.SetActive(false);
        success.gameObject.SetActive(false);
    }

    public void desactiveResetPanel()
    {
        resetPanel.SetActive(false);
    }

    /// <summary>
    /// The controls are reset even when nothing is in play.
    /// </summary>
    public void resetGame()
    {
        resetPanel.SetActive(false);
        reset.interactable = false;
        ready.interactable = false;
        save.interactable = false;
        delete.interactable = false;
        rotatePanel.SetActive(false);
        List<int> listOldObjects = new List<int>(new int[Enum.GetValues(typeof(BasicObjects3D)).Length]);
        
        if(objects.Count == 0)
        {
            return;
        }
        // Every object in play, nested ones included, is destroyed; only roots are counted, since a
        // root's count already holds its nested children.
        foreach (GameObject obj in objects)
        {
            if (obj.transform.parent == null)
            {
                List<int> listNewObjects = calculateNumObjects(obj.transform);
                concatenateList(listOldObjects, listNewObjects);
            }
            // Destroy takes effect at the end of the frame, and the list itself is not changed
            // inside the loop.
            Destroy(obj);
        }
        // Example: roots of 1 cube and of 2 cubes plus 1 pyramid return 3 cubes and 1 pyramid.
        List<int> changedValues = getAndSetNumBasicObjects(listOldObjects, 1);
        foreach(Button b in complexObjects)
        {
            b.GetComponent<AttributesButton>().setCapacity(changedValues);
        }
        objects = new List<GameObject>();
        selectedObject = null;
        previousColors = new List<Color>();
    }

    /// <summary>
    /// Adds list2 into list element by element, in place. Lists of different lengths leave list
    /// unchanged.
    /// </summary>
    private void concatenateList(List<int> list, List<int> list2)
    {
        if(list.Count != list2.Count)
        {
            return;
        }
        for(int i=0; i < list.Count; i++)
        {
            list[i] += list2[i];
        }
    }

    /// <summary>
    /// Counts root pieces in objects and stops at 2. When any root exists, the selected piece is
    /// compared with the target, not the root found, so selectedObject must be set. It also stores
    /// the selected piece's transform in parent.
    /// </summary>
    public bool checkReadyGame()
    {
        int count = 0;
        int iter = 0;
        GameObject go;
        Transform Object = null;
        while (iter < objects.Count && count < 2)
        {
            go = objects[iter];
            if (go.transform.parent == null)
            {
                count++;
                Object = go.transform;
            }
            iter++;
        }

        if (count > 0)  //Si tenemos un objeto padre
        {
            Object = selectedObject.transform;
            parent = Object;
            List<int> totalPieces = calculateNumObjects(Object);
            
            // Only per-type counts are compared here; how the pieces are joined is checked by the
            // graph controller.
            if (totalPieces[(int) BasicObjects3D.Cube] !=  cubesTarget.Count ||
                totalPieces[(int) BasicObjects3D.TriangularPrism] != triangularPrismsTarget.Count ||
                totalPieces[(int) BasicObjects3D.PentagonalPrism] != pentagonalPrismsTarget.Count ||
                totalPieces[(int) BasicObjects3D.Pyramide] != pyramidesTarget.Count)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    public void checkGraphTarget()
    {
        g_c.checkGraphTarget();
    }

    public void CheckCollision(GameObject related, float angle, int typeObject, Collider other, Collider that, 
        float degreeRotation, string tag)
    {
        f_c_c.CheckCollision(related, angle, typeObject, other, that, degreeRotation, tag);
    }

    /// <summary>
    /// One slot per enum value: the node's own type counts 1, and nested pieces add theirs
    /// recursively. Example: a cube holding a pyramid that holds a cube gives 2 cubes and 1
    /// pyramid. A node of another type adds only its children.
    /// </summary>
    public List<int> calculateNumObjects(Transform parent)
    {
        List<int> lista = new List<int>(new int[Enum.GetValues(typeof(BasicObjects3D)).Length]);
        AttributesObject3D atr = parent.GetComponent<AttributesObject3D>();
        if (atr.type == BasicObjects3D.Cube)
        {
            lista[(int) BasicObjects3D.Cube] = 1;
            lista[(int) BasicObjects3D.TriangularPrism] = 0;
            lista[(int) BasicObjects3D.PentagonalPrism] = 0;
            lista[(int) BasicObjects3D.Pyramide] = 0;
        }
        else if (atr.type == BasicObjects3D.TriangularPrism)
        {
            lista[(int) BasicObjects3D.Cube] = 0;
            lista[(int) BasicObjects3D.TriangularPrism] = 1;
            lista[(int) BasicObjects3D.PentagonalPrism] = 0;
            lista[(int) BasicObjects3D.Pyramide] = 0;
        }
        else if (atr.type == BasicObjects3D.PentagonalPrism)
        {
            lista[(int) BasicObjects3D.Cube] = 0;
            lista[(int) BasicObjects3D.TriangularPrism] = 0;
            lista[(int) BasicObjects3D.PentagonalPrism] = 1;
            lista[(int) BasicObjects3D.Pyramide] = 0;
        }
        else if (atr.type == BasicObjects3D.Pyramide)
        {
            lista[(int) BasicObjects3D.Cube] = 0;
            lista[(int) BasicObjects3D.TriangularPrism] = 0;
            lista[(int) BasicObjects3D.PentagonalPrism] = 0;
            lista[(int) BasicObjects3D.Pyramide] = 1;
        }
        List<int> celemsObjeto;
        foreach (Transform child in parent)
        {
            if (child.tag == "Object3D")
            {
                celemsObjeto = calculateNumObjects(child);
                lista[(int) BasicObjects3D.Cube] += celemsObjeto[(int) BasicObjects3D.Cube];
                lista[(int) BasicObjects3D.TriangularPrism] += celemsObjeto[(int) BasicObjects3D.TriangularPrism];
                lista[(int) BasicObjects3D.PentagonalPrism] += celemsObjeto[(int) BasicObjects3D.PentagonalPrism];
                lista[(int) BasicObjects3D.Pyramide] += celemsObjeto[(int) BasicObjects3D.Pyramide];
            }
        }
        return lista;
    }

    /// <summary>
    /// Reads each basic counter by button position into a list sized by the enum.
    /// </summary>
    public List<int> getNumBasicObjects()
    {
        List<int> news = new List<int>(new int[Enum.GetValues(typeof(BasicObjects3D)).Length]);
        Text[] texts;
        int i = 0;
        foreach (Button b in basicObjects)
        {
            texts = b.GetComponentsInChildren<Text>();
            news[i] = int.Parse(texts[1].text);
            i++;
        }
        return news;
    }

    /// <summary>
    /// Sets each counter to old + sign·news[i]. For example, 10 with news 2 and sign -1 gives 8.
    /// Only buttons above 0 are re-enabled here; disabling at 0 happens in showPreviewUpdate for
    /// the clicked button. Returns all counters after the change.
    /// </summary>
    public List<int> getAndSetNumBasicObjects(List<int> news, int sign)
    {
        List<int> changedValues = new List<int>(new int[Enum.GetValues(typeof(BasicObjects3D)).Length]);
        Text[] texts;
        int i = 0;
        foreach (Button b in basicObjects)
        {
            texts = b.GetComponentsInChildren<Text>();
            texts[1].text = "" + (int.Parse(texts[1].text) + sign * news[i]);
            changedValues[i] = int.Parse(texts[1].text);
            // A counter back above 0 turns its button on again.
            if (changedValues[i] > 0)
            {
                b.interactable = true;
            }
            i++;
        }
        return changedValues;
    }

    /// <summary>
    /// Removes the node and its nested pieces from objects without destroying anything.
    /// </summary>
    public void removeObjectRecursively(Transform parentAux)
    {
        objects.Remove(parentAux.gameObject);
        foreach (Transform child in parentAux)
        {
            if (child.tag == "Object3D")
            {
                removeObjectRecursively(child);
            }
        }
    }

    /// <summary>
    /// Looks the movement controller up again on each call and returns the centre it computes.
    /// </summary>
    private Vector3 getDistanceObject(Transform parent)
    {
        MovementController mv_c = gameObject.GetComponent<MovementController>();
        return mv_c.CalculateCenterObject(parent);
    }

    /* Funciones  auxiliares */
    public List<GameObject> GetListPossibleObjects(AttributesObject3D obj)
    {
        if (obj.type == BasicObjects3D.Cube)
        {
            return cubesTarget;
        }
        else if (obj.type == BasicObjects3D.PentagonalPrism)
        {
            return pentagonalPrismsTarget;
        }
        else if (obj.type == BasicObjects3D.TriangularPrism)
        {
            return triangularPrismsTarget;
        }
        return pyramidesTarget;
    }

    /// <summary>
    /// Counts the node plus all nested pieces; faces are not counted. A root with two nested
    /// pieces, one of which holds another, gives 4.
    /// </summary>
    public int computeNumNodes(Transform parent)
    {
        int total = 1;
        foreach (Transform child in parent)
        {
            if (child.tag == "Object3D")
            {
                total += computeNumNodes(child);
            }
        }
        return total;
    }

    /// <summary>
    /// Clears the three flags on the persistent object before loading the scene at build index 3.
    /// </summary>
    public void resultButton()
    {
        GameObject noData = GameObject.Find("DontDestroyOnLoad");
        noDestroy script = noData.GetComponent<noDestroy>();
        script.to2D = false;
        script.to3D = false;
        script.toMulti3D = false;
        SceneManager.LoadScene(3);
    }

    public void destroyOption()
    {
        destroyPanel.SetActive(false);
        deleteObject();
    }

    public void activeDestroyPanel()
    {
        destroyPanel.SetActive(true);
    }

    public void activeResetPanel()
    {
        resetPanel.SetActive(true);
    }

    /// <summary>
    /// Only hides the destroy panel, leaving the selected piece in place.
    /// </summary>
    public void saveOption()
    {
        destroyPanel.SetActive(false);
    }

    /// <summary>
    /// Slider values are absolute angles: the piece turns about its centre by the difference from
    /// the stored angle, so going from 30 to 45 turns it 15 degrees about world right.
    /// </summary>
    public void rotateObjectX(float value)
    {
        AttributesObject3D attributes = selectedObject.GetComponent<AttributesObject3D>();
        selectedObject.transform.RotateAround(m_c.CalculateCenterObject(selectedObject.transform), Vector3.right, value - attributes.X);
        attributes.X = value;
    }

    /// <summary>
    /// Same as rotateObjectX, about world up.
    /// </summary>
    public void rotateObjectY(float value)
    {
        AttributesObject3D attributes = selectedObject.GetComponent<AttributesObject3D>();
        selectedObject.transform.RotateAround(m_c.CalculateCenterObject(selectedObject.transform), Vector3.up, value - attributes.Y);
        attributes.Y = value;
    }

    /// <summary>
    /// Same as rotateObjectX, about world forward.
    /// </summary>
    public void rotateObjectZ(float value)
    {
        AttributesObject3D attributes = selectedObject.GetComponent<AttributesObject3D>();
        selectedObject.transform.RotateAround(m_c.CalculateCenterObject(selectedObject.transform), Vector3.forward, value - attributes.Z);
        attributes.Z = value;
    }
}
