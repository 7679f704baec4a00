/*
 * Moves a tutorial hand in a straight line between the start and end points supplied by a parallel
 * cutting item. It then waits one second, finishes and destroys itself. The hand's sprite and
 * scale are not changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParallelCuttingTutorial : TutorialController
{
    private CuttingParallelItemController _cuttingItem;
    private Vector3 _targetPoint;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if (!(interactableObject is CuttingParallelItemController))
        {
            return;
        }

        base.Init(interactableObject);

        _cuttingItem = (CuttingParallelItemController)interactableObject;
        // The end point is read once in Init, so later movement of the item does not change where
        // the hand stops.
        _targetPoint = _cuttingItem.GetTutorialEnd();

        spriteRenederer = GetComponent<SpriteRenderer>();

        transform.position = _cuttingItem.GetTutorialStart();

        StartCoroutine(MoveToTarget());
    }

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private IEnumerator MoveToTarget()
    {
        while (transform.position != _targetPoint)
        {
            transform.position = Vector3.MoveTowards(transform.position, _targetPoint, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        // Ends through FinishAndReset, so tutorialLocked is cleared as well as the current
        // tutorial.
        FinishAndReset();
    }
}
