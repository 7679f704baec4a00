/*
 * Hover zones beside the carousel. While the pointer is over one, every frame pushes ScrollSnap by
 * speed; when the pointer leaves, the carousel snaps to the nearest tile after springTime.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwapAnimal : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public enum SwapDirrection {
		Next,
		Prev
	};

	[SerializeField]
	private SwapDirrection dirrection;

	private bool move = false;

	[SerializeField]
	private float speed = 1f;

	public void OnPointerEnter (PointerEventData eventData)
	{
		move = true;
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		move = false;
		ScrollSnap.Instance.FocusOnButton(null);
	}

	// Update is called once per frame
	void Update () {
		if (move) {
			switch (dirrection)
			{
				case SwapDirrection.Next:
					// Next pushes in the negative direction, moving the content left toward later
					// tiles.
					Move (-1f);
					break;
				case SwapDirrection.Prev:
					Move (1f);
					break;
			}

		}
	}

	void Move(float direction)
	{
		ScrollSnap.Instance.Move(direction * speed);
	}
}
