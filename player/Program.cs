// The start: does Unity's part for this game on the stand-in engine (stubs/) and no more.
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Creates the start object with GameStart and plays frames of 1/30 s until stopped
    /// (Ctrl+C), or for the number of frames given as the first argument.
    /// </summary>
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : -1;
        bool stop = false;
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };
        new GameObject("GameStart").AddComponent<GameStart>();
        for (int i = 0; !stop && i != frames; i++)
        {
            StandIn.Frame(1f / 30);
            Thread.Sleep(33);
        }
        StandIn.Reset();
        return 0;
    }
}
