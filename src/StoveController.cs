/*
 * Animates baking a tray in the oven. Bake opens the door, moves the tray to the bake point, shows
 * the baking state, closes the door and starts the shared in-game timer for three seconds. When
 * the timer ends, Complete opens the door, shows the ready state, moves the tray back to where it
 * started, closes the door and calls the stored callback. The tray, its start position and the
 * callback are kept in fields between the two coroutines, so one bake should finish before the
 * next begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class StoveController : MonoBehaviour
{
	[SerializeField]
	private GameObject _openedDoor;
	[SerializeField]
	private GameObject _closedDoor;
	[SerializeField]
	private GameObject _bakePoint;
	[SerializeField]
	private GameObject _piePoint;
	private Action _bakeCompleteCallback;

	private BakingTrayController _bakingTrayController;
	private Vector3 _trayStartPosition;

	public void OpenDoor(float timeOut)
	{
		// Even with a timeout of 0, the door changes inside a LeanTween delayed call rather than
		// during this method call.
		LeanTween.delayedCall(timeOut, () =>
		{
			_openedDoor.SetActive(true);
			_closedDoor.SetActive(false);
		});
	}

	public void CloseDoor(float timeOut)
	{
		LeanTween.delayedCall(timeOut, () =>
		{
			_openedDoor.SetActive(false);
			_closedDoor.SetActive(true);
		});
	}

	public void InsertCakeAndBake(BakingTrayController bakingTrayController, Action completeCallback)
	{
		StartCoroutine(Bake(bakingTrayController, completeCallback));
	}

	private IEnumerator Bake(BakingTrayController bakingTrayController, Action completeCallback)
	{
		_bakeCompleteCallback = completeCallback;
		_bakingTrayController = bakingTrayController;
		_trayStartPosition = _bakingTrayController.transform.position;
		OpenDoor(0f);

		var doorRenderer = _closedDoor.GetComponent<SpriteRenderer>();
		// For the bake, the closed door moves to the InteractableObjects layer at order 8.
		// Complete puts it back on Background at order 2.
		doorRenderer.sortingOrder = 8;
		doorRenderer.sortingLayerName = "InteractableObjects";

		yield return StartCoroutine(_bakingTrayController.MoveToPosition(_bakePoint.transform.position, 2f));

		_bakingTrayController.ShowBaking(_piePoint.transform.position);
		// A realtime wait, so this one-second pause ignores Time.timeScale.
		yield return new WaitForSecondsRealtime(1f);

		CloseDoor(0f);

		// The bake length comes from the timer, not from a wait in this coroutine. CompleteBaking
		// runs only if the timer is neither cancelled nor restarted, because both drop this
		// callback.
		IngameTimerController.Instance.Show(3f, CompleteBaking);
	}

	private void CompleteBaking()
	{
		StartCoroutine(Complete());
	}

	private IEnumerator Complete()
	{
		OpenDoor(0f);
		_bakingTrayController.ShowReady();

		yield return StartCoroutine(_bakingTrayController.MoveToPosition(_trayStartPosition, 2f));

		var doorRenderer = _closedDoor.GetComponent<SpriteRenderer>();
		doorRenderer.sortingOrder = 2;
		doorRenderer.sortingLayerName = "Background";

		CloseDoor(0f);

		if (_bakeCompleteCallback != null)
		{
			_bakeCompleteCallback.Invoke();
		}
	}
}
