using UnityEngine;

/// <summary>
/// Drives the walk blend tree of a character's Animator: "Speed" (forward, m/s) and "Direction"
/// (turn, degrees, positive to the right) move towards the requested values, damped each frame.
/// </summary>
public class ElevaidLocomotion {
	private const float speedDampTime = 0.1f;
	private const float directionDampTime = 0.25f;
	private Animator animator;

	public ElevaidLocomotion (Animator animator) {
		this.animator = animator;
	}

	public void Do (float speed, float direction) {
		animator.SetFloat("Speed", speed, speedDampTime, Time.deltaTime);
		animator.SetFloat("Direction", direction, directionDampTime, Time.deltaTime);
	}

	// Stops at once, with no damping, so the character does not drift after its walk ends.
	public void Stop () {
		animator.SetFloat("Speed", 0f);
		animator.SetFloat("Direction", 0f);
	}
}
