using UnityEngine;
using UnityEngine.UI;

public class WireframeMode : MonoBehaviour {

    private bool activeMode;

	// Use this for initialization
	void Start () {
        activeMode = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void activeWireframeMode(bool b){
        activeMode = b;
    }
    /// <summary>
    /// Wireframe is on only while this camera renders and is turned off after it, so other cameras
    /// draw normally.
    /// </summary>
    void OnPreRender() {
        GL.wireframe = activeMode;
    }
    void OnPostRender() {
        GL.wireframe = false;
    }
}
