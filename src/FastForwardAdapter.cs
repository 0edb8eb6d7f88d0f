/// <summary>
/// Static bridge that broadcasts the fast-forward confirm and add-time events and holds a node
/// encryption key, which stays null until nodeEncryptionKey is assigned.
/// </summary>
public class FastForwardAdapter
{
    public static string nodeEncryptionKey;
    public static int timerResetValueSeconds = 0;

    // -------------------

    public static void FastForward()
    {
        EventManager.Instance.BroadcastEvent("OnFastForwardConfirm");
    }

    // -------------------

    public static void AddTime()
    {
        EventManager.Instance.BroadcastEvent("OnFastForwardAddTime");
    }

    // -------------------

    public static string GetNodeEncryptionKey()
    {
        return nodeEncryptionKey;
    }
}
