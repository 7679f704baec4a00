/*
 * Controls a soap bubble that grows from zero to its scene scale when shown and shrinks away when
 * hidden. Show turns the collider off and Prepare turns it back on. While a Faucet- or
 * Sponge-tagged collider overlaps the bubble, FixedUpdate counts down a timer, and CanBeRemoved
 * becomes true once _removeTime has run out. Start caches the components that Show and Hide use.
 */
using UnityEngine;
using System.Collections;

public class SoapBubbleController : MonoBehaviour
{
    [SerializeField] private float _scaleSpeed = 3f;
    [SerializeField] private float _removeTime = 1f;

    private Transform _cachedTransform;
    private Collider2D _collider;
    private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// The scale set in the scene, captured in Start as the scale Show grows back to.
    /// </summary>
    private Vector3 _targetScale;
    private float _timeRemains;
    private bool _isHovered;
    private bool _isShowed;

    public bool IsShowed { get { return _isShowed;} }

    public void Start()
    {
        _timeRemains = _removeTime;
        _cachedTransform = transform;
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _collider = GetComponent<Collider2D>();
        _spriteRenderer.enabled = false;
        _targetScale = _cachedTransform.localScale;
    }

    public void Show()
    {
        _isShowed = true;
        // The bubble can't trigger while it is growing, until Prepare turns its collider back on.
        _collider.enabled = false;
        _spriteRenderer.enabled = true;
        _cachedTransform.localScale = Vector3.zero;
        StartCoroutine(ShowAnimated());
    }

    public void Hide()
    {
        _isShowed = false;
        _collider.enabled = false;
        StartCoroutine(HideAnimated());
    }

    private IEnumerator ShowAnimated()
    {
        _spriteRenderer.enabled = true;
        
        // MoveTowards lands on the target exactly, which ends the loop. With a target of 1 and the
        // default speed of 3, it takes about 0.33 s.
        while (_targetScale != _cachedTransform.localScale)
        {
            _cachedTransform.localScale = Vector3.MoveTowards(_cachedTransform.localScale, _targetScale, _scaleSpeed * Time.deltaTime);
            yield return null;
        }
    }

    private IEnumerator HideAnimated()
    {
        Vector3 targetScale = Vector3.zero;

        while (targetScale != _cachedTransform.localScale)
        {
            _cachedTransform.localScale = Vector3.MoveTowards(_cachedTransform.localScale, targetScale, _scaleSpeed * Time.deltaTime);
            yield return null;
        }

        _spriteRenderer.enabled = false;
    }

    public void Prepare()
    {
        _collider.enabled = true;
    }

    public bool CanBeRemoved
    {
        get
        {
            if (_timeRemains <= 0)
            {
                return true;
            }
            return false;
            
        }
    }

    /// <summary>
    /// The timer is never reset, so time spent hovered adds up over every overlap.
    /// </summary>
    private void FixedUpdate()
    {
        if (_isHovered)
        {
            _timeRemains -= Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Faucet") || collider.CompareTag("Sponge"))
        {
            _isHovered = true;
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.CompareTag("Faucet") || collider.CompareTag("Sponge"))
        {
            _isHovered = false;
        }
    }

}
