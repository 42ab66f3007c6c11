/*
 * Runs the evacuation-game version of the simulation. The scenario variant and the logger's
 * fearful setting follow isNonFearful. The simulation is started on the first frame, and once the
 * user passenger completes the scenario the clock is stopped, the log saved, the screen faded and
 * the debriefing scene loaded. BackInTime rebuilds the audio event queues and the water, smoke and
 * fire sources from the scenario's dynamic data. It also rewinds the altitude, speed and
 * flight-phase event indexes, so play can resume from the scenario's initial tracks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class SimulationManagerForEvacGame : SimulationManager {
    /// <summary>
    /// When set, the scenario name gets the "_NF" suffix in Awake and the logger's isFearful is set
    /// to false in Start.
    /// </summary>
    public bool isNonFearful;

    public enum KeyTime {
        SeatBeltAnnouncement,
        BraceAnnouncement,
        SevenSecondsBefore
    }

    public EvacGameErrorManager gameOverManager;
    public Camera userLeftCamera, userRightCamera;
    public EvacGameUserControlsNew evacGameUserControls;
    protected string currentLanguage;

    private bool simulationStarted;
    private float preDebriefingTime;

    protected override void Awake() {
        base.Awake();
        if (isNonFearful) {
            // Added only after base.Awake has run, e.g. "Cabin" becomes "Cabin_NF".
            scenarioName = scenarioName + "_NF";
        }
    }

    protected override void Start() {
        base.Start();
        evacGameUserControls = userPassenger.GetComponent<EvacGameUserControlsNew>();

        if (isNonFearful) {
            EvacGameLogger.loggerInstance.isFearful = false;
        }
        else {
            EvacGameLogger.loggerInstance.isFearful = true;
        }

        simulationStarted = false;
        currentLanguage = "English";
        preDebriefingTime = 0f;
    }

    protected override void Update() {
        base.Update();
        // Runs once, on the first frame after base.Update; the flag keeps later frames from
        // starting the simulation again.
        if (!simulationStarted) {
            SimulationManager.simulationManagerInstance.StartSimulation();
            simulationStarted = true;
        }

        if (simulationClockSpeed > 0f && userPassenger.scenarioCompleted)
        {
            // Zeroing the clock also makes this condition false on later frames, so the fade-out
            // coroutine is started only once.
            simulationClockSpeed = 0f;
            StartCoroutine(FadeOutAndLoadDebriefing());
        }
    }

    IEnumerator FadeOutAndLoadDebriefing() {
        EvacGameLogger.loggerInstance.SaveLog(true);
        FadeInOut.instance.FadeOut(1.0f);
        // Waits slightly longer than the 1.0 second fade so the screen is fully dark before the
        // scene changes.
        yield return new WaitForSeconds(1.1f);
        // The flag is static, so it stays off in the debriefing scene that loads next.
        PassengerPersonalizationManager.globalEnableHurt = false;
        SceneManager.LoadScene("EG_Debriefing_Mobile");
    }

    public virtual void BackInTime(EvacGameErrorManager.FatalErrorCause gameOverCause) {
		// Reinitialize the background audio track.
        audioSources = new ElevaidAudioSource[emergencyScenario.DynamicData.AudioTracks.Length];
        for (int i = 0; i < audioSources.Length; i++) {
            GameObject audioSourceGameObject = GameObject.Find(
				emergencyScenario.DynamicData.AudioTracks[i].Source.PlaceholderName);
            if (audioSourceGameObject) {
                audioSources[i] = audioSourceGameObject.GetComponent<ElevaidAudioSource>();
                // A new queue copied from the scenario's event list, so the track's events play
                // again from the first one.
                audioSources[i].audioEventQueue = new Queue<Schemas.AudioEventType>(emergencyScenario
                    .DynamicData.AudioTracks[i].AudioEvent);
            }
        }

        // Destroy the current water sources and ready the default one.
        for (int i = 0; i < waterSources.Length; i++) {
            // Unity's Destroy takes effect at the end of the frame, so the old sources can briefly
            // coexist with the new clones.
            Destroy(waterSources[i].gameObject);
        }
        if (emergencyScenario.DynamicData.AircraftTracks.WaterTrack != null) {
            waterSources = new WaterSource[emergencyScenario.DynamicData.AircraftTracks.WaterTrack.Length];
            for (int i = 0; i < waterSources.Length; i++) {
                // The template is looked up by the "Water_" prefix plus the kind name. Its clone
                // is parented to the template's grandparent, while smoke and fire clones go under
                // the template's parent.
                GameObject waterSourceTemplate = GameObject.Find("Water_" +
                    emergencyScenario.DynamicData.AircraftTracks.WaterTrack[i].WaterKind.ToString());
                GameObject waterSourceGameObject = Instantiate<GameObject>(waterSourceTemplate);
                waterSourceGameObject.transform.parent = waterSourceTemplate.transform.parent.parent;
                if (waterSourceGameObject) {
                    waterSources[i] = waterSourceGameObject.GetComponent<WaterSource>();
                    waterSources[i].kind = emergencyScenario.DynamicData.AircraftTracks.WaterTrack[i].WaterKind;
                    // Intensity starts at zero, and the current event is cleared so no event from
                    // before the rewind stays active.
                    waterSources[i].intensity = 0.0f;
                    waterSources[i].waterEventQueue = new Queue<Schemas.WaterEventType>(emergencyScenario
                        .DynamicData.AircraftTracks.WaterTrack[i].WaterEvent);
                    waterSources[i].currentWaterEvent = null;
                }
            }
        }
        else {
            // A scenario without a water track leaves an empty array, so the destroy loop does
            // nothing on the next rewind.
            waterSources = new WaterSource[0];
        }

        ThreatsManager.Reset();

        // Destroy the current smoke sources and ready the default one.
        for (int i = 0; i < smokeSources.Length; i++) {
            Destroy(smokeSources[i].gameObject);
        }
        if (emergencyScenario.DynamicData.AircraftTracks.SmokeTrack != null) {
            smokeSources = new SmokeSource[emergencyScenario.DynamicData.AircraftTracks.SmokeTrack.Length];
            for (int i = 0; i < smokeSources.Length; i++) {
                GameObject smokeSourceTemplate = GameObject.Find("Smoke_" +
                    emergencyScenario.DynamicData.AircraftTracks.SmokeTrack[i].SmokeKind.ToString());
                GameObject smokeSourceGameObject = Instantiate<GameObject>(smokeSourceTemplate);
                smokeSourceGameObject.transform.parent = smokeSourceTemplate.transform.parent;
                if (smokeSourceGameObject) {
                    smokeSources[i] = smokeSourceGameObject.GetComponent<SmokeSource>();
                    smokeSources[i].density = 0.0f;
                    smokeSources[i].smokeEventQueue = new Queue<Schemas.SmokeEventType>(emergencyScenario
                        .DynamicData.AircraftTracks.SmokeTrack[i].SmokeEvent);
                    smokeSources[i].currentSmokeEvent = null;
                }
            }
        }
        else {
            smokeSources = new SmokeSource[0];
        }

        // Destroy the current fire sources and ready the default ones.
        for (int i = 0; i < fireSources.Length; i++) {
            Destroy(fireSources[i].gameObject);
        }
        if (emergencyScenario.DynamicData.AircraftTracks.FireTrack != null) {
            fireSources = new FireSource[emergencyScenario.DynamicData.AircraftTracks.FireTrack.Length];
            for (int i = 0; i < fireSources.Length; i++) {
                // Every fire source is cloned from the same template whatever the track, unlike
                // water and smoke, which choose a template by kind.
                GameObject fireSourceTemplate = GameObject.Find("FireSourceTemplate");
                GameObject fireSourceGameObject = Instantiate<GameObject>(fireSourceTemplate);
                fireSourceGameObject.transform.parent = fireSourceTemplate.transform.parent;
                if (fireSourceGameObject) {
                    fireSources[i] = fireSourceGameObject.GetComponent<FireSource>();
                    fireSources[i].fireEventQueue = new Queue<Schemas.FireEventType>(emergencyScenario
                        .DynamicData.AircraftTracks.FireTrack[i].FireEvent);
                    fireSources[i].currentFireEvent = null;
                }
            }
        }
        else {
            fireSources = new FireSource[0];
        }

        // Reset all dynamic events.
        currentAltitudeEvent = 0;
        currentSpeedEvent = 0;
        currentFlightPhaseEvent = 0;
    }

    public override void StartSimulation() {
        // The clock speed of 1 set here is what Update tests (> 0) before it can end the scenario.
        BooleanCondition.ResetDictionaries();
        simulationClockSpeed = 1f;
        EvacGameUserControlsNew evacGameUserControls = userPassenger.GetComponent<EvacGameUserControlsNew>();
        evacGameUserControls.enabled = true;
    }
}
