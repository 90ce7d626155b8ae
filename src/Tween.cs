using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a value from 0 to 1 over a duration, frame by frame, on a GameObject: onStart runs at
/// once, onUpdate gets the eased offset each frame (the last call gets 1), onComplete runs at the
/// end. The tween stops with its GameObject.
/// </summary>
public static class Tween
{
	/// <summary>Plays the tweens of one GameObject (added to it on the first Tween).</summary>
	public class Runner : MonoBehaviour
	{
	}

	public static void Add(GameObject target, float duration, Action<float> onUpdate, Action onComplete = null, EaseType easeType = EaseType.linear)
	{
		Add(target, duration, null, onUpdate, onComplete, easeType);
	}

	public static void Add(GameObject target, float duration, Action<float> onUpdate, EaseType easeType)
	{
		Add(target, duration, null, onUpdate, null, easeType);
	}

	public static void Add(GameObject target, float duration, Action onStart, Action<float> onUpdate, EaseType easeType)
	{
		Add(target, duration, onStart, onUpdate, null, easeType);
	}

	public static void Add(GameObject target, float duration, Action onStart, Action<float> onUpdate, Action onComplete, EaseType easeType = EaseType.linear)
	{
		if (onStart != null)
			onStart();
		Runner runner = target.GetComponent<Runner>();
		if (runner == null)
			runner = target.AddComponent<Runner>();
		if (!target.activeInHierarchy)
		{
			// An inactive object runs no coroutine: the tween ends at once.
			if (onUpdate != null)
				onUpdate(1f);
			if (onComplete != null)
				onComplete();
			return;
		}
		runner.StartCoroutine(Play(duration, onUpdate, onComplete, easeType));
	}

	static IEnumerator Play(float duration, Action<float> onUpdate, Action onComplete, EaseType easeType)
	{
		float time = 0f;
		while (time < duration)
		{
			if (onUpdate != null)
				onUpdate(Evaluate(easeType, time / duration));
			yield return null;
			time += Time.deltaTime;
		}
		if (onUpdate != null)
			onUpdate(1f);
		if (onComplete != null)
			onComplete();
	}

	/// <summary>The eased value of t (0..1).</summary>
	public static float Evaluate(EaseType easeType, float t)
	{
		t = Mathf.Clamp01(t);
		switch (easeType)
		{
		case EaseType.easeInCubic:
			return t * t * t;
		case EaseType.easeOutCubic:
			t -= 1f;
			return t * t * t + 1f;
		case EaseType.easeInOutCubic:
			if (t < 0.5f)
				return 4f * t * t * t;
			t = 2f * t - 2f;
			return 0.5f * t * t * t + 1f;
		case EaseType.easeOutBack:
			const float s = 1.70158f;
			t -= 1f;
			return t * t * ((s + 1f) * t + s) + 1f;
		default:
			return t;
		}
	}
}
