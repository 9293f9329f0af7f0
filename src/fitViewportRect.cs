using UnityEngine;

public class fitViewportRect : MonoBehaviour
{

    public float previousWidthPixels = 740.0f;

    // Use this for initialization
    void Start()
    {


    }

    // Update is called once per frame
    void Update()
    {


        // The viewport keeps a fixed pixel size and margin from the right edge. At Screen.width
        // 1480, x is 1 − 225.7/1480 ≈ 0.85 and width is 185/1480 ≈ 0.125.
        float pos = 0.305f * previousWidthPixels;
        float width = 0.25f * previousWidthPixels;

        GetComponent<Camera>().rect = new Rect(1.0f - pos / Screen.width, 0.53f, width / Screen.width, 0.25f);
    }
}
