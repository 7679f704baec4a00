/*
 * Shows a tutorial hand that uses the product's tutorial sprite, starts on the product, and slides
 * to the target the product reports. One second after arriving, it finishes and destroys itself.
 * When GetTarget returns null, Init finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProductTutorial : TutorialController
{
    private ProductController _product;
    private GameObject _target;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if(!(interactableObject is ProductController))
        {
            return;
        }

        base.Init(interactableObject);

        _product = (ProductController)interactableObject;
        _target = _product.GetTarget();

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _product.GetTutorialSprite();

        transform.position = _product.transform.position;
        transform.localScale = _product.transform.localScale;
        // Must follow the scale copy so the hand child's world scale returns to about 1 whatever
        // the product's scale is.
        ResetScale();

        if(_target == null)
        {
            FinishAndReset();
        }
        else
        {
            StartCoroutine(MoveToPan());
        }        
    }

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private IEnumerator MoveToPan()
    {
        if (_target == null)
        {
            FinishAndReset();
            yield break;
        }

        // The target is re-read every frame, so the hand tracks a target that moves.
        while (transform.position != _target.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, _target.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        // Ends through FinishAndReset, which also clears tutorialLocked.
        FinishAndReset();
    }
}
