// Level 4, the crash landing of the A320 (EG04_Survivor): the cabin with its oxygen masks and the four overwing exits
// (each with a place outside on the wing), the shared level parts with SMForA320Survivor and its scenario, and what that
// manager finds: the right engine's explosion, the masks' compartment doors, the broken windows, the fuselage section and
// engines that break at the impact, what the impact hides, the emergency lights, the aisle beside the exits that lets
// the clock run on, the wings' edges, the seat rows and masks it stops drawing once the user is out, the cabin's fires and
// smokes, the cabin sounds silenced outside, and the places where the user gets up again.
// The manager reads the user's place in the scene's coordinates (the aisle beside the second overwing exits at z 2-3.3,
// the way forward closed past z 5.9, the smoke behind z -5.5), so the plane, built as the others with row 1 near z 0, is
// moved forward to put row 11 at z 2.65; the scenario places its smokes and fires in the plane's own coordinates.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void SurvivorLevel()
    {
        var exits = new[] { "LeftOverwing1", "LeftOverwing2", "RightOverwing1", "RightOverwing2" };
        var cabin = BuildCabin("A320", new CabinOptions { outsideRespawnPlaces = exits, oxygenMasks = true });
        var level = EvacuationLevel<SMForA320Survivor>(cabin, "EvacGame_Survivor_A320");
        var plane = cabin.plane;
        float w = cabin.halfWidth, row10 = cabin.rowZ[10], row11 = cabin.rowZ[11];
        float wingFront = row10 + 1.5f, wingBack = row11 - 2f;   // the wings' edges, as BuildCabin lays them
        var zones = Obj("LevelZones", plane).transform;

        // The masks: the doors of their compartments, which swing open as they drop; each mask is drawn by its LOD group.
        foreach (var mask in cabin.masks) mask.gameObject.AddComponent<LODGroup>();
        level.omDoors = cabin.masks.Select(m => At("MaskDoor", m.transform, m.transform.position + Vector3.up * 0.1f, 0f)).ToArray();

        // The engines (in front of the wings) and the fuselage section that break at the impact; the right engine's
        // explosion at 20 s, which breaks the windows beside it; what the impact hides; the emergency lights.
        var engineL = Props(plane, new Vector3(-(w + 3.2f), CabinFloor - 1.5f, wingFront), "Engine_L")[0];
        var engineR = Props(plane, new Vector3(w + 3.2f, CabinFloor - 1.5f, wingFront), "Engine_R")[0];
        foreach (var t in Props(plane, cabin.Floor(0f, (row10 + cabin.front) / 2), "Sez_A").Append(engineL).Append(engineR))
            t.gameObject.AddComponent<Animator>().runtimeAnimatorController = CrashController();
        var explosion = At("EngineExplosion", engineR, engineR.position, 0f).gameObject;
        explosion.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/FireExplosion");
        At("ExplosionFire", explosion.transform, engineR.position, 0f).gameObject.AddComponent<Fire>();
        At("ExplosionSmoke", explosion.transform, engineR.position + Vector3.up, 0f).gameObject.AddComponent<Smoke>();
        level.explosionManager = explosion.AddComponent<ExplosionManager>();
        for (int i = 1; i <= 2; i++) Props(plane, cabin.Floor(w, cabin.rowZ[10 + i]) + Vector3.up * 1.2f, "BrokenWindow" + i)[0].GetComponent<MeshRenderer>().enabled = false;
        level.objectToHideAtImpact = Props(plane, cabin.Floor(0f, cabin.rowZ[5]) + Vector3.up * 2f, "CabinDividerCurtain", "ServiceTrolley").Select(t => t.gameObject).ToArray();
        var lights = Obj("A320_Lights", plane);
        lights.AddComponent<EmergencyLightManager>();
        foreach (var t in Props(lights.transform, cabin.Floor(0f, row11), "FloorLights", "ExitSigns")) t.gameObject.SetActive(false);

        // The aisle beside the overwing exits: once the user is there, the clock runs on.
        Zone<CallToHeadCollider>("NearWingsCTHCollider", zones, cabin.Floor(0f, (row10 + row11) / 2) + Vector3.up, new Vector3(2 * AisleHalf, 2f, row10 - row11 + 1.2f));

        // The wings to walk on and their edges (falling off them is fatal); where a user who fell gets up again, on the left
        // wing facing its slide; and the engines' surroundings, unsafe on the ground.
        WingSurfaces();
        level.wingColliders = WingEdges(zones, w);
        At("WingRespawnPlace", plane, cabin.Floor(-(w + 1.2f), row11 - 0.8f), 180f);
        At("ExternalRespawnPlace", cabin.terrain, new Vector3(-(w + 8f), 0f, wingBack + 0.5f), -90f);
        foreach (var s in new[] { -1f, 1f })
        {
            var area = GameObject.Find(s < 0 ? "EngineAreaLeft" : "EngineAreaRight");
            area.transform.position = new Vector3(s * (w + 3.2f), 1.5f, wingFront);
            area.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 4f);
        }

        // The seat rows whose drawing the manager stops once the user is out, by side.
        foreach (var (side, x) in new[] { ("Left", -1f), ("Right", 1f) })
        {
            var rows = Obj(side, plane).transform;
            for (int r = 8; r <= 27; r++) At("A320_Seats_" + r.ToString("00"), rows, cabin.Floor(x, cabin.rowZ[r]), 0f).gameObject.AddComponent<LODGroup>();
        }

        // The cabin's smokes in the front rows, and the fires on the right wing behind its exits, which the scenario's
        // sources light as they spread.
        var effects = Obj("CabinEffects", plane).transform;
        for (int i = 1; i <= 16; i++) At("CabinFire" + i, effects, new Vector3(w + 0.5f + (i - 1) % 4, CabinFloor, row10 + 1f - (i - 1) / 4 * 0.8f), 0f).gameObject.AddComponent<Fire>();
        for (int i = 1; i <= 12; i++) At("CabinSmoke" + i, effects, cabin.Floor(i % 2 == 0 ? 0.8f : -0.8f, -1f - (i - 1) / 2 * 1.2f) + Vector3.up * 1.5f, 0f).gameObject.AddComponent<Smoke>();

        // The cabin's own sounds, which go quiet once the user is out.
        var inside = Obj("InsideSounds", plane).transform;
        foreach (var (name, z) in new[] { ("InsidePlaneSoundFront", cabin.rowZ[3]), ("InsidePlaneSoundMid", row11), ("InsidePlaneSoundBack", cabin.rowZ[24]) })
            At(name, inside, cabin.Floor(0f, z) + Vector3.up * 2f, 0f).gameObject.AddComponent<AudioSource>();
        level.insideAudioSourcesParents = new[] { inside };
        At("AisleRespawnPlace", plane, cabin.Floor(0f, cabin.rowZ[12]), 0f);

        // Row 11 to z 2.65, with what stands on the ground beside the plane.
        var forward = Vector3.forward * (2.65f - row11);
        plane.position += forward;
        foreach (Transform t in cabin.terrain) t.position += forward;
    }
}
