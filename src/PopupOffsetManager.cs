using UnityEngine;

/// <summary>
/// Offset for popups set by the current view: the main view shifts them right by 134, the
/// transmission view keeps them centred.
/// </summary>
public static class PopupOffsetManager
{
    /// <summary>
    /// Kept for popups to read; none reads it yet.
    /// </summary>
    public static Vector2 Offset { get; private set; }

    public static void SetOffset(Vector2 _offset)
    {
        Offset = _offset;
    }
}
