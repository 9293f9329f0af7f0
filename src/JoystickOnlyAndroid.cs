using UnityEngine;

public class JoystickOnlyAndroid : MonoBehaviour {

	private bool isAndroid = false;

	// Use this for initialization
	void Start () {
		isAndroid = Application.platform == RuntimePlatform.Android;
		// The whole joystick object is removed unless isAndroid is true.
		if (!isAndroid) {
			DestroyObject(this.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
