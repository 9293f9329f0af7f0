/*
 * Shows a save panel, through its alpha, over a preview camera. On confirm it adds a button to a
 * scroll list that replays the saved object through SceneController.showPreviews. showSavePanel
 * must run first to set target and the temporary created object. hideSavePanel then builds the
 * entry, and saveImage fills the entry's picture from cam2. cancelSavePanel discards the object
 * without adding an entry.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SavePanel : MonoBehaviour {

    public SceneController sc;
    public GameObject scrollObjects;
    public GameObject prefab;
    public Camera cam2;
    private CanvasGroup panel;
    private GameObject target;
    private GameObject objectCreated;
    public Text text;
    private Vector3 screenSpace;

    private Image image;

    // Use this for initialization
    void Start () {
        target = null;
        panel = this.GetComponent<CanvasGroup>();
        panel.alpha = 0;
        sc = (SceneController)GameObject.FindGameObjectWithTag("SceneController").GetComponent(typeof(SceneController));

    }
	
	// Update is called once per frame
	void Update () {

	}

    public void showSavePanel(GameObject target, GameObject targetCreated) {
        cam2.GetComponent<Camera>().enabled = true;
        this.target = target;
        this.objectCreated = targetCreated;
        panel.alpha = 1;
    }

    public void hideSavePanel()
    {
        // Acts only while the panel is shown and a target is set. Alpha drops to 0 at once, so a
        // second call adds no duplicate entry.
        if (panel.alpha == 1 && target != null)
        {
            panel.alpha = 0;

            //create preview to play later
           
            GameObject auxGO = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
            // Parenting under scrollObjects places the new entry in the list.
            auxGO.transform.parent = scrollObjects.transform;

            Button b = auxGO.GetComponent<Button>();

            // The entry keeps this target; the field changes with the next showSavePanel.
            GameObject saved = target;
            b.onClick.AddListener(() => sc.showPreviews(saved));

            Text[] z = b.GetComponentsInChildren<Text>();
            if (z.Length > 0) {
                
                print(GameObject.FindGameObjectWithTag("nameObject").GetComponent<Text>().text);
                // The entry's first Text takes the name shown in the object tagged nameObject.
                z[0].text = GameObject.FindGameObjectWithTag("nameObject").GetComponent<Text>().text;
            }

            StartCoroutine(saveImage(b));
            
        }
    }

    IEnumerator saveImage(Button b) {

        // Waits for the end of the frame so ReadPixels reads the finished render of cam2.
        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D(cam2.pixelWidth, cam2.pixelHeight);
        print(cam2.rect);
        // Copies cam2's pixel rectangle of the screen into the texture, starting at its origin.
        tex.ReadPixels(cam2.pixelRect, 0, 0);
        tex.Apply();

        print("guardando textura");
        Image image = b.GetComponentInChildren<Image>();
        image.sprite = Sprite.Create(tex, new Rect(0,0,cam2.pixelWidth,cam2.pixelHeight), new Vector2(.5f,.5f), 100.0f);
       
        // The temporary object and cam2 are released only after the capture, so the picture still
        // shows them.
        Destroy(objectCreated);
        cam2.GetComponent<Camera>().enabled = false;

    }

    public void cancelSavePanel()
    {
        panel.alpha = 0;
        Destroy(objectCreated);
        cam2.GetComponent<Camera>().enabled = false;
    }

}
