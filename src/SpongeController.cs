/*
 * Runs the sponge tool that clears bubbles during washing. Activate shows the sponge, resets the
 * counter and sets the threshold to the current washable's big bubble count only. While the sponge
 * is dragged, each entry into a bubble-tagged collider plays the wash sound. A bubble is hidden
 * and counted only once its own hover time has run out. At the threshold, the sponge returns to
 * its start and hides, the washable moves to the washer and gameplay finishes the object.
 */
using UnityEngine;
using System.Collections;
public class SpongeController : InteractableObjectController
{


    [SerializeField] private string[] _bubblesTags;
    [SerializeField] private bool _activateAllBubbles = false;
    [SerializeField] private WashableController _washableTarget;
    [SerializeField] private string _goodSoundId;
    [SerializeField] private string _badSoundId;
    [SerializeField] private string _id;
    /// <summary>
    /// The default of 15 applies only when no current washable exists at Activate.
    /// </summary>
    [SerializeField] private int _bubblesTreshold = 15;

    private bool _isTouched;
    private bool _isDone = false;
    private int _activatedBubble;

    public override string Id
    {
        get { return _id; }
    }

    protected override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
    }

    public override void Activate(string stepId)
    {
        base.Activate(stepId);
        gameObject.SetActive(true);
        _activatedBubble = 0;
        _washableTarget = WashableController.Current;
        if (_washableTarget != null)
        {
             _bubblesTreshold = _washableTarget.BigBubbles;
        }

    }

    public override void Deactivate()
    {
        base.Deactivate();
        gameObject.SetActive(false);

        _isDone = false;
        _isTouched = false;

    }

    public override void OnTouchStarted(Vector2 position)
    {

        if(IsReserved)
        {
            return;
        }

        // A reserved sponge ignores further touch starts.
        IsReserved = true;

        SoundManager.Instance.PlaySound(IsLocked ? _badSoundId : _goodSoundId);

        _isTouched = true;

        spriteRenderer.sortingLayerName = "ActiveObjects";

        AnalyticsManager.Instance.LogEvent("washing", "select_object_successfully", Id);

        PauseTutorial();
    }

    public override void OnTouchFinished()
    {

        // The loop sound stops before the guards, so it stops even when the release is otherwise
        // ignored.
        SoundManager.Instance.StopLoop();

        if(IsReserved)
        {
            return ;
        }

        if (IsLocked)
        {
            return;
        }
        
        if (_isTouched)
        {
            if(!_isDone)
            {
                StartCoroutine(MoveToPosition(startPosition, true));
            }
            _isTouched = false;

           
        }
         
        ContinueTutorial();
    }

    public override void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (IsLocked || !_isTouched)
        {
            return;
        }

        transformCached.position = Vector3.MoveTowards(transformCached.position, currentPosition, _dragSpeed * Time.deltaTime);
    }

    public override void OnHold(Vector2 position)
    {
        if (IsLocked || !_isTouched)
        {
            return;
        }

        transformCached.position = Vector3.MoveTowards(transformCached.position, position, _dragSpeed * Time.deltaTime);

    }

    /// <summary>
    /// Counts one removed bubble. For example, with 8 big bubbles, the eighth removal returns the
    /// sponge and moves the washable to the washer.
    /// </summary>
    private void RemoveBubble()
    {
        _activatedBubble++;

        if (_activatedBubble >= _bubblesTreshold)
        {
            // Stops further counting and dragging while the sponge returns.
            _isTouched = false;

            StartCoroutine(MoveToStartPositionAndHide());

            WashableController.Current.MoveToWasher();

            Core.Gameplay.GameplayBase.Instance.FinishObject(this);
        }
    }

    private IEnumerator MoveToStartPositionAndHide()
    {
        yield return (StartCoroutine(MoveToPosition(startPosition, true)));

        gameObject.SetActive(false);
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        foreach (var tag in _bubblesTags)
        {
            if (_isTouched && collider.gameObject.CompareTag(tag))
            {
                SoundManager.Instance.PlayWashSFX("wash");
                SoapBubbleController bubble = collider.gameObject.GetComponent<SoapBubbleController>();
                // This is read only when the sponge enters a bubble, so a bubble whose timer runs
                // out while the sponge rests on it is removed only on a later entry.
                if (bubble.CanBeRemoved)
                {
                    bubble.Hide();
                    RemoveBubble();
                }
                
            }
        }
    }
}
