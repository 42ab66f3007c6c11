// Level 2, the unplanned ditching of the A320 (EG02_UnplannedDitching_A320): the cabin with slide-rafts at doors 1L/1R
// (floating on the sea beside the door), the shared level parts with SMForA320UnplannedDitchingEG6bis and its scenario, and
// what that manager finds: the engine explosion, the wings' areas near the overwing exits, the call to the head of the cabin,
// the redirect at 2R, the water that comes in at the rear doors (WaterEffectManager with Water, FakeFoam_Start/End) and
// drowns the user (DrownEffect on Water), the emergency lights, the seat rows of each side, and the respawn places.
using UnityEngine;

public static partial class Scenes
{
    const float RaftHeight = 0.75f;   // the rafts float this high above the sea (y 0): Slide tilts a slide by its drop to the terrain less 0.75 m, so they stay level

    static void DitchingLevel()
    {
        var cabin = BuildCabin("A320", new CabinOptions { rafts = true, wingSafePlaces = new[] { "LeftOverwing1", "LeftOverwing2", "RightOverwing1", "RightOverwing2" } });
        var level = EvacuationLevel<SMForA320UnplannedDitchingEG6bis>(cabin, "EvacGame_UnplannedDitching_A320");
        var plane = cabin.plane;
        float w = cabin.halfWidth, door2 = cabin.doorZ[2], wingFront = cabin.rowZ[10] + 1f, wingBack = cabin.rowZ[11] - 1f;
        var zones = Obj("LevelZones", plane).transform;

        // The slide-rafts of 1L/1R on the water, and the place on the raft where a user who slipped into the sea gets back on.
        foreach (var name in new[] { "1L", "1R" })
        {
            float sign = name.EndsWith("L") ? -1f : 1f;
            cabin.slides[name].slideGameObject.transform.localPosition = new Vector3(0f, RaftHeight - CabinFloor, 0f);
            At("OutsideRespawnPlace", cabin.doors[name].transform, new Vector3(sign * (w + 1.2f), RaftHeight, 0f), sign * 90f);
        }
        // Door 2R is under the water line: who opens it drowns and is put back inside.
        At("InsideRespawnPlace", cabin.doors["2R"].transform, cabin.Floor(0f, door2 + 0.5f), 0f);

        // The engine explosion in flight: its blast and the fire and smoke on the right engine.
        var explosion = At("EngineExplosion", plane, new Vector3(w + 5f, CabinFloor - 1.5f, (wingFront + wingBack) / 2), 0f);
        explosion.gameObject.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Sounds/FireExplosion");
        Props(explosion, explosion.position, "EngineFire", "EngineSmoke");
        level.explosionManager = explosion.gameObject.AddComponent<ExplosionManager>();

        // The wings' areas near the overwing exits; the call to the head of the cabin, in front of the wing; the redirecting
        // passenger's place before 2R (a solid capsule, a trigger once the water comes in), facing the front.
        foreach (var sign in new[] { -1f, 1f })
        {
            var near = At(sign < 0 ? "LeftWingCloseToDoor" : "RightWingCloseToDoor", zones, cabin.Floor(sign * (w + 2f), (wingFront + wingBack) / 2) + Vector3.up, 0f).gameObject.AddComponent<BoxCollider>();
            near.isTrigger = true; near.size = new Vector3(4f, 4f, wingFront - wingBack);
        }
        Zone<CallToHeadCollider>("CallToHead", zones, cabin.Floor(0f, cabin.rowZ[9]) + Vector3.up, new Vector3(2 * w, 2f, 1f));
        var redirect = At("RedirectCollider2R", zones, cabin.Floor(0.9f, door2 + 0.4f) + Vector3.up, 0f);
        var capsule = redirect.gameObject.AddComponent<CapsuleCollider>();
        capsule.radius = 0.8f; capsule.height = 2f;
        redirect.gameObject.AddComponent<RedirectCollider>();
        At("RPlaceholder", redirect, redirect.position, 0f);

        // The sea, moving with the terrain (its surface at the terrain's height), meets the belly at the touchdown and sets
        // the water coming in at the rear (WaterEffectManager); Water is the water in the cabin, under the floor until the
        // user drowns; the foam runs forward from the rear doors.
        var surface = Obj("Sea", cabin.terrain);
        var seaBox = surface.AddComponent<BoxCollider>();
        seaBox.isTrigger = true; seaBox.center = new Vector3(0f, -0.05f, 0f); seaBox.size = new Vector3(400f, 0.1f, 2000f);
        surface.AddComponent<Rigidbody>().isKinematic = true;
        var sea = Zone<WaterEffectManager>("WaterEffectManager", plane, new Vector3(0f, 0.4f, (cabin.front + cabin.back) / 2), new Vector3(2 * w, 1.2f, cabin.front - cabin.back));
        var inflow = At("WaterInflow", sea.transform, cabin.Floor(0f, door2), 0f).gameObject.AddComponent<WaterSource>();
        inflow.intensity = 1f;
        var water = At("Water", plane, cabin.Floor(0f, (cabin.front + cabin.back) / 2) + Vector3.down * 0.3f, 0f);
        water.gameObject.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(2 * w, 0.01f, cabin.front - cabin.back));
        water.gameObject.AddComponent<DrownEffect>();
        Props(plane, cabin.Floor(0f, door2), "FakeFoam_Start");
        Props(plane, cabin.Floor(0f, cabin.rowZ[20]), "FakeFoam_End");

        // The emergency lights that come on at the impact; each side's seat rows (A320_Seats_01...), whose detail the manager
        // lowers once the user is out; the aisle place where a user who kept the bag gets up again.
        var lights = Obj("A320_Lights", plane);
        lights.AddComponent<EmergencyLightManager>();
        foreach (var t in Props(lights.transform, cabin.Floor(0f, door2), "FloorLights", "ExitSigns")) t.gameObject.SetActive(false);
        foreach (var side in new[] { "Left", "Right" })
        {
            var rows = Obj(side, plane).transform;
            foreach (var row in cabin.rowZ)
                At("A320_Seats_" + row.Key.ToString("00"), rows, cabin.Floor(side == "Left" ? -1f : 1f, row.Value), 0f).gameObject.AddComponent<LODGroup>();
        }
        At("AisleRespawnPlace", plane, cabin.Floor(0f, cabin.rowZ[16]), 0f);
    }
}
