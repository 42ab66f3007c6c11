using UnityEngine;

/// <summary>
/// First-person passenger control: mouse look, walking with the right button, and camera blending
/// around seat-block animation transitions.
/// </summary>
public class UserControls : MonoBehaviour {
	public ElevaidEnums.OutputDevice myOutputDevice;
	
	public Sprite fastenSeatBeltsTexture;
	public Sprite unfastenSeatBeltsTexture;
	public Sprite braceTexture;
	public Sprite sitDownTexture;
	public Sprite standUpTexture;
	public Sprite seatOnRaftTexture;
	public Sprite moveLeftTexture;
	public Sprite moveRightTexture;
	public Sprite lifeVestTexture;
	public Sprite oxygenMaskTexture;
	public Sprite luggageTexture;
	public Sprite noLuggageTexture;
	public Sprite exitTexture;
	public Sprite jumpTexture;
	public Sprite pushTexture;
	public Sprite leanLeftTexture;
	public Sprite leanRightTexture;
	public Sprite riseTexture;
	public Sprite bendDownTexture;
	
	public float currentSpeed;
	public bool forceHeadRotation;

	/// <summary>
	/// Base look speeds; UpdateSensitivity scales them by the player preference and may flip their
	/// sign.
	/// </summary>
	protected const float rXSensitivityConst = 80f;
	protected const float rYSensitivityConst = 80f;
	
	protected float rXSensitivity = 80f;
	protected float rYSensitivity = 80f;
	protected float minimumX = -90f;
	protected float maximumX = 90f;
	/// <summary>
	/// The aisle allows looking 10 degrees further down than a seat does.
	/// </summary>
	protected float minimumYAisle = -65f;
	protected float minimumYSeat = -55f;
	protected float maximumY = 45f;
	protected float rotationY;
	protected float rotationX;

	protected Animator myAnimator;
	
	protected Transform cameraParentTransform;
	protected Transform cameraTransform;
	protected Transform cameraPlaceHolder;
	
	protected ElevaidLocomotion locomotion;

	protected UserPassenger userPassenger;
	
	protected bool guiButtonPressed;
	
	public bool interactionEnabled;
	protected float disabledTime;
	protected Quaternion lastEnabledCameraRotation;
	
	protected Transform myTransform;
	protected Collider myCollider;
	protected Rigidbody myRigidbody;
	
	protected int frontBackMovementLayerMask;
	protected int sideMovementLayerMask;
	
	protected PausePanel myPausePanel;
	protected GameObject myPauseButton;
	
	protected MobileUIEnabler moveStickEnabler;
	protected MobileUIEnabler moveStickAreaEnabler;

	/// <summary>
	/// Stores the current camera rotation so Update can blend from it to the head placeholder, and
	/// stops walking at once.
	/// </summary>
	public virtual void DisableInteraction(bool forceHeadRotation) {
		this.interactionEnabled = false;
		// Assumes Awake found "PauseButton"; it throws if the object was missing.
		myPauseButton.gameObject.SetActive(false);
		this.forceHeadRotation = forceHeadRotation;
		this.disabledTime = 0;
		lastEnabledCameraRotation = this.cameraParentTransform.rotation;
		currentSpeed = 0;
		locomotion.Stop();
	}

	public virtual void EnableInteraction() {
		this.interactionEnabled = true;
		myPauseButton.gameObject.SetActive(true);
		this.forceHeadRotation = false;
		
		// Clears the look offsets so the camera faces forward again when control comes back.
		cameraParentTransform.localEulerAngles = new Vector3(0, 0, 0);
		rotationX = 0;
		rotationY = 0;
	}
	
	void Awake () {
		this.myOutputDevice = ElevaidEnums.OutputDevice.MobileDisplay;
	
		// These scene objects must exist when Awake runs, or the lookups throw.
		this.moveStickEnabler = GameObject.Find("MoveStick").GetComponent<MobileUIEnabler>();
		this.moveStickAreaEnabler = GameObject.Find("MoveStickArea").GetComponent<MobileUIEnabler>();
		
		myPausePanel = GameObject.Find("PausePanel").GetComponent<PausePanel>();
		
		myPauseButton = GameObject.Find("PauseButton");

	}
	
	public virtual void ReturnToMenu() {
	}
	
	public void UpdateSensitivity() {
		// The stored 0-100 value maps to a 0.5-1.5 factor; the default 50 gives 1.0, i.e. 80
		// degrees per unit of mouse input.
		float sensitivity = ((float)PlayerPrefs.GetInt("IntSensitivity", 50)/100) + 0.5f;
		
		// Only the exact string "Yes" inverts an axis; a missing key reads as empty and keeps the
		// normal direction.
		if (PlayerPrefs.GetString("InvertVerticalAxis").Equals("Yes")) {
			this.rYSensitivity = -rYSensitivityConst * sensitivity;
		} else {
			this.rYSensitivity = rYSensitivityConst * sensitivity;
		}
		
		if (PlayerPrefs.GetString("InvertHorizontalAxis").Equals("Yes")) {
			this.rXSensitivity = -rXSensitivityConst * sensitivity;
		} else {
			this.rXSensitivity = rXSensitivityConst * sensitivity;
		}
	}
	
	protected virtual void Start () {
		
		this.UpdateSensitivity();
		
		// Masks are built from layer names, so renaming a layer in the project silently changes
		// what the rays hit.
		int personLayerMask = 1 << LayerMask.NameToLayer("Person");
		int exitLayerMask = 1 << LayerMask.NameToLayer("Exit");
		int playerBlockeLayerMask = 1 << LayerMask.NameToLayer("PlayerBlocker");
		int audioZonesMask = 1 << LayerMask.NameToLayer("AudioZones");
		int defaultLayerMask = 1 << LayerMask.NameToLayer("Default");
		
		// MASK 1 - Layers to use for the front-back raycast
		//	1) Person
		//	2) Exit
		
		this.frontBackMovementLayerMask = personLayerMask | exitLayerMask;
		
		// MASK 2 - Layers to use for the left-right raycast
		//	1) Person
		//	2) Exit
		//	3) PlayerBlocker
		//	4) AudioZones
		//	5) Default (Walls)
		
		this.sideMovementLayerMask = personLayerMask | exitLayerMask | playerBlockeLayerMask | audioZonesMask | defaultLayerMask;
		
		this.myAnimator = GetComponent<Animator>();
		userPassenger = GetComponent<UserPassenger>();

		myTransform = GetComponent<Transform>();
		myCollider = GetComponent<Collider>();
		myRigidbody = GetComponent<Rigidbody>();

		if (myRigidbody) {
			myRigidbody.freezeRotation = true;
		}
		
		// These child paths must match the character rig exactly, or later camera updates throw.
		cameraParentTransform = myTransform.Find("UserCameraParent");
		cameraTransform = cameraParentTransform.Find("UserCamera");
		cameraPlaceHolder = myTransform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/CameraPlaceHolder");
		
		this.locomotion = new ElevaidLocomotion(myAnimator);
		
		this.currentSpeed = 0f;
		// Enable Person Interaction at start
		this.interactionEnabled = true;
		this.forceHeadRotation = false;
	}
	
	void Update () {
		if (!this.interactionEnabled) {
			this.disabledTime += Time.deltaTime;
			// Blends toward the head placeholder over 0.8 s; Lerp clamps the factor, so after 0.8
			// s the camera simply tracks the head.
			this.cameraParentTransform.rotation = Quaternion.Lerp(lastEnabledCameraRotation, cameraPlaceHolder.rotation, disabledTime/0.8f);
			
		// If it is "TriggerSeatBlockToAisle", "TriggerOverwingExitLeftToIdle" or "TriggerOverwingExitRightToIdle" the user
		// wants to return to Idle. So we interpolate towars the front facing position!
		} else if (IsSeatBlockToAisleTransition() 
		           	|| IsSeatBlockToOverwingExitTransition()) {
			
			// Lerp between 0 and current mousePos
			float normalizedTime = myAnimator.GetAnimatorTransitionInfo(0).normalizedTime;
			
			// Look offsets shrink toward zero as the transition advances, so the camera ends
			// facing forward.
			float camX = Mathf.Lerp(rotationX, 0f, normalizedTime);
			float camY = Mathf.Lerp(rotationY, 0f, normalizedTime);
			
			cameraParentTransform.localEulerAngles = new Vector3(-camY, camX, 0);
			
			// Reset the rotations as only the lerp must to be applied
			if (normalizedTime > 0.9) {
				rotationX = 0;
				rotationY = 0;
			}
		} else if (IsAisleToSeatBlockTransition()) {
			if (!userPassenger.passiveMode) {
				// Before the user actually steps into the seatblock we have to disable physics and
				// collision. Otherwise the physics engine may start to rotate the user when colliding
				// with the seat and thus the camera spins out of control on very low-fps!
				GetComponent<Rigidbody>().isKinematic = true;
				GetComponent<Rigidbody>().useGravity = false;
				GetComponent<Collider>().isTrigger = true;
			}
		} else {
			bool onSeatBlock = myAnimator.GetBool("OnSeatBlock");
			
			if (onSeatBlock || userPassenger.passiveMode) {
				//If we on a Seatblock we can freely look around ( = try to find somebody to help us!)
				if (Input.GetMouseButton(0)) {
					// Euler y comes back in 0-360; values above 180 are shifted so that e.g. 350
					// becomes -10 before the ±90 clamp.
					rotationX = cameraParentTransform.localEulerAngles.y + Input.GetAxis ("Mouse X") * this.rXSensitivity;
			        if (rotationX > 180f)
			            rotationX -= 360f;
			        rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);
			
			        rotationY += Input.GetAxis("Mouse Y") * this.rYSensitivity;
			        if (onSeatBlock) {
				        	rotationY = Mathf.Clamp(rotationY, minimumYSeat, maximumY);
			        } else {
				        	rotationY = Mathf.Clamp(rotationY, minimumYAisle, maximumY);
			        }
			
			        cameraParentTransform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);

				}
			} else {
				// If we in the "Idle" state, the user used the Mouse to Look-Around
				// To go Forward the user has to press the right mouse button!
				if (Input.GetMouseButton(0) || Input.GetMouseButton(1)) {
					// Outside a seat block, horizontal mouse movement turns the whole body while
					// vertical movement tilts only the camera.
					myTransform.Rotate(0, Input.GetAxis("Mouse X") * this.rXSensitivity, 0);
					
					rotationY += Input.GetAxis("Mouse Y") * this.rYSensitivity;
					rotationY = Mathf.Clamp(rotationY, minimumYAisle, maximumY);
					cameraParentTransform.localEulerAngles = new Vector3(-rotationY, cameraParentTransform.localEulerAngles.y, 0);
				}
				if (Input.GetMouseButton(1)) {
					int personLayerMask = 1 << LayerMask.NameToLayer("Person");
					int exitLayerMask = 1 << LayerMask.NameToLayer("Exit");
					int mask = personLayerMask | exitLayerMask;
					
					// First test a raycast straight forward to see if there is something!
					if (Physics.Raycast(this.myTransform.position + new Vector3(0, 1.25f, 0), this.myTransform.forward, 0.25f, mask)) {
						// Cant move forward!
						currentSpeed = 0f;
						locomotion.Do(0,0);
					} else if (!guiButtonPressed) {
						
						if (!userPassenger.passiveMode) {
							// Only walk when no GUI Button is pressed!

							// Enable Physics and Collision again
							GetComponent<Rigidbody>().isKinematic = false;
							GetComponent<Rigidbody>().useGravity = true;
							GetComponent<Collider>().isTrigger = false;

						}
						
						if (userPassenger.hasLuggage) {
							// With luggage, speed starts at 0.5 and rises by 1/3 per second to at
							// most 1.2; without it, from 0.75 by 1 per second to at most 3.4.
							this.currentSpeed = Mathf.Max(currentSpeed, 0.5f);
							this.currentSpeed = this.currentSpeed + (Time.deltaTime / 3);
							this.currentSpeed = Mathf.Min(currentSpeed, 1.2f);
						} else {
							this.currentSpeed = Mathf.Max(currentSpeed, 0.75f);
							this.currentSpeed = this.currentSpeed + Time.deltaTime;
							this.currentSpeed = Mathf.Min(currentSpeed, 3.4f);
						}
			
						locomotion.Do(currentSpeed, 0);
					}
				} else {
					currentSpeed = 0f;
					locomotion.Do(0,0);
				}
			}
		}
		//If we are not in a transition, set the camera position to the placeholder (= head of the character)
		// this fixes the cameras position - hoewever the character can look around via configurable joints!
		
		if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkRun")) {
			cameraParentTransform.position = cameraPlaceHolder.position;
		}
	}
	
	/// <summary>
	/// True only during the two aisle-to-idle transitions named here; the exact names must match
	/// the animator controller.
	/// </summary>
	private bool IsSeatBlockToAisleTransition() {
		return myAnimator.IsInTransition(0) && (myAnimator.GetAnimatorTransitionInfo(0).IsName("StepOnLeftAisleFrontFacing -> Idle") 
		    || myAnimator.GetAnimatorTransitionInfo(0).IsName("StepOnRightAisleFrontFacing -> Idle"));
	}
	
	private bool IsSeatBlockToOverwingExitTransition() {
		return myAnimator.IsInTransition(0) && (myAnimator.GetAnimatorTransitionInfo(0).IsName("OverwingExitLeft -> Idle") ||
	            myAnimator.GetAnimatorTransitionInfo(0).IsName("OverwingExitRight -> Idle"));
	}
	
	private bool IsAisleToSeatBlockTransition() {
		return myAnimator.IsInTransition (0) && (myAnimator.GetAnimatorTransitionInfo(0).IsName("Idle -> StepOnLeftSeatBlockFrontFacing") 
	            || myAnimator.GetAnimatorTransitionInfo(0).IsName("Idle -> StepOnRightSeatBlockFrontFacing") || myAnimator.GetAnimatorTransitionInfo(0).IsName("Idle -> StepOnLeftSeatBlockBackFacing") 
	            || myAnimator.GetAnimatorTransitionInfo(0).IsName("Idle -> StepOnRightSeatBlockBackFacing"));
	}
}
