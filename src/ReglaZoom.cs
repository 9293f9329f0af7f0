using UnityEngine;

public class ReglaZoom : MonoBehaviour {

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
     
    /// <summary>
    /// The slider value is used directly as the vertical field of view in degrees.
    /// </summary>
    public void zoom(float hSliderValue){

        print(hSliderValue);
        Camera cam = this.gameObject.GetComponent<Camera>();
        cam.fieldOfView = hSliderValue;
    }
}
