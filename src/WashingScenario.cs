/*
 * WashingPhaseStep passes one step ID to each of its controllers. WashingScenarioPhase pairs a
 * phase ID with one target object, records whether it has been activated, and can be copied so
 * each plate starts from the inspector's state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WashingPhaseStep
{
    public List<InteractableObjectController> products = new List<InteractableObjectController>();

    public void Activate(string stepId)
    {
        foreach (var info in products)
        {
            info.Activate(stepId);
        }
    }
}

[Serializable]
public class WashingScenarioPhase
{
    public string id;
    public InteractableObjectController targetObject;

    [HideInInspector]
    public bool activated = false;

    /// <summary>
    /// This copies the fields only. The copy refers to the same InteractableObjectController as the
    /// source.
    /// </summary>
    public WashingScenarioPhase(WashingScenarioPhase targetPhase)
    {
        activated = targetPhase.activated;
        id = targetPhase.id;
        targetObject = targetPhase.targetObject;
    }

    public void Activate()
    {
        targetObject.Activate(id);
        activated = true;
    }
}
