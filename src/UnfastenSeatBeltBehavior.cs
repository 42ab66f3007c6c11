/*
 * Unfastens a character's seat belt after a short random delay of 0.05 to 0.1 seconds, or none for
 * crew and the user passenger. Update waits until the animator is neither in UnfastenSeatBelt nor
 * transitioning, fires the trigger, and on a later such frame clears hasSeatBeltFastened and
 * completes.
 */
using UnityEngine;

public class UnfastenSeatBeltBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Person myCharacter;
	private Animator animator;
	private string direction;
	private int rayCastDirectionMultiplier;
	private float movementDelay;
	private float timeSinceFree;
	private AudioSource myAudioSource;
	private bool playedOnce;
	
	
	void Start () {
		completed = false;
		completeAfterMoving = false;
		myCharacter = GetComponent<Person>();
		animator = GetComponent<Animator>();
		animator.enabled = true;
		movementDelay = Random.Range(0.05f, 0.1f);
		timeSinceFree = 0f;

		playedOnce = false;

		if(myCharacter is CrewMember) {
			movementDelay = 0;
			myAudioSource = GetComponent<AudioSource>();
			myAudioSource.loop = false;
		} else if(myCharacter is UserPassenger) {
			movementDelay = 0;
			myAudioSource = GetComponent<AudioSource>();
			// Only the user passenger is given the belt-opening clip, and only that passenger
			// plays it.
			myAudioSource.clip = Resources.Load<AudioClip>("Sounds/Plane/SeatBeltsOpen");
			myAudioSource.loop = false;
		}
	}


	void Update () {
		if(!animator.GetCurrentAnimatorStateInfo(0).IsName("UnfastenSeatBelt")
		   && !animator.IsInTransition(0)) {
			if(completeAfterMoving) {
				myCharacter.hasSeatBeltFastened = false;
				completed = true;
			} else {
				// small delays before starting to actually increase randomness of untangling process
				timeSinceFree += Time.deltaTime;
				if(timeSinceFree >= movementDelay) {
					animator.SetTrigger("UnfastenSeatBelt");
					// Completion is armed together with the trigger, so the next frame finding the
					// animator outside that state and idle completes.
					completeAfterMoving = true;
					if(myCharacter is UserPassenger && !playedOnce) {
						myAudioSource.Play();
						playedOnce = true;
					}
				}
			}
		}
	}
}
