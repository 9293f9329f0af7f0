/*
 * Loops the frames sprites on this object's Image at 20 frames a second. frames must not be empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressDialog : MonoBehaviour
{
    public Sprite[] frames;
    private int framesPerSecond;
    void Start()
    {
        framesPerSecond = 20;
    }
    void Update()
    {
        if (this.isActiveAndEnabled) {
            // The index comes from the clock, not from the Update count. At Time.time 2.3 with 8
            // frames, 46 % 8 gives 6.
            int index = (int)(Time.time * framesPerSecond) % frames.Length;
            GetComponent<Image>().sprite = frames[index];
        }
    }

    public void UpdateProgressDialog()
    {
        int index = (int)(Time.time * framesPerSecond) % frames.Length;
        GetComponent<Image>().sprite = frames[index];
    }
}
