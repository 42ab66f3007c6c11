using UnityEngine;
using System.Collections;

/// <summary>
/// Moves a seated person sideways from the seat block into the aisle. It waits until the aisle
/// beside them is free and no person or player is in the way, and it holds an aisle lock and a
/// blocking cube while the step plays.
/// </summary>
public class StepOnAisleBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Person person;
	private bool freeAisleLock;
	private Animator myAnimator;
	private string direction;
	private int directionMultiplier;
	private string animationName;
	private NavMeshObstacle navMeshObstacle;
	// cube to invalidate nearby aisle
	private GameObject myCube;
	private float adjustmentTime;
	private Vector3 startPosition;
	private Quaternion startRotation;
	// if the controlled character is a UserPassenger
	private UserControls myUserControls;
	private bool isStartingToMove;

	public string debugString;

	void Start () {
		completed = false;
		completeAfterMoving = false;
		freeAisleLock = false;
		isStartingToMove = false;

		navMeshObstacle = GetComponent<NavMeshObstacle>();
		person = GetComponent<Person>();
		// if the person is a userpassenger, disable interaction
		if(person is UserPassenger) {
			myUserControls = GetComponent<UserControls>();
			// only disable interaction if controls are active
			// can't be disabled in game only
			if(myUserControls.enabled) {
				myUserControls.DisableInteraction(false);
			}
		}
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;

		// With no seat on the left the step goes to the left, so the aisle is taken to be on the
		// open side. The multiplier turns transform.right into that side for the raycasts and the
		// cube offset.
		if(person.GetSeatOnLeft() == null) {
			direction = "Left";
			directionMultiplier = -1;
		} else {
			direction = "Right";
			directionMultiplier = 1;
		}

		if(target == "Backward") {
			animationName = "StepOn" + direction + "AisleBackFacing";
		} else {
			animationName = "StepOn" + direction + "AisleFrontFacing";
		}

		// register start position and rotation to move smoothly to seat position
		startPosition = transform.position;
		startRotation = transform.rotation;
		adjustmentTime = 0.0f;
	}
	
	void Update () {
		if(!isStartingToMove) {
			// This runs only while the step animation is neither playing nor blending in. Before
			// the step that means the idle state, and after it the state that follows the step.
			if(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName) && !myAnimator.IsInTransition(0)) {
				if(completeAfterMoving) {
					if(person is UserPassenger && myUserControls.enabled) {
						myUserControls.EnableInteraction();
					}
					Destroy(myCube);
					person.UnLockAisle();
					completed = true;
				} else {	
					// a userpassenger can pass through without raycasts
					UserPassenger maybeUser = person as UserPassenger;
					if(maybeUser != null && !maybeUser.passiveMode) {
						// An active user passenger moves without the aisle or ray checks, so the
						// player is never blocked by other characters.
						StartMoving();
					} else if(person.IsNearbyAisleFree()) { // space on aisle
						// check only for person layer
						int maskPerson = 1 << LayerMask.NameToLayer("Person");
						int maskPlayer = 1 << LayerMask.NameToLayer("Player");
						int mask = maskPerson | maskPlayer;
						// cast one ray to the front
						// this is done to check for obstacles in front and ensure capsule correctness
						// a single ray prohibits registering different positions on both legs
						// capsule is about 0.7 by default
						// but characters are not centered on 0!
						// therefore the first cast is further front
						// also the first ray is higher since the lemmings are 1.6 tall and their origin point in the middle
						if (!Physics.Raycast(transform.position + new Vector3(0.0f, 0.8f, 0.35f), directionMultiplier * transform.right, 0.65f, mask) &&
						    !Physics.Raycast(transform.position + new Vector3(0.0f, 0.8f, 0.0f), directionMultiplier * transform.right, 0.65f, mask) &&
						    !Physics.Raycast(transform.position + new Vector3(0.0f, 0.8f, -0.35f), directionMultiplier * transform.right, 0.65f, mask) &&
						    !Physics.Raycast(transform.position + new Vector3(0.0f, 0.8f, -0.7f), directionMultiplier * transform.right, 0.65f, mask) ) {
							// The four rays run at z offsets of 0.35, 0, -0.35 and -0.7, each 0.65
							// long. Any hit on the Person or Player layer keeps the character
							// seated for this frame, and the check runs again next frame.
							debugString = "start moving";
							StartMoving();
						} else {
							// Player is in front of this character
							// go back to idle
							debugString = "stop by ray";
							SetIdleVariant();
							// Each blocked frame moves adjustmentTime on by one deltaTime, so the
							// character settles onto the seat pose over about one second of
							// waiting.
							AdjustPositionAndRotationOnSeat();
						}
					} else {
						// no space
						// go back to idle
						debugString = "stop by aisle";
						SetIdleVariant();
						AdjustPositionAndRotationOnSeat();
					}
				}
			}
		}
	}

	void SetIdleVariant() {
		// The chances are 20% variant 1, 15% variant 2, 15% variant 3 and 50% no variant (-1).
		int idleVariant = Random.Range(0,100);
		if (idleVariant < 20) {
			myAnimator.SetInteger("IdleVariant",1);
		} else if(idleVariant < 35) {
			myAnimator.SetInteger("IdleVariant",2);
		} else if(idleVariant < 50) {
			myAnimator.SetInteger("IdleVariant",3);
		} else {
			myAnimator.SetInteger("IdleVariant", -1);
		}
	}

	void AdjustPositionAndRotationOnSeat() {
		// same idea as in StepOnSeatBlockBehavior
		adjustmentTime += Time.deltaTime;
		// The lerp parameter is not clamped to 1 here, and Vector3.Lerp clamps it itself, so the
		// character stays on the seat pose once it reaches it.
		transform.position = Vector3.Lerp(startPosition, person.GetCurrentSeat().gameObject.transform.position, adjustmentTime);
		transform.rotation = Quaternion.Lerp(startRotation, person.GetCurrentSeat().gameObject.transform.rotation, adjustmentTime);
	}
	
	void StartMoving() {
		// isStartingToMove stops Update from starting a second move while the coroutine waits on
		// the animator.
		isStartingToMove = true;
		freeAisleLock = true;
		// put a blocking cube between front of this character and nearby aisle
		person.LockNearbyAisle();

		GameObject cube = GameObject.Find("StepCube");
		// The cube is a copy of the scene object named "StepCube", placed half a unit toward the
		// aisle side and one unit up. It is destroyed when the behaviour finishes or is destroyed.
		myCube = (GameObject)Instantiate(cube, transform.position + new Vector3(directionMultiplier*0.5f, 1f, 0f), new Quaternion(0,0,0,0));
		myCube.transform.parent = cube.transform.parent;
		
		// enable obstacle
		navMeshObstacle.enabled = true;
		
		if(target == "Backward") {
			myAnimator.SetBool("Backwards", true);
		} else {
			myAnimator.SetBool("Backwards", false);
		}
		myAnimator.SetInteger("IdleVariant", 0);
		StartCoroutine(StartAnimation());
	}

	IEnumerator StartAnimation() {
		// The side-step trigger only takes effect from the still idle on the seat block, so
		// setting it earlier could be missed.
		while(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleOnSeatBlockStill")) {
			yield return null;
		}
		myAnimator.SetBool("OnSeatBlock", false);
		myAnimator.SetTrigger("SideStep" + direction);

		while(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
			yield return null;
		}
		isStartingToMove = false;
		// unassign seat
		// blocking assignment
		person.AssignSeat(null);
		completeAfterMoving = true;
		myAnimator.SetInteger("IdleVariant", 0);
	}

	public override void SafelyDestroy() {
		myAnimator.SetInteger("IdleVariant", 0);
		// The aisle lock and cube exist only after StartMoving, so they are cleaned up only then.
		if(freeAisleLock) {
			Destroy(myCube);
			person.UnLockAisle();
			// Interrupted before the seat was released: clear both the seat and the OnSeatBlock
			// flag together so they stay in agreement.
			if(!completeAfterMoving) {
				// OnSeatBlock has to be in sync with the seatAssignment
				myAnimator.SetBool("OnSeatBlock", false);
				person.AssignSeat(null);
			}
		}
		if(!completed && person is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		base.SafelyDestroy();
	}
}
