/*
 * Square piece that reports trigger hits as figure type 0, with its interior angle.
 */
using UnityEngine;

public class AttributesSquare : AttributesFigures {

	public GameObject adj1 = null;
	public GameObject adj2 = null;
	public GameObject adj3 = null;
	public GameObject adj4 = null;

    private float degreeRotation;

	void Start() {
        int n_edges = 4;
        // 180·(4−2)/4 gives 90 degrees, the square's interior angle.
        degreeRotation = (180f * (n_edges - 2)) / n_edges;
	}

	void Update() {
	}


	void OnTriggerEnter(Collider other) {
        CheckCollision(0, other, GetComponent<Collider>(), degreeRotation, tag);
	}


}
