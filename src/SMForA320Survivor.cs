/*
 * Drives a scripted crash-landing evacuation level on top of the base evacuation simulation
 * manager. Start finds the scene objects the level needs, and Update moves a timeline measured in
 * simulated seconds since initialTime, firing one-shot events and checks that can end in a game
 * over. BackInTime then rewinds the clock and repositions the user according to the cause. The
 * simulated clock is clamped to currentMaxTime, which is raised in steps as the user leaves the
 * seat and reaches the wing area. After 60 seconds the per-frame logic splits on whether the user
 * has chosen an exit: cabin checks before, wing and exterior checks after. Boolean flags stop
 * one-shot actions from repeating, and timers add up Time.deltaTime until game overs or rewinds
 * reset them.
 */
using System;
using System.Collections;
using Schemas;
using UnityEngine;

public class SMForA320Survivor: SimulationManagerForEvacGame {
	/// <summary>
	/// Started once past 20 simulated seconds; Stop is then called on every frame after 48 seconds.
	/// </summary>
	public ExplosionManager explosionManager;
	/// <summary>
	/// Set when the explosion starts; it also gates the later Stop call.
	/// </summary>
	private bool explosionTriggered = false;
	private bool brokenWindowTriggered = false;
	private bool initialAdviceTriggered = false;
	private bool a320CrashTriggered = false;
	private bool luggageAdviceTriggered = false;
	private bool postExitEventsTriggered = false;
	private bool callToBackTriggered = false;
	/// <summary>
	/// Seconds the user has kept luggage since the luggage warning; more than 7 ends the game with
	/// KeepLuggage.
	/// </summary>
	private float luggageTimer = 0f;
	private float luggagerTimer = 0f;
	private float goingTowardsBackTimer = 0f;
	/// <summary>
	/// Idle-time counter shared by the seated check (warning past 15, game over past 25) and the
	/// aisle check (warning past 10, game over past 20).
	/// </summary>
	private float stoppedTime = 0f;
	private bool noStopAdviceTriggered = false;
	private bool userAtFrontDoorsTriggered = false;
	/// <summary>
	/// Upper bound on currentTime; Update clamps the clock to it every frame, so the scenario
	/// cannot run past the point the user has reached.
	/// </summary>
	private DateTime currentMaxTime;
    /// <summary>
    /// Seconds the user has stood upright inside the smoke volume; more than 7 ends the game with
    /// InsideSmoke.
    /// </summary>
    public float smokeTimer = 0;
    private bool afterImpactSettingsTriggered = false;
    private bool openedWrongExitTriggered = false;
    /// <summary>
    /// When the user has triggered this collider, Update lifts the clock cap to its latest value.
    /// </summary>
    private CallToHeadCollider nearWingsCTHCollider;
    /// <summary>
    /// Start keeps the last passenger whose name contains "nearby"; it speaks the life vest
    /// warning.
    /// </summary>
    private Passenger nearbyPassenger;
    /// <summary>
    /// Seconds spent in an Idle behavior after exiting; past 40 it ends the game with
    /// HurtInUnsafeArea. It is only reset by that game over or by touching a wing or unsafe
    /// collider.
    /// </summary>
    private float unsafeAreaTime = 0f;
    /// <summary>
    /// Taken on the first frame after impact from smokeSources[2]; its bounds decide who counts as
    /// being in smoke.
    /// </summary>
    private Collider smokeCollider;
    private Collider fireCollider;
    /// <summary>
    /// Filled in Start by object name; a slot stays null when the matching scene object is absent.
    /// </summary>
    private Smoke[] cabinSmoke;
    private Fire[] cabinFire;
    private bool userAtDoor4Triggered;
    /// <summary>
    /// Becomes true once the user's behavior contains "Jump" and stays true afterwards; it picks
    /// which colliders are fatal and which respawn point BackInTime uses.
    /// </summary>
    private bool jumpedFromSlide = false;
    private bool maskAnimDisabled;
    /// <summary>
    /// If this door starts opening while the user is still seated, the game ends with FireDoor.
    /// </summary>
    private Door rightOverwingDoorTwo;

	//Public fields
	public RedirectCollider[] wingColliders;
	/// <summary>
	/// Once exiting begins, every child of these parents whose floor distance from the user is more
	/// than 5 is destroyed.
	/// </summary>
	public Transform[] insideAudioSourcesParents;
    /// <summary>
    /// Deactivated on every frame of the impact window, from 56 to 60 seconds.
    /// </summary>
    public GameObject[] objectToHideAtImpact;

	//##### Initialization methods

    protected override void Awake()
    {
        base.Awake();
    }

	// Use this for initialization
	protected override void Start () {
		base.Start();
		EvacGameLogger.loggerInstance.levelName = "CrashLanding";
		EvacGameLogger.loggerInstance.levelNum = 4;
		// Each matching passenger gets a fully 3D audio source (spatialBlend 1), audible between 2
		// and 15 units with a 90 degree spread, plus a TalkingHumanPassenger component.
		for(int j = 0;j < passengers.Length;j++) {
			if(passengers[j].name.Contains("nearby")) {
				nearbyPassenger = passengers[j];
				AudioSource nearbyAudioSource = nearbyPassenger.gameObject.AddComponent<AudioSource>();
				nearbyAudioSource.spatialBlend = 1f;
				nearbyAudioSource.maxDistance = 15f;
				nearbyAudioSource.spread = 90f;
				nearbyAudioSource.minDistance = 2f;
				nearbyPassenger.gameObject.AddComponent<TalkingHumanPassenger>();
			}
		}
		// GameObject.Find looks objects up by name, so these scene objects must exist and be
		// active or the GetComponent call throws.
		nearWingsCTHCollider = GameObject.Find("NearWingsCTHCollider").GetComponent<CallToHeadCollider>();
		rightOverwingDoorTwo = GameObject.Find("RightOverwing2").GetComponent<Door>();
		
        stoppedTime = 0f;
		goingTowardsBackTimer = 0f;
        smokeTimer = 0f;
        unsafeAreaTime = 0f;
		// Initial clock cap; Update raises it later, first by ten seconds when the user leaves the
		// seat.
		currentMaxTime = new DateTime(2014, 6, 1, 21, 1, 5);
		
		initialAdviceTriggered = false;
        afterImpactSettingsTriggered = false;
        postExitEventsTriggered = false;
		userAtDoor4Triggered = false;
        jumpedFromSlide = false;

        // Scene objects are numbered from 1, so a name ending in i fills slot i - 1; for example,
        // CabinFire16 lands in cabinFire[15].
        cabinFire = new Fire[16];
        cabinSmoke = new Smoke[12];
        for (int i = 1; i <= 16; i++)
        {
            if (GameObject.Find("CabinFire" + i)) {
                cabinFire[i - 1] = GameObject.Find("CabinFire" + i).GetComponent<Fire>();
            }
        }
        for (int i = 1; i <= 12; i++)
        {
            if (GameObject.Find("CabinSmoke" + i)) {
                cabinSmoke[i - 1] = GameObject.Find("CabinSmoke" + i).GetComponent<Smoke>();
            }
        }

		// The fade runs as a coroutine so Start returns right away.
		StartCoroutine(FadeIn());
	}

    /// <summary>
    /// Keeps lodBias at 0 for the first 1.5 seconds and then starts a 3 second fade-in. Half a
    /// second later it sets lodBias to 0.55 (0.45 on the Low mobile quality setting) and sets the
    /// animation cut-off distance to 4.
    /// </summary>
    IEnumerator FadeIn()
    {
        QualitySettings.lodBias = 0f;
        yield return new WaitForSeconds(1.5f);
        FadeInOut.instance.FadeIn(3f);
        yield return new WaitForSeconds(0.5f);
        QualitySettings.lodBias = 0.55f;

        if (PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low")
        {
            QualitySettings.lodBias = 0.45f;
        }

        SimulationManager.simulationManagerInstance.noAnimDistance = 4f;
    }
	
	protected override void Update () {
		base.Update();
		// Reaching the near-wings area raises the cap to its final value. The < 0 test only moves
		// the cap forward, and currentTime first jumps to the old cap.
		if(nearWingsCTHCollider.wasTriggeredByUser) {
			if(currentMaxTime.Subtract(new DateTime(2014, 6, 2, 0, 0, 0)).TotalSeconds < 0) {
				currentTime = currentMaxTime;
				currentMaxTime = new DateTime(2014, 6, 2, 0, 0, 0);
			}
		} else {
			// Leaving the seat (currentSeat null) raises the cap ten seconds past its initial
			// value. If the wing branch has already set a later cap, the comparison is positive
			// and nothing changes.
			if(userPassenger.currentSeat == null) {
				if(currentMaxTime.Subtract(new DateTime(2014, 6, 1, 21, 1, 15)).TotalSeconds < 0) {
					currentTime = currentMaxTime;
					currentMaxTime = new DateTime(2014, 6, 1, 21, 1, 15);
				}
			}
		}
		// Clamp: a clock running past the cap is held at it, which freezes the timeline until the
		// user progresses.
		if(currentTime.Subtract(currentMaxTime).TotalSeconds > 0) {
			currentTime = currentMaxTime;
		}
		// Every scripted threshold below is compared against this value; for example, 20.3 fires
		// the explosion but not the broken windows at 21.5.
		double secondsFromStart = currentTime.Subtract(initialTime).TotalSeconds;
		// Events and checks only run while the simulation clock is moving forward.
		if(simulationClockSpeed > 0) {
			if(!explosionTriggered && secondsFromStart > 20) {
				explosionManager.Play();
				explosionTriggered = true;
			}
			if(!brokenWindowTriggered && secondsFromStart > 21.5) {
				GameObject.Find("BrokenWindow1").GetComponent<MeshRenderer>().enabled = true;
				GameObject.Find("BrokenWindow2").GetComponent<MeshRenderer>().enabled = true;
				brokenWindowTriggered = true;
			}
			// This half-second window drops the masks once and rotates each omDoors entry at -180
			// degrees per second, so about -90 degrees in total, depending on frame timing.
			if(secondsFromStart > 23 && secondsFromStart < 23.5) {
				if(!this.masksTriggered) {
					this.TriggerMasks();
					this.maskAnimDisabled = false;
				}
				for(int j = 0;j < omDoors.Length;j++) {
					omDoors[j].Rotate(-90f * Time.deltaTime * 2, 0, 0, Space.Self);
				}
			}
			if(secondsFromStart > 23 && !evacGameUserControls.showGUI) {
				evacGameUserControls.showGUI = true;
			}
			// Between 33 and 38 seconds the user must be wearing a mask or be playing a behavior
			// containing TakeAndWearOxygenMask.
			if(secondsFromStart > 33 && secondsFromStart < 38) {
				if(userPassenger.oxygenMask == null && !userPassenger.currentLeafBehavior.Name.Contains("TakeAndWearOxygenMask")) {
					gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoOxygenMask);
				}
			}
			// Between 44 and 48 seconds an unfastened seat belt is fatal.
			if(secondsFromStart > 44 && secondsFromStart < 48) {
				if(!userPassenger.hasSeatBeltFastened) {
					gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoSeatBelt);
				}
			}
			if(explosionTriggered && secondsFromStart > 48) {
				explosionManager.Stop();
			}
			// Crash animations are started once at 56 seconds; BackInTime clears this flag and the
			// animator bools for NoBrace so the crash can replay.
			if(!a320CrashTriggered && secondsFromStart > 56) {
				a320CrashTriggered = true;
				GameObject.Find("Sez_A").GetComponent<Animator>().SetBool("Crashed", true);
				GameObject.Find("Engine_L").GetComponent<Animator>().SetBool("Crashed", true);
				GameObject.Find("Engine_R").GetComponent<Animator>().SetBool("Crashed", true);
			}
			// Impact window from 56 to 60 seconds: camera shake is 0.2 for non-fearful users and
			// 0.7 otherwise. The user must be bracing and belted on every frame.
			if(secondsFromStart > 56 && secondsFromStart < 60) {
				ShakeCamera.instance.Intensity = (isNonFearful ? 0.2f : 0.7f);
                for (int j = 0; j < this.objectToHideAtImpact.Length; j++) {
                    this.objectToHideAtImpact[j].SetActive(false);
                }
				if(!userPassenger.isBracing || !userPassenger.hasSeatBeltFastened) {
					gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoBrace);
				}
			}
			if(secondsFromStart > 60) {
                // One-shot post-impact setup: enables injuries unless the user is non-fearful,
                // raises lodBias and the animation distance, stops the shake, extends the far clip
                // plane of all cameras and turns on the emergency lights.
                if (!this.afterImpactSettingsTriggered) {
                    if (!isNonFearful) {
                        PassengerPersonalizationManager.globalEnableHurt = true;
                    }
                    QualitySettings.lodBias = 0.7f;

                    if (PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low")
                    {
                        QualitySettings.lodBias = 0.6f;
                    }

                    SimulationManager.simulationManagerInstance.noAnimDistance = 7f;
                    ShakeCamera.instance.Intensity = 0f;
                    
                    if (GameObject.FindObjectOfType<Camera>()) {
                        Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
                        foreach(Camera camera in cameras) {
                            camera.farClipPlane = 20000f;
                        }
                    }
                    GameObject.Find("A320_Lights").GetComponent<EmergencyLightManager>().On();
                    this.afterImpactSettingsTriggered = true;
				}
                // Looked up lazily because this code path starts only after impact.
                if (smokeCollider == null) {
                    smokeCollider = smokeSources[2].GetComponent<Collider>();
                }
                Bounds smokeColliderBounds = smokeCollider.bounds;
				// Switches each living passenger between upright and bent-down exit behaviors. The
				// point tested is 2 units above their position; for example, a passenger at y 0 is
				// tested at y 2. A passenger moving upright into smoke bends down, and one bent
				// down who leaves the smoke stands up again.
				for(int j = 0;j < passengers.Length;j++) {
					if(passengers[j].currentLeafBehavior.HealthCondition != HealthConditionType.Dead) {
                        Vector3 passPos = passengers[j].transform.position;
                        if (passengers[j].currentLeafBehavior.Name == "MoveOnAisle" && smokeColliderBounds.Contains(new Vector3(passPos.x, passPos.y + 2f, passPos.z))) {
                            PersonBehaviorType exitPlaneBehavior = new PersonBehaviorType();
                            exitPlaneBehavior.Name = "ExitPlane_BentDown";
                            exitPlaneBehavior.Target = passengers[j].mainBehavior.target;
                            passengers[j].SetTrackBehavior(exitPlaneBehavior);
                        } else if (passengers[j].currentLeafBehavior.Name == "MoveOnAisleBentDown" && !smokeColliderBounds.Contains(new Vector3(passPos.x, passPos.y + 2f, passPos.z))) {
                            PersonBehaviorType exitPlaneBehavior = new PersonBehaviorType();
                            exitPlaneBehavior.Name = "ExitPlane";
                            exitPlaneBehavior.Target = passengers[j].mainBehavior.target;
                            passengers[j].SetTrackBehavior(exitPlaneBehavior);
                        }
					}
				}
                // An empty chosenExit means the user has not started exiting; the else branch
                // further down handles exterior play.
                if (userPassenger.chosenExit.Equals(string.Empty)) {
                    // The seated branch needs a seat in a row other than 0; a null seat or row 0
                    // falls through to the aisle branch.
                    if (userPassenger.GetCurrentSeat() != null && userPassenger.GetCurrentSeat().row != 0) {
                        // Runs every frame, so any mask not marked free is allowed to detach.
                        foreach (OxygenMask om in oxygenMaskList) {
                            if (!om.free) {
                                om.CanDetach();
                            }
                        }
                        // After 61 seconds, time spent seated adds up unless the user is standing
                        // up, unfastening or unbracing. Stepping onto the aisle or an earlier time
                        // resets the counter and the warning flag.
                        if (!userPassenger.currentLeafBehavior.Name.Contains("StepOnAisle") && secondsFromStart > 61) {
                            if(!userPassenger.currentLeafBehavior.Name.Contains("StandUp") && !userPassenger.currentLeafBehavior.Name.Contains("UnfastenSeatBelt") && !userPassenger.currentLeafBehavior.Name.Contains("Unbrace")) {
                                stoppedTime += Time.deltaTime;
                            }
                            // Game over at 25 seconds seated. The spoken warning plays once past
                            // 15, and the flag stops it from repeating until a reset.
                            if(stoppedTime > 25) {
                                stoppedTime = 0;
                                noStopAdviceTriggered = false;
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnSeats);
                            } else if (stoppedTime > 15 && !noStopAdviceTriggered) {
                                noStopAdviceTriggered = true;
                                AudioSource soundEvent2d = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                soundEvent2d.loop = false;
                                // Clips are loaded by path from a folder named after
                                // currentLanguage.
                                soundEvent2d.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GPStop");
                                soundEvent2d.volume = 1F;
                                soundEvent2d.Play();
                                if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                {
                                    if (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non fermarti! Vai verso l'uscita utilizzabile più vicina!");
                                    }
                                    else
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't stop! Go to the closest usable exit!");
                                    }
                                }
                                EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.WastedTimeOnSeat));
                            }                            
						} else {
							stoppedTime = 0;
							noStopAdviceTriggered = false;
						}
                        // The flag only blocks repeated game overs while the door keeps opening;
                        // it is cleared on any frame where the door is not opening.
                        if (rightOverwingDoorTwo.opening && !openedWrongExitTriggered) {
                            stoppedTime = 0;
                            openedWrongExitTriggered = true;
                            gameOverManager.openedDoor = rightOverwingDoorTwo;
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.FireDoor);
                        } else {
                            openedWrongExitTriggered = false;
                        }
                        // lookAtUser doubles as the "already warned" flag, so the life vest
                        // warning plays once per episode and re-arms when the behavior no longer
                        // contains LifeVest.
                        if (userPassenger.currentLeafBehavior.Name.Contains("LifeVest")) {
                            if (!nearbyPassenger.lookAtUser) {
                                AudioSource passengerAudioSource = nearbyPassenger.GetComponent<AudioSource>();
                                passengerAudioSource.loop = false;
                                passengerAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/Shared/" + currentLanguage + "/NP_NoTakeLV");
                                passengerAudioSource.volume = 1F;
                                passengerAudioSource.Play();
                                if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                {
                                    if (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non perdere tempo con il giubbotto di salvataggio!\\nNon siamo sull'acqua!");  
                                    }
                                    else
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't waste time with the life vest! We are not on water!");
                                    }
                                }
                                EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.LifeVestNoWater));
                                nearbyPassenger.lookAtUser = true;
                            }
                        } else {
                            nearbyPassenger.lookAtUser = false;
                        }
                        // The smoke counter only runs on the aisle, so it restarts whenever the
                        // user is seated.
                        smokeTimer = 0;
                    } else { //User not on a seat
                        // First pickup of luggage: plays a warning once, starts the 7 second timer
                        // and logs a non-fatal error.
                        if (userPassenger.hasLuggage && !luggageAdviceTriggered) {
                            luggageAdviceTriggered = true;
                            AudioSource soundEvent2d = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                            soundEvent2d.loop = false;
                            soundEvent2d.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GP7");
                            soundEvent2d.volume = 1F;
                            soundEvent2d.Play();
                            if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                            {
                                if (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                                {
                                    SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Lascia il bagaglio! Ci rallenti tutti!");
                                }
                                else
                                {
                                    SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Leave your luggage! You are slowing down everyone!");
                                }
                            }
                            luggageTimer = 0f;
                            EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.TakenLuggage));
                        }
                        // Dropping the luggage after the warning resets the timer, but the warning
                        // itself does not play again.
                        if (luggageAdviceTriggered && !userPassenger.hasLuggage)
                        {
                            AudioSource soundEvent2d = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                            soundEvent2d.loop = false;
                            luggageTimer = 0f;
                        }
                        if (luggageAdviceTriggered && userPassenger.hasLuggage)
                        {
                            luggageTimer += Time.deltaTime;
                            if (luggageTimer > 7f)
                            {
                                AudioSource soundEvent2d = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                soundEvent2d.loop = false;

                                luggageAdviceTriggered = false;
                                luggageTimer = 0f;
                                stoppedTime = 0;
                                smokeTimer = 0;
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.KeepLuggage);
                            }
                        }
						// Door zone next to the second overwing exits (z between 2 and 3.3, x
						// above -1). Facing picks the exits offered: near 0 or 180 degrees, along
						// the cabin, offers both doors; 210 to 330 offers only the left door; 30
						// to 150 offers only the right door. For example, a yaw of 90 adds only
						// ReachAndOpenDoorOnWings.
						Vector3 pos = userPassenger.myTransform.position;
						if(pos.z > 2f && pos.z < 3.3f && pos.x > -1f) {
							float angle = userPassenger.myTransform.rotation.eulerAngles.y;
							if(angle > 330f || angle < 30f || (angle > 150f && angle < 210f)) {
								PersonBehaviorType newBehavior = new PersonBehaviorType();
								newBehavior.Name = "OpenDoorAndExitOnWings";
								newBehavior.Target = "LeftOverwing2";
								userPassenger.behaviorsToAdd.Add(newBehavior);
								newBehavior = new PersonBehaviorType();
								newBehavior.Name = "ReachAndOpenDoorOnWings";
								newBehavior.Target = "RightOverwing2";
								userPassenger.behaviorsToAdd.Add(newBehavior);
							}
							if(angle >= 210f && angle <= 330f) {
								PersonBehaviorType newBehavior = new PersonBehaviorType();
								newBehavior.Name = "OpenDoorAndExitOnWings";
								newBehavior.Target = "LeftOverwing2";
								userPassenger.behaviorsToAdd.Add(newBehavior);
							}
							if(angle >= 30f && angle <= 150f) {
								PersonBehaviorType newBehavior = new PersonBehaviorType();
								newBehavior.Name = "ReachAndOpenDoorOnWings";
								newBehavior.Target = "RightOverwing2";
								userPassenger.behaviorsToAdd.Add(newBehavior);
							}
						} else {
							// Outside the door zone the offered behaviors are cleared on every
							// frame.
							userPassenger.behaviorsToAdd.Clear();
						}
                        // Walking past z 5.9 ends the game with BurstOnAisle, and going below z
                        // -5.5 ends it with LongInsideSmoke; BackInTime handles the respawn for
                        // each.
                        if (userPassenger.transform.position.z > 5.9f)
                        {
                            stoppedTime = 0;
                            smokeTimer = 0;
							goingTowardsBackTimer = 0;
                            noStopAdviceTriggered = false;
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);
                        }
                        if (userPassenger.transform.position.z < -5.5f)
                        {
                            stoppedTime = 0;
                            smokeTimer = 0;
                            goingTowardsBackTimer = 0;
                            noStopAdviceTriggered = false;
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.LongInsideSmoke);
                        }
						// Smoke exposure counts only while the user is upright, not exiting and
						// without luggage; bending down is how the user avoids this game over.
						if (!userPassenger.currentLeafBehavior.Name.Contains("Bend") && 
						    !userPassenger.currentLeafBehavior.Name.Contains("Exit") && !userPassenger.isBentDown && !userPassenger.hasLuggage && !userPassenger.currentLeafBehavior.Name.Contains("Luggage")) {
                            if (smokeColliderBounds.Contains(new Vector3(userPassenger.transform.position.x, userPassenger.transform.position.y + 2f, userPassenger.transform.position.z))) {
                                smokeTimer += Time.deltaTime;
                                if (smokeTimer > 7f)
                                {
                                    gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.InsideSmoke);
                                    stoppedTime = 0;
                                    smokeTimer = 0;
									goingTowardsBackTimer = 0;
                                }
                            } else {
                                smokeTimer = 0;
                            }
                        } else {
                            smokeTimer = 0;
                        }
                        // Standing still on the aisle without luggage adds to stoppedTime: warning
                        // once past 10 seconds, BurstOnAisle past 20. Any movement resets the
                        // counter.
                        if (evacGameUserControls.currentSpeed == 0 && !userPassenger.hasLuggage && !userPassenger.currentLeafBehavior.Name.Contains("Bend") && !userPassenger.currentLeafBehavior.Name.Contains("Exit")) {
                            stoppedTime += Time.deltaTime;
                            if (stoppedTime > 20) {
                                stoppedTime = 0;
                                smokeTimer = 0;
                                goingTowardsBackTimer = 0;
                                noStopAdviceTriggered = false;
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);
                            } else if (stoppedTime > 10 && !noStopAdviceTriggered) {
                                noStopAdviceTriggered = true;
                                AudioSource soundEvent2d = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                soundEvent2d.loop = false;
                                soundEvent2d.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GPStop");
                                soundEvent2d.volume = 1F;
                                soundEvent2d.Play();
                                if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                {
                                    if (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non fermarti! Vai verso l'uscita utilizzabile più vicina!");
                                    }
                                    else
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't stop! Go to the closest usable exit!");
                                    }
                                }
                                EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.WastedTimeOnAisle));
                            }
                        } else {
                            stoppedTime = 0;
                            noStopAdviceTriggered = false;
                        }
                    }
                } else { //Player has started exiting
					// One-shot exit setup: raises the animation distance to 70 and lodBias to 10
					// (5 on Low) for the exterior view, and culls distant cabin audio.
					if(!postExitEventsTriggered) {
                        SimulationManager.simulationManagerInstance.noAnimDistance = 70f;
                        QualitySettings.lodBias = 10f;

                        if (PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low")
                        {
                            QualitySettings.lodBias = 5f;
                        }

						for(int j = 0;j < insideAudioSourcesParents.Length;j++) {
							if(insideAudioSourcesParents[j]) {
								for(int i = 0;i < insideAudioSourcesParents[j].childCount;i++) {
									Transform child = insideAudioSourcesParents[j].GetChild(i);
									if(child && Utils.FloorDistance(child.position, evacGameUserControls.transform.position) > 5f) {
										UnityEngine.Object.Destroy(child.gameObject);
									}
								}
							}
						}
						// Dead passengers and those in an IdleKO behavior are set to a dead Idle
						// behavior, and their LOD groups and animators are disabled so they stay
						// frozen.
						for(int j = 0;j < passengers.Length;j++) {
                            if (passengers[j].currentLeafBehavior.HealthCondition == HealthConditionType.Dead) {
                                PersonBehaviorType newBehavior = new PersonBehaviorType();
                                newBehavior.Name = "Idle";
                                newBehavior.HealthCondition = HealthConditionType.Dead;
                                passengers[j].SetTrackBehavior(newBehavior);
                                passengers[j].GetComponent<LODGroup>().enabled = false;
                                passengers[j].GetComponent<Animator>().enabled = false;
                            } else if (passengers[j].currentLeafBehavior.Name.Contains("IdleKO")) {
                                PersonBehaviorType newBehavior = new PersonBehaviorType();
                                newBehavior.Name = "Idle";
                                newBehavior.HealthCondition = HealthConditionType.Dead;
                                passengers[j].SetTrackBehavior(newBehavior);
                                passengers[j].GetComponent<LODGroup>().enabled = false;
                                passengers[j].GetComponent<Animator>().enabled = false;
							}
						}
                        Transform left = GameObject.Find("Left").GetComponent<Transform>();
                        Transform right = GameObject.Find("Right").GetComponent<Transform>();
                        // Goes through j 8 to 27 but touches only 8, padded as "08", and 13 to 27;
                        // j 9 to 12 falls through both branches.
                        for (int j = 8; j < 28; j++) {
                            if (j < 9) {
                                left.Find("A320_Seats_0"+j).GetComponent<LODGroup>().enabled = false;
                                right.Find("A320_Seats_0"+j).GetComponent<LODGroup>().enabled = false;
                            } else if (j > 12) {
                                left.Find("A320_Seats_"+j).GetComponent<LODGroup>().enabled = false;
                                right.Find("A320_Seats_"+j).GetComponent<LODGroup>().enabled = false;
                            }
                        }
                        // LOD groups are disabled on every mask except those whose name contains
                        // NoDisable.
                        foreach (OxygenMask om in oxygenMaskList) {
                            if (!om.name.Contains("NoDisable")) {
                                om.GetComponent<LODGroup>().enabled = false;
                            }
                        }
						postExitEventsTriggered = true;
					}
                    // Check for unsafe area collision
                    if (userPassenger.currentLeafBehavior.Name.Contains("Jump")) {
                        this.jumpedFromSlide = true;
                    }
                    // Before the slide jump, entering any wing collider ends the game with
                    // FallFromWings; after the jump, the general unsafe area colliders apply
                    // instead.
                    if (!jumpedFromSlide)
                    {
                        for (int j = 0; j < wingColliders.Length; j++)
                        {
                            if (wingColliders[j].userIsIn)
                            {
                                unsafeAreaTime = 0f;
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.FallFromWings);
                            }
                        }
                    } else {
                        for (int j = 0; j < unsafeAreaColliders.Length; j++) {
                            if (unsafeAreaColliders[j].userIsIn)
                            {
                                unsafeAreaTime = 0f;
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea);
                            }
                        }
                    }
					// Idling outside counts toward the 40 second unsafe-area limit.
					if(userPassenger.currentLeafBehavior.Name.Contains("Idle")) {
						unsafeAreaTime += Time.deltaTime;
						if(unsafeAreaTime > 40f) {
							unsafeAreaTime = 0f;
							gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea);
						}
					}
                }
            }
        }
	}
	
	/// <summary>
	/// Runs the base rewind first, then picks a new clock value and sometimes a new user position
	/// for the cause. Fixed rewinds land just before the failed check; for example, NoOxygenMask
	/// goes to 24 seconds, after the masks drop at 23 and before the 33 second check. NoSeatBelt
	/// goes to 40, before the 44 to 48 window.
	/// </summary>
	public override void BackInTime (EvacGameErrorManager.FatalErrorCause gameOverCause) {
		base.BackInTime (gameOverCause);
		DateTime newTime;
		switch(gameOverCause) {
			case EvacGameErrorManager.FatalErrorCause.NoOxygenMask:
			newTime = initialTime.AddSeconds(24);
			break;
			case EvacGameErrorManager.FatalErrorCause.NoBrace:
			// NoBrace rewinds to 48 seconds, before the 56 second crash, so the crash flag and
			// animator bools are cleared to let the crash play again.
			a320CrashTriggered = false;
			GameObject.Find("Sez_A").GetComponent<Animator>().SetBool("Crashed", false);
			GameObject.Find("Engine_L").GetComponent<Animator>().SetBool("Crashed", false);
			GameObject.Find("Engine_R").GetComponent<Animator>().SetBool("Crashed", false);
			newTime = initialTime.AddSeconds(48);
			break;
			case EvacGameErrorManager.FatalErrorCause.NoSeatBelt:
            newTime = initialTime.AddSeconds(40);
			break;
            case EvacGameErrorManager.FatalErrorCause.BurstOnAisle:
            // Beyond z 5 the user is moved back to LeftOverwing1's aisle spot; in both branches
            // the clock goes back one second.
            if (userPassenger.myTransform.position.z > 5) {
                userPassenger.myTransform.position = GameObject.Find("LeftOverwing1").transform.Find("AislePlace").position;
                newTime = currentTime.Subtract(new TimeSpan(0, 0, 1));
            } else {
                newTime = currentTime.Subtract(new TimeSpan(0, 0, 1));
            }
            break;
            case EvacGameErrorManager.FatalErrorCause.LongInsideSmoke:
            // Respawns the user on the aisle and sets the clock to 65 seconds, past the seated and
            // impact checks.
            userPassenger.myTransform.position = GameObject.Find("AisleRespawnPlace").transform.position;
            newTime = initialTime.AddSeconds(65);
            break;
            case EvacGameErrorManager.FatalErrorCause.BurstOnSeats:
            newTime = currentTime.Subtract(new TimeSpan(0, 0, 1));
            break;
            case EvacGameErrorManager.FatalErrorCause.FireDoor:
            newTime = currentTime.Subtract(new TimeSpan(0, 0, 1));
            // The coroutine takes the user out of the seat, so the next frames run the aisle
            // branch.
            StartCoroutine(AfterFireDoor());
            break;
			case EvacGameErrorManager.FatalErrorCause.KeepLuggage:
            // Resets the clock to 65 seconds without moving the user.
            newTime = initialTime.AddSeconds(65);
            break;
            case EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea:
            // After the jump the user returns to the external respawn point, otherwise to the wing
            // one; the clock is left where it is.
            if (jumpedFromSlide) { //Position to last safe external location
				userPassenger.myTransform.position = GameObject.Find("ExternalRespawnPlace").GetComponent<Transform>().position;
				userPassenger.myTransform.rotation = GameObject.Find("ExternalRespawnPlace").GetComponent<Transform>().rotation;
			} else {
				userPassenger.myTransform.position = GameObject.Find("WingRespawnPlace").GetComponent<Transform>().position;
				userPassenger.myTransform.rotation = GameObject.Find("WingRespawnPlace").GetComponent<Transform>().rotation;
            }
            newTime = currentTime;
            break;
            case EvacGameErrorManager.FatalErrorCause.FallFromWings:
            userPassenger.myTransform.position = GameObject.Find("WingRespawnPlace").GetComponent<Transform>().position;
            userPassenger.myTransform.rotation = GameObject.Find("WingRespawnPlace").GetComponent<Transform>().rotation;
            newTime = currentTime;
            break;
			default:
			newTime = currentTime;
			break;
		}
		// The next Update still clamps this value to currentMaxTime.
		currentTime = newTime;
	}
	
	/// <summary>
	/// Works in half-second steps so each change can settle before the next: it clears the
	/// seat-block animation bool, unassigns the seat, sets an Idle behavior, and then places the
	/// user at RightOverwing2's aisle spot with its rotation.
	/// </summary>
	IEnumerator AfterFireDoor() {
		userPassenger.GetComponent<Animator>().SetBool("OnSeatBlock", false);
		yield return new WaitForSeconds(0.5f);
		userPassenger.AssignSeat(null);
		yield return new WaitForSeconds(0.5f);
		PersonBehaviorType newBehavior = new PersonBehaviorType();
		newBehavior.Name = "Idle";
		userPassenger.SetUserSelectedBehavior(newBehavior);
		yield return new WaitForSeconds(0.5f);
		Transform exitAisleRespawn = GameObject.Find("RightOverwing2").transform.Find("AislePlace");
		userPassenger.myTransform.position = exitAisleRespawn.position;
		userPassenger.myTransform.rotation = exitAisleRespawn.rotation;
	}
}
