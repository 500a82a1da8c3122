/*
 * Measures the frame rate over windows of updateInterval seconds of real time and draws the latest
 * value as a large red label.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    public float updateInterval = 0.5F;

    private double lastInterval;

    private int frames = 0;

    private float fps;

    // Use this for initialization  

    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }


    // Update is called once per frame  

    void Update()
    {
        ++frames;

        var timeNow = Time.realtimeSinceStartup;

        if (timeNow > lastInterval + updateInterval)
        {
            // Frames counted since the last sample, divided by the seconds elapsed. For example,
            // 31 frames over 0.52 s gives about 59.6.
            fps = (float)(frames / (timeNow - lastInterval));

            frames = 0;

            lastInterval = timeNow;
        }
    }

    void OnGUI()
    {

        GUI.skin.label.normal.textColor = new Color(1, 0, 0, 1);

        GUI.skin.label.fontSize = (50);

        GUILayout.Label(" " + fps.ToString("f2"));

    }
}
