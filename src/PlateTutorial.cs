/*
 * Shows a tutorial hand that copies the plate's current sprite, starts on the plate, and slides to
 * the AnimalController singleton's position. One second after arriving, it finishes and destroys
 * itself. The hand's scale is left unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlateTutorial : TutorialController
{
    private PlateController _plate;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if(!(interactableObject is PlateController))
        {
            return;
        }

        base.Init(interactableObject);

        _plate = (PlateController)interactableObject;

        spriteRenederer = GetComponent<SpriteRenderer>();
        // Copies the sprite the plate shows at Init time; later changes to the plate are not
        // mirrored.
        spriteRenederer.sprite = _plate.spriteRenderer.sprite;

        transform.position = _plate.transform.position;
        StartCoroutine(MoveToAnimal());
    }   

    public override void Finish()
    {
        base.Finish();

        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    private IEnumerator MoveToAnimal()
    {
        // The animal's position is read through the singleton each frame, so the hand follows the
        // animal if it moves.
        while (transform.position != AnimalController.Instance.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, AnimalController.Instance.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }
}
