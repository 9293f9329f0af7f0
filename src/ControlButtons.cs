using UnityEngine;

public class ControlButtons : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    /// <summary>
    /// Destroy takes effect after the frame, so no child is skipped while iterating.
    /// </summary>
    public void deleteChildren() {
        foreach (Transform child in this.transform) {
            Destroy(child.gameObject);
        }
    }
}
