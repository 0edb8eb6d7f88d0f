using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Utils
{
    /// <summary>
    /// Gets the current mouse position in relation to the screen. Bottom-left is { 0, 0 }; and Upper-right is { 1.0f, 1.0f }. 
    /// </summary>
    public static Vector2 MousePositionAbsolute()
    {
        // Input.mousePosition is in pixels with its origin at the bottom-left, so dividing by the
        // current Screen size gives a fraction. For example, x = 960 on a 1920-wide screen gives
        // 0.5.
        Vector2 mouseVec = new Vector2();
        mouseVec.x = Input.mousePosition.x / Screen.width;
        mouseVec.y = Input.mousePosition.y / Screen.height;
        return mouseVec;
    }

    /// <summary>
    /// Returns the point at which screen was touched as a fraction of screen width/height.
    /// </summary>
    public static Vector2 TouchReleasePositionAbsolute()
    {
        // Only the first touch found in the Ended phase this frame is reported. With no ended
        // touch the result is (0,0), which is the same as a release at the bottom-left corner, so
        // check TouchRelease first.
        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; ++i)
        {
            if (touches[i].phase == TouchPhase.Ended)
            {
                Vector2 touchVec = new Vector2();
                touchVec.x = touches[i].position.x / Screen.width;
                touchVec.y = touches[i].position.y / Screen.height;
                return touchVec;
            }
        }

        return new Vector2(0.0f, 0.0f);
    }

    /// <summary>
    /// Was a touch released?
    /// </summary>
    public static bool TouchRelease()
    {
        // True if any touch ended this frame. The break keeps a later touch from overwriting a
        // found release with false.
        bool touchRelease = false;
        Touch[] touches = Input.touches;
        for (int i = 0; i < touches.Length; ++i)
        {
            touchRelease = (touches[i].phase == TouchPhase.Ended);
            if (touchRelease)
                break;
        }
        return touchRelease;
    }


    /// <summary>
    /// Mimics code response of 'if value1 or value2 is true'
    /// </summary>
    public static bool AnyTrue(bool _value1, bool _value2)
    {
        return _value1 || _value2;
    }

    /// <summary>
    /// Linearily interpolate value from 0.0 to 1.0 respective of current aspect ratio of the device. 
    /// 0.0f is: 16:9 aspect ratio
    /// 1.0f is: 4:3 aspect ratio (iPad)
    /// Aspect Ratios in the middle between 4:3 (1.33) and 16:9 (1.78) are interpolated between 0.0 and 1.0
    /// </summary>
    public static float GetWidescreenToiPadAspectRatioLerp()
    {
        // 1920x1080 (1.78) gives 0, and 2048x1536 (1.33) gives 1. A ratio of 1.55 gives about
        // 0.51. Screens wider than 16:9 clamp to 0, and narrower than 4:3 clamp to 1.
        float currentAspectRatio = (float)Screen.width / (float)Screen.height;
        return Mathf.Clamp01((1.78f - currentAspectRatio) / (1.78f - 1.33f));
    }

    /// <summary>
    /// Returns the screen diagonal size in inches
    /// </summary>
    public static float ScreenDiagonalSizeInInches()
    {
        // Screen.width is an int and Screen.dpi is a float, so this is float division. For
        // example, 1080x1920 at 440 dpi gives 2.45 x 4.36 inches, a diagonal of about 5.0 inches.
        float screenWidthInInches = (Screen.width / Screen.dpi);
        float screenHeightInInches = (Screen.height / Screen.dpi);
        return Mathf.Sqrt(Mathf.Pow(screenWidthInInches, 2) + Mathf.Pow(screenHeightInInches, 2));
    }

    /// <summary>
    /// Builds "HH", ":MM" and ":SS" pieces, each zero-padded to two digits. The colon belongs to
    /// the minutes and seconds pieces, so hours off with minutes on gives ":05". Each piece reads
    /// DateTime.Now again, so the pieces can come from different moments.
    /// </summary>
    public static string GetSystemTimeHMS(bool _includeHours = true, bool _includeMinutes = true, bool _includeSeconds = false)
    {
        string time = string.Empty;

        if (_includeHours)
        {
            if (DateTime.Now.Hour <= 9)
                time += "0" + DateTime.Now.Hour;
            else
                time += DateTime.Now.Hour;
        }

        if (_includeMinutes)
        {
            time += ":";
            if (DateTime.Now.Minute <= 9)
                time += "0" + DateTime.Now.Minute;
            else
                time += DateTime.Now.Minute;
        }
        
        if (_includeSeconds)
        {
            time += ":";
            if (DateTime.Now.Second <= 9)
                time += "0" + DateTime.Now.Second;
            else
                time += DateTime.Now.Second;
        }

        return time;
    }

    public static float WrapAngle(float angle)
    {
        // Maps any angle into [0, 2π). Floor rather than truncation keeps negative input positive:
        // -1 becomes about 5.283.
        return angle - (Mathf.PI * 2.0f) * Mathf.Floor(angle / (Mathf.PI * 2.0f));
    }

    public static int RandInt(int min, int max)
    {
        // The int overload excludes max, so RandInt(0, 3) returns 0, 1 or 2.
        return UnityEngine.Random.Range(min, max);
    }

    public static float RandFloat(float min, float max)
    {
        // The float overload can return either end of the range.
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Generates a base64 unique identifier
    /// Length: 24 characters all the time
    /// Readme:
    /// https://stackoverflow.com/questions/9124021/c-sharp-guid-to-base64-string
    /// https://en.wikipedia.org/wiki/Base64
    /// </summary>
    public static string GenerateBase64GUID()
    {
        // A Guid is 16 bytes, and 16 bytes encode to 24 Base64 characters ending in "==".
        return Convert.ToBase64String(Guid.NewGuid().ToByteArray());
    }

    // Base64 decoding
    public static string FromBase64(string _text) 
    {
        // Convert.FromBase64String throws FormatException when the input is not valid Base64.
        byte[] encodedDataAsBytes = System.Convert.FromBase64String(_text);
        return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
    }

    //http://www.dotnetperls.com/xor
    public static string Decrypt(string _textBase64, string _key) 
    {
        // step #1: Convert _textBase64 from Base64 to normal
        byte[] encodedDataAsBytes = System.Convert.FromBase64String(_textBase64);
        // The text is decoded as UTF-8 first, so the XOR runs on UTF-16 chars, not raw bytes. The
        // key repeats cyclically via i % key.Length. XOR with the same key twice restores the
        // input.
        string _text = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
        // step #2: Decode
        char[] encrypted = new char[_text.Length];
        for (int i = 0; i < _text.Length; i++)
        {
            char encrypt = (char)(_text[i] ^ _key[i % _key.Length]);
            encrypted[i] = encrypt;
        }
        return new string(encrypted);
    }

    public static void EnableEmailLogs() { }
    public static void DisableEmailLogs() { }
    public static void Log(string _str, bool _sendLogToEmail = true) { }

    public static void LogRed(string _str, bool _sendLogToEmail = true) { }

    public static void LogBlue(string _str, bool _sendLogToEmail = true) { }

    public static void LogYellow(string _str, bool _sendLogToEmail = true) { }

    public static void LogMagenta(string _str, bool _sendLogToEmail = true) { }

    public static bool NetVerified()
    {
        return true;
    }
}
