/*
 * Forwards screen, event and transaction logs to UnityAnalyticsManager. Only the single-parameter
 * LogEvent can mark an event as unique. For those, the event name, parameter name and value are
 * joined into a PlayerPrefs key, and once that key is stored, the same triple is not sent again.
 */
using UnityEngine;

public class UnityAnalyticsWrapper
{	
	public static void LogScreen( string screenName )
	{
		UnityAnalyticsManager.LogScreen( screenName );
	}

	public static void LogEvent( string _eventName, string _paramName, string _paramValue, bool _isUniqueEvent = false)
	{
		if(_isUniqueEvent)
		{
			// The key is a plain concatenation, so ("ab","c","d") and ("a","bc","d") share the key
			// "abcd".
			if(PlayerPrefs.HasKey( _eventName + _paramName + _paramValue))
			{
				return;
			}
		}

		UnityAnalyticsManager.LogEvent( _eventName, _paramName, _paramValue );

		if( _isUniqueEvent )
		{
			PlayerPrefs.SetString( _eventName + _paramName + _paramValue, "1");
			PlayerPrefs.Save();
		}
	}
	
	public static void LogEvent( string eventName, string paramName1, string paramValue1, 
	                                               string paramName2, string paramValue2 )
	{
		UnityAnalyticsManager.LogEvent( eventName, paramName1, paramValue1, paramName2, paramValue2 );
	}
	
	public static void LogEvent( string eventName, string paramName1, string paramValue1, 
	                                       string paramName2, string paramValue2,
	                                       string paramName3, string paramValue3 )
	{
		UnityAnalyticsManager.LogEvent( eventName, paramName1, paramValue1, paramName2, paramValue2, paramName3, paramValue3 );
	}
	
	public static void LogTransaction( string _productId, decimal _price, string _currency, 
	                                   string _receipt, string _signature )
	{	
		UnityAnalyticsManager.LogTransaction( _productId, _price, _currency, _receipt, _signature );
	}
}
