/*
 * Places and starts a splash effect where the water stream first enters a trigger, moving it only
 * along the x axis. It stops the splashes once the stream has no particles left. Because of
 * ExecuteInEditMode, this also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WaterTrigger : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem _waterSplashes;

	[SerializeField]
	private ParticleSystem _waterFlow;

	/// <summary>
	/// The buffer is reused across trigger callbacks and filled by GetTriggerParticles.
	/// </summary>
	List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();

	void OnParticleTrigger ()
	{
		// get
		int numEnter = _waterFlow.GetTriggerParticles (ParticleSystemTriggerEventType.Enter, enter);

		if (numEnter <= 0) {
			return;
		}

		// Only the first entering particle sets the splash position; the splash keeps its own y
		// and z.
		ParticleSystem.Particle p = enter [0];

		if (!_waterSplashes.isPlaying) {
			_waterSplashes.Play ();
		}

		_waterSplashes.gameObject.transform.position = new Vector3 (p.position.x, _waterSplashes.gameObject.transform.position.y, _waterSplashes.gameObject.transform.position.z);
	}

	void Update(){
		// The splashes stop once the flow system has no live particles left.
		if (!_waterSplashes.isStopped && _waterFlow.particleCount <= 0) {
			_waterSplashes.Stop ();
		}
	}

}
