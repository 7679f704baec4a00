/*
 * Turns the first touch into world-space input for objects that implement IInputHandler, and moves
 * an optional cut trail along with the finger. A touch that begins over an unlocked handler's
 * collider captures that handler for the whole gesture. The handler receives OnTouchStarted, then
 * OnDrag for movement past the drag threshold, OnHold while still after a drag has started, and
 * OnTouchFinished on end or cancel. Other code reaches this object through Instance and uses it to
 * toggle the trail.
 */
using UnityEngine;

public class TouchInputProcess : MonoBehaviour
{

    public Vector2 TouchPosition => touchPosition;
    /// <summary>
    /// True while any finger is down, even when no handler was captured.
    /// </summary>
    public bool Pressed => Input.touchCount > 0;

    /// <summary>
    /// The handler captured at touch start; it stays set until the touch ends or is cancelled.
    /// </summary>
    private IInputHandler _targetObject;
    private Vector2 _touchStartPosition;
    private Vector2 _touchPreviousPosition;
    private bool _isDraging;

    [SerializeField] private TrailRenderer _cutTrail;

    /// <summary>
    /// Minimum distance, in world units, between the start point and the finger before drag events
    /// are sent.
    /// </summary>
    [SerializeField] private float _dragTreshold;

    //singleton
    private static TouchInputProcess _instance;
    /// <summary>
    /// Assigned in Start, so any code that reads Instance earlier gets null.
    /// </summary>
    public static TouchInputProcess Instance { get { return _instance; } }

    /// <summary>
    /// World-space position of the first touch from the latest frame that had a touch;
    /// TouchPosition exposes its x and y.
    /// </summary>
    private Vector3 touchPosition;
    #region MonoBehaviour

    private void Start()
    {
        DisableTrail();

        _instance = this;

        // Places the trail in the "ActiveObjects" sorting layer at order 15.
        if(_cutTrail!=null)
        {
            _cutTrail.sortingLayerName = "ActiveObjects";
            _cutTrail.sortingOrder = 15;
        }
    }

    public void EnableTrail()
    {
        if (_cutTrail != null)
        {
            _cutTrail.gameObject.SetActive(true);
        }
    }

    public void DisableTrail()
    {
        if (_cutTrail != null)
        {
            _cutTrail.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Only touch 0 is handled; additional fingers are ignored.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            touchPosition = Camera.main.ScreenToWorldPoint(touch.position);

            if(_cutTrail!=null)
            {
                // z is forced to 0 because the converted point sits at the camera's depth rather
                // than on the scene plane.
                _cutTrail.transform.position = new Vector3(touchPosition.x, touchPosition.y, 0);
            }

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    // A raycast with a zero direction returns the 2D collider that contains the
                    // touch point, if there is one.
                    RaycastHit2D hit = Physics2D.Raycast(touchPosition, Vector2.zero);
                    if (hit)
                    {
                        _targetObject = hit.transform.GetComponent<IInputHandler>();

                        // A locked handler is dropped, so no event reaches it for the rest of this
                        // gesture.
                        if(_targetObject != null && _targetObject.IsLocked)
                        {
                            _targetObject = null;
                        }

                        if (_targetObject != null)
                        {
                            _touchStartPosition = touchPosition;
                            _touchPreviousPosition = touchPosition;
                            _targetObject.OnTouchStarted(touchPosition);
                        }
                    }
                    break;
                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                    if (_targetObject != null)
                    {
                        _targetObject.OnTouchFinished();
                        _targetObject = null;
                    }
                    // Resetting here makes the next gesture measure the threshold again from its
                    // own start point.
                    _isDraging = false;
                    break;
                case TouchPhase.Moved:
                    if (_targetObject != null)
                    {
                        // Once a drag has started, every later move is sent. For example, with a
                        // threshold of 0.5, a move 0.3 from the start is ignored. A move to 0.6
                        // starts the drag, and the first OnDrag spans from the start point to 0.6,
                        // because the previous position was last set at touch start.
                        if(_isDraging || (_touchStartPosition - new Vector2(touchPosition.x, touchPosition.y)).magnitude >= _dragTreshold)
                        {
                            _isDraging = true;
                            _targetObject.OnDrag(_touchPreviousPosition, touchPosition);
                            _touchPreviousPosition = touchPosition;
                        }                        
                    }
                    break;
                case TouchPhase.Stationary:
                    if (_targetObject != null)
                    {
                        // A still finger counts as a hold only after a drag has begun; a press
                        // that never crossed the threshold sends nothing.
                        if (_isDraging)
                        {
                            _targetObject.OnHold(touchPosition);
                        }
                    }
                    break;
            }
        }
    }
    #endregion
}
