/*
 * Drives one scripted evacuation level on top of SimulationManagerForEvacGame. Each frame, Update
 * reads the simulation clock's seconds since the start and fires events in sequence: the seat-belt
 * check, the brace check, the post-impact scene swap, then cabin rules for the user passenger
 * (luggage, smoke, fire, standing still, crew callouts) and, once an exit is chosen, outside rules
 * (wings, idle time, fire cleanup). Fatal rules call gameOverManager.GameOver, and BackInTime then
 * picks how far to rewind currentTime for that cause. The per-frame timers and one-shot flags
 * below are shared across these branches, so resetting them in one branch affects the others.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The hooks are Awake, Start and Update, which call the base class first, plus BackInTime, which
/// also calls the base before changing currentTime.
/// </summary>
public class SMFor777OverrunEG5 : SimulationManagerForEvacGame
{

    /// <summary>
    /// One-shot latches: each is set the first time its event fires so the event does not repeat on
    /// later frames.
    /// </summary>
    private bool initialAdviceTriggered, nearbyPassengerExitTriggered, openedWrongExitTriggered;
    /// <summary>
    /// Chosen in Start by name match, and each is given its own spatial AudioSource so its spoken
    /// lines come from its position in the cabin.
    /// </summary>
    private Passenger nearbyPassenger, redirectPassenger;
    private bool luggageAdviceTriggered, waterActivationTriggered, callToHeadTriggered, userAtFrontDoorsTriggered, postExitEventsTriggered;
    /// <summary>
    /// Per-frame accumulators fed by Time.deltaTime, so they count real seconds rather than
    /// simulation seconds; stoppedTime is shared by the seated and the standing stop checks.
    /// </summary>
    private float luggageTimer, lifeVestTimer, goingTowardsFrontTimer, stoppedTime;
    private bool noStopAdviceTriggered, raftAdviceTriggered;
    private CallToHeadCollider myCallToHeadCollider;
    private RedirectCollider door3to2LCollider, door3to2RCollider;
    /// <summary>
    /// Upper limit applied to currentTime in Update: the simulation clock cannot run past this
    /// instant until the user reaches the aisle zone that raises or lifts it.
    /// </summary>
    private DateTime currentMaxTime;
    /// <summary>
    /// Seconds the upright user has spent inside the smoke bounds; it ends the game when it passes
    /// 7.
    /// </summary>
    private float smokeTimer;
    private GameObject detailedTerrain;
    private bool afterImpactSettingsTriggered;
    /// <summary>
    /// Public so Unity serializes it and it can be assigned on the component; while the user has
    /// not jumped from a slide, any of these reporting userIsIn ends the game.
    /// </summary>
    public RedirectCollider[] wingColliders;
    private GameObject destroyedLeftEngine, destroyedRightEngine;
    /// <summary>
    /// Seconds the user has spent outside in an Idle behavior; it is not cleared when the user
    /// leaves Idle, so separate idle spells add up toward the 40 second limit.
    /// </summary>
    private float unsafeAreaTime;
    private Collider smokeCollider, fireCollider;
    /// <summary>
    /// Slots 0..11 and 0..15 hold the scene objects numbered 1..12 and 1..16; a slot stays null
    /// when its object is not found.
    /// </summary>
    private Smoke [] cabinSmoke;
    private Fire [] cabinFire;
    /// <summary>
    /// Each child of these parents is treated as an in-cabin audio source that is destroyed once
    /// the user is outside and more than 5 floor units away.
    /// </summary>
    public Transform[] insideAudioSourcesParents;
    /// <summary>
    /// Latches true the first frame the user's behavior name contains "Jump" and is never cleared
    /// here; it switches both the wing rule and the respawn point used in BackInTime.
    /// </summary>
    private bool jumpedFromSlide;
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // The base class runs first so that passengers, crew and the clock fields used below are
        // already in place.
        base.Start();

		EvacGameLogger.loggerInstance.levelName = "RunwayOverrun";
		EvacGameLogger.loggerInstance.levelNum = 1;

        // If several passengers match a tag, the last match wins the field, but every match still
        // gets its own AudioSource and TalkingHumanPassenger component. A passenger whose name
        // contains both tags gets two of each.
        for (int i = 0; i < passengers.Length; i++)
        {
            if (passengers[i].name.Contains("nearby"))
            {
                nearbyPassenger = passengers[i];
                AudioSource npSource = nearbyPassenger.gameObject.AddComponent<AudioSource>();
                // Full 3D blend with a 2 to 15 unit rolloff, so the voice is only heard near the
                // speaker.
                npSource.spatialBlend = 1f;
                npSource.maxDistance = 15f;
                npSource.spread = 90f;
                npSource.minDistance = 2f;
                nearbyPassenger.gameObject.AddComponent<TalkingHumanPassenger>();
            }

            if (passengers[i].name.Contains("redirect"))
            {
                redirectPassenger = passengers[i];
                AudioSource rpSource = redirectPassenger.gameObject.AddComponent<AudioSource>();
                rpSource.spatialBlend = 1f;
                rpSource.maxDistance = 15f;
                rpSource.spread = 90f;
                rpSource.minDistance = 2f;
                redirectPassenger.gameObject.AddComponent<TalkingHumanPassenger>();
            }
        }

        myCallToHeadCollider = FindObjectOfType<CallToHeadCollider>();
        door3to2LCollider = GameObject.Find("Door3To2LCollider").GetComponent<RedirectCollider> ();
        door3to2RCollider = GameObject.Find("Door3To2RCollider").GetComponent<RedirectCollider>();

        destroyedLeftEngine = GameObject.Find("AfterImpact_Engine_L");
        destroyedRightEngine = GameObject.Find("AfterImpact_Engine_R");

        // The wrecked engines stay hidden until the post-impact block after 103 seconds swaps them
        // in for the intact ones.
        destroyedLeftEngine.SetActive(false);
        destroyedRightEngine.SetActive(false);

        stoppedTime = 0f;
        goingTowardsFrontTimer = 0f;
        smokeTimer = 0f;
        unsafeAreaTime = 0f;
      

        // Initial cap on the simulation clock; Update only raises it later, when the user leaves
        // the seat or reaches the Doors4 or Doors3 aisles.
        currentMaxTime = new DateTime(2009, 1, 15, 15, 30, 39);

        initialAdviceTriggered = false;
        afterImpactSettingsTriggered = false;
        postExitEventsTriggered = false;
        jumpedFromSlide = false;

        cabinFire = new Fire[16];
        cabinSmoke = new Smoke[12];

        // Objects are looked up as CabinFire1..CabinFire16, and name i goes to index i-1; the
        // outside cleanup later pairs odd and even indices, so this numbering decides which
        // objects count as pairs.
        for (int i = 1; i <= 16; i++)
        {
            if (GameObject.Find("CabinFire" + i))
            {
                cabinFire[i-1] = GameObject.Find("CabinFire" + i).GetComponent<Fire>();
            }
        }

        for (int i = 1; i <= 12; i++)
        {
            if (GameObject.Find("CabinSmoke" + i))
            {
                cabinSmoke[i-1] = GameObject.Find("CabinSmoke" + i).GetComponent<Smoke>();
            }
        }

        // The level starts faded out; the coroutine starts the fade-in after a short delay.
        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        // A zero LOD bias forces the lowest detail levels while the screen is still dark; the bias
        // is raised half a second after the 3 second fade starts.
        QualitySettings.lodBias = 0f;
        yield return new WaitForSeconds(1.5f);
        FadeInOut.instance.FadeIn(3f);

        yield return new WaitForSeconds(0.5f);
        QualitySettings.lodBias = 0.5f;
		// Sets how close a character must be to keep animating during the seated phase; later it
		// is raised to 12 after impact and to 70 outside.
		SimulationManager.simulationManagerInstance.noAnimDistance = 4f;
    }

    protected override void Update()
    {
        // The base update advances currentTime first, so the cap checks below work on this frame's
        // value.
        base.Update();

        // Doors3 replaces the cap with a far later instant, which removes it. Doors4 and leaving
        // the seat only raise the cap to a floor, 56 s and 2 s after the initial cap, and never
        // lower it. So once Doors3 has lifted the cap, the other branches leave it alone.
        if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3) == true)
        {
            currentMaxTime = new DateTime(2010, 1, 1, 0, 0, 0);
        }
        else if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors4) == true)
        {
            double timeDifference = currentMaxTime.Subtract(new DateTime(2009, 1, 15, 15, 31, 35)).TotalSeconds;
            if (timeDifference < 0)
            {
                currentMaxTime = new DateTime(2009, 1, 15, 15, 31, 35);
            }
        }
        else if(userPassenger.currentSeat == null)
        {
            double timeDifference = currentMaxTime.Subtract(new DateTime(2009, 1, 15, 15, 30, 41)).TotalSeconds;
            if (timeDifference < 0)
            {
                currentMaxTime = new DateTime(2009, 1, 15, 15, 30, 41);
            }
        }


        // Clamps the clock: for example, if the cap is the initial value and the clock has run 3 s
        // past it, currentTime is pulled back to the cap and simulation time stays frozen there.
        if (currentTime.Subtract(currentMaxTime).TotalSeconds > 0)
        {
            currentTime = currentMaxTime;
        }

        // Every scripted event, including the outside rules, runs only while the simulation clock
        // is moving; with a speed of 0 nothing below is checked.
        if (simulationClockSpeed > 0)
        {
            //Time related events and aicc trigger cues
            double timeElapsedFromStart = currentTime.Subtract(initialTime).TotalSeconds;

            // Between 50 and 75 seconds the clock speed rises by half the frame time per frame, so
            // going from 1.0 to 1.8 takes about 1.6 real seconds and the last step may overshoot
            // 1.8 slightly. Outside that window it falls at the same rate and stops at exactly 1.
            if (timeElapsedFromStart > 50 && timeElapsedFromStart < 75)
            {
                if (simulationClockSpeed < 1.8f)
                {
                    simulationClockSpeed += Time.deltaTime / 2;
                }
            }
            else
            {
                if (simulationClockSpeed > 1f)
                {
                    simulationClockSpeed = Mathf.Max(simulationClockSpeed - (Time.deltaTime / 2), 1f);
                }
            }


            // Game controls appear only after 20 simulation seconds.
            if (initialAdviceTriggered == false)
            {
                if (timeElapsedFromStart > 20)
                {
                    initialAdviceTriggered = true;
                    evacGameUserControls.showGUI = true;
                }
            }

            #region Seat Belt 45-60 seconds

            // The check runs on every frame in the 45 to 60 second window, so unfastening at any
            // point in it is fatal, not just at the start.
            if (timeElapsedFromStart > 45)
            {
                //Do not take seat belt away
				if (timeElapsedFromStart < 60 && userPassenger.hasSeatBeltFastened == false)
				{
					gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoSeatBelt);
				}
            }
            #endregion

            #region Impact and Brace 92-102 seconds
    		// During the 92 to 102 second impact window the camera shakes, more strongly unless
    		// isNonFearful is set. Not bracing or not belted on any frame of that window ends the
    		// game.
    		if (timeElapsedFromStart > 92)
            {
                if(timeElapsedFromStart < 102)
                {
					ShakeCamera.instance.Intensity = isNonFearful? 0.2f : 0.7f;

					if (userPassenger.isBracing == false || userPassenger.hasSeatBeltFastened == false)
					{
						gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoBrace);
					}
                }
            }

            #endregion

            // The block below the flag runs on the first frame past 103 seconds: it swaps the
            // intact gear and engines for the wrecked engines, raises the detail range (lower on
            // the "Low" mobile quality setting), stops the shake and turns on the emergency
            // lights.
            if (timeElapsedFromStart > 103)
            {
                if (afterImpactSettingsTriggered == false)
                {
					if(isNonFearful == false) PassengerPersonalizationManager.globalEnableHurt = true;
					QualitySettings.lodBias = 1.5f;
					if (PlayerPrefs.GetString ("MobileQuality", string.Empty) == "Low") {
						QualitySettings.lodBias = 0.75f;
					}
					SimulationManager.simulationManagerInstance.noAnimDistance = 12f;
					GameObject.Find("NoseGear").SetActive(false);
                    GameObject.Find("Wheels").SetActive(false);
                    GameObject.Find("RearGear_L").SetActive(false);
                    GameObject.Find("RearGear_R").SetActive(false);
					GameObject.Find("Engine_L").SetActive(false);
					GameObject.Find("Engine_R").SetActive(false);

                    destroyedLeftEngine.SetActive(true);
                    destroyedRightEngine.SetActive(true);

					ShakeCamera.instance.Intensity = 0f;

                    Camera[] allCameras = FindObjectsOfType<Camera>();
                    foreach (Camera cam in allCameras)
                    {
                        // Raised on every camera so that distant scenery stays visible once the
                        // user can look outside.
                        cam.farClipPlane = 10000;
                    }

					GameObject.Find("B777_Lights").GetComponent<EmergencyLightManager>().On();

                    afterImpactSettingsTriggered = true;
                }

                // An empty chosenExit means the user is still inside, so the cabin rules apply;
                // any other value switches to the outside rules in the else branch.
                if (userPassenger.chosenExit.Equals(string.Empty) == true)
                {
                    //Inside plane

                    //Check if the user is seated
                    if (userPassenger.GetCurrentSeat() != null && userPassenger.GetCurrentSeat().row != 0)
                    {
                        //Advice about lifevest directly after user starts to throw away their life vest.
                        if (userPassenger.currentLeafBehavior.Name.Contains("LifeVest") == true)
                        {
                            // lookAtUser doubles as the one-shot guard for this warning: the line
                            // and the log entry fire once per life-vest attempt and can fire again
                            // after the user stops, because the else branch clears the flag.
                            if (nearbyPassenger.lookAtUser == false)
                            {
                                AudioSource s1 = nearbyPassenger.GetComponent<AudioSource>();
                                s1.loop = false;
                                s1.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/Shared/" + currentLanguage + "/NP_NoTakeLV");
                                s1.volume = 1f;
                                s1.Play();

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

                        }
                        else
                        {
                            nearbyPassenger.lookAtUser = false;
                        }

                        //Player standing still while seated
                        if (userPassenger.currentLeafBehavior.Name.Contains("StepOnAisle") != true)
                        {
                            //Action required
                            if (timeElapsedFromStart > 108)
                            {
                                //Count up to the time GP tells the user to do something
                                if (
                                    !userPassenger.currentLeafBehavior.Name.Contains("StandUp") &&
                                    !userPassenger.currentLeafBehavior.Name.Contains("UnfastenSeatBelt") &&
                                    !userPassenger.currentLeafBehavior.Name.Contains("Unbrace") )
                                {
                                    stoppedTime += Time.deltaTime;
                                }

                                // Example: with the timer at 15.01 s the warning plays and is
                                // logged once; if it reaches 25.01 s the timer and latch are
                                // cleared first and the game ends with BurstOnSeats.
                                if (stoppedTime > 25)
                                {
                                    //Player stood still for 25 seconds while seated
                                    stoppedTime = 0f;
                                    noStopAdviceTriggered = false;
									gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnSeats);
                                }
                                else if (stoppedTime > 15 && !noStopAdviceTriggered)
                                {
                                    noStopAdviceTriggered = true;
                                    AudioSource s1 = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                    s1.loop = false;
                                    s1.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GPStop");
                                    s1.volume = 1f;
                                    s1.Play();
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
                            }
                            else
                            {
                                //The player is not allowed to move until being told by GP (108 seconds)
                                noStopAdviceTriggered = false;
                                stoppedTime = 0f;
                            }
                        }
                        else
                        {
                            //Need to reset this value in case the player tries hoarding luggage during the evacuation phase
                            noStopAdviceTriggered = false;
                            stoppedTime = 0f;
                        }
                    }
                    else
                    {
                        //Player is not seated
                        //Decision about taking luggage
                        if (userPassenger.hasLuggage && !luggageAdviceTriggered)
                        {
                            luggageAdviceTriggered = true;
                            AudioSource gpAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                            gpAudioSource.loop = false;
                            gpAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GP7");
                            gpAudioSource.volume = 1f;
                            gpAudioSource.Play();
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

                        // Dropping the luggage while the warning is active restarts the grace
                        // timer, so picking it up again allows another full 7 seconds.
                        if (luggageAdviceTriggered && !userPassenger.hasLuggage)
                        {
                            //Player dropped their luggage in time
                            AudioSource gpAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                            gpAudioSource.loop = false;

                            luggageTimer = 0f;
                        }

                        // Example: the user still holding luggage 7 s after the warning clears the
                        // latch and the shared timers, then ends the game with KeepLuggage.
                        if (luggageAdviceTriggered && userPassenger.hasLuggage)
                        {
                            luggageTimer += Time.deltaTime;
                            if (luggageTimer > 7f)
                            {
                                AudioSource gpAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                gpAudioSource.loop = false;

                                luggageAdviceTriggered = false;
                                luggageTimer = 0f;
                                //Player kept their luggage
                                stoppedTime = 0f;
                                smokeTimer = 0f;
								gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.KeepLuggage);
                            }
                        }

                        
                        #region Aisle advice
                        //Player moved to first usable exit
                        if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors4) == true)
                        {
                            //Player relevant advice
                            Destroy(GameObject.Find("RedirectCollider4R"));

                            for (int i = 0; i < crew.Length; i++)
                            {
                                if (crew[i].name == "Flight Assistant 4R")
                                {
									string subText = useSubtitles ? (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano ? "L'uscita è bloccata! Sta arrivando un incendio! Andate davanti! Andate davanti!" : "Blocked exit! Fire is coming! Go to the front! Go to the front!") : string.Empty;
									crew[i].GetComponent<BlockExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/FA10", true, subText);
                                    crew[i].lookAtUser = true;
                                }
                            }

                            userPassenger.hadLuggage = true;
                        }
                        else
                        {
                            for (int i = 0; i < crew.Length; i++)
                            {
                                // Only this branch checks that BlockExitBehavior exists before
                                // calling it; the Doors4 branch above calls it directly.
                                if (crew[i].name == "Flight Assistant 4R" && crew[i].GetComponent<BlockExitBehavior>())
                                {
									crew[i].GetComponent<BlockExitBehavior>().PlayClip(string.Empty, false, string.Empty);
                                    crew[i].lookAtUser = false;
                                }
                            }
                        }
                        #endregion

                        // Fire and smoke only become dangerous 111 seconds after the start, a few
                        // seconds after the seated stop timer starts counting at 108.
                        if (timeElapsedFromStart > 111)
                        {
                            #region AvoidArea
                            //Smoke and fire avoidance handling
                            //Use Colliders here

                            //Fire collider
                            if (fireCollider == null)
							{
								fireCollider = fireSources [0].GetComponent<Collider> ();
							}

                            //Smoke collider
                            if (smokeCollider == null)
							{ 
                                smokeCollider = smokeSources[0].GetComponent<Collider>();
                            }

                            Bounds bFire = fireCollider.bounds;
                            Bounds bSmoke = smokeCollider.bounds;

                            //Handle passengers caught by fire or smoke
                            for (int i = 0; i < passengers.Length; i++)
                            {
                                if (passengers[i].currentLeafBehavior.HealthCondition != Schemas.HealthConditionType.Dead)
                                {
                                    Vector3 passPos = passengers[i].transform.position;

                                    //Passengers incinerated by fire
                                    if (bFire.Contains(new Vector3(passPos.x, passPos.y + 2f, passPos.z)))
                                    {
                                        // The user dies in fire only outside the Doors3 aisle;
                                        // other passengers caught in it are set to a dead Idle
                                        // behavior and play a death animation.
                                        if (passengers[i] == userPassenger)
                                        {
                                            //Game over for user - incinerated by fire
                                            if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3) == false)
                                            {
												gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);
                                                stoppedTime = 0f;
                                                smokeTimer = 0f;
                                                goingTowardsFrontTimer = 0f;
                                            }
                                        }
                                        else
                                        {
                                            Schemas.PersonBehaviorType idleKO = new Schemas.PersonBehaviorType();
                                            idleKO.Name = "Idle";
                                            idleKO.HealthCondition = Schemas.HealthConditionType.Dead;
                                            passengers[i].SetTrackBehavior(idleKO);

                                            // Seated victims get a random slumped pose:
                                            // Random.Range(0, 100) gives 0..99, split into five
                                            // bands of 16 and a last band of 20; for example 50
                                            // falls in 48..63 and plays IdleSeatedKO04M. Victims
                                            // who are not seated play DeathFire.
                                            if (passengers[i].currentSeat != null && passengers[i].currentSeat.row != 0)
                                            {
                                                int variation = UnityEngine.Random.Range(0, 100);

                                                if (variation < 16)
                                                {
                                                    passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO03", 1f);
                                                }
                                                else if (variation < 32)
                                                {
                                                    passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO03M", 1f);
                                                }
                                                else if (variation < 48)
                                                {
                                                    passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO04", 1f);
                                                }
                                                else if (variation < 64)
                                                {
                                                    passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO04M", 1f);
                                                }
                                                else if (variation < 80)
                                                {
                                                    passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO05", 1f);
                                                }
                                                else
                                                {
                                                    passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO05M", 1f);
                                                }
                                            }
                                            else
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("DeathFire", 1f);
                                            }
                                        }
                                    }
                                    else //Passengers in smoke
                                    if(passengers[i].name.Contains("4To3") == false && passengers[i].currentLeafBehavior.Name == "MoveOnAisle")
                                    {
                                       //Start Cough
                                       if (bSmoke.Contains(new Vector3(passPos.x, passPos.y + 2f, passPos.z)))
                                       {
                                            Schemas.PersonBehaviorType nextBehavior = new Schemas.PersonBehaviorType();
                                            nextBehavior.Name = "ExitPlane_BentDown";
                                            nextBehavior.Target = passengers[i].mainBehavior.target;
                                            passengers[i].SetTrackBehavior(nextBehavior);
                                       }
                                    }
                                }
                            }

                            // The user is safe from smoke while bending, exiting, already bent
                            // down or in the Doors3 aisle; in any of those states the smoke timer
                            // is cleared.
                            if (
                                userPassenger.currentLeafBehavior.Name.Contains("Bend") == false &&
                                userPassenger.currentLeafBehavior.Name.Contains("Exit") == false &&
                                userPassenger.isBentDown == false &&
                                userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3) == false
                            )
                            {
                                Vector3 playerPos = userPassenger.transform.position;
                                if (bSmoke.Contains(new Vector3(playerPos.x, playerPos.y + 2f, playerPos.z)))
                                {
                                    smokeTimer += Time.deltaTime;
                                    // Example: 7 continuous seconds upright in smoke ends the game
                                    // with InsideSmoke; stepping out for a single frame resets the
                                    // count to zero.
                                    if (smokeTimer > 7f)
                                    {
                                        //Game over for user - too long inside the smoke
                                        gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.InsideSmoke);
                                        stoppedTime = 0f;
                                        smokeTimer = 0f;
                                        goingTowardsFrontTimer = 0f;
                                    }
                                }
                                else
                                {
                                    smokeTimer = 0f;
                                }
                            }
                            else
                            {
                                smokeTimer = 0f;
                            }

                            #endregion
                        }
                        
                        #region CallToHead
                        // This fires once, the first time the user trips the call-to-head
                        // collider: 3L plays its left gesture and 3R calls out and gestures right.
                        if (myCallToHeadCollider.wasTriggeredByUser && callToHeadTriggered == false)
                        {
                            callToHeadTriggered = true;
                            for (int i = 0; i < crew.Length; i++)
                            {
                                if (crew[i].name == "Flight Assistant 3L")
                                {
                                    crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
                                }
                                else if (crew[i].name == "Flight Assistant 3R")
                                {
									string subText = useSubtitles ? (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano ? "Venite qui! Utilizzate questa uscita!\\nVenite qui! Utilizzate questa uscita!\\nVenite qui! Utilizzate questa uscita!" : "Come here! Use this exit!\\nCome here! Use this exit!\\nCome here! Use this exit!") : string.Empty;
									crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/FA11", subText);
                                    crew[i].lookAtUser = true;
                                    crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
                                }
                            }


                        }
                        #endregion

                        #region AfterCallToHead
                        // While the user is inside either Door3To2 collider, the crew call is
                        // replayed on entry, and 5 seconds inside ends the game with BurstOnAisle.
                        // Entering also clears userAtFrontDoorsTriggered, so the wing instructions
                        // can play again later.
                        if (door3to2LCollider.userIsIn || door3to2RCollider.userIsIn)
                        {        
                            userAtFrontDoorsTriggered = false;

                            // A value of exactly zero marks the first frame inside. Adding
                            // deltaTime right away makes the timer non-zero, so the call plays
                            // only once per entry. Leaving the collider resets the timer to zero.
                            if (goingTowardsFrontTimer == 0f)
                            {
                                for (int i = 0; i < crew.Length; i++)
                                {
                                    if (crew[i].name == "Flight Assistant 3L")
                                    {
                                        crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
                                    }
                                    else if (crew[i].name == "Flight Assistant 3R")
                                    {
										string subText = useSubtitles ? (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano ? "Venite qui! Utilizzate questa uscita!\\nVenite qui! Utilizzate questa uscita!\\nVenite qui! Utilizzate questa uscita!" : "Come here! Use this exit!\\nCome here! Use this exit!\\nCome here! Use this exit!") : string.Empty;
										crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/FA11", subText);
                                        crew[i].lookAtUser = true;
                                        crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
                                    }
                                }
                                goingTowardsFrontTimer += Time.deltaTime;
                            }
                            else if (goingTowardsFrontTimer > 5f)
                            {
                                for (int i = 0; i < crew.Length; i++)
                                {

                                    if (crew[i].name == "Flight Assistant 3R")
                                    {
                                        // 3R's line is stopped with empty arguments before the
                                        // game-over, so the call does not carry over into the
                                        // rewind.
                                        crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip(string.Empty, string.Empty);
                                    }
                                }

								gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);
                                stoppedTime = 0f;
                                smokeTimer = 0f;
                                goingTowardsFrontTimer = 0f;
                            }
                            else
                            {
                                goingTowardsFrontTimer += Time.deltaTime;
                            }
                        }
                        else
                        {
                            goingTowardsFrontTimer = 0f;

                            // When the user reaches the Doors3 aisle, the wing and slide
                            // instructions play once, until the user enters a Door3To2 collider
                            // again.
                            if (!userAtFrontDoorsTriggered)
                            {
                                if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3) == true)
                                {
                                    userAtFrontDoorsTriggered = true;
                                    for(int i = 0; i < crew.Length; i++)
                                    {
                                        if (crew[i].name == "Flight Assistant 3L")
                                        {
                                            crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
                                        }
                                        else if (crew[i].name == "Flight Assistant 3R")
                                        {
											string subText = useSubtitles ? (subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano ? "Uscite sull'ala, raggiungete lo scivolo e saltate giù!\\nUscite sull'ala, raggiungete lo scivolo e saltate giù!" : "Exit on the wing, reach the slide and jump down!\\nExit on the wing, reach the slide and jump down!") : string.Empty;
											crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/FA12", subText);
                                            crew[i].lookAtUser = true;
                                            crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
                                        }
                                    }
                                }
                            }

                        }
                        #endregion

                        // Outside the seat, zero speed with no luggage and no bend or exit
                        // behavior counts as stopped: 10 s gives the warning and 20 s ends the
                        // game. Any movement clears the timer and the warning latch, which are
                        // shared with the seated check.
                        if (evacGameUserControls.currentSpeed == 0 && userPassenger.hasLuggage == false && !userPassenger.currentLeafBehavior.Name.Contains("Bend") && !userPassenger.currentLeafBehavior.Name.Contains("Exit"))
                        {

                            stoppedTime += Time.deltaTime;
                            if (stoppedTime > 20f)
                            {
                                stoppedTime = 0f;
                                smokeTimer = 0f;
                                goingTowardsFrontTimer = 0f;
                                noStopAdviceTriggered = false;
								gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);
                            }
                            else if (stoppedTime > 10f && !noStopAdviceTriggered)
                            {
                                noStopAdviceTriggered = true;
                                AudioSource gpAudioSource = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                gpAudioSource.loop = false;
                                gpAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GPStop");
                                gpAudioSource.volume = 1f;
                                gpAudioSource.Play();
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
                        }
                        else
                        {
                            stoppedTime = 0f;
                            noStopAdviceTriggered = false;
                        }
                    }
                    
                }
                else
                {
					//Outside plane
					if(postExitEventsTriggered == false)
                    {
						// One-time switch to outside viewing: characters keep animating up to 70
						// units away and the LOD bias goes up to 10, or 6 on "Low" mobile quality,
						// so the aircraft can be seen from a distance.
						SimulationManager.simulationManagerInstance.noAnimDistance = 70f;
						QualitySettings.lodBias = 10f;
						if(PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low")
						{
							QualitySettings.lodBias = 6f;
						}

						// Unity defers Destroy until the end of the frame, so childCount and the
						// child indices stay valid while this loop runs.
						for (int i = 0; i < insideAudioSourcesParents.Length; i++)
						{
							if (insideAudioSourcesParents[i])
							{
								for (int j = 0; j < insideAudioSourcesParents[i].childCount; j++)
								{
									Transform aSrc = insideAudioSourcesParents[i].GetChild(j);
									if (aSrc && Utils.FloorDistance(aSrc.position, evacGameUserControls.transform.position) > 5)
									{
										Destroy(aSrc.gameObject);
									}
								}
							}
						}

						// Dead passengers and those in an IdleKO behavior are put into a dead Idle
						// behavior with animation and LOD switching turned off, which freezes them
						// in their current pose.
						for (int i = 0; i < passengers.Length; i++)
						{
							if(passengers[i].currentLeafBehavior.HealthCondition == Schemas.HealthConditionType.Dead)
							{
								Schemas.PersonBehaviorType idleKO = new Schemas.PersonBehaviorType();
								idleKO.Name = "Idle";
								idleKO.HealthCondition = Schemas.HealthConditionType.Dead;
								passengers[i].SetTrackBehavior(idleKO);
								passengers[i].GetComponent<LODGroup>().enabled = false;
								passengers[i].GetComponent<Animator>().enabled = false;
							}
							else if(passengers[i].currentLeafBehavior.Name.Contains("IdleKO"))
							{
								Schemas.PersonBehaviorType idleKO = new Schemas.PersonBehaviorType();
								idleKO.Name = "Idle";
								idleKO.HealthCondition = Schemas.HealthConditionType.Dead;
								passengers[i].SetTrackBehavior(idleKO);
								passengers[i].GetComponent<LODGroup>().enabled = false;
								passengers[i].GetComponent<Animator>().enabled = false;
							}
						}

						Transform seats = GameObject.Find("Seats").GetComponent<Transform>();
						for (int i = 0; i < seats.childCount; i++)
						{
							Transform tr = seats.GetChild(i);
							// Seats whose names end in "_NoDisable" keep their LODGroup; the
							// LODGroup is turned off on every other direct child of Seats.
							if(!tr.name.EndsWith("_NoDisable"))
							{
								seats.GetChild(i).GetComponent<LODGroup>().enabled = false;
							}
						}

						GameObject.Find("PlayerBlockerNear4RS").SetActive(false);

						postExitEventsTriggered = true;
					}

					//Player is outside: stop the cabin fire and smoke from spreading further
					bool destroyRest = false;
					// Scans from the highest slot down. At the first odd index whose slot and the
					// slot below are both fully activated (slowActivation at least 1), that pair
					// and every slot above it are kept, and every remaining lower slot is
					// destroyed. Example: if 9 and 8 are the first such pair, i becomes 8, the
					// loop moves to 7, and slots 7..0 are destroyed. Destroyed slots then test
					// false, so later frames skip them.
					for (int i = cabinFire.Length - 1; i >= 0 ; i--)
					{
						if(destroyRest && cabinFire[i])
						{
							Destroy(cabinFire[i].gameObject);
						} 
						else if(i % 2 == 1 && cabinFire[i] && cabinFire[i].slowActivation >= 1f && cabinFire[i-1] && cabinFire[i-1].slowActivation >= 1f)
						{
							i--;
							destroyRest = true;
						}
					}
					destroyRest = false;
					// The smoke slots are pruned with the same pair rule as the fire slots above.
					for (int i = cabinSmoke.Length - 1; i >= 0 ; i--)
					{
						if(destroyRest && cabinSmoke[i])
						{
							Destroy(cabinSmoke[i].gameObject);
						} 
						else if(i % 2 == 1 && cabinSmoke[i] && cabinSmoke[i].slowActivation >= 1f && cabinSmoke[i-1] && cabinSmoke[i-1].slowActivation >= 1f)
						{
							i--;
							destroyRest = true;
						}
					}

                    // Outside, only the fire bounds matter; the collider is fetched here too in
                    // case the user left before the 111 second block ever cached it.
                    if (fireCollider == null)
					{ 
						fireCollider = fireSources[0].GetComponent<Collider>();
					}

					Bounds bFire = fireCollider.bounds;

					//Handle passengers other than the user
					for (int i = 0; i < passengers.Length; i++)
					{
						// The user is left out of this check, so fire outside can only kill other
						// passengers and crew. They are frozen in place rather than animated.
						if (passengers[i] != userPassenger && passengers[i].currentLeafBehavior.HealthCondition != Schemas.HealthConditionType.Dead)
						{
							Vector3 passPos = passengers[i].transform.position;

							//Passengers incinerated by fire
							if (bFire.Contains(new Vector3(passPos.x, passPos.y + 2f, passPos.z)))
							{
								Schemas.PersonBehaviorType idleKO = new Schemas.PersonBehaviorType();
								idleKO.Name = "Idle";
								idleKO.HealthCondition = Schemas.HealthConditionType.Dead;
								passengers[i].SetTrackBehavior(idleKO);
								passengers[i].GetComponent<LODGroup>().enabled = false;
								passengers[i].GetComponent<Animator>().enabled = false;
							}
						}
					}

					for (int i = 0; i < crew.Length; i++)
					{
						if (crew[i].currentLeafBehavior.HealthCondition != Schemas.HealthConditionType.Dead)
						{
							Vector3 passPos = crew[i].transform.position;

							//Crew
							if (bFire.Contains(new Vector3(passPos.x, passPos.y + 2f, passPos.z)))
							{
								Schemas.PersonBehaviorType idleKO = new Schemas.PersonBehaviorType();
								idleKO.Name = "Idle";
								idleKO.HealthCondition = Schemas.HealthConditionType.Dead;
								crew [i].SetTrackBehavior(idleKO);
								crew[i].GetComponent<LODGroup>().enabled = false;
								crew[i].GetComponent<Animator>().enabled = false;
							}
						}
					}
					
					// Checked before the wing rule, so on the frame the jump starts the wings are
					// no longer fatal.
					if (userPassenger.currentLeafBehavior.Name.Contains("Jump"))
					{
						jumpedFromSlide = true;
					}

					//Player is on a wing
					if (jumpedFromSlide == false)
					{
						// Any wing collider holding the user before a slide jump ends the game
						// with FallFromWings.
						for (int i = 0; i < wingColliders.Length; i++)
						{
							if(wingColliders[i].userIsIn)
							{
								unsafeAreaTime = 0f;
								gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.FallFromWings);
							}
						}
					}

					// Only Idle behaviors count toward the 40 s limit, and the total runs across
					// separate idle spells because it is reset only when the game ends.
					if (userPassenger.currentLeafBehavior.Name.Contains("Idle"))
					{
						unsafeAreaTime += Time.deltaTime;

						if(unsafeAreaTime > 40f)
						{
							unsafeAreaTime = 0f;
							gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea);
						}
					}

                }
            }
        }
    }

	/// <summary>
	/// Works depth-first: it turns off reflection probe use on every Renderer in the hierarchy
	/// below and including the given transform, visiting children before their parent.
	/// </summary>
	private void DisableReflectionProbes(Transform transformToCheck)
	{
		for (int i = 0; i < transformToCheck.childCount; i++)
		{
			DisableReflectionProbes(transformToCheck.GetChild(i));
		}
		if (transformToCheck.GetComponent<Renderer>())
		{
			transformToCheck.GetComponent<Renderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		}
	}

    /// <summary>
    /// The base rewind runs first. This override then picks the target clock value for the cause
    /// and assigns it to currentTime at the end. Every case either rewinds or keeps the time, so
    /// the clamp in Update does not change the result.
    /// </summary>
    public override void BackInTime(EvacGameErrorManager.FatalErrorCause gameOverCause)
    {
        base.BackInTime(gameOverCause);
		DateTime backInTimeUntil;
        switch (gameOverCause)
        {
			// Seat-belt and brace failures rewind to fixed points, 34 s and 78 s after the start.
			// Both come before their checks begin at 45 s and 92 s, which gives the user time to
			// act again.
			case EvacGameErrorManager.FatalErrorCause.NoSeatBelt:
				backInTimeUntil = initialTime.AddSeconds (34);
				break;
			case EvacGameErrorManager.FatalErrorCause.NoBrace:
				backInTimeUntil = initialTime.AddSeconds (78);

				break;
			case EvacGameErrorManager.FatalErrorCause.BurstOnAisle:
				// In the Doors3 aisle the rewind is only 1 s. Elsewhere it is 7 s, unless Doors3
				// has already lifted the cap (checked through the cap's year). In that case the
				// earlier of currentTime minus 7 s and a fixed instant is used; that instant is 49
				// s after the initial cap and 7 s before the Doors4 floor. For example, if
				// currentTime minus 7 s falls 10 s after that instant, the clock goes back to the
				// instant.
				if (userPassenger.currentAisles.Exists (x => x.aisleName == Aisle.AisleName.Doors3) == false) {
					if (currentMaxTime.Year == 2010) {
						DateTime calculatedBackInTime = new DateTime (2009, 1, 15, 15, 31, 28);
						if (currentTime.Subtract (new TimeSpan (0, 0, 7)).Subtract (calculatedBackInTime).TotalSeconds < 0) {
							backInTimeUntil = currentTime.Subtract (new TimeSpan (0, 0, 7));
						} else {
							backInTimeUntil = calculatedBackInTime;
						}
					} else {
						backInTimeUntil = currentTime.Subtract (new TimeSpan (0, 0, 7));
					}
				} else {
					backInTimeUntil = currentTime.Subtract (new TimeSpan (0, 0, 1));
				}
				break;
			// Stopping in the seat only rewinds 1 s.
			case EvacGameErrorManager.FatalErrorCause.BurstOnSeats:
				backInTimeUntil = currentTime.Subtract (new TimeSpan (0, 0, 1));
				break;
			case EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea:
				// After a slide jump the user is moved to the left or right external respawn
				// point, picked by whether chosenExit contains "R". Otherwise the user goes to the
				// OutsideRespawnPlace child of the object named by chosenExit, and the clock is
				// not rewound.
				if (jumpedFromSlide) {
					if(userPassenger.chosenExit.Contains("R"))
					{
						userPassenger.transform.position = GameObject.Find ("ExternalRespawnPlaceR").transform.position;
						userPassenger.transform.rotation = GameObject.Find ("ExternalRespawnPlaceR").transform.rotation;
					}
					else
					{
						userPassenger.transform.position = GameObject.Find ("ExternalRespawnPlaceL").transform.position;
						userPassenger.transform.rotation = GameObject.Find ("ExternalRespawnPlaceL").transform.rotation;
					}
				} else {
					userPassenger.transform.position = GameObject.Find (userPassenger.chosenExit).transform.Find ("OutsideRespawnPlace").position;
					userPassenger.transform.rotation = GameObject.Find (userPassenger.chosenExit).transform.Find ("OutsideRespawnPlace").rotation;
				}
				backInTimeUntil = currentTime;
				break;
			// Every other cause, including smoke, luggage and wing falls, keeps the current time
			// and only does what the base rewind does.
			default:
				backInTimeUntil = currentTime;
				break;
        }
		currentTime = backInTimeUntil;
    }

}
