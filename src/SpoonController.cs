/*
 * Drives the spoon in the feeding scene: the player drags it into the pan to take porridge, then
 * over the plate to drop the porridge there. OnTouchStarted reserves the spoon, and SetUnderPot
 * and SetAbovePlate record when the spoon is over the pan or the plate. OnTouchFinished either
 * sends the spoon back to its start or runs MoveToPlatePosition. That coroutine fills the plate,
 * empties the spoon, reports the spoon as finished to the gameplay, and then hides the
 * spoon. The filled property keeps the porridge sprite, the pan and the analytics in step with
 * whether the spoon holds porridge.
 */
using UnityEngine;
using System.Collections;

public class SpoonController : InteractableObjectController
{
    private Vector2 _touchStartPosition = new Vector2();

    private bool _isTouched = false;

    private bool _isAbovePot = false;

    private bool _isAbovePlate = false;

    private bool _filled = false;

    [SerializeField] private GameObject _porridge = null;

    [SerializeField] private PlateController _plate = null;

    [SerializeField] private PanController _pan = null;

	[SerializeField]
	private string _id = null;

    public bool filled
    {
        get
        {
            return _filled;
        }

        set
        {
            // Analytics fire only on a real change, so setting the same value twice logs nothing.
            // The sprite and pan updates below still run every time.
            if (_filled != value)
            {
                if (value)
                {
                    AnalyticsManager.Instance.LogEvent("feeding", "take_porridge");
                }
                else
                {
                    AnalyticsManager.Instance.LogEvent("feeding", "put_porridge_in_plate");
                }
            }

            _filled = value;
            _porridge.SetActive(_filled);
            // The pan is hidden both when the spoon is filled and when it is emptied.
            _pan.Hide();
        }
    }

    private void TutorialSecondStage()
    {
        ProcessTutorial("step_2");
    }

	public override string Id
	{
		get {
			return _id;
		}
	}

	protected override void Init()
    {
        base.Init();

        // The porridge object is switched on only while its colour is taken from the current
        // animal's progress. It is off again when Init ends, so the spoon starts empty.
        _porridge.SetActive(true);

        AnimalProgress currentAnimal = FeedPlayerProgress.Instance.GetAnimal(FeedGameplayContext.Instance.AnimalId);

        if (currentAnimal != null)
        {
            _porridge.GetComponent<SpriteRenderer>().color = currentAnimal.GetPorridgeColor();
        }

        _porridge.SetActive(false);
    }

    public void SetUnderPot(bool state)
    {
        // Filling happens only while the player holds an empty spoon. If the spoon is already full
        // or not touched, the call is ignored and the pot state is not stored either.
        if (!this.filled && _isTouched)
        {
            _isAbovePot = state;

            this.filled = true;

            SoundManager.Instance.PlaySound("takeKasha", false, false, false, 1.0f);
            MoveSpritesToLayer("ActiveObjects");
        }
    }

    public void SetAbovePlate(bool state)
    {
        // A full spoon accepts any plate state, but an empty spoon can only clear the flag, so it
        // is never marked as above the plate while empty.
        if (this.filled)
        {
            _isAbovePlate = state;
        }
        else
        {
            if (!state) _isAbovePlate = state;
        }
    }

    public override void OnTouchStarted(Vector2 position)
    {
        // Once reserved, further touch starts are ignored until IsReserved is cleared, which this
        // class does only at the end of MoveToPlatePosition.
        if (IsReserved)
        {
            return;
        }

        IsReserved = true;
        _isTouched = true;
        SoundManager.Instance.PlaySound("took_spoon", false, false, false, 1.0f);
        spriteRenderer.sortingLayerName = "ActiveObjects";
        MoveSpritesToLayer("ActiveObjects");
        AnalyticsManager.Instance.LogEvent("feeding", "take_spoon");
    }

    public override void OnTouchFinished()
    {
        if (_isTouched)
        {
            // An empty spoon, or a full one dropped away from the plate, goes back to its start
            // position; a full one keeps its porridge.
            if (!filled)
            {
                StartCoroutine(MoveToPosition(startPosition, true));
            }
            else
            {
                if (_isAbovePlate)
                {
                    SoundManager.Instance.PlaySound("putKasha", false, false, false, 1.0f);
                    StartCoroutine(MoveToPlatePosition());
                }
                else
                {
                    StartCoroutine(MoveToPosition(startPosition, true));
                }
            }
            _isTouched = false;
        }
    }

    public IEnumerator MoveToPlatePosition()
    {
        // IsLocked makes OnDrag and OnHold ignore input while the spoon flies to the plate and
        // back.
        IsLocked = true;
        // Exact vector equality ends this loop because MoveTowards lands exactly on the target
        // once the remaining distance fits in one step.
        while (transformCached.position != _plate.transform.position)
        {
            transformCached.position = Vector3.MoveTowards(transformCached.position, _plate.transform.position, _moveBackSpeed * Time.deltaTime);
            yield return null;
        }

        // The plate is filled before filled is cleared, so the porridge leaves the spoon in the
        // same frame it appears in the plate.
        _plate.Fill();
        this.filled = false;

        yield return StartCoroutine(MoveToPosition(startPosition, true));
        spriteRenderer.sortingLayerName = "InteractableObjects";
        MoveSpritesToLayer("InteractableObjects");
        // Only the spoon is finished here; the plate finishes when it reaches the animal.
        Core.Gameplay.GameplayBase.Instance.FinishObject(this);
        IsReserved = false;
        IsLocked = false;
        gameObject.SetActive(false);
    }

    public override void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (IsLocked) return;
        // MoveTowards limits movement to _dragSpeed units per second, so the spoon trails behind a
        // fast finger instead of jumping to it.
        transformCached.position = Vector3.MoveTowards(transformCached.position, currentPosition, _dragSpeed * Time.deltaTime);
    }

    public override void OnHold(Vector2 position)
    {
        if (IsLocked) return;
        transformCached.position = Vector3.MoveTowards(transformCached.position, position, _dragSpeed * Time.deltaTime);
    }
}
