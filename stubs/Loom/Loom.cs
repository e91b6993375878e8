// Stand-in for the Loom threading helper: RunAsync runs work on a thread-pool thread; QueueOnMainThread hands actions to the frame loop, which a hidden "Loom" object runs on its Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class Loom : MonoBehaviour
{
    private struct Item { public Action action; public float due; }

    private static Loom sCurrent;
    private static Thread sMainThread;
    private static readonly ConcurrentQueue<Item> sQueue = new ConcurrentQueue<Item>();
    private readonly List<KeyValuePair<float, Action>> mDelayed = new List<KeyValuePair<float, Action>>();

    /// <summary>Makes the hidden runner when called on the frame loop's thread (or before any frame ran).</summary>
    private static void Initialize()
    {
        if (sCurrent != null) return;
        if (sMainThread != null && Thread.CurrentThread != sMainThread) return;
        sMainThread = Thread.CurrentThread;
        var go = new GameObject("Loom");
        DontDestroyOnLoad(go);
        sCurrent = go.AddComponent<Loom>();
    }

    /// <summary>Runs the action on the main thread on a coming frame (after `time` seconds of game time). Safe from any thread.</summary>
    public static void QueueOnMainThread(Action action) => QueueOnMainThread(action, 0f);

    public static void QueueOnMainThread(Action action, float time)
    {
        if (action == null) return;
        Initialize();
        sQueue.Enqueue(new Item { action = action, due = Time.time + time });
    }

    /// <summary>Runs the action on a thread-pool thread.</summary>
    public static Thread RunAsync(Action a)
    {
        Initialize();
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); } // an escaping exception would end the process
        });
        return null; // as the original Loom does
    }

    private void Update()
    {
        sMainThread = Thread.CurrentThread;
        while (sQueue.TryDequeue(out var item))
            mDelayed.Add(new KeyValuePair<float, Action>(item.due, item.action));
        if (mDelayed.Count == 0) return;
        var due = mDelayed.FindAll(p => p.Key <= Time.time);
        mDelayed.RemoveAll(p => p.Key <= Time.time);
        foreach (var p in due) p.Value();
    }

    private void OnDestroy()
    {
        if (sCurrent != this) return;
        sCurrent = null;
        sMainThread = null; // the next caller (e.g. the next test's thread) makes a new runner
        while (sQueue.TryDequeue(out _)) { } // StandIn.Reset ends the world: queued work goes with it
    }
}
