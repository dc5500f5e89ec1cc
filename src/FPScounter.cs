/*
 * Shows frames per second as the average since startup, which is the frame count over the elapsed
 * time, truncated to a whole number.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPScounter : MonoBehaviour
{
    [SerializeField] Text counter;
    float fps;

    // Update is called once per frame
    void Update()
    {
        fps = Time.frameCount / Time.time;
        counter.text = ((int)fps).ToString() + "FPS";
    }
}
