/*
 * Triangle piece that reports trigger hits as figure type 2, with its interior angle.
 */
using UnityEngine;

public class AttributesTriangle : AttributesFigures {
	public GameObject adj1 = null;
	public GameObject adj2 = null;
	public GameObject adj3 = null;

    private float degreeRotation;

	void Start() {
        int n_edges = 3;
        // 180·(3−2)/3 gives 60 degrees.
        degreeRotation = (180f * (n_edges - 2)) / n_edges;
    }
	
	void Update() {
	}


	void OnTriggerEnter(Collider other) {
        CheckCollision(2, other, GetComponent<Collider>(), degreeRotation, tag);
	}
}
