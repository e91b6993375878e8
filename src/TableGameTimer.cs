/*
 * Keeps one-shot countdown timers keyed by id and advances them when ComputeTimer is given elapsed
 * time. Init must run first because it creates the dictionary. Registering an id that already
 * exists replaces that timer.
 */
using System;
using System.Collections.Generic;

public class TableGameTimer
{
    public Dictionary<string, TimerInfo> timerDict;
    public Action<int> OnTimer;
    
    public void Init()
    {
        timerDict = new Dictionary<string, TimerInfo>();
    }
    
    public void Reset()
    {
        timerDict.Clear();
        
        infoList.Clear();
    }
    
    public void RegisterTimer(string id, float time, Action timer)
    {
        TimerInfo info = new TimerInfo()
        {
            id = id,
            timer = timer,
            totalTime = time,
            countdown = time
        };

        timerDict[id] = info;
    }

    public void UnregisterTimer(string id)
    {
        timerDict.Remove(id);
    }

    public TimerInfo CheckTimer(string id)
    {
        timerDict.TryGetValue(id, out TimerInfo info);

        return info;
    }

    private readonly List<TimerInfo> infoList = new List<TimerInfo>();
    private List<TimerInfo> finishList = new List<TimerInfo>();
    public void ComputeTimer(float time)
    {
        infoList.Clear();

        foreach (var pair in timerDict)
        {
            TimerInfo info = pair.Value;

            info.countdown -= time;

            // Times at or below zero expire on the first call; for example, 0.5 with steps of 0.3
            // becomes 0.2 and then -0.1, so it fires on the second call.
            if (info.countdown <= 0) infoList.Add(info);
        }

        if (infoList.Count > 0)
        {
            finishList.Clear();
            
            foreach (TimerInfo info in infoList)
            {
                // Timers are removed before callbacks run, so a callback can re-register its own
                // id as a fresh timer.
                timerDict.Remove(info.id);
                finishList.Add(info);
            }

            foreach (TimerInfo info in finishList)
            {
                info.timer?.Invoke();
            }

            // Raised only when something expired, with the number of timers still pending.
            OnTimer?.Invoke(timerDict.Count);
        }
    }
}
