using UnityEngine;

/// <summary>
/// The cabin threats that spread by themselves, Smoke and Fire. When the scenario rewinds they
/// are all put out, and spread again from the restored smoke and fire sources.
/// </summary>
public static class ThreatsManager {
	public static void Reset () {
		foreach (Smoke smoke in Object.FindObjectsOfType<Smoke>()) {
			smoke.SetActive(false);
		}
		foreach (Fire fire in Object.FindObjectsOfType<Fire>()) {
			fire.SetActive(false);
		}
	}
}
