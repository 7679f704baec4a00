/*
 * Keeps named countdown deadlines as date strings in PlayerPrefs under "Timer_" plus the name, and
 * caches parsed values in a static dictionary shared by all callers. AddTimerFromNow writes a
 * deadline and drops its cached entry so the next read parses it again. RemoveTimer drops both the
 * cache entry and the saved key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Gameplay
{
    public class Timer
    {        
        private static readonly Dictionary<string, DateTime> _cachedTimers = new Dictionary<string, DateTime>();

        private static DateTime GetTimer(string timerName)
        {
            if (_cachedTimers.ContainsKey(timerName))
            {
                return _cachedTimers[timerName];
            }

            // A name with nothing saved gets the current time as its deadline, and that value is
            // cached but not saved, so its remaining time is about zero and then grows more
            // negative.
            string time = PlayerPrefs.GetString(timerName, DateTime.Now.ToString());
            _cachedTimers.Add(timerName, DateTime.Parse(time));

            return _cachedTimers[timerName];
        }

        public static void AddTimerFromNow(string timerName, int sec)
        {
            DateTime dateTime = DateTime.Now.AddSeconds(sec);
            PlayerPrefs.SetString("Timer_" + timerName, dateTime.ToString());

            if (_cachedTimers.ContainsKey("Timer_" + timerName))
            {
                _cachedTimers.Remove("Timer_" + timerName);
            }
        }

        public static void RemoveTimer(string timerName)
        {
            if (_cachedTimers.ContainsKey("Timer_" + timerName))
            {
                _cachedTimers.Remove("Timer_" + timerName);
            }
            PlayerPrefs.DeleteKey("Timer_" + timerName);  
        }

        /// <summary>
        /// For example, after AddTimerFromNow("egg", 90), TimeRemains("egg") is about 90 seconds
        /// and turns negative once the deadline passes.
        /// </summary>
        public static TimeSpan TimeRemains(string timerName)
        {
            DateTime endDate = GetTimer("Timer_" + timerName);
            return endDate - DateTime.Now;
        }
    }
}
