/*
 * Orbits the camera around the selected scene object, or around the SceneController when nothing
 * is selected, while the right mouse button is held. The scroll wheel moves a zoom slider instead
 * of the camera. Update picks the target each frame, and LateUpdate, which runs after it, applies
 * the orbit.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class MouseOrbitImproved : MonoBehaviour {

	public VirtualJoystick joystick;
	public Transform target;

    private float distance = 15.0f;

    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    public float distanceMin = .5f;
    public float distanceMax = 15f;

    private Rigidbody rigidbody;

    float x = 0.0f;
	float y = 0.0f;

    private Vector3 posAux;

	public Slider slider;

	private SceneController sc;

	// Use this for initialization
	void Start ()
	{
        // target must start on the SceneController's object, because the selection is read from
        // that component.
        sc = target.GetComponent<SceneController>();

        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
          
		rigidbody = GetComponent<Rigidbody>();

		// Make the rigid body not change rotation
		if (rigidbody != null)
			rigidbody.freezeRotation = true;
	}

	void Update ()
	{
		if (sc.selectedObject != null) {
			target = sc.selectedObject.transform;
		} else {
			target = sc.transform;
		}
	}

	void LateUpdate () 
	{
		if (target)
		{

			// Keeps the camera at least 7 units from the target. posAux records the last position
			// that far away, and the camera is put back there when it comes closer.
			if ((this.GetComponent<Camera>().transform.position - target.position).magnitude >= 7.0f) {
				posAux = this.GetComponent<Camera>().transform.position;
			} else {
				this.GetComponent<Camera>().transform.position = posAux;
			}

			// Without the right button held, the frame ends here, so neither the orbit nor the
			// scroll check runs.
			if (Input.GetMouseButton(1)) {
				// 0.02 scales the mouse delta, so at speed 120 one unit of axis turns 2.4 degrees.
				x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
				y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f; 
			}	
			else
				return;
						
			y = ClampAngle(y, yMinLimit, yMaxLimit);
			
			Quaternion rotation2 = Quaternion.Euler(y, x, 0);
			
			Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
			Vector3 position2 = rotation2 * negDistance + target.position;

			//check for scrolling
			if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 1e-05f) {
				// Scrolling up lowers the slider value. An axis reading of 0.1 changes it by 10,
				// kept within the slider's range.
				float newValue = slider.value - (Input.GetAxis("Mouse ScrollWheel")*100);
				if (newValue < slider.minValue) {
					slider.value = slider.minValue;
				} else if (newValue > slider.maxValue) {
					slider.value = slider.maxValue;
				} else {
					slider.value = newValue;
				}
			} else {
				// The orbit position is applied only in frames without scrolling.
				transform.position = position2;
				transform.rotation = rotation2;
			}
		}
	}
	
	/// <summary>
	/// Wraps by 360 once before clamping, so -370 becomes -10 and, with limits -20 to 80, stays
	/// -10.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
			angle += 360;

		if (angle > 360)
			angle -= 360;
		
		return Mathf.Clamp (angle, min, max);
	}
}
