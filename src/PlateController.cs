/*
 * Plate that the player drags to the animal once it holds porridge; Fill shows the porridge and
 * marks it filled, which touch start requires. Touch start reserves the plate and moves it to the
 * active sorting layer, and drag and hold pull it toward the finger at a limited speed. On release
 * the plate returns to its start position, or, if it is above the animal, it hides, the animal's
 * finish animation plays and the object is reported finished. Spoons entering its trigger are told
 * they are above the plate.
 */
using UnityEngine;

public class PlateController : InteractableObjectController
{
    public static PlateController _instance;

    private bool _isTouched;
    private bool _filled;
    private bool _isAboveAnimal;
    [SerializeField]
    private GameObject _porridge;


    [SerializeField]
    private string _id;

    public static PlateController Instance
    {
        get
        {
            return _instance;
        }
    }

    public void Fill()
    {
        _porridge.SetActive(true);
        _filled = true;
    }

    /// <summary>
    /// Идентификатор
    /// </summary>
    public override string Id
    {
        get
        {
            return _id;
        }
    }

    protected override void Init()
    {
        base.Init();
        // Instance is assigned here, so it stays null until Init runs.
        _instance = this;
        var animal = FeedPlayerProgress.Instance.GetAnimal(FeedGameplayContext.Instance.AnimalId);
        if (animal != null)
        {
            _porridge.GetComponent<SpriteRenderer>().color = animal.GetPorridgeColor();
        }

        // Disabling the component stops only its per-frame Unity callbacks; Unity still sends
        // trigger messages to disabled components.
        enabled = false;
    }

    public void SetAboveAnimal(bool state)
    {
        _isAboveAnimal = state;
    }

    public override void OnTouchStarted(Vector2 position)
    {
        if(IsLocked || !_filled)
        { 
            return;
        }

        // IsReserved stops a second touch from taking the plate while it is being held.
        if (IsReserved)
        {
            return;
        }

        IsReserved = true;

        _isTouched = true;
        spriteRenderer.sortingLayerName = "ActiveObjects";
        MoveSpritesToLayer("ActiveObjects");
    }

    public override void OnTouchFinished()
    {
        if (_isTouched)
        {
            // The plate returns to startPosition unless it is released over the animal. The
            // over-animal flag is set through SetAboveAnimal.
            if (!_isAboveAnimal || !_filled)
            {
                StartCoroutine(MoveToPosition(startPosition, true));
            }
            else
            {
                // The plate is hidden before the finish is reported, so it is already off screen
                // while the finish animation plays.
                gameObject.SetActive(false);

                AnalyticsManager.Instance.LogEvent("feeding", "give_plate");
                AnimalController.Instance.PlayFinishAnimation();

                Core.Gameplay.GameplayBase.Instance.FinishObject(this);
            }
            _isTouched = false;
        }
    }

    public override void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (IsLocked)
        {
            return;
        }
        if (!_isTouched)
        {
            return;
        }

        // MoveTowards limits each frame's step to _dragSpeed times deltaTime, so the plate trails
        // the finger instead of jumping. Example: a speed of 10 at 0.02 s per frame moves it at
        // most 0.2 units.
        transformCached.position = Vector3.MoveTowards(transformCached.position, currentPosition, _dragSpeed * Time.deltaTime);
    }

    public override void OnHold(Vector2 position)
    {
        if (IsLocked)
        {
            return;
        }
        if (!_isTouched)
        {
            return;
        }

        transformCached.position = Vector3.MoveTowards(transformCached.position, position, _dragSpeed * Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Any object tagged Spoon is expected to carry a SpoonController.
        if (collider.gameObject.CompareTag("Spoon"))
        {
            var spoon = collider.gameObject.GetComponent<SpoonController>();
            spoon.SetAbovePlate(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Spoon"))
        {
            var spoon = collider.gameObject.GetComponent<SpoonController>();
            spoon.SetAbovePlate(false);
        }
    }
}
