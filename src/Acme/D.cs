/*
 * Each helper turns all its arguments into one string with string.Join, so null items come out as
 * empty text, and sends it to Unity's Debug log at info, warning or error level.
 */
using UnityEngine;

// The framework's logger: the values joined by spaces.
public static class D
{
    public static void Log(params object[] values)
    {
        Debug.Log(string.Join(" ", values));
    }

    public static void Warning(params object[] values)
    {
        Debug.LogWarning(string.Join(" ", values));
    }

    public static void Error(params object[] values)
    {
        Debug.LogError(string.Join(" ", values));
    }
}
