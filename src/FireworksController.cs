/*
 * Plays a burst of fireworks when the gameplay finishes successfully. It subscribes at Start, then
 * emits _emissionCount effects at random points within _emissionLen of this object, one every
 * _emissionDelta seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class FireworksController : MonoBehaviour
{
    [SerializeField]
    private float _emissionLen;
    [SerializeField]
    private int _emissionCount = 10;
    [SerializeField]
    private float _emissionDelta = 0.2f;
    private void Start()
    {
        Core.Gameplay.GameplayBase.Instance.OnGameplayFinished += EmitCompleteParticles;
    }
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
        Gizmos.DrawSphere(new Vector3(transform.position.x, transform.position.y, 0), 0.2f);
    }
    private IEnumerator StartEmission()
    {
        for (int i = 0; i < _emissionCount; i++)
        {
            // With the defaults, 10 emissions spaced 0.2 seconds apart span about 2 seconds. The z
            // coordinate is dropped, so the effects sit at z 0.
            Vector2 pos = UnityEngine.Random.insideUnitCircle * _emissionLen;
            FXManager.Instance.Emit(new Vector3(pos.x, pos.y) + new Vector3(transform.position.x, transform.position.y), "fireworks", 20);
            yield return new WaitForSeconds(_emissionDelta);
        }
    }
}
