/*
 * Loads per-TimerType tuning values from timers.json on first access to Instance and serves them
 * by TimerType.
 */
using UnityEngine;
using System.Collections.Generic;

using App42_SimpleJSON;

public class StoryTimersBalance
{
    private List<int> fireTimes;
    private List<float> realTimeCoefficients;
    private static StoryTimersBalance instance;
    
    public static StoryTimersBalance Instance
    {
        get
        {
            // No instance exists until first access, which reads and parses the file.
            if (instance == null)
            {
                instance = new StoryTimersBalance();
                instance.Init();
            }
            return instance;
        }
    }
    
    private void Init()
    {
        fireTimes = new List<int>();
        realTimeCoefficients = new List<float>();
        
        string timers = IOWrapper.ReadFileStreaming("timers.json");
        
        JObject rootObject = JObject.Parse(timers);
        string arrayName = "timers";
        // Each entry of the "timers" array gives an int "ftpaid" and a float "rtcpaid", stored in
        // file order.
        for (int timerIndex=0; timerIndex< rootObject[arrayName].Count; timerIndex++)
        {
            fireTimes.Add(rootObject[arrayName][timerIndex]["ftpaid"].AsInt);
            
            realTimeCoefficients.Add(rootObject[arrayName][timerIndex]["rtcpaid"].AsFloat);
        }
    }
    
    public int GetTimerFireTime(TimerType _timerType)
    {
        // Indexes by the enum's integer value, so file entries must follow TimerType's order.
        return fireTimes[(int)_timerType];
    }
    
    public float GetTimerRealTimeCoefficient(TimerType _timerType)
    {
        return realTimeCoefficients[(int)_timerType];
    }
}
