/*
 * Fades in the WaterEffectManager object's child water effects, raises the water surface and moves
 * the foam once activated, but only while the simulation's evacuation is on water. Start records
 * each child WaterSource's configured intensity and zeroes it. Play, also called on any trigger
 * entry, starts a fader lasting timeToMax seconds. Update then lerps each intensity from 0 toward
 * its recorded value.
 */
using UnityEngine;


public class WaterEffectManager : MonoBehaviour {
    public WaterSource[] effects;
    private float[] startIntensities;
    public bool activated = false;

    private Transform waterLink;
    private Transform foamStart, foamEnd;

    private Vector3 waterStartPosition;
    private Vector3 foamStartPosition;

    public float upValue = 0.1f;
    public float timeToMax = 10f;

    Utility.Fader effectFader = new Utility.Fader(4f);

    void Start() {
        effects = GetComponentsInChildren<WaterSource>();
        startIntensities = new float[effects.Length];
        for (int i = 0; i < startIntensities.Length; i++) {
            startIntensities[i] = effects[i].intensity;
            effects[i].intensity = 0f;
        }
    }

    void Update() {
        // The cast requires the running manager to be a SimulationManagerForEvacGame, otherwise it
        // throws InvalidCastException.
        if (((SimulationManagerForEvacGame)SimulationManager.simulationManagerInstance).evacuationIsOnWater) {
            // The first frame on water only looks up the objects, and effects begin a frame later.
            // If "Water" is missing, the lookup repeats every frame.
            if(waterLink == null) {
                GameObject waterObject = GameObject.Find("Water");
                foamStart = GameObject.Find("FakeFoam_Start").GetComponent<Transform>();
                foamEnd = GameObject.Find("FakeFoam_End").GetComponent<Transform>();
                if (waterObject) {
                    waterLink = waterObject.transform;
                    waterStartPosition = waterLink.localPosition;
                    foamStartPosition = foamStart.position;
                }
            }
            else if (activated) {
                for (int i = 0; i < startIntensities.Length; i++) {
                    effects[i].intensity = Mathf.Lerp(0f, startIntensities[i], effectFader.GetValue());
                }
                if (!DrownEffect.instance.activated) {
                    // The surface rises by up to upValue (0.1 units by default) along the fader's
                    // cosine curve. It stays frozen while DrownEffect is active.
                    waterLink.localPosition = waterStartPosition + Vector3.up * effectFader.GetCosValue() * upValue;
                    foamStart.position = Vector3.Lerp(foamStartPosition, foamEnd.position, effectFader.GetCosValue());
                }
            }
        }
    }

    public void Play() {
        if (activated) { return; }
        activated = true;
        // Replaces the default 4-second fader, so the fade-up lasts timeToMax seconds (10 by
        // default).
        effectFader = new Utility.Fader(timeToMax);
        effectFader.StartFadeUp(1);
    }

    public void Stop() {
        if (!activated) { return; }
        // Only clears the flag: intensities, water height and foam stay where they were.
        activated = false;
    }

    void OnTriggerEnter() {
        Play();
    }
}
