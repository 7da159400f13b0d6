/*
 * Timer measures seconds since its construction on Time.time, which is scaled game time, so a time
 * scale of 0 halts it.
 */
using UnityEngine;

namespace Platform.Utility
{
    public class Timer
    {
        private float start;
        private float duration;

        public Timer() : this(0f)
        {
        }

        public Timer(float seconds)
        {
            start = Time.time;
            duration = seconds;
        }

        public bool IsEnded()
        {
            return Time.time >= start + duration;
        }

        public float GetCompletePercent()
        {
            // A zero or negative duration reports complete, 1.
            return duration > 0 ? Mathf.Clamp((Time.time - start) / duration, 0f, 1f) : 1f;
        }
    }
}
