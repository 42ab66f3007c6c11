/*
 * Runs a timed water-landing evacuation scenario on top of the shared evacuation simulation
 * manager. Start must run first: it finds two passengers by name and gives them voices, caches
 * scene objects, and stores one LOD group per passenger. After that, each Update reads the
 * simulation time elapsed since initialTime and uses it to fire scripted events and fatal or
 * non-fatal checks. One-shot bool flags record which events have already fired. Timers add up
 * Time.deltaTime while a condition holds and reset when it stops. A forward-only phase enum then
 * adjusts LOD and animation distances, and BackInTime rewinds the clock for two of the failure
 * causes.
 */
using UnityEngine;
using System.Collections;
using Schemas;
using ElevaidEnums;
using System;

public class SMForA320UnplannedDitchingEG6bis : SimulationManagerForEvacGame {
	/// <summary>
	/// Update plays this once more than 20 seconds have elapsed and calls Stop on every frame after
	/// 63 seconds.
	/// </summary>
	public ExplosionManager explosionManager;

    // Triggers
    bool explosionTriggered = false;
    /// <summary>
    /// Set the first frame the user has a life vest, so the nearby passenger's exit behavior is
    /// assigned only once.
    /// </summary>
    bool nearbyPassengerExitTriggered = false;
    /// <summary>
    /// Keeps the door-2R game over from firing on every frame while the user stays in
    /// OpenFloorLevelDoor. Update clears it once the leaf behavior name changes.
    /// </summary>
    bool openedWrongExitTriggered = false;

    //Nearby passenger
    Passenger nearbyPassenger;
    /// <summary>
    /// Both are found in Start by name; Update uses them without null checks, so the scene must
    /// contain matching passengers.
    /// </summary>
    Passenger redirectPassenger;

    // Miscellaneous
    bool luggageAdviceTriggered = false;
    /// <summary>
    /// Makes the overwing rerouting run once. The AfterImpact optimization phase also reads it to
    /// raise render distances.
    /// </summary>
    bool waterActivationTriggered = false;
    /// <summary>
    /// Makes the crew call-to-head animations run once. It also moves the optimization phase from
    /// AfterImpact to AfterCallToHead.
    /// </summary>
    bool callToHeadTriggered = false;
    /// <summary>
    /// One-shot flag for the crew reaction the first time the user enters the Doors1 aisle.
    /// </summary>
    bool userAtFrontDoorsTriggered = false;
    /// <summary>
    /// Seconds the user has kept holding luggage after the advice played. Above 7 the game ends
    /// with KeepLuggage.
    /// </summary>
    float luggageTimer = 0f;
    /// <summary>
    /// Seconds the user has been out of their seat without a life vest. Above 10 the game ends with
    /// NoTakeLifeVest. The seated idle check also reads it, and zero there means no vest warning is
    /// running.
    /// </summary>
    float lifeVestTimer = 0f;
    /// <summary>
    /// Shared by several idle checks (seat with vest, seat without vest, aisle). Each branch resets
    /// it when its own condition stops, so time from one check never carries into another.
    /// </summary>
    float stoppedTime = 0f;
    /// <summary>
    /// Makes the 10-second non-fatal idle warning log only once before the 20-second game over.
    /// </summary>
    bool noStopAdviceTriggered = false;
    /// <summary>
    /// Lets the raft warning play once per entry into TrySeatingOnRaft; cleared when the user
    /// leaves that behavior.
    /// </summary>
    bool raftAdviceTriggered = false;

    /// <summary>
    /// Cached once in Start with FindObjectOfType; Update polls their flags every frame.
    /// </summary>
    CallToHeadCollider myCallToHeadCollider;
    WaterEffectManager myWaterEffectManager;

    // Optimization
    enum EG6OptimizationPhase { BeforeStarting, DuringFlight, AfterImpact, AfterCallToHead, AtDoors1, AfterExit };
    
    /// <summary>
    /// Parallel to passengers: index i holds the LOD group of passengers[i].
    /// </summary>
    LODGroup[] passengerLODGroups;
    /// <summary>
    /// Only moves forward in Update: BeforeStarting, DuringFlight, AfterImpact, AfterCallToHead,
    /// AtDoors1, AfterExit.
    /// </summary>
    EG6OptimizationPhase currentOptimizationPhase;

    /// <summary>
    /// World-space bounds copied once in Start. Bounds is a struct, so these do not follow the
    /// colliders if they move later.
    /// </summary>
    Bounds nearLeftOverwing;
    Bounds nearRightOverwing;

    /// <summary>
    /// The same "2DSoundEvent" source that Update looks up again for the luggage advice; its volume
    /// is set to 1 on entering AtDoors1.
    /// </summary>
    AudioSource twoDSoundAudioSource;

    //Awake this instance
    protected override void Awake(){
		// No setup of its own; delegates fully to the base class.
		base.Awake ();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start ();
        // Labels every log entry from this run with the level name and number.
        EvacGameLogger.loggerInstance.levelName = "WaterLanding";
        EvacGameLogger.loggerInstance.levelNum =  2;

        // A name containing "nearby" or "redirect" marks the scripted passengers; if several
        // match, the last one in array order wins. Each gets a fully 3D AudioSource (spatialBlend
        // 1) audible from 2 to 15 units with a 90-degree spread, plus a TalkingHumanPassenger
        // component.
        for (int i = 0; i < passengers.Length; i++) {
            if (passengers[i].name.Contains("nearby")) {
                nearbyPassenger = passengers[i];
                AudioSource newAudioSource = nearbyPassenger.gameObject.AddComponent<AudioSource>();
                newAudioSource.spatialBlend = 1f;
                newAudioSource.maxDistance = 15f;
                newAudioSource.spread = 90;
                newAudioSource.minDistance = 2f;
                nearbyPassenger.gameObject.AddComponent<TalkingHumanPassenger>();
            }

            // An independent check, so a name containing both words would make the same passenger
            // fill both roles.
            if (passengers[i].name.Contains("redirect")) {
                redirectPassenger = passengers[i];
                AudioSource newAudioSource = redirectPassenger.gameObject.AddComponent<AudioSource>();
                newAudioSource.spatialBlend = 1f;
                newAudioSource.maxDistance = 15f;
                newAudioSource.spread = 90;
                newAudioSource.minDistance = 2f;
                redirectPassenger.gameObject.AddComponent<TalkingHumanPassenger>();
            }
        }

        myCallToHeadCollider = FindObjectOfType<CallToHeadCollider>();
        myWaterEffectManager = FindObjectOfType<WaterEffectManager>();

        // Starts the shared idle timer from zero for this run.
        stoppedTime = 0.0f;

        // Optimization
        passengerLODGroups = new LODGroup[passengers.Length];
        // GetComponent returns null for a passenger without an LODGroup. The optimization phases
        // then write .enabled through these entries.
        for (int i = 0; i < passengers.Length; i++) {
            passengerLODGroups[i] = passengers[i].GetComponent<LODGroup>();
        }

        // The first Update therefore runs the BeforeStarting branch, which applies the in-flight
        // LOD setup.
        currentOptimizationPhase = EG6OptimizationPhase.BeforeStarting;

        // GameObject.Find needs these exact object names to be active in the scene.
        nearLeftOverwing = GameObject.Find("LeftWingCloseToDoor").GetComponent<BoxCollider>().bounds;
        nearRightOverwing = GameObject.Find("RightWingCloseToDoor").GetComponent<BoxCollider>().bounds;

        // Cached for the volume change at AtDoors1.
        twoDSoundAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();

        // Extra
        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// Holds lodBias at 0 for 1.5 seconds, then starts a 3-second fade-in and sets lodBias to 0.5
    /// right after starting it, without waiting for the fade to end. DuringFlight later raises the
    /// bias again after 80 seconds.
    /// </summary>
    IEnumerator FadeIn() {
        QualitySettings.lodBias = 0f;
        yield return new WaitForSeconds(1.5f);
        FadeInOut.instance.FadeIn(3f);
        QualitySettings.lodBias = 0.5f;
    }

    // OVERLOAD
    // Update is called once per frame
    protected override void Update () {
		// The base update runs before any scenario checks in this frame.
		base.Update ();

        // All scripted events and checks run only while the clock is moving and the user has a
        // leaf behavior. The inflate button and optimization code below this block run on every
        // frame regardless.
        if (simulationClockSpeed > 0 && userPassenger.currentLeafBehavior != null) {
            if (!explosionTriggered) {
                // Elapsed time is simulation time, currentTime minus initialTime. The explosion
                // fires on the first frame past 20 seconds and also turns the user GUI on.
                if ((currentTime.Subtract(initialTime)).TotalSeconds > 20) {
                    explosionManager.Play();
                    explosionTriggered = true;
                    evacGameUserControls.showGUI = true;
                }
            }

            // In the open window from 45 to 50 seconds, the clock runs at one third speed. Every
            // frame in that window ends the game with NoSeatBelt if the belt is unfastened.
            // BackInTime rewinds this cause to 40 seconds, just before the window.
            if ((currentTime.Subtract(initialTime)).TotalSeconds > 45) {
                if ((currentTime.Subtract(initialTime)).TotalSeconds < 50) {
                    simulationClockSpeed = 1f / 3f;

                    if (!userPassenger.hasSeatBeltFastened) {
                        gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoSeatBelt);
                    }
                }
            }
            // Speed goes back to 1 only for a frame that lands strictly between 50 and 51 seconds;
            // exactly 50.0 matches neither window.
            if ((currentTime.Subtract(initialTime)).TotalSeconds > 50) {
                if ((currentTime.Subtract(initialTime)).TotalSeconds < 51) {
                    simulationClockSpeed = 1.0f;
                }
            }

            if (explosionTriggered) {
                // Stop is called on every frame after 63 seconds, not just once.
                if ((currentTime.Subtract(initialTime)).TotalSeconds > 63) {
                    explosionManager.Stop();
                }
            }

            // In the window from 70 to 73 seconds the user must be both bracing and belted; either
            // one missing ends the game with NoBrace. BackInTime rewinds this cause to 58 seconds.
            if (!userPassenger.isBracing || !userPassenger.hasSeatBeltFastened) {
                if ((currentTime.Subtract(initialTime)).TotalSeconds > 70) {
                    if ((currentTime.Subtract(initialTime)).TotalSeconds < 73) {
                        gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoBrace);
                    }
                }
            }

            // On every frame from 73 to 80 seconds, the emergency lights are switched on with a
            // scene lookup. Unless the non-fearful mode is on, global hurt effects are enabled.
            if ((currentTime.Subtract(initialTime)).TotalSeconds > 73) {
                if ((currentTime.Subtract(initialTime)).TotalSeconds < 80) {
                    GameObject.Find("A320_Lights").GetComponent<EmergencyLightManager>().On();

                    if (!isNonFearful) {
                        PassengerPersonalizationManager.globalEnableHurt = true;
                    }
                }
            }

            // This applies when the user has a seat assigned but is not sitting in it and has no
            // vest.
            if (userPassenger.currentSeat != null) { // User is sitting
                if (!userPassenger.isSeated && !userPassenger.hasLifeVest) {
                    // lookAtUser acts as the one-shot guard: the first frame plays NP7 and logs
                    // StandNoVest, then setting it true stops replays until the else branch clears
                    // it.
                    if (!nearbyPassenger.lookAtUser) {
                        AudioSource nearbyPassengerAudioSource = nearbyPassenger.GetComponent<AudioSource>();
                        nearbyPassengerAudioSource.loop = false;

						// In non-fearful mode the source's clip is left unchanged.
						if ((SimulationManager.simulationManagerInstance as SimulationManagerForEvacGame).isNonFearful) {
							// Do nothing because they don't have voices
						} else {
							nearbyPassengerAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV6/" + currentLanguage + "/NP7");
						}

						nearbyPassengerAudioSource.volume = 1f;

                        nearbyPassengerAudioSource.Play();

                        // Italian shows Italian text; every other subtitle language falls back to
                        // English.
                        if (useSubtitles && SubtitleManager.subtitleManagerInstance) {
                            if (subtitleLanguage == ElevaidSupportedLanguages.Italiano) {
                                SubtitleManager.subtitleManagerInstance.StartNewSubtitle(
                                "Non hai sentito? Mettiti il giubbotto di salvataggio che trovi sotto il sedile.\\n" +
                                "Hey! Mettiti il giubbotto!");
                            } else {
                                SubtitleManager.subtitleManagerInstance.StartNewSubtitle(
                                "Haven't you heard? Put on the life vest that is under your seat.\\n" +
                                "Hey! Put on the life vest!");
                            }
                        }

                        EvacGameLogger.loggerInstance.AddLogEvent(
                            new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.StandNoVest));
                    }
                    nearbyPassenger.lookAtUser = true;

                    // Counts time spent standing without a vest. For example, 10.01 accumulated
                    // seconds ends the game; both the timer and lookAtUser are cleared first.
                    lifeVestTimer += Time.deltaTime;
                    if (lifeVestTimer > 10f) {
                        AudioSource nearbyPassengerAudioSource = nearbyPassenger.GetComponent<AudioSource>();
                        nearbyPassengerAudioSource.loop = false;

                        nearbyPassenger.lookAtUser = false;

                        lifeVestTimer = 0f;

                        gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoTakeLifeVest);
                    }
                } else {
                    // Sitting down or getting a vest cancels the warning: looping stops, the
                    // passenger looks away and the countdown restarts from zero.
                    AudioSource nearbyPassengerAudioSource = nearbyPassenger.GetComponent<AudioSource>();
                    nearbyPassengerAudioSource.loop = false;

                    nearbyPassenger.lookAtUser = false;
                    lifeVestTimer = 0f;
                }
            }

			// Once the user has a vest, the nearby passenger is sent toward exit 2L, and only
			// once.
			if (!nearbyPassengerExitTriggered && userPassenger.hasLifeVest) {
				nearbyPassengerExitTriggered = true;
				var c = new PersonBehaviorType ();
				c.Name = "ExitPlane_CheckCartsAfterReachingExit";
				c.Target = "2L";
				nearbyPassenger.SetTrackBehavior (c);
			}

			//2
            if (userPassenger.hasLuggage && !luggageAdviceTriggered) {
                luggageAdviceTriggered = true;

                AudioSource nearbyPassenegerAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
				nearbyPassenegerAudioSource.loop = false;

				if ((SimulationManager.simulationManagerInstance as SimulationManagerForEvacGame).isNonFearful) {
					// Do nothing because they don't have voices
				} else {
					nearbyPassenegerAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV6/" + currentLanguage + "/GP10");
				}

				nearbyPassenegerAudioSource.volume = 1f;

                nearbyPassenegerAudioSource.Play();

                if (useSubtitles && SubtitleManager.subtitleManagerInstance) {
                    if (subtitleLanguage == ElevaidSupportedLanguages.Italiano) {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle(
                        "Perché hai preso il bagaglio?\\nMollalo! Lascia il bagaglio. Ti rallenta.");
                    } else {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle(
                        "Why have you taken your luggage?\\nDrop it! Leave the luggage. It slows you down.");
                    }


                }

                luggageTimer = 0f;

                EvacGameLogger.loggerInstance.AddLogEvent(
                    new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.TakenLuggage));
            }

            // Dropping the luggage resets the countdown on every frame but keeps the advice flag.
            // Picking it up again restarts the 7 seconds without replaying the advice.
            if (luggageAdviceTriggered && !userPassenger.hasLuggage) {
                AudioSource nearbyPassengerAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                nearbyPassengerAudioSource.loop = false;

                luggageTimer = 0f;
            }

            //3
            if (luggageAdviceTriggered && userPassenger.hasLuggage) {
                luggageTimer += Time.deltaTime;
                if (luggageTimer > 7f) {
                    AudioSource nearbyPassengerAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                    nearbyPassengerAudioSource.loop = false;

                    luggageAdviceTriggered = false;
                    luggageTimer = 0f;

                    gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.KeepLuggage);
                }
            }
            
            // Runs once, on the first frame the water effect reports activation.
            if (myWaterEffectManager.activated && !waterActivationTriggered) {
                PersonBehaviorType c;
                int leftOverwingCount = 0;
                int rightOverwingCount = 0;

                // Passengers heading to the rear doors, or seated far back, are sent to the overwings instead
                foreach (Passenger p in passengers) {
                    // The first three passengers per side in array order go to Overwing1 and the
                    // rest to Overwing2. For example, the fourth passenger bound for 2R gets
                    // RightOverwing2. Passengers rerouted from doors and those seated past row 20
                    // share the same two counters.
                    if (p != nearbyPassenger && p != redirectPassenger && p.mainBehavior != null) {
                        if (p.mainBehavior.behaviorName.Contains("Exit") && p.mainBehavior.target != null) {
                            if (p.mainBehavior.target.Equals("2R")) {
                                c = new PersonBehaviorType();
                                c.Name = "ExitPlane_StopAtExit";
                                if (rightOverwingCount < 3) {
                                    c.Target = "RightOverwing1";
                                    rightOverwingCount++;
                                } else {
                                    c.Target = "RightOverwing2";
                                }
                                p.SetTrackBehavior(c);
                            } else if (p.mainBehavior.target.Equals("2L")) {
                                c = new PersonBehaviorType();
                                c.Name = "ExitPlane_StopAtExit";
                                if (leftOverwingCount < 3) {
                                    c.Target = "LeftOverwing1";
                                    leftOverwingCount++;
                                } else {
                                    c.Target = "LeftOverwing2";
                                }
                                p.SetTrackBehavior(c);
                            }
                        } else if (!p.mainBehavior.behaviorName.Contains("KO") && p.initialSeat.row > 20) {
                            if (p.initialSeat.column == SeatColumnType.A || p.initialSeat.column == SeatColumnType.B || p.initialSeat.column == SeatColumnType.C) {
                                c = new PersonBehaviorType();
                                c.Name = "ExitPlane_StopAtExit";
                                if (leftOverwingCount < 3) {
                                    c.Target = "LeftOverwing1";
                                    leftOverwingCount++;
                                } else {
                                    c.Target = "LeftOverwing2";
                                }
                                p.SetTrackBehavior(c);
                            } else if (p.initialSeat.column == SeatColumnType.D || p.initialSeat.column == SeatColumnType.E || p.initialSeat.column == SeatColumnType.F) {
                                c = new PersonBehaviorType();
                                c.Name = "ExitPlane_StopAtExit";
                                if (rightOverwingCount < 3) {
                                    c.Target = "RightOverwing1";
                                    rightOverwingCount++;
                                } else {
                                    c.Target = "RightOverwing2";
                                }
                                p.SetTrackBehavior(c);
                            }
                        }
                    }
                }

                waterActivationTriggered = true;

                // Extra part
				c = new PersonBehaviorType();
				c.Name = "ExitPlane_StopAtExit";
				c.Target = "RightOverwing2";
				redirectPassenger.SetTrackBehavior(c);
				
				// REDIRECT PASSENGER
				GameObject go1 = GameObject.Find("RedirectCollider2R");
				// As a trigger, the collider no longer blocks movement and raises trigger events
				// instead.
				go1.GetComponent<CapsuleCollider>().isTrigger = true;
            }

            // Opening door 2R after ditching is fatal, once while the player stays in that behavior;
            // the flag is cleared when the player leaves the door-opening behavior.
            if (userPassenger.currentLeafBehavior.Name.Equals("OpenFloorLevelDoor")
                && userPassenger.currentLeafBehavior.Target.Equals("2R")
                && !openedWrongExitTriggered) {

                // Clears the idle timer and silences the nearby passenger's cart-check behavior
                // before the game over. The door handed to the game-over manager is found by the
                // target name "2R".
                stoppedTime = 0f;
                openedWrongExitTriggered = true;

                nearbyPassenger.GetComponent<CheckDoorBlockedByCartsBehavior>().noPlay = true;
                gameOverManager.openedDoor = GameObject.Find(userPassenger.currentLeafBehavior.Target).GetComponent<Door>();
                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.WaterDoor);
            } else if (!userPassenger.currentLeafBehavior.Name.Equals("OpenFloorLevelDoor")) {
                openedWrongExitTriggered = false;
            }

            // While the user is inside the call-to-head collider, each frame reconsiders
            // exit-bound passengers who have no chosen exit and are not sitting in rows 10 or 11.
            if (myCallToHeadCollider.wasTriggeredByUser) {
				
				foreach (Passenger p in passengers) {
					if (p != nearbyPassenger) {
						if (p.mainBehavior != null && p.mainBehavior.target != null) {
							if ((p.mainBehavior.behaviorName.Contains("Exit")) && p.chosenExit == string.Empty &&
								(p.currentSeat == null || (p.currentSeat.row != 10 && p.currentSeat.row != 11))) {
								// && binds tighter than ||. A passenger goes to the same-side
								// front door when seated before row 10, or when all three seats on
								// that side of row 10 (Overwing1) or row 11 (Overwing2) are taken.
								// For example, a row-22 RightOverwing2 passenger stays put while
								// 11D is free.
								switch (p.mainBehavior.target) {
								case "RightOverwing1":
									if (p.initialSeat.row < 10 || !plane.FindSeat(10, SeatColumnType.D).free && !plane.FindSeat(10, SeatColumnType.E).free && !plane.FindSeat(10, SeatColumnType.F).free) {
										var ob = new PersonBehaviorType();
										ob.Name = "ExitPlane";
										ob.Target = "1R";
										p.SetTrackBehavior(ob);
									}
									break;
								case "RightOverwing2":
									if (p.initialSeat.row < 10 || !plane.FindSeat(11, SeatColumnType.D).free && !plane.FindSeat(11, SeatColumnType.E).free && !plane.FindSeat(11, SeatColumnType.F).free) {
										var ob = new PersonBehaviorType();
										ob.Name = "ExitPlane";
										ob.Target = "1R";
										p.SetTrackBehavior(ob);
									}
									break;
								case "LeftOverwing1":
									if (p.initialSeat.row < 10 || !plane.FindSeat(10, SeatColumnType.A).free && !plane.FindSeat(10, SeatColumnType.B).free && !plane.FindSeat(10, SeatColumnType.C).free) {
										var ob = new PersonBehaviorType();
										ob.Name = "ExitPlane";
										ob.Target = "1L";
										p.SetTrackBehavior(ob);
									}
									break;
								case "LeftOverwing2":
									if (p.initialSeat.row < 10 || !plane.FindSeat(11, SeatColumnType.A).free && !plane.FindSeat(11, SeatColumnType.B).free && !plane.FindSeat(11, SeatColumnType.C).free) {
										var ob = new PersonBehaviorType();
										ob.Name = "ExitPlane";
										ob.Target = "1L";
										p.SetTrackBehavior(ob);
									}
									break;
								}
							}
						}
					}
				}
				
				
				//1
				if (!callToHeadTriggered) {
					callToHeadTriggered = true;
					for (int i = 0; i < crew.Length; i++) {

						if (crew[i].name == "Flight Assistant 1") {
							
							if (!isNonFearful) {
								string sub = string.Empty;

								if (useSubtitles) {
									if (subtitleLanguage == ElevaidSupportedLanguages.Italiano) {
										sub = "Da questa parte!\\n" +
										"Da questa parte, da questa parte.\\n" +
										"Venite, venite da questa parte!";
									} else {
										sub = "Come this way!\\n" +
										"Come this way, come this way.\\n" +
										"Come, come this way!";
									}
								}

								crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV6/" + currentLanguage + "/FA13", sub);
							}

							crew[i].lookAtUser = true;

							crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
						} else {
							crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
						}
					}
				}
			}

			//4
			if (!userAtFrontDoorsTriggered) {
				// The first time the user's aisles include Doors1, the same crew pattern runs with
				// clip FA14.
				if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors1)) {
					userAtFrontDoorsTriggered = true;

					for (int i = 0; i < crew.Length; i++) {

						if (crew[i].name == "Flight Assistant 1") {
							
							if (!isNonFearful) {
								string sub = string.Empty;

								
								if (useSubtitles) {
									if (subtitleLanguage == ElevaidSupportedLanguages.Italiano) {
										sub = "Andate in fondo! Sedetevi giù!\\n" +
										"Da questa parte, andate in fondo, sedetevi giù!";
									} else {
										sub = "Go to the end! Sit down!\\n" +
											"Come this way, go to the end, sit down!";
									}
								}

								crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV6/" + currentLanguage + "/FA14", sub);
							}

							crew[i].lookAtUser = true;

							crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
						}
						else {
							crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
						}
					}
				}
			}

			// An empty chosenExit means the user has not committed to an exit yet.
			if (userPassenger.chosenExit.Equals(string.Empty)) {
                // Inflating the vest while more than 1.3 units of floor distance from both 1L and
                // 1R ends the game as an early inflation.
                if (userPassenger.hasInflatedLiveVest && Utils.FloorDistance(userPassenger.transform.position, GameObject.Find("1L").transform.position) > 1.3f
                    && Utils.FloorDistance(userPassenger.transform.position, GameObject.Find("1R").transform.position) > 1.3f) {
                    stoppedTime = 0.0f;
                    // GAME OVER
                    gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.EarlyInflateLiveVest);
                }
                
                // Row 0 is excluded; only real seat rows count here.
                if (userPassenger.GetCurrentSeat() != null && userPassenger.currentSeat.row > 0) {
                    if (userPassenger.hasLifeVest) {
                        // With a vest, a side step toward the right ends the game at once. Any
                        // other side step, stepping onto the aisle or taking the vest resets the
                        // idle timer.
                        if (userPassenger.currentLeafBehavior.Name.Contains("SideStep")
                            && userPassenger.currentLeafBehavior.Target.Contains("Right")) {
                            stoppedTime = 0.0f;
                            noStopAdviceTriggered = false;
                            // GAME OVER
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.DrownOnSeats);

                        } else {
                            if (!userPassenger.currentLeafBehavior.Name.Contains("SideStep")
                                && !userPassenger.currentLeafBehavior.Name.Contains("StepOnAisle")
                                && !userPassenger.currentLeafBehavior.Name.Contains("TakeAndWearLifeVest")) {
                                    

                                // Example: 12 seconds of idling logs WastedTimeOnSeat once;
                                // reaching 20 ends the game with DrownOnSeats.
                                stoppedTime += Time.deltaTime;
                                if (stoppedTime > 20) {
                                    stoppedTime = 0.0f;
                                    noStopAdviceTriggered = false;
                                    gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.DrownOnSeats);
                                } else if (stoppedTime > 10 && !noStopAdviceTriggered) {
                                    noStopAdviceTriggered = true;

                                    EvacGameLogger.loggerInstance.AddLogEvent(
                                    new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.WastedTimeOnSeat));
                                }
                            } else {
                                stoppedTime = 0.0f;
                                noStopAdviceTriggered = false;
                            }
                        }
                    } else {
                        // Without a vest, idling only counts after 95 seconds, while no stand-up
                        // warning is running (lifeVestTimer is 0) and the user is not taking a
                        // vest. Twenty seconds of it ends the game.
                        if ((currentTime.Subtract(initialTime)).TotalSeconds > 95 && lifeVestTimer == 0f
                        && !userPassenger.currentLeafBehavior.Name.Contains("TakeAndWearLifeVest")) {
                            stoppedTime += Time.deltaTime;
                            if (stoppedTime > 20) {
                                stoppedTime = 0.0f;
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.DrownOnSeats);
                            }
                        } else {
                            stoppedTime = 0.0f;
                        }
                    }
                } else {
                    // Off the seats, standing still away from Doors1 counts as idling. Holding
                    // luggage is left to the luggage countdown instead.
                    if (evacGameUserControls.currentSpeed == 0
                    && !userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors1)
                    && !userPassenger.hasLuggage) {
                        stoppedTime += Time.deltaTime;
                        if (stoppedTime > 20) {
                            stoppedTime = 0.0f;
                            noStopAdviceTriggered = false;
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.DrownOnAisle);
                        } else if (stoppedTime > 10 && !noStopAdviceTriggered) {
                            noStopAdviceTriggered = true;

                            EvacGameLogger.loggerInstance.AddLogEvent(
                            new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.WastedTimeOnAisle));
                        }
                    } else {
                        stoppedTime = 0.0f;
                        noStopAdviceTriggered = false;
                    }
                }
            } else {
                // After the user picks an exit, Flight Assistant 1's PlayClip is called with an
                // empty clip and subtitle on every frame.
                for (int i = 0; i < crew.Length; i++) {

                    if (crew[i].name == "Flight Assistant 1") {
						

                        crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip(string.Empty, string.Empty);
                    }
                }

                // String Contains is case-sensitive. "RightOverwing1" matches only "R" and
                // "LeftOverwing1" only "L". Example: with exit 1R at x = 3, a user without an
                // inflated vest at x = 5.5 is more than 2 units past it and the game ends.
                if (!userPassenger.hasInflatedLiveVest) {
                    Transform chosenExit = GameObject.Find(userPassenger.chosenExit).transform;
                    if (chosenExit.name.Contains("R")) {
                        if (userPassenger.transform.position.x > chosenExit.transform.position.x + 2.0f) {
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoLifeVest);
                        }
                    }
                    if (chosenExit.name.Contains("L")) {
                        if (userPassenger.transform.position.x < chosenExit.transform.position.x - 2.0f) {
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoLifeVest);
                        }
                    }
                }
                

            }

            // Runs on the first frame of TrySeatingOnRaft; the flag resets when the user leaves
            // that behavior, so re-entering replays it.
            if (userPassenger.currentLeafBehavior.Name == "TrySeatingOnRaft") {
                if (!raftAdviceTriggered) {
                    raftAdviceTriggered = true;
                    
                    Transform seatsParent = GameObject.Find(userPassenger.currentLeafBehavior.Target).transform.Find("A320_SlideRaft").Find("Seats");
                    Transform child;
                    Person closestPerson = null;
                    float closestDistance = float.MaxValue;

                    // Every person already seated on the raft looks at the user. The speaker is
                    // the closest high-quality, non-female person by floor distance from their
                    // seat.
                    for (int i = 0; i < seatsParent.childCount; i++) {
                        child = seatsParent.GetChild(i);

                        if (child.childCount > 0) {
                            Person p = child.GetChild(0).GetComponent<Person>();

                            p.lookAtUser = true;

                            if (p.GetComponent<PassengerPersonalizationManager>().highQuality && !p.GetComponent<PassengerPersonalizationManager>().female) {
                                if (Utils.FloorDistance(child.position, userPassenger.transform.position) < closestDistance) {
                                    closestPerson = p;
                                    closestDistance = Utils.FloorDistance(child.position, userPassenger.transform.position);
                                }
                            }
                        }
                    }

                    if (closestPerson != null) {
                        // A speaker without TalkingHumanPassenger gets a 3D source with a 15-unit
                        // max distance. Both new and existing sources then get a 3-unit min
                        // distance and play GP16 once.
                        if (closestPerson.GetComponent<TalkingHumanPassenger>() == null) {
                            AudioSource newAudioSource = closestPerson.gameObject.AddComponent<AudioSource>();
                            newAudioSource.spatialBlend = 1f;
                            newAudioSource.maxDistance = 15f;
                            closestPerson.gameObject.AddComponent<TalkingHumanPassenger>();
                        }

                        AudioSource aSource = closestPerson.GetComponent<AudioSource>();
                        if (!(SimulationManager.simulationManagerInstance as SimulationManagerForEvacGame).isNonFearful) {
                            aSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV6/" + currentLanguage + "/GP16");
                        }
                        aSource.minDistance = 3f;
                        aSource.loop = false;
                        aSource.Play();

                        if (useSubtitles && SubtitleManager.subtitleManagerInstance) {
                            if (subtitleLanguage == ElevaidSupportedLanguages.Italiano) {
                                SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non intralciare gli altri! Vieni qui a sederti vicino a noi.");
                            } else {
                                SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't slow down the others! Come here and sit down near us.");
                            }
                        }
                    }

                    // Logged even when no suitable speaker was found.
                    EvacGameLogger.loggerInstance.AddLogEvent(
                    new EvacGameNonFatalErrorLogEventType(DateTime.Now, userPassenger.transform.position, EvacGameErrorManager.NonFatalErrorCause.SitOnRaftBlocking));
                }
            } else {
                raftAdviceTriggered = false;
            }
        }

		// Update Inflate button visibility
		// Must show if:
		// - The user already knows the choosen way to go (chosenExit != string.Empty).
		// - The user is in the 1R or 1L door trigger.
		// - The user used the 1R or 1L doors towards the overwings.
		evacGameUserControls.mustShowInflate = ((userPassenger.chosenExit != string.Empty)
			|| (userPassenger.currentAisles.Find(a => a.aisleName == Aisle.AisleName.Doors1) != null)
			|| (userPassenger.currentAisles.Find(a => a.aisleName == Aisle.AisleName.WingsTo1) != null));

        // =============== OPTIMIZATION ===============
        switch (currentOptimizationPhase) {
            // Runs on the first Update only: passengers seated in rows up to 20 lose their LOD
            // group and the animation distance drops to 3.
            case EG6OptimizationPhase.BeforeStarting:
                for (int i = 0; i < passengers.Length; i++) {
                    if (passengers[i].initialSeat.row <= 20) {
                        passengerLODGroups[i].enabled = false;
                    }
                }

                SimulationManager.simulationManagerInstance.noAnimDistance = 3f;
                currentOptimizationPhase = EG6OptimizationPhase.DuringFlight;
            break;

            // After 80 seconds, rows 15 to 20 get their LOD groups back and render distances rise.
            // A "Low" MobileQuality preference lowers them to bias 1 and distance 8.
            case EG6OptimizationPhase.DuringFlight:
                if ((currentTime.Subtract(initialTime)).TotalSeconds > 80) {
                    for (int i = 0; i < passengers.Length; i++) {
                        if (passengers[i].initialSeat.row <= 20 && passengers[i].initialSeat.row > 14) {
                            passengerLODGroups[i].enabled = true;
                        }
                    }

                    QualitySettings.lodBias = 1.5f;
                    SimulationManager.simulationManagerInstance.noAnimDistance = 12f;

                    if (PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low") {
                        QualitySettings.lodBias = 1f;
                        SimulationManager.simulationManagerInstance.noAnimDistance = 8f;
                    }

                    currentOptimizationPhase = EG6OptimizationPhase.AfterImpact;
                }
            break;

            // While water is active this sets bias 1.7 and distance 15 on every frame, which
            // overrides the Low-quality values.
            case EG6OptimizationPhase.AfterImpact:
                if (waterActivationTriggered) {
                    QualitySettings.lodBias = 1.7f;
                    SimulationManager.simulationManagerInstance.noAnimDistance = 15f;
                }

                // Passengers close to their overwing get their LOD group back
                if (callToHeadTriggered) {
                    for (int i = 0; i < passengers.Length; i++) {
                        if (passengers[i].chosenExit.Contains("RightOverwing")
                            && nearRightOverwing.Contains(new Vector3(passengers[i].transform.position.x, passengers[i].transform.position.y + 2.0f, passengers[i].transform.position.z))) {

                            passengerLODGroups[i].enabled = true;
                        } else if (passengers[i].chosenExit.Contains("LeftOverwing")
                            && nearLeftOverwing.Contains(new Vector3(passengers[i].transform.position.x, passengers[i].transform.position.y + 2.0f, passengers[i].transform.position.z))) {

                            passengerLODGroups[i].enabled = true;
                        }
                    }

                    SimulationManager.simulationManagerInstance.noAnimDistance = 15f;
                    currentOptimizationPhase = EG6OptimizationPhase.AfterCallToHead;
                }
                else {
                    for (int i = 0; i < passengers.Length; i++) {
                        if (passengers[i].chosenExit != string.Empty) {
                            passengerLODGroups[i].enabled = false;
                        }
                    }
                }
            break;

            case EG6OptimizationPhase.AfterCallToHead:
                // Waits until the user enters the Doors1 aisle, then re-enables LOD for passengers
                // heading to 1L or 1R.
                if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors1)) {
                    for (int i = 0; i < passengers.Length; i++) {
                        if (passengers[i].chosenExit == "1L" || passengers[i].chosenExit == "1R") {
                            passengerLODGroups[i].enabled = true;
                        }
                    }

                    currentOptimizationPhase = EG6OptimizationPhase.AtDoors1;
                }
            break;

            case EG6OptimizationPhase.AtDoors1:
                // Waits for the user's exit choice. Seated passengers outside rows 10, 11 and 0
                // lose LOD. Then overwing passengers on the user's side keep it and the other
                // side's lose it.
                if (userPassenger.chosenExit != string.Empty) {
                    for (int i = 0; i < passengers.Length; i++) {
                        if (passengers[i].currentSeat != null) {
                            int row = passengers[i].currentSeat.row;
                            if (row != 10 && row != 11 && row != 0) {
                                passengerLODGroups[i].enabled = false;
                            }
                        } 
                    }

                    if (userPassenger.chosenExit.Equals("1L")) {
                        for (int i = 0; i < passengers.Length; i++) {
                            if (passengers[i].chosenExit.Contains("RightOverwing")) {
                                passengerLODGroups[i].enabled = false;
                            } else if (passengers[i].chosenExit.Contains("LeftOverwing")) {
                                passengerLODGroups[i].enabled = true;
                            }
                        }
                    } else if (userPassenger.chosenExit.Equals("1R")) {
                        for (int i = 0; i < passengers.Length; i++) {
                            if (passengers[i].chosenExit.Contains("LeftOverwing")) {
                                passengerLODGroups[i].enabled = false;
                            } else if (passengers[i].chosenExit.Contains("RightOverwing")) {
                                passengerLODGroups[i].enabled = true;
                            }
                        }
                    }

                    Transform leftParent = GameObject.Find("Left").GetComponent<Transform>();
                    Transform rightParent = GameObject.Find("Right").GetComponent<Transform>();
                    // Seat row objects use two-digit names, so row 5 is "A320_Seats_05" and row 13
                    // "A320_Seats_13". Rows 1–9 and 13–27 on both sides lose their LOD groups,
                    // while rows 10–12 keep them.
                    for (int i = 1; i < 28; i++) {
                        if (i < 10) {
                            leftParent.Find("A320_Seats_0" + i).GetComponent<LODGroup>().enabled = false;
                            rightParent.Find("A320_Seats_0" + i).GetComponent<LODGroup>().enabled = false;
                        } else if (i > 12) {
                            leftParent.Find("A320_Seats_" + i).GetComponent<LODGroup>().enabled = false;
                            rightParent.Find("A320_Seats_" + i).GetComponent<LODGroup>().enabled = false;
                        }
                    }

					twoDSoundAudioSource.volume = 1f;

                    currentOptimizationPhase = EG6OptimizationPhase.AfterExit;
                }
            break;

            // Terminal phase: nothing more changes.
            case EG6OptimizationPhase.AfterExit:

            break;
        }
        // =============================================
        
    }

    // OVERLOAD
    public override void BackInTime(EvacGameErrorManager.FatalErrorCause gameOverCause) {
        // Only the clock is moved; trigger flags keep their values, so events such as the
        // explosion are not replayed.
        base.BackInTime(gameOverCause);

		DateTime backInTime;
		switch (gameOverCause) {
			case EvacGameErrorManager.FatalErrorCause.NoSeatBelt:
				// NoSeatBelt returns to 40 seconds, before the 45–50 slow-motion window; NoBrace
				// returns to 58 seconds, before the 70–73 bracing check. Every other cause keeps
				// the current time.
				backInTime = initialTime.AddSeconds(40);
				break;
			case EvacGameErrorManager.FatalErrorCause.NoBrace:
				backInTime = initialTime.AddSeconds(58);
				break;
			default:
				backInTime = currentTime;
				break;
		}
		currentTime = backInTime;
    }
}
