using Assets.Resources.Scripts.Utils;
using UnityEngine;
using LogType = Assets.Resources.Scripts.Utils.LogType;

/// <summary>
/// Counts frames per second over each second of game time (logged as UI_DEBUG).
/// </summary>
public class FPSDisplay : MonoBehaviour
{
    public float fps;
    private int frames;
    private float elapsed;

    void Update()
    {
        frames++;
        elapsed += Time.deltaTime;
        if (elapsed >= 1f)
        {
            fps = frames / elapsed;
            frames = 0;
            elapsed = 0f;
            SimpleLogger.Log(LogType.UI_DEBUG, "FPS: " + fps.ToString("0.0"));
        }
    }
}
