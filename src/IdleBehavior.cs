using UnityEngine;
using Schemas;

/// <summary>
/// What a person does with nothing else to do; it never completes. Anyone but the user, who walks
/// under UserControls meanwhile, is brought to a stop. A dead person is left in the pose that the
/// level gave it.
/// </summary>
public class IdleBehavior : ElevaidBehavior {
	void Start () {
		completed = false;
		if (healthCondition != HealthConditionType.Dead && !GetComponent<UserPassenger>()) {
			new ElevaidLocomotion(GetComponent<Animator>()).Stop();
		}
	}
}
