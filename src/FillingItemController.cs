/*
 * Controls an ingredient the player drags onto a target object to add a product.
 * Init(productController, bakingTray) stores the start position, the product and the target, and
 * trigger events track whether the item is over the target. Releasing over the target moves the
 * item to _animationAnchor and fires the Leak animator trigger. Releasing elsewhere only clears
 * the reservation. FinishObject marks the item applied, raises OnProductAdded, and hides and
 * destroys the object.
 */
using Core.Gameplay;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class FillingItemController : InteractableObjectController, IInputHandler
{
    public event Action<ProductController> OnProductAdded;
    public override string Id
    {
        get
        {
            return _id;
        }
    }
    public bool ApplingComleted
    {
        get
        {
            return _applingComleted;
        }
    }
    public bool IsLocked { get; set; }
    private bool _applingComleted = false;
    private bool _isAboveTarget = false;
    private bool _isTouched = false;
    [SerializeField]
    private GameObject _targetObject;
    [SerializeField]
    string _id;
    private Dictionary<string, ParticleSystem> _particles = new Dictionary<string, ParticleSystem>();
    [SerializeField]
    private List<ParticleSystemContainer> _particleSystems = new List<ParticleSystemContainer>();
    private Animator _animator;
    [SerializeField]
    private Vector3 _animationAnchor = Vector3.zero;
    private ProductController _productController;
    protected override void Init()
    {
        Activate();
        _animator = GetComponent<Animator>();
        foreach (var container in _particleSystems)
        {
            _particles.Add(container.id, container.system);
        }
    }
    public void Init(ProductController productController, GameObject bakingTray)
    {
        // Records the drop target and start position; the target passed here replaces any
        // serialized _targetObject.
        _startPosition = transform.position;
        _productController = productController;
        _targetObject = bakingTray;
    }
    public void OnTouchStarted(Vector2 position)
    {
        if (_applingComleted)
        {
            return;
        }
        // Touches are ignored after completion; otherwise the item stays reserved until it is
        // released away from the target or finishes.
        IsReserved = true;
        _isTouched = true;
    }
    public void OnTouchFinished()
    {
        if (_isTouched)
        {
            _isTouched = false;
            // Releasing over the target starts the finish sequence and keeps the item reserved;
            // releasing elsewhere clears the reservation.
            if (_isAboveTarget)
            {
                StartCoroutine(PlayFinishAnimation());
            }
            else
            {
                IsReserved = false;
            }
        }
    }
    public void OnDrag(Vector2 previousPosition, Vector2 currentPosition)
    {
        if (_applingComleted || !_isTouched || IsLocked)
        {
            return;
        }
        // While dragging, the item follows the touch directly with no smoothing.
        transform.position = currentPosition;
    }
    public void OnHold(Vector2 position)
    {
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only the assigned target counts; colliding with any other object leaves the flag
        // unchanged.
        if (other.gameObject == _targetObject)
        {
            _isAboveTarget = true;
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject == _targetObject)
        {
            _isAboveTarget = false;
        }
    }
    private void FinishObject()
    {
        _applingComleted = true;
        IsReserved = false;
        OnProductAdded?.Invoke(_productController);
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
    public void EmitParticles(AnimationEvent parameters)
    {
        string id = parameters.stringParameter;
        // intParameter gives how many particles to emit in one burst.
        int counts = parameters.intParameter;
        if (_particles.ContainsKey(id))
        {
            _particles[id].Emit(counts);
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
    private IEnumerator PlayFinishAnimation()
    {
        // Locking stops OnDrag while the item travels to the anchor at 10 units per second; for
        // example, 2 units away takes 0.2 seconds. Without an Animator, the reservation is cleared
        // instead of playing Leak.
        IsLocked = true;
        while (transform.position != _animationAnchor)
        {
            transform.position = Vector3.MoveTowards(transform.position, _animationAnchor, Time.deltaTime * 10);
            yield return null;
        }
        if (_animator != null)
        {
            _animator.SetTrigger("Leak");
        }
        else
        {
            IsReserved = false;
        }
    }
    public GameObject GetTarget()
    {
        return _targetObject;
    }
    public Sprite GetTutorialSprite()
    {
        if (_spriteRenderer == null)
        {
            return null;
        }
        return _spriteRenderer.sprite;
    }
}
