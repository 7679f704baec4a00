/*
 * Runs a grating item: a draggable grater object reports each completed stage, and this controller
 * steps through a list of stage visuals before showing a final stage. Init hides every stage and
 * subscribes to the grater's event. Each event calls NextStage, which shows the next visual until
 * the index passes the end of the list. After that, the final stage shows, and two seconds later
 * Complete unsubscribes, calls Finish and destroys the item.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Gameplay;

public class GrateItemController : PrepareItemController
{
	private int _stageIndex;

	[SerializeField]
	private GameObject _grater;
	[SerializeField]
	private GraterObjectController _grateObject;
	[SerializeField]
	private List<GameObject> _grateStages;
	[SerializeField]
	private GameObject _finalStage;
	private bool _completed;

	public override void Init()
	{				
		foreach (var stage in _grateStages)
		{
			stage.gameObject.SetActive(false);
		}
		_finalStage.gameObject.SetActive(false);
		_grater.gameObject.SetActive(true);
		_grateObject.gameObject.SetActive(true);
				
		_grateObject.Init();
		_grateObject.OnStageComplete += OnGrateStageComplete;
	}

	private void OnGrateStageComplete()
	{
		NextStage();
	}

	/// <summary>
	/// _stageIndex starts at zero and grows by one per call. Example: with three stage objects,
	/// events one to three show stages 0 to 2, and the fourth event, at index 3, completes the
	/// item.
	/// </summary>
	private void NextStage()
	{
		if(_stageIndex >= _grateStages.Count ){
			_completed = true;
			foreach (var stage in _grateStages)
			{
				stage.gameObject.SetActive(false);
			}
			_finalStage.SetActive(true);
			_grater.gameObject.SetActive(false);
			_grateObject.gameObject.SetActive(false);

			GameplayBase.Instance.LockTutorialTimer();
			// The tutorial timer is locked first. Complete then runs two seconds later, leaving
			// the final stage on screen in the meantime.
			LeanTween.delayedCall(2, Complete);
		}
		else
		{
			foreach (var stage in _grateStages)
			{
				stage.gameObject.SetActive(false);
			}
			_grateStages[_stageIndex].gameObject.SetActive(true);
		}

		_stageIndex++;
	}

	protected override void Complete()
	{
		// Unsubscribing before Destroy stops the grater's event from keeping a handler that points
		// at a destroyed object.
		_grateObject.OnStageComplete -= OnGrateStageComplete;

        Finish();
        Destroy(gameObject);
	}

	public GameObject GetFinalStage()
	{
		return _finalStage;
	}
}
