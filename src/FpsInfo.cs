using UnityEngine;

/// <summary>
/// The frame rate measured on the current frame, read by BriefingManager to average it.
/// FpsManager only holds the target rate, so this one is worked out from the frame's length.
/// </summary>
public static class FpsInfo
{
    /// <summary>
    /// 0 before the first frame, when no time has passed yet.
    /// </summary>
    public static float currentFps
    {
        get
        {
            if (Time.deltaTime <= 0.0f)
            {
                return 0.0f;
            }

            return 1.0f / Time.deltaTime;
        }
    }
}
