/*
 * Runs a first-person evacuation player each frame. It reads CrossPlatformInputManager axes to
 * turn the camera and body, moves the character with raycast-guarded steps and sorts the
 * passenger's available behaviors into a nine-slot array. DrawNewGUI maps that array onto nine
 * on-screen buttons, labelled in Italian or English according to the PlayerPrefs "Language" key.
 * The chosen behavior reaches ExecuteBehavior either from BehaviorButtonClicked or from
 * stick-triggered automatic actions; ExecuteBehavior logs it and hands it to the passenger. Update
 * relies on Start having filled the label strings, button references and slot array. ReturnToMenu
 * fades out, saves the log and loads the menu scene.
 */
using System;
using System.Collections;
using Schemas;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VR;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Extends UserControls, which supplies the transforms, sensitivities, limits, textures, layer
/// masks and passenger reference used below without being declared here.
/// </summary>
public class EvacGameUserControlsNew : UserControls
{
	public bool showGUI;
	public bool mustShowInflate;
	/// <summary>
	/// Index into myAvailableBehaviors. Update moves it with the d-pad or scroll wheel and snaps it
	/// to the nearest filled slot whenever its slot is empty.
	/// </summary>
	private int currentSelection;
	/// <summary>
	/// Fixed nine-slot table whose index is also the button index. It is rebuilt every frame in
	/// Update, and a null entry means no button for that slot.
	/// </summary>
	private PersonBehaviorType[] myAvailableBehaviors;
	/// <summary>
	/// Cleared by DisableDpad for 0.3 s after each selection move, so a held d-pad steps one slot
	/// at a time instead of one slot per frame.
	/// </summary>
	private bool dpadEnabled;
	/// <summary>
	/// Blend factor for the camera slerp after interaction is enabled. On SonyHMD and MobileDisplay
	/// it grows by deltaTime; on other devices it is pinned to 1, so the camera snaps to its
	/// target.
	/// </summary>
	private float enabledTime;
	private Quaternion lastDisabledTransformRotation;
	/// <summary>
	/// Start pose of the camera blend, captured in EnableInteraction; Update slerps from it toward
	/// the input-driven rotation.
	/// </summary>
	private Quaternion lastDisabledCameraRotation;
	/// <summary>
	/// Matches the nine buttons named BehaviorButton1 to BehaviorButton9 that Start looks up.
	/// </summary>
	private const int MaxBehaviors = 9;

	/// <summary>
	/// Button labels, filled in Start from the language preference and written onto the buttons by
	/// DrawNewGUI.
	/// </summary>
	private string exitFLDoorMessage;
	private string jumpAndSlideMessage;
	private string openDoorMessage;
	private string reachAndOpenDoorLeftMessage;
	private string reachAndOpenDoorRightMessage;
	private string unfastenMessage;
	private string fastenMessage;
	private string sideStepMessage;
	private string standUpMessage;
	private string sitDownMessage;
	private string braceMessage;
	private string unbraceMessage;
	private string dropLuggageMessage;
	private string takeLuggageMessage;
	private string stepOnAisleMessage;
	private string takeLifeVestMessage;
	private string takeOxygenMaskMessage;
	private string inflateLifeVestMessage;
	private string seatOnRaftMessage;
	private string bendDownText;
	private string riseText;
	private string warnLuggagerText;

	/// <summary>
	/// Its width is recomputed in DrawNewGUI from the number of filled slots. Zero width collapses
	/// it.
	/// </summary>
	private RectTransform panelWithBehaviorButtons;
	/// <summary>
	/// Entry i is the scene object "BehaviorButton" + (i + 1), so slot 0 drives BehaviorButton1.
	/// </summary>
	private GameObject[] behaviorButtons;

	public static int stereoShift = 35;

	public EvacGameUserControlsNew ()
	{
	}

	/// <summary>
	/// Resets enabledTime to 0 and captures the current camera rotation, so Update blends from this
	/// pose to the new one. Zeroing rotationX and rotationY restarts the seated look from straight
	/// ahead.
	/// </summary>
	public override void EnableInteraction ()
	{
		this.interactionEnabled = true;

		this.myPauseButton.gameObject.SetActive (true);

		this.forceHeadRotation = false;

		this.enabledTime = 0.0f;
		this.lastDisabledTransformRotation = this.myTransform.rotation;
		this.lastDisabledCameraRotation = this.cameraParentTransform.localRotation;
		this.rotationX = 0.0f;
		this.rotationY = 0.0f;
	}

	protected override void Start ()
	{
		base.Start ();
		this.currentSelection = 0;
		this.dpadEnabled = true;
        // Scaling the head bone to zero hides the character's own head mesh while the rest of the
        // rig keeps animating.
        this.myTransform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head").localScale = new Vector3(0.0f, 0.0f, 0.0f);
        this.myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];
		this.showGUI = false;
		this.mustShowInflate = false;

		// Both "Canvas" and "BehaviorPanel" must exist in the scene; otherwise GetComponent is
		// called on null here.
		RectTransform canvasTransform = GameObject.Find ("Canvas").GetComponent<RectTransform> ();
		RectTransform behaviorPanelTransform = GameObject.Find ("BehaviorPanel").GetComponent<RectTransform> ();

		// Sets the canvas distance and the panel's bottom offset per output device. MobileDisplay
		// has no case, so it keeps the values set in the scene.
		switch(this.myOutputDevice)
		{
		case ElevaidEnums.OutputDevice.DesktopMonitor:
			canvasTransform.localPosition = new Vector3(0.0f, 0.0f, 1.1f);
			behaviorPanelTransform.offsetMin = new Vector2(behaviorPanelTransform.offsetMin.x, -50.0f);
			break;
		case ElevaidEnums.OutputDevice.OculusRift:
			canvasTransform.localPosition = new Vector3(0.0f, 0.0f, 0.75f);
			behaviorPanelTransform.offsetMin = new Vector2(behaviorPanelTransform.offsetMin.x, -120.0f);
			break;
		case ElevaidEnums.OutputDevice.SonyHMD:
			canvasTransform.localPosition = new Vector3(0.0f, 0.0f, 1.6f);
			behaviorPanelTransform.offsetMin = new Vector2(behaviorPanelTransform.offsetMin.x, -20.0f);
			break;
		}

		// Starts fully blended. EnableInteraction later resets this to 0 for a smooth camera
		// transition.
		this.enabledTime = 1.0f;

		// Any value other than "Italiano", including a missing key, selects the English labels.
		if (PlayerPrefs.GetString ("Language").Equals ("Italiano")) {
			this.exitFLDoorMessage = "ESCI";
			this.jumpAndSlideMessage = "SALTA";
			this.openDoorMessage = "APRI";
			this.reachAndOpenDoorLeftMessage = "APRI SX";
			this.reachAndOpenDoorRightMessage = "APRI DX";
			this.unfastenMessage = "SLACCIA";
			this.fastenMessage = "ALLACCIA";
			this.sideStepMessage = "PASSO";
			this.standUpMessage = "ALZATI";
			this.sitDownMessage = "SIEDITI";
			this.braceMessage = "ABBASSATI";
			this.unbraceMessage = "RIALZATI";
			this.dropLuggageMessage = "LASCIA";
			this.takeLuggageMessage = "PRENDI";
			this.stepOnAisleMessage = "PASSO";
			this.takeLifeVestMessage = "PRENDI";
			this.takeOxygenMaskMessage = "PRENDI";
			this.inflateLifeVestMessage = "GONFIA";
			this.seatOnRaftMessage = "SIEDITI";
			this.bendDownText = "ABBASSATI";
			this.riseText = "RIALZATI";
			this.warnLuggagerText = "AVVERTI";
		} else {
			this.exitFLDoorMessage = "EXIT";
			this.jumpAndSlideMessage = "JUMP";
			this.openDoorMessage = "OPEN";
			this.reachAndOpenDoorLeftMessage = "OPEN LEFT";
			this.reachAndOpenDoorRightMessage = "OPEN RIGHT";
			this.unfastenMessage = "RELEASE";
			this.fastenMessage = "FASTEN";
			this.sideStepMessage = "STEP";
			this.standUpMessage = "STAND";
			this.sitDownMessage = "SIT";
			this.braceMessage = "BRACE";
			this.unbraceMessage = "RISE";
			this.dropLuggageMessage = "DROP";
			this.takeLuggageMessage = "TAKE";
			this.stepOnAisleMessage = "STEP";
			this.takeLifeVestMessage = "TAKE";
			this.takeOxygenMaskMessage = "TAKE";
			this.inflateLifeVestMessage = "INFLATE";
			this.seatOnRaftMessage = "SIT";
			this.bendDownText = "BEND";
			this.riseText = "RISE";
			this.warnLuggagerText = "WARN";
		}

		panelWithBehaviorButtons = behaviorPanelTransform.Find ("PanelWithBehaviorButtons").GetComponent<RectTransform> ();
		// Width 0 keeps the panel collapsed until DrawNewGUI finds filled slots.
		panelWithBehaviorButtons.sizeDelta = new Vector2(0.0f, 150.0f);

		behaviorButtons = new GameObject[MaxBehaviors];
		// Each button is looked up before it is deactivated, because GameObject.Find does not
		// return inactive objects; all nine must exist.
		for (int buttonIndex = 0; buttonIndex < MaxBehaviors; buttonIndex ++) {
			behaviorButtons [buttonIndex] = GameObject.Find ("BehaviorButton" + (buttonIndex+1));
			behaviorButtons [buttonIndex].SetActive (false);
		}

		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
	}

	public override void ReturnToMenu ()
	{
		StartCoroutine (FadeOutAndLoadMenu (false));
	}

	/// <summary>
	/// Timeline: interaction stops and a 1.5 s fade starts. The log is saved 0.5 s in, and the menu
	/// loads at 1.5 s, when the fade ends. ReturnToMenu passes false as the completed flag to
	/// SaveLog.
	/// </summary>
	private IEnumerator FadeOutAndLoadMenu(bool completed)
	{
		this.DisableInteraction (false);

		FadeInOut.instance.FadeOut (1.5f);
		yield return new WaitForSeconds (0.5f);

		EvacGameLogger.loggerInstance.SaveLog (completed);

		yield return new WaitForSeconds (1.0f);

		PassengerPersonalizationManager.globalEnableHurt = false;

		SceneManager.LoadScene ("EG_Menu_Mobile");
	}

	/// <summary>
	/// Per frame, in order: the pause toggle, then either the disabled path (camera settles, slots
	/// cleared) or the enabled path (look, move, rebuild slots, selection). After that come the
	/// camera position sync, the GUI redraw and the Oculus recenter.
	/// </summary>
	private void Update()
	{
		// Escape toggles pause whether or not interaction is enabled.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
            if(myPausePanel.paused)
            {
                myPausePanel.ResumeGame();
            }else{
                myPausePanel.PauseGame();
            }
		}

		// True only when the passenger has a seat in a nonzero row. A seat in row 0 takes the
		// standing, aisle branch below.
		bool isLeanning = userPassenger.currentSeat != null && userPassenger.currentSeat.row != 0;

		if (!this.interactionEnabled) {
			// The camera blend toward the placeholder uses t = disabledTime / 0.8, so it is
			// halfway after 0.4 s and complete after 0.8 s (Slerp clamps t at 1).
			this.disabledTime = this.disabledTime + Time.deltaTime;

			if (this.myOutputDevice == ElevaidEnums.OutputDevice.SonyHMD || this.myOutputDevice == ElevaidEnums.OutputDevice.MobileDisplay || this.forceHeadRotation) {
				this.cameraParentTransform.rotation = Quaternion.Slerp (this.lastEnabledCameraRotation, this.cameraPlaceHolder.rotation, this.disabledTime / 0.8f);
			}

			// Empties every slot, so DrawNewGUI shows no buttons while interaction is disabled.
			this.myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];

			// While seated, physics is switched off (kinematic, no gravity, trigger collider) so
			// the body stays in the seat, unless the passenger is in passive mode.
			if (isLeanning && !this.myRigidbody.isKinematic && !this.userPassenger.passiveMode) {
				this.myRigidbody.isKinematic = true;
				this.myRigidbody.useGravity = false;
				this.myCollider.isTrigger = true;
			}
		} else {
			if (this.myOutputDevice == ElevaidEnums.OutputDevice.SonyHMD || this.myOutputDevice == ElevaidEnums.OutputDevice.MobileDisplay) {
				this.enabledTime = this.enabledTime + Time.deltaTime;
			} else {
				this.enabledTime = 1.0f;
			}

			// Seated branch: the head turns inside limits while the body stays fixed.
			if (isLeanning) {
				if (!this.myRigidbody.isKinematic && !this.userPassenger.passiveMode) {
					this.myRigidbody.isKinematic = true;
					this.myRigidbody.useGravity = false;
					this.myCollider.isTrigger = true;
				}

				// This condition and the next are exact complements. The move stick is disabled
				// while seated or during a wing-door behavior and enabled otherwise; the inner
				// checks write the flags only when they change.
				if (this.userPassenger.isSeated ||
					this.userPassenger.mainBehavior.behaviorName == "OpenDoorAndExitOnWings" ||
					this.userPassenger.mainBehavior.behaviorName == "ReachAndOpenDoorOnWings") {

					if (!this.moveStickEnabler.forceDisable) {
						this.moveStickEnabler.forceDisable = true;
						this.moveStickAreaEnabler.forceDisable = true;
					}
				}

				if (!this.userPassenger.isSeated &&
					this.userPassenger.mainBehavior.behaviorName != "OpenDoorAndExitOnWings" &&
					this.userPassenger.mainBehavior.behaviorName != "ReachAndOpenDoorOnWings") {

					if (this.moveStickEnabler.forceDisable) {
						this. moveStickEnabler.forceDisable = false;
						this.moveStickAreaEnabler.forceDisable = false;
					}
				}

				// On SonyHMD and Oculus the stick does not change the seated look. On desktop and
				// mobile the right stick adds sensitivity × deltaTime to rotationX and rotationY,
				// clamped to minimumX–maximumX and minimumYSeat–maximumY.
				switch (this.myOutputDevice) {
				case ElevaidEnums.OutputDevice.SonyHMD:
					break;
				case ElevaidEnums.OutputDevice.OculusRift:
					break;
				case ElevaidEnums.OutputDevice.DesktopMonitor:
					if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0.0f || CrossPlatformInputManager.GetAxis ("VerticalR") != 0.0f) {
						this.rotationX = this.rotationX + CrossPlatformInputManager.GetAxis ("HorizontalR") * this.rXSensitivity * Time.deltaTime;
						// Wraps yaw before clamping: 190 becomes -170, which is then clamped into
						// [minimumX, maximumX].
						if(this.rotationX > 180.0f) {
							this.rotationX = this.rotationX - 360.0f;
						}
						this.rotationX = Mathf.Clamp (this.rotationX, this.minimumX, this.maximumX);
						this.rotationY = this.rotationY + CrossPlatformInputManager.GetAxis ("VerticalR") * this.rYSensitivity * Time.deltaTime;
						this.rotationY = Mathf.Clamp (this.rotationY, this.minimumYSeat, this.maximumY);
					}
					break;
				case ElevaidEnums.OutputDevice.MobileDisplay:
					if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0.0f || CrossPlatformInputManager.GetAxis ("VerticalR") != 0.0f) {
						this.rotationX = this.rotationX + CrossPlatformInputManager.GetAxis ("HorizontalR") * this.rXSensitivity * Time.deltaTime;
						if(this.rotationX > 180.0f) {
							this.rotationX = this.rotationX - 360.0f;
						}
						this.rotationX = Mathf.Clamp (this.rotationX, this.minimumX, this.maximumX);
						this.rotationY = this.rotationY + CrossPlatformInputManager.GetAxis ("VerticalR") * this.rYSensitivity * Time.deltaTime;
						this.rotationY = Mathf.Clamp (this.rotationY, this.minimumYSeat, this.maximumY);
					}
					break;
				}
				// rotationY is negated because a positive Euler X pitches downward, so a positive
				// VerticalR raises the view.
				Quaternion newRot = Quaternion.Euler (new Vector3 (-this.rotationY, this.rotationX, 0.0f));
				// Blend time is enabledTime itself, so on HMD and mobile the camera reaches the
				// stick pose one second after interaction is enabled.
				this.cameraParentTransform.localRotation = Quaternion.Slerp (this.lastDisabledCameraRotation, newRot, this.enabledTime);
			
			} else {
				// Standing: physics is restored so the rigidbody walks and collides normally.
				if (this.myRigidbody.isKinematic) {
					this.myRigidbody.isKinematic = false;
					this.myRigidbody.useGravity = true;
					this.myCollider.isTrigger = false;
				}

				// Collider friction is 0.2/0.2 once an exit has been chosen and 0.1/0.0 otherwise.
				if (userPassenger.chosenExit != string.Empty) {
					myCollider.material.staticFriction = 0.2f;
					myCollider.material.dynamicFriction = 0.2f;
				} else {
					myCollider.material.staticFriction = 0.1f;
					myCollider.material.dynamicFriction = 0.0f;
				}

				if (this.moveStickEnabler.forceDisable) {
					this.moveStickEnabler.forceDisable = false;
					this.moveStickAreaEnabler.forceDisable = false;
				}

				// Standing look: horizontal input yaws the whole body, and only pitch goes to the
				// camera parent.
				Quaternion newCameraRot = Quaternion.identity;

				switch (this.myOutputDevice) {
				case ElevaidEnums.OutputDevice.SonyHMD:
					// On the head-mounted devices only yaw comes from the stick, via
					// Input.GetAxis, and rotationY is not changed. Camera pitch therefore stays at
					// the value EnableInteraction reset.
					if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0.0f) {
						this.myTransform.Rotate (0.0f, Input.GetAxis ("HorizontalR") * this.rXSensitivity * Time.deltaTime, 0.0f);
					}
					newCameraRot = Quaternion.Euler (new Vector3 (-rotationY, 0.0f, 0.0f));
					break;
				case ElevaidEnums.OutputDevice.OculusRift:
					if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0.0f) {
						this.myTransform.Rotate (0.0f, Input.GetAxis ("HorizontalR") * this.rXSensitivity * Time.deltaTime, 0.0f);
					}
					newCameraRot = Quaternion.Euler (new Vector3 (-rotationY, 0.0f, 0.0f));
					break;
				case ElevaidEnums.OutputDevice.DesktopMonitor:
					if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0.0f || CrossPlatformInputManager.GetAxis ("VerticalR") != 0.0f) {
						this.myTransform.Rotate (0.0f, CrossPlatformInputManager.GetAxis ("HorizontalR") * this.rXSensitivity * Time.deltaTime, 0.0f);
						this.rotationY = this.rotationY + CrossPlatformInputManager.GetAxis ("VerticalR") * this.rYSensitivity * Time.deltaTime;
						this.rotationY = Mathf.Clamp (this.rotationY, this.minimumYAisle, this.maximumY);
					}
					newCameraRot = Quaternion.Euler (new Vector3 (-rotationY, 0.0f, 0.0f));
					break;
				case ElevaidEnums.OutputDevice.MobileDisplay:
					if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0.0f || CrossPlatformInputManager.GetAxis ("VerticalR") != 0.0f) {
						this.myTransform.Rotate (0.0f, CrossPlatformInputManager.GetAxis ("HorizontalR") * this.rXSensitivity * Time.deltaTime, 0.0f);
						this.rotationY = this.rotationY + CrossPlatformInputManager.GetAxis ("VerticalR") * this.rYSensitivity * Time.deltaTime;
						this.rotationY = Mathf.Clamp (this.rotationY, this.minimumYAisle, this.maximumY);
					}
					newCameraRot = Quaternion.Euler (new Vector3 (-this.rotationY, 0.0f, 0.0f));
					break;
				}

				// Uses t = enabledTime / 0.8, so the blend completes after 0.8 s on HMD and
				// mobile. Elsewhere t is 1.25, which Slerp clamps to 1.
				this.cameraParentTransform.localRotation = Quaternion.Slerp (this.lastDisabledCameraRotation, newCameraRot, this.enabledTime / 0.8f);
	
				// Forward: a ray 1.25 m above the feet checks 0.25 m ahead, or 0.55 m when bent
				// down; a hit stops the character. Movement is also skipped on frames when
				// guiButtonPressed is set.
				if(CrossPlatformInputManager.GetAxis("Vertical") > 0.0f)
				{
					float frontalCheckDistance = 0.25f;
					if(this.userPassenger.isBentDown)
					{
						frontalCheckDistance = 0.55f;
					}

					if(Physics.Raycast(myTransform.position + new Vector3(0.0f, 1.25f, 0.0f), myTransform.forward, frontalCheckDistance, this.frontBackMovementLayerMask))
					{
						currentSpeed = 0.0f;
						this.locomotion.Do(0.0f, 0.0f);
					}
					else if (!this.guiButtonPressed)
					{
						// Each mode starts at a floor speed and ramps toward a cap. With luggage,
						// 0.3 to 0.6 at deltaTime/5 per frame takes 1.5 s. Bent down, 0.7 to 1.4
						// takes 1.4 s. Otherwise, 0.9 to 2 takes 1.65 s, or 0.9 to 4 takes 4.65 s
						// once an exit is chosen.
						if(userPassenger.hasLuggage)
						{
							// The Max with the floor also resets a leftover negative speed, so
							// switching from backward to forward jumps straight to the start
							// speed.
							currentSpeed = Mathf.Max(currentSpeed, 0.3f);
							currentSpeed = currentSpeed + (Time.deltaTime / 5.0f);
							currentSpeed = Mathf.Min(currentSpeed, 0.6f);	
						}
						else if(userPassenger.isBentDown)
						{
							currentSpeed = Mathf.Max(currentSpeed, 0.7f);
							currentSpeed = currentSpeed + (Time.deltaTime/2);
							currentSpeed = Mathf.Min(currentSpeed, 1.4f);
						}
						else
						{
							currentSpeed = Mathf.Max(currentSpeed, 0.9f);
							currentSpeed = currentSpeed + (Time.deltaTime/1.5f);

							if(userPassenger.chosenExit == string.Empty)
							{
								currentSpeed = Mathf.Min(currentSpeed, 2f);
							}
							else
							{
								currentSpeed = Mathf.Min(currentSpeed, 4f);
							}
						}
						this.locomotion.Do(currentSpeed, 0.0f);
					}
				}
				else if(CrossPlatformInputManager.GetAxis("Vertical") < 0.0f)
				{
					float backwardsCheckDistance = 0.25f;
					if(this.userPassenger.isBentDown)
					{
						backwardsCheckDistance = 0.55f;
					}

					if(Physics.Raycast(myTransform.position + new Vector3(0.0f, 1.25f, 0.0f), -myTransform.forward, backwardsCheckDistance, this.frontBackMovementLayerMask))
					{
						currentSpeed = 0.0f;
						this.locomotion.Do(0.0f, 0.0f);
					}
					else if (!this.guiButtonPressed)
					{
						if(userPassenger.hasLuggage)
						{
							currentSpeed = Mathf.Min(currentSpeed, -0.25f);
							currentSpeed = currentSpeed - (Time.deltaTime/5);
							currentSpeed = Mathf.Max(currentSpeed, -0.5f);
						}
						else if(userPassenger.isBentDown)
						{
							currentSpeed = Mathf.Min(currentSpeed, -0.35f);
							currentSpeed = currentSpeed - (Time.deltaTime/3);
							currentSpeed = Mathf.Max(currentSpeed, -0.7f);
						}
						else
						{
							currentSpeed = Mathf.Min(currentSpeed, -0.5f);
							currentSpeed = currentSpeed - (Time.deltaTime/3);
							currentSpeed = Mathf.Max(currentSpeed, -1f);
						}
						this.locomotion.Do(currentSpeed, 0.0f);
					}
				}
				else
				{
					// No vertical input brings the character to an immediate stop.
					currentSpeed = 0.0f;
					this.locomotion.Do(0.0f, 0.0f);
				}

				// Side steps cast 0.5 m sideways on sideMovementLayerMask. Only non-trigger hits,
				// or trigger hits on the Person or Exit layers, block the step. The position moves
				// directly by axis × deltaTime, which is 1 m/s at full deflection.
				if (CrossPlatformInputManager.GetAxis ("Horizontal") > 0.0f) {
					RaycastHit hitInfo;
					bool rightCheck = Physics.Raycast(myTransform.position + new Vector3(0.0f, 1.25f, 0.0f),
						myTransform.right,
						out hitInfo,
						0.5f,
						sideMovementLayerMask);

					if(!rightCheck || (hitInfo.collider.isTrigger && hitInfo.transform.gameObject.layer != LayerMask.NameToLayer("Person") && hitInfo.transform.gameObject.layer != LayerMask.NameToLayer("Exit")))
					{
						if (!this.guiButtonPressed) {
							myTransform.position = myTransform.position + myTransform.right * Time.deltaTime * CrossPlatformInputManager.GetAxis ("Horizontal");
						}
					}
				} else if (CrossPlatformInputManager.GetAxis ("Horizontal") < 0.0f) {
					RaycastHit hitInfo;
					bool leftCheck = Physics.Raycast(myTransform.position + new Vector3(0.0f, 1.25f, 0.0f),
						-myTransform.right,
						out hitInfo,
						0.5f,
						sideMovementLayerMask);

					if(!leftCheck || (hitInfo.collider.isTrigger && hitInfo.transform.gameObject.layer != LayerMask.NameToLayer("Person") && hitInfo.transform.gameObject.layer != LayerMask.NameToLayer("Exit")))
					{
						if (!this.guiButtonPressed) {
							// The axis is negative here, so adding right × axis moves the
							// character left.
							myTransform.position = myTransform.position + myTransform.right * Time.deltaTime * CrossPlatformInputManager.GetAxis ("Horizontal");
						}
					}
				}
			}

			// Rebuilt on every enabled frame, seated or standing, so a behavior that leaves the
			// passenger's list loses its button on the next frame.
			this.myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];

			// Fixed slots: 0 left wing door, 1 stand/sit, 2 seat belt, 3 right wing door or brace,
			// 4 raft, 5 luggage/warn, 6 jump or floor-level door, 7 vest/mask/inflate, 8
			// bend/rise. A later behavior that maps to the same slot overwrites an earlier one.
			// Skipped names get no button.
			if (this.userPassenger.avaiableBehaviors.Count > 0) {
				int buttonIndex = 0;

				bool objectSelected = false;
				
				foreach (PersonBehaviorType availableBehavior in this.userPassenger.avaiableBehaviors) {
					switch (availableBehavior.Name) {
						case "BendDown":
							if(!SimulationManager.simulationManagerInstance.evacuationIsOnWater)
							{
								buttonIndex = 8;
							}else{
								continue;
							}
							break;
						case "Rise":
							buttonIndex = 8;
							break;
						case "ExitFLDoorOnRaft":
						// Floor-level exits get no button: they run as soon as the stick is pushed
						// forward past 0.3, after clearing the bent-down state.
						if(CrossPlatformInputManager.GetAxis("Vertical") > 0.3f) //facing the door
						{
							this.myAnimator.SetBool("BentDown", false);
							this.userPassenger.isBentDown = false;
							this.ExecuteBehavior (availableBehavior);
							objectSelected = true;
						}else{
							continue;
						}
							break;
						case "ExitFLDoorOnWings":
						if(CrossPlatformInputManager.GetAxis("Vertical") > 0.3f) //facing the door
						{
							this.myAnimator.SetBool("BentDown", false);
							this.userPassenger.isBentDown = false;
							this.ExecuteBehavior (availableBehavior);
							objectSelected = true;
						}
							else{
							continue;
							}
							break;
						case "ExitOverwingDoor":
							continue;
						case "JumpAndSlide":
							buttonIndex = 6;
							break;
						case "Lean":
							continue;
						case "OpenFloorLevelDoor":
							buttonIndex = 6;
							break;
						case "OpenOverwingDoor":
							continue;
						case "OpenDoorAndExitOnWings":
							if(availableBehavior.Target.StartsWith("Left"))
							{
								buttonIndex = 0;
							}else{
								buttonIndex = 3;
							}
							break;
						case "ReachAndOpenDoorOnWings":
							if(availableBehavior.Target.StartsWith("Left"))
							{
								buttonIndex = 0;
							}else{
								buttonIndex = 3;
							}
							break;
						case "UnfastenSeatBelt":
							buttonIndex = 2;
							break;
						case "FastenSeatBelt":
							buttonIndex = 2;
							break;
						case "SideStep":{
							// Camera yaw is in [0, 360). A right-hand step fires when the stick is
							// pushed right past 0.4, or when yaw is between 45 and 170 and forward
							// input exceeds 0.6. For example, yaw 90 with Vertical 0.8 executes
							// the step.
							float yRot = this.cameraTransform.rotation.eulerAngles.y;

							if (availableBehavior.Target.Contains ("Right")) {
								if (CrossPlatformInputManager.GetAxis ("Horizontal") > 0.4f ||
								    (yRot >= 45.0f && yRot <= 170.0f && CrossPlatformInputManager.GetAxis ("Vertical") > 0.6f)) {
									this.ExecuteBehavior (availableBehavior);
									objectSelected = true;
								} else {
									continue;
								}
							} else {
								if (CrossPlatformInputManager.GetAxis ("Horizontal") < -0.4f ||
								    (yRot >= 190.0f && yRot <= 315.0f && CrossPlatformInputManager.GetAxis ("Vertical") > 0.6f)) {
									this.ExecuteBehavior (availableBehavior);
									objectSelected = true;
								} else {
									continue;
								}
							}
						}
							break;
						case "StandUp":
							if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.PostImpact)
							{
								buttonIndex = 1;
							}else{
								continue;
							}
							break;
						case "SitDown":
							buttonIndex = 1;
							break;
						case "Brace":
						    // Brace gets no slot after impact or while taxiing.
						    if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.PostImpact || SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.Taxi) {
						        continue;
						    }
						        buttonIndex = 3;
						    break;
						case "Unbrace":
							buttonIndex = 3;
							break;
						case "DropLuggage":
							buttonIndex = 5;
							break;
						case "StepOnAisle":{
							float yRot = this.cameraTransform.rotation.eulerAngles.y;

							// From a left seat, or from a central seat nearer the right, the aisle
							// step needs rightward input; from any other seat it needs leftward
							// input.
							if(this.userPassenger.IsOnLeftSeat() || this.userPassenger.IsOnCentralSeatCloserToRight())
							{
								if (CrossPlatformInputManager.GetAxis ("Horizontal") > 0.4f ||
									(yRot >= 45.0f && yRot <= 170.0f && CrossPlatformInputManager.GetAxis ("Vertical") > 0.6f)) {
									this.ExecuteBehavior(availableBehavior);
									objectSelected = true;
								}else{
									continue;
								}
							}else{
								if (CrossPlatformInputManager.GetAxis ("Horizontal") < -0.4f ||
									(yRot >= 190.0f && yRot <= 315.0f && CrossPlatformInputManager.GetAxis ("Vertical") > 0.6f)) {
									this.ExecuteBehavior(availableBehavior);
									objectSelected = true;
								}else{
									continue;
								}
							}
						}
							break;
						case "StepOnSeatBlock":
							continue;
						case "TakeLuggage":
							buttonIndex = 5;
							break;
						case "SeatOnRaft":
							buttonIndex = 4;
							break;
						case "TakeAndWearLifeVest":
							if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.PostImpact)
							{
								buttonIndex = 7;
							}else{
								continue;
							}
							break;
						case "TakeAndWearOxygenMask":
						if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() != FlightPhaseType.PostImpact)
						{
							buttonIndex = 7;
						}else{
							continue;
						}
							break;
						case "InflateLifeVest":{
								// Counts the behaviors that would remain, leaving out Lean,
								// BendDown, StepOnSeatBlock and Push. {InflateLifeVest, Lean,
								// SitDown} gives 2, so the button shows; {InflateLifeVest,
								// BendDown} gives 1, so it is hidden unless mustShowInflate is
								// set.
								int availableBehaviorsNumber = userPassenger.avaiableBehaviors.Count;
								foreach (PersonBehaviorType behavior in userPassenger.avaiableBehaviors) {
									if(behavior.Name.Equals("Lean") || behavior.Name.Equals("BendDown") || behavior.Name.Equals("StepOnSeatBlock")|| behavior.Name.Equals("Push"))
									{
										availableBehaviorsNumber = availableBehaviorsNumber-1;
									}
								}
								if (availableBehaviorsNumber > 1 || mustShowInflate)
								{
									buttonIndex = 7;
								}else{
									continue;
								}
							}
							break;
						case "WarnLuggager":
							buttonIndex = 5;
							break;
						default:
							continue;
					}

					// After an automatic execution the loop stops, so the remaining behaviors get
					// no slot this frame.
					if(objectSelected)
					{
						break;
					}

					this.myAvailableBehaviors [buttonIndex] = availableBehavior;
				}

				// Left, up or scroll-up moves to the previous filled slot; right, down or
				// scroll-down moves to the next one. If no filled slot exists in that direction,
				// the selection stays put.
				if (this.dpadEnabled) {
					int oldCurrentSelection = this.currentSelection;

					if (CrossPlatformInputManager.GetAxis ("HorizontalD") < 0.0f ||
					    CrossPlatformInputManager.GetAxis ("VerticalD") > 0.0f ||
					    CrossPlatformInputManager.GetAxis ("Mouse ScrollWheel") > 0.0f) {
						int i = this.currentSelection - 1;

						while (i >= 0 && this.myAvailableBehaviors [i] == null) {
							i--;
						}
						if (i >= 0) {
							this.currentSelection = i;
						}
					} else if (CrossPlatformInputManager.GetAxis ("HorizontalD") > 0.0f ||
					           CrossPlatformInputManager.GetAxis ("VerticalD") < 0.0f ||
					           CrossPlatformInputManager.GetAxis ("Mouse ScrollWheel") < 0.0f) {
						int i = this.currentSelection + 1;

						while (i < this.myAvailableBehaviors.Length && this.myAvailableBehaviors [i] == null) {
							i++;
						}
						if (i < this.myAvailableBehaviors.Length) {
							this.currentSelection = i;
						}
					}

					if (oldCurrentSelection != this.currentSelection) {
						this.StartCoroutine (this.DisableDpad ());
					}
				}

				// Snaps an empty selection to the nearest filled slot. The values 1000 and -1000
				// mark a side with none, and ties go forward. For example, from 4 with slots 1 and
				// 6 filled: forward distance 2 beats backward distance 3, giving 6. With every
				// slot empty the selection is unchanged.
				if (this.myAvailableBehaviors [this.currentSelection] == null) {
					int currentFront = this.currentSelection;
					int currentBack = this.currentSelection;

					while (this.myAvailableBehaviors [currentFront] == null && currentFront < MaxBehaviors-1) {
						currentFront++;
					}
					if (this.myAvailableBehaviors [currentFront] == null) {
						currentFront = 1000;
					}

					while (this.myAvailableBehaviors [currentBack] == null && currentBack > 0) {
						currentBack--;
					}
					if (this.myAvailableBehaviors [currentBack] == null) {
						currentBack = -1000;
					}

					if (currentBack != -1000 || currentFront != 1000) {
						if (currentFront - this.currentSelection <= this.currentSelection - currentBack) {
							this.currentSelection = currentFront;
						} else {
							this.currentSelection = currentBack;
						}
					}
				}
			}
		}

		// Outside the WalkRun state the camera parent is pinned to the placeholder position.
		if (!this.myAnimator.GetCurrentAnimatorStateInfo (0).IsName ("WalkRun")) {
			this.cameraParentTransform.position = this.cameraPlaceHolder.position;
		}

		this.DrawNewGUI ();

		if (this.myOutputDevice == ElevaidEnums.OutputDevice.OculusRift) {
			if (CrossPlatformInputManager.GetButton ("ResetTracking")) {
				// On Oculus, holding the ResetTracking button recenters head tracking.
				InputTracking.Recenter ();
			}
		}
	}

	/// <summary>
	/// Holds the d-pad lockout for 0.3 s and then releases it.
	/// </summary>
	private IEnumerator DisableDpad()
	{
		this.dpadEnabled = false;
		yield return new WaitForSeconds(0.3f);
		this.dpadEnabled = true;
	}

	/// <summary>
	/// Shows buttons only while the scenario is not completed, interaction is enabled and showGUI
	/// is set. Clearing guiButtonPressed here re-allows the movement that ExecuteBehavior
	/// suppressed.
	/// </summary>
	private void DrawNewGUI()
	{
		if (!this.userPassenger.scenarioCompleted && this.interactionEnabled && this.showGUI) {
			this.guiButtonPressed = false;

			int myAvailableBehaviorsNumber = 0;
			for (int behaviorIndex = 0; behaviorIndex < this.myAvailableBehaviors.Length; behaviorIndex++) {
				if (this.myAvailableBehaviors [behaviorIndex] != null) {
					myAvailableBehaviorsNumber++;
				}
			}

			if (myAvailableBehaviorsNumber > 0) {
				// The width fits each 150-wide button plus 25-unit gaps: 3 buttons give 3 × 150 +
				// 2 × 25 = 500.
				this.panelWithBehaviorButtons.sizeDelta = new Vector2(150*myAvailableBehaviorsNumber + (myAvailableBehaviorsNumber-1)*25, 150.0f);

				string buttonText;
				Sprite buttonImage;

				for(int behaviorIndex = 0; behaviorIndex< this.myAvailableBehaviors.Length; behaviorIndex++)
				{
					if(this.myAvailableBehaviors[behaviorIndex] != null)
					{

						PersonBehaviorType availableBehavior = this.myAvailableBehaviors [behaviorIndex];
						buttonText = string.Empty;
						buttonImage = null;

						// Picks the label and sprite by name. Cases that continue neither activate
						// nor hide the button, so it keeps its previous state.
						switch (availableBehavior.Name) {
						case "BendDown":
							buttonText += this.bendDownText;
							buttonImage = this.bendDownTexture;
							break;
						case "Rise":
							buttonText += this.riseText;
							buttonImage = this.riseTexture;
							break;
						case "ExitFLDoorOnRaft":
							buttonText += this.exitFLDoorMessage;
							buttonImage = this.exitTexture;
							break;
						case "ExitFLDoorOnWings":
							buttonText += this.exitFLDoorMessage;
							buttonImage = this.exitTexture;
							break;
						case "ExitOverwingDoor":
							continue;
						case "JumpAndSlide":
							buttonText += this.jumpAndSlideMessage;
							buttonImage = this.jumpTexture;
							break;
						case "Lean":
							continue;
						case "OpenFloorLevelDoor":
							buttonText += this.openDoorMessage;
							buttonImage = this.exitTexture;
							break;
						case "OpenOverwingDoor":
							continue;
						case "OpenDoorAndExitOnWings":
							if (availableBehavior.Target.StartsWith ("Left")) {
								buttonText += this.reachAndOpenDoorLeftMessage;
							} else {
								buttonText += this.reachAndOpenDoorRightMessage;
							}
							buttonImage = this.exitTexture;
							break;
						case "ReachAndOpenDoorOnWings":
							if (availableBehavior.Target.StartsWith ("Left")) {
								buttonText += this.reachAndOpenDoorLeftMessage;
							} else {
								buttonText += this.reachAndOpenDoorRightMessage;
							}
							buttonImage = this.exitTexture;
							break;
						case "UnfastenSeatBelt":
							buttonText += this.unfastenMessage;
							buttonImage = this.unfastenSeatBeltsTexture;
							break;
						case "FastenSeatBelt":
							buttonText += this.fastenMessage;
							buttonImage = this.fastenSeatBeltsTexture;
							break;
						case "SideStep":
							buttonText += this.sideStepMessage;
							if (availableBehavior.Target != null && availableBehavior.Target.Contains ("Right")) {
								buttonImage = this.moveRightTexture;
							} else {
								buttonImage = this.moveLeftTexture;
							}
							break;
						case "StandUp":
							if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.PostImpact)
							{
								buttonText += this.standUpMessage;
								buttonImage = this.standUpTexture;
							}else{
								continue;
							}
							break;
						case "SitDown":
							buttonText += this.sitDownMessage;
							buttonImage = this.sitDownTexture;
							break;
						case "Brace":
						    if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.PostImpact) {
						            continue;                           
						    }
						        buttonText += this.braceMessage;
						        buttonImage = this.braceTexture;
						    break;
						case "Unbrace":
							buttonText += this.unbraceMessage;
							buttonImage = this.sitDownTexture;
							break;
						case "DropLuggage":
							buttonText += this.dropLuggageMessage;
							buttonImage = this.noLuggageTexture;
							break;
						case "StepOnAisle":
							buttonText += this.stepOnAisleMessage;
							if(this.userPassenger.IsOnLeftSeat() || this.userPassenger.IsOnCentralSeatCloserToRight())
							{
								buttonImage = this.moveRightTexture;
							}else{
								buttonImage = this.moveLeftTexture;
							}
							break;
						case "StepOnSeatBlock":
							continue;
						case "TakeLuggage":
							buttonText += this.takeLuggageMessage;
							buttonImage = this.luggageTexture;
							break;
						case "SeatOnRaft":
							buttonText += this.seatOnRaftMessage;
							buttonImage = this.seatOnRaftTexture;
							break;
						case "TakeAndWearLifeVest":
							if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() == FlightPhaseType.PostImpact)
							{
								buttonText += this.takeLifeVestMessage;
								buttonImage = this.lifeVestTexture;
							}else{
								continue;
							}
							break;
						case "TakeAndWearOxygenMask":
						if(SimulationManager.simulationManagerInstance.GetCurrentFlightPhase() != FlightPhaseType.PostImpact)
						{
							buttonText += this.takeOxygenMaskMessage;
							buttonImage = this.oxygenMaskTexture;
						}else{
							continue;
						}
							break;
						case "InflateLifeVest":
							buttonText += this.inflateLifeVestMessage;
							buttonImage = this.lifeVestTexture;
							break;
						case "WarnLuggager":
							buttonText += this.warnLuggagerText;
							buttonImage = this.noLuggageTexture;
							break;
						default:
							continue;
						}

						this.behaviorButtons[behaviorIndex].SetActive(true);

						this.behaviorButtons[behaviorIndex].transform.Find("Text").GetComponent<Text>().text = buttonText;
						this.behaviorButtons[behaviorIndex].transform.Find("Image").GetComponent<Image>().sprite = buttonImage;
					}else{
						behaviorButtons[behaviorIndex].SetActive(false);
					}
				}

			} else {
				// These branches only collapse the panel width and do not deactivate the buttons.
				this.panelWithBehaviorButtons.sizeDelta = new Vector2(0.0f, 150.0f);
			}
		} else {
			this.panelWithBehaviorButtons.sizeDelta = new Vector2(0.0f, 150.0f);
		}
	}

	/// <summary>
	/// indexOfButton is a slot index from 0 to 8 and must be within the array. Door and jump
	/// actions first clear the bent-down state. Wing-door actions then move the player to the
	/// target object's "AislePlace" child, which must exist.
	/// </summary>
	public void BehaviorButtonClicked(int indexOfButton)
	{
		if(this.myAvailableBehaviors[indexOfButton] != null)
		{
			if (this.myAvailableBehaviors [indexOfButton].Name == "JumpAndSlide" ||
			    this.myAvailableBehaviors [indexOfButton].Name == "OpenFloorLevelDoor" ||
			    this.myAvailableBehaviors [indexOfButton].Name == "OpenDoorAndExitOnWings" ||
			    this.myAvailableBehaviors [indexOfButton].Name == "ReachAndOpenDoorOnWings" ||
			    this.myAvailableBehaviors [indexOfButton].Name == "StepOnSeatBlock") {
				this.myAnimator.SetBool ("BentDown", false);
				this.userPassenger.isBentDown = false;
			}
			
			if(this.myAvailableBehaviors[indexOfButton].Name == "OpenDoorAndExitOnWings" ||
			   this.myAvailableBehaviors[indexOfButton].Name == "ReachAndOpenDoorOnWings")
			{
				this.myTransform.position = GameObject.Find(this.myAvailableBehaviors[indexOfButton].Target).GetComponent<Transform>().Find("AislePlace").position;
			}

			// Clears the UI selection so the clicked button does not stay selected.
			EventSystem.current.SetSelectedGameObject (null);
			this.ExecuteBehavior (this.myAvailableBehaviors[indexOfButton]);
		}
	}

	/// <summary>
	/// Sets guiButtonPressed, which blocks walking and side steps in Update until DrawNewGUI clears
	/// it. Renaming changes the passed object itself, so the new name is both logged and handed to
	/// the passenger.
	/// </summary>
	private void ExecuteBehavior(PersonBehaviorType behavior)
	{
		this.guiButtonPressed = true;

		if (behavior.Name.Equals ("SeatOnRaft")) {
			Slide slide = GameObject.Find(behavior.Target).GetComponent<Slide>();
			// If the closest free raft seat is more than 2 floor-distance units from the first
			// free seat, the action becomes "TrySeatingOnRaft".
			if(Utils.FloorDistance(slide.GetCloserFreeSeat(this.myTransform.position).transform.position, slide.GetFirstFreeSeat(true).transform.position) > 2.0f)
			{
				behavior.Name = "TrySeatingOnRaft";
			}
		}

		// Away from water, taking a life vest is logged and executed as "TryTakingLifeVest".
		if (behavior.Name.Equals ("TakeAndWearLifeVest") && !SimulationManager.simulationManagerInstance.evacuationIsOnWater) {
			behavior.Name = "TryTakingLifeVest";
		}

		// Logs the time, position, name and target, using an empty target when the behavior has
		// none.
		if (behavior.Target != null && !behavior.Target.Equals (string.Empty)) {
			EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameActionLogEvent(DateTime.Now, myTransform.position, behavior.Name, behavior.Target));
		} else {
			EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameActionLogEvent(DateTime.Now, myTransform.position, behavior.Name, string.Empty));
		}

		this.userPassenger.SetUserSelectedBehavior (behavior);
	}

	/// <summary>
	/// True only while layer 0 is mid-transition from either front-facing aisle step back to Idle.
	/// </summary>
	private bool IsSeatBlockToAisleTransition()
	{
		return this.myAnimator.IsInTransition (0) && (
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("StepOnLeftAisleFrontFacing -> Idle") ||
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("StepOnRightAisleFrontFacing -> Idle"));
	}

	/// <summary>
	/// True only while layer 0 is mid-transition from either overwing exit back to Idle.
	/// </summary>
	private bool IsSeatBlockToOverwingExitTransition()
	{
		return this.myAnimator.IsInTransition (0) && (
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("OverwingExitLeft -> Idle") ||
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("OverwingExitRight -> Idle"));
	}

	/// <summary>
	/// True only while layer 0 is mid-transition from Idle into any of the four seat-block step
	/// states.
	/// </summary>
	private bool IsAisleToSeatBlockTransition()
	{
		return this.myAnimator.IsInTransition (0) && (
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("Idle -> StepOnLeftSeatBlockFrontFacing") ||
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("Idle -> StepOnRightSeatBlockFrontFacing") ||
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("Idle -> StepOnLeftSeatBlockBackFacing") ||
			this.myAnimator.GetAnimatorTransitionInfo (0).IsName ("Idle -> StepOnRightSeatBlockBackFacing"));
	}
}
