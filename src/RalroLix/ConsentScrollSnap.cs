/*
 * Snaps a vertical ScrollRect list to the child nearest this object's position. Start and each
 * drag end launch a coroutine that picks that child and eases the content toward it, and a new
 * drag stops the easing. FocusedChild exposes the chosen item to the code that reads the
 * selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace RalroLix
{
	public class ConsentScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		[SerializeField] float 	_offset = 450f;

		/// <summary>
		/// Start fetches this from the same GameObject, and the coroutine uses it.
		/// </summary>
		ScrollRect 				_scroll;
		bool 					_isFocused;
		bool 					_touched;
		Coroutine 				_activeCoroutine;
		GameObject 				_focusedChild;

		public GameObject FocusedChild{
			get{ return _focusedChild; }
		}

		void Start()
		{
			_scroll = GetComponent<ScrollRect>();
			StartFocusing();			
		}

		IEnumerator FocusOnChild(GameObject targetChild = null)
		{
			_isFocused = false;
			// The content must have at least one child, since children[0] is the first candidate;
			// on equal distances the earlier child is kept.
			if (targetChild == null)
			{
				var children = new List<GameObject>();
				for (int i =0; i < _scroll.content.childCount; i++)
				{
					children.Add(_scroll.content.GetChild(i).gameObject);
				}
				_focusedChild = children[0];
				foreach (var child in children)
				{
					float childDist = (child.GetComponent<RectTransform>().position - transform.GetComponent<RectTransform>().position).magnitude;
					float focusedDist = (_focusedChild.GetComponent<RectTransform>().position - transform.GetComponent<RectTransform>().position).magnitude;
					if (childDist < focusedDist)
					{
						_focusedChild = child;
					}
				}
			}
			else
			{
				_focusedChild = targetChild;
			}

			RectTransform resultRect = _focusedChild.GetComponent<RectTransform>();
			// X is left unchanged; for example, a child at anchored y -300, a rect top of 200 and
			// an offset of 450 give a target y of 950.
			Vector2 targetPosition = new Vector2(_scroll.content.anchoredPosition.x, -resultRect.anchoredPosition.y + gameObject.GetComponent<RectTransform>().rect.top + _offset);

			while (!_touched && !_isFocused)
			{
				// Each frame closes 10% of the remaining gap (100 becomes 90, then 81), then snaps
				// exactly once within 0.000001.
				_scroll.content.anchoredPosition = Vector2.Lerp(_scroll.content.anchoredPosition, targetPosition, 0.1f);
				_isFocused = Mathf.Abs(_scroll.content.anchoredPosition.y - targetPosition.y) <= 0.000001f;
				if (_isFocused)
				{
					_scroll.content.anchoredPosition = targetPosition;
				}
				yield return null;
			}
		}
			
		public void OnBeginDrag(PointerEventData eventData)
		{
			_touched = true;
			// Setting _isFocused as well ends the easing loop on its next check.
			_isFocused = true;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_touched = false;
			StartFocusing();
		}

		void StartFocusing()
		{
			// Only one focusing coroutine may drive the content at a time.
			if (_activeCoroutine != null) 
			{
				StopCoroutine(_activeCoroutine);
			}
			_activeCoroutine = StartCoroutine(FocusOnChild());
		}
	}
}
