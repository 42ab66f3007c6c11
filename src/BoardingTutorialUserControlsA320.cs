/*
 * Runs a scripted boarding tutorial for the first-person player inside the aircraft cabin. Each
 * frame, Update moves a phase state machine forward from the player's position, heading and camera
 * yaw. It then collects the behaviors that phase allows, moves and turns the body from
 * cross-platform input, and ends with DrawNewGUI, which shows those behaviors as buttons. A
 * behavior fired by the stick or a button goes through ExecuteBehavior, which logs it and starts a
 * coroutine that hides the GUI, plays an animation, moves the body and sets the next phase. Start
 * must run first, since every scene lookup happens there; passing the End phase fades out, saves
 * the log and loads the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Schemas;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

public class BoardingTutorialUserControlsA320 : UserControls
{
	/// <summary>
	/// Tutorial steps in the order the player meets them. Each value cast to int also indexes
	/// tutorialTitleTexts, so the order here must match the table built in Start (for example, End
	/// is 9).
	/// </summary>
	private enum BoardingTutorialPhase
	{
		Beginning, 
		InTunnel,
		InFrontGalley,
		OnAisleBeforeSeat,
		OnAisleNearSeat,
		OnAisleAfterSeat,
		OnSeatBlock,
		OnRightSeat,
		Seated,
		End
	};

	public static int stereoShift = 35;
	/// <summary>
	/// Size of myAvailableBehaviors and of behaviorButtons; slot i of one is shown by button i of
	/// the other.
	/// </summary>
	private const int MaxBehaviors = 9;
	private ElevaidEnums.InputDevice myInputDevice;
	/// <summary>
	/// Candidate behaviors for the current frame only: Update clears this list first, then the
	/// phase switch refills it.
	/// </summary>
	private List<PersonBehaviorType> avaiableBehaviors;
	private BoardingTutorialPhase currentPhase = BoardingTutorialPhase.Beginning;
	/// <summary>
	/// Starts at End so that the first UpdateNewTutorial call, which sees InTunnel, differs from it
	/// and runs the title animation.
	/// </summary>
	private BoardingTutorialPhase prevPhase = BoardingTutorialPhase.End;
	private BoardingTutorialPhase phaseTextSetted = BoardingTutorialPhase.End;

	private Transform door1LTransform;
	private Door door1L;

	private Collider wingsTo1Collider;
	
	private Transform seatPlaceholderOnAisle;
	private Transform luggagePlaceholderOnAisle;
	private bool hasLuggage = false;
	private GameObject luggageOnHand;
	private GameObject luggageOnShelf;
	/// <summary>
	/// Side steps still needed to reach the target seat: 2 at D19 (where RotateAndPutLuggage leaves
	/// the player), 1 at E19 and 0 at F19. SideStep moves it down or up by one per step.
	/// </summary>
	private int stepsToSeat = 2;
	private bool showGUI = false;
	public GUISkin tutorialGuiSkin;
	/// <summary>
	/// Reset on every phase change, and on every frame once the player has been idle longer than
	/// adviceDuration.
	/// </summary>
	private float phaseTime = 0;
	private float idleTime = 0;
	private bool isSeated = false;
	public int currentSelection = 0;
	private PersonBehaviorType[] myAvailableBehaviors;
	/// <summary>
	/// Limits how fast the selection can move: DisableDpad clears this for 0.3 s after each
	/// selection change.
	/// </summary>
	private bool dpadEnabled = false;
	private bool keyboardEnabled;

	private const float adviceDuration = 4f;
	/// <summary>
	/// Blend factor from the rotation saved in EnableInteraction to the live camera rotation. It
	/// grows with frame time on desktop and mobile, so the camera eases back in, and is held at 1
	/// on head-mounted displays, where there is no easing.
	/// </summary>
	private float enabledTime = 0;
	private Quaternion lastDisabledTransformRotation, lastDisabledCameraRotation;

	private Text tutorialTitle;
	private string[] tutorialTitleTexts;
	private Image swipeImage, touchImage, moveImage, stepImage;

	private RectTransform panelWithBehaviorButtons;
	/// <summary>
	/// Button i is the scene object "BehaviorButton" + (i + 1), and it shows slot i of
	/// myAvailableBehaviors.
	/// </summary>
	private GameObject[] behaviorButtons;

	private String entertFLDoorMessage;
	private String fastenMessage;
	private String sideStepMessage;
	private String sitDownMessage;
	private String standUpMessage;
	private String putLuggageMessage;
	private String stepOnSeatBlockMessage;
	private Boolean completed;

	/// <summary>
	/// Hands control back to the player. The current body and camera rotations become the start of
	/// the camera blend, and enabledTime goes back to 0 so Update eases toward the input-driven
	/// rotation. The look offsets are zeroed so the view starts centred.
	/// </summary>
	public override void EnableInteraction()
	{
		interactionEnabled = true;
		myPauseButton.gameObject.SetActive(true);
		forceHeadRotation = false;

		enabledTime = 0;
		lastDisabledTransformRotation = myTransform.rotation;
		lastDisabledCameraRotation = cameraParentTransform.localRotation;

		rotationX = 0f;
		rotationY = 0f;
	}

	private Transform hostessTransform;

	private Animator tutorialTextAnimator;

	/// <summary>
	/// Looks up every scene object the tutorial needs by name. Each lookup expects its object to
	/// exist, because GetComponent is chained straight onto GameObject.Find.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		tutorialTextAnimator = GameObject.Find("TutorialTitlePanel").GetComponent<Animator>();

		EvacGameLogger.loggerInstance.levelName = "Tutorial";
		EvacGameLogger.loggerInstance.levelNum = 0;

		// PlayerPrefs.GetString returns an empty string for a missing key, so any value other than
		// "Italiano", including no value at all, gives the English labels.
		if (PlayerPrefs.GetString("Language").Equals ("Italiano")) {
			entertFLDoorMessage = "SALI";
			putLuggageMessage = "DEPOSITA";
			sideStepMessage = "PASSO";
			fastenMessage = "ALLACCIA";
			sitDownMessage = "SIEDITI";
			standUpMessage = "ALZATI";
			stepOnSeatBlockMessage = "ENTRA";
		} else {
			entertFLDoorMessage = "BOARD";
			putLuggageMessage = "DROP";
			sideStepMessage = "STEP";
			fastenMessage = "FASTEN";
			sitDownMessage = "SIT";
			standUpMessage = "STAND";
			stepOnSeatBlockMessage = "ENTER";
		}

		// The input device works the same way: anything other than "XboxController" is treated as
		// mouse and keyboard.
		if (PlayerPrefs.GetString("InputDevice").Equals("XboxController"))
		{
			myInputDevice = ElevaidEnums.InputDevice.XboxController;
		}
		else
		{
			myInputDevice = ElevaidEnums.InputDevice.MouseAndKeyboard;
		}
		currentSelection = 0;
		dpadEnabled = true;

		myAnimator.SetBool("Seated", false);
		myAnimator.SetBool("OnSeatBlock", false);
		myAnimator.CrossFade("Idle", 0f);

		avaiableBehaviors = new List<PersonBehaviorType>();

		// Scales the head bone of the player's own rig to zero, so the head is not drawn from the
		// first-person view.
		myTransform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head").localScale = new Vector3(0, 0, 0);

		door1LTransform = GameObject.Find("1L").GetComponent<Transform>();
		door1L = door1LTransform.GetComponent<Door>();
	
		wingsTo1Collider = GameObject.Find("WingsTo1").GetComponent<Collider>();

		seatPlaceholderOnAisle = GameObject.Find("SeatPlaceholderOnAisle").GetComponent<Transform>();
		luggagePlaceholderOnAisle = GameObject.Find("LuggagePlaceholderOnAisle").GetComponent<Transform>();
		// The case held in the right hand starts visible and the copy on the shelf starts hidden;
		// RotateAndPutLuggage swaps them.
		luggageOnHand = myTransform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/LuggageHorizontal").gameObject;
		luggageOnHand.SetActive(true);
		luggageOnShelf = GameObject.Find("LuggageOnShelf");
		luggageOnShelf.SetActive(false);
		
		hasLuggage = true;
		
		phaseTime = 0;	
		currentPhase = BoardingTutorialPhase.Beginning;
		prevPhase = BoardingTutorialPhase.End;
		stepsToSeat = 2;
		idleTime = 0;
		isSeated = false;
		showGUI = true;
		myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];

		RectTransform rectTransform = GameObject.Find("Canvas").GetComponent<RectTransform>();
		RectTransform panelRectTransform = GameObject.Find("BehaviorPanel").GetComponent<RectTransform>();
		// Sets the canvas distance and the bottom offset of the behavior panel for each output
		// device. MobileDisplay has no case here, so it keeps the values set in the scene.
		switch (myOutputDevice)
		{
			case ElevaidEnums.OutputDevice.DesktopMonitor:
				rectTransform.localPosition = new Vector3(0f, 0f, 1.1f);
				panelRectTransform.offsetMin = new Vector2(panelRectTransform.offsetMin.x, -50f);
				break;
			case ElevaidEnums.OutputDevice.OculusRift:
				rectTransform.localPosition = new Vector3(0f, 0f, 0.75f);
				panelRectTransform.offsetMin = new Vector2(panelRectTransform.offsetMin.x, -120f);
				break;
			case ElevaidEnums.OutputDevice.SonyHMD:
				rectTransform.localPosition = new Vector3(0f, 0f, 1.6f);
				panelRectTransform.offsetMin = new Vector2(panelRectTransform.offsetMin.x, -20f);
				break;
		}

		// Starts at 1, so the first frames use the target camera rotation at once instead of
		// blending from a rotation that was never captured.
		enabledTime = 1f;

		tutorialTitle = GameObject.Find ("TutorialTitleText").GetComponent<Text> ();
		// Indexed by (int)phase; ten phases fill indices 0 to 9.
		tutorialTitleTexts = new string[MaxBehaviors+2];
		tutorialTitleTexts [(int)BoardingTutorialPhase.Beginning] = "Reach the crew inside the aircraft";
		tutorialTitleTexts [(int)BoardingTutorialPhase.InTunnel] = "Reach the crew inside the aircraft";
		tutorialTitleTexts [(int)BoardingTutorialPhase.InFrontGalley] = "Turn in the direction shown by the crew";
		tutorialTitleTexts [(int)BoardingTutorialPhase.OnAisleBeforeSeat] = "Reach the seat shown by the crew";
		tutorialTitleTexts [(int)BoardingTutorialPhase.OnAisleNearSeat] = "Drop your luggage";
		tutorialTitleTexts [(int)BoardingTutorialPhase.OnAisleAfterSeat] = "Go back towards your seat";
		tutorialTitleTexts [(int)BoardingTutorialPhase.OnSeatBlock] = "Reach the seat near the window";
		tutorialTitleTexts [(int)BoardingTutorialPhase.OnRightSeat] = "Sit down on your seat";
		tutorialTitleTexts [(int)BoardingTutorialPhase.Seated] = "Fasten your seat belt";
		tutorialTitleTexts [(int)BoardingTutorialPhase.End] = "Look outside the window to complete";

		swipeImage = GameObject.Find ("Swipe").GetComponent<Image> ();
		touchImage = GameObject.Find ("Touch").GetComponent<Image> ();
		moveImage = GameObject.Find ("Move").GetComponent<Image> ();
		stepImage = GameObject.Find ("Step").GetComponent<Image> ();

		moveStickEnabler.forceDisable = false;
		moveStickAreaEnabler.forceDisable = false;

		panelWithBehaviorButtons = GameObject.Find("PanelWithBehaviorButtons").GetComponent<RectTransform>();
		// The panel starts with zero width; DrawNewGUI widens it once a behavior has a slot.
		panelWithBehaviorButtons.sizeDelta = new Vector2(0f, 150f);
		behaviorButtons = new GameObject[MaxBehaviors];
		for (int i = 0; i < MaxBehaviors; i++)
		{
			behaviorButtons[i] = GameObject.Find("BehaviorButton" + (i + 1));
			behaviorButtons[i].SetActive(false);
		}

		Cursor.visible = false;
		Cursor.lockState = CursorLockMode.Locked;
		
		QualitySettings.lodBias = 1f;

		// Each ambient loop starts at a random point in its clip with a random pitch between 0.9
		// and 1.1, so the four loops do not play in step with each other.
		AudioSource audioSrc = GameObject.Find("InsidePlaneSoundFront").GetComponent<AudioSource>();
		audioSrc.time = UnityEngine.Random.Range(0f, audioSrc.clip.length);
		audioSrc.pitch = UnityEngine.Random.Range(.9f, 1.1f);
		audioSrc.loop = true;
		audioSrc.Play();

		audioSrc = GameObject.Find("InsidePlaneSoundMid").GetComponent<AudioSource>();
		audioSrc.time = UnityEngine.Random.Range(0f, audioSrc.clip.length);
		audioSrc.pitch = UnityEngine.Random.Range(.9f, 1.1f);
		audioSrc.loop = true;
		audioSrc.Play();

		audioSrc = GameObject.Find("TunnelSound").GetComponent<AudioSource>();
		audioSrc.time = UnityEngine.Random.Range(0f, audioSrc.clip.length);
		audioSrc.pitch = UnityEngine.Random.Range(.9f, 1.1f);
		audioSrc.loop = true;
		audioSrc.Play();

		audioSrc = GameObject.Find("TunnelSoundSlow").GetComponent<AudioSource>();
		audioSrc.time = UnityEngine.Random.Range(0f, audioSrc.clip.length);
		audioSrc.pitch = UnityEngine.Random.Range(.9f, 1.1f);
		audioSrc.loop = true;
		audioSrc.Play();

		completed = false;

		StartCoroutine(FadeIn());
	}

	/// <summary>
	/// Raises the LOD bias to 5 while the screen is still dark. After 0.25 s it turns the body to
	/// face yaw 90° and fades in over 1 s. It then settles the bias to 1.8, or to 1 when the saved
	/// mobile quality is "Low".
	/// </summary>
	private IEnumerator FadeIn()
	{
		QualitySettings.lodBias = 5f;
		yield return new WaitForSeconds(0.25f);
		myTransform.rotation = Quaternion.Euler(0, 90, 0);
		FadeInOut.instance.FadeIn(1.0f);
		yield return new WaitForSeconds(1f);
		QualitySettings.lodBias = 1.8f;
		if (PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low")
		{
			QualitySettings.lodBias = 1f;
		}
	}

	/// <summary>
	/// Fades out over 1.5 s. The log is saved 0.5 s in, with the completion flag, and the menu
	/// scene loads at 1.5 s, just as the fade ends.
	/// </summary>
	private IEnumerator FadeOutAndLoadMenu(Boolean completed)
	{
		FadeInOut.instance.FadeOut(1.5f);
		yield return new WaitForSeconds(0.5f);
		EvacGameLogger.loggerInstance.SaveLog(completed);
		yield return new WaitForSeconds(1.0f);
		SceneManager.LoadScene("EG_Menu_Mobile");
	}

	/// <summary>
	/// Disabling interaction first stops Update from reading input during the fade; leaving this
	/// way logs the run as not completed.
	/// </summary>
	public override void ReturnToMenu()
	{
		DisableInteraction(false);
		StartCoroutine(FadeOutAndLoadMenu(false));
	}

	private void Update()
	{
		// Each frame the front-left door reports closed, it is forced open again.
		if (!door1L.open)
		{
			door1L.StartForcingOpenFloorLevel();
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (myPausePanel.paused)
			{
				myPausePanel.ResumeGame();
			}
			else
			{
				myPausePanel.PauseGame();
			}
		}

		// Behaviors do not carry over between frames; only what the phase switch below adds this
		// frame is offered.
		avaiableBehaviors.Clear();

		phaseTime += Time.deltaTime;
		// Once completed is set, the state machine stops, so the End branch cannot start the fade
		// coroutine a second time.
		if (!completed) {
			switch (currentPhase) {
			// Beginning lasts a single frame.
			case BoardingTutorialPhase.Beginning:
				currentPhase = BoardingTutorialPhase.InTunnel;
				break;

			case BoardingTutorialPhase.InTunnel:
				// The attendant is looked up once, on the first InTunnel frame, and then reused.
				if (!hostessTransform) {
					hostessTransform = GameObject.Find ("Flight Assistant 1").GetComponent<Transform> ();
				}

				// Moves on when the player is within 1 m of the attendant on the floor plane.
				if (Utils.FloorDistance (hostessTransform.position, myTransform.position) < 1f) {
					phaseTime = 0;
					prevPhase = currentPhase;
					currentPhase = BoardingTutorialPhase.InFrontGalley;
				}
				break;

			case BoardingTutorialPhase.InFrontGalley:
				// eulerAngles.y lies in [0, 360). The 160–200 window means facing 180° within
				// ±20°, which is a 90° turn from the 90° heading FadeIn sets.
				float degrees = myTransform.rotation.eulerAngles.y;
				if (degrees > 160f && degrees < 200f) {
					phaseTime = 0;
					prevPhase = currentPhase;
					currentPhase = BoardingTutorialPhase.OnAisleBeforeSeat;
				}
				break;

			case BoardingTutorialPhase.OnAisleBeforeSeat:
				// Advances once the player's z is less than 1 m beyond the seat placeholder's z.
				if (myTransform.position.z - seatPlaceholderOnAisle.position.z < 1f) {
					phaseTime = 0;
					prevPhase = currentPhase;
					currentPhase = BoardingTutorialPhase.OnAisleNearSeat;
				}
				break;

			// The z offset from the seat placeholder picks the outcome. Above 1 goes back to
			// BeforeSeat and below -1 goes on to AfterSeat. In (0, 1] only PutLuggage is offered,
			// and only while carrying luggage. In (-1, 0), PutLuggage is offered with luggage and
			// StepOnSeatBlock without it. For example, an offset of 0.5 with luggage offers
			// PutLuggage; an offset of exactly 0 offers nothing.
			case BoardingTutorialPhase.OnAisleNearSeat:
				if (myTransform.position.z - seatPlaceholderOnAisle.position.z > 1f) {
					phaseTime = 0;
					prevPhase = currentPhase;
					currentPhase = BoardingTutorialPhase.OnAisleBeforeSeat;
				} else if (myTransform.position.z - seatPlaceholderOnAisle.position.z < -1f) {
					phaseTime = 0;
					prevPhase = currentPhase;
					currentPhase = BoardingTutorialPhase.OnAisleAfterSeat;
				} else if (myTransform.position.z - seatPlaceholderOnAisle.position.z > 0) {
					if (hasLuggage) {
						PersonBehaviorType p = new PersonBehaviorType ();
						p.Name = "PutLuggage";
						avaiableBehaviors.Add (p);
					}
				} else if (myTransform.position.z - seatPlaceholderOnAisle.position.z < 0) {
					if (hasLuggage) {
						PersonBehaviorType p = new PersonBehaviorType ();
						p.Name = "PutLuggage";
						avaiableBehaviors.Add (p);
					} else {
						PersonBehaviorType p = new PersonBehaviorType ();
						p.Name = "StepOnSeatBlock";
						p.Target = "Right";
						avaiableBehaviors.Add (p);
					}
				}
				break;

			case BoardingTutorialPhase.OnAisleAfterSeat:
				// Returning needs an offset above -0.4, not -1, so the phase does not flicker
				// between AfterSeat and NearSeat at the boundary. For example, a player who enters
				// at -1.1 must come back past -0.4.
				if (myTransform.position.z - seatPlaceholderOnAisle.position.z > -0.4f) {
					phaseTime = 0;
					prevPhase = currentPhase;
					currentPhase = BoardingTutorialPhase.OnAisleNearSeat;
				}
				break;

			// A right step is always offered. A left step is offered only at E19 (stepsToSeat 1);
			// at D19 the only way is right.
			case BoardingTutorialPhase.OnSeatBlock:
				{
					PersonBehaviorType p = new PersonBehaviorType ();
					p.Name = "SideStep";
					p.Target = "Right";
					avaiableBehaviors.Add (p);

					if (stepsToSeat == 1) {
						p = new PersonBehaviorType ();
						p.Name = "SideStep";
						p.Target = "Left";
						avaiableBehaviors.Add (p);
					}
				}
				break;
			
			// At the window seat the player can step back left or sit.
			case BoardingTutorialPhase.OnRightSeat:
				{
					PersonBehaviorType p = new PersonBehaviorType ();
					p.Name = "SideStep";
					p.Target = "Left";
					avaiableBehaviors.Add (p);

					p = new PersonBehaviorType ();
					p.Name = "SitDown";
					avaiableBehaviors.Add (p);
				}
				break;
			
			case BoardingTutorialPhase.Seated:
				{
					PersonBehaviorType p = new PersonBehaviorType ();
					p.Name = "StandUp";
					avaiableBehaviors.Add (p);

					p = new PersonBehaviorType ();
					p.Name = "FastenSeatBelt";
					avaiableBehaviors.Add (p);
				}
				break;
			
			// Completes when the camera's world yaw is within 75–105°, which is 90° ±15°.
			case BoardingTutorialPhase.End:
				float cameraDegrees = cameraParentTransform.rotation.eulerAngles.y;
				if (cameraDegrees > 75f && cameraDegrees < 105f) {
					completed = true;
					StartCoroutine (FadeOutAndLoadMenu(true));
				}
				break;

			default:
				break;
			}
		}

		// While a coroutine has hidden the GUI, no behavior can get a slot or a button.
		if (!showGUI)
		{
			avaiableBehaviors.Clear();
			myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];
		}


		// While interaction is off, desktop and mobile cameras (and any camera when head rotation
		// is forced) slerp toward the placeholder. disabledTime is the factor, and Slerp clamps
		// it, so the turn completes after about 1 s.
		if (!interactionEnabled)
		{
			disabledTime += Time.deltaTime;

			if (myOutputDevice == ElevaidEnums.OutputDevice.DesktopMonitor || myOutputDevice == ElevaidEnums.OutputDevice.MobileDisplay || forceHeadRotation)
			{
				cameraParentTransform.rotation = Quaternion.Slerp(
					lastEnabledCameraRotation,
					cameraPlaceHolder.rotation,
					disabledTime);
			}

			avaiableBehaviors.Clear();

			myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];
		}
		else
		{
			// On desktop and mobile, enabledTime grows with frame time so the camera blends;
			// elsewhere it is held at 1, so there is no blend.
			if (myOutputDevice == ElevaidEnums.OutputDevice.DesktopMonitor || myOutputDevice == ElevaidEnums.OutputDevice.MobileDisplay)
			{
				enabledTime += Time.deltaTime;
			}
			else
			{
				enabledTime = 1f;
			}

			// The animator's OnSeatBlock flag, set by RotateAndPutLuggage, switches to the
			// seat-block mode. In this mode the body stays still and only the camera turns.
			// Head-mounted displays get no stick look here.
			bool seated = myAnimator.GetBool("OnSeatBlock");
			if (seated)
			{
				switch (myOutputDevice)
				{
					case ElevaidEnums.OutputDevice.SonyHMD:
						break;
					case ElevaidEnums.OutputDevice.OculusRift:
						break;
					case ElevaidEnums.OutputDevice.DesktopMonitor:
					case ElevaidEnums.OutputDevice.MobileDisplay:
						if (CrossPlatformInputManager.GetAxis("HorizontalR") != 0 || CrossPlatformInputManager.GetAxis("VerticalR") != 0)
						{
							rotationX += CrossPlatformInputManager.GetAxis("HorizontalR") * rXSensitivity * Time.deltaTime;
							// Yaw above 180 is wrapped to a negative angle before clamping. For
							// example, 190 becomes -170, then it is clamped into [minimumX,
							// maximumX].
							if (rotationX > 180)
							{
								rotationX -= 360;
							}
							rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);

							rotationY += CrossPlatformInputManager.GetAxis("VerticalR") * rYSensitivity * Time.deltaTime;

							if (seated)
							{
								rotationY = Mathf.Clamp(rotationY, minimumYSeat, maximumY);
							}
							else
							{
								rotationY = Mathf.Clamp(rotationY, minimumYAisle, maximumY);
							}
						}
						break;
				}


				// Pitch comes from -rotationY and yaw from rotationX, both relative to the camera
				// parent, and the result is blended in by enabledTime.
				Quaternion xQuaternion = Quaternion.Euler(new Vector3(-rotationY, rotationX, 0));
				cameraParentTransform.localRotation = Quaternion.Slerp(lastDisabledCameraRotation, xQuaternion, enabledTime);

			}
			else
			{
				// Enables movement
				if (myRigidbody.isKinematic)
				{
					myRigidbody.isKinematic = false;
					myRigidbody.useGravity = true;
					myCollider.isTrigger = false;
				}

				// In the aisle the right stick turns the whole body, and the camera only pitches.
				// On head-mounted displays rotationY is not changed here, so the pitch keeps its
				// last value.
				Quaternion xQuaternion = Quaternion.identity;
				switch (myOutputDevice)
				{
					case ElevaidEnums.OutputDevice.SonyHMD:
						if (CrossPlatformInputManager.GetAxis("HorizontalR") != 0)
						{
							myTransform.Rotate(0f, CrossPlatformInputManager.GetAxis("HorizontalR") * rXSensitivity * Time.deltaTime, 0f);
						}
						xQuaternion = Quaternion.Euler(new Vector3(-rotationY, 0f, 0f));
						break;
					case ElevaidEnums.OutputDevice.OculusRift:
						if (CrossPlatformInputManager.GetAxis("HorizontalR") != 0)
						{
							myTransform.Rotate (0f, CrossPlatformInputManager.GetAxis("HorizontalR") * rXSensitivity * Time.deltaTime, 0f);
						}
						xQuaternion = Quaternion.Euler (new Vector3(-rotationY, 0f, 0f));
						break;
					case ElevaidEnums.OutputDevice.DesktopMonitor:
					case ElevaidEnums.OutputDevice.MobileDisplay:
						if (CrossPlatformInputManager.GetAxis ("HorizontalR") != 0 || CrossPlatformInputManager.GetAxis("VerticalR") != 0) 
						{
							myTransform.Rotate (0f, CrossPlatformInputManager.GetAxis("HorizontalR") * rXSensitivity * Time.deltaTime, 0f);
							rotationY += CrossPlatformInputManager.GetAxis("VerticalR") * rYSensitivity * Time.deltaTime;
							rotationY = Mathf.Clamp (rotationY, minimumYAisle, maximumY);
						}
						xQuaternion = Quaternion.Euler (new Vector3(-rotationY, 0f, 0f));
						break;
				}
				// Dividing by 0.8 finishes the blend after 0.8 s instead of 1 s. For example,
				// enabledTime 0.4 gives t = 0.5.
				cameraParentTransform.localRotation = Quaternion.Slerp(lastDisabledCameraRotation, xQuaternion, enabledTime / 0.8f);

				if (CrossPlatformInputManager.GetAxis("Vertical") > 0)
				{
					// A 0.25 m ray cast forward from 1.25 m above the feet; any hit on the mask
					// stops the walk and zeroes the speed.
					if (Physics.Raycast(myTransform.position + new Vector3(0, 1.25f, 0), myTransform.forward, 0.25f, frontBackMovementLayerMask))
					{
						currentSpeed = 0f;
						locomotion.Do(0, 0);
					}
					else if (!guiButtonPressed)
					{
						// The forward speed ramps up. With luggage it starts at 0.7 and rises 0.5
						// per second to a cap of 1.4 (reached after 1.4 s). Without luggage it
						// starts at 0.9 and rises about 0.67 per second to 1.8 (after 1.35 s).
						if (hasLuggage)
						{
							currentSpeed = Mathf.Max(currentSpeed, 0.7f);
							currentSpeed += Time.deltaTime/2;
							currentSpeed = Mathf.Min(currentSpeed, 1.4f);
						}
						else
						{
							currentSpeed = Mathf.Max (currentSpeed, 0.9f);
							currentSpeed += Time.deltaTime/1.5f;
							currentSpeed = Mathf.Min (currentSpeed, 1.8f);
						}
						locomotion.Do(currentSpeed, 0);

					}
				}
				else if (CrossPlatformInputManager.GetAxis("Vertical") < 0)
				{
					if (Physics.Raycast(myTransform.position + new Vector3(0, 1.25f, 0), -myTransform.forward, 0.25f, frontBackMovementLayerMask))
					{
						currentSpeed = 0f;
						locomotion.Do(0, 0);
					}
					else if (!guiButtonPressed)
					{
						// Backing up starts at -0.5 and falls by 1/3 per second to a floor of -1,
						// which it reaches after 1.5 s.
						currentSpeed = Mathf.Min (currentSpeed, -.5f);
						currentSpeed -= Time.deltaTime/3;
						currentSpeed = Mathf.Max (currentSpeed, -1f);
						locomotion.Do(currentSpeed, 0);
					}
				}
				else
				{
					currentSpeed = 0f;
					locomotion.Do(0, 0);
				}

				if (CrossPlatformInputManager.GetAxis("Horizontal") > 0)
				{				
					RaycastHit hit;
					// A 0.5 m side ray. The move is blocked only by a solid collider, or by a
					// trigger on the Person or Exit layer; other triggers are passed through. The
					// sideways speed in m/s equals the axis value.
					bool collision = Physics.Raycast(myTransform.position + new Vector3(0, 1.25f, 0), myTransform.right, out hit, 0.5f, sideMovementLayerMask);
					if (!collision || (hit.collider.isTrigger && hit.transform.gameObject.layer != LayerMask.NameToLayer("Person") && hit.transform.gameObject.layer != LayerMask.NameToLayer("Exit")))
					{
						if (!guiButtonPressed)
						{
							myTransform.position += myTransform.right * Time.deltaTime * CrossPlatformInputManager.GetAxis("Horizontal");
						}
					}
				}
				else if (CrossPlatformInputManager.GetAxis("Horizontal") < 0)
				{
					RaycastHit hit;
					bool collision = Physics.Raycast(myTransform.position + new Vector3(0, 1.25f, 0), -myTransform.right, out hit, 0.5f, sideMovementLayerMask);
					if (!collision || (hit.collider.isTrigger && hit.transform.gameObject.layer != LayerMask.NameToLayer("Person") && hit.transform.gameObject.layer != LayerMask.NameToLayer("Exit")))
					{
						if (!guiButtonPressed)
						{
							// The axis is negative here, so multiplying it by right moves the body
							// left.
							myTransform.position += myTransform.right * Time.deltaTime * CrossPlatformInputManager.GetAxis("Horizontal");
						}
					}
				}
				
			}
			
			// A fresh array is built each frame. SitDown and StandUp take slot 1, FastenSeatBelt
			// slot 2 and PutLuggage slot 5. SideStep and EnterFLDoor run straight from stick input
			// and get no slot. For example, in Seated, StandUp fills slot 1 and FastenSeatBelt
			// slot 2.
			myAvailableBehaviors = new PersonBehaviorType[MaxBehaviors];
			if (avaiableBehaviors.Count > 0)
			{
				int index = 0;
				foreach (PersonBehaviorType p2 in avaiableBehaviors)
				{
					switch (p2.Name)
					{
						case "EnterFLDoor":
							if (CrossPlatformInputManager.GetAxis("Vertical") > 0.3f)
							{
								ExecuteBehavior(p2);
							}
							continue;
						
						case "PutLuggage":
							index = 5;
							break;
						
						case "StepOnSeatBlock":
							continue;

						case "FastenSeatBelt":
							index = 2;
							break;
						
						// A right step fires on Horizontal above 0.4, or on Vertical above 0.6
						// while the camera yaw is 45–170°. A left step fires on Horizontal below
						// -0.4, or on Vertical above 0.6 with yaw 190–315°. For example, looking
						// at yaw 90° and pushing forward 0.7 steps right.
						case "SideStep":
							float yRotation = cameraTransform.rotation.eulerAngles.y;
							if(p2.Target.Contains("Right"))
							{
								if (CrossPlatformInputManager.GetAxis("Horizontal") > 0.4f || (45f <= yRotation && yRotation <= 170f && CrossPlatformInputManager.GetAxis("Vertical") > 0.6f))
								{
									ExecuteBehavior(p2);
								}
							}
							else
							{
								if (CrossPlatformInputManager.GetAxis("Horizontal") < -0.4f || (190f <= yRotation && yRotation <= 315f && CrossPlatformInputManager.GetAxis("Vertical") > 0.6f))
								{
									ExecuteBehavior(p2);
								}
							}
							continue;
						
						case "SitDown":
							index = 1;
							break;
						
						case "StandUp":
							index = 1;
							break;
						
						default:
							continue;
					}

					myAvailableBehaviors[index] = p2;
				}

				// Left, up or scroll up moves the selection to the nearest filled lower slot;
				// right, down or scroll down moves it to the nearest filled higher slot. If no
				// such slot exists, the selection stays put. Any change starts the 0.3 s lockout.
				if (dpadEnabled)
				{
					int oldSelection = currentSelection;
					int i;
					if (CrossPlatformInputManager.GetAxis("HorizontalD") < 0 || CrossPlatformInputManager.GetAxis("VerticalD") > 0 || CrossPlatformInputManager.GetAxis("Mouse ScrollWheel") > 0)
					{
						for (i = currentSelection - 1; i >= 0 && myAvailableBehaviors[i] == null; i--) { }
						if (i >= 0)
						{
							currentSelection = i;
						}
					}
					else if (CrossPlatformInputManager.GetAxis("HorizontalD") > 0 || CrossPlatformInputManager.GetAxis("VerticalD") < 0 || CrossPlatformInputManager.GetAxis("Mouse ScrollWheel") < 0)
					{
						for (i = currentSelection + 1; i < myAvailableBehaviors.Length && myAvailableBehaviors[i] == null; i++) { }
						if (i < myAvailableBehaviors.Length)
						{
							currentSelection = i;
						}
					}

					if (oldSelection != currentSelection)
					{
						StartCoroutine(DisableDpad());
					}
				}

				// If the selected slot is empty, the selection snaps to the nearest filled slot. k
				// scans upward to the last slot and j scans down to 0; ±1000 mark a side with
				// nothing found, and ties go upward. For example, with selection 5 in Seated, k
				// becomes 1000 and j becomes 2, and 1000 - 5 > 5 - 2 picks slot 2.
				if (myAvailableBehaviors[currentSelection] == null)
				{
					int k;
					int j;
					for (k = currentSelection; myAvailableBehaviors[k] == null && k < (MaxBehaviors-1); k++) { }
					if (myAvailableBehaviors[k] == null)
					{
						k = 1000;
					}

					for (j = currentSelection; myAvailableBehaviors[j] == null && j > 0; j--) { }
					if (myAvailableBehaviors[j] == null)
					{
						j = -1000;
					}

					if (j != -1000 || k != 1000)
					{
						if ((k - currentSelection) <= (currentSelection - j))
						{
							currentSelection = k;
						}
						else
						{
							currentSelection = j;
						}
					}
				}
			}

			// Any stick, d-pad or scroll input resets the idle timer. After adviceDuration (4 s)
			// without input, phaseTime is zeroed on every frame.
			if (CrossPlatformInputManager.GetAxis("HorizontalD") != 0f ||
			    CrossPlatformInputManager.GetAxis("VerticalD") != 0f ||
			    CrossPlatformInputManager.GetAxis("Mouse ScrollWheel") != 0f ||
			    CrossPlatformInputManager.GetAxis("Horizontal") != 0f ||
			    CrossPlatformInputManager.GetAxis("Vertical") != 0f ||
				CrossPlatformInputManager.GetAxis("HorizontalR") != 0 ||
			    CrossPlatformInputManager.GetAxis("VerticalR") != 0)
			{
				idleTime = 0;
			}
			else
			{
				idleTime += Time.deltaTime;
				if (idleTime > adviceDuration)
				{
					phaseTime = 0;
				}
			}
		}
		
		// Outside the walk animations, the camera parent moves a fraction of Time.deltaTime × 5
		// toward its placeholder each frame. For example, about 10% of the remaining gap per frame
		// at 50 fps.
		if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkRun"))
		{
			if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkBack"))
			{
				cameraParentTransform.position = Vector3.Lerp(cameraParentTransform.position, cameraPlaceHolder.position, Time.deltaTime*5f);
			}
		}



		// Drawn last, so the buttons reflect the slots settled above.
		DrawNewGUI();
	}

	/// <summary>
	/// Blocks d-pad selection changes for 0.3 s, so one held press moves the selection by only one
	/// slot.
	/// </summary>
	private IEnumerator DisableDpad()
	{
		dpadEnabled = false;
		yield return new WaitForSeconds(0.3f);
		dpadEnabled = true;
	}

	/// <summary>
	/// Plays the title out, waits 0.8 s, and then reads currentPhase, so the text shown is the
	/// phase at that moment, not the phase that started the coroutine.
	/// </summary>
	private IEnumerator ChangeTutorialTextAnim(){
		tutorialTextAnimator.SetBool ("IsIn", false);
		yield return new WaitForSeconds (0.8f);
		tutorialTitle.text = tutorialTitleTexts[(int)currentPhase];
		tutorialTextAnimator.SetBool ("IsIn", true);
	}

	/// <summary>
	/// Each hint image is visible only while the GUI and interaction are both on, and only in the
	/// phases listed for it.
	/// </summary>
	private void UpdateNewTutorial(){
		moveImage.enabled = showGUI && interactionEnabled && (currentPhase == BoardingTutorialPhase.Beginning || currentPhase == BoardingTutorialPhase.InTunnel);
		swipeImage.enabled = showGUI && interactionEnabled && (currentPhase == BoardingTutorialPhase.InFrontGalley ||
			currentPhase == BoardingTutorialPhase.End);
		touchImage.enabled = showGUI && interactionEnabled && (currentPhase == BoardingTutorialPhase.OnAisleNearSeat ||
			currentPhase == BoardingTutorialPhase.OnRightSeat || currentPhase == BoardingTutorialPhase.Seated);
		stepImage.enabled = showGUI && interactionEnabled && (currentPhase == BoardingTutorialPhase.OnSeatBlock);

		// phaseTextSetted records the last phase whose title change was started, so the animation
		// runs once per phase change.
		if (phaseTextSetted != currentPhase) {
			phaseTextSetted = currentPhase;
			StartCoroutine (ChangeTutorialTextAnim());
		}
	}

	/// <summary>
	/// When hidden, only the panel width drops to zero and the method returns early;
	/// guiButtonPressed and the buttons' active states are left as they were.
	/// </summary>
	private void DrawNewGUI()
	{
		UpdateNewTutorial ();

		if (!interactionEnabled || !showGUI)
		{
			panelWithBehaviorButtons.sizeDelta = new Vector2(0f, 150f);
			return;
		}

		// Clearing this here lets stick movement resume on the next frame.
		guiButtonPressed = false;
		int actualBehaviors = 0;
		for (int j = 0; j < myAvailableBehaviors.Length; j ++)
		{
			if (myAvailableBehaviors[j] != null)
			{
				actualBehaviors++;
			}
		}

		if (actualBehaviors > 0)
		{
			// Each button is 150 wide with 25 between buttons. For example, two behaviors give 2 ×
			// 150 + 25 = 325.
			panelWithBehaviorButtons.sizeDelta = new Vector2(150 * actualBehaviors + (actualBehaviors - 1) * 25, 150f);
			string behaviorText;
			Sprite behaviorSprite;
			for (int i = 0; i < myAvailableBehaviors.Length; i++)
			{
				if (myAvailableBehaviors[i] != null)
				{
					PersonBehaviorType availableBehavior = myAvailableBehaviors[i];
					behaviorText = string.Empty;
					behaviorSprite = null;

					switch (availableBehavior.Name)
					{
						case "PutLuggage":
							behaviorText += putLuggageMessage;
							behaviorSprite = luggageTexture;
							break;

						// The arrow depends on angle2, the angle to the seat placeholder, and
						// angle1, the angle to the aircraft front. With angle2 below 90 and a
						// Right target, the arrow is right unless angle1 is 135 or more; any other
						// target gives the mirror image. With the seat behind (angle2 of 90 or
						// more), the slot is skipped and its button is not updated.
						case "StepOnSeatBlock":
							behaviorText += stepOnSeatBlockMessage;
							float angle1 = Vector3.Angle(myTransform.forward, GameObject.Find("AircraftFront").transform.position - myTransform.position);
							float angle2 = Vector3.Angle(myTransform.forward, GameObject.Find("SeatPlaceholderOnAisle").transform.position - myTransform.position);
							if (availableBehavior.Target != null && availableBehavior.Target.Contains("Right") && angle2 < 90)
							{
								if (angle1 > 45f && angle1 < 135f)
								{
									behaviorSprite = moveRightTexture;
								}
								else if (angle1 < 90f)
								{
									behaviorSprite = moveRightTexture;
								}
								else
								{
									behaviorSprite = moveLeftTexture;
								}
							}
							else if (angle2 < 90)
							{
								if (angle1 > 45f && angle1 < 135f)
								{
									behaviorSprite = moveLeftTexture;
								}
								else if (angle1 < 90f)
								{
									behaviorSprite = moveLeftTexture;
								}
								else
								{
									behaviorSprite = moveRightTexture;
								}
							}
							else
							{
								continue;
							}
							break;

						case "FastenSeatBelt":
							behaviorText += fastenMessage;
							behaviorSprite = fastenSeatBeltsTexture;
							break;
						
						case "SideStep":
							behaviorText += sideStepMessage;
							if (availableBehavior.Target != null && availableBehavior.Target.Contains("Right"))
							{
								behaviorSprite = moveRightTexture;
							}
							else
							{
								behaviorSprite = moveLeftTexture;
							}
							break;

						case "SitDown":
							behaviorText += sitDownMessage;
							behaviorSprite = sitDownTexture;
							break;
						
						case "StandUp":
							behaviorText += standUpMessage;
							behaviorSprite = standUpTexture;
							break;
						
						default:
							continue;
					}

					// The label and icon are found by child name under each button, so every
					// button needs "Text" and "Image" children.
					behaviorButtons[i].SetActive(true);
					behaviorButtons[i].transform.Find("Text").GetComponent<Text>().text = behaviorText;
					behaviorButtons[i].transform.Find("Image").GetComponent<Image>().sprite = behaviorSprite;
				}
				else
				{
					behaviorButtons[i].SetActive(false);
				}
			}
		}
		else
		{
			panelWithBehaviorButtons.sizeDelta = new Vector2(0f, 150f);
		}
	}

	/// <summary>
	/// indexOfButton is read as a slot of myAvailableBehaviors, so it must be in 0–8. The UI
	/// selection is cleared before the behavior runs.
	/// </summary>
	public void BehaviorButtonClicked(int indexOfButton)
	{
		if (myAvailableBehaviors[indexOfButton] != null)
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
			ExecuteBehavior(myAvailableBehaviors[indexOfButton]);
		}
	}

	/// <summary>
	/// Logs the action, with its target or with an empty string when the target is null or empty,
	/// then starts the coroutine for that name. Names with no coroutine here are only logged. The
	/// name checks are separate, but since each compares against a different name, at most one
	/// coroutine starts.
	/// </summary>
	private void ExecuteBehavior(PersonBehaviorType behavior)
	{
		guiButtonPressed = true;
		if (behavior.Target != null && !behavior.Target.Equals(string.Empty))
		{
			EvacGameLogger.loggerInstance.AddLogEvent(
				new EvacGameActionLogEvent(
					DateTime.Now, 
					myTransform.position, 
					behavior.Name, 
					behavior.Target));
		}
		else
		{
			EvacGameLogger.loggerInstance.AddLogEvent(
				new EvacGameActionLogEvent(
					DateTime.Now, 
					myTransform.position, 
					behavior.Name, 
					string.Empty));
		}

		if (behavior.Name.Equals("PutLuggage"))
		{
			StartCoroutine(RotateAndPutLuggage());
		}

		if (behavior.Name.Equals("SideStep"))
		{
			StartCoroutine(SideStep(behavior.Target));
		}

		if (behavior.Name.Equals("SitDown"))
		{
			StartCoroutine(SitDown());
		}

		if (behavior.Name.Equals("StandUp"))
		{
			StartCoroutine(StandUp());
		}

		if (behavior.Name.Equals("FastenSeatBelt"))
		{
			StartCoroutine(FastenSeatBelt());
		}
	}
	
	/// <summary>
	/// Hides the GUI and disables the move stick, then polls every 0.1 s: first until the animator
	/// enters SitDownOnSeatBlock, then until that state and any transition have ended. The phase
	/// becomes Seated only after that, and the GUI stays hidden until the animator has passed
	/// through the state.
	/// </summary>
	private IEnumerator SitDown()
	{
		showGUI = false;
		myAnimator.SetBool("Seated", true);
		moveStickEnabler.forceDisable = true;
		moveStickAreaEnabler.forceDisable = true;

		while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("SitDownOnSeatBlock"))
		{
			yield return new WaitForSeconds(0.1f);
		}

		while (myAnimator.IsInTransition(0) || myAnimator.GetCurrentAnimatorStateInfo(0).IsName("SitDownOnSeatBlock"))
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		isSeated = true;
		
		phaseTime = 0;	
		prevPhase = currentPhase;
		currentPhase = BoardingTutorialPhase.Seated;
		showGUI = true;
	}

	/// <summary>
	/// Mirrors SitDown: it gives the move stick back, waits through StandUpOnSeatBlock, and returns
	/// to OnRightSeat.
	/// </summary>
	private IEnumerator StandUp()
	{
		showGUI = false;
		myAnimator.SetBool("Seated", false);
		moveStickEnabler.forceDisable = false;
		moveStickAreaEnabler.forceDisable = false;

		while (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("StandUpOnSeatBlock"))
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		while (myAnimator.IsInTransition(0) || myAnimator.GetCurrentAnimatorStateInfo(0).IsName("StandUpOnSeatBlock"))
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		isSeated = false;
		
		phaseTime = 0;
		prevPhase = currentPhase;
		currentPhase = BoardingTutorialPhase.OnRightSeat;
		showGUI = true;
	}

	/// <summary>
	/// Waits through the FastenSeatBelt state. It then stores TutorialPlayed = 1 before the End
	/// phase, so the flag is saved even if the player leaves during the final look-outside step.
	/// </summary>
	private IEnumerator FastenSeatBelt()
	{
		showGUI = false;

		myAnimator.SetTrigger("FastenSeatBelt");
		
		while(!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("FastenSeatBelt")) 
		{
			yield return new WaitForSeconds(0.1f);
		}

		while(myAnimator.IsInTransition(0) || myAnimator.GetCurrentAnimatorStateInfo(0).IsName("FastenSeatBelt"))
		{
			yield return new WaitForSeconds(0.1f);
		}

		// Tutorial End
		PlayerPrefs.SetInt("TutorialPlayed", 1);
		// PlayerPrefs.Save writes the flag to storage at once instead of waiting for the
		// application to quit.
		PlayerPrefs.Save();

		phaseTime = 0;
		prevPhase = currentPhase;
		currentPhase = BoardingTutorialPhase.End;

		showGUI = true;
	}

	/// <summary>
	/// side is "Right" or "Left" and is used directly in the animator trigger and state names. The
	/// 0.5 s wait lets the animator start its transition before the polling loop checks the state.
	/// </summary>
	private IEnumerator SideStep(string side)
	{
		showGUI = false;
		myAnimator.SetTrigger("SideStep" + side);

		yield return new WaitForSeconds(0.5f);
		
		while(myAnimator.IsInTransition(0) || myAnimator.GetCurrentAnimatorStateInfo(0).IsName("SideStep" + side)) 
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		float time = 0f;
		Vector3 startPos = myTransform.position;
		Quaternion startRot = myTransform.rotation;
		
		// A right step goes from D19 (stepsToSeat 2) to E19, or from E19 to F19. A left step goes
		// from F19 (0) to E19, or from E19 to D19. The move lasts 0.75 s and is eased by
		// SmoothStep.
		if (side.Equals("Right"))
		{
			Vector3 stopPos;
			Quaternion stopRot;
			if (stepsToSeat == 2)
			{
				stopPos = GameObject.Find("E19").transform.position;
				stopRot = GameObject.Find("E19").transform.rotation;
			}
			else
			{
				stopPos = GameObject.Find("F19").transform.position;
				stopRot = GameObject.Find("F19").transform.rotation;
			}
			
			while (time < 0.75f)
			{ 			
				float alpha = Mathf.SmoothStep(0, 1, time/0.75f);
				myTransform.position = Vector3.Lerp(startPos, stopPos, alpha);
				myTransform.rotation = Quaternion.Lerp(startRot, stopRot, alpha);
				time += Time.deltaTime;
				yield return null;
			}
			
			stepsToSeat--;
		}
		else 
		{
			Vector3 stopPos;
			Quaternion stopRot;
			if (stepsToSeat == 0)
			{
				stopPos = GameObject.Find("E19").transform.position;
				stopRot = GameObject.Find("E19").transform.rotation;
			}
			else
			{
				stopPos = GameObject.Find("D19").transform.position;
				stopRot = GameObject.Find("D19").transform.rotation;
			}
			
			while (time < 0.75f) 
			{  			
				float alpha = Mathf.SmoothStep(0, 1, time/0.75f);
				myTransform.position = Vector3.Lerp(startPos, stopPos, alpha);
				myTransform.rotation = Quaternion.Lerp(startRot, stopRot, alpha);
				time += Time.deltaTime;
				yield return null;
			}

			stepsToSeat++;
		}

		// Reaching 0 means the window seat, so the phase becomes OnRightSeat. Otherwise the phase
		// is OnSeatBlock, and prevPhase is overwritten only when the phase actually changes, as
		// when stepping back from OnRightSeat.
		if (stepsToSeat == 0)
		{
			phaseTime = 0;
			prevPhase = currentPhase;
			currentPhase = BoardingTutorialPhase.OnRightSeat;	
		}
		else
		{
			phaseTime = 0;
			if (currentPhase != BoardingTutorialPhase.OnSeatBlock)
			{
				prevPhase = currentPhase;
				currentPhase = BoardingTutorialPhase.OnSeatBlock;
			}
		}

		showGUI = true;
	}
	
	/// <summary>
	/// Takes control away, slides the body along z to the luggage placeholder (x and y stay the
	/// same) and turns it to the placeholder's rotation over 1.5 s. It then plays the stowing
	/// animation and carries the player onto the seat block at D19 over 1.8 s. stepsToSeat is still
	/// 2 from Start, which matches D19.
	/// </summary>
	private IEnumerator RotateAndPutLuggage()
	{
		DisableInteraction(false);
				
		float time = 0f;
		Vector3 startPos = myTransform.position;
		Vector3 stopPos = new Vector3(myTransform.position.x, myTransform.position.y, luggagePlaceholderOnAisle.position.z);
		Quaternion startRot = myTransform.rotation;
		Quaternion stopRot = luggagePlaceholderOnAisle.rotation;
		
		while (time < 1.5f) {  			
			float alpha = Mathf.SmoothStep(0, 1, time / 1.5f);
			myTransform.position = Vector3.Lerp(startPos, stopPos, alpha);
			myTransform.rotation = Quaternion.Slerp(startRot, stopRot, alpha);
			time += Time.deltaTime;
			yield return null;
		}
		
		myAnimator.SetFloat ("Direction", 0f);
		myAnimator.SetTrigger("TakeLuggage");
		
		yield return new WaitForSeconds(0.5f);
		
		// The 0.5 s wait and the transition check make sure the TakeLuggage state is current
		// before the loop below tests for it.
		while (myAnimator.IsInTransition(0))
		{ 
			yield return new WaitForSeconds(0.1f);
		}
		
		while (myAnimator.GetCurrentAnimatorStateInfo(0).IsName("TakeLuggage"))
		{
			// The cases swap once the animation is past its halfway point. Repeating the swap on
			// every poll has no further effect.
			if (myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.5f)
			{
				luggageOnHand.SetActive(false);
				luggageOnShelf.SetActive(true);
			}
			yield return new WaitForSeconds(0.1f);
		}

		// The swap is repeated after the loop, so the luggage ends up on the shelf even if the
		// state was never seen during polling.
		luggageOnHand.SetActive(false);
		luggageOnShelf.SetActive(true);
		hasLuggage = false;
		
		// Prevent movement (set myRigidbody to be kinematic)
		myRigidbody.isKinematic = true;
		myRigidbody.useGravity = false;
		// A trigger collider on a kinematic body lets the scripted move to D19 pass through the
		// seats without physics pushing back.
		myCollider.isTrigger = true;
		
		yield return new WaitForSeconds(0.1f);
		// This animator flag switches Update into seat-block mode once EnableInteraction runs
		// below.
		myAnimator.SetBool("OnSeatBlock", true);
		myAnimator.SetTrigger("OnSeatBlockNoStep");
		
		time = 0f;
		startPos = myTransform.position;
		stopPos = GameObject.Find("D19").transform.position;
		startRot = myTransform.rotation;
		stopRot = GameObject.Find("D19").transform.rotation;
		
		while (time < 1.80f) {  			
			float alpha = Mathf.SmoothStep(0, 1, time/1.80f);
			myTransform.position = Vector3.Lerp(startPos, stopPos, alpha);
			myTransform.rotation = Quaternion.Lerp(startRot, stopRot, alpha);
			time += Time.deltaTime;
			yield return null;
		}

		// The phase is set before interaction returns, so the first interactive frame already
		// offers the seat-block side steps.
		phaseTime = 0;
		prevPhase = currentPhase;
		currentPhase = BoardingTutorialPhase.OnSeatBlock;
		
		EnableInteraction();
	}
}
