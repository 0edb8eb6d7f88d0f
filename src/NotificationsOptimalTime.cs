/*
 * Keeps 24 use counters, one per hour of the day, saved as JSON. From these it answers which hour
 * saw the most use and whether an hour falls in the do-not-disturb window. The lazily created
 * singleton loads the saved counts and then counts the current hour once.
 */
using UnityEngine;
using System;
using App42_SimpleJSON;

public class NotificationsOptimalTime
{
    public NotificationsOptimalTime()
    {
        for (int i = 0; i < appUseTime.Length; i++)
        {
            appUseTime[i] = 0;
        }
    }

    public static NotificationsOptimalTime Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NotificationsOptimalTime();
                instance.Load();
                instance.IncrementAppUseTime();
            }

            return instance;
        }
    }

    /// <summary>
    /// Returns the earliest hour holding the largest count; if every counter is zero it returns the
    /// current hour.
    /// </summary>
    public int GetPeakAppUseHour()
    {
        int max = 0;
        int hour = DateTime.Now.Hour;

        for (int i = 0; i < appUseTime.Length; i++)
        {
            if (appUseTime[i] > max)
            {
                max = appUseTime[i];
                hour = i;
            }
        }

        return hour;
    }

    /// <summary>
    /// By default the window is hours 23 and 0–7. Use at hour 23 moves the start to 23, which
    /// leaves 23 open. Use before 8 moves the end to the earliest such hour, so use at hour 6
    /// leaves only 23 and 0–5 quiet.
    /// </summary>
    public bool DoNotDisturbHour(int _hour)
    {
        int start = 22;
        int end = 8;

        for (int i = 0; i < appUseTime.Length; i++)
        {
            if (appUseTime[i] > 0)
            {
                if (i > start)
                {
                    start = i;
                }
                else if (i < end)
                {
                    end = i;
                }
            }
        }

        if (_hour > start ||
            _hour < end)
        {
            return true;
        }

        return false;
    }

    public void IncrementAppUseTime()
    {
        appUseTime[DateTime.Now.Hour]++;
    }

    #region Save/Load

    private void FromJSONObject(JSONClass _jsonObj)
    {
        JArray hoursJson = _jsonObj["hours"].AsArray;
        for (int i = 0; i < hoursJson.Count; i++)
        {
            appUseTime[i] = hoursJson[i].AsInt;
        }
    }

    public void Load()
    {
        if (IOWrapper.FileExistsPersistent(fileName))
        {
            string jsonData = IOWrapper.ReadFilePersistent(fileName);
            JSONClass deserialized = (JSONClass)(JSON.Parse(jsonData));
            FromJSONObject(deserialized);
        }
    }

    public JSONClass ToJSONObject()
    {
        JSONClass saveObj = new JSONClass();

        saveObj["hours"] = new JArray();
        for (int i = 0; i < appUseTime.Length; i++)
        {
            // Index -1 appends, so the hours stay in order; counts are written as strings and read
            // back with AsInt in FromJSONObject.
            saveObj["hours"][-1] = appUseTime[i].ToString();
        }

        return saveObj;
    }

    public void Save()
    {
        string jsonData = ToJSONObject().ToString();
        IOWrapper.WriteFilePersistent(jsonData, fileName);
    }

    #endregion

    private static NotificationsOptimalTime instance = null;

    private const string fileName = "appUseTime.json";
    private int[] appUseTime = new int[24]; // This will log how many times we've been in the app in a given hour.
}
