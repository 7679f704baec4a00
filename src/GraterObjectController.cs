/*
 * Draggable grater object. While it is held and its trigger overlaps the configured grater, drag
 * distance builds up, and each time that distance reaches a threshold a stage completes.
 * Completing a stage moves the sprite through a sequence and raises OnStageComplete. Touch and
 * drag callbacks drive movement, trigger enter and exit set the overlap flag, and releasing the
 * touch sends the object back to its start position and stops the looping sound.
 */
using UnityEngine;

public class GraterObjectController : InteractableObjectController, IInputHandler
{
	public event System.Action OnStageComplete;

	private bool _soundActivated;
	private bool _needToPlaySound;
	private bool _isAboveTarget;
	private bool _isTouched;
	/// <summary>
	/// Drag distance that builds up only while the object is above the grater; it resets to zero
	/// after each completed stage.
	/// </summary>
	private float _currentDistance;
	private int _stageIndex;

	[SerializeField]
	private GameObject _grater;
	[SerializeField]
	private AudioClip _graterSound;
	[SerializeField]
	private Sprite[] _grateStages;
	[SerializeField]
	private string _id;
	[SerializeField]
	private float _distanceToCompleteStage = 10f;

	public override string Id
	{
		get
		{
			return _id;
		}
	}

	public void Init()
	{
		// Stores the position that OnTouchFinished returns to and restarts the sprite sequence, so
		// Init should run before the first drag.
		_startPosition = transform.position;
		_stageIndex = 0;

		Activate();

		TutorialController.SetTutorialObject(this);
    }

	public void OnTouchStarted(Vector2 position)
	{
		_isTouched = true;
	}

	public void OnTouchFinished()
	{
		if (_isTouched)
		{
			_isTouched = false;
			if (gameObject.activeInHierarchy)
            {
				// Unity cannot start a coroutine on an inactive object, hence the hierarchy check.
				StartCoroutine(MoveToPosition(_startPosition, false));
            }
			_soundActivated = false;
			SoundManager.Instance.CancelLoop();
		}
	}

	public void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
	{
		if (!_isTouched)
		{
			return;
		}

		transform.position = currentPosition;

		if (_isAboveTarget)
		{
			if (!_soundActivated)
			{
				_soundActivated = true;
				SoundManager.Instance.PlayLoop(_graterSound);
			}

			_currentDistance += (currentPosition - previousPosition).magnitude;

			// Example: with the default threshold of 10, moves of 4, 4 and 3 units complete a
			// stage on the third move. The leftover 1 unit is dropped, not carried over to the
			// next stage.
			if (_currentDistance >= _distanceToCompleteStage)
			{
				CompleteStage();
				_currentDistance = 0;
			}
		}
		else
		{
			_soundActivated = false;
			SoundManager.Instance.CancelLoop();
		}
	}


	private void CompleteStage()
	{
		// Once every sprite has been shown, later stages still raise OnStageComplete but leave the
		// sprite unchanged.
		if (_grateStages != null && _stageIndex < _grateStages.Length)
		{
			spriteRenderer.sprite = _grateStages[_stageIndex];
			_stageIndex++;
		}

		// The loop sound stops after the last sprite. Because _soundActivated is cleared, the next
		// drag above the target starts the sound again.
		if (_stageIndex >= _grateStages.Length)
		{
			_soundActivated = false;
            SoundManager.Instance.CancelLoop();
        }

        if (OnStageComplete != null)
        {
            OnStageComplete();
        }
	}

	public void OnHold(Vector2 position)
	{
	}

    /// <summary>
    /// Only the configured grater object counts as the target; other colliders are ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject == _grater)
        {
            _isAboveTarget = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject == _grater)
        {
            _isAboveTarget = false;
        }
    }

	public override Sprite GetTipSprite()
	{
		return spriteRenderer.sprite;
	}

	public Vector3 GetGraterPosition()
	{
		return _grater.transform.position;
	}
}
