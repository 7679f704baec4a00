using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a tutorial hand that copies the interactable object's sprite and slides to
/// WashableController.Current. One second after arriving, it finishes and destroys itself.
/// </summary>
public class SpongeTutorial : TutorialController
{
    InteractableObjectController _interactableObject;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        // There is no type check here, so base.Init registers this as the current tutorial before
        // the cast. The cast then throws for any handler that is not an
        // InteractableObjectController.
        base.Init(interactableObject);

        _interactableObject = (InteractableObjectController)interactableObject;

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _interactableObject.spriteRenderer.sprite;

        transform.position = _interactableObject.transform.position;
        StartCoroutine(MoveToPlate());
    }   

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private IEnumerator MoveToPlate()
    {
        // WashableController.Current is read every frame, so the hand follows whichever object is
        // current at that moment.
        while (transform.position != WashableController.Current.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, WashableController.Current.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }
}
