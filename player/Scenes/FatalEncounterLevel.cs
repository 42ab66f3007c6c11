// Level 3, the ground collision of the B777 (EG03_AFatalEncounter): the cabin, the shared level parts with SMFor777Incursion
// and its scenario, and what that manager finds: the A320 that crashes outside and the B777's front section (Sez_A) that it
// hits, the parts hidden at the impact, the debris that falls on whoever opens 3L onto the wing, the call from the back and
// the luggage trap behind door 3, the blocks at the luggagers' row, the redirect colliders either side of door 4, the gear,
// the emergency lights, the cabin fires and smokes, the cabin sounds silenced outside and the respawn places.
// The manager's numbers are in the scene's coordinates, with door 4 at z -9 (its redirect zone runs from -12.3 to -5.6):
// the plane is moved there once built, and the scenario's sources (and the cabin effects they light) are placed in those
// coordinates, heights from the cabin floor.
using UnityEngine;

public static partial class Scenes
{
    static void FatalEncounterLevel()
    {
        var cabin = BuildCabin("B777");
        var level = EvacuationLevel<SMFor777Incursion>(cabin, "EvacGame_AFatalEncounter_777");
        var plane = cabin.plane;
        float w = cabin.halfWidth, left = cabin.aisles[0], right = cabin.aisles[1], door3 = cabin.doorZ[3], door4 = cabin.doorZ[4];
        var shift = new Vector3(0f, 0f, -9f - door4);
        var zones = Obj("LevelZones", plane).transform;

        // The fuselage's front section and the A320 that runs into it, both animated on "Crashed"; what the impact hides.
        var b777 = Obj("B777", Obj("B777Prefab", plane).transform).transform;
        At("Sez_A", b777, cabin.Floor(0f, cabin.front - 3f), 0f).gameObject.AddComponent<Animator>().runtimeAnimatorController = CrashController();
        var a320 = At("A320_Extern", cabin.terrain, new Vector3(w + 25f, 0f, cabin.front + 10f), -120f).gameObject;
        a320.AddComponent<Animator>().runtimeAnimatorController = CrashController();
        level.objectToHideAtImpact = new[] { Props(b777, cabin.Floor(0f, cabin.front - 3f), "Sez_A_Intact")[0].gameObject, Props(a320.transform, a320.transform.position, "A320_Intact")[0].gameObject };

        // Door 3L gives onto the wing, where the debris lies ("Scrap" drops it on whoever opens the door); inside it, where
        // the user gets up again.
        var scrapController = new AnimatorController("Scrap").Bool("Scrap", false);
        scrapController.State("Still", 1f, true); scrapController.State("Falling", 1.5f);
        scrapController.Transition("Still", "Falling").WhenBool("Scrap", true);
        scrapController.Transition("Falling", "Still").WhenBool("Scrap", false);
        level.scrap = Props(plane, cabin.Floor(-(w + 2f), door3), "Scrap")[0].gameObject;
        level.scrap.AddComponent<Animator>().runtimeAnimatorController = scrapController.Default("Still");
        At("InsideRespawnPlace", cabin.doors["3L"].transform, cabin.Floor(left, door3), 90f);

        // Across the cabin behind door 3: the call from the crew at door 4, then the luggage trap at the luggagers' rows;
        // in each aisle at row 30 a block (on the Exit layer, which stops the user) until that luggager holds the bag.
        Zone<CallToHeadCollider>("CallToBackCollider", zones, cabin.Floor(0f, door3 + 0.5f) + Vector3.up, new Vector3(2 * w, 2f, 0.6f));
        Zone<CallToHeadCollider>("LuggageTrapCollider", zones, cabin.Floor(0f, cabin.rowZ[28] + 0.3f) + Vector3.up, new Vector3(2 * w, 2f, 0.4f));
        foreach (var (name, x) in new[] { ("LuggagerLBlock", left), ("LuggagerRBlock", right) })
        {
            var block = Obj(name, zones);
            block.layer = LayerMask.NameToLayer("Exit");
            block.transform.position = cabin.Floor(x, cabin.rowZ[30] + 0.4f) + Vector3.up;
            block.AddComponent<BoxCollider>().size = new Vector3(0.5f, 2f, 0.2f);
        }
        // Going on past door 4 towards door 5, or back towards door 3 once at door 4: the crew call the user back.
        foreach (var (name, x, z) in new[] { ("Door4To5LCollider", left, door4 - 2.4f), ("Door4To5RCollider", right, door4 - 2.4f),
                                             ("Door4To3LCollider", left, door4 + 2.4f), ("Door4To3RCollider", right, door4 + 2.4f) })
            Zone<RedirectCollider>(name, zones, cabin.Floor(x, z) + Vector3.up, new Vector3(0.5f, 2f, 1.2f));

        // Gear, switched off after the impact; the emergency lights that come on then.
        Props(plane, new Vector3(0f, 0.5f, cabin.front - 5f), "NoseGear");
        Props(plane, new Vector3(0f, 0.5f, door3 - 3f), "Wheels");
        var lights = Obj("B777_Lights", plane);
        lights.AddComponent<EmergencyLightManager>();
        foreach (var t in Props(lights.transform, cabin.Floor(0f, door3), "FloorLightsL", "FloorLightsR", "ExitSigns")) t.gameObject.SetActive(false);

        // The cabin's fires and smokes, two by two from the front, where the scenario's fire and smoke sources spread.
        var effects = Obj("CabinEffects", plane).transform;
        for (int i = 1; i <= 16; i++) At("CabinFire" + i, effects, new Vector3(i % 2 == 0 ? 0.8f : -0.8f, 1f, 25f - (i - 1) / 2 * 2f), 0f).gameObject.AddComponent<Fire>();
        for (int i = 1; i <= 12; i++) At("CabinSmoke" + i, effects, new Vector3(i % 2 == 0 ? 0.8f : -0.8f, 1.5f, 24f - (i - 1) / 2 * 3.5f), 0f).gameObject.AddComponent<Smoke>();

        // The cabin's own sounds, which go quiet once the user is out.
        var inside = Obj("InsideSounds", plane).transform;
        foreach (var (name, z) in new[] { ("InsidePlaneSoundFront", cabin.doorZ[2]), ("InsidePlaneSoundMid", door3), ("InsidePlaneSoundBack", door4) })
            At(name, inside, cabin.Floor(0f, z) + Vector3.up * 2f, 0f).gameObject.AddComponent<AudioSource>();
        level.insideAudioSourcesParents = new[] { inside };

        // Where the user gets up again: in the aisle by the seat (after keeping the bag), beside door 4 outside (hurt there).
        At("AisleRespawnPlace", plane, cabin.Floor(left, cabin.rowZ[20]), 0f);
        At("ExternalRespawnPlaceL", cabin.terrain, new Vector3(-(w + 8f), 0f, door4 - 3f), -90f);
        At("ExternalRespawnPlaceR", cabin.terrain, new Vector3(w + 8f, 0f, door4 - 3f), 90f);

        // Door 4 to z -9, with the ground; the sources and effects in those coordinates.
        plane.position += shift;
        foreach (Transform t in cabin.terrain) t.position += shift;
        foreach (var name in new[] { "SmokeSources", "FireSources" }) plane.Find(name).localPosition = new Vector3(0f, CabinFloor, -shift.z);
        effects.localPosition = new Vector3(0f, CabinFloor, -shift.z);
    }
}
