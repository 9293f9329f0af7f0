/*
 * Decides whether the object the player has assembled matches the level's target object. Each time
 * two faces are joined, checkObjectiveFaces builds a list of candidate mappings, or narrows the
 * existing one, and stores it in the root AttributesObject3D.map. A mapping is a dictionary from
 * instance IDs of the player's objects and faces to instance IDs that sc.target_ids resolves to
 * target GameObjects. checkGraphTarget later tries each stored mapping in turn. It aligns
 * characteristic axes of the player's object with the target's and accepts the mapping if every
 * sub-object ends up about the same distance from its mapped target. All of this reads the
 * SceneController held in sc, which Start sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GraphController : MonoBehaviour
{

    public GameObject finishPanel; // Referencia del GameObject del panel de juego resuelto.
    public GameObject line1; // Referencia el GameObject de la línea 1.
    public GameObject line2; // Referencia el GameObject de la línea 2.
    /// <summary>
    /// Found by tag in Start. Every check below reads from it, so none of them can run before
    /// Start.
    /// </summary>
    SceneController sc;
    /// <summary>
    /// Becomes true once the reward has been granted, so later successful checks by this component
    /// do not add the item again.
    /// </summary>
    bool userHasWin;
    /// <summary>
    /// Read only by startProgressDialog, which keeps running while this object stays active.
    /// </summary>
    public GameObject progressDialog;

    // Public variables de quaternion for testing.
    public float X, Y, Z, W;

    // Use this for initialization
    void Start()
    {
        userHasWin = false;
        // FindGameObjectWithTag returns null when no object has the tag, and this line would then
        // throw before sc is set.
        sc = (SceneController)GameObject.FindGameObjectWithTag("SceneController").GetComponent(typeof(SceneController));
    }

    // Update is called once per frame
    void Update()
    {
    }

    /**
        Filtra la lista dada con la llave proporcionada.
    */
    List<Dictionary<int, int>> FilterDict(List<Dictionary<int, int>> map, int key, int value)
    {
        // Keeps, in their original order, the dictionaries whose entry for key equals value. A
        // dictionary without key makes the indexer throw KeyNotFoundException.
        List<Dictionary<int, int>> newList = new List<Dictionary<int, int>>();

        foreach(var dict in map)
        {
            if (dict[key] == value)
                newList.Add(dict);
        }

        return newList;
    }

    /**
        Comprueba los mapeos de los objetos dados por parámetro.
    */
    public bool checkObjectiveFaces(Transform This, Transform Other)
    {
        // This and Other are face transforms. The objects they belong to are their parents, which
        // carry AttributesObject3D.
        var obj1 = This.parent;
        var obj2 = Other.parent;
        bool isCorrect = false;

        AttributesObject3D cur_attObject = (AttributesObject3D) obj1.GetComponent("AttributesObject3D");
        AttributesObject3D other_attObject = (AttributesObject3D)obj2.GetComponent("AttributesObject3D");
        List<GameObject> possibleTargetObj1 = sc.GetListPossibleObjects(cur_attObject);
        List<GameObject> possibleTargetObj2 = sc.GetListPossibleObjects(other_attObject);
        // The node counts of the two results of GetParent choose which merge routine runs: single
        // with single, group with single, or group with group.
        var cParent = MovementController.GetParent(cur_attObject.transform);
        var oParent = MovementController.GetParent(other_attObject.transform);
        int totalC = sc.computeNumNodes(cParent);
        int totalO = sc.computeNumNodes(oParent);

        // If both faces resolve to the same root, they are already in one group, and the join is
        // rejected without touching any map.
        if (cParent.GetInstanceID() == oParent.GetInstanceID())
            return false;

        if (totalC == 1 && totalO == 1)
        {

            // Both sides are single objects, so a fresh list of mappings is built rather than
            // narrowed.
            isCorrect = checkSimpleMerging(This.GetComponent<AttributesFigures>(), Other.GetComponent<AttributesFigures>());

        }
        else if (totalC > 1 && totalO == 1)
        {

            // The group's root holds the current list of mappings, and it is passed so that
            // checkComplexSimpleMerging can narrow that list. The group's face always goes first.
            var parent = (AttributesObject3D)MovementController.GetParent(cur_attObject.transform).GetComponent("AttributesObject3D");
            isCorrect = checkComplexSimpleMerging(This.GetComponent<AttributesFigures>(), Other.GetComponent<AttributesFigures>(), parent);
            
        }
        else if (totalC == 1 && totalO > 1)
        {

            var parent = (AttributesObject3D)MovementController.GetParent(other_attObject.transform).GetComponent("AttributesObject3D");
            // This is the mirror case. The arguments are swapped so that the first face again
            // belongs to the multi-node group.
            isCorrect = checkComplexSimpleMerging(Other.GetComponent<AttributesFigures>(), This.GetComponent<AttributesFigures>(), parent);
            
        }
        else
        {

            // Seleccionar cual es el principal.
            Transform mainObj = totalC >= totalO ? This : Other;
            // The larger group becomes the main one. On a tie, This is main and Other is
            // auxiliary, so the two never coincide.
            Transform auxObj = totalC < totalO ? This: Other;
            // The figure component is looked up by the name "Attributes" plus the face's tag, so a
            // face tagged T must carry a component named AttributesT.
            isCorrect = checkComplexMerging(
                (AttributesFigures)mainObj.GetComponent("Attributes" + mainObj.tag), 
                (AttributesFigures)auxObj.GetComponent("Attributes" + auxObj.tag));
        }

        return isCorrect;
    }
    
    /// <summary>
    /// Enumerates every target object that sc.GetListPossibleObjects offers for This's object. It
    /// takes each face there with This's tag whose paired face lies on an object of the same type
    /// as Other's object. Each such face gives one four-entry mapping.
    /// </summary>
    private bool checkSimpleMerging(AttributesFigures This, AttributesFigures Other)
    {
        bool correct = false;
        AttributesObject3D parent = (AttributesObject3D)This.transform.parent.GetComponent("AttributesObject3D");
        AttributesObject3D parent2 = (AttributesObject3D)Other.transform.parent.GetComponent("AttributesObject3D");
        List<Dictionary<int, int>> validMappings = new List<Dictionary<int, int>>();
        List<GameObject> possibleTargetObj1 = sc.GetListPossibleObjects(parent);

        foreach (GameObject targetObj in possibleTargetObj1)
        {
            foreach (Transform extraData in targetObj.transform)
            {
                
                // Children tagged Object3D are nested objects. Every other child is treated as a
                // face.
                if (extraData.tag != "Object3D")
                {
                    AttributesFigures auxFigure = (AttributesFigures)extraData.GetComponent("Attributes" + extraData.tag);
                    // related is non-null only for a target face that is paired with a face on
                    // another object. Only those faces can stand in for the joint being made.
                    if(auxFigure.related != null && This.transform.tag == extraData.tag 
                        && auxFigure.related.transform.parent.GetComponent<AttributesObject3D>().type == parent2.type)
                    {
                        // Entries: This's object to the target object, This to the target face,
                        // Other's object to the object owning the paired face, and Other to that
                        // paired face.
                        Dictionary<int, int> dict = new Dictionary<int, int>();
                        dict.Add(parent.GetInstanceID(), targetObj.GetComponent("AttributesObject3D").GetInstanceID());
                        dict.Add(This.GetInstanceID(), auxFigure.GetInstanceID());
                        dict.Add(parent2.GetInstanceID(), auxFigure.related.transform.parent.GetComponent("AttributesObject3D").GetInstanceID());
                        dict.Add(Other.GetInstanceID(), auxFigure.related.GetComponent("Attributes" + extraData.tag).GetInstanceID());
                        validMappings.Add(dict);
                    }
                }
            }
        }
        // parent.map is replaced only when at least one mapping was found. Otherwise the old list
        // stays and false is returned.
        if (validMappings.Count > 0)
        {
            parent.map = validMappings;
            correct = true;
        }
        return correct;
    }

    /// <summary>
    /// Coroutine meant for StartCoroutine. yield return 0 waits one frame, and UpdateProgressDialog
    /// is then called each frame until progressDialog is deactivated.
    /// </summary>
    IEnumerator startProgressDialog()
    {
        ProgressDialog pd = progressDialog.GetComponent<ProgressDialog>();
        while (progressDialog.activeSelf)
        {
            yield return 0;
            pd.UpdateProgressDialog();
        }
    }

    /// <summary>
    /// Narrows parent.map, the list of mappings of This's group, after This is joined to the single
    /// object that owns Other. Each mapping is extended once for every suitable target face. The
    /// extended copies replace the list only if any survive.
    /// </summary>
    private bool checkComplexSimpleMerging(AttributesFigures This, AttributesFigures Other, AttributesObject3D parent)
    {
        bool correct = false;
        AttributesObject3D parent1 = (AttributesObject3D)This.transform.parent.GetComponent("AttributesObject3D");
        AttributesObject3D parent2 = (AttributesObject3D)Other.transform.parent.GetComponent("AttributesObject3D");
        List<Dictionary<int, int>> validMappings = new List<Dictionary<int, int>>();

        foreach (Dictionary<int, int> map in parent.map)
        {
            // The mapping must already contain This's object, or the indexer throws.
            var targetObj = sc.target_ids[map[parent1.GetInstanceID()]];
            
            // If either face is already mapped, the method returns false at once and leaves
            // parent.map unchanged.
            if (map.ContainsKey(This.GetInstanceID()) || map.ContainsKey(Other.GetInstanceID()))
                return false;

            // Mappings that already place Other's object are skipped, so they contribute nothing
            // to the new list.
            if ((!map.ContainsKey(This.GetInstanceID()) && !map.ContainsKey(parent2.GetInstanceID())))
            {
                
                foreach (Transform extraData in targetObj.transform)
                {
                    if (extraData.tag != "Object3D")
                    {
                        AttributesFigures auxFigure = (AttributesFigures)extraData.GetComponent("Attributes" + extraData.tag);

                        // A candidate target face must be paired, must be unused as a value in
                        // this mapping, and its partner must sit on an object of Other's object's
                        // type.
                        if (auxFigure.related != null && !map.ContainsValue(auxFigure.GetInstanceID())
                            && auxFigure.related.transform.parent.GetComponent<AttributesObject3D>().type == parent2.type)
                        {
                            bool equals = false;
                            // For each mapped, paired face of This's object, the loop asks whether
                            // that face is adjacent to This. It compares this with whether its
                            // mapped target is adjacent to the candidate. The first mismatch sets
                            // equals and stops the loop.
                            for (int i = 0; i < parent1.transform.childCount && !equals; i++)
                            {
                                Transform curTransform = parent1.transform.GetChild(i);
                                if (curTransform.tag != "Object3D")
                                {
                                    AttributesFigures curAttribute = (AttributesFigures)curTransform.GetComponent("Attributes" + curTransform.tag);

                                    if (curAttribute.related != null && map.ContainsKey(curAttribute.GetInstanceID()))
                                    {
                                        equals = (This.adjacents.Contains(curTransform.gameObject) != auxFigure.adjacents.Contains(sc.target_ids[map[curAttribute.GetInstanceID()]]));
                                    }
                                }
                            }
                            // The candidate is only kept when no adjacency mismatch was found.
                            if (!equals && parent1.transform.childCount > 0)
                            {
                                // This is a per-candidate copy, so extending it leaves map intact
                                // for the other candidate faces of the same mapping.
                                Dictionary<int, int> dict2 = new Dictionary<int, int>(map);

                                bool checkAux = false;

                                if (auxFigure.related.transform.parent != null)
                                {
                                    // checkOptionalMerges checks, and may add to dict2, the other
                                    // faces that must touch once Other's object is placed on the
                                    // partner's object. Other and the partner face are passed so
                                    // that they are excluded.
                                    checkAux = checkOptionalMerges(dict2, parent2.transform, Other.GetInstanceID(), parent, auxFigure.related.transform.parent, auxFigure.related.GetComponent("Attributes" + extraData.tag).GetInstanceID());
                                    if (checkAux)
                                    {
                                        // This is known not to be a key here, because the test at
                                        // the start of the loop returned otherwise.
                                        dict2.Add(This.GetInstanceID(), auxFigure.GetInstanceID());
                                        if (!dict2.ContainsKey(parent2.GetInstanceID()))
                                        {
                                            // Other's object is only added when absent. When it is
                                            // present, its existing value is left as it is.
                                            dict2.Add(parent2.GetInstanceID(), auxFigure.related.transform.parent.GetComponent("AttributesObject3D").GetInstanceID()); // instanceid del objeto al que pertenece la figura en su objetivo
                                        }
                                        else if(dict2[parent2.GetInstanceID()] == auxFigure.related.transform.parent.GetComponent("AttributesObject3D").GetInstanceID())
                                        {
                                        }
                                        // Other maps to the partner face, with the component
                                        // looked up through the candidate's tag.
                                        dict2.Add(Other.GetInstanceID(), auxFigure.related.GetComponent("Attributes" + extraData.tag).GetInstanceID());
                                        validMappings.Add(dict2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
            
        // Surviving mappings replace the list. With none, the old list is kept and false is
        // returned.
        if (validMappings.Count > 0)
        {
                
            parent.map = validMappings;
            correct = true;
        }

        return correct;
    }

    /// <summary>
    /// Depth-first search from parent through nested Object3D children. It returns the first object
    /// whose mapped value equals v, or null. Every object it visits must be a key in dict, or the
    /// indexer throws.
    /// </summary>
    private GameObject FindObjectOfValue(AttributesObject3D parent, int v, Dictionary<int,int> dict)
    {
        if(dict[parent.GetInstanceID()] == v)
            return parent.gameObject;

        if (parent.transform.childCount > 0)
        {
            GameObject obj;
            foreach (Transform obj1Aux in parent.transform)
            {
                if (obj1Aux.tag == "Object3D")
                {
                    obj = FindObjectOfValue(obj1Aux.GetComponent<AttributesObject3D>(), v, dict);
                    if (obj != null)
                        return obj;
                }
                

            }
        }
        return null;
    }

    /// <summary>
    /// Used when both sides are multi-node groups. The face join is first checked as if Other's
    /// object stood alone. Each resulting mapping is then merged with each mapping of the auxiliary
    /// group, and only unions that stay consistent are kept.
    /// </summary>
    private bool checkComplexMerging(AttributesFigures This, AttributesFigures Other)
    {
        bool correct = false;
        AttributesObject3D parent = (AttributesObject3D)This.transform.parent.GetComponent("AttributesObject3D");
        AttributesObject3D parent2 = (AttributesObject3D)Other.transform.parent.GetComponent("AttributesObject3D");
        AttributesObject3D mainParent = (AttributesObject3D)MovementController.GetParent(parent.transform).GetComponent("AttributesObject3D");
        AttributesObject3D auxParent = (AttributesObject3D)MovementController.GetParent(parent2.transform).GetComponent("AttributesObject3D");
        List<Dictionary<int, int>> validMappings = new List<Dictionary<int, int>>();

        // This is a copy of the list so that it can be restored, because checkComplexSimpleMerging
        // overwrites mainParent.map whenever it succeeds.
        List<Dictionary<int, int>> previousMappings = new List<Dictionary<int, int>>(mainParent.map);
        
        // On success, this leaves mainParent.map holding mappings that extend the main group
        // across This to Other.
        correct = checkComplexSimpleMerging(This, Other, mainParent);

        if (correct)
        {
            // correct is reset so that it reports whether at least one combined mapping held.
            correct = false;
            int[] keys;
            foreach (Dictionary<int, int> map in mainParent.map)
            {
                // This is a snapshot of the mapping's keys, which checkCompatibilityDicts indexes
                // by position.
                keys = new int[map.Keys.Count];
                map.Keys.CopyTo(keys, 0);
                foreach (Dictionary<int, int> map2 in auxParent.map)
                {
                    
                    // The two mappings may only share the key of Other's object, which both of
                    // them place.
                    if (checkCompatibilityDicts(map, map2, keys, parent2.GetInstanceID()))
                    {
                        // Union of the two mappings. On the shared key, the main mapping's value
                        // is kept.
                        Dictionary<int, int> dict = new Dictionary<int, int>(map);
                        foreach (int key in map2.Keys)
                        {
                            if (!map.ContainsKey(key))
                            {
                                dict.Add(key, map2[key]);
                            }
                        }

                        // Adjacency around Other must agree with the target before the nested
                        // objects are checked.
                        if (!checkAdjacenceContradiction(dict, Other))
                        {
                            // Every nested object of Other's object must also find its touching
                            // faces under the union.
                            if (checkAdditionalsMerges(dict, parent2, mainParent))
                            {
                                correct = true;
                                validMappings.Add(dict);
                            }
                        }
                    }
                }
            }
        }

        // On failure, the list saved before the merge is restored, so a rejected join leaves the
        // main group's candidates as they were.
        if (correct)
        {
            mainParent.map = validMappings;
        }
        else
        {
            mainParent.map = previousMappings;
        }

        return correct;
    }

    /// <summary>
    /// Returns true when dict2 contains none of dict's keys except obj2Key. For example, with keys
    /// {a,b,c} and obj2Key b, dict2 {b,d} passes and dict2 {c} fails. keys must list exactly dict's
    /// keys.
    /// </summary>
    private bool checkCompatibilityDicts(Dictionary<int, int> dict, Dictionary<int, int> dict2, int[] keys, int obj2Key)
    {
        bool correct = true;

        for (int i = 0; correct && i < dict.Count; i++)
        {
            if (obj2Key != keys[i])
            {

                correct = !dict2.ContainsKey(keys[i]);
            }
        }

        return correct;
    }

    /// <summary>
    /// Returns true on the first paired, mapped face of Other's object whose adjacency to Other
    /// differs from its target's adjacency to Other's mapped target. Other must already be a key in
    /// dict.
    /// </summary>
    private bool checkAdjacenceContradiction(Dictionary<int, int> dict, AttributesFigures other)
    {
        bool contradiction = false;
        GameObject otherTarget = sc.target_ids[dict[other.GetInstanceID()]];
        AttributesFigures otherTargetAttributes = (AttributesFigures)otherTarget.GetComponent("Attributes" + otherTarget.tag);
        for (int i = 0; i < other.transform.parent.childCount && !contradiction; i++)
        {
            Transform curTransform = other.transform.parent.transform.GetChild(i);
            if (curTransform.tag != "Object3D")
            {
                AttributesFigures curAttributes = (AttributesFigures)curTransform.GetComponent("Attributes" + curTransform.tag);
                if(curAttributes.related != null && dict.ContainsKey(curAttributes.GetInstanceID()))
                {
                    GameObject target = sc.target_ids[dict[curAttributes.GetInstanceID()]];
                    AttributesFigures targetAttributes = (AttributesFigures)target.GetComponent("Attributes" + target.tag);

                    contradiction = (other.adjacents.Contains(curTransform.gameObject) != otherTargetAttributes.adjacents.Contains(sc.target_ids[dict[curAttributes.GetInstanceID()]]));
                    
                }
            }
        }
        return contradiction;
    }

    /// <summary>
    /// Walks the nested Object3D descendants of obj2 depth-first and stops at the first failure.
    /// Each one has no excluded face and no explicit target, so its target comes from its own entry
    /// in dict3, which must exist.
    /// </summary>
    private bool checkAdditionalsMerges(Dictionary<int, int> dict3, AttributesObject3D obj2, AttributesObject3D parent)
    {
        bool correct = true;

        for (int i = 0; correct && i < obj2.transform.childCount; i++)
        {
            Transform obj1Aux = obj2.transform.GetChild(i);
            if(obj1Aux.tag == "Object3D")
            {
                correct = checkOptionalMerges(dict3, obj1Aux, -1, parent, null, -1);
                if (correct)
                    correct = checkAdditionalsMerges(dict3, obj1Aux.GetComponent<AttributesObject3D>(), parent);
            }
            
        }

        return correct;
    }

    /// <summary>
    /// The target object is either obj2's mapped target or possibleTarget looked up by its own
    /// instance ID. For each paired, unused target face other than otherTargetId whose partner's
    /// object is already a value in dict, tryMapping must find a touching face pair. The first face
    /// it cannot match makes the result false.
    /// </summary>
    private bool checkOptionalMerges(Dictionary<int, int> dict, Transform obj2, int otherId, AttributesObject3D parentOfAll, Transform possibleTarget, int otherTargetId)
    {
        Dictionary<int, int> dict2 = new Dictionary<int, int>(dict);
        AttributesFigures obj2Attributes;
        GameObject target;
        bool found;
        Transform obj1Aux;
        found = false;
        if (possibleTarget == null)
        {
            // With no explicit target, obj2's object must already be mapped, or the indexer
            // throws.
            target = sc.target_ids[dict[obj2.GetComponent<AttributesObject3D>().GetInstanceID()]];

        }else
            target = sc.target_ids[possibleTarget.GetComponent<AttributesObject3D>().GetInstanceID()];

        for (int i = 0; i < target.transform.childCount && !found; i++)
        {
            obj1Aux = target.transform.GetChild(i);
            if(obj1Aux.tag != "Object3D")
            {
                obj2Attributes = (AttributesFigures)obj1Aux.GetComponent("Attributes" + obj1Aux.tag);
                if (obj2Attributes.related != null && !dict.ContainsValue(obj2Attributes.GetInstanceID()) && obj2Attributes.GetInstanceID() != otherTargetId)
                {

                    Transform aux = obj2Attributes.related.transform.parent;
                        
                        if (dict.ContainsValue(aux.GetComponent<AttributesObject3D>().GetInstanceID()))
                        {
                            // Finds the player object already mapped to the partner's object,
                            // searching the whole group from parentOfAll.
                            GameObject targetId = FindObjectOfValue(parentOfAll, aux.GetComponent<AttributesObject3D>().GetInstanceID(), dict);
                            if (targetId != null)
                            {
                                // tryMapping adds its matches to dict itself, so a caller's
                                // dictionary grows as faces are matched.
                                found = !tryMapping(targetId.transform, obj2, otherId, dict, obj2Attributes);
                            }
                        }


                }
                
            }
        }
        
        return !found;
    }

    /// <summary>
    /// Finds the first pair of unmapped faces, one on obj1Aux and one on obj2 other than otherId,
    /// whose world positions are closer than 0.6. For example, faces 0.5 apart match and faces 0.7
    /// apart do not. The obj2 face maps to faceTarget, and the obj1Aux face maps to faceTarget's
    /// paired face.
    /// </summary>
    private bool tryMapping(Transform obj1Aux, Transform obj2, int otherId, Dictionary<int, int> dict, AttributesFigures faceTarget)
    {
        bool correct = false;
        for(int i = 0; !correct && i < obj1Aux.childCount; i++)
        {
            Transform obj1AuxAux = obj1Aux.GetChild(i);
            if (obj1AuxAux.tag != "Object3D")
            {
                AttributesFigures obj1Attributes = (AttributesFigures)obj1AuxAux.GetComponent("Attributes" + obj1AuxAux.tag);
                if (!dict.ContainsKey(obj1Attributes.GetInstanceID()))
                {
                    for (int j = 0; !correct && j < obj2.childCount; j++)
                    {
                        Transform obj2Aux = obj2.GetChild(j);
                        if (obj2Aux.tag != "Object3D")
                        {
                            AttributesFigures obj2Attributes = (AttributesFigures)obj2Aux.GetComponent("Attributes" + obj2Aux.tag);

                            if (obj2Attributes.GetInstanceID() != otherId && !dict.ContainsKey(obj2Attributes.GetInstanceID()))
                            {
                                if ((obj2Attributes.gameObject.transform.position - obj1Attributes.gameObject.transform.position).magnitude < 0.6)
                                {
                                    correct = true;
                                    dict.Add(obj2Attributes.GetInstanceID(), faceTarget.GetInstanceID());
                                    // The paired face's component is looked up using the obj2
                                    // face's tag.
                                    dict.Add(obj1Attributes.GetInstanceID(), faceTarget.related.GetComponent("Attributes" + obj2Attributes.tag).GetInstanceID());
                                    // The two faces are linked through related only when neither
                                    // is paired yet, so existing pairings are never overwritten.
                                    if(obj1Attributes.related == null && obj2Attributes.related == null)
                                    {
                                        obj2Attributes.related = obj1Attributes.gameObject;
                                        obj1Attributes.related = obj2Attributes.gameObject;
                                    }
                                }

                            }
                        }
                    }
                }
            }

        }

        return correct;
    }

    // Función auxiliar que intenta hacer lineRenderer.
    private void DrawLine(GameObject myLine, Vector3 start, Vector3 end, Color color)
    {
        // Draws a two-point line, 0.1 wide, in the given colour, from start to end. The GameObject
        // is moved to start.
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
        lr.SetColors(color, color);
        lr.SetWidth(0.1f, 0.1f);
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
    }

    // Métodos de prueba de rotadas.
    public void rotateObjectTestX()
    {
        // Turns the scene's parent transform 90 degrees about world X. The next two methods do the
        // same about world Y and Z.
        sc.parent.Rotate(90 * Vector3.right, Space.World);
    }
    
    public void rotateObjectTestY()
    {
        sc.parent.Rotate(90 * Vector3.up, Space.World);
    }

    public void rotateObjectTestZ()
    {
        sc.parent.Rotate(90 * Vector3.forward, Space.World);
    }

    public void rotateObject()
    {
        sc.parent.rotation = Quaternion.identity;
        // Sets the rotation directly from the public fields X, Y, Z and W.
        sc.parent.rotation = new Quaternion(X, Y, Z, W);
    }

    /// <summary>
    /// Runs the final check of the assembled object against the target and shows the success or
    /// failure panel. It tries the stored mappings in order, and the first one whose alignment
    /// passes stops the loop.
    /// </summary>
    public void checkGraphTarget()
    {
        bool result = false;
        Transform selectedObject = sc.selectedObject.transform;
        // If the game is not ready, the failure panel is shown at once and retry is left as it
        // was.
        if (!sc.checkReadyGame())
        {
            GameObject finishP = sc.finishPanel;
            sc.fail.gameObject.SetActive(true);
            finishP.SetActive(true);
            return;
        }
        Vector3 distanceTarget;
        Quaternion initialRot = selectedObject.rotation;


        Quaternion[] iterativeRot = new Quaternion[10] {
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity,
             Quaternion.identity };

        Transform[] objExtrem = new Transform[2];
        Transform[] objectives = new Transform[2];
        Dictionary<int, int> dict;

        Vector3 axis2 = Vector3.zero;
        Vector3 axis2_user = Vector3.zero;
        Vector3[] direction = new Vector3[3];
        Vector3[] direction2 = new Vector3[3];
        // Six slots hold the lowest and highest object along x, then y, then z.
        Transform[] allEssentialPoints = new Transform[6];

        Vector3 totalAngles1 = Vector3.zero;
        Vector3 finalAngle = Vector3.zero;

        for (int j = 0; result == false && j < selectedObject.GetComponent<AttributesObject3D>().map.Count; j++)
        {
            // Iterar por el mapa que corresponde.
            dict = selectedObject.GetComponent<AttributesObject3D>().map[j];
            distanceTarget = getDistanceObject(selectedObject);
            // The rotation is reset so that the extreme objects and the centres are measured in
            // the unrotated pose.
            selectedObject.rotation = Quaternion.identity;
            axis2 = Vector3.zero;
            axis2_user = Vector3.zero;
            finalAngle = Vector3.zero;
            calculateCharacteristicVectors(allEssentialPoints, objectives, selectedObject, dict, direction, direction2);
            for (int i = 0; i < 3; i++)
            {
                if(direction[i].magnitude > 0.1)
                {
                    // The first usable axis becomes the primary pair: axis2_user for the player's
                    // object and axis2 for the target. The next axis not parallel to it is the second.
                    if(axis2_user.magnitude < 0.1)
                    {
                        axis2_user = direction[i];
                        axis2 = direction2[i];
                        
                    }else if(Vector3.Cross(axis2, direction2[i]).magnitude > 0.1)
                    {
                        // With primary target axis (0,4,0) and a second target axis (-2,0,0), the
                        // cross product is (0,0,8). Its magnitude exceeds 0.1, so that axis is
                        // used, and the normalised cross products become the normals of the planes
                        // spanned by the two axes.
                        objExtrem[0] = allEssentialPoints[2*i];
                        objExtrem[1] = allEssentialPoints[2*i + 1];
                        totalAngles1 = Vector3.Cross(axis2_user, direction[i]).normalized;
                        finalAngle = Vector3.Cross(axis2, direction2[i]).normalized;
                        break;
                    }
                }
            }
            Color cAux1, cAux2;
            if (j == 0)
                cAux1 = Color.red;
            else cAux1 = Color.blue;

            if (j == 0)
                cAux2 = Color.black;
            else cAux2 = Color.green;

            MovementController mc = GetComponent<MovementController>();
            Vector3 center1 = mc.CalculateCenterObject(selectedObject);
            Vector3 center2 = mc.CalculateCenterObject(sc.getTarget().transform);
            
            // Cross product of the player's primary axis with the target's. max is the index of
            // its largest absolute component, with lower indices winning ties. max2 is another
            // index. For example, (0,0.6,0.8) gives max 2 and max2 1.
            Vector3 aux_previo = Vector3.Cross(axis2_user, axis2).normalized;
            int max = Mathf.Abs(aux_previo[0]) >= Mathf.Abs(aux_previo[1]) && Mathf.Abs(aux_previo[0]) >= Mathf.Abs(aux_previo[2]) ? 0 :
                      Mathf.Abs(aux_previo[1]) >= Mathf.Abs(aux_previo[0]) && Mathf.Abs(aux_previo[1]) >= Mathf.Abs(aux_previo[2]) ? 1 : 2;
            int max2 = (Mathf.Abs(aux_previo[0]) >= Mathf.Abs(aux_previo[1]) || Mathf.Abs(aux_previo[0]) >= Mathf.Abs(aux_previo[2])) && max != 0 ? 0 :
                       (Mathf.Abs(aux_previo[1]) >= Mathf.Abs(aux_previo[0]) || Mathf.Abs(aux_previo[1]) >= Mathf.Abs(aux_previo[2])) && max != 1 ? 1 : 2;

            float aux_1, aux_2, aux_3;
            // Signed angles between the two primary axes projected onto the planes normal to X, Y
            // and Z. For example, (1,0,0) against (0,1,0) gives 0, 0 and 90.
            aux_1 = getSignedAngle(new Vector3(0, axis2_user[1], axis2_user[2]), new Vector3(0, axis2[1], axis2[2]), Vector3.right);
            aux_2 = getSignedAngle(new Vector3(axis2_user[0], 0, axis2_user[2]), new Vector3(axis2[0], 0, axis2[2]), Vector3.up);
            aux_3 = getSignedAngle(new Vector3(axis2_user[0], axis2_user[1], 0), new Vector3(axis2[0], axis2[1], 0), Vector3.forward);
            // finalAngle and totalAngles1 arrive there as the parameters named axis2 and
            // axis2_user respectively. If the rotation about axis max fails, axis max2 is tried.
            result = rotateFinalObject_Axis1(max, aux_1, aux_2, aux_3, dict, axis2_user, axis2, center1, center2, mc, finalAngle, totalAngles1);
            if (!result)
            {
                result = rotateFinalObject_Axis1(max2, aux_1, aux_2, aux_3, dict, axis2_user, axis2, center1, center2, mc, finalAngle, totalAngles1);
            }
        }
        // The selected object's rotation is reset whether or not a mapping passed.
        selectedObject.rotation = Quaternion.identity;
        // Si el resultado es true acertaste, si no hay que comprobar el estado de la fase y activar resolver u otro botón.
        if (result)
        {
            sc.success.gameObject.SetActive(true);
            sc.retry.interactable = false;
            finishPanel.SetActive(true);
            if (!userHasWin)
            {
                // Reads the user, the current id and the reward from the persistent object named
                // DontDestroyOnLoad, and adds one reward item to the inventory at that id.
                GameObject g = GameObject.Find("DontDestroyOnLoad");
                noDestroy nD = g.GetComponent<noDestroy>();
                User u = nD.u;
                int c_id = nD.c.id;
                Inventory i = u.inventories[c_id];
                i.Add(nD.reward, 1);
                userHasWin = true;
            }
        }
        else
        {
            GameObject finishP = sc.finishPanel;
            // Unlike the not-ready branch, a failed check makes retry interactable.
            sc.fail.gameObject.SetActive(true);
            sc.retry.interactable = true;
            finishP.SetActive(true);
        }
    }
    /**
        Método que comprueba si el objeto resultante es igual que el objetivo, tanto en forma y rotación.
    */
    public bool rotateFinalObject(int sign, int sign2, Vector3 dir, Vector3 dir2, Vector3 axis2_user, Vector3 axis2, Dictionary<int, int> dict)
    {
        // First turns dir onto dir2 about their cross product. It then twists about dir2 by the
        // angle left between the turned axis2_user and axis2. The sign arguments choose each
        // direction. The result is applied to the scene's parent and kept only if every object
        // lies at the reference distance from its target.
        Transform selectedObject = sc.parent;
        
        // Rotamos finalmente y hacemos las comprobaciones necesarias para contabilizar el resultado.
        Quaternion rotate = Quaternion.AngleAxis(sign * Vector3.Angle(dir, dir2), Vector3.Cross(dir, dir2));
        Quaternion rotate2 = rotate * Quaternion.AngleAxis(sign2 * Vector3.Angle(rotate * axis2_user, axis2), dir2);
        
        // This is the reference distance, from the root to its mapped target. Turning the root
        // about its own position does not change this vector.
        Vector3 distanceTarget = sc.target_ids[dict[selectedObject.GetComponent<AttributesObject3D>().GetInstanceID()]].transform.position - selectedObject.transform.position;

        selectedObject.rotation = rotate2;
        bool res = !checkDistanceTarget(selectedObject, dict, distanceTarget);
        if (!res)
            selectedObject.rotation = Quaternion.identity;
        return res;
    }

    /**
        Función que calcula el ángulo entre dos vectores, teniendo como referencia un vector de referencia perpendicular a los entrantes.
    */
    public float getSignedAngle(Vector3 v1, Vector3 v2, Vector3 n)
    {
        // atan2 of n·(v1×v2) and v1·v2 gives the angle from v1 to v2 in degrees, between -180 and
        // 180, with the sign taken from n. Parallel vectors and zero vectors give 0.
        return Mathf.Atan2(
                    Vector3.Dot(n, Vector3.Cross(v1, v2)),
                    Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }
    /**
        Método que rota el objeto seguido, aumentando un ángulo a un eje dado previamente
        para comprobar la distancia entre el objetivo final y el del mapeo que comprueba.
    */
    private bool rotateFinalObject_Axis1(int max, float angleX, float angleY, float angleZ, Dictionary<int, int> dict, Vector3 dirAux, Vector3 dirAux2, Vector3 center_1, Vector3 center_2, MovementController rot, Vector3 axis2, Vector3 axis2_user)
    {
        // Keeps only the Euler angle on axis max and turns the primary axis and the plane normal
        // by it. It then measures what remains between the turned axis and the target axis and
        // passes everything on as the starting rotation.
        Transform selectedObject = sc.parent;
        Vector3 aux = new Vector3(angleX, angleY, angleZ);
        Vector3 aux3 = new Vector3(0, 0, 0);
        aux3[max] = aux[max];
        bool result;
        Vector3 dir = dirAux;
        Vector3 dir2 = dirAux2;
        Vector3 axis2_user_aux = axis2_user;
        Vector3 center1 = center_1;
        Vector3 center2 = center_2;
        
        selectedObject.rotation = Quaternion.identity;

        dir = Quaternion.Euler(aux3) * dir;
        axis2_user_aux = Quaternion.Euler(aux3) * axis2_user_aux;
        Quaternion iterative = Quaternion.Euler(aux3);
        Vector3 aux_next = Vector3.Cross(dir, dir2).normalized;
        // Picks 0 or 1 only when that component of the new cross product is largest and differs
        // from max. Otherwise the result is 2.
        int max_new = Mathf.Abs(aux_next[0]) >= Mathf.Abs(aux_next[1]) && Mathf.Abs(aux_next[0]) >= Mathf.Abs(aux_next[2]) && max != 0 ? 0 :
                      Mathf.Abs(aux_next[1]) >= Mathf.Abs(aux_next[0]) && Mathf.Abs(aux_next[1]) >= Mathf.Abs(aux_next[2]) && max != 1 ? 1 : 2;
        float aux_1, aux_2, aux_3;
        aux_1 = getSignedAngle(new Vector3(0, dir[1], dir[2]), new Vector3(0, dir2[1], dir2[2]), Vector3.right);
        aux_2 = getSignedAngle(new Vector3(dir[0], 0, dir[2]), new Vector3(dir2[0], 0, dir2[2]), Vector3.up);
        aux_3 = getSignedAngle(new Vector3(dir[0], dir[1], 0), new Vector3(dir2[0], dir2[1], 0), Vector3.forward);

        result = rotateFinalObject_Axis1_2(axis2_user, dirAux, iterative, aux3, max_new, aux_1, aux_2, aux_3, dict, dir, dir2, center1, center2, rot, axis2, axis2_user_aux);

        return result;
    }

    private bool rotateFinalObject_Axis1_2(Vector3 axisInit, Vector3 dirInit,  Quaternion iterative, Vector3 aux_previo, int max, float angleX, float angleY, float angleZ, Dictionary<int, int> dict, Vector3 dirAux, Vector3 dirAux2, Vector3 center_1, Vector3 center_2, MovementController rot, Vector3 axis2, Vector3 axis2_user)
    {
        Transform selectedObject = sc.parent;
        Vector3 object_2 = axis2_user;
        Vector3 aux = new Vector3(angleX, angleY, angleZ);
        Vector3 aux2 = aux_previo;
        Vector3 aux3 = new Vector3(0, 0, 0);
        // aux3 holds only the angle on axis max. aux2 keeps the earlier single-axis angle and adds
        // this one.
        aux2[max] = aux[max];
        aux3[max] = aux[max];
        bool result;
        Vector3 dir = dirAux;
        Vector3 dir2 = dirAux2;
        Vector3 center1 = center_1;
        Vector3 center2 = center_2;
        selectedObject.rotation = Quaternion.identity;
        // In Unity, q1 * q2 applies q2 first, so rot_1 applies the earlier turn and then the new
        // single-axis turn.
        Quaternion rot_1 = Quaternion.Euler(aux3) * iterative;
        Quaternion prev = iterative * Quaternion.Euler(aux3);
        dir =  Quaternion.Euler(aux3) * dir;
        object_2 = Quaternion.Euler(aux3) * object_2;
        selectedObject.rotation = Quaternion.identity;
        Quaternion rotate = prev * Quaternion.AngleAxis(Vector3.Angle(object_2, axis2), dir2);
        Quaternion rotate2 = prev * Quaternion.AngleAxis(- Vector3.Angle(object_2, axis2), dir2);
        Quaternion rotate3 = Quaternion.AngleAxis(Vector3.Angle(object_2, axis2), dir2) * rot_1;
        Quaternion rotate4 = Quaternion.AngleAxis(-Vector3.Angle(object_2, axis2), dir2) * rot_1;
        Quaternion rotate5 = rot_1 * Quaternion.AngleAxis(Vector3.Angle(object_2, axis2), dir2);
        Quaternion rotate6 = rot_1 * Quaternion.AngleAxis(-Vector3.Angle(object_2, axis2), dir2);
        Vector3 resultDir1 = Quaternion.AngleAxis(Vector3.Angle(object_2, axis2), dir2) * dir;
        Vector3 resultDir2 = Quaternion.AngleAxis(Vector3.Angle(object_2, axis2), dir2) * object_2;
        // Measures how close a twist of plus or minus the angle about dir2 brings dir and object_2
        // to dir2 and axis2. If the positive twist lands exactly, dif1 is 0 and the positive
        // rotation is tried first.
        float dif1 = (resultDir1 - dir2).magnitude + (resultDir2 - axis2).magnitude;
        resultDir1 = Quaternion.AngleAxis(-Vector3.Angle(object_2, axis2), dir2) * dir;
        resultDir2 = Quaternion.AngleAxis(-Vector3.Angle(object_2, axis2), dir2) * object_2;
        float dif2 = (resultDir1 - dir2).magnitude + (resultDir2 - axis2).magnitude;
        bool cond = dif1 < dif2;
        int max_new = Mathf.Abs(dir[0]) >= Mathf.Abs(dir[1]) && Mathf.Abs(dir[0]) >= Mathf.Abs(dir[2]) && max != 0 ? 0 :
                      Mathf.Abs(dir[1]) >= Mathf.Abs(dir[0]) && Mathf.Abs(dir[1]) >= Mathf.Abs(dir[2]) && max != 1 ? 1 : 2;
        float aux_1, aux_2, aux_3;
        aux_1 = getSignedAngle(new Vector3(0, object_2[1], object_2[2]), new Vector3(0, axis2[1], axis2[2]), Vector3.right);
        aux_2 = getSignedAngle(new Vector3(object_2[0], 0, object_2[2]), new Vector3(axis2[0], 0, axis2[2]), Vector3.up);
        aux_3 = getSignedAngle(new Vector3(object_2[0], object_2[1], 0), new Vector3(axis2[0], axis2[1], 0), Vector3.forward);
        Vector3 resultDir = dir;
        Vector3 newAngles = Vector3.zero;
        Vector3 rotations = new Vector3(aux_1, aux_2, aux_3);
        newAngles[max_new] = rotations[max_new];
        object_2 = Quaternion.Euler(newAngles) * object_2;
        resultDir = Quaternion.Euler(newAngles) * resultDir;
        prev *= Quaternion.Euler(newAngles);
        max_new = Mathf.Abs(dir[0]) >= Mathf.Abs(dir[1]) && Mathf.Abs(dir[0]) >= Mathf.Abs(dir[2]) && max_new != 0 ? 0 :
                         Mathf.Abs(dir[1]) >= Mathf.Abs(dir[0]) && Mathf.Abs(dir[1]) >= Mathf.Abs(dir[2]) && max_new != 1 ? 1 : 2;
        aux_1 = getSignedAngle(new Vector3(0, object_2[1], object_2[2]), new Vector3(0, axis2[1], axis2[2]), Vector3.right);
        aux_2 = getSignedAngle(new Vector3(object_2[0], 0, object_2[2]), new Vector3(axis2[0], 0, axis2[2]), Vector3.up);
        aux_3 = getSignedAngle(new Vector3(object_2[0], object_2[1], 0), new Vector3(axis2[0], axis2[1], 0), Vector3.forward);
        Vector3 newAngles2 = Vector3.zero;
        rotations = new Vector3(aux_1, aux_2, aux_3);
        newAngles[max_new] = rotations[max_new];
        newAngles2[max_new] = rotations[max_new];
        object_2 = Quaternion.Euler(newAngles2) * object_2;
        resultDir = Quaternion.Euler(newAngles2) * resultDir;
        prev *= Quaternion.Euler(newAngles2);
        Vector3 total = aux2 + newAngles;
        Quaternion prev_rot = prev;
               
        selectedObject.rotation = Quaternion.identity;
        // The rotation is applied to the scene's parent, and the reference distance is measured
        // after turning.
        selectedObject.rotation = cond ? rotate3 : rotate4;
        dir = sc.target_ids[dict[selectedObject.GetComponent<AttributesObject3D>().GetInstanceID()]].transform.position - selectedObject.transform.position;
        result = !checkDistanceTarget(selectedObject, dict, dir);
        if (!result)
        {
            // The opposite twist is the fallback when the first fails the distance check.
            selectedObject.rotation = cond ? rotate4 : rotate3;
            dir = sc.target_ids[dict[selectedObject.GetComponent<AttributesObject3D>().GetInstanceID()]].transform.position - selectedObject.transform.position;
            result = !checkDistanceTarget(selectedObject, dict, dir);
        }
        if (!result)
        {
            // On failure the rotation is reset, so the next mapping or axis starts from the
            // unrotated pose.
            selectedObject.rotation = Quaternion.identity;
        }
        
        return result;
    }

    /**
        Método que da los vectores esenciales para comparar el objeto seguido y el objetivo final.
        Estos vectores son, el par de las caras más alejadas en cada uno de los ejes, si existiese algún par coincidente, el resultado de ese par sería 0.
    */
    private void calculateCharacteristicVectors(Transform[] objExtrem, Transform[] objective, Transform parent, Dictionary<int, int> dict, Vector3[] direction, Vector3[] direction2)
    {
        // Every slot starts at the root so that comparisons begin from its position.
        // getFartestObjects then moves each slot to a more extreme descendant.
        for (int i = 0; i < objExtrem.Length; i++)
            objExtrem[i] = parent;
        getFartestObjects(parent, objExtrem);
        for (int i = 0; i < objExtrem.Length; i+=2)
        {
            // If both extremes on an axis are the same object, nothing lies beyond it on that
            // axis, and the axis direction is zero.
            if(objExtrem[i].GetInstanceID() != objExtrem[i+1].GetInstanceID())
            {
                // Both extreme objects must be keys in dict, or the indexer throws.
                objective[0] = sc.target_ids[dict[objExtrem[i].GetComponent<AttributesObject3D>().GetInstanceID()]].transform;
                objective[1] = sc.target_ids[dict[objExtrem[i + 1].GetComponent<AttributesObject3D>().GetInstanceID()]].transform;
                // Slot i/2 is the axis. For example, with i = 2, direction[1] runs from the
                // lowest-y object to the highest-y object, and direction2[1] does the same for
                // their targets.
                direction[i / 2] = objExtrem[i + 1].position - objExtrem[i].position;
                direction2[i / 2] = objective[1].position - objective[0].position;
            }else
            {
                direction[i / 2] = Vector3.zero;
                direction2[i / 2] = Vector3.zero;
            }
        }
    }
    /**
        Método que calcula la figura más alejada de todo el objeto seguido.
    */
    private void getFarObject(Transform parent, Vector3 center, Transform far)
    {
        foreach(Transform child in parent)
        {
            if(child.tag == "Object3D")
            {
                
                Vector3 distChild = child.position - center;
                Vector3 distFar = far.position - center;
                if(distChild.magnitude > distFar.magnitude)
                {
                    far = child;
                }
                getFarObject(child, center, far);
            }
        }
    }

    /// <summary>
    /// Recurses through all nested Object3D descendants. Strict comparisons mean a tie keeps the
    /// object found first.
    /// </summary>
    private void getFartestObjects(Transform parent, Transform[] fartests)
    {
        foreach (Transform child in parent)
        {
            if (child.tag == "Object3D")
            {
                if (child.position.x < fartests[0].position.x)
                    fartests[0] = child;
                if (child.position.x > fartests[1].position.x)
                    fartests[1] = child;
                if (child.position.y < fartests[2].position.y)
                    fartests[2] = child;
                if (child.position.y > fartests[3].position.y)
                    fartests[3] = child;
                if (child.position.z < fartests[4].position.z)
                    fartests[4] = child;
                if (child.position.z > fartests[5].position.z)
                    fartests[5] = child;
                getFartestObjects(child, fartests);
            }
        }
    }

    private Vector3 getDistanceObject(Transform parent)
    {
        // Returns the centre that MovementController computes for the object, not a distance.
        MovementController mc = gameObject.GetComponent<MovementController>();
        return mc.CalculateCenterObject(parent);
    }

    /**
        Método que comprueba que todos los objetos estén a la misma distancia de su objetivo que la distancia dada.
    */
    private bool checkDistanceTarget(Transform parent, Dictionary<int, int> dict, Vector3 distance)
    {
        // Returns true when some nested object fails, so callers negate the result.
        bool error = false;
        
        for (int i = 0; !error && i < parent.childCount; i++)
        {
            Vector3 distanceChild;
            Transform child = parent.GetChild(i);
            if (child.tag == "Object3D")
            {
                distanceChild = sc.target_ids[dict[child.GetComponent<AttributesObject3D>().GetInstanceID()]].transform.position - child.position;
                // Only lengths are compared. With a reference length of 3.0, a child at 3.15
                // passes and a child at 3.25 fails the 0.2 tolerance.
                error = Mathf.Abs(distanceChild.magnitude - distance.magnitude) > 0.2f;
                
                if (!error)
                    error = checkDistanceTarget(child, dict, distance);
            }
        }
        return error;
    }
}
