/*
 * Shows a countdown for a named timer. Activate turns the object on and starts a coroutine that
 * polls Timer.TimeRemains every frame and writes the result as mm:ss. When the time runs out, the
 * object hides itself and notifies the listener, which may be null.
 */
using System;
using System.Collections;
using Core.Gameplay;
using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{
    [SerializeField] private Text _timerText;
    private ITimerListener _listener;

    public void Activate(string timerName, ITimerListener listener)
    {
        gameObject.SetActive(true);
        _listener = listener;
        StartCoroutine(UpdateTimer(timerName));
    }

    private IEnumerator UpdateTimer(string timerName)
    {
        TimeSpan remaining = Timer.TimeRemains(timerName);
        // A timer that has already expired hides the object and notifies the listener straight
        // away, without showing any text.
        if (remaining.TotalSeconds <= 0)
        {
            gameObject.SetActive(false);
            if (_listener != null) _listener.OnTimerFinished();
            yield break;
        }
        while (remaining.TotalSeconds > 0)
        {
            remaining = Timer.TimeRemains(timerName);
            // Seconds are shown rounded up and capped at 59, so 4.3 s remaining reads 00:05. Only
            // the Minutes component is shown, so any hours are dropped from the display.
            _timerText.text = string.Format("{0:D2}:{1:D2}", remaining.Minutes, Mathf.Min(remaining.Seconds+1, 59));
            yield return null;
        }

        gameObject.SetActive(false);
        if (_listener != null) _listener.OnTimerFinished();
    }
}
