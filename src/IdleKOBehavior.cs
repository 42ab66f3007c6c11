using UnityEngine;

/// <summary>
/// A passenger knocked out in the seat: one of the seated KO poses is played, and the behaviour
/// never completes.
/// </summary>
public class IdleKOBehavior : ElevaidBehavior {
	private static readonly string[] poses = { "IdleSeatedKO03", "IdleSeatedKO03M", "IdleSeatedKO04", "IdleSeatedKO04M", "IdleSeatedKO05", "IdleSeatedKO05M" };

	void Start () {
		completed = false;
		if (GetComponent<Person>().isSeated) {
			Animator myAnimator = GetComponent<Animator>();
			myAnimator.enabled = true;
			myAnimator.CrossFade(poses[Random.Range(0, poses.Length)], 1f);
		}
	}
}
