using System;
using UnityEngine;

/// <summary>
/// Log lines of the cloud client classes.
/// </summary>
public static class CloudLog
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(Exception exception)
    {
        Debug.LogError(exception.ToString());
    }
}
