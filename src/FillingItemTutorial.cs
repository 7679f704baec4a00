/*
 * Shows a tutorial hand that uses the filling item's tutorial sprite and slides from the item
 * toward the target the item reports. One second after arriving, it finishes and destroys itself.
 * When there is no target, Init finishes at once and does not move the hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FillingItemTutorial : TutorialController
{
    private FillingItemController _fillingItem;
    private GameObject _target;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if (!(interactableObject is FillingItemController))
        {
            return;
        }

        base.Init(interactableObject);

        _fillingItem = (FillingItemController)interactableObject;
        // GetTarget may return null; that case is handled just below by finishing immediately.
        _target = _fillingItem.GetTarget();

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _fillingItem.GetTutorialSprite();

        transform.position = _fillingItem.transform.position;
        transform.localScale = _fillingItem.transform.localScale;
        // Must come after the item's scale is copied, so the hand's world scale is brought back to
        // about 1.
        ResetScale();

        if(_target == null)
        {
            FinishAndReset();
        }
        else
        {
            StartCoroutine(MoveToTarget());
        }        
    }

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private IEnumerator MoveToTarget()
    {
        if (_target == null)
        {
            FinishAndReset();
            yield break;
        }

        // The target's position is read every frame, so the hand follows a target that moves
        // during the animation.
        while (transform.position != _target.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, _target.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }
}
