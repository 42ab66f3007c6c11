using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Schemas;

// Exit doors, identified by number
public class Door : MonoBehaviour {
	// Display the status of door. If it's a floor level door whether it's opening
	public GameObject doorModel;
	// Whether this door can be opened by the passengers (e.g.: back doors or not unlocked floor level doors don't)
	public bool openable;
	// Whether the door is opening, only relevant for animated doors
	public bool opening;
	// Whether the door is completely opened (door sliding or door lever pulled down)
	public bool open;
	// Whether any passengers is blocking the way of the door. Denies the animator from closing it
	public bool free;
	// Whether the door is animated (otherwise than floor level door it may simply display opened or closed)
	public bool isFloorLevel;
	// Whether the door is an overwing exit
	public bool isOnWings;
	// Whether the door gameobject is used only as a placeholder for triggers. If true, other components
	// are not initialized. In current version this should hold up to optimize performance
	public bool isPlaceholderOnly;
	
	public Transform handTarget;
	public Animator doorAnimator;
	public Queue<DoorStatusEventType> statusEventQueue;
	
	private AudioSource doorAudioSource;

	// Use this for initialization
	void Start () {
		openable = false;
		opening = false;
		open = false;
		free = true;
		// Animators stay disabled except while a coroutine runs, so a door model rests in its last
		// pose.
		doorAnimator = doorModel.GetComponent<Animator>();
		doorAnimator.enabled = false;
		doorAudioSource = gameObject.GetComponent<AudioSource>();
	}
	
	public void StartOpeningFloorLevel() { StartCoroutine(OpenFloorLevel()); }
	public void StartClosingFloorLevel() { StartCoroutine(ClosedFloorLevel()); }
	public void StartForcingOpenFloorLevel() { StartCoroutine(ForceOpenFloorLevel()); }
	
	// Coroutine for floor level doors which open as well on the emergency slide.
	// The door has a slide which unfolds and then begins to show inflation.
	// The passengers can quickly see that it's safe to go down only wait for a few
	// seconds after the door is opened. We display it for a few seconds for realism
	private IEnumerator OpenFloorLevel() {
		if(doorAnimator) {
			doorAnimator.enabled = true;
			// Open becomes true only after the 3-second wait, so passengers see opening first.
			doorAnimator.SetBool("Opened", true);
			opening = true;
		}
		// Floor level doors play an opening sound
		if(doorAudioSource) {
			doorAudioSource.loop = false;
			doorAudioSource.clip = Resources.Load<AudioClip>("Sounds/Plane/FloorLevelDoorOpening");
			doorAudioSource.Play();
		}
		yield return new WaitForSeconds(3f);
		if(doorAnimator) {
			doorAnimator.enabled = false;
			opening = false;
			open = true;
		}
	}
	// Coroutine for closing floor level door
	private IEnumerator ClosedFloorLevel() {
		if(doorAnimator) {
			doorAnimator.enabled = true;
			doorAnimator.SetBool("Opened", false);
			// Open is cleared at once so nobody treats a closing door as passable.
			open = false;
		}
		yield return new WaitForSeconds(3f);
		if(doorAnimator) {
			doorAnimator.enabled = false;
		}
	}
	// Coroutine for forcing open the floor level door
	private IEnumerator ForceOpenFloorLevel() {
		if(doorAnimator) {
			doorAnimator.enabled = true;
			doorAnimator.SetBool("Opened", true);
			// A zero transition time jumps straight to the Opened state, so the door is open after
			// 0.5 seconds.
			doorAnimator.CrossFade("Opened", 0f);
			opening = true;
		}
		// "Crossfade" forces the searched animation, since floor level doors unfold faster than door handles,
		// the transition period must be set to zero
		yield return new WaitForSeconds(0.5f);
		if(doorAnimator) {
			doorAnimator.enabled = false;
			opening = false;
			open = true;
		}
	}
}
