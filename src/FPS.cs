/*
 * Shows the client's frame time and frame rate next to the server's tick time and tick rate in the
 * top-left corner of the screen. Update keeps a smoothed frame time, and OnGUI formats it together
 * with the values from NewTickHandler.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    float deltaTime;

    void Update()
    {
        // Exponential moving average: each frame moves 10% of the way toward the latest unscaled
        // frame time.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Label height and font size are 2% of the screen height by integer division; for example,
        // a height of 1080 gives 21.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("Client: {0:0.0} ms ({1:0.} fps) Server: {2:0.0} ms ({3:0.} tps)", msec, fps, Networking.NewTickHandler.MSPT, Networking.NewTickHandler.TPS);
        GUI.Label(rect, text, style);
    }
}
