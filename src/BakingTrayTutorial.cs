/*
 * Shows a tutorial hand that uses the baking tray's tutorial sprite, starts on the tray, and
 * slides toward the AnimalController singleton's object. One second after it arrives, it finishes
 * and destroys itself. Init validates the handler, copies the sprite, position and scale, and
 * starts MoveToAnimal. MoveToAnimal ends in FinishAndReset, which runs the Finish override below.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BakingTrayTutorial : TutorialController
{
    private BakingTrayController _bakingTray;
    private GameObject _target;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        // For any other handler type, Init returns before base.Init, so this instance never
        // becomes the current tutorial and stays idle.
        if(!(interactableObject is BakingTrayController))
        {
            return;
        }

        base.Init(interactableObject);

        _bakingTray = (BakingTrayController)interactableObject;
        _target = AnimalController.Instance.gameObject;

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _bakingTray.GetTutorialSprite();

        transform.position = _bakingTray.transform.position;
        transform.localScale = _bakingTray.transform.localScale;
        // Runs after the tray's scale is copied, so the hand child ends up with a world scale of
        // about 1 whatever the tray's scale is.
        ResetScale();

        if(_target == null)
        {
            FinishAndReset();
        }
        else
        {
            StartCoroutine(MoveToAnimal());
        }        
    }

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private IEnumerator MoveToAnimal()
    {
        if (_target == null)
        {
            FinishAndReset();
            yield break;
        }

        // MoveToTowards steps at most Time.deltaTime * _moveSpeed and lands exactly on the target
        // when within one step, so the loop ends. For example, at speed 10 and 60 fps each step is
        // about 0.17 units.
        while (transform.position != _target.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, _target.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }
}
