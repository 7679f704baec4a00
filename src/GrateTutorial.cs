/*
 * Demonstrates grating. The hand takes the grater object's tip sprite, travels from the object to
 * the grater position, and then rubs back and forth across that point twice. After a one-second
 * pause it finishes and destroys itself. The grater position is read once in Init, and the stroke
 * size comes from the _graterDelta field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrateTutorial : TutorialController
{
    private GraterObjectController _graterObject;
    private Vector3 _graterPoint;
    /// <summary>
    /// Set in the inspector; each stroke runs from the grater point minus this offset to the point
    /// plus this offset.
    /// </summary>
    [SerializeField] private Vector3 _graterDelta;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if(!(interactableObject is GraterObjectController))
        {
            return;
        }

        base.Init(interactableObject);

        _graterObject = (GraterObjectController)interactableObject;
        _graterPoint = _graterObject.GetGraterPosition();

        transform.position = _graterObject.transform.position;
        transform.localScale = _graterObject.transform.localScale;
        ResetScale();

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _graterObject.GetTipSprite();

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
        while (transform.position != _graterPoint)
        {
            transform.position = Vector3.MoveTowards(transform.position, _graterPoint, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        // Each pass moves to point - delta and then to point + delta. For example, with the point
        // at (0,0,0) and delta (0.5,0,0), the hand visits x = -0.5, 0.5, -0.5, 0.5 and stops at
        // +delta. The first leg is half length because it starts from the point itself.
        for (int i = 0; i < 2; i++)
        {
            // A zero delta makes every target equal to the point, so these loops exit at once.
            while (transform.position != _graterPoint-_graterDelta)
            {
                transform.position = Vector3.MoveTowards(transform.position, _graterPoint - _graterDelta, Time.deltaTime * _moveSpeed);
                yield return null;
            }
            while (transform.position != _graterPoint + _graterDelta)
            {
                transform.position = Vector3.MoveTowards(transform.position, _graterPoint + _graterDelta, Time.deltaTime * _moveSpeed);
                yield return null;
            }
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }

    
}
