using UnityEngine;
using System.Collections.Generic;

//objeto básicos
public enum BasicObjects3D { 
    Cube,
    TriangularPrism,
    PentagonalPrism,
    Pyramide
}

/// <summary>
/// Per-object data for a built solid. Both ids are Unity instance IDs, so they differ from each
/// other and hold only for the current run.
/// </summary>
public class AttributesObject3D : MonoBehaviour {

    public int id;
    public int id_gameobject;
    public BasicObjects3D type;

    public List<AttributesObject3D> relateds;

    //Almacenará pares clave-valor donde clave será el índice de la cara del objeto
    //y valor será el id del objeto adyacente. De forma que sepamos todas las caras
    //del objeto que están libres y cuales no.
    //Esta lista de diccionarios contendrá una estructura para cada tipo de objeto
    //que encaje con el actual.
    public List <Dictionary<int, int>> map;

    public int numDict;
    public int[] dicts;

    public float X;
    public float Y;
    public float Z;

    // Use this for initialization
	void Start () {
        X = 0;
        Y = 0;
        Z = 0;
        // Component id and GameObject id are separate values; code comparing them must use the
        // matching one.
        id = this.GetInstanceID();
        id_gameobject = this.gameObject.GetInstanceID();
    }
	
	// Update is called once per frame
	void Update () {

        // Mirrors map into inspector-visible fields every frame: a non-null entry puts its own
        // index in dicts, a null one puts 0.
        if (map != null) {
            numDict = map.Count;
            dicts = new int[numDict];
            int i = 0;

            foreach (Dictionary<int,int> d in map) {
                if (d != null) {
                    dicts[i] = i;
                }
                else {
                    dicts[i] = 0;
                }
                i++;
            }
        }
        else {
            numDict = 0;
        }

	}




}
