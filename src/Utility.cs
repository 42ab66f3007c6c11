using UnityEngine;

/// <summary>
/// Helpers for scene lookups, the device language and time-based animation of UI values.
/// </summary>
public static class Utility {
	/// <summary>
	/// Depth-first search of root's descendants (not root itself) for the first one named name.
	/// </summary>
	public static Transform RecursiveSearch (Transform root, string name) {
		for (int i = 0; i < root.childCount; i++) {
			Transform child = root.GetChild(i);
			if (child.name == name) {
				return child;
			}
			Transform found = RecursiveSearch(child, name);
			if (found) {
				return found;
			}
		}
		return null;
	}

	public static SystemLanguage GetApplicationSystemLanguage () {
		return Application.systemLanguage;
	}

	// A sine wave between -1 and 1 that repeats every period seconds.
	public static float SinTimer (float time, float period) {
		return Mathf.Sin(2f * Mathf.PI * time / period);
	}

	/// <summary>
	/// A value between 0 and 1 that ramps up or down on Time.time, so nothing has to tick it. It
	/// rests until StartFadeUp or StartFadeDown; a full sweep takes "time" seconds, which Reset
	/// sets again. A ramp always starts from the current value.
	/// </summary>
	public class Fader {
		public enum Directions { up, down }

		public Directions direction;
		private float startValue;
		private float startTime;
		private float time;
		// Signed sweeps per second; 0 while resting.
		private float rate;

		public Fader (float timeToMax) : this(0f, Directions.up, timeToMax) {
		}

		public Fader (float startValue, Directions direction, float time) {
			this.startValue = Mathf.Clamp01(startValue);
			this.direction = direction;
			this.time = time;
		}

		// Stops where the value is now; the next ramp takes "time" seconds for a full sweep.
		public void Reset (float time) {
			startValue = GetValue();
			rate = 0f;
			this.time = time;
		}

		// speed scales the ramp: 1 sweeps the full range in "time" seconds.
		public void StartFadeUp (float speed) {
			Start(Directions.up, speed);
		}

		public void StartFadeDown (float speed) {
			Start(Directions.down, -speed);
		}

		public float GetValue () {
			if (rate == 0f) {
				return startValue;
			}
			return Mathf.Clamp01(startValue + rate * (Time.time - startTime));
		}

		// The value eased in and out along half a cosine: 0 stays 0 and 1 stays 1.
		public float GetCosValue () {
			return (1f - Mathf.Cos(GetValue() * Mathf.PI)) * 0.5f;
		}

		void Start (Directions direction, float speed) {
			startValue = GetValue();
			startTime = Time.time;
			rate = time > 0f ? speed / time : speed * float.MaxValue;
			this.direction = direction;
		}
	}
}
