// Level 1, the runway overrun of the B777 (EG01_Overrun_777): the cabin with doors 3L/3R giving onto the wings, the shared
// level parts with SMFor777OverrunEG5 and its scenario, and what that manager finds: the redirect colliders in front of
// door 3 and at 4R, the call to the head of the cabin, the blocker near 4R, the gear and engines swapped at the impact, the
// cabin fires and smokes, the emergency lights, the wings' edges, the cabin sounds silenced outside, the respawn places
// beside the wings, and the user's bag in the bin above C36.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void OverrunLevel()
    {
        var cabin = BuildCabin("B777", new CabinOptions { outsideRespawnPlaces = new[] { "3L", "3R" } });
        var level = EvacuationLevel<SMFor777OverrunEG5>(cabin, "EvacGame_Overrun_777");
        var plane = cabin.plane;
        float w = cabin.halfWidth, left = cabin.aisles[0], right = cabin.aisles[1], door3 = cabin.doorZ[3], door4 = cabin.doorZ[4];
        var zones = Obj("LevelZones", plane).transform;

        // Walking on from door 3 towards door 2, and the call heard on the way to door 3 from behind.
        Zone<RedirectCollider>("Door3To2LCollider", zones, cabin.Floor(left, door3 + 2.1f) + Vector3.up, new Vector3(0.5f, 2f, 2f));
        Zone<RedirectCollider>("Door3To2RCollider", zones, cabin.Floor(right, door3 + 2.1f) + Vector3.up, new Vector3(0.5f, 2f, 2f));
        Zone<CallToHeadCollider>("CallToHead", zones, cabin.Floor(0f, door3 - 2.5f) + Vector3.up, new Vector3(2 * w, 2f, 1f));
        // Door 4R is shut by the fire: the redirecting passenger stands in the right aisle before it, and a blocker keeps
        // the user off its side until the user is out.
        Zone<RedirectCollider>("RedirectCollider4R", zones, cabin.Floor(right, door4 + 2.5f) + Vector3.up, new Vector3(0.5f, 2f, 1f));
        var blocker = Obj("PlayerBlockerNear4RS", zones);
        blocker.layer = LayerMask.NameToLayer("PlayerBlocker");
        blocker.transform.position = cabin.Floor(w - 0.3f, door4) + Vector3.up;
        blocker.AddComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 2f);

        // The wings to walk on, their edges (falling off them is fatal) and the places beside the wings where a hurt user gets up again.
        WingSurfaces();
        level.wingColliders = WingEdges(zones, w, w + 1.5f, w + 3.5f);
        At("ExternalRespawnPlaceL", cabin.terrain, new Vector3(-(w + 9f), 0f, door3 - 3f), -90f);
        At("ExternalRespawnPlaceR", cabin.terrain, new Vector3(w + 9f, 0f, door3 - 3f), 90f);

        // Gear and engines, swapped for the wrecked engines after the impact; the emergency lights that come on then.
        Props(plane, new Vector3(0f, 0.5f, cabin.front - 5f), "NoseGear");
        Props(plane, new Vector3(0f, 0.5f, door3 - 3f), "Wheels", "RearGear_L", "RearGear_R");
        Props(plane, new Vector3(-(w + 5f), CabinFloor - 1.5f, door3 + 1f), "Engine_L", "AfterImpact_Engine_L");
        Props(plane, new Vector3(w + 5f, CabinFloor - 1.5f, door3 + 1f), "Engine_R", "AfterImpact_Engine_R");
        var lights = Obj("B777_Lights", plane);
        lights.AddComponent<EmergencyLightManager>();
        foreach (var t in Props(lights.transform, cabin.Floor(0f, door3), "FloorLightsL", "FloorLightsR", "ExitSigns")) t.gameObject.SetActive(false);

        // The cabin's fires and smokes, which the scenario's fire and smoke sources light as they spread (in the plane's
        // coordinates, as the scenario places its sources), two by two.
        var effects = Obj("CabinEffects", plane).transform;
        for (int i = 1; i <= 16; i++) At("CabinFire" + i, effects, new Vector3(i % 2 == 0 ? 0.8f : -0.8f, 1f, -12.5f + (i - 1) / 2 * 1.2f), 0f).gameObject.AddComponent<Fire>();
        for (int i = 1; i <= 12; i++) At("CabinSmoke" + i, effects, new Vector3(i % 2 == 0 ? 0.8f : -0.8f, 1.5f, -10f + (i - 1) / 2 * 1.2f), 0f).gameObject.AddComponent<Smoke>();

        // The cabin's own sounds, which go quiet once the user is out.
        var inside = Obj("InsideSounds", plane).transform;
        foreach (var (name, z) in new[] { ("InsidePlaneSoundFront", cabin.doorZ[2]), ("InsidePlaneSoundMid", door3), ("InsidePlaneSoundBack", door4) })
            At(name, inside, cabin.Floor(0f, z) + Vector3.up * 2f, 0f).gameObject.AddComponent<AudioSource>();
        level.insideAudioSourcesParents = new[] { inside };

        // The user's bag in the bin above C36, where it respawns after keeping it, and the aisle place it respawns at.
        float row = cabin.rowZ[36], bin = left - AisleHalf - SeatWidth / 2;
        var binDoor = At("OverHeadBin_RC 19", plane, cabin.Floor(bin, row) + Vector3.up * 2f, 0f);
        binDoor.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.4f, 0.8f);
        binDoor.localEulerAngles = new Vector3(270f, -90f, 0f);
        Props(binDoor, binDoor.position, "LuggageOnShelf");
        At("AisleRespawnPlace", plane, cabin.Floor(left, row), 0f);
    }
}
