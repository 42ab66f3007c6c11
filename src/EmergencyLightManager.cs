using UnityEngine;

/// <summary>
/// The cabin's emergency lighting: On switches on the lights under it (its children), once.
/// </summary>
public class EmergencyLightManager : MonoBehaviour {
	private bool lightsOn;

	public void On () {
		if (lightsOn) {
			return;
		}
		lightsOn = true;
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}
}
