// Replacement for the GoKit tween library: moves a transform's position or local position over
// game time with an ease. Tweens advance once a frame from a hidden runner script in the scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GoEaseType {
	Linear,
	QuartIn,
	QuartOut,
	BounceOut
}

public class GoTweenConfig {

	internal Vector3 end;
	internal bool isRelative;
	internal bool isLocal;
	internal GoEaseType easeType;

	public GoTweenConfig position (Vector3 end, bool isRelative = false)
	{
		this.end = end;
		this.isRelative = isRelative;
		isLocal = false;
		return this;
	}

	public GoTweenConfig localPosition (Vector3 end, bool isRelative = false)
	{
		position (end, isRelative);
		isLocal = true;
		return this;
	}

	public GoTweenConfig setEaseType (GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}
}

public static class Go {

	class Tween {
		public Transform target;
		public float duration;
		public float elapsed;
		public Vector3 from;
		public GoTweenConfig config;
	}

	static readonly List<Tween> tweens = new List<Tween> ();
	static GoRunner runner;

	/// <summary>
	/// Moves the target from where it is now to the config's end over duration seconds.
	/// </summary>
	public static void to (Transform target, float duration, GoTweenConfig config)
	{
		if (runner == null) {
			runner = new GameObject ("GoKit").AddComponent<GoRunner> ();
		}
		tweens.Add (new Tween { target = target, duration = duration, from = config.isLocal ? target.localPosition : target.position, config = config });
	}

	// Stops the target's tweens where they are.
	public static void killAllTweensWithTarget (Transform target)
	{
		tweens.RemoveAll (t => ReferenceEquals (t.target, target));
	}

	internal static void Advance ()
	{
		tweens.RemoveAll (t => t.target == null);
		foreach (Tween tween in tweens.ToList ()) {
			tween.elapsed += Time.deltaTime;
			Vector3 to = tween.config.isRelative ? tween.from + tween.config.end : tween.config.end;
			Vector3 now = to;
			if (tween.elapsed < tween.duration) {
				now = tween.from + (to - tween.from) * Ease (tween.config.easeType, tween.elapsed / tween.duration);
			} else {
				tweens.Remove (tween);
			}
			if (tween.config.isLocal) {
				tween.target.localPosition = now;
			} else {
				tween.target.position = now;
			}
		}
	}

	static float Ease (GoEaseType easeType, float t)
	{
		switch (easeType) {
		case GoEaseType.QuartIn:
			return t * t * t * t;
		case GoEaseType.QuartOut:
			return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
		case GoEaseType.BounceOut:
			if (t < 1 / 2.75f) {
				return 7.5625f * t * t;
			}
			if (t < 2 / 2.75f) {
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f) {
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		default:
			return t;
		}
	}
}

class GoRunner : MonoBehaviour {

	void Update ()
	{
		Go.Advance ();
	}
}
