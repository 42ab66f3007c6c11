using UnityEngine;

/// <summary>
/// Jumps onto the slide of an exit and slides down: the person faces the way the exit (or, on a
/// wing, its SlidePlace) looks, "JumpAndSlide" is triggered, and the person moves at slideSpeed
/// to one metre past the foot of the slide, on the terrain. It completes there, once the animator
/// has left that state.
/// </summary>
public class JumpAndSlideBehavior : ElevaidBehavior {
	public float slideSpeed = 3f;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
	private Vector3 top;
	private Vector3 bottom;
	private float progress;

	void Start () {
		completed = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myPerson = GetComponent<Person>();
		if (myPerson is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			if (myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
		Transform exit = GameObject.Find(target).transform;
		Transform facing = exit.Find("SlidePlace") ? exit.Find("SlidePlace") : exit;
		transform.Rotate(0, Utils.FloorAngle(transform.rotation, facing.rotation), 0);

		// The slide runs along its length from the sill down to the terrain.
		Slide slide = exit.GetComponent<Slide>();
		Renderer slideRenderer = slide && slide.slideGameObject ? slide.slideGameObject.GetComponent<Renderer>() : null;
		float length = slideRenderer ? slideRenderer.bounds.size.x : 3f;
		GameObject terrain = GameObject.Find("TerrainAttachedObjects");
		top = transform.position;
		float ground = terrain ? terrain.transform.position.y : top.y;
		float drop = Mathf.Max(0f, top.y - ground);
		Vector3 forward = new Vector3(transform.forward.x, 0f, transform.forward.z).normalized;
		bottom = top + forward * (Mathf.Sqrt(Mathf.Max(0f, length * length - drop * drop)) + 1f);
		bottom.y = ground;

		myPerson.AssignSeat(null);
		myPerson.chosenExit = target;
		myPerson.currentAisles.Clear();
		new ElevaidLocomotion(myAnimator).Stop();
		myAnimator.SetTrigger("JumpAndSlide");
	}

	void Update () {
		if (completed) {
			return;
		}
		progress = Mathf.Min(1f, progress + slideSpeed * Time.deltaTime / Mathf.Max(0.01f, Vector3.Distance(top, bottom)));
		transform.position = Vector3.Lerp(top, bottom, progress);
		if (progress >= 1f && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName("JumpAndSlide") && !myAnimator.IsInTransition(0)) {
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
			completed = true;
		}
	}

	public override void SafelyDestroy () {
		// Nobody is left halfway down the slide.
		if (!completed) {
			transform.position = bottom;
			if (myPerson is UserPassenger && myUserControls.enabled) {
				myUserControls.EnableInteraction();
			}
		}
		base.SafelyDestroy();
	}
}
