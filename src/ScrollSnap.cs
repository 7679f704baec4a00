/*
 * Runs the animal carousel as a snapping scroll view and exposes it as a singleton. At start it
 * focuses the most useful tile and records the outermost tile positions that bound arrow
 * scrolling. Taps, arrows and drag ends all lead to FocusOnChild, which eases the content until
 * the chosen tile sits at the content origin. Every change of focused tile is broadcast through
 * OnScrollChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

	private static ScrollSnap _instance;

	private ScrollRect _scroll;

	public static ScrollSnap Instance
	{
		get
		{
			return _instance;
		}
	}

	[SerializeField]
	private float springTime = 1f;

	/// <summary>
	/// Only one snap runs at a time; each new focus, push or drag end stops the previous one.
	/// </summary>
	private Coroutine _activeCoroutine;

	/// <summary>
	/// _touched is true while a drag is in progress. _isFocused ends the snap loop, either when the
	/// target is reached or when a drag begins.
	/// </summary>
	private bool _touched;
	private bool _isFocused;

	public event Action<AnimalButton> OnScrollChanged;

	private float lastAnimalPos = 0;
	private float firstAnimalPos = 0;

	private AnimalButton _focusedButton;
	public AnimalButton focusedButton
	{
		get
		{
			return _focusedButton;
		}
		set
		{
			// Every assignment raises OnScrollChanged, even when the same tile is set again.
			_focusedButton = value;

			if (OnScrollChanged != null)
			{
				OnScrollChanged(_focusedButton);
			}
		}
	}

	private void Awake()
	{
		_instance = this;
	}

	// Use this for initialization
	void Start()
	{
		_scroll = GetComponent<ScrollRect> ();

		Debug.Log (GetComponent<RectTransform> ().anchoredPosition);
		var animals = new List<AnimalButton> ();

		for (int i = 0; i < _scroll.content.childCount; i++)
		{
			animals.Add (_scroll.content.GetChild (i).GetComponent<AnimalButton>());
		}

		AnimalButton animToFocus = null;

		// There is no break, so the last ready tile in child order wins.
		foreach(var anim in animals)
		{
			if(!anim.IsLocked && anim.IsReady)
			{
				animToFocus = anim;
			}
		}

		if(animToFocus == null)
		{
			// If no tile is ready, the first locked full-version tile is focused and its locker
			// flashes; if there is none, the first child is used.
			foreach(var anim in animals)
			{
				if(anim.IsLocked && anim.IsLockedAsPremium)
				{
					animToFocus = anim;
					animToFocus.Flash();
					break;
				}
			}
		}

		if(animToFocus == null)
		{
			animToFocus = animals[0];
		}
		
		FocusOnButtonWithoutAnimation(animToFocus);

        UpdateFirstLastPos();
    }

    private void UpdateFirstLastPos()
    {
        lastAnimalPos = float.MinValue;
		firstAnimalPos = float.MaxValue;

        for (int i = 0; i < _scroll.content.childCount; i++)
        {
            var pos = _scroll.content.GetChild(i).transform.GetComponent<RectTransform>().anchoredPosition.x;

            if (pos > lastAnimalPos)
            {
                lastAnimalPos = pos;
            }

            if (pos < firstAnimalPos)
            {
                firstAnimalPos = pos;
            }
        }
    }

    private IEnumerator FocusOnChild(AnimalButton targetChild)
    {
    	_isFocused = false;

		if( targetChild == null) {
			// Waiting springTime lets the ScrollRect's inertia settle before the nearest tile is
			// chosen.
			yield return new WaitForSeconds(springTime);

			var buttons = new List<AnimalButton>();

			for (int i = 0; i < _scroll.content.childCount; i++) {
	            buttons.Add(_scroll.content.GetChild(i).GetComponent<AnimalButton>());
	        }

	        focusedButton = buttons[0];

	        foreach(var button in buttons) {
	           // Measures world distance from this object's position. Each assignment to
	           // focusedButton fires OnScrollChanged, so listeners can see intermediate tiles
	           // before the nearest one.
	           var distance = (button.GetComponent<RectTransform>().position - transform.GetComponent<RectTransform>().position).magnitude;

	           var focusedDistance = (focusedButton.GetComponent<RectTransform>().position - transform.GetComponent<RectTransform>().position).magnitude;

	           if( distance < focusedDistance )
	           {
	               focusedButton = button;
	           }

	        }

		} else {
			focusedButton = targetChild;
		}

        RectTransform resultRect = focusedButton.GetComponent<RectTransform>();

    	// Negating the tile's x shifts the content so that the tile lands at the content origin; y
    	// stays unchanged.
    	Vector2 targetPosition = new Vector2(-resultRect.anchoredPosition.x, _scroll.content.anchoredPosition.y);

        while (!_touched && !_isFocused) {
			// Each frame closes 10 percent of the gap: a 500-unit gap shrinks to 450 after one
			// frame and to about 174 after ten.
			_scroll.content.anchoredPosition = Vector2.Lerp( _scroll.content.anchoredPosition, targetPosition, 0.1f);

			_isFocused = Mathf.Abs(_scroll.content.anchoredPosition.x - targetPosition.x) <= 0.1f;
			
			if (_isFocused) {
				_scroll.content.anchoredPosition = targetPosition;
			}

			yield return null;
		}
    }

    public void FocusOnButtonWithoutAnimation(AnimalButton targetButton)
    {
    	_isFocused = false;
        RectTransform resultRect = targetButton.GetComponent<RectTransform>();

		Vector2 targetPosition = new Vector2(-resultRect.anchoredPosition.x, _scroll.content.anchoredPosition.y);
		// A drag in progress skips the jump, but the tile still becomes the focused one.
		if (!_touched && !_isFocused)
		{
			_scroll.content.anchoredPosition = targetPosition;

			_isFocused = true;
		}

		focusedButton = targetButton;
	}

 	public void FocusOnButton(AnimalButton targetButton)
 	{
 		if (_activeCoroutine != null) {
			StopCoroutine(_activeCoroutine);
		}

		_activeCoroutine = StartCoroutine(FocusOnChild(targetButton));
 	}

    public void FocuseOnNextButton()
    {
        int id = focusedButton.transform.GetSiblingIndex();

        // Wraps by sibling index. With five children, next from index 4 goes to 0, and previous
        // from 0 goes to 4.
        if ((id + 1) > _scroll.content.childCount - 1)
        {
            id = 0;
        }
        else
        {
            id++;
        }

        FocusOnButton(_scroll.content.GetChild(id).GetComponent<AnimalButton>());
    }

    public void FocusOnPrevButton()
    {
        int id = focusedButton.transform.GetSiblingIndex();

        if ((id - 1) < 0)
        {
            id = _scroll.content.childCount - 1;
        }
        else
        {
            id--;
        }

        FocusOnButton(_scroll.content.GetChild(id).GetComponent<AnimalButton>());
    }

    public void Move(float direction)
    {
        if (Mathf.Approximately(direction, 0))
        {
            return;
        }

        if (direction < 0)
        {
            // Left pushes stop once the content has passed the last tile, and right pushes once it
            // has passed the first. For example, a last tile at x 1200 blocks left pushes once the
            // content is below -1200.
            if (_scroll.content.anchoredPosition.x < -lastAnimalPos)
            {
                _scroll.StopMovement();
                return;
            }
        }
        else if (_scroll.content.anchoredPosition.x > -firstAnimalPos)
        {
            _scroll.StopMovement();
            return;
        }
        

        if (_activeCoroutine != null)
        {
            // Stops the snap so that it does not pull against the push.
            StopCoroutine(_activeCoroutine);
        }

        // Adds to the velocity instead of setting it, so holding an arrow builds speed frame by
        // frame.
        _scroll.velocity += new Vector2(direction, 0);
    }

	public void OnEndDrag (PointerEventData eventData)
	{
		_touched = false;
		if (_activeCoroutine != null) {
			StopCoroutine(_activeCoroutine);
		}

		_activeCoroutine = StartCoroutine(FocusOnChild(null));
    }

	public void OnBeginDrag (PointerEventData eventData)
	{
		_touched = true;
		// Also ends a running snap at its next loop check.
		_isFocused = true;
	}

	/// <summary>
	/// Left empty on purpose: Unity sends begin-drag and end-drag events only to an object that
	/// implements IDragHandler.
	/// </summary>
	public void OnDrag(PointerEventData eventData) { }
}
