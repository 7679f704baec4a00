// Stand-in for LeanTween (a tweening library, not rebuilt): the tweens and delayed calls that the
// project starts, written from its callers. They tick on the player loop: a hidden DontDestroyOnLoad
// GameObject carries the LeanTween component, whose Update advances every tween by Time.deltaTime
// (linear ease). A tween takes its start value when it starts (after its delay), ends on its exact
// target value and then calls its onComplete. A tween whose GameObject was destroyed is dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
	internal bool hasTarget;
	internal GameObject target;
	internal float time;
	internal float delay;
	internal float passed;
	internal bool started;
	internal bool done;
	// Reads the start value and returns the setter of the value at a ratio (null: nothing to set).
	internal Func<Action<float>> begin;
	internal Action<float> apply;
	internal Action onComplete;
	internal Action<float, float> onUpdateRatio;

	/// <summary>Replaces the action called when the tween ends (for delayedCall, its callback).</summary>
	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	/// <summary>Called every tick with the eased value and the ratio of time passed (equal: the ease is linear).</summary>
	public LTDescr setOnUpdateRatio(Action<float, float> onUpdateRatio)
	{
		this.onUpdateRatio = onUpdateRatio;
		return this;
	}
}

public class LeanTween : MonoBehaviour
{
	private static LeanTween _instance;
	private readonly List<LTDescr> _tweens = new List<LTDescr>();

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(new LTDescr { time = delayTime, onComplete = callback });
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		var transform = gameObject.transform;
		return Add(gameObject, time, () =>
		{
			var from = transform.position;
			return ratio => transform.position = from + (to - from) * ratio;
		});
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time) => MoveAxis(gameObject, 0, to, time);

	public static LTDescr moveY(GameObject gameObject, float to, float time) => MoveAxis(gameObject, 1, to, time);

	private static LTDescr MoveAxis(GameObject gameObject, int axis, float to, float time)
	{
		var transform = gameObject.transform;
		return Add(gameObject, time, () =>
		{
			var from = transform.position[axis];
			return ratio =>
			{
				var position = transform.position;
				position[axis] = from + (to - from) * ratio;
				transform.position = position;
			};
		});
	}

	/// <summary>Turns to the target Euler angles, each axis the short way round.</summary>
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		var transform = gameObject.transform;
		return Add(gameObject, time, () =>
		{
			var from = transform.eulerAngles;
			var delta = new Vector3(ShortAngle(from.x, to.x), ShortAngle(from.y, to.y), ShortAngle(from.z, to.z));
			return ratio => transform.eulerAngles = from + delta * ratio;
		});
	}

	/// <summary>Fades the alpha of the GameObject's SpriteRenderer colour.</summary>
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Add(gameObject, time, () =>
		{
			var renderer = gameObject.GetComponent<SpriteRenderer>();
			if (renderer == null)
				return null;

			var from = renderer.color.a;
			return ratio =>
			{
				var color = renderer.color;
				color.a = from + (to - from) * ratio;
				renderer.color = color;
			};
		});
	}

	private static float ShortAngle(float from, float to)
	{
		var delta = (to - from) % 360f;
		return delta > 180f ? delta - 360f : delta < -180f ? delta + 360f : delta;
	}

	private static LTDescr Add(GameObject gameObject, float time, Func<Action<float>> begin)
	{
		return Add(new LTDescr { hasTarget = true, target = gameObject, time = time, begin = begin });
	}

	private static LTDescr Add(LTDescr tween)
	{
		if (_instance == null)
		{
			var go = new GameObject("~LeanTween") { hideFlags = HideFlags.HideAndDontSave };
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<LeanTween>();
		}

		_instance._tweens.Add(tween);
		return tween;
	}

	private void Update()
	{
		// Tweens started by a callback during this pass tick from the next frame.
		_tweens.RemoveAll(t => t.done);
		var count = _tweens.Count;
		for (var i = 0; i < count; i++)
			Tick(_tweens[i], Time.deltaTime);
	}

	private static void Tick(LTDescr tween, float dt)
	{
		if (tween.done)
			return;

		if (tween.hasTarget && tween.target == null)
		{
			tween.done = true;
			return;
		}

		if (tween.delay > 0f)
		{
			tween.delay -= dt;
			if (tween.delay > 0f)
				return;

			dt = -tween.delay;
		}

		if (!tween.started)
		{
			tween.started = true;
			tween.apply = tween.begin?.Invoke();
		}

		tween.passed += dt;
		var ratio = tween.time > 0f ? Math.Min(tween.passed / tween.time, 1f) : 1f;
		tween.apply?.Invoke(ratio);
		tween.onUpdateRatio?.Invoke(ratio, ratio);

		if (ratio >= 1f)
		{
			tween.done = true;
			tween.onComplete?.Invoke();
		}
	}
}
