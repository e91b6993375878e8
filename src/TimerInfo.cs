/*
 * One pending countdown: its id, remaining and starting time, and callback.
 */
using System;

public class TimerInfo
{
    public string id;
    public float countdown;
    public float totalTime;
    public Action timer;
}
