/*
 * Runs one scripted evacuation level on top of the shared evacuation simulation manager. Start
 * resolves scene objects by name and starts a fade-in. Update then plays a timeline measured in
 * seconds since initialTime: crash animations, an impact window from 57 to 61 seconds, and a
 * one-time post-impact setup. After that it applies per-frame hazard and idle checks, whose timers
 * call gameOverManager.GameOver with a cause. That cause is what BackInTime switches on to rewind
 * the clock or move people. The simulated clock is also capped by currentMaxTime, which rises only
 * as the user moves forward through the cabin.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ElevaidEnums;
using Schemas;

/// <summary>
/// Each Unity entry point (Awake, Start, Update) calls its base first, so the shared passengers,
/// crew, clock and user references exist before this level reads them.
/// </summary>
public class SMFor777Incursion : SimulationManagerForEvacGame
{
    #region Fields
    /// <summary>
    /// Set once, after more than 10 simulated seconds, to turn on the user GUI; it is not reset
    /// anywhere in this class.
    /// </summary>
    private bool initialAdviceTriggered;

    /// <summary>
    /// Guard the two crash animator bools so each SetBool runs once; a NoSeatBeltTaxi rewind clears
    /// both so the crashes replay.
    /// </summary>
    private bool a320CrashTriggered;
    private bool b777CrashTriggered;

    public RedirectCollider[] wingColliders;
    /// <summary>
    /// Each child of these parents is destroyed after exit when it is more than 5 units of floor
    /// distance from the user controls; null parents are skipped.
    /// </summary>
    public Transform[] insideAudioSourcesParents;

    /// <summary>
    /// Deactivated on every frame of the 57–61 second impact window and reactivated by the
    /// NoSeatBeltTaxi rewind.
    /// </summary>
    public GameObject[] objectToHideAtImpact;
    public GameObject scrap;

    /// <summary>
    /// Set when the user is first seen in the aisle branch carrying luggage; while set and luggage
    /// is held, luggageTimer counts toward the KeepLuggage game over.
    /// </summary>
    private bool luggageAdviceTriggered;

    /// <summary>
    /// Guards the one-time cleanup that runs after the user has chosen an exit and is no longer in
    /// a Jump behaviour.
    /// </summary>
    private bool postExitEventsTriggered;

    /// <summary>
    /// Makes the door-4 crew call for the call-to-back trigger play only on the first frame that
    /// trigger reports the user.
    /// </summary>
    private bool callToBackTriggered;

    /// <summary>
    /// Seconds with luggage since the luggage advice; above 7 ends with KeepLuggage, and dropping
    /// the luggage resets it.
    /// </summary>
    private float luggageTimer;

    /// <summary>
    /// Seconds at the luggage trap while both luggagers hold luggage and the user is not warning
    /// them; above 7 ends with BurstBecauseOfLuggager.
    /// </summary>
    private float luggagerTimer;

    /// <summary>
    /// Seconds since the user entered one of the four door-4 redirect colliders; the value 0 also
    /// means not yet entered, so the crew call fires only while it is exactly 0.
    /// </summary>
    private float goingTowardsBackTimer;

    /// <summary>
    /// One idle accumulator shared by the seated check (advice past 15 s, game over past 25 s) and
    /// the aisle check (advice past 10 s, game over past 20 s); most game-over paths zero it.
    /// </summary>
    private float stoppedTime;
    /// <summary>
    /// Limits the stop warning and its log entry to once per idle stretch; cleared whenever
    /// stoppedTime is reset by activity.
    /// </summary>
    private bool noStopAdviceTriggered;
    /// <summary>
    /// Set when the user reaches the Doors4 aisle outside the redirect colliders, so the
    /// jump-and-slide call plays once; cleared on entering a redirect collider.
    /// </summary>
    private bool userAtFrontDoorsTriggered;

    /// <summary>
    /// Upper bound for currentTime; Update only ever raises it and clamps currentTime to it, so the
    /// scripted timeline waits for the user's progress.
    /// </summary>
    private DateTime currentMaxTime;

    /// <summary>
    /// Seconds the upright user has spent inside the smoke bounds; above 7 ends with InsideSmoke.
    /// </summary>
    private float smokeTimer;

    /// <summary>
    /// One-shot guard for post-impact setup; it matters because that setup hides objects that
    /// GameObject.Find cannot locate once inactive.
    /// </summary>
    private bool afterImpactSettingsTriggered;

    /// <summary>
    /// Redirect colliders around door 4; their userIsIn flags drive goingTowardsBackTimer and
    /// choose the snap position in the BurstOnAisle rewind.
    /// </summary>
    private RedirectCollider door4to5LCollider;
    private RedirectCollider door4to5RCollider;

    /// <summary>
    /// Inactive from Start until the user first reaches the Doors4 aisle.
    /// </summary>
    private RedirectCollider door4to3LCollider;
    private RedirectCollider door4to3RCollider;

    /// <summary>
    /// Trigger objects found by name in Start; only their wasTriggeredByUser flag is read here.
    /// </summary>
    private CallToHeadCollider myCallToBackCollider;
    private CallToHeadCollider myLuggageTrapCollider;

    /// <summary>
    /// Passenger whose name contains "nearby"; it gets a 3D AudioSource and a talking component in
    /// Start and scolds life-vest use.
    /// </summary>
    private Passenger nearbyPassenger;

    /// <summary>
    /// Seconds the user has spent in an Idle behaviour after choosing an exit; above 40 ends with
    /// HurtInUnsafeArea.
    /// </summary>
    private float unsafeAreaTime;

    /// <summary>
    /// Filled lazily from fireSources[1] and smokeSources[1] on first use; their world bounds are
    /// the fire and smoke volumes tested each frame.
    /// </summary>
    private Collider smokeCollider;
    private Collider fireCollider;

    /// <summary>
    /// Fixed-size arrays, where slot n-1 holds the object named with number n; a slot stays null
    /// when that object is absent.
    /// </summary>
    private Smoke[] cabinSmoke;
    private Fire[] cabinFire;

    /// <summary>
    /// Scripted passengers found by exact name; the BurstBecauseOfLuggager rewind repositions them
    /// and restarts their exit behaviours.
    /// </summary>
    private Passenger luggagerL;
    private Passenger luggagerR;

    private Passenger follower1R;
    private Passenger follower2R;

    private Passenger follower1L;
    private Passenger follower2L;

    /// <summary>
    /// Set on the first frame the user is in the Doors4 aisle; from then on the redirect-collider
    /// logic runs every frame.
    /// </summary>
    private bool userAtDoor4Triggered;

    /// <summary>
    /// Crew member named "Flight Assistant 3R"; it gives the debris warning when the user comes
    /// close.
    /// </summary>
    private CrewMember flightAssistentAt3R;

    /// <summary>
    /// Block colliders that are switched off once the user reaches the luggage trap and the
    /// matching luggager holds luggage; nothing here turns them back on.
    /// </summary>
    private BoxCollider luggagerRBlock;
    private BoxCollider luggagerLBlock;

    /// <summary>
    /// Stops the DebrisDoor game over from repeating while the user stays in the open-door
    /// behaviour for 3L.
    /// </summary>
    private bool openedWrongExitTriggered;


    #endregion

    #region DerivedOperations

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Resolves every named scene reference and resets per-run state before the first Update, which
    /// reads these references without null checks.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Tags the logger with this level's name and number before any event of this level is
        // logged.
        EvacGameLogger.loggerInstance.levelName = "GroundCollision";
        EvacGameLogger.loggerInstance.levelNum = 3;

        // Passengers are matched by object name: any name containing "nearby" matches, so if
        // several do, the last one wins; the others need exact names.
        for (int i = 0; i < passengers.Length; i++)
        {
            if (passengers[i].name.Contains("nearby"))
            {
                nearbyPassenger = passengers[i];
                // Gives the nearby passenger its own fully 3D AudioSource so its lines come from
                // its position; after both assignments minDistance ends at 2 and maxDistance is
                // 15.
                AudioSource npAs = nearbyPassenger.gameObject.AddComponent<AudioSource>();
                npAs.spatialBlend = 1f;
                npAs.minDistance = 2.75f;
                npAs.maxDistance = 15f;
                npAs.spread = 90f;
                npAs.minDistance = 2f;
                nearbyPassenger.gameObject.AddComponent<TalkingHumanPassenger>();
            }
            else if (passengers[i].name == "LuggagerL")
            {
                luggagerL = passengers[i];
            }
            else if (passengers[i].name == "LuggagerR")
            {
                luggagerR = passengers[i];
            }
            else if (passengers[i].name == "Follower1L")
            {
                follower1L = passengers[i];
            }
            else if (passengers[i].name == "Follower2L")
            {
                follower2L = passengers[i];
            }
            else if (passengers[i].name == "Follower1R")
            {
                follower1R = passengers[i];
            }
            else if (passengers[i].name == "Follower2R")
            {
                follower2R = passengers[i];
            }
        }

        // Only "Flight Assistant 3R" is cached; the door-4 crew members are looked up by name each
        // time Update needs them.
        for (int i = 0; i < crew.Length; i++)
        {
            if (crew[i].name == "Flight Assistant 3R")
            {
                flightAssistentAt3R = crew[i];
            }
        }

        // GameObject.Find returns only active objects, so all of these must be active in the scene
        // when Start runs or GetComponent throws.
        myCallToBackCollider = GameObject.Find("CallToBackCollider").GetComponent<CallToHeadCollider>();
        myLuggageTrapCollider = GameObject.Find("LuggageTrapCollider").GetComponent<CallToHeadCollider>();

        door4to5LCollider = GameObject.Find("Door4To5LCollider").GetComponent<RedirectCollider>();
        door4to5RCollider = GameObject.Find("Door4To5RCollider").GetComponent<RedirectCollider>();

        door4to3LCollider = GameObject.Find("Door4To3LCollider").GetComponent<RedirectCollider>();
        // Looked up while still active and then switched off, because Find could not locate them
        // once inactive; Update turns them on at the user's first Doors4 arrival.
        door4to3LCollider.gameObject.SetActive(false);
        door4to3RCollider = GameObject.Find("Door4To3RCollider").GetComponent<RedirectCollider>();
        door4to3RCollider.gameObject.SetActive(false);

        luggagerLBlock = GameObject.Find("LuggagerLBlock").GetComponent<BoxCollider>();
        luggagerRBlock = GameObject.Find("LuggagerRBlock").GetComponent<BoxCollider>();

        stoppedTime = 0;

        goingTowardsBackTimer = 0f;

        smokeTimer = 0f;

        unsafeAreaTime = 0f;

        // Initial clock cap, 54 seconds past the hour; Update replaces it with later caps as the
        // user progresses.
        currentMaxTime = new DateTime(2015, 1, 1, 15, 0, 54);

        initialAdviceTriggered = false;

        afterImpactSettingsTriggered = false;

        postExitEventsTriggered = false;

        userAtDoor4Triggered = false;

        // Array sizes must match the loop bounds of 16 fire objects and 12 smoke objects; the
        // first Find only tests existence through Unity's implicit bool conversion.
        cabinFire = new Fire[16];
        cabinSmoke = new Smoke[12];
        for (int i = 1; i <= 16; i++)
        {
            if (GameObject.Find("CabinFire" + i))
            {
                cabinFire[i - 1] = GameObject.Find("CabinFire" + i).GetComponent<Fire>();
            }
        }

        for (int i = 1; i <= 12; i++)
        {
            if (GameObject.Find("CabinSmoke" + i))
            {
                cabinSmoke[i - 1] = GameObject.Find("CabinSmoke" + i).GetComponent<Smoke>();
            }
        }

        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// Performs the level's initial fade in
    /// </summary>
    /// <returns></returns>
    private IEnumerator FadeIn()
    {
        // LOD bias 0 holds during the 1.5 second dark wait; half a second after the 3-second fade
        // begins it is raised to 0.8 and noAnimDistance is set to 4.
        QualitySettings.lodBias = 0;

        yield return new WaitForSeconds(1.5f);

        FadeInOut.instance.FadeIn(3f);

        yield return new WaitForSeconds(0.5f);

        QualitySettings.lodBias = 0.8f;
        SimulationManager.simulationManagerInstance.noAnimDistance = 4f;
    }

    protected override void Update()
    {
        // The base update runs first, so currentTime has its new value when the caps and
        // thresholds below compare it.
        base.Update();

        // Caps are raised by the furthest progress point, tested from most to least advanced:
        // Doors4 aisle (:30:00), luggage trap (:02:00), out of seat (:01:25), another seat
        // (:01:00). A branch acts only if the current cap is earlier than its value, and it first
        // moves currentTime to the old cap. Example: cap :01:00 after a seat change, then the user
        // stands up, so currentTime becomes :01:00 and the cap :01:25.
        if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors4))
        {
            if (currentMaxTime.Subtract(new DateTime(2015, 1, 1, 15, 30, 0)).TotalSeconds < 0)
            {
                currentTime = currentMaxTime;
                currentMaxTime = new DateTime(2015, 1, 1, 15, 30, 0);
            }
        }
        else if (myLuggageTrapCollider.wasTriggeredByUser)
        {
            if (currentMaxTime.Subtract(new DateTime(2015, 1, 1, 15, 2, 0)).TotalSeconds < 0)
            {
                currentTime = currentMaxTime;
                currentMaxTime = new DateTime(2015, 1, 1, 15, 2, 0);
            }
        }
        else if (userPassenger.currentSeat == null)
        {
            if (currentMaxTime.Subtract(new DateTime(2015, 1, 1, 15, 1, 25)).TotalSeconds < 0)
            {
                currentTime = currentMaxTime;
                currentMaxTime = new DateTime(2015, 1, 1, 15, 1, 25);
            }
        }
        else if (userPassenger.currentSeat != userPassenger.initialSeat)
        {
            if (currentMaxTime.Subtract(new DateTime(2015, 1, 1, 15, 1, 0)).TotalSeconds < 0)
            {
                currentTime = currentMaxTime;
                currentMaxTime = new DateTime(2015, 1, 1, 15, 1, 0);
            }
        }
        

        // Clamp, so currentTime never passes currentMaxTime; this is what pauses the timeline
        // until the user moves on.
        if (currentTime.Subtract(currentMaxTime).TotalSeconds > 0)
        {
            currentTime = currentMaxTime;
        }

        // Everything scripted runs only while the simulation clock is moving; all offsets below
        // are seconds since initialTime.
        if (simulationClockSpeed > 0)
        {
            if (!initialAdviceTriggered)
            {
                if (currentTime.Subtract(initialTime).TotalSeconds > 10f)
                {
                    initialAdviceTriggered = true;

                    evacGameUserControls.showGUI = true;
                }
            }

            // The first crash animation starts after 35 seconds; the object is found each time, so
            // it must be active then.
            if (!a320CrashTriggered)
            {
                if (currentTime.Subtract(initialTime).TotalSeconds > 35)
                {
                    a320CrashTriggered = true;

                    GameObject.Find("A320_Extern").GetComponent<Animator>().SetBool("Crashed", true);
                }
            }

            // The second crash animation, on this aircraft's section, starts after 57 seconds, the
            // same moment the impact window opens.
            if (!b777CrashTriggered)
            {
                if (currentTime.Subtract(initialTime).TotalSeconds > 57)
                {
                    b777CrashTriggered = true;

                    GameObject.Find("PlaneAndPlaceholders/B777Prefab/B777/Sez_A").GetComponent<Animator>().SetBool("Crashed", true);
                }
            }

            // Impact window, for every frame strictly between 57 and 61 seconds: camera shake (0.2
            // for non-fearful users, else 0.8), impact objects hidden, and NoSeatBeltTaxi if the
            // belt is open, which rewinds to 21 seconds.
            if (currentTime.Subtract(initialTime).TotalSeconds > 57)
            {
                if (currentTime.Subtract(initialTime).TotalSeconds < 61)
                {
                    ShakeCamera.instance.Intensity = isNonFearful ? 0.2f : 0.8f;

                    for (int i = 0; i < objectToHideAtImpact.Length; i++)
                    {
                        objectToHideAtImpact[i].SetActive(false);
                    }

                    if (!userPassenger.hasSeatBeltFastened)
                    {
                        gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.NoSeatBeltTaxi);
                    }
                }
            }

            if (currentTime.Subtract(initialTime).TotalSeconds > 61)
            {
                // Runs once on the first frame past 61 seconds. Hurt visuals are enabled only for
                // fearful users, LOD bias becomes 2 (1 when PlayerPrefs says "Low"), the gear is
                // hidden, shake stops, every camera's far clip becomes 10000 and the emergency
                // lights turn on.
                if (!afterImpactSettingsTriggered)
                {
                    if (!isNonFearful)
                    {
                        PassengerPersonalizationManager.globalEnableHurt = true;
                    }
                    QualitySettings.lodBias = 2;
                    // The PlayerPrefs default is empty, so only an explicit "Low" value lowers the
                    // bias to 1.
                    if (PlayerPrefs.GetString("MobileQuality", string.Empty) == "Low")
                    {
                        QualitySettings.lodBias = 1;
                    }
                    SimulationManager.simulationManagerInstance.noAnimDistance = 18f;
                    
                    GameObject.Find("NoseGear").SetActive(false);
                    GameObject.Find("Wheels").SetActive(false);
                    ShakeCamera.instance.Intensity = 0f;
                    Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
                    foreach(Camera cam in cameras)
                    {
                        cam.farClipPlane = 10000;
                    }
                    GameObject.Find("B777_Lights").GetComponent<EmergencyLightManager>().On();
                    afterImpactSettingsTriggered = true;
                }

                // An empty chosenExit means the user is still inside the cabin; the else branch
                // far below covers the time after an exit is chosen.
                if (userPassenger.chosenExit.Equals(string.Empty))
                {
                    // Seated branch: the user has a seat whose row is not 0; a null seat or row 0
                    // falls through to the aisle branch.
                    if (userPassenger.GetCurrentSeat() != null && userPassenger.GetCurrentSeat().row != 0)
                    {
                        // During a life-vest behaviour the nearby passenger plays its line once,
                        // and lookAtUser serves as the once-only guard. It is cleared as soon as
                        // the behaviour changes, so a later life-vest attempt plays the line
                        // again.
                        if (userPassenger.currentLeafBehavior.Name.Contains("LifeVest"))
                        {
                            if (!nearbyPassenger.lookAtUser)
                            {
                                AudioSource npAs = nearbyPassenger.GetComponent<AudioSource>();
                                npAs.loop = false;
                                npAs.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/Shared/" + currentLanguage + "/NP_NoTakeLV");
                                npAs.volume = 1;
                                npAs.Play();

                                if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                {
                                    if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non perdere tempo con il giubbotto di salvataggio!\\nNon siamo sull'acqua!");
                                    }
                                    else
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't waste time with the life vest! We are not on water!");
                                    }
                                }

                                EvacGameLogger.loggerInstance.AddLogEvent(
                                    new EvacGameNonFatalErrorLogEventType(
                                        System.DateTime.Now,
                                        userPassenger.transform.position,
                                        EvacGameErrorManager.NonFatalErrorCause.LifeVestNoWater));

                                nearbyPassenger.lookAtUser = true;
                            }
                        }
                        else
                        {
                            nearbyPassenger.lookAtUser = false;
                        }

                        // Seat idle check: stepping onto the aisle resets the count. Standing up,
                        // unfastening or unbracing are neither counted nor reset, and any other
                        // behaviour adds frame time.
                        if (!userPassenger.currentLeafBehavior.Name.Contains("StepOnAisle") && currentTime.Subtract(initialTime).TotalSeconds > 61)
                        {
                            if (!userPassenger.currentLeafBehavior.Name.Contains("StandUp") && !userPassenger.currentLeafBehavior.Name.Contains("UnfastenSeatBelt") && !userPassenger.currentLeafBehavior.Name.Contains("Unbrace"))
                            {
                                stoppedTime += Time.deltaTime;
                            }

                            // Example: staying idle in the seat, the stop line plays on the first
                            // frame past 15 s and BurstOnSeats fires past 25 s; BackInTime then
                            // steps the clock back 1 second.
                            if (stoppedTime > 25f)
                            {
                                stoppedTime = 0f;
                                noStopAdviceTriggered = false;

                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnSeats);
                            }
                            else if (stoppedTime > 15f)
                            {
                                if (!noStopAdviceTriggered)
                                {
                                    noStopAdviceTriggered = true;
                                    AudioSource npAs = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                    npAs.loop = false;
                                    npAs.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GPStop");
                                    npAs.volume = 1;
                                    npAs.Play();

                                    if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                    {
                                        if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                        {
                                            SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non fermarti! Vai verso l'uscita utilizzabile più vicina!");
                                        }
                                        else
                                        {
                                            SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't stop! Go to the closest usable exit!");
                                        }
                                    }

                                    EvacGameLogger.loggerInstance.AddLogEvent(
                                        new EvacGameNonFatalErrorLogEventType(
                                            System.DateTime.Now,
                                            userPassenger.transform.position,
                                            EvacGameErrorManager.NonFatalErrorCause.WastedTimeOnSeat));
                                }
                            }
                        }
                        else
                        {   
                            stoppedTime = 0f;
                            noStopAdviceTriggered = false;
                        }


                        // Hard limit: still in the initial seat after 69 seconds ends the game
                        // whatever stoppedTime is. The BurstOnSeats rewind then assigns the seat
                        // to the right, so this test stops matching.
                        if (currentTime.Subtract(initialTime).TotalSeconds > 69 && userPassenger.currentSeat == userPassenger.initialSeat)
                        {
                            stoppedTime = 0f;
                            noStopAdviceTriggered = false;

                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnSeats);
                        }
                    }
                    else
                    {
                        // Aisle branch: luggage, debris door, fire, smoke, luggage trap, door-4
                        // and idle checks, all evaluated every frame in this order.
                        if (userPassenger.hasLuggage)
                        {
                            if (!luggageAdviceTriggered)
                            {
                                luggageAdviceTriggered = true;

                                AudioSource npAs = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                npAs.loop = false;
                                npAs.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GP7");
                                npAs.volume = 1;
                                npAs.Play();

                                if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                {
                                    if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Lascia il bagaglio! Ci rallenti tutti!");
                                    }
                                    else
                                    {
                                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Leave your luggage! You are slowing down everyone!");
                                    }
                                }
                                luggageTimer = 0f;

                                EvacGameLogger.loggerInstance.AddLogEvent(
                                    new EvacGameNonFatalErrorLogEventType(
                                        System.DateTime.Now,
                                        userPassenger.transform.position,
                                        EvacGameErrorManager.NonFatalErrorCause.TakenLuggage));
                            }
                        }
                        // Dropping the luggage restarts the 7 second allowance but leaves the
                        // advice flag set, so picking luggage up again does not replay the line.
                        if (luggageAdviceTriggered && !userPassenger.hasLuggage)
                        {
                            AudioSource npAs = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                            npAs.loop = false;
                            luggageTimer = 0f;
                        }

                        // Example: holding luggage from the first frame, the advice plays at once
                        // and KeepLuggage fires once more than 7 seconds have built up; its rewind
                        // sets the clock to 75 seconds after start.
                        if (luggageAdviceTriggered && userPassenger.hasLuggage)
                        {
                            luggageTimer += Time.deltaTime;
                            if (luggageTimer > 7f)
                            {
                                AudioSource npAs = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                npAs.loop = false;

                                luggageAdviceTriggered = false;
                                luggageTimer = 0f;

                                stoppedTime = 0f;
                                smokeTimer = 0f;

                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.KeepLuggage);
                            }
                        }

                        // Within 2.7 units of floor distance of the 3R crew member, or anywhere in
                        // the Doors3 aisle, it plays the debris warning with true and watches the
                        // user; otherwise it is passed an empty clip and false on every frame.
                        if (Utils.FloorDistance(flightAssistentAt3R.transform.position, userPassenger.transform.position) < 2.7f ||
                            userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3))
                        {
                            string subtitleString = string.Empty;
                            if (useSubtitles)
                            {
                                if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                {
                                    subtitleString = "Ci sono dei detriti sulle ali. Dirigetevi verso la prossima uscita!\\nCi sono dei detriti sulle ali. Dirigetevi verso la prossima uscita!";
                                }
                                else
                                {
                                    subtitleString = "There is debris on the wings. Head to the next exit!\\nThere is debris on the wings. Head to the next exit!";
                                }
                            }
                            flightAssistentAt3R.GetComponent<BlockExitBehavior>().PlayClip("Sounds/EvacGameSounds/LV_AFatalEncounter/" + currentLanguage + "/FA02", true, subtitleString);
                            flightAssistentAt3R.lookAtUser = true;
                        }
                        else
                        {
                            flightAssistentAt3R.GetComponent<BlockExitBehavior>().PlayClip(string.Empty, false, string.Empty);
                            flightAssistentAt3R.lookAtUser = false;
                        }
                        // Opening door 3L ends the game with DebrisDoor. The door is found by the
                        // behaviour's target name, so the scene object must be named "3L"; the
                        // flag clears on any frame the condition fails.
                        if (userPassenger.currentLeafBehavior.Name.Equals("OpenFloorLevelDoor") && userPassenger.currentLeafBehavior.Target.Equals("3L") && !openedWrongExitTriggered)
                        {
                            stoppedTime = 0f;
                            smokeTimer = 0f;
                            openedWrongExitTriggered = true;

                            gameOverManager.openedDoor = GameObject.Find(userPassenger.currentLeafBehavior.Target).GetComponent<Door>();
                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.DebrisDoor);
                        }
                        else
                        {
                            openedWrongExitTriggered = false;
                        }


                        // fireSources and smokeSources are indexed at 1, so each must hold at
                        // least two entries; the colliders are cached after the first lookup.
                        if (fireCollider == null)
                        {
                            fireCollider = fireSources[1].GetComponent<Collider>();
                        }
                        if (smokeCollider == null)
                        {
                            smokeCollider = smokeSources[1].GetComponent<Collider>();
                        }
                        Bounds fireBound = fireCollider.bounds;
                        Bounds smokeBound = smokeCollider.bounds;
                        // Hazard pass over every living passenger, the user included; each sample
                        // point is 2 units above the transform position.
                        for (int i = 0; i < passengers.Length; i++)
                        {
                            if (passengers[i].currentLeafBehavior.HealthCondition != HealthConditionType.Dead)
                            {
                                if (fireBound.Contains(new Vector3(passengers[i].transform.position.x, passengers[i].transform.position.y + 2f, passengers[i].transform.position.z)))
                                {
                                    if (passengers[i] == userPassenger)
                                    {
                                        // The user is spared fire death in the Doors3 aisle, while
                                        // carrying luggage, or in a luggage behaviour; otherwise
                                        // it is BurstOnAisle and the three timers reset.
                                        if (!userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3) && !userPassenger.hasLuggage && !userPassenger.currentLeafBehavior.Name.Contains("Luggage"))
                                        {
                                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);

                                            stoppedTime = 0f;
                                            smokeTimer = 0f;
                                            goingTowardsBackTimer = 0f;
                                        }
                                    }
                                    else
                                    {
                                        // Other passengers in the fire become dead Idle. Seated
                                        // ones (row not 0) take one of six knockout animations:
                                        // Range(0,100) gives 0–99, so the first five bands get 16%
                                        // each and the last (80–99) gets 20%; unseated ones play
                                        // the fire death animation.
                                        PersonBehaviorType behaviourType = new PersonBehaviorType();
                                        behaviourType.Name = "Idle";
                                        behaviourType.HealthCondition = HealthConditionType.Dead;

                                        passengers[i].SetTrackBehavior(behaviourType);
                                        if (passengers[i].currentSeat != null && passengers[i].currentSeat.row != 0)
                                        {
                                            int rnd = UnityEngine.Random.Range(0, 100);
                                            if (rnd < 16)
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO03", 1);
                                            }
                                            else if (rnd < 32)
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO03M", 1);
                                            }
                                            else if (rnd < 48)
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO04", 1);
                                            }
                                            else if (rnd < 64)
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO04M", 1);
                                            }
                                            else if (rnd < 80)
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO05", 1);
                                            }
                                            else
                                            {
                                                passengers[i].GetComponent<Animator>().CrossFade("IdleSeatedKO05M", 1);
                                            }
                                        }
                                        else
                                        {
                                            passengers[i].GetComponent<Animator>().CrossFade("DeathFire", 1);
                                        }
                                        
                                    }
                                }
                                else if (passengers[i].currentLeafBehavior.Name == "MoveOnAisle" &&
                                    smokeBound.Contains(new Vector3(passengers[i].transform.position.x, passengers[i].transform.position.y + 2f, passengers[i].transform.position.z)))
                                {
                                    PersonBehaviorType behaviourType = new PersonBehaviorType();
                                    behaviourType.Name = "ExitPlane_BentDown";
                                    behaviourType.Target = passengers[i].mainBehavior.target;

                                    passengers[i].SetTrackBehavior(behaviourType);
                                }
                                else if (passengers[i].currentLeafBehavior.Name == "MoveOnAisleBentDown" && 
                                    !smokeBound.Contains(new Vector3(passengers[i].transform.position.x, passengers[i].transform.position.y + 2f, passengers[i].transform.position.z + 1f)))
                                {
                                    PersonBehaviorType behaviourType = new PersonBehaviorType();
                                    behaviourType.Name = "ExitPlane";
                                    behaviourType.Target = passengers[i].mainBehavior.target;

                                    passengers[i].SetTrackBehavior(behaviourType);
                                }
                                
                            }
                        }


                        // The smoke timer runs only for an upright, luggage-free user outside the
                        // Doors3 aisle and not in a bend or exit behaviour; any other frame resets
                        // it, so the 7 seconds must be continuous.
                        if (!userPassenger.currentLeafBehavior.Name.Contains("Bend") && !userPassenger.currentLeafBehavior.Name.Contains("Exit") && !userPassenger.isBentDown &&
                            !userPassenger.hasLuggage && !userPassenger.currentLeafBehavior.Name.Contains("Luggage") &&
                            !userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors3) &&
                            smokeBound.Contains(new Vector3(userPassenger.transform.position.x, userPassenger.transform.position.y + 2f, userPassenger.transform.position.z)))
                        {
                            smokeTimer += Time.deltaTime;
                            if (smokeTimer > 7f)
                            {
                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.InsideSmoke);

                                stoppedTime = 0f;
                                smokeTimer = 0f;
                                goingTowardsBackTimer = 0f;
                            }
                        }
                        else
                        {
                            smokeTimer = 0f;
                        }

                        // Luggage trap: while both luggagers still hold luggage, the user must
                        // switch to a WarnLuggager behaviour within 7 seconds or get
                        // BurstBecauseOfLuggager.
                        if (myLuggageTrapCollider.wasTriggeredByUser)
                        {
                            if (luggagerL.hasLuggage && luggagerR.hasLuggage)
                            {
                                if (!userPassenger.currentLeafBehavior.Name.Contains("WarnLuggager"))
                                {
                                    // Zeroed here before the aisle idle check later in this frame
                                    // adds to it, so stoppedTime cannot build up while the user
                                    // waits at the trap.
                                    stoppedTime = 0f;

                                    luggagerTimer += Time.deltaTime;
                                    if (luggagerTimer > 7f)
                                    {
                                        luggagerTimer = 0f;

                                        gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstBecauseOfLuggager);
                                    }
                                }
                            }
                            if (luggagerL.hasLuggage)
                            {
                                luggagerLBlock.enabled = false;
                            }
                            if (luggagerR.hasLuggage)
                            {
                                luggagerRBlock.enabled = false;
                            }
                        }
                        // First call-to-back trigger: the 4R crew member plays GoRight, and the 4L
                        // crew member plays the come-here clip, watches the user and plays GoLeft.
                        if (myCallToBackCollider.wasTriggeredByUser)
                        {
                            if (!callToBackTriggered)
                            {
                                callToBackTriggered = true;

                                for (int i = 0; i < crew.Length; i++)
                                {
                                    if (crew[i].name == "Flight Assistant 4R")
                                    {
                                        crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
                                    }
                                    else if (crew[i].name == "Flight Assistant 4L")
                                    {
                                        string subtitleString = string.Empty;

                                        if (useSubtitles)
                                        {
                                            if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                            {
                                                subtitleString = "Venite qui! Utilizzate questa uscita!\\nVenite qui! Utilizzate questa uscita!";
                                            }
                                            else
                                            {
                                                subtitleString = "Come here! Use this exit!\\nCome here! Use this exit!";
                                            }
                                        }
                                        crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip(
                                            "Sounds/EvacGameSounds/LV_AFatalEncounter/" + currentLanguage + "/FA03", subtitleString);
                                        crew[i].lookAtUser = true;

                                        crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");

                                    }
                                }
                            }
                        }


                        // First Doors4 arrival: the door-4-to-3 redirect colliders turn on and
                        // seat LOD is retuned by z. Example: a seat at z 8 loses its LODGroup,
                        // seats at z 0 or -20 are forced to LOD 1, and one at -10 keeps normal
                        // LOD; the animation distance and LOD bias then rise.
                        if (!userAtDoor4Triggered)
                        {
                            if (userPassenger.currentAisles.Find(x => x.aisleName == Aisle.AisleName.Doors4))
                            {
                                door4to3RCollider.gameObject.SetActive(true);
                                door4to3LCollider.gameObject.SetActive(true);
                                userAtDoor4Triggered = true;

                                Transform seatsParent = GameObject.Find("Seats").GetComponent<Transform>();

                                for (int i = 0; i < seatsParent.childCount; i++)
                                {
                                    Transform childTransform = seatsParent.GetChild(i);

                                    if (childTransform.position.z > 5)
                                    {
                                        seatsParent.GetChild(i).GetComponent<LODGroup>().enabled = false;
                                    }
                                    else if (childTransform.position.z > -2f || childTransform.position.z < -16f)
                                    {
                                        seatsParent.GetChild(i).GetComponent<LODGroup>().ForceLOD(1);
                                    }
                                }

                                SimulationManager.simulationManagerInstance.noAnimDistance = 50f;
                                QualitySettings.lodBias = 5.5f;
                            }
                        }
                        if (userAtDoor4Triggered)
                        {
                            // Inside any redirect collider: on the frame the timer is exactly 0
                            // the crew call plays and the timer starts. Later, BurstOnAisle fires
                            // past 10 seconds or as soon as the user's z leaves -12.3 to -5.6.
                            // Example: entering at z -8 and walking to z -5 ends the game at once.
                            if (door4to5LCollider.userIsIn || door4to5RCollider.userIsIn || door4to3LCollider.userIsIn || door4to3RCollider.userIsIn)
                            {
                                userAtFrontDoorsTriggered = false;

                                if (goingTowardsBackTimer == 0f)
                                {
                                    for (int i = 0; i < crew.Length; i++)
                                    {
                                        if (crew[i].name == "Flight Assistant 4R")
                                        {
                                            crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
                                        }
                                        else if (crew[i].name == "Flight Assistant 4L")
                                        {
                                            string subtitleString = string.Empty;
                                            if (useSubtitles)
                                            {
                                                if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                                {
                                                    subtitleString = "Venite qui! Utilizzate questa uscita!\\nVenite qui! Utilizzate questa uscita!";
                                                }
                                                else
                                                {
                                                    subtitleString = "Come here! Use this exit!\\nCome here! Use this exit!";
                                                }
                                            }
                                            crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip(
                                                "Sounds/EvacGameSounds/LV_AFatalEncounter/" + currentLanguage + "/FA03", subtitleString);
                                            crew[i].lookAtUser = true;

                                            crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
                                        }
                                    }
                                    goingTowardsBackTimer += Time.deltaTime;
                                }
                                else if (goingTowardsBackTimer > 10f || (userPassenger.myTransform.position.z > -5.6f 
                                    || userPassenger.myTransform.position.z < -12.3f))
                                {
                                    for (int i = 0; i < crew.Length; i++)
                                    {
                                        if (crew[i].name == "Flight Assistant 4L")
                                        {
                                            crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip(string.Empty, string.Empty);
                                        }
                                    }
                                    gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);

                                    stoppedTime = 0f;
                                    smokeTimer = 0f;
                                    goingTowardsBackTimer = 0f;
                                }
                                else
                                {
                                    goingTowardsBackTimer += Time.deltaTime;
                                }
                                
                            }
                            else
                            {
                                // Leaving all four colliders zeroes the timer, so entering again
                                // replays the crew call and restarts the 10 seconds.
                                goingTowardsBackTimer = 0f;

                                // Reaching the Doors4 aisle outside the redirect colliders plays
                                // the jump-and-slide call once, until the user enters a collider
                                // again.
                                if (!userAtFrontDoorsTriggered)
                                {
                                    if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.Doors4))
                                    {
                                        userAtFrontDoorsTriggered = true;

                                        for (int i = 0; i < crew.Length; i++)
                                        {
                                            if (crew[i].name == "Flight Assistant 4R")
                                            {
                                                crew[i].GetComponent<Animator>().Play("CrewSpecific.GoRight");
                                            }
                                            else if (crew[i].name == "Flight Assistant 4L")
                                            {
                                                string subtitleString = string.Empty;
                                                if (useSubtitles)
                                                {
                                                    if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                                    {
                                                        subtitleString = "Saltate e scivolate!\\nSaltate e scivolate!";
                                                    }
                                                    else
                                                    {
                                                        subtitleString = "Jump and slide!\\nJump and slide!";
                                                    }
                                                }
                                                crew[i].GetComponent<EvacGameManageFlowOnExitBehavior>().PlayClip(
                                                    "Sounds/EvacGameSounds/LV_AFatalEncounter/" + currentLanguage + "/FA04", subtitleString);
                                                crew[i].lookAtUser = true;

                                                crew[i].GetComponent<Animator>().Play("CrewSpecific.GoLeft");
                                            }
                                        }

                                        
                                    }
                                }
                            }
                        }
                        // Aisle idle check: only frames with zero speed, no luggage and no bend or
                        // exit behaviour count. The line plays past 10 seconds and BurstOnAisle
                        // fires past 20, and any other frame resets the count.
                        if (evacGameUserControls.currentSpeed == 0 && !userPassenger.hasLuggage &&
                            !userPassenger.currentLeafBehavior.Name.Contains("Bend") && !userPassenger.currentLeafBehavior.Name.Contains("Exit"))
                        {
                            stoppedTime += Time.deltaTime;

                            if (stoppedTime > 20f)
                            {
                                stoppedTime = 0f;
                                smokeTimer = 0f;
                                goingTowardsBackTimer = 0f;
                                noStopAdviceTriggered = false;

                                gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.BurstOnAisle);
                            }
                            else if (stoppedTime > 10f)
                            {
                                if (!noStopAdviceTriggered)
                                {
                                    noStopAdviceTriggered = true;
                                    AudioSource npAs = GameObject.Find("2DSoundEvent").GetComponent<AudioSource>();
                                    npAs.loop = false;
                                    npAs.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV5/" + currentLanguage + "/GPStop");
                                    npAs.volume = 1;
                                    npAs.Play();

                                    if (useSubtitles && SubtitleManager.subtitleManagerInstance)
                                    {
                                        if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                        {
                                            SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Non fermarti! Vai verso l'uscita utilizzabile più vicina!");
                                        }
                                        else
                                        {
                                            SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Don't stop! Go to the closest usable exit!");
                                        }
                                    }

                                    EvacGameLogger.loggerInstance.AddLogEvent(
                                        new EvacGameNonFatalErrorLogEventType(
                                            System.DateTime.Now,
                                            userPassenger.transform.position,
                                            EvacGameErrorManager.NonFatalErrorCause.WastedTimeOnAisle));
                                }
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
                    

                    // One-time cleanup after exit, which waits until no Jump behaviour is active.
                    // It raises animation distance and LOD bias, drops far cabin audio sources,
                    // freezes dead and knocked-out passengers, and turns off seat LOD.
                    if (!postExitEventsTriggered && !userPassenger.currentLeafBehavior.Name.Contains("Jump"))
                    {
                        SimulationManager.simulationManagerInstance.noAnimDistance = 70f;
                        QualitySettings.lodBias = 10;

                        for (int i = 0; i < insideAudioSourcesParents.Length; i++)
                        {
                            if (insideAudioSourcesParents[i])
                            {
                                for (int j = 0; j < insideAudioSourcesParents[i].childCount; j++)
                                {
                                    Transform childTransform = insideAudioSourcesParents[i].GetChild(j);

                                    if (childTransform && Utils.FloorDistance(childTransform.position, evacGameUserControls.transform.position) > 5)
                                    {
                                        Destroy(childTransform.gameObject);
                                    }
                                }
                            }

                        }

                        // Dead and IdleKO passengers are both set to dead Idle, and their LODGroup
                        // and Animator are disabled so they hold their last pose.
                        for (int i = 0; i < passengers.Length; i++)
                        {
                            if (passengers[i].currentLeafBehavior.HealthCondition == HealthConditionType.Dead)
                            {
                                PersonBehaviorType behaviourType = new PersonBehaviorType();
                                behaviourType.Name = "Idle";
                                behaviourType.HealthCondition = HealthConditionType.Dead;

                                passengers[i].SetTrackBehavior(behaviourType);
                                passengers[i].GetComponent<LODGroup>().enabled = false;
                                passengers[i].GetComponent<Animator>().enabled = false;
                            }
                            else if (passengers[i].currentLeafBehavior.Name.Contains("IdleKO"))
                            {
                                PersonBehaviorType behaviourType = new PersonBehaviorType();
                                behaviourType.Name = "Idle";
                                behaviourType.HealthCondition = HealthConditionType.Dead;

                                passengers[i].SetTrackBehavior(behaviourType);
                                passengers[i].GetComponent<LODGroup>().enabled = false;
                                passengers[i].GetComponent<Animator>().enabled = false;
                            }
                        }

                        Transform seatsParent = GameObject.Find("Seats").GetComponent<Transform>();

                        for (int i = 0; i < seatsParent.childCount; i++)
                        {
                            seatsParent.GetChild(i).GetComponent<LODGroup>().enabled = false;
                        }

                        postExitEventsTriggered = true;
                    }

                    // Runs every frame after exit, walking slots from the top in odd/even pairs.
                    // At the first odd slot that has a partner, both with slowActivation of at
                    // least 1, that pair is kept and every non-null slot below it is destroyed.
                    // Example: if 11 and 10 form the highest such pair, 15 to 10 stay and 9 to 0
                    // go.
                    bool skipedCabinFire = false;
                    for (int i = cabinFire.Length - 1; i >= 0; i--)
                    {
                        // Destroyed objects compare as null on later frames, so repeat passes skip
                        // the emptied slots.
                        if (skipedCabinFire && cabinFire[i])
                        {
                            Destroy(cabinFire[i].gameObject);
                        }
                        else if (i % 2 != 0 && cabinFire[i] && cabinFire[i].slowActivation >= 1)
                        {
                            if (cabinFire[i-1] && cabinFire[i - 1].slowActivation >= 1)
                            {
                                i--;
                                skipedCabinFire = true;
                            }
                        }
                    }


                    skipedCabinFire = false;
                    // Same pairing rule applied to the 12 smoke slots, with the flag reused.
                    for (int i = cabinSmoke.Length - 1; i >= 0; i--)
                    {
                        if (skipedCabinFire && cabinSmoke[i])
                        {
                            Destroy(cabinSmoke[i].gameObject);
                        }
                        else if (i % 2 != 0 && cabinSmoke[i] && cabinSmoke[i].slowActivation >= 1)
                        {
                            if (cabinSmoke[i - 1] && cabinSmoke[i - 1].slowActivation >= 1)
                            {
                                i--;
                                skipedCabinFire = true;
                            }
                        }
                    }

                    if (fireCollider == null)
                    {
                        fireCollider = fireSources[1].GetComponent<Collider>();
                    }
                    if (smokeCollider == null)
                    {
                        smokeCollider = smokeSources[1].GetComponent<Collider>();
                    }
                    Bounds fireBound = fireCollider.bounds;
                    // After exit, any living passenger other than the user whose point 2 units up
                    // lies in the fire becomes dead Idle, with LODGroup and Animator disabled.
                    for (int i = 0; i < passengers.Length; i++)
                    {
                        if (passengers[i] != userPassenger && passengers[i].currentLeafBehavior.HealthCondition != HealthConditionType.Dead)
                        {
                            Vector3 position = passengers[i].transform.position;
                            if (fireBound.Contains(new Vector3(position.x, position.y + 2f, position.z)))
                            {
                                PersonBehaviorType behaviourType = new PersonBehaviorType();
                                behaviourType.Name = "Idle";
                                behaviourType.HealthCondition = HealthConditionType.Dead;

                                passengers[i].SetTrackBehavior(behaviourType);
                                passengers[i].GetComponent<LODGroup>().enabled = false;
                                passengers[i].GetComponent<Animator>().enabled = false;
                            }
                        }
                    }

                    // Crew get the same fire check as passengers.
                    for (int i = 0; i < crew.Length; i++)
                    {
                        if (crew[i].currentLeafBehavior.HealthCondition != HealthConditionType.Dead)
                        {
                            Vector3 position = crew[i].transform.position;
                            if (fireBound.Contains(new Vector3(position.x, position.y + 2f, position.z)))
                            {
                                PersonBehaviorType behaviourType = new PersonBehaviorType();
                                behaviourType.Name = "Idle";
                                behaviourType.HealthCondition = HealthConditionType.Dead;

                                crew[i].SetTrackBehavior(behaviourType);
                                crew[i].GetComponent<LODGroup>().enabled = false;
                                crew[i].GetComponent<Animator>().enabled = false;
                            }
                        }
                    }

                    // Being inside any unsafe-area collider ends the game with HurtInUnsafeArea on
                    // that frame; the collider array comes from the base class.
                    for (int i = 0; i < unsafeAreaColliders.Length; i++)
                    {
                        if (unsafeAreaColliders[i].userIsIn)
                        {
                            unsafeAreaTime = 0f;

                            gameOverManager.GameOver(EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea);
                        }
                    }

                    // The count grows only during Idle behaviours and is never reset by other
                    // behaviours here, so 40 seconds of idling in total, not in a row, are enough.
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
	/// Adjusts the level after the base rewind for the given cause, by moving currentTime or
	/// repositioning people; currentTime is still capped by the clamp in Update.
	/// </summary>
	public override void BackInTime (EvacGameErrorManager.FatalErrorCause gameOverCause)
	{
		base.BackInTime (gameOverCause);

		switch (gameOverCause)
		{
			case EvacGameErrorManager.FatalErrorCause.NoSeatBeltTaxi:
				{
                    // Rewinds to 21 seconds, before both crash thresholds (35 and 57), so clearing
                    // the flags and animator bools lets the crashes and the impact window play
                    // again.
                    currentTime = initialTime.AddSeconds((double)21);

                    for (int i = 0; i < objectToHideAtImpact.Length; i++)
                    {
                        objectToHideAtImpact[i].SetActive(true);
                    }

                    GameObject.Find("PlaneAndPlaceholders/B777Prefab/B777/Sez_A").GetComponent<Animator>().SetBool("Crashed", false);
                    GameObject.Find("A320_Extern").GetComponent<Animator>().SetBool("Crashed", false);

                    b777CrashTriggered = false;
                    a320CrashTriggered = false;
                    
                    break;
				}

			
			case EvacGameErrorManager.FatalErrorCause.BurstOnAisle:
				{
                    // Lower bound for this rewind, 1:15 past the hour, used only when the cap is
                    // in minute 2, which is the luggage-trap cap.
                    DateTime spawnTime = new DateTime(2015, 1, 1, 15, 1, 15);

                    // In the 2-to-3 aisles the clock goes back 7 seconds. Under the minute-2 cap
                    // it goes no earlier than spawnTime: :01:20 gives :01:13, which is before
                    // :01:15, so it becomes :01:15. Under any other cap the 7 seconds apply
                    // without a bound.
                    if (userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.From2To3L) ||
                        userPassenger.currentAisles.Exists(x => x.aisleName == Aisle.AisleName.From2To3R))
                    {
                        if (currentMaxTime.Minute == 2)
                        {
                            if (currentTime.Subtract(new TimeSpan(0, 0, 7)).Subtract(spawnTime).TotalSeconds >= 0)
                            {
                                currentTime = currentTime.Subtract(new TimeSpan(0, 0, 7));
                            }
                            else
                            {
                                currentTime = spawnTime;
                            }
                        }
                        else
                        {
                            currentTime = currentTime.Subtract(new TimeSpan(0, 0, 7));
                        }
                        
                    }
                    else
                    {
                        // Elsewhere, the user is snapped to the first redirect collider they are
                        // inside, checked as 4-to-3 L, 4-to-3 R, 4-to-5 L, 4-to-5 R, and the clock
                        // goes back 1 second; outside all four only the clock moves.
                        if (door4to3LCollider.userIsIn)
                        {
                            userPassenger.myTransform.position = door4to3LCollider.transform.position;
                        }
                        else if (door4to3RCollider.userIsIn)
                        {
                            userPassenger.myTransform.position = door4to3RCollider.transform.position;
                        }
                        else if (door4to5LCollider.userIsIn)
                        {
                            userPassenger.myTransform.position = door4to5LCollider.transform.position;
                        }
                        else if (door4to5RCollider.userIsIn)
                        {
                            userPassenger.myTransform.position = door4to5RCollider.transform.position;
                        }

                        currentTime = currentTime.Subtract(new TimeSpan(0, 0, 1));
                    }
					
					break;
				}

            case EvacGameErrorManager.FatalErrorCause.BurstOnSeats:
                {
                    if (currentTime.Subtract(initialTime).TotalSeconds > 69 && userPassenger.currentSeat == userPassenger.initialSeat)
                    {
                        // Assigns the seat reported to the right of the initial seat, so
                        // currentSeat no longer equals initialSeat and the 69-second check in
                        // Update stops matching.
                        userPassenger.AssignSeat(plane.GetSeatOnRight(userPassenger.initialSeat));
                    }

                    currentTime = currentTime.Subtract(new TimeSpan(0, 0, 1));

                    break;
                }

            case EvacGameErrorManager.FatalErrorCause.KeepLuggage:
                {
                    // Sets the clock to 75 seconds after start, past the 61-second impact point,
                    // whenever the game over happened; Update's clamp still limits it to
                    // currentMaxTime.
                    currentTime = initialTime.AddSeconds((double)75);

                    break;
                }

            case EvacGameErrorManager.FatalErrorCause.BurstBecauseOfLuggager:
                {
                    float newZPos1, newZPos2, xPos;
                    Bounds aisleBounds;
                    PersonBehaviorType behaviourType;
                    // Rebuilds the queue on the user's side: left when the user is in the
                    // From3To4L aisle, otherwise right. The user goes behind the trap collider
                    // (1.5 units on the left, 2.5 on the right), and the luggager and followers go
                    // to the aisle centre x at their initial seats' z.
                    if (userPassenger.currentAisles.Find(x => x.aisleName == Aisle.AisleName.From3To4L) != null)
                    {
                        GameObject aisleObject = GameObject.Find("From3To4L");
                        xPos = aisleObject.transform.position.x;
                        aisleBounds = aisleObject.GetComponent<Collider>().bounds;

                        userPassenger.myTransform.position = new Vector3(xPos, userPassenger.myTransform.position.y, myLuggageTrapCollider.transform.position.z - 1.5f);
                        luggagerL.myTransform.position = new Vector3(xPos, luggagerL.myTransform.position.y, luggagerL.initialSeat.gameObject.transform.position.z);
                        follower1L.myTransform.position = new Vector3(xPos, follower1L.myTransform.position.y, follower1L.initialSeat.gameObject.transform.position.z);
                        follower2L.myTransform.position = new Vector3(xPos, follower2L.myTransform.position.y, follower2L.initialSeat.gameObject.transform.position.z);

                        // The luggager heads to the same-side door 4 with luggage, and both
                        // followers get ExitPlane toward that door.
                        behaviourType = new PersonBehaviorType();
                        behaviourType.Name = "ExitPlane_WithLuggage";
                        behaviourType.Target = "4L";
                        behaviourType.HealthCondition = HealthConditionType.Healthy;
                        luggagerL.SetTrackBehavior(behaviourType);
                        behaviourType.Name = "ExitPlane";
                        follower1L.SetTrackBehavior(behaviourType);
                        follower2L.SetTrackBehavior(behaviourType);

                        // newZPos1 starts 0.5 below the luggager and newZPos2 0.5 above the first
                        // follower. Other passengers inside the aisle bounds strictly between
                        // these two values are moved out of that span.
                        newZPos1 = luggagerL.transform.position.z - 0.5f;
                        newZPos2 = follower1L.transform.position.z + 0.5f;
                    }
                    else
                    {
                        GameObject aisleObject = GameObject.Find("From3To4R");
                        xPos = aisleObject.transform.position.x;
                        aisleBounds = aisleObject.GetComponent<Collider>().bounds;

                        userPassenger.transform.position = new Vector3(xPos, userPassenger.transform.position.y, myLuggageTrapCollider.transform.position.z - 2.5f);
                        luggagerR.transform.position = new Vector3(xPos, luggagerR.transform.position.y, luggagerR.initialSeat.gameObject.transform.position.z);
                        follower1R.transform.position = new Vector3(xPos, follower1R.transform.position.y, follower1R.initialSeat.gameObject.transform.position.z);
                        follower2R.transform.position = new Vector3(xPos, follower2R.transform.position.y, follower2R.initialSeat.gameObject.transform.position.z);

                        behaviourType = new PersonBehaviorType();
                        behaviourType.Name = "ExitPlane_WithLuggage";
                        behaviourType.Target = "4R";
                        behaviourType.HealthCondition = HealthConditionType.Healthy;
                        luggagerR.SetTrackBehavior(behaviourType);
                        behaviourType.Name = "ExitPlane";
                        follower1R.SetTrackBehavior(behaviourType);
                        follower2R.SetTrackBehavior(behaviourType);

                        newZPos1 = luggagerR.transform.position.z - 0.5f;
                        newZPos2 = follower1R.transform.position.z + 0.5f;
                    }

                    float userZPos = userPassenger.transform.position.z;
                    for (int i = 0; i < passengers.Length; i++)
                    {
                        Vector3 passPos = passengers[i].transform.position;

                        if (passengers[i] != userPassenger && passengers[i] != luggagerL && passengers[i] != luggagerR && passengers[i] != follower1L && passengers[i] != follower1R && passengers[i] != follower2L && 
                            passengers[i] != follower2R && newZPos1 < passPos.z && passPos.z < newZPos2 && aisleBounds.Contains(passPos))
                        {
                            // Passengers behind the user (lower z) stack upward from newZPos2 and
                            // the rest downward from newZPos1, 0.5 apart. Example: span 9.5 to
                            // 12.5 with the user at 11.5, so passengers at 11 and 10.5 go to 12.5
                            // and 13.0.
                            if (passPos.z < userZPos)
                            {
                                passengers[i].transform.position = new Vector3(xPos, passPos.y, newZPos2);
                                newZPos2 += 0.5f;
                            }
                            else
                            {
                                passengers[i].transform.position = new Vector3(xPos, passPos.y, newZPos1);
                                newZPos1 -= 0.5f;
                            }
                            passengers[i].SetTrackBehavior(behaviourType);
                        }
                    }

                    currentTime = currentTime;

					break;
				}

            case EvacGameErrorManager.FatalErrorCause.HurtInUnsafeArea:
                {
                    // Respawns outside the aircraft: any chosenExit containing "R" uses the right
                    // respawn point, and every other exit the left one; position and rotation are
                    // both copied.
                    if (userPassenger.chosenExit.Contains("R"))
                    {
                        userPassenger.transform.position = GameObject.Find("ExternalRespawnPlaceR").transform.position;
                        userPassenger.transform.rotation = GameObject.Find("ExternalRespawnPlaceR").transform.rotation;
                    }
                    else
                    {
                        userPassenger.transform.position = GameObject.Find("ExternalRespawnPlaceL").transform.position;
                        userPassenger.transform.rotation = GameObject.Find("ExternalRespawnPlaceL").transform.rotation;
                    }
                    currentTime = currentTime;

                    break;
                }


            default:
				{
					currentTime = currentTime;
					break;
				}
		}
	}
	#endregion
}
