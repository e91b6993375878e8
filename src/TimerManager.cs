/*
 * Schedules callback timers. NewTimer takes a pooled or new Timer, configures it and returns an
 * increasing integer id. New timers wait in a pending dictionary until LateUpdate moves them into
 * the active one, so Update never adds entries while it runs. Each Update advances the active
 * timers by the frame delta and returns those no longer running to the pool. Init must run before
 * any other call, because it creates the collections.
 */
using System;
using System.Collections.Generic;
using Jaldalia;


public class TimerManager : SingletonMonoBehaviour<TimerManager>
{
    private Dictionary<int, Timer> m_timerDict;
    private Queue<Timer> m_timerQueue;
    /// <summary>
    /// Ids start at 0 and grow by one per timer; Init resets the counter to 0.
    /// </summary>
    private int NextID = 0;
    private Dictionary<int, Timer> m_waitToAddTimerDict;

    public void Init(int size)
    {
        NextID = 0;
        m_waitToAddTimerDict = new Dictionary<int, Timer>();
        m_timerDict = new Dictionary<int, Timer>();
        m_timerQueue = new Queue<Timer>(size);
        for (int i = 0; i < size; i++)
        {
            Timer value = new Timer();
            value.Reset();
            m_timerQueue.Enqueue(value);
        }
    }

    public int NewTimer(float repeatRate, float endTime, bool dependOnTimeModel, Action callback)
    {
        Timer timer;
        if (m_timerQueue.Count > 0)
        {
            timer = m_timerQueue.Dequeue();
        }
        else
        {
            timer = new Timer();
        }
        timer.InitTimer(repeatRate, endTime,dependOnTimeModel, callback);
        int id = NextID++;
        // A timer created during a frame first ticks in the Update that follows the next
        // LateUpdate.
        m_waitToAddTimerDict.Add(id, timer);
        return id;
    }

    public void RemoveTimer(int id)
    {
        // Removing from both dictionaries cancels a timer whether it is active or still pending.
        // The Timer is not returned to the pool here.
        m_timerDict.Remove(id);
        m_waitToAddTimerDict.Remove(id);
    }

    public void ResetTimer(int id)
    {
        Timer value;
        if (m_timerDict.TryGetValue(id, out value))
        {
            value.Reset();
        }
    }

    private void Update()
    {
        if (m_timerDict.Count > 0)
        {
            using (ListPool<int>.Block(out var list))
            using (ListPool<int>.Block(out var keys))
            {
                // The keys are copied first, and each key is looked up again, so the dictionary
                // can change during the loop without breaking enumeration.
                keys.AddRange(m_timerDict.Keys);
                foreach (var key in keys)
                {
                    Timer timer;
                    if (!m_timerDict.TryGetValue(key, out timer))
                    {
                        continue;
                    }
                    timer.Update(UnityEngine.Time.deltaTime);
                    if (!timer.IsRunning)
                    {
                        list.Add(key);
                    }
                }
                foreach (var temp in list)
                {
                    Timer timer;
                    if (m_timerDict.TryGetValue(temp, out timer))
                    {
                        m_timerQueue.Enqueue(timer);
                        m_timerDict.Remove(temp);
                    }
                }
            }
        }
    }

    private void LateUpdate()
    {
        if (m_waitToAddTimerDict.Count > 0)
        {
            foreach (var item in m_waitToAddTimerDict)
            {
                m_timerDict.Add(item.Key, item.Value);
            }
            m_waitToAddTimerDict.Clear();
        }
    }
}
