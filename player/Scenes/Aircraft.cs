// Shared scene parts for aircraft cabins, for the desktop scene and the level scenes: a cabin for "A320" or "B777" built from
// its seat map XML (read with the game's own SeatMapType), with what SimulationManager, Airplane, Person and the behaviours look
// up, under the names they use: seats, aisles, doors and slides, the wings, the terrain with its safe places, the characters'
// templates, the user, the behaviour manager, the audio sources and the smoke, fire and water templates.
// The plane faces +z (row 1 in front, left is -x), its cabin floor CabinFloor metres above the runway.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Schemas;
using UnityEngine;
using UnityEngine.StandIn;

public static partial class Scenes
{
    public const float CabinFloor = 2.5f;
    const float SeatWidth = 0.5f, AisleHalf = 0.25f;

    // What a level adds to the cabin.
    public class CabinOptions
    {
        public bool rafts;                                  // slides carry raft seats "Seats/01A"... (ditching)
        public string[] outsideRespawnPlaces = { };         // exits given an OutsideRespawnPlace child, outside the door
        public string[] wingSafePlaces = { };               // overwing exits given a SafePlace child, out on the wing
        public bool oxygenMasks;                            // an OxygenMask above each seat, listed in Cabin.masks
    }

    // What BuildCabin made, for the scene to wire into its SimulationManager and cameras.
    public class Cabin
    {
        public string model;
        public SeatMapType seatMap;
        public float halfWidth;
        public float[] aisles;                              // x of each aisle's centre line
        public Transform plane, seats, terrain, characters, user, userCamera;
        public GameObject[] passengerModels, crewModels;
        public float[] passengerFrequencies;                // percent, parallel to passengerModels
        public readonly Dictionary<int, float> rowZ = new Dictionary<int, float>();
        public readonly Dictionary<int, float> doorZ = new Dictionary<int, float>();   // door pair number -> z
        public readonly Dictionary<string, Door> doors = new Dictionary<string, Door>();
        public readonly Dictionary<string, Slide> slides = new Dictionary<string, Slide>();
        public readonly List<OxygenMask> masks = new List<OxygenMask>();
        public float front, back;                           // z of the cabin's ends
        public Vector3 Floor(float x, float z) { return new Vector3(x, CabinFloor, z); }
    }

    // Door pairs by the row they follow (0: in front of row 1), the door pair over the wing, half the cabin width, the aisles.
    static readonly Dictionary<string, (int[] doorsAfter, int wingDoor, float halfWidth, float[] aisles)> cabinLayouts =
        new Dictionary<string, (int[], int, float, float[])>
        {
            { "A320", (new[] { 0, 27 }, 0, 1.85f, new[] { 0f }) },
            { "B777", (new[] { 0, 7, 27, 41, 50 }, 3, 2.95f, new[] { -1.185f, 1.185f }) },
        };

    public static Cabin BuildCabin(string model, CabinOptions options = null)
    {
        options = options ?? new CabinOptions();
        var layout = cabinLayouts[model];
        var cabin = new Cabin { model = model, halfWidth = layout.halfWidth, aisles = layout.aisles };
        var text = (TextAsset)Resources.Load("XML/SeatMaps/" + model);
        using (var reader = new StringReader(text.text)) cabin.seatMap = (SeatMapType)new XmlSerializer(typeof(SeatMapType)).Deserialize(reader);
        var exits = cabin.seatMap.OverwingExits ?? new OverwingExitType[0];

        var plane = cabin.plane = Obj("PlaneAndPlaceholders").transform;
        // Rows front to back, 1 m apart in business and 0.8 m in economy, more in front of an exit row; a door pair takes 2.4 m.
        var sets = cabin.seatMap.SeatRowSets.SelectMany(s => Enumerable.Range(s.FromRow, s.ToRow - s.FromRow + 1).Select(r => (row: r, set: s))).OrderBy(x => x.row).ToList();
        cabin.doorZ[1] = cabin.front = 0f;
        float z = 0f;
        int door = 1;
        for (int i = 0; i < sets.Count; i++)
        {
            int r = sets[i].row;
            if (i == 0) z = -1.6f;
            else if (door < layout.doorsAfter.Length && layout.doorsAfter[door] == sets[i - 1].row) { cabin.doorZ[++door] = z - 1.2f; z -= 2.4f; }
            else z -= sets[i].set.SeatClass == SeatClassType.Business ? 1f : 0.8f;
            if (exits.Any(e => e.Row == r)) z -= 0.25f;
            cabin.rowZ[r] = z;
        }
        if (door < layout.doorsAfter.Length) cabin.doorZ[++door] = z - 1.6f;
        cabin.back = cabin.doorZ[door];

        var body = Obj("Cabin", plane);
        body.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0f, CabinFloor + 1.1f, (cabin.front + cabin.back) / 2), new Vector3(2 * cabin.halfWidth, 2.2f, cabin.front - cabin.back + 3f));
        // A solid floor just under the feet, for whoever walks under physics (the active user).
        var floor = Obj("CabinFloor", body.transform).AddComponent<BoxCollider>();
        floor.center = new Vector3(0f, CabinFloor - 0.07f, (cabin.front + cabin.back) / 2);
        floor.size = new Vector3(2 * cabin.halfWidth, 0.1f, cabin.front - cabin.back + 3f);
        Place(Obj("AircraftFront", plane), new Vector3(0f, CabinFloor, cabin.front + 10f), 0f);

        BuildSeats(cabin, options);
        BuildAisles(cabin, exits);
        var exitsRoot = Obj("Exits", plane).transform;
        foreach (var pair in cabin.doorZ)
            foreach (var side in new[] { "L", "R" })
                BuildDoor(cabin, exitsRoot, pair.Key + side, side == "L" ? -1f : 1f, pair.Value, pair.Key == layout.wingDoor, pair.Key == 1 ? 1f : -1f, options);
        BuildWings(cabin, exits, exitsRoot, options, layout.wingDoor);
        BuildWalls(cabin, body.transform);

        var step = Obj("StepCube", plane);
        step.layer = LayerMask.NameToLayer("PlayerBlocker");
        step.transform.position = new Vector3(0f, -20f, 0f);
        var stepBox = step.AddComponent<BoxCollider>();
        stepBox.isTrigger = true; stepBox.size = new Vector3(0.4f, 0.4f, 0.4f);
        foreach (var audio in new[] { "EngineAudioSource", "CabinAudioSource" })
        {
            var a = Obj(audio, plane);
            Place(a, new Vector3(0f, CabinFloor + 1.5f, audio.StartsWith("Engine") ? cabin.rowZ[sets[sets.Count / 2].row] : (cabin.front + cabin.back) / 2), 0f);
            a.AddComponent<AudioSource>();
            a.AddComponent<ElevaidAudioSource>();
        }
        var smoke = Obj("SmokeSources", plane).transform;
        foreach (var kind in new[] { "Cabin", "Engine" }) Source<SmokeSource>("Smoke_" + kind, smoke);
        Source<FireSource>("FireSourceTemplate", Obj("FireSources", plane).transform);

        BuildTerrain(cabin);
        BuildCharacters(cabin);
        Obj("BehaviorManager").AddComponent<BehaviorManager>();
        Obj("RuntimeEvents").AddComponent<RuntimeEventPrinter>();
        return cabin;
    }

    static void Place(GameObject go, Vector3 position, float yaw) { go.transform.position = position; go.transform.rotation = Quaternion.Euler(0f, yaw, 0f); }
    static Transform At(string name, Transform parent, Vector3 position, float yaw) { var go = Obj(name, parent); Place(go, position, yaw); return go.transform; }

    static T Source<T>(string name, Transform parent) where T : Component
    {
        var go = Obj(name, parent);
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<MeshRenderer>();
        return go.AddComponent<T>();
    }

    // Seats named column (or placeholder prefix) plus two-digit row, 0.5 m wide, blocks beside the aisles; the passengers sit on them.
    static void BuildSeats(Cabin cabin, CabinOptions options)
    {
        var seats = cabin.seats = Obj("Seats", cabin.plane).transform;
        var bins = Obj("OverheadBins", cabin.plane).transform;
        float left = cabin.aisles[0], right = cabin.aisles[cabin.aisles.Length - 1];
        foreach (var set in cabin.seatMap.SeatRowSets)
        {
            var conf = set.SeatRowConfiguration;
            var blocks = new[] { conf.LeftSeatBlock ?? new SeatIdentifiersType[0], conf.CentralSeatBlock ?? new SeatIdentifiersType[0], conf.RightSeatBlock ?? new SeatIdentifiersType[0] };
            for (int row = set.FromRow; row <= set.ToRow; row++)
                for (int b = 0; b < 3; b++)
                    for (int i = 0; i < blocks[b].Length; i++)
                    {
                        int n = blocks[b].Length;
                        float x = b == 0 ? left - AisleHalf - SeatWidth / 2 - (n - 1 - i) * SeatWidth
                                : b == 2 ? right + AisleHalf + SeatWidth / 2 + i * SeatWidth
                                : n == 1 ? 0f : left + AisleHalf + SeatWidth / 2 + i * (right - left - 2 * AisleHalf - SeatWidth) / (n - 1);
                        var id = blocks[b][i];
                        var seat = Obj((id.PlaceHolderPrefix ?? id.SeatColumn.ToString()) + row.ToString("00"), seats);
                        Place(seat, cabin.Floor(x, cabin.rowZ[row]), 0f);
                        seat.AddComponent<LODGroup>();
                        if (options.oxygenMasks) cabin.masks.Add(Mask(seat.transform));
                        // A bin above each aisle seat, where TakeLuggage looks up from it; named after the seat, so that the
                        // bins a level names itself (and its one "LuggageOnShelf") stay unique.
                        if (b != 1 && i == (b == 0 ? n - 1 : 0) || b == 1 && (i == 0 || i == n - 1))
                            Bin(bins, "OverheadBin_" + seat.name, cabin.Floor(x, cabin.rowZ[row]));
                    }
        }
    }

    static void Bin(Transform bins, string name, Vector3 seat)
    {
        var bin = At(name, bins, seat + Vector3.up * 1.9f, 0f);
        var box = bin.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(0.5f, 0.3f, 0.6f);
        Obj("Bag", bin).AddComponent<MeshRenderer>();
    }

    static OxygenMask Mask(Transform seat)
    {
        var go = Obj("OxygenMaskPanel", seat);
        go.transform.localPosition = new Vector3(0f, 2.0f, 0.3f);
        go.AddComponent<Animator>().runtimeAnimatorController = OxygenMaskController();
        Obj("Top", Obj("Mask", Obj("OxygenMask", go.transform).transform).transform);
        return go.AddComponent<OxygenMask>();
    }

    // Trigger volumes that Person finds itself in: a full-width cross aisle at each door pair, the aisles between them.
    static void BuildAisles(Cabin cabin, OverwingExitType[] exits)
    {
        var root = Obj("Aisles", cabin.plane).transform;
        var doors = cabin.doorZ.OrderBy(d => d.Key).ToList();
        foreach (var d in doors)
            AisleVolume(root, "Doors" + d.Key, Aisle.AislePosition.FullWidth, 0f, 2 * cabin.halfWidth, d.Key == 1 ? d.Value + 1.5f : d.Value + 1.1f, d.Value - 1.1f);
        for (int i = 0; i + 1 < doors.Count; i++)
        {
            float from = doors[i].Value - 1.1f, to = doors[i + 1].Value + 1.1f;
            if (cabin.aisles.Length == 1)
            {
                var wing = exits.Where(e => cabin.rowZ.ContainsKey(e.Row)).Select(e => cabin.rowZ[e.Row]).ToList();
                if (wing.Count == 0) { AisleVolume(root, "WingsTo1", Aisle.AislePosition.Center, cabin.aisles[0], 2 * AisleHalf, from, to); continue; }
                float wingFront = wing.Max() + 0.6f, wingBack = wing.Min() - 0.6f;
                AisleVolume(root, "WingsTo1", Aisle.AislePosition.Center, cabin.aisles[0], 2 * AisleHalf, from, wingFront);
                AisleVolume(root, "WingDoors", Aisle.AislePosition.Center, cabin.aisles[0], 2 * AisleHalf, wingFront, wingBack);
                AisleVolume(root, "WingsTo2", Aisle.AislePosition.Center, cabin.aisles[0], 2 * AisleHalf, wingBack, to);
            }
            else
                for (int a = 0; a < cabin.aisles.Length; a++)
                {
                    string name = "From" + doors[i].Key + "To" + doors[i + 1].Key + (a == 0 ? "L" : "R");
                    AisleVolume(root, name, a == 0 ? Aisle.AislePosition.Left : Aisle.AislePosition.Right, cabin.aisles[a], 2 * AisleHalf, from, to);
                }
        }
    }

    static void AisleVolume(Transform root, string name, Aisle.AislePosition position, float x, float width, float zFront, float zBack)
    {
        var go = At(name, root, new Vector3(x, CabinFloor + 1.1f, (zFront + zBack) / 2), 0f).gameObject;
        go.layer = LayerMask.NameToLayer("AudioZones");
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(width, 2.2f, zFront - zBack);
        go.AddComponent<AudioSource>();
        var aisle = go.AddComponent<Aisle>();
        aisle.aislePosition = position;
        System.Enum.TryParse(name, out aisle.aisleName);
    }

    // A floor-level door in the fuselage side (sign -1 left, +1 right), facing out, with its model and animator, the places
    // the behaviours go to, and its slide. along: +1 puts the crew's places in front of the door, -1 behind it.
    static void BuildDoor(Cabin cabin, Transform root, string name, float sign, float z, bool onWings, float along, CabinOptions options)
    {
        float w = cabin.halfWidth;
        var go = At(name, root, cabin.Floor(sign * w, z), sign * 90f).gameObject;
        go.AddComponent<AudioSource>();
        var door = go.AddComponent<Door>();
        door.doorModel = DoorModel("DoorModel", go.transform, new Vector3(0.1f, 1.9f, 0.9f));
        door.isFloorLevel = true;
        door.isOnWings = onWings;
        door.handTarget = At("HandTarget", go.transform, cabin.Floor(sign * (w - 0.1f), z + along * 0.35f) + Vector3.up * 1.1f, sign * 90f);
        At("AislePlace", go.transform, cabin.Floor(sign * (w - 0.65f), z), sign * 90f);
        var crewPlace = At("CrewPlace", go.transform, cabin.Floor(sign * (w - 0.35f), z + along * 0.9f), -sign * 90f);
        At("CrewHandle", crewPlace, cabin.Floor(sign * (w - 0.1f), z + along * 0.55f) + Vector3.up * 1.2f, -sign * 90f);
        At("JumpSeat" + name, cabin.plane, cabin.Floor(sign * (w - 0.4f), z + along * 0.9f), along > 0 ? 180f : 0f);
        if (onWings) At("SlidePlace", go.transform, cabin.Floor(sign * (w + 2.5f), z - 2f), sign * 90f);
        if (options.outsideRespawnPlaces.Contains(name)) At("OutsideRespawnPlace", go.transform, onWings ? cabin.Floor(sign * (w + 1f), z) : new Vector3(sign * (w + 5f), 0f, z), sign * 90f);
        if (options.wingSafePlaces.Contains(name)) At("SafePlace", go.transform, cabin.Floor(sign * (w + 4f), z - 1f), sign * 90f);
        var slide = go.AddComponent<Slide>();
        slide.slideGameObject = SlideModel(cabin.model + "_SlideRaft", go.transform, 4.5f, options.rafts);
        cabin.doors[name] = door;
        cabin.slides[name] = slide;
    }

    static GameObject DoorModel(string name, Transform door, Vector3 size)
    {
        var model = Obj(name, door);
        model.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0f, size.y / 2, 0f), size);
        model.AddComponent<Animator>().runtimeAnimatorController = DoorController();
        return model;
    }

    // The slide, at the sill and pointing the way its parent faces: unfolds by its animator, then tilts down to the terrain.
    static GameObject SlideModel(string name, Transform parent, float length, bool rafts)
    {
        var slide = Obj(name, parent);
        slide.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0f, 0f, length / 2), new Vector3(1.5f, 0.1f, length));
        slide.AddComponent<Animator>().runtimeAnimatorController = SlideController();
        var collider = Obj("SlideCollider", slide.transform);
        var box = collider.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 0f, length / 2); box.size = new Vector3(1.5f, 0.1f, length);
        collider.SetActive(false);
        if (rafts)
        {
            var seats = Obj("Seats", slide.transform).transform;
            for (int row = 1; row <= 3; row++)   // rows 1.2 m apart from the door out, so the far one is more than 2 m from the first
                for (int col = 0; col < 3; col++)
                {
                    var seat = Obj(row.ToString("00") + (char)('A' + col), seats);
                    seat.transform.localPosition = new Vector3(-0.5f + 0.5f * col, 0f, 1.2f * row);
                    var seatBox = seat.AddComponent<BoxCollider>();
                    seatBox.isTrigger = true; seatBox.center = new Vector3(0f, 0.5f, 0f); seatBox.size = new Vector3(0.45f, 1f, 0.45f);
                }
        }
        return slide;
    }

    // The cabin's sides and ends beside the floor, solid on the Default layer; at each exit a leaf (DoorLeaf).
    static void BuildWalls(Cabin cabin, Transform body)
    {
        var walls = Obj("Walls", body).transform;
        float w = cabin.halfWidth + 0.05f, front = cabin.front + 1.5f, back = cabin.back - 1.5f;
        foreach (var sign in new[] { -1f, 1f })
        {
            float from = front;
            foreach (var door in cabin.doors.Values.Where(d => d.transform.position.x * sign > 0f).OrderByDescending(d => d.transform.position.z))
            {
                float z = door.transform.position.z, half = door.isFloorLevel ? 0.5f : 0.4f;
                Wall(walls, "Side", new Vector3(sign * w, 0f, from), new Vector3(sign * w, 0f, z + half));
                Wall(walls, "Leaf" + door.name, new Vector3(sign * w, 0f, z + half), new Vector3(sign * w, 0f, z - half)).gameObject.AddComponent<DoorLeaf>().door = door;
                from = z - half;
            }
            Wall(walls, "Side", new Vector3(sign * w, 0f, from), new Vector3(sign * w, 0f, back));
        }
        Wall(walls, "Front", new Vector3(-w, 0f, front), new Vector3(w, 0f, front));
        Wall(walls, "Back", new Vector3(-w, 0f, back), new Vector3(w, 0f, back));
    }

    // A wall 0.1 m thick and 2.2 m high on the cabin floor along the line from a to b.
    static BoxCollider Wall(Transform walls, string name, Vector3 a, Vector3 b)
    {
        var go = Obj(name, walls);
        go.transform.position = (a + b) / 2 + Vector3.up * (CabinFloor + 1.1f);
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(Mathf.Max(0.1f, Mathf.Abs(b.x - a.x)), 2.2f, Mathf.Max(0.1f, Mathf.Abs(b.z - a.z)));
        return box;
    }

    // The overwing exits the seat map names (a hatch beside their row, its aisle place and the wing slide's top), the wings
    // and one wing slide a side, named as BooleanCondition maps "LeftOverwingN" to "LeftOverwingSlide".
    static void BuildWings(Cabin cabin, OverwingExitType[] exits, Transform root, CabinOptions options, int wingDoor)
    {
        float w = cabin.halfWidth;
        var rows = exits.Where(e => cabin.rowZ.ContainsKey(e.Row)).Select(e => cabin.rowZ[e.Row]).ToList();
        float wingFront = rows.Count > 0 ? rows.Max() + 1.5f : cabin.doorZ[wingDoor] + 2f;
        float trailing = rows.Count > 0 ? rows.Min() - 2f : cabin.doorZ[wingDoor] - 2f;
        foreach (var side in new[] { "Left", "Right" })
        {
            float sign = side == "Left" ? -1f : 1f;
            var wing = Obj(side + "Wing", cabin.plane);
            wing.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(sign * (w + 6f), CabinFloor - 0.1f, (wingFront + trailing) / 2), new Vector3(12f, 0.2f, wingFront - trailing));
            var slidePlace = cabin.Floor(sign * (w + 1.6f), trailing + 0.5f);
            foreach (var e in exits.Where(x => (x.SeatColumnBlock == SeatColumnBlockType.Left) == (sign < 0)))
            {
                float z = cabin.rowZ[e.Row];
                var go = At(e.Name, root, cabin.Floor(sign * w, z), sign * 90f).gameObject;
                go.AddComponent<AudioSource>();
                var door = go.AddComponent<Door>();
                door.doorModel = DoorModel("Hatch", go.transform, new Vector3(0.1f, 1f, 0.6f));
                door.doorModel.transform.localPosition = new Vector3(0f, 0.5f, 0f);
                door.isOnWings = true;
                door.handTarget = At("HandTarget", go.transform, cabin.Floor(sign * (w - 0.1f), z) + Vector3.up * 1.2f, sign * 90f);
                At("AislePlace", go.transform, cabin.Floor(sign < 0 ? cabin.aisles[0] : cabin.aisles[cabin.aisles.Length - 1], z), 0f);
                At("SlidePlace", go.transform, slidePlace, sign * 90f);
                if (options.wingSafePlaces.Contains(e.Name)) At("SafePlace", go.transform, cabin.Floor(sign * (w + 4f), z - 1f), sign * 90f);
                if (options.outsideRespawnPlaces.Contains(e.Name)) At("OutsideRespawnPlace", go.transform, cabin.Floor(sign * (w + 1f), z), sign * 90f);
                cabin.doors[e.Name] = door;
            }
            if (!exits.Any(x => (x.SeatColumnBlock == SeatColumnBlockType.Left) == (sign < 0))) continue;
            var slideGo = At(side + "OverwingSlide", root, slidePlace, sign * 90f).gameObject;
            slideGo.AddComponent<AudioSource>();
            var slide = slideGo.AddComponent<Slide>();
            slide.slideGameObject = SlideModel("Slide", slideGo.transform, 3.5f, false);
            var pre = Obj("SlidePre" + side, slideGo.transform);
            pre.AddComponent<MeshRenderer>().enabled = false;
            pre.AddComponent<Animator>().runtimeAnimatorController = SlideController();
            cabin.slides[slideGo.name] = slide;
        }
    }

    // What moves with the ground: the runway, the safe places on land beside the plane (whose colliders the walkers switch on),
    // the safe and unsafe areas that track the user, and the water templates.
    static void BuildTerrain(Cabin cabin)
    {
        var terrain = cabin.terrain = Obj("TerrainAttachedObjects").transform;
        Obj("Ground", terrain).AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(200f, 0.01f, 2000f));
        float mid = (cabin.front + cabin.back) / 2, length = cabin.front - cabin.back;
        var places = Obj("SafePlacesOnLand", terrain).transform;
        int n = 0;
        foreach (var sign in new[] { -1f, 1f })
            for (int i = 0; i < 3; i++)
            {
                var box = At("SafePlace" + (++n), places, new Vector3(sign * 35f, 0f, cabin.front - i * length / 2), 0f).gameObject.AddComponent<BoxCollider>();
                box.isTrigger = true; box.center = new Vector3(0f, 1f, 0f); box.size = new Vector3(4f, 2f, 4f); box.enabled = false;
            }
        // The safe areas lie on the ground beside the plane, below its wings.
        var safe = Obj("SafeAreas", terrain).transform;
        Redirect("SafeAreaLeft", safe, new Vector3(-45f, 0f, mid), new Vector3(60f, 4f, length + 80f));
        Redirect("SafeAreaRight", safe, new Vector3(45f, 0f, mid), new Vector3(60f, 4f, length + 80f));
        var unsafeAreas = Obj("UnsafeAreas", terrain).transform;
        Redirect("EngineAreaLeft", unsafeAreas, new Vector3(-6f, 1.5f, mid), new Vector3(4f, 3f, 6f));
        Redirect("EngineAreaRight", unsafeAreas, new Vector3(6f, 1.5f, mid), new Vector3(4f, 3f, 6f));
        var water = Obj("WaterTemplates", terrain).transform;
        foreach (var kind in new[] { "Sea", "River" }) Source<WaterSource>("Water_" + kind, water);
    }

    // A trigger box that tells when the user is inside it (SafeAreas, UnsafeAreas, or one a level names).
    public static RedirectCollider Redirect(string name, Transform parent, Vector3 center, Vector3 size)
    {
        var go = Obj(name, parent);
        go.transform.position = center;
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = size;
        return go.AddComponent<RedirectCollider>();
    }

    // The passenger and crew templates under Characters, where the scripts parent what they spawn, and MaleUser.
    static void BuildCharacters(Cabin cabin)
    {
        var characters = cabin.characters = Obj("Characters").transform;
        var passengers = Obj("PassengerTemplates", characters).transform;
        passengers.position = new Vector3(0f, -100f, 0f);
        var tex = new Texture2D(1, 1) { name = "Outfit" };
        var models = new List<GameObject>();
        foreach (var (name, female, child) in new[] { ("PassengerMale", false, false), ("PassengerFemale", true, false), ("PassengerChild", false, true) })
        {
            var go = PersonModel(name, passengers, false, LayerMask.NameToLayer("Person"));
            var low = go.AddComponent<LowPassengerPersonalizationManager>();
            low.female = female; low.child = child; low.outfits = new[] { tex }; low.hurtTextures = new[] { tex };
            models.Add(go);
        }
        {
            var go = PersonModel("PassengerFemaleHigh", passengers, false, LayerMask.NameToLayer("Person"));
            var high = go.AddComponent<HighPassengerPersonalizationManager>();
            high.female = true;
            var parts = new[] { "Up", "Mid", "Down", "HEAD", "Hair" }.Select(p => { var m = Obj(p, go.transform); m.AddComponent<SkinnedMeshRenderer>(); return m.transform; }).ToArray();
            high.variants = new[] { new HighPassengerPersonalizationManager.CharacterVariant { up = parts[0], mid = parts[1], down = parts[2], outfits = new[] { tex } } };
            high.head = new[] { parts[3] }; high.hair = new[] { parts[4] };
            high.headTextures = high.hairTextures = high.hurtTextures = new[] { tex };
            models.Add(go);
        }
        cabin.passengerModels = models.ToArray();
        cabin.passengerFrequencies = new[] { 40f, 35f, 10f, 15f };
        var crewRoot = Obj("CrewTemplates", characters).transform;
        crewRoot.position = new Vector3(0f, -100f, 5f);
        cabin.crewModels = new[] { ("CrewFemale", true), ("CrewMale", false) }.Select(c =>
        {
            var go = PersonModel(c.Item1, crewRoot, true, LayerMask.NameToLayer("Person"));
            var crew = go.AddComponent<CrewPersonalizationManager>();
            crew.female = c.Item2;
            crew.hair = new[] { "Hair1", "Hair2" }.Select(h => { var m = Obj(h, go.transform); m.AddComponent<MeshRenderer>(); return m.transform; }).ToArray();
            crew.skinTextures = crew.hairTextures = new[] { tex };
            return go;
        }).ToArray();

        // The user: seated by SimulationManager, driven by UserControls in the active camera modes and KeyLook's keys.
        var user = PersonModel("MaleUser", null, false, LayerMask.NameToLayer("Player"));
        user.tag = "Player";
        cabin.user = user.transform;
        user.transform.position = cabin.Floor(0f, cabin.front - 1f);
        var cameraParent = At("UserCameraParent", user.transform, user.transform.position + new Vector3(0f, 1.65f, 0.1f), 0f);
        var camera = Obj("UserCamera", cameraParent).AddComponent<Camera>();
        camera.enabled = false;
        cabin.userCamera = camera.transform;
        foreach (var eye in new[] { "LeftEye", "RightEye" })
        {
            var e = Obj(eye, camera.transform);
            e.transform.localPosition = new Vector3(eye == "LeftEye" ? -0.032f : 0.032f, 0f, 0f);
            e.AddComponent<Camera>().enabled = false;
            e.AddComponent<Stretch>();
        }
        user.AddComponent<UserControls>().enabled = false;
        user.AddComponent<KeyLook>();
    }

    // A person: animator with the person (or crew) controller, navigation agent and obstacle off, a trigger capsule on a
    // kinematic body, an audio source, and the rig bones and attachments the behaviours find by path.
    static GameObject PersonModel(string name, Transform parent, bool crew, int layer)
    {
        var go = Obj(name, parent);
        go.layer = layer;
        go.AddComponent<Animator>().runtimeAnimatorController = PersonController(crew);
        var agent = go.AddComponent<NavMeshAgent>();
        agent.enabled = false; agent.radius = 0.2f; agent.speed = 1.5f; agent.angularSpeed = 360f;
        var obstacle = go.AddComponent<NavMeshObstacle>();
        obstacle.enabled = false; obstacle.radius = 0.25f;
        var capsule = go.AddComponent<CapsuleCollider>();
        capsule.isTrigger = true; capsule.center = new Vector3(0f, 0.9f, 0f); capsule.radius = 0.22f; capsule.height = 1.8f;
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true; body.useGravity = false;
        // The others' solid body, which stops the user (the collision matrix lets it meet no one else), on a kinematic body of its own.
        if (layer != LayerMask.NameToLayer("Player"))
        {
            var solid = Obj("SolidBody", go.transform);
            solid.layer = LayerMask.NameToLayer("Ignore Raycast");
            var shape = solid.AddComponent<CapsuleCollider>();
            shape.center = capsule.center; shape.radius = capsule.radius; shape.height = capsule.height;
            var own = solid.AddComponent<Rigidbody>();
            own.isKinematic = true; own.useGravity = false;
        }
        go.AddComponent<AudioSource>();
        go.AddComponent<LODGroup>();
        Obj("Body", go.transform).AddComponent<SkinnedMeshRenderer>().localBounds = new Bounds(new Vector3(0f, 0.9f, 0f), new Vector3(0.5f, 1.8f, 0.3f));
        var pelvis = Bone("Bip001 Pelvis", go.transform, new Vector3(0f, 0.95f, 0f));
        var spine2 = Bone("Bip001 Spine2", Bone("Bip001 Spine1", Bone("Bip001 Spine", pelvis, new Vector3(0f, 0.1f, 0f)), new Vector3(0f, 0.15f, 0f)), new Vector3(0f, 0.15f, 0f));
        var neck = Bone("Bip001 Neck", spine2, new Vector3(0f, 0.2f, 0f));
        var head = Bone("Bip001 Head", neck, new Vector3(0f, 0.1f, 0f));
        Bone("CameraPlaceHolder", neck, new Vector3(0f, 0.15f, 0.1f));
        Bone("MaskPlaceholder", head, new Vector3(0f, 0f, 0.12f));
        Obj("LifeVest", spine2).AddComponent<SkinnedMeshRenderer>().enabled = false;
        var hand = Bone("Bip001 R Hand", Bone("Bip001 R Forearm", Bone("Bip001 R UpperArm", Bone("Bip001 R Clavicle", spine2, new Vector3(0.1f, 0.15f, 0f)), new Vector3(0.1f, 0f, 0f)), new Vector3(0f, -0.28f, 0f)), new Vector3(0f, -0.25f, 0f));
        var bag = Obj("LuggageHorizontal", hand);
        bag.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(0.4f, 0.25f, 0.55f));
        var bagBox = bag.AddComponent<BoxCollider>();
        bagBox.size = new Vector3(0.4f, 0.25f, 0.55f); bagBox.enabled = false;
        bag.SetActive(false);
        Obj("LifeVest", hand).AddComponent<SkinnedMeshRenderer>().enabled = false;
        Obj("LifeVest_Pouch", hand).AddComponent<MeshRenderer>().enabled = false;
        Bone("HandMaskPlaceholder", hand, Vector3.zero);
        return go;
    }

    static Transform Bone(string name, Transform parent, Vector3 local) { var t = Obj(name, parent).transform; t.localPosition = local; return t; }
}

// An exit's leaf in the cabin wall: solid while its door is shut; once it is open, a trigger on the Exit layer in the opening,
// which the user's movement rays stop at, so that a walking user stays at the sill within reach of the exit's behaviour.
public class DoorLeaf : MonoBehaviour
{
    public Door door;
    void Update()
    {
        GetComponent<Collider>().isTrigger = door.open;
        gameObject.layer = LayerMask.NameToLayer(door.open ? "Exit" : "Default");
    }
}

// Prints, each frame, the runtime events that BehaviorManager, the behaviours and the slides enqueue on SimulationManager, and
// the flight phase, the doors and the user's scenario as they change: "[behaviour] 09:00:47.0 Passenger 3A started ExitPlane 1L".
public class RuntimeEventPrinter : MonoBehaviour
{
    Door[] doors;
    bool[] open;
    string phase;
    bool userSafe;

    void LateUpdate()
    {
        var sim = SimulationManager.simulationManagerInstance;
        if (!sim || sim.runtimeEventQueue == null) return;
        while (sim.runtimeEventQueue.Count > 0)
        {
            var e = sim.runtimeEventQueue.Dequeue();
            Engine.Out("[behaviour] " + e.simTime.ToString("HH:mm:ss.f", CultureInfo.InvariantCulture) + " " + Who(e.subject)
                + (e.started ? " started " : " completed ") + e.action + (string.IsNullOrEmpty(e.objectName) ? "" : " " + e.objectName));
        }
        if (sim.doors == null) return;
        string now = sim.GetCurrentFlightPhase().ToString();
        if (now != phase) Engine.Out("[flight] " + (phase = now));
        if (doors == null) { doors = FindObjectsOfType<Door>(); open = new bool[doors.Length]; }
        for (int i = 0; i < doors.Length; i++)
            if (doors[i] && doors[i].open != open[i]) Engine.Out("[door] " + doors[i].name + ((open[i] = doors[i].open) ? " open" : " shut"));
        // Once in a safe area, the user's scenario is complete and UserPassenger stops running its behaviours.
        if (sim.userPassenger && sim.userPassenger.scenarioCompleted && !userSafe)
        {
            userSafe = true;
            Engine.Out("[user] " + Who(sim.userPassenger.gameObject) + " completed the scenario");
        }
    }

    // Passengers by their seat ("Passenger 3A", "User 6C"), anyone else by name.
    public static string Who(GameObject subject)
    {
        if (!subject) return "(gone)";
        var p = subject.GetComponent<Passenger>();
        if (p && p.initialSeat != null) return (p is UserPassenger ? "User" : subject.name) + " " + p.initialSeat.row + p.initialSeat.column;
        return subject.name;
    }
}
