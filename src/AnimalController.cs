/*
 * The animal that receives the dish. Its 2D triggers tell a Plate or BakingPot whether it is above
 * the animal, and the dish reads that flag when released. PlayFinishAnimation fires the "Feed"
 * animator trigger. When gameplay finishes successfully, it plays a sound and a coroutine emits
 * bursts of fireworks at random points around a fixed position. Instance is set in Start, so it is
 * null before the first frame of this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Gameplay;
using UnityEngine;

public class AnimalController : MonoBehaviour
{
    public static AnimalController _instance;

    [SerializeField]
    private Vector2 _emissionPosition;
    [SerializeField]
    private float _emissionLen;
    [SerializeField]
    private int _emissionCount = 10;
    [SerializeField]
    private float _emissionDelta = 0.2f;

    public static AnimalController Instance { get => _instance; }

    private void Start()
    {
        _instance = this;
        // Subscribes once per Start.
        GameplayBase.Instance.OnGameplayFinished += EmitCompleteParticles;
    }

    /// <summary>
    /// Failed finishes produce no effect.
    /// </summary>
    private void EmitCompleteParticles(bool success)
    {
        if (success)
        {
            StartCoroutine(StartEmission());
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Marks the emission centre, drawn at absolute world coordinates like the emission itself.
        Gizmos.DrawSphere(new Vector3(_emissionPosition.x, _emissionPosition.y, 0), 0.2f);
    }

    private IEnumerator StartEmission()
    {
        SoundManager.Instance.PlaySound("didIt", true);
        // With the defaults, 10 bursts 0.2 s apart take about 2 s, and each burst emits 30
        // particles inside a circle of radius _emissionLen.
        for (int i = 0; i < _emissionCount; i++)
        {
            var pos = UnityEngine.Random.insideUnitCircle * _emissionLen;
            FXManager.Instance.Emit(pos + _emissionPosition, "fireworks", 30);
            yield return new WaitForSeconds(_emissionDelta);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Relies on the tag to imply the component. A tagged object without a PlateController
        // throws here.
        if (collider.gameObject.CompareTag("Plate"))
        {
            var plate = collider.gameObject.GetComponent<PlateController>();
            plate.SetAboveAnimal(true);
        }

        if (collider.gameObject.CompareTag("BakingPot"))
        {
            var bakingPot = collider.gameObject.GetComponent<BakingTrayController>();
            bakingPot.SetAboveAnimal(true);
        }
    }

    /// <summary>
    /// Clears the flag on exit, so a dish dragged away and released goes back instead of feeding.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Plate"))
        {
            var plate = collider.gameObject.GetComponent<PlateController>();
            plate.SetAboveAnimal(false);
        }

        if (collider.gameObject.CompareTag("BakingPot"))
        {
            var bakingPot = collider.gameObject.GetComponent<BakingTrayController>();
            bakingPot.SetAboveAnimal(false);
        }
    }

    public void PlayFinishAnimation()
    {
        var animator = GetComponent<Animator>();

        // The Animator is optional, and animals without one play nothing.
        if(animator != null)
        {
            animator.SetTrigger("Feed");
        }
    }
}
