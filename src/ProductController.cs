/*
 * Lets the player drag an ingredient, either as itself or as a separate piece object, onto an
 * allowed target and then animates the result. The trigger callbacks record which object from the
 * target list is under the product, and on release the gameplay check decides whether the product
 * finishes into a pan or baking tray, moves onto a prepare plate, or slides back to its start. The
 * IsReserved and IsLocked flags gate every touch handler: the movement coroutines set IsLocked
 * while they run, and FinishObject or MovePieceToPosition clear both. The class also hands out the
 * sprites and prefabs for the prepare steps, plays particles when the Animator sends events, and
 * passes a decoration to a decoratable target.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Gameplay;
using UnityEngine;

public class ProductController : InteractableObjectController
{
    /// <summary>
    /// Supplies ItemId, which becomes Id and so tags every analytics event and the "just opened"
    /// check.
    /// </summary>
    [SerializeField] private ProductSettings _productInfo;
    [SerializeField] private Sprite _activeSprite;
    [SerializeField] private Sprite _bubbleSprite;
    [SerializeField] private Sprite _potHoverSprite;
    /// <summary>
    /// When true, the product stays where it is and _piece is shown, dragged, animated and hidden
    /// in its place.
    /// </summary>
    [SerializeField] private bool _usePiece = false;
    /// <summary>
    /// These are moved to the ActiveObjects layer together with the main renderer when a non-piece
    /// drag starts.
    /// </summary>
    [SerializeField] private SpriteRenderer[] _innerRenderers;
    [SerializeField] private GameObject _piece;
    [SerializeField] private Sprite _prepareSliceSprite;
    [SerializeField] private Sprite _prepareCompleteSliceSprite;
    [SerializeField] private GameObject _prepareSlicePrefab;
    [SerializeField] private GameObject _preparePreparePrefab;
    [SerializeField] private GameObject _prepareCompletePreparePrefab;
    [SerializeField] private GameObject _bakingTrayPrefab;
    [SerializeField] private GameObject _fillingPrefab;
    /// <summary>
    /// Piece finish only: true fades the piece out with a particle burst, false slides it down to
    /// the end point.
    /// </summary>
    [SerializeField] private bool _hasPieceParticles;
    /// <summary>
    /// With an Animator present, the finish sets the "Leak" trigger and pauses the tutorial instead
    /// of running the scripted slide. That branch does not call FinishObject itself.
    /// </summary>
    [SerializeField] private bool _useAnimatorForLeak;
    /// <summary>
    /// Non-piece finish only: true sends the product back to startPosition instead of deactivating
    /// it, and the product sound is then not played.
    /// </summary>
    [SerializeField] private bool _keepAfterFinish = false;
    [SerializeField] private string _productSoundId;
    [SerializeField] private Sprite _tutorialCustomSprite;

    [Tooltip("Play Sound on animation start = true, on finish = false")]
    [SerializeField] 
    private bool _playSoundOnStart = false;
    /// <summary>
    /// Whole seconds passed to WaitForSeconds before the product sound.
    /// </summary>
    [SerializeField] private int _soundStartDelay = 0;

    private bool _isTouched;
    private bool _isAboveTarget;
    /// <summary>
    /// Set only for objects in _targets and cleared only when that same object is left.
    /// </summary>
    private GameObject _currentTarget;
    private IDecoratable _decotationTarget;
    [SerializeField] private GameObject _recipeDecoration;
    private Vector2 _touchStartPosition;
    private Animator _animator;

    /// <summary>
    /// Filled in Init from _particleSystems, keyed by id. Dictionary.Add throws on a duplicate id,
    /// so the ids must be unique.
    /// </summary>
    private Dictionary<string, ParticleSystem> _particles = new Dictionary<string, ParticleSystem>();
    [SerializeField] private List<ParticleSystemContainer> _particleSystems = new List<ParticleSystemContainer>();

    /// <summary>
    /// The world point the product or piece moves to before finishing. The slide end point is this
    /// plus (0, _endPointDelta, 0), so an anchor of (0, 2, 0) with the default -3 ends at (0, -1,
    /// 0).
    /// </summary>
    [SerializeField] private Vector3 _animationAnchor = Vector3.zero;
    [SerializeField] private float _endPointDelta = -3f;
    [SerializeField] private float _prepareCompleteSliceScale = 1;
    /// <summary>
    /// Always replaced by SetTargets with a new list, so later changes to the caller's collection
    /// don't reach it.
    /// </summary>
    private List<GameObject> _targets = new List<GameObject>();

    public ProductSettings ProductInfo { get { return _productInfo; } }

    public override string Id
    {
        get { return _productInfo.ItemId; }
    }

    public Vector3 AnimationPosition
    {
        get { return _animationAnchor; }
        set { _animationAnchor = value; }
    }

    /// <summary>
    /// The first match wins: the explicit bubble sprite, then the piece's sprite (replaced by
    /// PieceSpriteSelector.PieceSprite when that component exists), then the product's own sprite.
    /// </summary>
    public Sprite BubbleSprite
    {
        get
        {
            if (_bubbleSprite != null)
            {
                return _bubbleSprite;
            }
            else
            {
                if (_usePiece)
                {
                    Sprite pieceSprite = _piece.GetComponent<SpriteRenderer>().sprite;
                    PieceSpriteSelector pieceSpriteSelector = _piece.GetComponent<PieceSpriteSelector>();
                    if (pieceSpriteSelector != null)
                    {
                        pieceSprite = pieceSpriteSelector.PieceSprite;
                    }
                    return pieceSprite;
                }
                else
                {
                    return this.spriteRenderer.sprite;
                }
            }
        }
    }

    /// <summary>
    /// Caches the Animator, hides products that player progress has not opened, builds the particle
    /// lookup and plays fireworks for a newly opened product.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        _animator = GetComponent<Animator>();

        if (!FeedPlayerProgress.Instance.IsProductOpened(this))
        {
            gameObject.SetActive(false);
        }

        foreach (var system in _particleSystems)
        {
            _particles.Add(system.id, system.system);
        }

        // Emits 10 "fireworks" particles at the product's position.
        if (FeedPlayerProgress.Instance.IsProductJustOpened(Id))
        {
            FXManager.Instance.Emit(transform.position, "fireworks", 10);
        }
    }

    public void SetUnderTarget(bool state)
    {
        _isAboveTarget = state;
    }

    /// <summary>
    /// Ignores the touch while reserved or locked. Otherwise it reserves the object, plays a right
    /// or wrong sound from CheckObject (which does not process the object) and raises the dragged
    /// visual to the ActiveObjects layer.
    /// </summary>
    public override void OnTouchStarted(Vector2 position)
    {
        if(IsReserved)
        {
            return;
        }

        if (IsLocked)
        {
            return;
        }

        IsReserved = true;

        _isTouched = true;
        SoundManager.Instance.PlaySound(GameplayBase.Instance.CheckObject(this) ? "right_item" : "wrong_item");

        if (_usePiece)
        {
            // The piece jumps straight under the finger. A whole product instead moves toward the
            // finger through OnDrag and OnHold.
            _piece.SetActive(true);
            _piece.transform.position = position;
            _piece.GetComponent<SpriteRenderer>().sortingLayerName = "ActiveObjects";
        }
        else
        {
            if (_activeSprite != null)
            {
                _spriteRenderer.sprite = _activeSprite;
            }
            spriteRenderer.sortingLayerName = "ActiveObjects";
            if (_innerRenderers != null)
            {
                foreach (var innerRenderer in _innerRenderers)
                {
                    innerRenderer.sortingLayerName = "ActiveObjects";
                }
            }
        }
    }

    /// <summary>
    /// Releases the drag. The object finishes only if a target is under it and
    /// CheckObjectAndProcess accepts it; every other path returns it to startPosition and logs an
    /// unsuccessful selection.
    /// </summary>
    public override void OnTouchFinished()
    {
        if(IsReserved)
        {
            AnalyticsManager.Instance.LogEvent("feeding", "select_object_unsuccessfully", Id);
            return;
        }

        if (IsLocked)
        {
            AnalyticsManager.Instance.LogEvent("feeding", "select_object_unsuccessfully", Id);
            return;
        }

        if (_isTouched)
        {
            // Dropped away from every target.
            if (_currentTarget == null)
            {
                if (!_usePiece)
                {
                    StartCoroutine(MoveToPosition(startPosition, true));
                }
                else
                {
                    StartCoroutine(MovePieceToPosition(startPosition));
                }
                AnalyticsManager.Instance.LogEvent("feeding", "select_object_unsuccessfully", Id);
            }
            else
            {
                if (GameplayBase.Instance.CheckObjectAndProcess(this))
                {
                    // The delayed sound runs alongside the finish animation started below.
                    if (_playSoundOnStart)
                    {
                        StartCoroutine(PlayProductSound());
                    }
                    
                    ProcessTarget(_currentTarget);
                    
                    AnalyticsManager.Instance.LogEvent("feeding", "select_object_successfully", Id);
                    AnalyticsManager.Instance.LogEvent("feeding", "put_in_pan", Id);
                }
                else
                {
                    if (!_usePiece)
                    {
                        StartCoroutine(MoveToPosition(startPosition, true));
                    }
                    else
                    {
                        StartCoroutine(MovePieceToPosition(startPosition));
                    }
                    AnalyticsManager.Instance.LogEvent("feeding", "select_object_unsuccessfully", Id);
                }
            }

            // Reached on every path past the reserved and locked guards.
            _isTouched = false;
        }
    }

    public void SetTargets(List<GameObject> gameObjects)
    {
        _targets = new List<GameObject>(gameObjects);
    }

    public void SetTargets(GameObject[] gameObjects)
    {
        _targets = new List<GameObject>(gameObjects);
    }

    /// <summary>
    /// Makes a one-element target list.
    /// </summary>
    public void SetTargets(GameObject gameObject)
    {
        _targets = new List<GameObject>() {gameObject};
    }

    /// <summary>
    /// Picks what to do from the controller type on the target. A pan or baking tray plays the
    /// finish animation, a prepare plate gets MoveToPlate, and any other type starts no coroutine.
    /// </summary>
    private void ProcessTarget(GameObject currentTarget)
    {
        InteractableObjectController target = currentTarget.GetComponent<InteractableObjectController>();
        if (target is PanController ||
            target is BakingTrayController)
        {
            if (!_usePiece)
            {
                StartCoroutine(PlayFinishAnimation());
            }
            else
            {
                StartCoroutine(PlayPieceFinishAnimation());
            }
        }
        else if(target is PreparePlateController)
        {
            StartCoroutine(MoveToPlate(target as PreparePlateController));
        }
    }

    /// <summary>
    /// Waits until the move ends, hides the whole product (MovePieceToPosition hides a piece
    /// itself), hands the product to the plate and then finishes it.
    /// </summary>
    private IEnumerator MoveToPlate(PreparePlateController plateController)
    {
        if (!_usePiece)
        {
            yield return StartCoroutine(MoveToPosition(plateController.gameObject.transform.position, true));
        }
        else
        {
            yield return StartCoroutine(MovePieceToPosition(plateController.gameObject.transform.position));
        }
        if (!_usePiece)
        {
            gameObject.SetActive(false);
        }
        plateController.SetProduct(this);
        FinishObject();
    }

    public override void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if(IsReserved)
        {
            return;
        }

        if (IsLocked)
        {
            return;
        }

        if (!_isTouched)
        {
            return;
        }

        if (!_usePiece)
        {
            // Moves at most _dragSpeed * deltaTime per frame, so the object trails the finger on
            // fast drags.
            transformCached.position = Vector3.MoveTowards(transformCached.position, currentPosition, _dragSpeed * Time.deltaTime);
        }
        else
        {
            _piece.transform.position =
                 Vector3.MoveTowards(_piece.transform.position, currentPosition, _dragSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Does the same step as OnDrag, so the object keeps closing in on a finger that has stopped
    /// moving.
    /// </summary>
    public override void OnHold(Vector2 position)
    {
        if(IsReserved)
        {
            return;
        }

        if (IsLocked)
        {
            return;
        }

        if (!_isTouched)
        {
            return;
        }

        if (!_usePiece)
        {
            transformCached.position = Vector3.MoveTowards(transformCached.position, position, _dragSpeed * Time.deltaTime);
        }
        else
        {
            _piece.transform.position = 
                Vector3.MoveTowards(_piece.transform.position, position, _dragSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Locks input, then moves the piece at _moveBackSpeed until it reaches the position exactly.
    /// MoveTowards returns the target once it is within one step, so the loop ends. It then
    /// restores the original layer, hides the piece and clears both flags.
    /// </summary>
    public IEnumerator MovePieceToPosition(Vector3 position)
    {

        IsLocked = true;

        while (_piece.transform.position != position)
        {
            _piece.transform.position =
                Vector3.MoveTowards(_piece.transform.position, position, _moveBackSpeed * Time.deltaTime);

            yield return null;
        }

        MoveSpritesToLayer(_originalLayer);

        _piece.SetActive(false);

        IsLocked = false;

        IsReserved = false;

    }

    /// <summary>
    /// Called from animation events: stringParameter names the system and intParameter is the
    /// particle count. Unknown ids are ignored.
    /// </summary>
    public void EmitParticles(AnimationEvent parameters)
    {
        string id = parameters.stringParameter;
        int count = parameters.intParameter;

        if (_particles.ContainsKey(id))
        {
            _particles[id].Emit(count);
        }
    }

    public void StartParticles(AnimationEvent parameters)
    {
        string id = parameters.stringParameter;

        if (_particles.ContainsKey(id))
        {
            _particles[id].Play();
        }
    }

    public void StopParticles(AnimationEvent parameters)
    {
        string id = parameters.stringParameter;

        if (_particles.ContainsKey(id))
        {
            _particles[id].Stop();
        }
    }

    /// <summary>
    /// Locks input and moves the product to the anchor at 10 units per second. It then either sets
    /// the Leak trigger, or waits 0.5 s, drops behind other objects, optionally cross-fades to the
    /// hover sprite, slides to the end point, splashes and finishes.
    /// </summary>
    private IEnumerator PlayFinishAnimation()
    {

        IsLocked = true;

        while (transform.position != _animationAnchor)
        {

            transform.position =
                Vector3.MoveTowards(transform.position, _animationAnchor, Time.deltaTime * 10);

            yield return null;
        }

        if (_animator != null && _useAnimatorForLeak)
        {
            _animator.SetTrigger("Leak");

            PauseTutorial();
        }
        else
        {

            Vector3 endPoint = _animationAnchor + new Vector3(0, _endPointDelta, 0);

            yield return new WaitForSeconds(0.5f);

            transform.GetComponent<SpriteRenderer>().sortingLayerName = "InteractableObjects";

            // Order -1 on the InteractableObjects layer draws the product behind objects at order
            // 0 or higher on that layer.
            transform.GetComponent<SpriteRenderer>().sortingOrder = -1;

            if (_potHoverSprite != null)
            {
                // A new child "Hover" object is created on each run, on the product's layer and
                // order, starting fully transparent.
                GameObject hover = new GameObject("Hover");
                hover.transform.SetParent(gameObject.transform);
                SpriteRenderer hoverRenderer = hover.AddComponent<SpriteRenderer>();
                hoverRenderer.sprite = _potHoverSprite;
                hoverRenderer.transform.position = transform.position;
                hoverRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                hoverRenderer.sortingOrder = spriteRenderer.sortingOrder;
                hoverRenderer.color = new Color(1, 1, 1, 0);
                float alpha = 0;
                // Alpha rises by deltaTime per frame, so the swap takes about one second: the
                // hover fades in as the product fades out.
                while (alpha < 1)
                {
                    alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime);
                    hoverRenderer.color = new Color(1, 1, 1, alpha);
                    spriteRenderer.color = new Color(1, 1, 1, 1 - alpha);
                    yield return null;
                }
            }

            // At 5 units per second, the default 3-unit drop takes about 0.6 s.
            while (transform.position != endPoint)
            {

                transform.position =
                    Vector3.MoveTowards(transform.position, endPoint, Time.deltaTime * 5);

                yield return null;
            }

            // The splash is skipped when no PanController instance exists.
            if (PanController.Instance != null)
            {
                PanController.Instance.EmitSplash();
            }

            FinishObject();
        }


    }
    
    
    /// <summary>
    /// Works like PlayFinishAnimation for the piece, except the 0.5 s wait and the layer change
    /// happen before the Leak check.
    /// </summary>
    private IEnumerator PlayPieceFinishAnimation()
    {

        IsLocked = true;

        while (_piece.transform.position != _animationAnchor)
        {

            _piece.transform.position =
                Vector3.MoveTowards(_piece.transform.position, _animationAnchor, Time.deltaTime * 10);

            yield return null;
        }

        Vector3 endPoint = _animationAnchor + new Vector3(0, _endPointDelta, 0);

        yield return new WaitForSeconds(0.5f);

        // Only the "Onion" item keeps its current layer here.
        if (_productInfo.ItemId != "Onion")
        {
            MoveSpritesToLayer("InteractableObjects");
        }

        if (_animator != null && _useAnimatorForLeak)
        {
            _animator.SetTrigger("Leak");
            
            PauseTutorial();
        }
        else
        {
            if (!_hasPieceParticles)
            {

                while (_piece.transform.position != endPoint)
                {
                    _piece.transform.position =
                        Vector3.MoveTowards(_piece.transform.position, endPoint, Time.deltaTime * 5);

                    yield return null;
                }

                if (PanController.Instance != null)
                {
                    PanController.Instance.EmitSplash();
                }

                FinishObject();

            }
            else
            {                
                SpriteRenderer pieceRenderer = _piece.GetComponent<SpriteRenderer>();

                // Emits 5 particles from the piece's own ParticleSystem, then fades its alpha to 0
                // at 1 per second. MoveTowards reaches exactly 0, which ends the loop.
                _piece.GetComponent<ParticleSystem>().Emit(5);

                while (pieceRenderer.color.a != 0)
                {

                    Color newColor = pieceRenderer.color;
                    newColor.a = Mathf.MoveTowards(newColor.a, 0f, Time.deltaTime * 1f);
                    pieceRenderer.color = newColor;

                    yield return null;

                }

                if (PanController.Instance != null)
                {
                    PanController.Instance.EmitSplash();
                }

                FinishObject();
            }
        }
    }

    /// <summary>
    /// Runs at the end of each finish path. It hides or returns the product (or hides the piece),
    /// plays the product sound unless it already played on drop, raises the finished event, resumes
    /// the tutorial and clears reserved and locked.
    /// </summary>
    private void FinishObject()
    {
        if (!_usePiece)
        {
            if (!_keepAfterFinish)
            {
                gameObject.SetActive(false);

                // Only deactivated products play the sound here. With _keepAfterFinish set, no
                // sound plays in this branch.
                if (!_playSoundOnStart && _productSoundId != string.Empty)
                {
                    SoundManager.Instance.PlaySound(_productSoundId);
                }
            }
            else
            {
                StartCoroutine(MoveToPosition(startPosition, true));
            }
        }
        else
        {
            if (!_playSoundOnStart && _productSoundId != string.Empty)
            {
                SoundManager.Instance.PlaySound(_productSoundId);
            }
            _piece.SetActive(false);
        }

        InvokeObjectFinished();
        
        ContinueTutorial();

        IsReserved = false;

        IsLocked = false;
        
    }

    private IEnumerator PlayProductSound()
    {
        yield return new WaitForSeconds(_soundStartDelay);
        
        if (_productSoundId != string.Empty)
        {
            SoundManager.Instance.PlaySound(_productSoundId);
        }
    }
    
    public Sprite GetPrepareSliceSprite()
    {
        return _prepareSliceSprite;
    }

    public Sprite GetPrepareCompleteSliceSprite()
    {
        return _prepareCompleteSliceSprite;
    }

    /// <summary>
    /// Entering a second target replaces the first. For example: enter A, then enter B, and B is
    /// current; leaving A keeps B; leaving B clears it to null.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (_targets.Contains(collider.gameObject))
        {
            _currentTarget = collider.gameObject;
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject == _currentTarget)
        {
            _currentTarget = null;
        }
    }

    public GameObject GetPrepareDragPrefab()
    {
        return _prepareSlicePrefab;
    }

    public GameObject GetPreparePrefab()
    {
        return _preparePreparePrefab;
    }

    public GameObject GetCompletePreparePrefab()
    {
        return _prepareCompletePreparePrefab;
    }

    public GameObject GetBakingTrayPrefab()
    {
        return _bakingTrayPrefab;
    }

    public GameObject GetFillingPrefab()
    {
        return _fillingPrefab;
    }

    /// <summary>
    /// Taken from the PrepareItemController on the prepare prefab. The types are checked in the
    /// order Cut, CutSide, Grate, and the first match wins. A missing prefab, missing component or
    /// any other type gives None.
    /// </summary>
    public ProductPrepareType PrepareType
    {
        get
        {
            if (_preparePreparePrefab == null)
            {
                return ProductPrepareType.None;
            }
            PrepareItemController controller = _preparePreparePrefab.GetComponent<PrepareItemController>();
            if (controller == null)
            {
                return ProductPrepareType.None;
            }
            if (controller is CuttingItemController)
            {
                return ProductPrepareType.Cut;
            }
            if (controller is CuttingParallelItemController)
            {
                return ProductPrepareType.CutSide;
            }
            if (controller is GrateItemController)
            {
                return ProductPrepareType.Grate;
            }
            return ProductPrepareType.None;
        }
    }

    public void SetTargetForDecoration(IDecoratable target)
    {
        _decotationTarget = target;
    }

    /// <summary>
    /// Does nothing until SetTargetForDecoration has supplied a target.
    /// </summary>
    public void ApplyDecoration()
    {
        if (_decotationTarget != null)
        {
            _decotationTarget.ApplyDecoration(GetDecorationForRecipe(_decotationTarget.GetRecipe()));
        }
    }

    /// <summary>
    /// Returns the same decoration for every recipe.
    /// </summary>
    private GameObject GetDecorationForRecipe(RecipeBase recipe)
    {
        return _recipeDecoration;
    }

    /// <summary>
    /// Returns the same sprite as GetPrepareCompleteSliceSprite.
    /// </summary>
    public Sprite GetPanelIcon()
    {
        return _prepareCompleteSliceSprite;
    }

    /// <summary>
    /// Returns the first target, or null when the list is empty.
    /// </summary>
    public GameObject GetTarget()
    {
        if (_targets != null && _targets.Count > 0)
        {
            return _targets[0];
        }

        return null;
    }

    /// <summary>
    /// Returns the raw bubble sprite without BubbleSprite's fallbacks, so it can be null.
    /// </summary>
    public override Sprite GetTipSprite()
    {
        return _bubbleSprite;
    }

    public float GetPrepareCompleteScale()
    {
        return _prepareCompleteSliceScale;
    }

    public void SetSortingOrder(int order)
    {
        this.spriteRenderer.sortingOrder = order;
    }

    /// <summary>
    /// Prefers the custom tutorial sprite and otherwise uses whatever the renderer shows at the
    /// moment of the call.
    /// </summary>
    public Sprite GetTutorialSprite()
    {
        if (_tutorialCustomSprite != null)
        {
            return _tutorialCustomSprite;
        }
        return _spriteRenderer.sprite;
    }
}
