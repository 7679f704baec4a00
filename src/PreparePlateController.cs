/*
 * A plate that holds one product for a cooking stage and lets the player drag a copy of it to a
 * target. SetProduct fills and sizes the plate's inner sprite, and SetMode picks the stage and
 * turns input on. A touch spawns a drag piece aimed at the cutting board in Prepare mode or the
 * baking pot in Filling mode, and releasing it over that target raises OnProductReady or
 * OnProductAdded. CompletePrepare swaps in the prepared look, either a sprite or a supplied
 * object, and later drags carry a copy of that look.
 */
using System;
using UnityEngine;

/// <summary>
/// Re-listing IInputHandler makes interface calls reach the public touch methods below, which hide
/// the base virtual methods rather than override them.
/// </summary>
public class PreparePlateController : InteractableObjectController, IInputHandler
{
    private PieCookingStage _mode;
    [SerializeField]
    private SpriteRenderer _innerObject;
    [SerializeField]
    private CuttingBoardController _cuttingBoard;
    [SerializeField]
    private BakingTrayController _backingPot;

    [SerializeField]
    private Vector3 _placingPivot;

    private ProductController _productController;
    private ProductPieceController _productPiece;

    private bool _prepareComleted = false;
    private bool _applingComleted = false;

    [SerializeField]
    private string _id;
    private GameObject _completedObject;

    public override string Id
    {
        get
        {
            return _id;
        }
    }

    /// <summary>
    /// Hides the inherited IsLocked; the base movement coroutines set the inherited property, not
    /// this one.
    /// </summary>
    public bool IsLocked { get; set; }

    public event Action<ProductController, PreparePlateController> OnProductReady;
    public event Action<ProductController> OnProductAdded;

    public bool PrepareComleted
    {
        get
        {
            return _prepareComleted;
        }
    }

    public bool ApplingComleted
    {
        get
        {
            return _applingComleted;
        }
    }

    public event Action<PreparePlateController> OnComplete;

    /// <summary>
    /// Only Prepare and Filling turn the collider on; other stages leave it as it is.
    /// </summary>
    public void SetMode(PieCookingStage stage)
    {
        _mode = stage;
        if (_mode == PieCookingStage.Prepare || _mode == PieCookingStage.Filling)
        {
            GetComponent<Collider2D>().enabled = true;
        }
        IsLocked = false;
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void SetProduct(ProductController productController)
    {
        _productController = productController;
        var sprite = productController.GetPrepareSliceSprite();
        GetComponent<Collider2D>().enabled = false;
        if (sprite != null)
        {
            _innerObject.sprite = sprite;
            // Scales the sprite so its larger side spans 2 units: a 4x1 sprite gives min(0.5, 2) =
            // 0.5, so it shows as 2x0.5. It is then raised above the placing pivot by half its
            // scaled height, 0.25 in this case.
            var targetScaleX = 2.0f / _innerObject.sprite.bounds.size.x;
            var targetScaleY = 2.0f / _innerObject.sprite.bounds.size.y;
            var targetScale = Mathf.Min(targetScaleX, targetScaleY);
            _innerObject.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
            _innerObject.transform.localPosition = _placingPivot + new Vector3(0 , targetScale * _innerObject.sprite.bounds.extents.y, 0);
        }

        // Without a prepare prefab, preparing counts as already done.
        if (_productController.GetPreparePrefab() == null)
        {
            _prepareComleted = true;
        }
    }

    public void OnTouchStarted(Vector2 position)
    {
        // Reserves before the mode checks, so even a touch that does nothing holds the reservation
        // until OnTouchFinished releases it.
        if (IsReserved)
        {
            return;
        }
        IsReserved = true;
        if (_mode == PieCookingStage.Prepare)
        {
            if (_prepareComleted)
            {
                return;
            }
            var prefab = _productController.GetPrepareDragPrefab();
            if (prefab != null)
            {
                _productPiece = Instantiate(prefab, transform.position, Quaternion.identity).GetComponent<ProductPieceController>();
                _productPiece.SetProduct(_productController.GetPrepareSliceSprite());
                _productPiece.SetTargetTag("CuttingBoard");
                // The piece takes the inner sprite's world scale, so it looks the same size while
                // the original is hidden.
                _productPiece.transform.localScale = _innerObject.transform.lossyScale;
                _innerObject.gameObject.SetActive(false);
            }
        }
        else if (_mode == PieCookingStage.Filling)
        {
            var fillingPrefab = _productController.GetPrepareDragPrefab();
            if (fillingPrefab != null)
            {
                _productPiece = Instantiate(fillingPrefab, transform.position, Quaternion.identity).GetComponent<ProductPieceController>();

                // After CompletePrepare is given an object, the drag piece carries a copy of that
                // object instead of a sprite.
                if (_completedObject != null)
                {
                    _productPiece.SetInnerItem(_completedObject);
                }
                else
                {
                    _productPiece.SetProduct(_productController.GetPrepareCompleteSliceSprite());
                    _productPiece.transform.localScale = _innerObject.transform.lossyScale;
                }

                _productPiece.SetTargetTag("BakingPot");
                _innerObject.gameObject.SetActive(false);
            }
        }
    }

    public void OnTouchFinished()
    {
        // Dropped over its target, the piece is consumed and the plate is locked; otherwise the
        // piece is removed and the inner object is shown again.
        if (_mode == PieCookingStage.Prepare && _productPiece != null)
        {
            if (_productPiece.IsAboveTarget)
            {
                if (OnProductReady != null)
                {
                    OnProductReady(_productController, this);
                }
                RemovePiece();
                IsLocked = true;
            }
            else
            {
                RemovePiece();
                _innerObject.gameObject.SetActive(true);
            }
        }

        if (_mode == PieCookingStage.Filling && _productPiece != null)
        {
            if (_productPiece.IsAboveTarget)
            {
                _applingComleted = true;
                if (OnProductAdded != null)
                {
                    OnProductAdded(_productController);
                }
                RemovePiece();
                IsLocked = true;
            }
            else
            {
                RemovePiece();
                _innerObject.gameObject.SetActive(true);
            }
        }
        // Runs for every release, whatever the mode or outcome.
        IsReserved = false;
    }

    private void RemovePiece()
    {
        // Deactivating first hides the piece and its triggers at once, since Destroy only takes
        // effect at the end of the frame.
        _productPiece.gameObject.SetActive(false);
        Destroy(_productPiece.gameObject);
        _productPiece = null;
    }

    public void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (_productPiece != null)
        {
            // The piece follows the touch point directly, with z set to 0.
            _productPiece.transform.position = currentPosition;
        }
    }

    public void OnHold(Vector2 position)
    {

    }

    public void CompletePrepare(GameObject completeObject)
    {
        // Ignored once preparing is done, including when SetProduct found no prepare prefab.
        if (_prepareComleted)
        {
            return;
        }
        
        if(completeObject == null)
        {
            var sprite = _productController.GetPrepareCompleteSliceSprite();
            if (sprite != null)
            {
                _innerObject.sprite = sprite;
                _innerObject.transform.localScale = new Vector3(_productController.GetPrepareCompleteScale(), _productController.GetPrepareCompleteScale(), _productController.GetPrepareCompleteScale());
            }
            _innerObject.gameObject.SetActive(true);
        }
        else
        {
            // The supplied object is parented under the inner object and keeps its world
            // placement; the inner renderer is turned off so only that object shows.
            _completedObject = completeObject;
            _innerObject.transform.localScale = Vector3.one;
            _innerObject.gameObject.SetActive(true);
            _innerObject.enabled = false;
            _completedObject.transform.SetParent(_innerObject.transform, true);
        }
        _prepareComleted = true;

        if (OnComplete != null)
        {
            OnComplete(this);
        }
    }
    protected override void Init()
    {
        base.Init();
        // Enables the plate and its collider as soon as Awake reaches Init.
        Activate();
    }

    /// <summary>
    /// Returns null for stages other than Prepare and Filling.
    /// </summary>
    public GameObject GetTarget()
    {
        if (_mode == PieCookingStage.Prepare)
        {
            return _cuttingBoard.gameObject;
        }
        else if (_mode == PieCookingStage.Filling)
        {
            return _backingPot.gameObject;
        }
        return null;
    }

    public Sprite GetTutorialSprite()
    {
        return _innerObject.sprite;
    }

    /// <summary>
    /// Draws a red cross 0.2 units wide at the placing pivot, offset from the plate's position.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        var point = transform.position + _placingPivot;
        var offset = new Vector3(0.1f, 0, 0);
        Gizmos.DrawLine(point - offset, point + offset);

        offset = new Vector3(0, 0.1f, 0);
        Gizmos.DrawLine(point - offset, point + offset);
    }

    public Vector3 GetTutorialScale()
    {
        if (_completedObject == null)
        {
            return _innerObject.transform.localScale;
        }

        return _completedObject.transform.localScale;
    }
}
