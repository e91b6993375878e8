/*
 * Implements ILogService by passing each message to Unity's Debug log at the matching severity.
 */
using UnityEngine;

public class UnityLogService : ILogService
{
    public void LogInfo(string message)
    {
        Debug.Log(message);
    }

    public void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public void LogError(string message)
    {
        Debug.LogError(message);
    }
}
