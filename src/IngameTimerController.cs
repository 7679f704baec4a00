/*
 * Shared on-screen countdown. Show activates the timer and runs a coroutine that fills the face
 * and turns the arrow through one full turn over the given seconds, then hides the timer and calls
 * the callback. Only one countdown runs at a time, because Show stops any earlier one. Cancel
 * stops the countdown without calling the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class IngameTimerController : MonoBehaviour
{
    private static IngameTimerController _instance;
    private Coroutine _countDownCoroutine;

    [SerializeField]
    private Image _timerFace;

    [SerializeField]
    private RawImage _timerArrow;

    public static IngameTimerController Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        // The timer starts hidden, but Awake still registers the instance, so Show can activate it
        // later.
        gameObject.SetActive(false);
    }

    public void Show(float timerValue, Action callback)
    {
        gameObject.SetActive(true);
        // Restarting drops the earlier countdown together with its callback, which then never
        // runs.
        if (_countDownCoroutine != null)
        {
            StopCoroutine(_countDownCoroutine);
        }
        _countDownCoroutine = StartCoroutine(CountDown(timerValue, callback));
    }

    public void Cancel()
    {
        if (_countDownCoroutine != null)
        {
            StopCoroutine(_countDownCoroutine);
            _countDownCoroutine = null;
        }
        gameObject.SetActive(false);
    }

    private IEnumerator CountDown(float timerValue, Action callback)
    {
        float timer = 0;
        float completeRatio = 1;
        while (timer < timerValue)
        {
            timer += Time.deltaTime;
            // Clamping keeps the ratio at no more than 1, so the last frame draws a full face.
            // Example: timerValue 3 and timer 1.5 give a ratio of 0.5, a half-filled face and the
            // arrow at -180 degrees. A timerValue of 0 skips the loop and calls back at once.
            timer = Mathf.Min(timer, timerValue);
            completeRatio = timer / timerValue;

            _timerFace.fillAmount = completeRatio;
            // The negative angle turns the arrow clockwise as time passes.
            _timerArrow.transform.rotation = Quaternion.Euler(0, 0, -360 * completeRatio);
            yield return null;
        }

        gameObject.SetActive(false);

        if (callback != null)
        {
            callback();
        }
    }
}
