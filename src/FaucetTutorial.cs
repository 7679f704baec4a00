/*
 * Tutorial hint for the faucet: a copy of the object's sprite swings left and then right above the
 * object's start position, waits a second and then finishes. Init accepts only interactable
 * objects and starts the movement, and Finish destroys the hint object.
 */
using System.Collections;
using UnityEngine;

public class FaucetTutorial : TutorialController
{
    InteractableObjectController _interactableObject;

    [SerializeField]
    private float _moveSpeed = 4f;

    public override void Init(ITutorialHandler interactableObject)
    {
        // Any other handler is ignored, leaving the hint neither initialised nor moving.
        if (!(interactableObject is InteractableObjectController))
        {
            return;
        }

        base.Init(interactableObject);

        _interactableObject = (InteractableObjectController)interactableObject;
        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _interactableObject.spriteRenderer.sprite;
        transform.position = _interactableObject.transform.position;

        StartCoroutine(Move());
    }

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    IEnumerator Move()
    {
        // The swing points are 3 units to either side and 0.72 units above the start position, so
        // for a start of (0,0) the hint goes to (-3,0.72) and then to (3,0.72).
        Vector3 left = _interactableObject.startPosition + new Vector3(-3f, 0.72f, 0f);
        Vector3 right = _interactableObject.startPosition + new Vector3(3f, 0.72f, 0f);

        while (transform.position != left)
        {
            // At the default speed of 4 units per second, the 6-unit sweep from left to right
            // takes 1.5 seconds.
            transform.position = Vector3.MoveTowards(transform.position, left, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        while (transform.position != right)
        {
            transform.position = Vector3.MoveTowards(transform.position, right, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        
        FinishAndReset();
    }
}
