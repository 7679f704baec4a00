/*
 * Keeps the scenario for the current animal and destroys the rest during Awake. Each custom
 * scenario whose animal id matches FeedGameplayContext becomes current; all non-matching ones are
 * deactivated and destroyed. The default scenario is destroyed only when a custom one was chosen.
 */
using Core.Gameplay;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioSelector : MonoBehaviour
{
    [SerializeField] private GameplayBase _defaultScenario;
    [SerializeField] private GameplayContainer[] _customScenarios;

    private void Awake()
    {
        var currentScenario = _defaultScenario;

        List<GameObject> toRemove = new List<GameObject>();
        foreach (var scenario in _customScenarios)
        {
            // Matching entries are neither deactivated nor destroyed. When several match, all of
            // them stay alive and the last one becomes currentScenario.
            if (FeedGameplayContext.Instance.AnimalId.Equals(scenario.animalInfo.AnimalId))
            {
                currentScenario = scenario.gameplay;
            }
            else
            {
                scenario.gameplay.gameObject.SetActive(false);
                toRemove.Add(scenario.gameplay.gameObject);
            }
        }

        foreach (var go in toRemove)
        {
            // DestroyImmediate removes the objects right away rather than at the end of the frame.
            DestroyImmediate(go);
        }

        if(currentScenario!=_defaultScenario)
        {
            DestroyImmediate(_defaultScenario.gameObject);
        }
    }
}
