using UnityEngine;
using UnityEngine.UI;

public class TextChanged : MonoBehaviour {

    private Button ok;


	// Use this for initialization
	void Start () {
        ok = this.gameObject.GetComponent<Button>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void checkText(string b) {
        print(b);
        // OK is enabled only when the text has a character other than whitespace.
        if (b.Trim().Length == 0) {
            ok.interactable = false;
        }
        else
            ok.interactable = true;

    }
}
