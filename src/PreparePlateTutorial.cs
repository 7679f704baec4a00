/*
 * Shows a tutorial hand that uses the prepare plate's tutorial sprite and scale and slides from
 * the plate toward the plate's target. One second after arriving, it finishes and destroys itself.
 * When there is no target, Init finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreparePlateTutorial : TutorialController
{
    private PreparePlateController _plate;
    private GameObject _target;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if (!(interactableObject is PreparePlateController))
        {
            return;
        }

        base.Init(interactableObject);

        _plate = (PreparePlateController)interactableObject;
        _target = _plate.GetTarget();

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _plate.GetTutorialSprite();

        transform.position = _plate.transform.position;
        // Scale comes from GetTutorialScale rather than from the plate's transform. ResetScale
        // then brings the hand child back to a world scale of about 1.
        transform.localScale = _plate.GetTutorialScale();
        ResetScale();

        // A null target means there is nothing to point at, so the tutorial ends immediately and
        // unlocks.
        if (_target == null)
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
        if(_target==null)
        {
            FinishAndReset();
            yield break;
        }

        // The target's position is read every frame, so the hand follows the target if it moves.
        while (transform.position != _target.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, _target.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }
}
