/// <summary>
/// Holds tuning values and app settings as public static fields that are not readonly, so any code
/// can change them at runtime. BALANCE_MIN_VOL_VALUE and BALANCE_MAX_VOL_VALUE bound the volume
/// writes and fades in AudioManager and AudioSourcePlayer; MAX has no initializer, so it is 0. The
/// four music fade times are the defaults used when callers pass a negative time.
/// BALANCE_SHOW_OBTRUSIVE_AD_EMBARGO_TIME also has no initializer and is 0. Intervals are written
/// as products such as 60*60.
/// </summary>
public class BalanceHardcoded
{
    public static int historySize = 128;

    //

    public static float BALANCE_TIME_TO_WAIT_UNTIL_KILL_INFINITE_REQUEST	 = 30.0f;

    public static int BALANCE_SILENT_KEY_REQUEST_ADVANCE_TIME_MIN = 10;
    public static int BALANCE_SILENT_KEY_REQUEST_ADVANCE_TIME_MAX = 20;

    public static int BALANCE_TIMER_VALIDATION_VIEW_RESET_ON_LEAVE = 5;

    //

    public static float BALANCE_TIME_TO_WAIT_FOR_ZERO_RESTORED_PURCHASES_CHECK	 = 5.0f;

    //

    public static float BALANCE_TIME_TO_WAIT_FOR_APP42_REPEAT_REQUEST_ON_EXCEPTION	 = 3.0f;

    public static int BALANCE_PERFORM_SYNC_AT_EACH_X_NODE = 20;

    //

    public static int BALANCE_SHOW_OBTRUSIVE_AD_FOR_NEWBIE_AFTER_X_UNLOCK_OFFERS		= 3;
    public static int BALANCE_SHOW_OBTRUSIVE_AD_FOR_ADADDICTS_AFTER_X_UNLOCK_OFFERS	 = 8;

    public static int BALANCE_SHOW_OBTRUSIVE_AD_FORCE_AFTER_X_PASSED_NODES = 1024;
    public static int BALANCE_SHOW_OBTRUSIVE_AD_AT_EACH_X_NODE = 50;

    //

    public static float BALANCE_MIN_VOL_VALUE = -80.0f;
    public static float BALANCE_MAX_VOL_VALUE;

    //

    public static float BALANCE_MUSIC_SCORE_FADE_OUT	= 1.0f;
    public static float BALANCE_MUSIC_SCORE_FADE_IN		= 1.0f;

    public static float BALANCE_MUSIC_EVENT_FADE_OUT	= 1.0f;
    public static float BALANCE_MUSIC_EVENT_FADE_IN		= 1.0f;

    //

    public static int BALANCE_SHOW_OBTRUSIVE_AD_EMBARGO_TIME;
    public static int BALANCE_SHOW_RATE_POPUP_EMBARGO_TIME = 60*60; 

    public static int BALANCE_SHOW_POSTPONED_RATE_POPUP_INTERVAL_TIME  = 60*60*2;
    //

    public static string iOSAppId = "YOUR_IOS_APP_ID";

    public static string googlePlayAppLink = "https://play.google.com/store/apps/details?id=com.example.storygame";
    public static string facebookGroupLink   = "https://www.facebook.com/example-page/";
    public static string twitterGroupLink   = "https://twitter.com/";
    public static string privacyLink    	= "http://www.studio.example/privacy/";
    public static string supportEmail    	= "support@studio.example";

    public static bool unityAdsTestMode = false;

    public static string unityAdsGameIdiOS = "YOUR_UNITY_ADS_GAME_ID_IOS";
    public static string unityAdsGameIdAndroid = "YOUR_UNITY_ADS_GAME_ID_ANDROID";
}
