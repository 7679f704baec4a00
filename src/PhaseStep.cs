/*
 * Serializable data for a scenario step: a step type, counts, a multiplier and the interactable
 * products it activates. ParticleSystemContainer pairs an id with a particle system. Activate
 * passes the owning phase's id to each product.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ParticleSystemContainer
{
	public string id;
	public ParticleSystem system;
}

[Serializable]
public class PhaseStep
{
	private int _counter;

	[HideInInspector]
	public bool activated;

	public StepType stepType;
	public int randomCount;
	public int partCount;
	public float partMultiplier = 1;
	public bool activateAllObjects = true;
	public List<InteractableObjectController> products = new List<InteractableObjectController>();

    public PhaseStep(PhaseStep step)
    {
        stepType = step.stepType;
        randomCount = step.randomCount;
        activateAllObjects = step.activateAllObjects;
        partMultiplier = step.partMultiplier;
        partCount = step.partCount;
        // The product list is copied into a new list, so adding or removing products in the copy
        // leaves the source untouched. The counter and the activated flag are not copied and start
        // at their defaults.
        products = new List<InteractableObjectController>(step.products);
    }

	public int currentStep
	{
		get
		{
			return _counter;
		}
		set
		{
			_counter = value;

		}
	}

	public void Activate(string phaseId)
	{
		foreach(var product in products)
		{
            product.Activate(phaseId);
		}
	}
}
