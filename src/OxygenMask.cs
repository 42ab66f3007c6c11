using UnityEngine;
using System.Xml.Serialization;
using Schemas;

public class OxygenMask : MonoBehaviour {
	public bool free;
	public Animator myAnimator;
	
	private float timeBeforeDeactive;
	private float timeFromStartOrTrigger;
	
	// Use this for initialization
	void Start () {
		free = true;
		myAnimator = gameObject.GetComponent<Animator>();
		timeFromStartOrTrigger = 0f;
		timeBeforeDeactive = 1f; // After falling down the overhead panel, the mask falls for 1 second
	}
	
	// Update is called once per frame
	void Update () {
		if(myAnimator.enabled) {
			// Stops the animator once the time window has passed, leaving the mask in its last
			// pose.
			if(timeFromStartOrTrigger > timeBeforeDeactive) {
				myAnimator.enabled = false;
			} else {
				timeFromStartOrTrigger += Time.deltaTime;
			}
		}
	}

	public void TriggerMask() {
		myAnimator.enabled = true;
		myAnimator.SetBool("Down", true);
		// CullCompletely stops animating the mask while it is not visible.
		myAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
		timeBeforeDeactive = 2f; // Default time to complete the both the falling animation and the detaching from overhead panel
		timeFromStartOrTrigger = 0f;
	}
	
	public void CanDetach() {
		myAnimator.enabled = true;
		// Restarting the timer gives a fresh 10-second window even if a previous one was running.
		timeBeforeDeactive = 10f; // Time window for detaching the mask is 10 seconds
		timeFromStartOrTrigger = 0f;
	}
}
