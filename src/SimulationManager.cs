/*
 * Replays a timestamped emergency scenario. Start reads the subtitle settings and takes the
 * scenario from a LevelSelectionMenu object or from an XML resource. It then builds the
 * passengers, crew, doors, slides and water, smoke and fire sources, each holding a queue copied
 * from its scenario track. PostTerrainLoaded waits for the TerrainAttachedObjects anchor, then
 * wires up audio sources and area colliders. Update advances the shared currentTime, steps the
 * track indices, moves the anchor from interpolated speed and altitude, and applies each due
 * event. LateUpdate then shakes cameras from that index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using Schemas;
using ElevaidEnums;

/// <summary>
/// Manager of all the aspects related to a specific emergency simulation.
/// It sets the passengers and crew to their initial position. Simulates the plane movement.
/// Sets the time. Manages Misc objects (Water, Smoke,...).
/// </summary>
public class SimulationManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to whichever instance woke last; nothing here stops a second manager from
    /// replacing it.
    /// </summary>
    public static SimulationManager simulationManagerInstance = null;//singleton
    /// <summary>
    /// Multiplies Time.deltaTime when Update advances currentTime: at 2, one real second moves the
    /// scenario two seconds, and at 0 the scenario clock stops. StartSimulation puts it back to 1.
    /// </summary>
    public float simulationClockSpeed = 1;//Clock speed of the simulation
    /// <summary>
    /// Decides whether Start hides the user's head and makes the user passive, which cameras
    /// StartSimulation enables, and which shaking branch LateUpdate takes.
    /// </summary>
    public CameraAndControlMode cameraAndControlMode;
    /// <summary>
    /// Application.camera for Camera Librarian
    /// </summary>
    public Camera applicationCameraForCamLib;
    /// <summary>
    /// Receives the rotational shake in LateUpdate in every mode other than Auto_Camera_Control,
    /// and StartSimulation enables it in those modes.
    /// </summary>
    public Camera userCamera;
    /// <summary>
    /// LateUpdate jitters it only when it is non-null and enabled; StartSimulation initialises it
    /// in First_Person_Active_Plus_Overview mode.
    /// </summary>
    public Camera overviewCamera;
    /// <summary>
    /// FromBeginning starts the clock at the first flight phase event; any other value starts it at
    /// the last one, which is also the impact time.
    /// </summary>
    public FlightPhasesToSimulate flightPhasesToSimulate;

    /// <summary>
    /// The source file of the simulation.
    /// </summary>
    public string scenarioName;
    public TimeStyle myTimeStyle;
    /// <summary>
    /// The aircraft hosting the simulation
    /// </summary>
    public Airplane plane;
    /// <summary>
    /// Gui Skin.
    /// </summary>
	public GUISkin guiSkin;
    /// <summary>
    /// All of the passengers prefabs
    /// </summary>
    public GameObject[] passengerModels;
    /// <summary>
    /// Target share of each passenger model in percent, index-aligned with passengerModels;
    /// ChoosePassengerModel divides each entry by 100, so 25 asks for a quarter of the generated
    /// passengers.
    /// </summary>
    public float[] passengerModelExpectedFrequencies;
    /// <summary>
    /// All of the crew members prefabs
    /// </summary>
    public GameObject[] crewModels;
    /// <summary>
    /// The no anim distance.
    /// </summary>
    public float noAnimDistance;
    /// <summary>
    /// The serialized simulation.
    /// </summary>
    public EmergencyScenarioType emergencyScenario;
    /// <summary>
    /// Sized to PassengerNumber in Start; each entry is either a Passenger added to a clone of a
    /// template or the UserPassenger.
    /// </summary>
    public Passenger[] passengers; //passenger array
    /// <summary>
    /// Stays null unless a passenger track carries the tag User, which is why StartSimulation tests
    /// it before use.
    /// </summary>
    public UserPassenger userPassenger;
    /// <summary>
    /// Sized to CabinCrewNumber in Start, with crew member i built from crew track i.
    /// </summary>
    public CrewMember[] crew; //Crew array
    /// <summary>
    /// Index i matches DoorStatusTrack[i]; Update applies each door's due events to its openable
    /// flag.
    /// </summary>
    public Door[] doors; //doors array
    /// <summary>
    /// Index i matches SlideStatusTrack[i]; Update applies each slide's due events to its
    /// deployable flag.
    /// </summary>
    public Slide[] slides; //slides array

    /// <summary>
    /// Created in Start, so EnqueueRuntimeEvent must not be called before Start has run.
    /// </summary>
    public Queue<ElevaidRuntimeEvent> runtimeEventQueue = null;//queue of events to be handled in this simulation

    //booleans that indicate if the simulation evacuation is on an area that should NOT be accessed
    public bool evacuationIsOnWater = false;

    //time and event monitoring
    protected DateTime currentTime; //current time in the simulation
    /// <summary>
    /// Index of the flight phase event currently in effect; it only grows, by at most one per
    /// frame, and GetCurrentFlightPhase reads it.
    /// </summary>
    protected int currentFlightPhaseEvent;
    /// <summary>
    /// Update interpolates altitude from this event towards the next one.
    /// </summary>
    protected int currentAltitudeEvent;
    /// <summary>
    /// Update interpolates speed from this event towards the next one and sums the distance still
    /// to travel from it.
    /// </summary>
    protected int currentSpeedEvent;
    protected int currentPlaceEvent;
    protected int currentInterestingEventsEvent;
    protected int currentPermanentTargetEvent;
    /// <summary>
    /// Starts at -1, meaning no shake event has come due yet; LateUpdate does nothing until Update
    /// moves it to 0.
    /// </summary>
    protected int currentCameraShakeEvent;
    /// <summary>
    /// The shake rotation applied to userCamera in the previous LateUpdate, kept so the next frame
    /// can remove it before adding a new one; starting as identity makes the first removal a no-op.
    /// </summary>
    protected Quaternion shakeRotation;

    //the object to which all terrain-attached objects, such as the airplane, the passengers, the crew members...
    //should be parented to in the right position and rotation so that their motion along the terrain is automatic
    protected Transform terrainAttachedObjects;
    /// <summary>
    /// Found by name in Start; its world position is read once into landedPosition.
    /// </summary>
    protected Transform planeAndPlaceholders;

    /// <summary>
    /// Count of passengers created from each model, index-aligned with
    /// passengerModelExpectedFrequencies; ChoosePassengerModel reads and increments it.
    /// </summary>
    protected int[] passengerModelObservedFrequencies;

    // time management
    protected DateTime initialTime;
    /// <summary>
    /// Timestamp of the last flight phase event; until currentTime passes it, Update places the
    /// terrain anchor by the distance still to travel.
    /// </summary>
    protected DateTime impactTime; //when the impact occurs

    //audio event management
    protected ElevaidAudioSource[] audioSources;

    //misc events management
    protected WaterSource[] waterSources;
    protected SmokeSource[] smokeSources;
    protected FireSource[] fireSources;

    /// <summary>
    /// Crew templates split by the female flag of their CrewPersonalizationManager, so Start can
    /// pick a model matching each crew track's gender.
    /// </summary>
    protected GameObject[] maleCrewModels;
    protected GameObject[] femaleCrewModels;

    /// <summary>
    /// World position of PlaneAndPlaceholders at Start; the terrain anchor's placement is derived
    /// from it.
    /// </summary>
    protected Vector3 landedPosition;

    /// <summary>
    /// Set true by TriggerMasks and reset to false at the end of Start.
    /// </summary>
    public bool masksTriggered;
    /// <summary>
    /// TriggerMasks iterates over it, so it must be non-null whenever that method runs.
    /// </summary>
    public List<OxygenMask> oxygenMaskList;
    public Transform[] omDoors;
    /// <summary>
    /// Filled from the children of the UnsafeAreas object by PostTerrainLoaded when that object
    /// exists; otherwise it keeps whatever was assigned before.
    /// </summary>
    public RedirectCollider[] unsafeAreaColliders;
    /// <summary>
    /// Filled from the children of the SafeAreas object by PostTerrainLoaded when that object
    /// exists; otherwise it keeps whatever was assigned before.
    /// </summary>
    public RedirectCollider[] safeAreaColliders;

    /// <summary>
    /// Read from the UseSubtitles preference in Start; when false, Update clears the subtitle of
    /// every audio event it starts.
    /// </summary>
    public bool useSubtitles;
    /// <summary>
    /// Italiano only when the Language preference is exactly that string, English in every other
    /// case.
    /// </summary>
    public ElevaidSupportedLanguages subtitleLanguage;

    /// <summary>
    /// Awake runs before any Start of objects loaded with the scene, so other components can read
    /// simulationManagerInstance from their own Start.
    /// </summary>
    protected virtual void Awake()
    {
        simulationManagerInstance = this;
    }
    /// <summary>
    /// Builds the whole simulation in one pass, and later steps rely on earlier ones: model counts
    /// are sized before passengers are chosen, and the template objects are destroyed only after
    /// the loops that clone them.
    /// </summary>
    protected virtual void Start()
    {
        runtimeEventQueue = new Queue<ElevaidRuntimeEvent>();

        // A missing Language key returns the empty default, which falls through to English.
        if (PlayerPrefs.GetString("Language", string.Empty) == "Italiano")
        {
            subtitleLanguage = ElevaidSupportedLanguages.Italiano;
        }
        else
        {
            subtitleLanguage = ElevaidSupportedLanguages.English;
        }
        // Only the stored value 1 turns subtitles on; a missing key or any other value turns them
        // off.
        if (PlayerPrefs.GetInt("UseSubtitles", 0) == 1)
        {
            useSubtitles = true;
        }
        else
        {
            useSubtitles = false;
        }

        // A LevelSelectionMenu in the scene carries the player's choices, which override the
        // inspector fields; its GameObject is destroyed once they are copied.
        LevelSelectionMenu levelSelectionMenu = FindObjectOfType<LevelSelectionMenu>();
        if (levelSelectionMenu)
        {
            scenarioName = levelSelectionMenu.chosenScenarioName;
            emergencyScenario = levelSelectionMenu.chosenEmergencyScenarioType;
            cameraAndControlMode = levelSelectionMenu.chosenCameraAndControlMode;
            flightPhasesToSimulate = levelSelectionMenu.chosenFlightPhases;
            Destroy(levelSelectionMenu.gameObject);
        }
        else
        {
            // Without a menu, scenarioName must name a TextAsset under Resources/XML/Scenarios, or
            // the cast gives null and reading its text throws; the inspector values of the camera
            // mode and flight phases are kept.
            TextAsset settingAsset = (TextAsset)Resources.Load("XML/Scenarios/" + scenarioName);
            XmlSerializer serializer = new XmlSerializer(typeof(EmergencyScenarioType));
            using (System.IO.StringReader reader = new System.IO.StringReader(settingAsset.text))
            {
                emergencyScenario = (EmergencyScenarioType)serializer.Deserialize(reader);
            }
        }

        //Initialize the variables to be used
        if (flightPhasesToSimulate == FlightPhasesToSimulate.FromBeginning)
        {
            // Both branches assume the flight phase track holds at least one event.
            initialTime = emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent[0].TimeStamp;
        }
        else
        {
            // Starting at the last event makes currentTime equal impactTime, so the approach is
            // skipped and the anchor is placed for the landed state from the first frame.
            initialTime = emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent[emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent.Length - 1].TimeStamp;
        }
        currentTime = initialTime;
        impactTime = emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent[emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent.Length - 1].TimeStamp;
        // Setting-track indices start at the first event; if currentTime is still before that
        // event, Mathf.Lerp clamps the negative factor to 0 and the first event's value is used.
        currentFlightPhaseEvent = 0;
        currentAltitudeEvent = 0;
        currentSpeedEvent = 0;
        currentPlaceEvent = 0;
        currentInterestingEventsEvent = -1;
        currentPermanentTargetEvent = -1;
        currentCameraShakeEvent = -1;
        shakeRotation = Quaternion.identity;

        // StartCoroutine runs PostTerrainLoaded synchronously up to its first yield, so when
        // TerrainAttachedObjects already exists the coroutine's whole setup completes here, before
        // the rest of Start.
        StartCoroutine(PostTerrainLoaded());

        // Only the last place event counts: ending on Ocean or River marks the evacuation as on
        // water.
        evacuationIsOnWater = emergencyScenario.DynamicData.SettingTracks.PlaceTrack.PlaceEvent[emergencyScenario.DynamicData.SettingTracks.PlaceTrack.PlaceEvent.Length - 1].Place == PlaceType.Ocean ||
                            emergencyScenario.DynamicData.SettingTracks.PlaceTrack.PlaceEvent[emergencyScenario.DynamicData.SettingTracks.PlaceTrack.PlaceEvent.Length - 1].Place == PlaceType.River;

        planeAndPlaceholders = GameObject.Find("PlaneAndPlaceholders").transform;
        landedPosition = planeAndPlaceholders.position;
        //compute distance to travel before impact
        float whatSpace = 0;
        for (int i = emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent.Length - 1; i > 0; i--)
        {
            float firstSpeed = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i - 1].Speed * 1000) / 3600;
            float secondSpeed = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i].Speed * 1000) / 3600;
            float time = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i].TimeStamp.Subtract(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i - 1].TimeStamp).TotalSeconds);
            whatSpace += (firstSpeed + secondSpeed) * time / 2;
        }

        // The seat map named in the scenario provides the seats that each passenger's initial row
        // and column are looked up in below.
        plane = new Airplane();
        plane.InitSeats(emergencyScenario.StaticData.MandatoryData.SeatMapName);
        passengers = new Passenger[emergencyScenario.StaticData.MandatoryData.PassengerNumber];
        // Counts restart at zero on every Start, so model balancing covers only this simulation's
        // passengers.
        passengerModelObservedFrequencies = new int[passengerModelExpectedFrequencies.Length];
        // PassengersTracks must hold at least PassengerNumber entries, since track i supplies
        // passenger i.
        for (int passengerHandle = 0; passengerHandle < passengers.Length; passengerHandle++) //creates each of the passengers
        {
            string tag; //we catch the tag
            // A null or empty tag list falls back to the name Passenger.
            if (emergencyScenario.DynamicData.PassengersTracks[passengerHandle].Tag == null || emergencyScenario.DynamicData.PassengersTracks[passengerHandle].Tag.Length == 0)
                tag = "Passenger";
            else //note we are only looking at the first tag (if it exists!)
                tag = emergencyScenario.DynamicData.PassengersTracks[passengerHandle].Tag[0];
            // The match is exact and case-sensitive; a User track reuses the MaleUser object
            // already in the scene instead of cloning a template.
            if (tag.Equals("User"))
            {
                passengers[passengerHandle] = GameObject.Find("MaleUser").AddComponent<UserPassenger>();
                userPassenger = (UserPassenger)passengers[passengerHandle];
                // Passive in every mode except the two First_Person_Active ones.
                userPassenger.passiveMode = cameraAndControlMode != CameraAndControlMode.First_Person_Active && cameraAndControlMode != CameraAndControlMode.First_Person_Active_Plus_Overview
                    ? true : false;
                if (cameraAndControlMode != CameraAndControlMode.Auto_Camera_Control)
                {
                    // Outside Auto_Camera_Control the head bone is scaled to zero, which collapses
                    // the head and every transform below it in the rig, so it disappears from
                    // view.
                    Transform userHeadT = userPassenger.transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
                    userHeadT.localScale = new Vector3(0f, 0f, 0f);
                }
            }
            else //calculate a suitable type of model regarding chi-squared
            {
                // The random spawn spot, whole numbers from -100 to 99 on each axis from the int
                // overload, is replaced when the local position is zeroed further down.
                passengers[passengerHandle] = (Instantiate(passengerModels[ChoosePassengerModel(emergencyScenario.DynamicData.PassengersTracks[passengerHandle].Quality,
                                                                emergencyScenario.DynamicData.PassengersTracks[passengerHandle].Gender,
                                                                emergencyScenario.DynamicData.PassengersTracks[passengerHandle].AgeRange)], new Vector3(UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100)), Quaternion.identity) as GameObject).AddComponent<Passenger>();
                passengers[passengerHandle].name = tag;
                // Clones hang under the grandparent of the first template, one level above the
                // templates' own parent.
                passengers[passengerHandle].transform.parent = passengerModels[0].transform.parent.parent;
            }
            passengers[passengerHandle].plane = plane;
            SeatType sT = emergencyScenario.DynamicData.PassengersTracks[passengerHandle].InitialSeat;
            // The initial seat comes from the row and column in the passenger's track.
            passengers[passengerHandle].AssignInitialSeat(plane.FindSeat(sT.Row, sT.Column));//and has its initial seat assigned
            // Zeroing the local position after AssignInitialSeat puts the passenger at the origin
            // of whatever parent it has at that point.
            passengers[passengerHandle].transform.localPosition = Vector3.zero;
            // The queue keeps the track's array order and Update only ever checks its head, so
            // events must be listed in time order; an earlier event placed behind a later one
            // waits for it.
            passengers[passengerHandle].behaviorEventQueue = new Queue<PersonBehaviorEventType>(emergencyScenario.DynamicData.PassengersTracks[passengerHandle].PersonBehaviorEvent);
        }
        // Emptying the array and destroying PassengerTemplates releases the templates;
        // ChoosePassengerModel indexes passengerModels, so it cannot be called after this point.
        passengerModels = new GameObject[0];
        Destroy(GameObject.Find("PassengerTemplates"));

        // Every crew model must carry a CrewPersonalizationManager, since its female flag is read
        // here.
        List<GameObject> maleCrewModelList = new List<GameObject>();
        List<GameObject> femaleCrewModelList = new List<GameObject>();
        for (int i = 0; i < crewModels.Length; i++)
        {
            if (crewModels[i].GetComponent<CrewPersonalizationManager>().female)
            {
                femaleCrewModelList.Add(crewModels[i]);
            }
            else
            {
                maleCrewModelList.Add(crewModels[i]);
            }
        }
        femaleCrewModels = femaleCrewModelList.ToArray();
        maleCrewModels = maleCrewModelList.ToArray();

        crew = new CrewMember[emergencyScenario.StaticData.MandatoryData.CabinCrewNumber];
        for (int crewHandle = 0; crewHandle < crew.Length; crewHandle++) //creates each of the crew members
        {
            string tag; //we catch the tag
            // Crew tracks without a tag give a crew member named Flight Assistant.
            if (emergencyScenario.DynamicData.CrewTracks[crewHandle].Tag == null || emergencyScenario.DynamicData.CrewTracks[crewHandle].Tag.Length == 0)
                tag = "Flight Assistant";
            else //note we are only looking at the first tag (if it exists!)
                tag = emergencyScenario.DynamicData.CrewTracks[crewHandle].Tag[0];
            if (emergencyScenario.DynamicData.CrewTracks[crewHandle].Gender == GenderType.Female)
            {
                // The model index is crewHandle modulo the size of the matching list, so with two
                // female models a female crew member at handle 3 gets model 1; each list used must
                // be non-empty, as a modulo by zero throws.
                crew[crewHandle] = (Instantiate(femaleCrewModels[crewHandle % femaleCrewModels.Length],
                                                                new Vector3(UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100)), Quaternion.identity) as GameObject).AddComponent<CrewMember>();
            }
            else if (emergencyScenario.DynamicData.CrewTracks[crewHandle].Gender == GenderType.Male)
            {
                crew[crewHandle] = (Instantiate(maleCrewModels[crewHandle % maleCrewModels.Length],
                                                                new Vector3(UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100)), Quaternion.identity) as GameObject).AddComponent<CrewMember>();
            }
            else
            {
                // Any other gender draws from the full, unsplit list of crew models.
                crew[crewHandle] = (Instantiate(crewModels[crewHandle % crewModels.Length],
                                                                new Vector3(UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100),
                                                                UnityEngine.Random.Range(-100, 100)), Quaternion.identity) as GameObject).AddComponent<CrewMember>();
            }
            crew[crewHandle].name = tag;
            // Crew clones go under the grandparent of the first crew template, as the passengers
            // do.
            crew[crewHandle].transform.parent = crewModels[0].transform.parent.parent;
            PositionType pT = emergencyScenario.DynamicData.CrewTracks[crewHandle].InitialPosition;
            // The as cast yields null when the initial position is some other kind of
            // PositionType.
            PlaceholderPosition initialPosition = new PlaceholderPosition(pT as PlaceholderPositionType);
            crew[crewHandle].AssignInitialPosition(initialPosition);
            // As for passengers, behavior events must be in time order because Update only checks
            // the head of the queue.
            crew[crewHandle].behaviorEventQueue = new Queue<PersonBehaviorEventType>(emergencyScenario.DynamicData.CrewTracks[crewHandle].PersonBehaviorEvent);
        }
        // Crew templates are released the same way as the passenger templates.
        crewModels = new GameObject[0];
        Destroy(GameObject.Find("CrewTemplates"));

        doors = new Door[emergencyScenario.DynamicData.AircraftTracks.DoorStatusTrack.Length]; //doors
        for (int i = 0; i < doors.Length; i++)
        {
            // Each ExitName must name a scene object with a Door component, or this line throws.
            doors[i] = GameObject.Find(emergencyScenario.DynamicData.AircraftTracks.DoorStatusTrack[i].ExitName).GetComponent<Door>();
            doors[i].statusEventQueue = new Queue<DoorStatusEventType>(emergencyScenario.DynamicData.AircraftTracks.DoorStatusTrack[i].DoorStatusEvent);
        }
        slides = new Slide[emergencyScenario.DynamicData.AircraftTracks.SlideStatusTrack.Length]; //slides
        for (int i = 0; i < slides.Length; i++)
        {
            slides[i] = GameObject.Find(emergencyScenario.DynamicData.AircraftTracks.SlideStatusTrack[i].ExitName).GetComponent<Slide>();
            // Slides are found by ExitName the same way and take their status events in track
            // order.
            slides[i].statusEventQueue = new Queue<SlideStatusEventType>(emergencyScenario.DynamicData.AircraftTracks.SlideStatusTrack[i].SlideStatusEvent);
        }

        // A missing water track leaves an empty array, so the Update loop simply skips water.
        if (emergencyScenario.DynamicData.AircraftTracks.WaterTrack != null)
        {
            waterSources = new WaterSource[emergencyScenario.DynamicData.AircraftTracks.WaterTrack.Length]; //waters
            for (int i = 0; i < waterSources.Length; i++)
            {
                // The template is found by the name Water_ followed by the kind; each track clones
                // it, so two tracks of one kind give two independent sources.
                GameObject ithWaterSource = GameObject.Find("Water_" + emergencyScenario.DynamicData.AircraftTracks.WaterTrack[i].WaterKind);
                GameObject ithWaterSourceClone = Instantiate(ithWaterSource);
                // Water clones go under the template's grandparent, while smoke and fire clones
                // further down go under the template's parent.
                ithWaterSourceClone.transform.parent = ithWaterSource.transform.parent.parent;
                if (ithWaterSourceClone)
                {
                    waterSources[i] = ithWaterSourceClone.GetComponent<WaterSource>();
                    waterSources[i].kind = emergencyScenario.DynamicData.AircraftTracks.WaterTrack[i].WaterKind;
                    // Intensity starts at 0 and currentWaterEvent at null, so nothing else is
                    // applied until the first water event comes due.
                    waterSources[i].intensity = 0;
                    waterSources[i].waterEventQueue = new Queue<WaterEventType>(emergencyScenario.DynamicData.AircraftTracks.WaterTrack[i].WaterEvent);
                    waterSources[i].currentWaterEvent = null;
                }
            }
        }
        else
        {
            waterSources = new WaterSource[0];
        }

        if (emergencyScenario.DynamicData.AircraftTracks.SmokeTrack != null)
        {
            smokeSources = new SmokeSource[emergencyScenario.DynamicData.AircraftTracks.SmokeTrack.Length]; //smokes
            for (int i = 0; i < smokeSources.Length; i++)
            {
                // Smoke templates follow the same naming, Smoke_ followed by the kind.
                GameObject ithSmokeSource = GameObject.Find("Smoke_" + emergencyScenario.DynamicData.AircraftTracks.SmokeTrack[i].SmokeKind);
                GameObject ithSmokeSourceClone = Instantiate(ithSmokeSource);
                ithSmokeSourceClone.transform.parent = ithSmokeSource.transform.parent;
                if (ithSmokeSourceClone)
                {
                    smokeSources[i] = ithSmokeSourceClone.GetComponent<SmokeSource>();
                    // Density starts at 0 and no smoke event is current until the first one comes
                    // due.
                    smokeSources[i].density = 0;
                    smokeSources[i].smokeEventQueue = new Queue<SmokeEventType>(emergencyScenario.DynamicData.AircraftTracks.SmokeTrack[i].SmokeEvent);
                    smokeSources[i].currentSmokeEvent = null;
                }
            }
        }
        else
        {
            smokeSources = new SmokeSource[0];
        }

        if (emergencyScenario.DynamicData.AircraftTracks.FireTrack != null)
        {
            fireSources = new FireSource[emergencyScenario.DynamicData.AircraftTracks.FireTrack.Length]; //fires
            // The single FireSourceTemplate object is cloned once per fire track, whatever that
            // track holds.
            GameObject ithFireSource = GameObject.Find("FireSourceTemplate");
            for (int i = 0; i < fireSources.Length; i++)
            {
                GameObject ithFireSourceClone = Instantiate(ithFireSource);
                ithFireSourceClone.transform.parent = ithFireSource.transform.parent;
                if (ithFireSourceClone)
                {
                    fireSources[i] = ithFireSourceClone.GetComponent<FireSource>();
                    fireSources[i].fireEventQueue = new Queue<FireEventType>(emergencyScenario.DynamicData.AircraftTracks.FireTrack[i].FireEvent);
                    fireSources[i].currentFireEvent = null;
                }
            }
        }
        else
        {
            fireSources = new FireSource[0];
        }

        masksTriggered = false;
    }

    /// <summary>
    /// Polls every half second of scaled game time until TerrainAttachedObjects exists, then
    /// finishes the setup that needs it; Update tests terrainAttachedObjects and audioSources for
    /// null because they stay unset until this completes.
    /// </summary>
    protected virtual IEnumerator PostTerrainLoaded()
    {
        GameObject terrainAttachedObjectsGO = GameObject.Find("TerrainAttachedObjects");
        while (!terrainAttachedObjectsGO)
        {
            yield return new WaitForSeconds(0.5f);
            terrainAttachedObjectsGO = GameObject.Find("TerrainAttachedObjects");
        }
        terrainAttachedObjects = terrainAttachedObjectsGO.transform;
        //hardset the center of the terrainAttachedObjects to the initial landing spot
        terrainAttachedObjects.position = landedPosition;

        //audio events
        audioSources = new ElevaidAudioSource[emergencyScenario.DynamicData.AudioTracks.Length];
        for (int i = 0; i < audioSources.Length; i++)
        {
            // Each audio track names a placeholder object; a missing object leaves a null slot
            // that Update skips.
            GameObject tempAudioSourceGO = GameObject.Find(emergencyScenario.DynamicData.AudioTracks[i].Source.PlaceholderName);
            if (tempAudioSourceGO)
            {
                audioSources[i] = tempAudioSourceGO.GetComponent<ElevaidAudioSource>();
                audioSources[i].audioEventQueue = new Queue<AudioEventType>(emergencyScenario.DynamicData.AudioTracks[i].AudioEvent);
            }
        }

        // Each child of SafeAreas is expected to carry a RedirectCollider; a child without one
        // leaves a null entry.
        GameObject safeAreasGO = GameObject.Find("SafeAreas");
        if (safeAreasGO)
        {
            Transform safeAreasT = safeAreasGO.GetComponent<Transform>();
            safeAreaColliders = new RedirectCollider[safeAreasT.childCount];
            for (int i = 0; i < safeAreasT.childCount; i++)
            {
                safeAreaColliders[i] = safeAreasT.GetChild(i).GetComponent<RedirectCollider>();
            }
        }
        // UnsafeAreas is handled the same way as SafeAreas.
        GameObject unsafeAreasGO = GameObject.Find("UnsafeAreas");
        if (unsafeAreasGO)
        {
            Transform unsafeAreasT = unsafeAreasGO.GetComponent<Transform>();
            unsafeAreaColliders = new RedirectCollider[unsafeAreasT.childCount];
            for (int i = 0; i < unsafeAreasT.childCount; i++)
            {
                unsafeAreaColliders[i] = unsafeAreasT.GetChild(i).GetComponent<RedirectCollider>();
            }
        }
    }
    /// <summary>
    /// Picks, among templates whose PassengerPersonalizationManager matches the requested quality,
    /// gender and age, the one whose use brings the observed model mix closest to the expected
    /// percentages, records that pick and returns its index. At least one template must pass the
    /// filters, or indexMinError stays -1 and the final increment throws.
    /// </summary>
    protected virtual int ChoosePassengerModel(QualityType qualityType, GenderType genderType, AgeRangeType ageRangeType)//decide which of the passenger models to use
    {
        float minError = float.MaxValue;
        int indexMinError = -1;
        
        // Starting at 1 counts the passenger being chosen, so the candidate counts, which include
        // that passenger, add up to exactly totalFrequency and their shares sum to 1. For example,
        // after one earlier pick, the counts {1,0} give totalFrequency 2.
        int totalFrequency = 1; //1 is to avoid dividing by 0
        for (int i = 0; i < passengerModelObservedFrequencies.Length; i++)
        {
            totalFrequency += passengerModelObservedFrequencies[i];
        }
        for (int i = 0; i < passengerModelExpectedFrequencies.Length; i++)
        {
            //check if parameters must be honored
            if ((qualityType == QualityType.High && !passengerModels[i].GetComponent<PassengerPersonalizationManager>().highQuality) || //QualityType.Any "falls" in either case
                (qualityType == QualityType.Low && passengerModels[i].GetComponent<PassengerPersonalizationManager>().highQuality) //QualityType.Any "falls" in either case
            )
            {
                continue;
            }
            if ((genderType == GenderType.Female && !passengerModels[i].GetComponent<PassengerPersonalizationManager>().female) || //GenderType.Any "falls" in either case
                (genderType == GenderType.Male && passengerModels[i].GetComponent<PassengerPersonalizationManager>().female) //GenderType.Any "falls" in either case
            )
            {
                continue;
            }
            if ((ageRangeType == AgeRangeType.Child && !passengerModels[i].GetComponent<PassengerPersonalizationManager>().child) || //AgeRangeType.Any "falls" in either case
                (ageRangeType == AgeRangeType.Adult && passengerModels[i].GetComponent<PassengerPersonalizationManager>().child) //AgeRangeType.Any "falls" in either case
            )
            {
                continue;
            }

            // The error is a chi-squared style sum over all models of the squared gap between
            // observed and expected share divided by the expected share, with the candidate's own
            // count raised by one.
            float testError = 0;
            for (int j = 0; j < passengerModelExpectedFrequencies.Length; j++)
            {
                float observedFrequency = passengerModelObservedFrequencies[j];
                if (i == j)
                {
                    observedFrequency++;
                }
                // Example with two models expected at 50 each and counts {1,0}, total 2: choosing
                // model 0 gives shares {1,0} and error 0.5 + 0.5 = 1, while choosing model 1 gives
                // {0.5,0.5} and error 0, so model 1 wins.
                testError += Mathf.Pow(observedFrequency / totalFrequency - passengerModelExpectedFrequencies[j] / 100, 2) / (passengerModelExpectedFrequencies[j] / 100);
            }
            // Strict less-than keeps the lowest index on ties, so with empty counts and equal
            // expectations the first matching model is chosen.
            if (testError < minError)
            {
                minError = testError;
                indexMinError = i;
            }
        }
        // The pick is counted here, so later calls steer away from models already over their
        // share.
        passengerModelObservedFrequencies[indexMinError]++;
        return indexMinError;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Scenario time runs on scaled deltaTime times simulationClockSpeed; at 60 frames per
        // second and speed 1 each frame adds about 0.017 s.
        currentTime = currentTime.AddSeconds(Time.deltaTime * simulationClockSpeed); //update time

        /** TIME HANDLING **/
        //Update flight phases
        if (currentFlightPhaseEvent < emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent.Length - 1)
        {
            // Each index advances by at most one event per frame, so when several events fall
            // inside one long frame it catches up over the following frames; it stops at the last
            // event.
            if (emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent[currentFlightPhaseEvent + 1].TimeStamp.CompareTo(currentTime) <= 0)
            {
                currentFlightPhaseEvent++;
            }
        }
        //Update altitude
        if (currentAltitudeEvent < emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent.Length - 1)
        {
            if (emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[currentAltitudeEvent + 1].TimeStamp.CompareTo(currentTime) <= 0)
            {
                currentAltitudeEvent++;
            }
        }
        //Update speed
        if (currentSpeedEvent < emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent.Length - 1)
        {
            if (emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[currentSpeedEvent + 1].TimeStamp.CompareTo(currentTime) <= 0)
            {
                currentSpeedEvent++;
            }
        }
        //Update camera shake
        if (currentCameraShakeEvent < emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent.Length - 1)
        {
            // The shake index starts at -1, so its first check looks at event 0; with an empty
            // shake track the test -1 < -1 fails and nothing is read.
            if (emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[currentCameraShakeEvent + 1].TimeStamp.CompareTo(currentTime) <= 0)
            {
                currentCameraShakeEvent++;
            }
        }
        /** MOVEMENT COMPUTATION**/
        float speed;
        // Between two speed events the speed in km/h is interpolated linearly; after the last
        // event the last speed holds.
        if (currentSpeedEvent < emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent.Length - 1)
        {
            // The factor is the time since the current event divided by the gap to the next one.
            // Example: events at 0 s with 200 km/h and at 10 s with 100 km/h; at 4 s the factor is
            // 0.4 and the speed is 160 km/h.
            float interpolationFactor = (float)(currentTime.Subtract(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[currentSpeedEvent].TimeStamp).TotalSeconds /
                emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[currentSpeedEvent + 1].TimeStamp.Subtract(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[currentSpeedEvent].TimeStamp).TotalSeconds);
            speed = Mathf.Lerp((float)emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[currentSpeedEvent].Speed,
                (float)emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[currentSpeedEvent + 1].Speed, interpolationFactor);
        }
        else
        {
            speed = (float)emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent.Length - 1].Speed;
        }

        // Remaining distance up to the last speed event, summed with the trapezoid rule after
        // converting km/h to m/s with *1000/3600; later segments use their event speeds, and the
        // segment in progress starts from the current speed and time.
        float whatSpace = 0;
        for (int i = emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent.Length - 1; i > currentSpeedEvent; i--)
        {
            float firstSpeed;
            float time;
            if (i - 1 == currentSpeedEvent)
            {
                // Continuing the example, 160 km/h is 44.4 m/s and the next event's 100 km/h is
                // 27.8 m/s; with 6 s left this segment adds (44.4 + 27.8) * 6 / 2, about 217 m.
                firstSpeed = speed * 1000 / 3600;
                time = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i].TimeStamp.Subtract(currentTime).TotalSeconds);
            }
            else
            {
                firstSpeed = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i - 1].Speed * 1000) / 3600;
                time = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i].TimeStamp.Subtract(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i - 1].TimeStamp).TotalSeconds);
            }
            float secondSpeed = (float)(emergencyScenario.DynamicData.SettingTracks.SpeedTrack.SpeedEvent[i].Speed * 1000) / 3600;
            whatSpace += (firstSpeed + secondSpeed) * time / 2;
        }
        Vector3 position = Vector3.zero;
        // Up to and including impactTime the plane is placed whatSpace metres short of the landing
        // spot along z; after it, at the landing spot itself.
        if (currentTime.CompareTo(impactTime) <= 0)
        {
            position = new Vector3(landedPosition.x, 0, landedPosition.z - whatSpace);
        }
        else
        {
            position = landedPosition;
        }

        /** ALTITUDE HANDLING**/
        float altitude;
        // Altitude uses its own index with the same linear interpolation as speed, holding the
        // last value after the final event.
        if (currentAltitudeEvent < emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent.Length - 1)
        {
            float interpolationFactor = (float)(currentTime.Subtract(emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[currentAltitudeEvent].TimeStamp).TotalSeconds /
                emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[currentAltitudeEvent + 1].TimeStamp.Subtract(emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[currentAltitudeEvent].TimeStamp).TotalSeconds);
            altitude = Mathf.Lerp((float)emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[currentAltitudeEvent].Altitude,
                (float)emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[currentAltitudeEvent + 1].Altitude, interpolationFactor);
        }
        else
        {
            altitude = (float)emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent[emergencyScenario.DynamicData.SettingTracks.AltitudeTrack.AltitudeEvent.Length - 1].Altitude;
        }

        /** END OF TIME HANDLING**/
        
        /** APPLYING TERRAIN TRANSFORMATION**/
        //since for the greatest part of the simulation the terrain doesn't move, we move the objects that would then move along with it -> terrainAttachedObjects
        if (terrainAttachedObjects)
        {
            // The anchor is lowered by the altitude and shifted along z by landedPosition.z minus
            // position.z, which equals whatSpace before impact and 0 after, so the offset shrinks
            // as the remaining distance runs out.
            terrainAttachedObjects.position = new Vector3(position.x, -altitude, landedPosition.z - position.z);
        }

        /** PEOPLE BEHAVIOR HANDLING**/
        {//behaviors
            // Behavior, door and slide queues are consumed at most one event per object per frame;
            // a due event is dequeued and its value applied once.
            for (int i = 0; i < passengers.Length; i++)
            {
                if (passengers[i] != null && passengers[i].behaviorEventQueue.Count > 0)
                {
                    if (passengers[i].behaviorEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                    {
                        PersonBehaviorEventType eventToExecute = passengers[i].behaviorEventQueue.Dequeue();
                        // Only the event's Behavior value is passed on; its timestamp serves just
                        // for the due check.
                        passengers[i].SetTrackBehavior(eventToExecute.Behavior);
                    }
                }
            }
            for (int i = 0; i < crew.Length; i++)
            {
                if (crew[i] != null && crew[i].behaviorEventQueue.Count > 0)
                {
                    if (crew[i].behaviorEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                    {
                        PersonBehaviorEventType eventToExecute = crew[i].behaviorEventQueue.Dequeue();
                        crew[i].SetTrackBehavior(eventToExecute.Behavior);
                    }
                }
            }
        }

        /** AIRCRAFT CONFIGURATION HANDLING**/
        {
            for (int i = 0; i < doors.Length; i++)
            {
                if (doors[i] != null && doors[i].statusEventQueue.Count > 0)
                {
                    if (doors[i].statusEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                    {
                        DoorStatusEventType eventToExecute = doors[i].statusEventQueue.Dequeue();
                        // Door status events only change the openable flag.
                        doors[i].openable = eventToExecute.Openable;
                    }
                }
            }
            for (int i = 0; i < slides.Length; i++)
            {
                if (slides[i] != null && slides[i].statusEventQueue.Count > 0)
                {
                    if (slides[i].statusEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                    {
                        SlideStatusEventType eventToExecute = slides[i].statusEventQueue.Dequeue();
                        // Slide status events only change the deployable flag.
                        slides[i].deployable = eventToExecute.Deployable;
                    }
                }
            }
            // Water, smoke and fire share one pattern: a due event becomes the current event;
            // while another waits in the queue, values are interpolated from the current event to
            // that next one, and once the queue is empty the current event's values are held.
            for (int i = 0; i < waterSources.Length; i++)
            {
                if (waterSources[i] != null)
                {
                    if (waterSources[i].waterEventQueue.Count > 0)
                    {
                        if (waterSources[i].waterEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                        {
                            waterSources[i].currentWaterEvent = waterSources[i].waterEventQueue.Dequeue();
                        }
                    }

                    // Before the first water event is due currentWaterEvent is null, and the
                    // source keeps its initial values.
                    if (waterSources[i].currentWaterEvent != null)
                    {
                        if (waterSources[i].waterEventQueue.Count > 0)//we can still interpolate between the gathering and the new one
                        {
                            WaterEventType firstEvent = waterSources[i].currentWaterEvent;
                            WaterEventType secondEvent = waterSources[i].waterEventQueue.Peek();
                            // The same factor as for speed, taken between the current and next
                            // water events; Mathf.Lerp, Vector3.Lerp and Quaternion.Lerp all clamp
                            // it to the 0 to 1 range.
                            float interpolationFactor = (float)(currentTime.Subtract(firstEvent.TimeStamp).TotalSeconds / secondEvent.TimeStamp.Subtract(firstEvent.TimeStamp).TotalSeconds);

                            waterSources[i].intensity = Mathf.Lerp((float)firstEvent.Intensity, (float)secondEvent.Intensity, interpolationFactor);
                            waterSources[i].length = Mathf.Lerp((float)firstEvent.Length, (float)secondEvent.Length, interpolationFactor);

                            Vector3 firstPosition = new Vector3();
                            Vector3 firstRotation = new Vector3();
                            Vector3 secondPosition = new Vector3();
                            Vector3 secondRotation = new Vector3();

                            // A position is either explicit coordinates or the name of a
                            // placeholder object whose world position is taken; a missing
                            // placeholder leaves the zero vector.
                            CoordinatePositionType firstCoordinatePosition = firstEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType firstPlaceholderPosition = firstEvent.Position as PlaceholderPositionType;
                            if (firstCoordinatePosition != null)
                            {
                                firstPosition = new Vector3((float)firstCoordinatePosition.X, (float)firstCoordinatePosition.Y, (float)firstCoordinatePosition.Z);
                            }
                            else if (firstPlaceholderPosition != null)
                            {
                                GameObject firstPlaceholder = GameObject.Find(firstPlaceholderPosition.PlaceholderName);
                                if (firstPlaceholder)
                                {
                                    firstPosition = firstPlaceholder.transform.position;
                                }
                            }
                            firstRotation = new Vector3((float)firstEvent.Rotation.X, (float)firstEvent.Rotation.Y, (float)firstEvent.Rotation.Z);

                            CoordinatePositionType secondCoordinatePosition = secondEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType secondPlaceholderPosition = secondEvent.Position as PlaceholderPositionType;
                            if (secondCoordinatePosition != null)
                            {
                                secondPosition = new Vector3((float)secondCoordinatePosition.X, (float)secondCoordinatePosition.Y, (float)secondCoordinatePosition.Z);
                            }
                            else if (secondPlaceholderPosition != null)
                            {
                                GameObject secondPlaceholder = GameObject.Find(secondPlaceholderPosition.PlaceholderName);
                                if (secondPlaceholder)
                                {
                                    secondPosition = secondPlaceholder.transform.position;
                                }
                            }
                            secondRotation = new Vector3((float)secondEvent.Rotation.X, (float)secondEvent.Rotation.Y, (float)secondEvent.Rotation.Z);

                            // The interpolated position and rotation are written as local values
                            // relative to the clone's parent.
                            waterSources[i].transform.localPosition = Vector3.Lerp(firstPosition, secondPosition, interpolationFactor);
                            waterSources[i].transform.localRotation = Quaternion.Lerp(Quaternion.Euler(firstRotation),
                                                                                        Quaternion.Euler(secondRotation), interpolationFactor);
                        }
                        else //we can't interpolate, we just set for the final event
                        {
                            waterSources[i].intensity = (float)waterSources[i].currentWaterEvent.Intensity;
                            waterSources[i].length = (float)waterSources[i].currentWaterEvent.Length;

                            CoordinatePositionType firstCoordinatePosition = waterSources[i].currentWaterEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType firstPlaceholderPosition = waterSources[i].currentWaterEvent.Position as PlaceholderPositionType;
                            // In the final-event case coordinates set localPosition, while a
                            // placeholder sets the world position directly.
                            if (firstCoordinatePosition != null)
                            {
                                waterSources[i].transform.localPosition = new UnityEngine.Vector3((float)firstCoordinatePosition.X, (float)firstCoordinatePosition.Y, (float)firstCoordinatePosition.Z);
                            }
                            else if (firstPlaceholderPosition != null)
                            {
                                GameObject firstPlaceholder = GameObject.Find(firstPlaceholderPosition.PlaceholderName);
                                if (firstPlaceholder)
                                {
                                    waterSources[i].transform.position = firstPlaceholder.transform.position;
                                }
                            }
                            waterSources[i].transform.localRotation = Quaternion.Euler(((float)waterSources[i].currentWaterEvent.Rotation.X),
                                                                                        ((float)waterSources[i].currentWaterEvent.Rotation.Y),
                                                                                        ((float)waterSources[i].currentWaterEvent.Rotation.Z));
                        }
                    }
                }
            }
            // Smoke follows the water pattern but interpolates density and a per-axis size and has
            // no rotation.
            for (int i = 0; i < smokeSources.Length; i++)
            {
                if (smokeSources[i] != null)
                {
                    if (smokeSources[i].smokeEventQueue.Count > 0)
                    {
                        if (smokeSources[i].smokeEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                        {
                            smokeSources[i].currentSmokeEvent = smokeSources[i].smokeEventQueue.Dequeue();
                        }
                    }

                    if (smokeSources[i].currentSmokeEvent != null)
                    {
                        if (smokeSources[i].smokeEventQueue.Count > 0)//we can still interpolate between the gathering and the new one
                        {
                            SmokeEventType firstEvent = smokeSources[i].currentSmokeEvent;
                            SmokeEventType secondEvent = smokeSources[i].smokeEventQueue.Peek();
                            float interpolationFactor = (float)(currentTime.Subtract(firstEvent.TimeStamp).TotalSeconds / secondEvent.TimeStamp.Subtract(firstEvent.TimeStamp).TotalSeconds);

                            smokeSources[i].density = Mathf.Lerp((float)firstEvent.Density, (float)secondEvent.Density, interpolationFactor);
                            // Each size axis is interpolated separately with the same factor.
                            smokeSources[i].size = new Vector3(Mathf.Lerp((float)firstEvent.Size.X, (float)secondEvent.Size.X, interpolationFactor), Mathf.Lerp((float)firstEvent.Size.Y, (float)secondEvent.Size.Y, interpolationFactor), Mathf.Lerp((float)firstEvent.Size.Z, (float)secondEvent.Size.Z, interpolationFactor));

                            Vector3 firstPosition = new Vector3();
                            CoordinatePositionType firstCoordinatePosition = firstEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType firstPlaceholderPosition = firstEvent.Position as PlaceholderPositionType;
                            if (firstCoordinatePosition != null)
                            {
                                firstPosition = new Vector3((float)firstCoordinatePosition.X, (float)firstCoordinatePosition.Y, (float)firstCoordinatePosition.Z);
                            }
                            else if (firstPlaceholderPosition != null)
                            {
                                GameObject firstPlaceholder = GameObject.Find(firstPlaceholderPosition.PlaceholderName);
                                if (firstPlaceholder)
                                {
                                    firstPosition = firstPlaceholder.transform.position;
                                }
                            }
                            Vector3 secondPosition = new Vector3();
                            CoordinatePositionType secondCoordinatePosition = secondEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType secondPlaceholderPosition = secondEvent.Position as PlaceholderPositionType;
                            if (secondCoordinatePosition != null)
                            {
                                secondPosition = new Vector3((float)secondCoordinatePosition.X, (float)secondCoordinatePosition.Y, (float)secondCoordinatePosition.Z);
                            }
                            else if (secondPlaceholderPosition != null)
                            {
                                GameObject secondPlaceholder = GameObject.Find(secondPlaceholderPosition.PlaceholderName);
                                if (secondPlaceholder)
                                {
                                    secondPosition = secondPlaceholder.transform.position;
                                }
                            }

                            smokeSources[i].transform.localPosition = Vector3.Lerp(firstPosition, secondPosition, interpolationFactor);
                        }
                        else //we can't interpolate, we just set for the final event
                        {
                            smokeSources[i].density = (float)smokeSources[i].currentSmokeEvent.Density;
                            smokeSources[i].size = new Vector3((float)smokeSources[i].currentSmokeEvent.Size.X, (float)smokeSources[i].currentSmokeEvent.Size.Y, (float)smokeSources[i].currentSmokeEvent.Size.Z);

                            CoordinatePositionType firstCoordinatePosition = smokeSources[i].currentSmokeEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType firstPlaceholderPosition = smokeSources[i].currentSmokeEvent.Position as PlaceholderPositionType;
                            if (firstCoordinatePosition != null)
                            {
                                smokeSources[i].transform.localPosition = new UnityEngine.Vector3((float)firstCoordinatePosition.X, (float)firstCoordinatePosition.Y, (float)firstCoordinatePosition.Z);
                            }
                            else if (firstPlaceholderPosition != null)
                            {
                                GameObject firstPlaceholder = GameObject.Find(firstPlaceholderPosition.PlaceholderName);
                                if (firstPlaceholder)
                                {
                                    smokeSources[i].transform.position = firstPlaceholder.transform.position;
                                }
                            }
                        }
                    }
                }
            }
            // Fire follows the same pattern and interpolates only size and position.
            for (int i = 0; i < fireSources.Length; i++)
            {
                if (fireSources[i] != null)
                {
                    if (fireSources[i].fireEventQueue.Count > 0)
                    {
                        if (fireSources[i].fireEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                        {
                            fireSources[i].currentFireEvent = fireSources[i].fireEventQueue.Dequeue();
                        }
                    }

                    if (fireSources[i].currentFireEvent != null)
                    {
                        if (fireSources[i].fireEventQueue.Count > 0)//we can still interpolate between the gathering and the new one
                        {
                            FireEventType firstEvent = fireSources[i].currentFireEvent;
                            FireEventType secondEvent = fireSources[i].fireEventQueue.Peek();
                            float interpolationFactor = (float)(currentTime.Subtract(firstEvent.TimeStamp).TotalSeconds / secondEvent.TimeStamp.Subtract(firstEvent.TimeStamp).TotalSeconds);

                            fireSources[i].size = new Vector3(Mathf.Lerp((float)firstEvent.Size.X, (float)secondEvent.Size.X, interpolationFactor), Mathf.Lerp((float)firstEvent.Size.Y, (float)secondEvent.Size.Y, interpolationFactor), Mathf.Lerp((float)firstEvent.Size.Z, (float)secondEvent.Size.Z, interpolationFactor));

                            Vector3 firstPosition = new Vector3();
                            CoordinatePositionType firstCoordinatePosition = firstEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType firstPlaceholderPosition = firstEvent.Position as PlaceholderPositionType;
                            if (firstCoordinatePosition != null)
                            {
                                firstPosition = new Vector3((float)firstCoordinatePosition.X, (float)firstCoordinatePosition.Y, (float)firstCoordinatePosition.Z);
                            }
                            else if (firstPlaceholderPosition != null)
                            {
                                GameObject firstPlaceholder = GameObject.Find(firstPlaceholderPosition.PlaceholderName);
                                if (firstPlaceholder)
                                {
                                    firstPosition = firstPlaceholder.transform.position;
                                }
                            }
                            Vector3 secondPosition = new Vector3();
                            CoordinatePositionType secondCoordinatePosition = secondEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType secondPlaceholderPosition = secondEvent.Position as PlaceholderPositionType;
                            if (secondCoordinatePosition != null)
                            {
                                secondPosition = new Vector3((float)secondCoordinatePosition.X, (float)secondCoordinatePosition.Y, (float)secondCoordinatePosition.Z);
                            }
                            else if (secondPlaceholderPosition != null)
                            {
                                GameObject secondPlaceholder = GameObject.Find(secondPlaceholderPosition.PlaceholderName);
                                if (secondPlaceholder)
                                {
                                    secondPosition = secondPlaceholder.transform.position;
                                }
                            }

                            fireSources[i].transform.localPosition = Vector3.Lerp(firstPosition, secondPosition, interpolationFactor);
                        }
                        else //we can't interpolate, we just set for the final event
                        {
                            fireSources[i].size = new Vector3((float)fireSources[i].currentFireEvent.Size.X, (float)fireSources[i].currentFireEvent.Size.Y, (float)fireSources[i].currentFireEvent.Size.Z);

                            CoordinatePositionType firstCoordinatePosition = fireSources[i].currentFireEvent.Position as CoordinatePositionType;
                            PlaceholderPositionType firstPlaceholderPosition = fireSources[i].currentFireEvent.Position as PlaceholderPositionType;
                            if (firstCoordinatePosition != null)
                            {
                                fireSources[i].transform.localPosition = new UnityEngine.Vector3((float)firstCoordinatePosition.X, (float)firstCoordinatePosition.Y, (float)firstCoordinatePosition.Z);
                            }
                            else if (firstPlaceholderPosition != null)
                            {
                                GameObject firstPlaceholder = GameObject.Find(firstPlaceholderPosition.PlaceholderName);
                                if (firstPlaceholder)
                                {
                                    fireSources[i].transform.position = firstPlaceholder.transform.position;
                                }
                            }
                        }
                    }
                }
            }
        }

        /** AUDIO HANDLING **/
        {//audio events
            // Stays null until PostTerrainLoaded gets past its wait, since that coroutine builds
            // the array.
            if (audioSources != null)
            {
                for (int i = 0; i < audioSources.Length; i++)
                {
                    if (audioSources[i] != null && audioSources[i].audioEventQueue.Count > 0)
                    {
                        // At most one audio event starts per source per frame.
                        if (audioSources[i].audioEventQueue.Peek().TimeStamp.CompareTo(currentTime) <= 0)
                        {
                            AudioEventType audioEvent = audioSources[i].audioEventQueue.Dequeue();
                            // The clip is loaded from Resources under Sounds/ by its resource name
                            // each time an event fires.
                            audioSources[i].audioSource.clip = Resources.Load<AudioClip>("Sounds/" + audioEvent.ResourceName);
                            audioSources[i].audioSource.loop = audioEvent.Loop;
                            audioSources[i].audioSource.volume = (float)audioEvent.Volume;
                            // Italian text for Italiano, the default Subtitle otherwise, and an
                            // empty string when subtitles are off, so a subtitle from an earlier
                            // event never carries over.
                            if (useSubtitles)
                            {
                                if (subtitleLanguage == ElevaidSupportedLanguages.Italiano)
                                {
                                    audioSources[i].subtitle = audioEvent.ItalianSubtitle;
                                }
                                else
                                {
                                    audioSources[i].subtitle = audioEvent.Subtitle;
                                }
                            }
                            else
                            {
                                audioSources[i].subtitle = string.Empty;
                            }

                            // The flag is raised only after clip, loop, volume and subtitle have
                            // all been set.
                            audioSources[i].newAudioEvent = true;
                        }
                    }
                }
            }
        }
    }

    protected virtual void LateUpdate()
    {
        // LateUpdate runs after every Update in the frame, so it sees this frame's currentTime and
        // shake index.
        if (currentCameraShakeEvent >= 0)
        {
            float intensity = 0;
            // Shake intensity is interpolated between shake events like speed, holding the last
            // value after the final event.
            if (currentCameraShakeEvent < emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent.Length - 1)
            {
                float interpolationFactor = (float)(currentTime.Subtract(emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[currentCameraShakeEvent].TimeStamp).TotalSeconds /
                    emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[currentCameraShakeEvent + 1].TimeStamp.Subtract(emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[currentCameraShakeEvent].TimeStamp).TotalSeconds);
                intensity = Mathf.Lerp((float)emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[currentCameraShakeEvent].Intensity,
                    (float)emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[currentCameraShakeEvent + 1].Intensity, interpolationFactor);
            }
            else
            {
                intensity = (float)emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent[emergencyScenario.DynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent.Length - 1].Intensity;
            }

            //we apply different shaking strategies regarding how the cameras are being controlled
            if (cameraAndControlMode == CameraAndControlMode.Auto_Camera_Control)//we're observing the scenario, we need to apply the shaking to the looking camera
            {
                intensity /= 15f;//from min of 0 to max of 0.2 -> devised to the remaining main cam-lib camera range shakeAmount
                // Each frame adds a random offset within plus or minus the scaled intensity on
                // every axis to the cam-lib camera's current position.
                applicationCameraForCamLib.transform.position = applicationCameraForCamLib.transform.position + new UnityEngine.Vector3(UnityEngine.Random.Range(-intensity, intensity), UnityEngine.Random.Range(-intensity, intensity), UnityEngine.Random.Range(-intensity, intensity));
            }
            else//we're controlling our avatar head (or the passthrough one), we need to apply the shaking to the userCamera
            {
                //based on camera shake from http://answers.unity3d.com/questions/126164/camera-shake-effect-c.html
                float shakeSpeed = 2.5f * intensity;
                
                //remove last frame's shake so that we can reset it according to the new parameters
                userCamera.transform.localRotation = Quaternion.Inverse(shakeRotation) * userCamera.transform.localRotation;
                //rotations: base.transform is the main camera, and [other].up/right/forward refer to the main camera's directions
                shakeRotation = Quaternion.AngleAxis(60f * intensity * (Mathf.PerlinNoise((Time.time * shakeSpeed), 0) - 0.5f), base.transform.up);
                // The three angles are stacked about this manager's own up, right and forward axes
                // with weights 60, 30 and 10 degrees; PerlinNoise mostly returns 0 to 1, so
                // subtracting 0.5 centres them, and at intensity 1 the turn about up stays within
                // about 30 degrees either way. shakeSpeed also grows with intensity, so stronger
                // shakes vary faster.
                shakeRotation = Quaternion.AngleAxis(30f * intensity * (Mathf.PerlinNoise(0, (Time.time * shakeSpeed)) - 0.5f), base.transform.right) * shakeRotation;
                // The forward-axis angle samples the noise at an equal x and y, a different path
                // from the other two axes.
                shakeRotation = Quaternion.AngleAxis(10f * intensity * (Mathf.PerlinNoise((Time.time * shakeSpeed), (Time.time * shakeSpeed)) - 0.5f), base.transform.forward) * shakeRotation;
                //we don't want to local Quaternion.Set them, but to add the rotations from this frame to the remaining "natural" dynamic from the userCamera
                userCamera.transform.localRotation = shakeRotation * userCamera.transform.localRotation;

                // Intensity is divided by 15 only here in this branch, so the overview camera
                // jitters within plus or minus one fifteenth of the shake intensity on each axis.
                if (overviewCamera != null && overviewCamera.enabled)//also apply it to the overview camera, if it exists and is enabled (second part of our "two-in-one" camera experience)
                {
                    intensity /= 15f;
                    overviewCamera.transform.position = overviewCamera.transform.position + new UnityEngine.Vector3(UnityEngine.Random.Range(-intensity, intensity), UnityEngine.Random.Range(-intensity, intensity), UnityEngine.Random.Range(-intensity, intensity));
                }
            }
        }
    }

    /// <summary>
    /// Returns the flight phase of the event Update has most recently reached.
    /// </summary>
    public FlightPhaseType GetCurrentFlightPhase()
    {
        return emergencyScenario.DynamicData.SettingTracks.FlightPhaseTrack.FlightPhaseEvent[currentFlightPhaseEvent].FlightPhase;
    }
    
    /// <summary>
    /// Records a runtime action stamped with the scenario's currentTime rather than real time;
    /// Start must have created the queue first.
    /// </summary>
    public void EnqueueRuntimeEvent(GameObject subject, string action, string objectName, bool started)
    {
        runtimeEventQueue.Enqueue(new ElevaidRuntimeEvent(currentTime, subject, action, objectName, started));
    }

	/// <summary>
	/// Resets the BooleanCondition dictionaries and the clock speed, then in each non-auto mode
	/// hands control to the user by enabling the user passenger's controls when one exists,
	/// enabling userCamera, and initialising the overview camera in the plus-overview mode.
	/// </summary>
	public virtual void StartSimulation () {
        BooleanCondition.ResetDictionaries();
        simulationClockSpeed = 1; //reset the clock speed
        
        //Grab the cameras and controls if the mode is not auto-camera control
        if(cameraAndControlMode != CameraAndControlMode.Auto_Camera_Control)
        {
            if(userPassenger)//If the userPassenger was created!
            {
                userPassenger.GetComponent<UserControls>().enabled = true;
            }
            // userCamera must be assigned in every non-auto mode; it is enabled even when no user
            // passenger was created.
            userCamera.enabled = true;
            if(cameraAndControlMode == CameraAndControlMode.First_Person_Active_Plus_Overview)
            {
                // The overview camera must carry an OverviewCameraController for this mode.
                overviewCamera.GetComponent<OverviewCameraController>().InitCamera();
            }
        }
    }

    /// <summary>
    /// Sets masksTriggered and calls TriggerMask on every mask in oxygenMaskList; nothing here
    /// tests the flag first, so each call repeats the whole round.
    /// </summary>
    protected void TriggerMasks()
    {
        masksTriggered = true;
        foreach(OxygenMask om in oxygenMaskList)
        {
            om.TriggerMask();
        }
    }

    public enum TimeStyle
    {
        None = 0,
        Scenario = 1,
        Timer = 2,
    }
}
