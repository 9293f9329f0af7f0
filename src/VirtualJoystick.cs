/*
 * On-screen joystick that turns pointer drags on its background image into a direction vector and
 * moves its first child's image to match. Horizontal and Vertical fall back to Unity's input axes
 * while the joystick is at rest.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{

	private Image bgImage;
	private Image joystick;
	private Vector3 inputVector;

	private bool joystickActivado = false;

	// Use this for initialization
	void Start () {
		bgImage = GetComponent<Image> ();
		joystick = transform.GetChild (0).GetComponent<Image> ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnDrag (PointerEventData eventData) {
		Vector2 pos;
		// Divides the local point by the background size, then maps it to about −1..1. The +1 and
		// −1 offsets fit a bottom-right pivot: the centre, at normalized (−0.5, 0.5), gives
		// (0,0,0).
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle (bgImage.rectTransform, eventData.position, eventData.pressEventCamera, out pos)) {
			pos.x = (pos.x/bgImage.rectTransform.sizeDelta.x);
			pos.y = (pos.y/bgImage.rectTransform.sizeDelta.y);

			inputVector = new Vector3 (pos.x * 2 + 1, 0, pos.y * 2 - 1);
			// Vectors longer than 1 are normalized, so a corner's (1,0,1) becomes about
			// (0.71,0,0.71).
			inputVector = (inputVector.magnitude > 1) ? inputVector.normalized : inputVector;

			// The knob is offset by the vector times half the background size.
			joystick.rectTransform.anchoredPosition = new Vector3 (inputVector.x * (bgImage.rectTransform.sizeDelta.x / 2), inputVector.z * (bgImage.rectTransform.sizeDelta.y/2));
			Debug.Log (inputVector);
		}
	}

	public void OnPointerDown (PointerEventData eventData) {
		JoystickActivado = true;
		// Treats the press as a drag so the knob moves at once.
		OnDrag (eventData);
	}

	public void OnPointerUp (PointerEventData eventData) {
		inputVector = Vector3.zero;
		joystick.rectTransform.anchoredPosition = Vector3.zero;
		JoystickActivado = false;
	}

	public float Horizontal() {
		// Any non-zero joystick x wins. At rest this reads the Horizontal input axis.
		if (inputVector.x != 0)
			return inputVector.x;
		else
			return Input.GetAxis ("Horizontal");
	}

	public float Vertical() {
		if (inputVector.z != 0)
			return inputVector.z;
		else
			return Input.GetAxis ("Vertical");
	}

	public bool JoystickActivado 
	{
		get { return this.joystickActivado; }
		set { this.joystickActivado = value; }
	}
}
