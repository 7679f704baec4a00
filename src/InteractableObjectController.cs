/*
 * Base behaviour for draggable scene objects that take touch input and show tutorials. A static
 * reservation, shared by every subclass instance, lets one object at a time be handled. Each
 * object stays disabled with its collider off from Awake until Activate is called. Movement
 * coroutines glide the object with quadratic easing and hold IsLocked while they run; the
 * world-space ones release the reservation when done. Tutorials are spawned from a prefab and
 * shown once per key stored in PlayerPrefs, and the gameplay tutorial timer is locked or unlocked
 * as objects are reserved and released.
 */
using Core.Gameplay;
using System;
using System.Collections;
using UnityEngine;

public abstract class InteractableObjectController : MonoBehaviour, IInputHandler, ITutorialHandler
{
    public abstract string Id { get; }
    public event Action<string> OnObjectFinished;
    /// <summary>
    /// Shared by all subclasses: which instance holds the reservation, and whether any instance
    /// does.
    /// </summary>
    protected static InteractableObjectController CurrentObject;
    protected static bool Reserved = false;
    
    [Header("Настройка скорости перемещения")]
    [SerializeField] protected float _dragSpeed = 75f;
    [SerializeField] protected float _moveBackSpeed = 30f;

    protected Vector3 _startPosition;
    protected TutorialController _tutorialController;
    protected SpriteRenderer _spriteRenderer;

    protected string _originalLayer;
    protected string _stepId;

    protected Collider2D _collider;

    private bool _isLocked = false;
    private bool _isFinished = false;

    /// <summary>
    /// Clears the shared reservation without touching the tutorial timer, unlike the IsReserved
    /// setter.
    /// </summary>
    public static void Reset()
    {
        Reserved = false;
        CurrentObject = null;
    }
    
    [SerializeField] protected GameObject _tutorial;
    [SerializeField] private bool _showTutorialFistTime;
    private Transform _transformCached;
    private Sprite _originalSprite;

    /// <summary>
    /// Reads true only for objects other than the holder: after A sets it true, A reads false and B
    /// reads true. Setting true ends any running tutorial, locks the tutorial timer and makes this
    /// object the holder. Setting false unlocks the timer and clears the holder, whichever object
    /// sets it.
    /// </summary>
    protected virtual bool IsReserved
    {
        get
        {
            if (Reserved)
            {
                return CurrentObject != this;
            }
            return Reserved;
        }
        set
        {
            Reserved = value;
            if (value)
            {
                if(TutorialController.CurrentTutorial != null)
                {
                    TutorialController.CurrentTutorial.Finish();
                }
                GameplayBase.Instance.LockTutorialTimer();
            }
            else
            {
                GameplayBase.Instance.UnlockTutorialTimer();
            }
            if (!Reserved)
            {
                CurrentObject = null;
            }
            else
            {
                CurrentObject = this;
            }
        }
    }

    public bool IsLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
        }
    }

    public Vector3 startPosition
    {
        get
        {
            return _startPosition;
        }

        set
        {
            _startPosition = value;
        }
    }

    public Transform transformCached
    {
        get
        {
            return _transformCached;
        }

        set
        {
            _transformCached = value;
        }
    }

    public SpriteRenderer spriteRenderer
    {
        get
        {
            return _spriteRenderer;
        }

        set
        {
            _spriteRenderer = value;
        }
    }

    /// <summary>
    /// Collider and component start disabled so the object ignores input until Activate; Init runs
    /// last, so subclasses can re-enable themselves or set up their state.
    /// </summary>
    private void Awake()
    {
        _startPosition = transform.position;
        _transformCached = transform;
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _originalLayer = _spriteRenderer.sortingLayerName;
        if (_spriteRenderer != null)
        {
            _originalSprite = _spriteRenderer.sprite;
        }
        _collider = GetComponent<Collider2D>();
        _collider.enabled = false;
        enabled = false;
        Init();
    }

    public Sprite BubbleSprite { get; set; }

    public IEnumerator MoveToPosition(Vector3 position, bool restoreSprite = true)
    {
        // At zero distance the coroutine ends at once, leaving lock, reservation, layer and sprite
        // unchanged.
        var distance = (transformCached.position - position).magnitude;
        if (Mathf.Approximately(distance, 0))
        {
            yield break;
        }
        IsLocked = true;
        // Progress per second is speed over distance, so the trip takes distance/speed seconds: 6
        // units at the default 30 takes 0.2 s. The last step can push progress past 1, and
        // Vector3.Lerp clamps whatever value it receives to 0..1.
        var normalizedSpeed = _moveBackSpeed / distance;
        var normalizedPosition = 0.0f;
        var start = transformCached.position;
        while (normalizedPosition < 1)
        {
            normalizedPosition += normalizedSpeed * Time.smoothDeltaTime;
            transformCached.position = Easing(start, position, normalizedPosition);
            yield return null;
        }
        // On arrival the object returns to its original sorting layer. With restoreSprite its
        // children move back too and the original sprite is put back. The lock and reservation are
        // released after that.
        spriteRenderer.sortingLayerName = _originalLayer;
        if (restoreSprite)
        {
            MoveSpritesToLayer(_originalLayer);
            _spriteRenderer.sprite = _originalSprite;
        }
        IsLocked = false;
        IsReserved = false;
    }

    private Vector3 Easing(Vector3 from, Vector3 to, float normalizedPosition)
    {
        return Vector3.Lerp(from, to, Easings.QuadraticEaseInOut(normalizedPosition));
    }

    /// <summary>
    /// Same easing as the other overload, but with a caller-given speed and no layer or sprite
    /// restore.
    /// </summary>
    public IEnumerator MoveToPosition(Vector3 position, float speed)
    {
        var distance = (transformCached.position - position).magnitude;
        if (Mathf.Approximately(distance, 0))
        {
            yield break;
        }
        IsLocked = true;
        var normalizedSpeed = speed / distance;
        var normalizedPosition = 0.0f;
        var start = transformCached.position;
        while (normalizedPosition < 1)
        {
            normalizedPosition += normalizedSpeed * Time.smoothDeltaTime;
            transformCached.position = Easing(start, position, normalizedPosition);
            yield return null;
        }
        IsLocked = false;
        IsReserved = false;
    }

    /// <summary>
    /// Works in parent space and, unlike the world-space overloads, leaves the reservation as it
    /// is. The default speed of 1 moves one unit per second.
    /// </summary>
    public IEnumerator MoveToLocalPosition(Vector3 position, float speed = 1.0f)
    {
        var distance = (transformCached.localPosition - position).magnitude;
        if (Mathf.Approximately(distance, 0))
        {
            yield break;
        }
        IsLocked = true;
        var normalizedSpeed = speed / distance;
        var normalizedPosition = 0.0f;
        var start = transformCached.localPosition;
        while (normalizedPosition < 1)
        {
            normalizedPosition += normalizedSpeed * Time.smoothDeltaTime;
            transformCached.localPosition = Easing(start, position, normalizedPosition);
            yield return null;
        }
        IsLocked = false;
    }


    protected virtual void Init()
    {
    }

    /// <summary>
    /// Marks the object finished, which stops later ShowTutorial calls. It then notifies
    /// subscribers once and drops them all, so the event can't fire again for them.
    /// </summary>
    protected virtual void InvokeObjectFinished()
    {
        _isFinished = true;
        if (OnObjectFinished != null)
        {
            OnObjectFinished(Id);
            OnObjectFinished = null;
        }
    }

    /// <summary>
    /// Stores the step id that ProcessTutorial uses in its key.
    /// </summary>
    public virtual void Activate(string stepId)
    {
        _stepId = stepId;
        enabled = true;
        _collider.enabled = true;
    }
    
    public virtual void Activate()
    {
        enabled = true;
        _collider.enabled = true;
    }

    public virtual void Deactivate()
    {
        enabled = false;
        _collider.enabled = false;
    }

    /// <summary>
    /// Also covers the object's own renderer, since GetComponentsInChildren includes the root.
    /// </summary>
    public void MoveSpritesToLayer(string layerName)
    {
        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        if(spriteRenderers != null)
        {
            foreach (var item in spriteRenderers)
            {
                item.sortingLayerName = layerName;
            }
        }
    }

    /// <summary>
    /// Skips when there is no prefab, tutorials are globally locked or the object is finished. The
    /// tutorial copies this object's rotation, and its hand is reset to no rotation so the hand
    /// keeps its normal orientation.
    /// </summary>
    public virtual void ShowTutorial()
    {
        if (_tutorial == null || TutorialController.tutorialLocked || _isFinished)
        {
            return;
        }
        var tutorialGO = Instantiate(_tutorial);
        tutorialGO.transform.rotation = transform.rotation;
        _tutorialController = tutorialGO.GetComponent<TutorialController>();
        if (_tutorialController.Hand != null)
        {
            _tutorialController.Hand.gameObject.transform.rotation = Quaternion.identity;
        }
        _tutorialController.Init(this);
        GameplayBase.Instance.LockTutorialTimer();
    }

    public virtual void Shake()
    {
        StartCoroutine(ShakeAnimation());
    }

    /// <summary>
    /// Waits a frame, then moves left, right, left and back by 0.5 units at speed 5. The first and
    /// last legs cover 0.5 units and take 0.1 s each; the middle legs cover 1 unit and take 0.2 s
    /// each, about 0.6 s in all. The three side targets use z 0.
    /// </summary>
    private IEnumerator ShakeAnimation()
    {
        yield return null;
        var initialPos = transformCached.localPosition;
        var shakeSpeed = 5.0f;
        var shakeDistance = 0.5f;
        yield return MoveToLocalPosition(new Vector3(initialPos.x - shakeDistance, initialPos.y, 0), shakeSpeed);
        yield return MoveToLocalPosition(new Vector3(initialPos.x + shakeDistance, initialPos.y, 0), shakeSpeed);
        yield return MoveToLocalPosition(new Vector3(initialPos.x - shakeDistance, initialPos.y, 0), shakeSpeed);
        yield return MoveToLocalPosition(initialPos, shakeSpeed);

    }
    
    public void HideTutorial()
    {
        if(_tutorialController != null)
        {
            _tutorialController.Finish();
        }
    }

    /// <summary>
    /// Unlike HideTutorial, this also locks the tutorial timer until ContinueTutorial unlocks it.
    /// </summary>
    public void PauseTutorial()
    {
        if (_tutorialController != null)
        {
            _tutorialController.Finish();
        }
        GameplayBase.Instance.LockTutorialTimer();
    }

    public void ContinueTutorial()
    {
        GameplayBase.Instance.UnlockTutorialTimer();
    }

    public virtual Sprite GetTipSprite()
    {
        return null;
    }

    /// <summary>
    /// Shows the tutorial only the first time for each key: with Id "plate" and step "2" the key is
    /// "plateTutorial2", and it is set to 1 before showing. Nothing happens unless the first-time
    /// flag is set in the inspector.
    /// </summary>
    public void ProcessTutorial()
    {
        if (_showTutorialFistTime)
        {
            var tutorialCount = PlayerPrefs.GetInt(Id + "Tutorial" + _stepId, 0);
            if(tutorialCount == 0)
            {
                PlayerPrefs.SetInt(Id + "Tutorial" + _stepId, 1);
                ShowTutorial();
            }
        }
    }

    public void ProcessTutorial(string postfix)
    {
        if (_showTutorialFistTime)
        {
            var tutorialCount = PlayerPrefs.GetInt(Id + "Tutorial" + postfix, 0);
            if (tutorialCount == 0)
            {
                PlayerPrefs.SetInt(Id + "Tutorial" + postfix, 1);
                ShowTutorial();
            }
        }
    }

    public void SetStartPosition(Vector3 position)
    {
        _startPosition = position;
    }

    public virtual void OnTouchStarted(Vector2 position)
    {

    }
    public virtual void OnTouchFinished()
    {

    }

    public virtual void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {

    }

    public virtual void OnHold(Vector2 position)
    {

    }

    /// <summary>
    /// Unity can't start a coroutine on an inactive object, so an inactive object skips the
    /// tutorial altogether.
    /// </summary>
    public void ProcessTutorial(float delay)
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(TutorialWithDelay(delay));
        }
    }

    private IEnumerator TutorialWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        ProcessTutorial();
    }
}
