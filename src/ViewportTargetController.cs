/*
 * Swaps between two UI objects and turns the target camera on together with the shown one.
 */
using UnityEngine;

public class ViewportTargetController : MonoBehaviour {

    public Camera camTarget;

    public GameObject targetHide;
    public GameObject targetShow;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void showMenuTarget()
    {
        targetHide.SetActive(false);
        targetShow.SetActive(true);
        camTarget.gameObject.SetActive(true);

    }

    /// <summary>
    /// Reverses showMenuTarget: it disables the shown object and the camera, then re-enables the
    /// hidden one.
    /// </summary>
    public void hideMenuTarget() {
        targetShow.SetActive(false);
        camTarget.gameObject.SetActive(false);
        targetHide.SetActive(true);
    }
}
