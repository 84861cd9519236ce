/*
 * Shows a smoothed frame rate and frame time in this object's text.
 */
using UnityEngine;
using TMPro;

public class FPS : MonoBehaviour
{
    TextMeshProUGUI text;
    float deltaTime = 0f;

    void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        // Each frame moves the average 10% toward the newest frame time.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        text.text = string.Format("{0:0.} fps ({1:0.0} ms)", fps, msec);
    }
}
