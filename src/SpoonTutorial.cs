using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a tutorial hand that copies the spoon's sprite and starts at the spoon. The route depends
/// on the spoon's filled flag. A filled spoon goes straight to the plate. An empty spoon goes to
/// the pan, pauses one second, and then goes to the plate. Each route ends with a one-second pause
/// and FinishAndReset, which destroys the object.
/// </summary>
public class SpoonTutorial : TutorialController
{
    private SpoonController _spoon;

    [SerializeField] private float _moveSpeed = 10;

    public override void Init(ITutorialHandler interactableObject)
    {
        if(!(interactableObject is SpoonController))
        {
            return;
        }

        base.Init(interactableObject);

        _spoon = (SpoonController)interactableObject;

        spriteRenederer = GetComponent<SpriteRenderer>();
        spriteRenederer.sprite = _spoon.spriteRenderer.sprite;

        transform.position = _spoon.transform.position;
        // The filled flag is read once in Init; changes afterwards do not switch the route.
        if(_spoon.filled)
        {
            StartCoroutine(MoveToPlate());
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
        // Pan and plate are reached through their static Instance properties, and their positions
        // are read every frame.
        while (transform.position != PanController.Instance.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, PanController.Instance.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }
        // This pause between the two legs gives the empty-spoon route a total of two seconds of
        // waiting, compared with one second for a filled spoon.
        yield return new WaitForSeconds(1f);
        while (transform.position != PlateController.Instance.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, PlateController.Instance.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }

    private IEnumerator MoveToPlate()
    {
        while (transform.position != PlateController.Instance.transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, PlateController.Instance.transform.position, Time.deltaTime * _moveSpeed);
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        FinishAndReset();
    }
}
