/*
 * Helpers for exact key chords, time scale, text lines and bounds-checked array reads, plus a
 * one-shot callback run after a delay by a throwaway GameObject.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public static class Utils
{
    public static bool GetKeyDown(KeyCode key, bool shift = false, bool ctrl = false, bool alt = false)
    {
        // Each modifier must match exactly: with Ctrl held, GetKeyDown(KeyCode.F1) is false
        // because ctrl defaults to false.
        return Input.GetKeyDown(key)
            && shift == (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            && ctrl == (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            && alt == (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt));
    }

    public static void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
    }

    public static void AppendLine(StringBuilder sb, string line)
    {
        sb.AppendLine(line);
    }

    public static T GetArrayElement<T>(this T[] array, int index, bool assert)
    {
        // Out of range gives default(T), logging only when assert is set; a null array throws on
        // Length.
        if (index >= 0 && index < array.Length)
        {
            return array[index];
        }
        if (assert)
        {
            Debug.LogError("Index " + index + " out of range of " + typeof(T).Name + "[" + array.Length + "]");
        }
        return default(T);
    }
}

public static class UIUtils
{
    public static void SetTimeout(Action action, int ms)
    {
        // Each call makes its own GameObject, which destroys itself after the action; ms 1500
        // waits 1.5 seconds of scaled time.
        Runner runner = new GameObject("Timeout").AddComponent<Runner>();
        runner.StartCoroutine(runner.Run(action, ms / 1000f));
    }

    private class Runner : MonoBehaviour
    {
        internal IEnumerator Run(Action action, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            action();
            Destroy(gameObject);
        }
    }
}
