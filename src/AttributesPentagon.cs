/*
 * Pentagon piece that reports trigger hits to the shared collision check as figure type 1, with
 * its interior angle.
 */
using UnityEngine;

public class AttributesPentagon : AttributesFigures {

	public GameObject adj1 = null;
	public GameObject adj2 = null;
	public GameObject adj3 = null;
	public GameObject adj4 = null;
	public GameObject adj5 = null;

    private float degreeRotation;

	void Start() {
        int n_edges = 5;
        // Interior angle of a regular polygon is 180·(n−2)/n, so 180·3/5 gives 108 degrees.
        degreeRotation = (180f * (n_edges - 2)) / n_edges;
    }
	
	void Update() {
	}


	void OnTriggerEnter(Collider other) {
        CheckCollision(1, other, GetComponent<Collider>(), degreeRotation, tag);
	}

}
