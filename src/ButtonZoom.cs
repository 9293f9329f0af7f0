/*
 * Moves a Slider's value by a tenth of its range for the zoom buttons, stopping at the slider's
 * bounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonZoom : MonoBehaviour {

    private Slider slide;
    private float step;

    void Start() {
        slide = this.gameObject.GetComponent<Slider>();
        step = (slide.maxValue - slide.minValue) / 10;
    }

    void Update() {

    }

    public void setZoomIn()
    {
        // Snaps to minValue instead of stepping past it. With range 0–100 the step is 10, so 15
        // becomes 5 but 8 becomes 0.
        if (slide.minValue < slide.value - step)
            slide.value -= step;
        else
            slide.value = slide.minValue;
        
    }

    public void setZoomOut()
    {
        if (slide.maxValue > slide.value + step)
            slide.value += step;
        else
            slide.value = slide.maxValue;
        
    }
}
