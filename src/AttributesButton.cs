/*
 * Shows on a button how many times the per-piece counts in num_objects fit into the counts passed
 * to setCapacity, and disables the button when that number is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AttributesButton : MonoBehaviour {

    public List<int> num_objects;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}



    public void setCapacity(List<int> num_basic_objects)
    {
        int cap = int.MaxValue;
        int aux_cap;

        for (int i = 0; i < num_basic_objects.Count; i++)
        {
            print("--");
            print( num_basic_objects[i]);

            print( num_objects[i]);

            // Integer division rounds down, so 7 available over 2 needed gives 3. Pieces needed
            // zero times are skipped and never limit cap.
            if (num_objects[i] != 0)
                aux_cap = num_basic_objects[i] / num_objects[i];
            else
                aux_cap = 0;

            if (aux_cap < cap && num_objects[i] != 0)
                cap = aux_cap;
        }

        Button b = this.GetComponent<Button>();
        b.GetComponentsInChildren<Text>()[1].text = "" + cap;
        b.interactable = cap > 0;
        
    }
}
