/*
 * Scrolls a list of UI children up or down in steps of 30 units. Each move happens only while the
 * last or first child has not yet passed the parent's centre height.
 */
using UnityEngine;

public class MoveScrollButtons : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void moveScrollUp()
    {
        if (this.transform.childCount == 0) {
            return;
        }
        Transform child = this.transform.GetChild(this.transform.childCount - 1);

        print(child.name);

        RectTransform center = this.transform.parent.GetComponent<RectTransform>();

        // Moves up only while the last child is at or below the parent's centre, so the list stops
        // once its end reaches the middle.
        if (center.position.y >= child.GetComponent<RectTransform>().position.y) {
            RectTransform rt = this.transform.GetComponent<RectTransform>();
            rt.localPosition = rt.localPosition + (new Vector3(0,1,0)*30);
        }
    }

    public void moveScrollDown()
    {
        if (this.transform.childCount == 0) {
            return;
        }
        Transform child = this.transform.GetChild(0);

   

        RectTransform center = this.transform.parent.GetComponent<RectTransform>();

        // Mirrors moveScrollUp: moves down only while the first child sits at or above the centre.
        if (center.position.y <= child.GetComponent<RectTransform>().position.y)
        {
            RectTransform rt = this.transform.GetComponent<RectTransform>();
            rt.localPosition = rt.localPosition + (new Vector3(0, -1, 0) * 30);
        }

    }
}
