// Analytics send nothing in this build; every call here is accepted and dropped.

/// <summary>
/// Event and transaction logging for the Google back-end: category, action, optional label, and
/// whether the event counts once per device.
/// </summary>
public static class GoogleAnalyticsWrapper
{
    public static void LogEvent(string _category, string _action)
    {

    }

    public static void LogEvent(string _category, string _action, bool _isUniqueEvent)
    {

    }

    public static void LogEvent(string _category, string _action, string _label)
    {

    }

    public static void LogEvent(string _category, string _action, string _label, bool _isUniqueEvent)
    {

    }

    public static void LogTransaction(string _productId, decimal _price, string _currency)
    {

    }
}
