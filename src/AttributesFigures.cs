/*
 * Base for flat figure pieces that hands each trigger contact, with its related object and angle,
 * to the scene's SceneController, which it finds by tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttributesFigures : MonoBehaviour {

    public SceneController sc;
    public GameObject related;
    public List<GameObject> adjacents;
    public float angle = 20;

    void Start() {
        sc = (SceneController)GameObject.FindGameObjectWithTag("SceneController").GetComponent(typeof(SceneController));
    }


    /// <summary>
    /// Looks the controller up again here if Start has not yet set sc.
    /// </summary>
    public void CheckCollision(int typeObject, Collider other, Collider that, float degreeRotation, string tag) {
        if (sc == null) {
            sc = (SceneController)GameObject.FindGameObjectWithTag("SceneController").GetComponent(typeof(SceneController));
        }

        sc.CheckCollision(related, angle, typeObject, other, that, degreeRotation, tag);
    }

}
