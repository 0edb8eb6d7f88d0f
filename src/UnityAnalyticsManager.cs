// Analytics send nothing in this build; every call here is accepted and dropped.

/// <summary>
/// The Unity back-end behind UnityAnalyticsWrapper: screens, events with one to three parameters,
/// and transactions.
/// </summary>
public static class UnityAnalyticsManager
{
    public static void LogScreen(string _screenName)
    {

    }

    public static void LogEvent(string _eventName, string _paramName, string _paramValue)
    {

    }

    public static void LogEvent(string _eventName, string _paramName1, string _paramValue1,
                                string _paramName2, string _paramValue2)
    {

    }

    public static void LogEvent(string _eventName, string _paramName1, string _paramValue1,
                                string _paramName2, string _paramValue2,
                                string _paramName3, string _paramValue3)
    {

    }

    public static void LogTransaction(string _productId, decimal _price, string _currency,
                                      string _receipt, string _signature)
    {

    }
}
