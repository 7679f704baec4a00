/*
 * Serializable scenario phase holding an id, a flag for activating all steps, and the steps
 * themselves. Activate passes the phase id to each step and then marks the phase activated. The
 * copy constructor copies the id and flags but starts with an empty step list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ScenarioPhase
{
	[HideInInspector]
	public bool activated;

	public string id;
	public bool activateAllSteps = true;
	public List<PhaseStep> steps = new List<PhaseStep>();

    public ScenarioPhase(ScenarioPhase phase)
    {
		activated = phase.activated;
        id = phase.id;
        activateAllSteps = phase.activateAllSteps;
		steps = new List<PhaseStep>();
    }

	public void Activate()
	{
		foreach(var step in steps)
		{
            step.Activate(id);
		}

		activated = true;
	}
}
