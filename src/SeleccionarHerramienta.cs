/*
 * Highlights the chosen tool button by tint. Buttons are found by tags formed as "Button" plus
 * their index, and index 1 starts selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeleccionarHerramienta : MonoBehaviour {


    private int num_tools;
    public int button_index;

   
    // Use this for initialization
    void Start () {

        button_index = 1;
        num_tools = this.gameObject.GetComponentsInChildren<Button>().Length;
        

    }
	
	// Update is called once per frame
	void Update () {
   
	}

    public void seleccionarHerramienta(int seleccionado)
    {
        // Reselecting the current tool does nothing. Otherwise the old button returns to white and
        // the new one turns grey at 155/255, about 0.61.
        if (seleccionado != button_index)
        {

            Button old_b = GameObject.FindGameObjectWithTag("Button" + (button_index)).GetComponent<Button>();
            old_b.GetComponent<Image>().color = new Color(1, 1, 1, 1);

            Button new_b = GameObject.FindGameObjectWithTag("Button" + (seleccionado)).GetComponent<Button>();
            float c = (155/255.0f);
            
            new_b.GetComponent<Image>().color = new Color(c, c, c, 1);
            button_index = seleccionado;
        }
    }



 

}
