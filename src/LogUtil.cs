/*
 * Sends an error message to Unity's console as an error.
 */
using UnityEngine;

public static class LogUtil
{
    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
