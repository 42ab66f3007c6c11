using UnityEngine;

/// <summary>
/// Gives a passenger a life vest with an animation. Pouch, hand and neck vest meshes are switched
/// on and off in step with animation time. A crew member gets the neck vest at once and skips the
/// animation.
/// </summary>
public class TakeAndWearLifeVestBehavior : ElevaidBehavior {
	private bool completeAfterMoving;
	private Animator myAnimator;
	private Person myPerson;
	private UserControls myUserControls;
	private MeshRenderer lifeVestPouch;
	private SkinnedMeshRenderer lifeVestHand;
	private SkinnedMeshRenderer lifeVestNeck;
	private AudioSource myAudioSource;
	private bool removeAudioSource;
	
	void Start () {
		completed = false;
		myAnimator = GetComponent<Animator>();
		myAnimator.enabled = true;
		myAnimator.SetInteger("IdleVariant", 0);
		myPerson = GetComponent<Person>();
		// get renderer of neck
		Transform lifeVestNeckTransform = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/LifeVest");
		if(lifeVestNeckTransform) {
			lifeVestNeck = lifeVestNeckTransform.GetComponent<SkinnedMeshRenderer>();
		}
		
		if(myPerson is CrewMember) {
			if(lifeVestNeck) {
				lifeVestNeck.enabled = true;
			}
			// Crew finish on the first frame the animator is outside the vest states and not in
			// transition.
			completeAfterMoving = true;
		} else {
			completeAfterMoving = false;
			// get gameobjects so they can be activated in the animation
			if(lifeVestNeck) {
				// get pouch
				Transform lifeVestPouchTransform = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/LifeVest_Pouch");
				if(lifeVestPouchTransform) {
					lifeVestPouch = lifeVestPouchTransform.GetComponent<MeshRenderer>();
				}
				// get hand life vest
				lifeVestHand = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/LifeVest").GetComponent<SkinnedMeshRenderer>();
			}
			// disable interaction
			// no animation yet is using a lifevest
			if(myPerson is UserPassenger) {
				myUserControls = GetComponent<UserControls>();
				if(myUserControls.enabled) {
					myUserControls.DisableInteraction(false);
				}
			}
		}
		// if no existing audiosource create a new one
		removeAudioSource = false;
		myAudioSource = GetComponent<AudioSource>();
		// if there is no audiosource, but the character is close enough to the player
		if(!myAudioSource && Utils.FloorDistance(GameObject.FindGameObjectWithTag("Player").transform.position, transform.position) < 5f) {
			myAudioSource = gameObject.AddComponent<AudioSource>();
			myAudioSource.spatialBlend = 1.0f;
			myAudioSource.maxDistance = 15f;
			removeAudioSource = true;
		}
		if(myAudioSource) { 
			myAudioSource.clip = Resources.Load<AudioClip>("Sounds/LifeVest/TakePutOnLifeVest");
			myAudioSource.volume = 0.1f;
			myAudioSource.loop = false;
		}
	}
	
	void Update () {
		AnimatorStateInfo state = myAnimator.GetCurrentAnimatorStateInfo(0);
		if(state.IsName("TakeAndWearLifeVest") || state.IsName("TakeAndWearLifeVestNoHead")) {
			// close to the end of the animation the lifevest is fully on
			completeAfterMoving = true;
			// make visible sync with the glove hand
			if(lifeVestNeck) {
				// The timeline runs pouch 0.1-0.4, hand 0.4-0.55, then neck from 0.55 on, so
				// exactly one mesh shows past 0.1.
				lifeVestNeck.enabled = state.normalizedTime > 0.55f;
			}
			if(lifeVestHand) {
				lifeVestHand.enabled = state.normalizedTime > 0.4f && state.normalizedTime < 0.55f;
			}
			if(lifeVestPouch) {
				lifeVestPouch.enabled = state.normalizedTime > 0.1f && state.normalizedTime < 0.4f;
			}
		} else if(state.IsName("SitDownOnSeatBlock") || state.IsName("SitDownOnAisle")) {
			// The sit-down states mark the person as seated, so the next idle frame triggers the
			// vest animation instead of sitting again.
			myPerson.isSeated = true;
		} else if(!myAnimator.IsInTransition(0)) {
			if(completeAfterMoving) {
				myPerson.hasLifeVest = true;
				if(myAudioSource) {
					// remove audiosource if created from script
					if(removeAudioSource) {
						Destroy(myAudioSource);
					} else { // restore the volume
						myAudioSource.volume = 1.0f;
					}
				}
				if(myPerson is UserPassenger && myUserControls.enabled) {
					myUserControls.EnableInteraction();
				}
				completed = true;
			} else if(!myPerson.isSeated) {
				// if walking, stop to take the controller
				myAnimator.SetBool("Seated", true);
			} else {
				// take and wear lifevest animation stops the character and takes more time depending on the seat row
				// for user: no head animations play
				if (myPerson is UserPassenger && myUserControls.myOutputDevice == ElevaidEnums.OutputDevice.OculusRift) {
					myAnimator.SetTrigger("TakeAndWearLifeVestNoHead");
				} else {
					myAnimator.SetTrigger("TakeAndWearLifeVest");
				}
				if(myAudioSource && !myAudioSource.isPlaying) {
					myAudioSource.Play();
				}
			}
		}
	}

	public override void SafelyDestroy() {
		// An interrupted behaviour still counts the vest as worn and shows only the neck mesh.
		myPerson.hasLifeVest = true;
		if(lifeVestNeck) {
			lifeVestNeck.enabled = true;
		}
		if(lifeVestHand) {
			lifeVestHand.enabled = false;
		}
		if(lifeVestPouch) {
			lifeVestPouch.enabled = false;
		}
		if(myPerson is UserPassenger && myUserControls.enabled) {
			myUserControls.EnableInteraction();
		}
		// remove the params and the audio source
		if(myAudioSource) {
			if(removeAudioSource) {
				Destroy(myAudioSource);
			} else {
				myAudioSource.volume = 1.0f;
			}
		}
		base.SafelyDestroy();
	}
}
