/*
 * Joins two figures when a face of one touches a matching face of another. CheckCollision filters
 * the pair and may show a progress panel, then starts a coroutine that waits a frame, runs
 * CheckCollisionRun and hides the panel. CheckCollisionRun tests tag, distance and alignment. On
 * failure it tints a figure red through SceneController; on success it records the link on both
 * parents, freezes their rigidbodies, snaps the smaller group onto the larger and merges their
 * hierarchies with refactorParenting. The SceneController cached in Start is shared by these
 * steps, so Start must run before any check.
 */
using UnityEngine;
using System.Collections;

public class FaceCollisionController : MonoBehaviour {
    public GameObject progressDialogPanel;

    /// <summary>
    /// Cached by Start, which needs an object tagged SceneController to exist; both CheckCollision
    /// and CheckCollisionRun read it.
    /// </summary>
    SceneController sc;
    // Use this for initialization
    void Start () {
        sc = (SceneController)GameObject.FindGameObjectWithTag ("SceneController").GetComponent (typeof(SceneController));
    }
	
    // Update is called once per frame
    void Update () {
	
    }

    /// <summary>
    /// typeObject 0 reads this face as a square, 1 as a pentagon and 2 as a triangle, and the other
    /// face as any kind, so faces of different kinds reach the check; any other value leaves the
    /// scripts null and returns.
    /// </summary>
    public void CheckCollision (GameObject related, float angle, int typeObject, Collider other, Collider that, float degreeRotation, string tag) {
        AttributesFigures Script1 = null;
        AttributesFigures Script2 = null;
        if (typeObject == 0) {
            Script1 = (AttributesFigures)other.GetComponent (typeof(AttributesFigures));
            Script2 = (AttributesSquare)that.GetComponent (typeof(AttributesSquare));
        } else if (typeObject == 1) {
            Script1 = (AttributesFigures)other.GetComponent (typeof(AttributesFigures));
            Script2 = (AttributesPentagon)that.GetComponent (typeof(AttributesPentagon));
        } else if (typeObject == 2) {
            Script1 = (AttributesFigures)other.GetComponent (typeof(AttributesFigures));
            Script2 = (AttributesTriangle)that.GetComponent (typeof(AttributesTriangle));
        } else {
        }

        // Null when typeObject is out of range or a collider lacks the needed component.
        if (Script1 == null || Script2 == null) {
            return;
        }

        // A face already linked to another face is never linked again.
        if (Script2.related != null || Script1.related != null) {
            return;    
        }

        // The panel only appears when either group holds more than one node, but the coroutine
        // hides it in every case.
        if (sc.computeNumNodes (MovementController.GetParent (other.transform)) > 1 || sc.computeNumNodes (MovementController.GetParent (that.transform)) > 1) {
            progressDialogPanel.SetActive (true);    
        }

        StartCoroutine (CheckCollisionThread (Script1, Script2, related, angle, typeObject, other, that, degreeRotation, tag));
    }

    IEnumerator CheckCollisionThread (AttributesFigures script1, AttributesFigures script2, GameObject related, float angle, int typeObject, Collider other, Collider that, float degreeRotation, string tag) {
        // Waits one frame so the panel just turned on gets a frame to be drawn before the work
        // runs.
        yield return null;
        CheckCollisionRun (script1, script2, related, angle, typeObject, other, that, degreeRotation, tag);    
        progressDialogPanel.SetActive (false);
    }

    void CheckCollisionRun (AttributesFigures script1, AttributesFigures script2, GameObject related, float angle, int typeObject, Collider other, Collider that, float degreeRotation, string tag) {
        // Picks the parent of whichever face belongs to the selected object's group, falling back
        // to script2's parent; that group is the one tinted on failure.
        Transform parentIterating = MovementController.GetParent (other.transform).GetInstanceID () == sc.selectedObject.transform.GetInstanceID () ? other.transform.parent : script2.transform.parent;
        // Its material's current color tells whether a fail tint is already showing.
        Transform figurePainting = parentIterating.GetInstanceID () == other.transform.parent.GetInstanceID () ? other.transform : script2.transform;
        Material mat = figurePainting.GetComponent<Renderer> ().material;
        // Three shades of red mark a failed join; each fail branch paints only when the face holds
        // none of them, so repeated contacts while a tint shows start no new one.
        Color colorFail = new Color (0.5f, 0f, 0f);
        Color colorSecondaryFail = new Color (0.7f, 0f, 0f);
        Color colorMainFail = new Color (1f, 0f, 0f);
        if (other.gameObject.tag == tag) {
            // Faces sharing a parent belong to the same figure and are ignored without tinting.
            if (!other.transform.parent.Equals (script2.transform.parent)) {
                if ((other.transform.position - script2.transform.position).magnitude < 0.4) {
                    // Folds the deviation from facing opposite onto the nearest rotation step:
                    // with degreeRotation 90 and Vector3.Angle 100, |100-180| is 80, 80 % 90 is
                    // 80, which is over 45, so it becomes 10 and is then compared with angle.
                    float angleDiff = Mathf.Abs (Vector3.Angle (script2.transform.forward, other.transform.forward) - 180f) % degreeRotation;
                    if (angleDiff > degreeRotation / 2f) {
                        angleDiff = degreeRotation - angleDiff;
                    }
                    if (Mathf.Abs (angleDiff) < angle) {
                        Vector3 vecFather = script2.transform.position - script2.transform.parent.position;
                        Vector3 vecOther = other.transform.position - other.transform.parent.position;
                        // Angle between each face's offset from its own parent, one negated; a
                        // small value means each parent sits behind its own face, so the figures
                        // meet from outside.
                        float angleParent = Vector3.Angle (vecFather, -vecOther);
                        if (Mathf.Abs (angleParent % 360.0f) < angle) {
                            sc = (SceneController)GameObject.FindGameObjectWithTag ("SceneController").GetComponent (typeof(SceneController));
                            AttributesObject3D scriptpare1 = (AttributesObject3D)script2.transform.parent.GetComponent ("AttributesObject3D");
                            AttributesObject3D scriptpare2 = (AttributesObject3D)other.transform.parent.GetComponent ("AttributesObject3D");

                            // Parents that are already linked are skipped silently.
                            if (scriptpare1.relateds.Contains (scriptpare2) || scriptpare2.relateds.Contains (scriptpare1)) {
                                return;
                            }
                            // A join that SceneController rejects gets the dimmest red and stops
                            // before any link is recorded.
                            if (!sc.checkObjective (script2.transform, other.transform)) {
                                if (!(mat.color == colorMainFail) && !(mat.color == colorSecondaryFail) && !(mat.color == colorFail)) {
                                    StartCoroutine (sc.paintFailObject (parentIterating, mat.color, colorFail));    
                                }
                                return;
                            }

                            // The link is stored on both parents so the check above catches it
                            // from either side.
                            scriptpare1.relateds.Add (scriptpare2);
                            scriptpare2.relateds.Add (scriptpare1);

                            //normalizar principal y adjacente
                            //relacionar
                            script2.related = other.gameObject;
                            script1.related = script2.gameObject;
                            Transform aux_father = other.transform.parent;
                            Transform otherGrandfather = aux_father.parent;
                            // Stops both parents and freezes all their motion and rotation so
                            // physics cannot move them apart.
                            script2.transform.parent.GetComponent<Rigidbody> ().velocity = Vector3.zero;
                            aux_father.GetComponent<Rigidbody> ().velocity = Vector3.zero;
                            aux_father.GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
                            script2.transform.parent.GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;

                            Transform parentFather = MovementController.GetParent (script2.transform.parent);
                            Transform parentOther = MovementController.GetParent (aux_father);

                            // Faces whose roots already coincide are in one hierarchy; the links
                            // stay recorded, but nothing is moved or reparented.
                            if (parentFather == parentOther) {
                                return;        
                            }

                            int numNodesFather = sc.computeNumNodes (parentFather);
                            int numNodesOther = sc.computeNumNodes (parentOther);

                            sc.undoPaintSelectedObject (sc.selectedObject.transform, 0);

                            sc.previousColors = new System.Collections.Generic.List<Color> ();


                            // The group with fewer nodes moves, and on a tie the other face's
                            // group moves. Shifting its root by the gap between the faces puts
                            // both faces at one point, and Unity's parent setter keeps world
                            // positions, so the snap survives the reparenting.
                            if (numNodesFather >= numNodesOther) { //otherGO muda o parent
                                Transform parent = MovementController.GetParent (other.transform);
                                parent.position = parent.position + (script2.transform.position - other.transform.position);
                                aux_father.parent = script2.transform.parent;
                                // Turns aux_father's former parent chain round so its old
                                // ancestors now hang below it.
                                if (otherGrandfather != null) {
                                    refactorParenting (otherGrandfather, aux_father);
                                }
                            } else {
                                Transform parent = MovementController.GetParent (script2.transform);
                                parent.position = parent.position - (script2.transform.position - other.transform.position);
                                // Reads script2's grandparent before the reparenting below
                                // overwrites it.
                                otherGrandfather = script2.transform.parent.parent;
                                script2.transform.parent.parent = aux_father;
                                if (otherGrandfather != null) {
                                    refactorParenting (otherGrandfather, script2.transform.parent);
                                }
                            }
                            // Selection moves to the merged root, then the scene checks whether
                            // the game is complete.
                            sc.changeSelectedObject (MovementController.GetParent (aux_father).gameObject);
                            sc.checkReadyGame ();
                        } else {
                            // Parents that do not face each other across the contact get the
                            // brightest red.
                            if (!(mat.color == colorMainFail) && !(mat.color == colorSecondaryFail) && !(mat.color == colorFail)) {
                                StartCoroutine (sc.paintFailObject (parentIterating, mat.color, colorMainFail));    
                            }
                        }
                    } else {
                        // Faces not turned to a matching rotation step also get the brightest red.
                        if (!(mat.color == colorMainFail) && !(mat.color == colorSecondaryFail) && !(mat.color == colorFail)) {
                            StartCoroutine (sc.paintFailObject (parentIterating, mat.color, colorMainFail));    
                        }
                    }
                } else {
                    // Faces farther apart than 0.4 units get the brightest red.
                    if (!(mat.color == colorMainFail) && !(mat.color == colorSecondaryFail) && !(mat.color == colorFail)) {
                        StartCoroutine (sc.paintFailObject (parentIterating, mat.color, colorMainFail));    
                    }
                }
            }
        } else {
            // A tag mismatch is tinted with the dimmest red.
            if (!(mat.color == colorMainFail) && !(mat.color == colorSecondaryFail) && !(mat.color == colorFail)) {
                StartCoroutine (sc.paintFailObject (parentIterating, mat.color, colorFail));
            }
        }
    }

    /// <summary>
    /// Reverses a parent chain: starting at aux_father, each node is put under the node handled
    /// before it, beginning with otherOne. With A under B under C, a call with (A, X) leaves A
    /// under X, B under A and C under B, then stops once C's old parent, null, is reached.
    /// aux_father must not be null, since the first pass reads its parent.
    /// </summary>
    public void refactorParenting (Transform aux_father, Transform otherOne) {
        Transform itFather = aux_father;
        Transform lastFather = otherOne;
        Transform itGrandfather = itFather;
        do {
            itGrandfather = itGrandfather.parent;
            itFather.parent = lastFather;
            lastFather = itFather;
            itFather = itGrandfather;
        } while(itFather != null);   
    }
}
