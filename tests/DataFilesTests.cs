// The shipped XML data: scenarios, seat maps and complex behaviours, read as the game reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Schemas;
using UnityEngine;
using Xunit;

/// <summary>
/// Loads every XML asset under XML/Scenarios, XML/SeatMaps and XML/ComplexBehaviors through
/// Resources and XmlSerializer, and checks that each holds what the game code relies on. The first
/// test checks each scenario: its tracks are in time order, each passenger's initial seat exists in
/// its seat map, the passenger and crew counts match, the required fields are set, and the tracks
/// read by index are long enough. The second test resolves every behaviour name against
/// BehaviorManager's atomic lists or a complex-behaviour file. It also checks that no complex tree
/// reachable from a passenger contains a crew-only behaviour.
/// </summary>
public class DataFilesTests
{
    // Complex behaviours that the level managers set by name (SMFor777Incursion, SMFor777OverrunEG5,
    // SMForA320Survivor, SMForA320UnplannedDitchingEG6bis, EvacGameUserControlsNew).
    static readonly string[] complexNamedByCode = { "ExitPlane", "ExitPlane_BentDown", "ExitPlane_CheckCartsAfterReachingExit",
        "ExitPlane_StopAtExit", "ExitPlane_WithLuggage", "OpenDoorAndExitOnWings", "ReachAndOpenDoorOnWings" };

    /// <summary>
    /// Uses a fresh XmlSerializer for T, so a malformed file throws here and fails the calling
    /// test.
    /// </summary>
    static T Read<T>(TextAsset asset)
    {
        using (var reader = new StringReader(asset.text))
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
    }

    /// <summary>
    /// Keys each result by its asset name. An empty folder fails the test, and two assets with the
    /// same name make ToDictionary throw.
    /// </summary>
    static Dictionary<string, T> All<T>(string path)
    {
        var assets = Resources.LoadAll<TextAsset>(path);
        Assert.NotEmpty(assets);
        return assets.ToDictionary(a => a.name, a => Read<T>(a));
    }

    /// <summary>
    /// Treats every complex behaviour that is not a sequence as a choice, so any other subtype
    /// makes the cast throw InvalidCastException.
    /// </summary>
    static IEnumerable<PersonBehaviorType> SubBehaviors(ComplexBehaviorType c)
    {
        var sequence = c as SequenceBehaviorType;
        return sequence != null ? sequence.Step.Select(s => s.SubBehavior) : ((ChoiceBehaviorType)c).Choice.Select(s => s.SubBehavior);
    }

    /// <summary>
    /// Needs at least one event and strictly rising times, so an empty track fails, and so do two
    /// events with the same timestamp.
    /// </summary>
    static void InOrder(string what, IEnumerable<DateTime> times)
    {
        var list = times.ToList();
        Assert.True(list.Count > 0, what + " has no event");
        for (int i = 1; i < list.Count; i++)
            Assert.True(list[i] > list[i - 1], what + " is not in time order");
    }

    /// <summary>
    /// Every scenario must deserialize with a matching seat map and with every field that the game
    /// dereferences set.
    /// </summary>
    [Fact]
    public void EveryScenarioAndSeatMapDeserializesWithWhatTheCodeReads()
    {
        var seatMaps = All<SeatMapType>("XML/SeatMaps");
        var scenarios = All<EmergencyScenarioType>("XML/Scenarios");
        // Each of the four levels needs both its own scenario and one named with the _NF suffix.
        foreach (var level in new[] { "EvacGame_Overrun_777", "EvacGame_UnplannedDitching_A320", "EvacGame_AFatalEncounter_777", "EvacGame_Survivor_A320" })
        {
            Assert.Contains(level, scenarios.Keys);
            Assert.Contains(level + "_NF", scenarios.Keys);
        }
        // At least one scenario must also have a name outside the EvacGame levels.
        Assert.Contains(scenarios.Keys, n => !n.Contains("EvacGame"));

        foreach (var entry in scenarios)
        {
            string n = entry.Key;
            var mandatory = entry.Value.StaticData.MandatoryData;
            var dynamicData = entry.Value.DynamicData;
            var setting = dynamicData.SettingTracks;
            var phases = setting.FlightPhaseTrack.FlightPhaseEvent;
            InOrder(n + " flight phases", phases.Select(e => e.TimeStamp));
            // InOrder has just checked time order, so the last element is the latest phase, and it
            // must be PostImpact.
            Assert.Equal(FlightPhaseType.PostImpact, phases[phases.Length - 1].FlightPhase);
            InOrder(n + " altitude", setting.AltitudeTrack.AltitudeEvent.Select(e => e.TimeStamp));
            InOrder(n + " speed", setting.SpeedTrack.SpeedEvent.Select(e => e.TimeStamp));
            Assert.NotEmpty(setting.PlaceTrack.PlaceEvent);
            InOrder(n + " camera shake", dynamicData.CameraTracks.CameraShakeTrack.CameraShakeEvent.Select(e => e.TimeStamp));

            // Airplane.InitSeats loads the seat map by name and FindSeat must find each initial seat.
            Assert.NotNull(Resources.Load<TextAsset>("XML/SeatMaps/" + mandatory.SeatMapName));
            // Expands each row set into seat names, column then row: a set from row 10 to 12 with
            // left block A, B gives A10, B10, A11, B11, A12, B12. A null block adds nothing.
            var seats = new HashSet<string>();
            foreach (var set in seatMaps[mandatory.SeatMapName].SeatRowSets)
                for (int row = set.FromRow; row <= set.ToRow; row++)
                    foreach (var block in new[] { set.SeatRowConfiguration.LeftSeatBlock, set.SeatRowConfiguration.CentralSeatBlock, set.SeatRowConfiguration.RightSeatBlock })
                        foreach (var seat in block ?? new SeatIdentifiersType[0])
                            seats.Add(seat.SeatColumn.ToString() + row);

            Assert.Equal(mandatory.PassengerNumber, dynamicData.PassengersTracks.Length);
            // Exactly one passenger must have User as its first tag; passengers with no tags don't
            // count.
            Assert.Equal(1, dynamicData.PassengersTracks.Count(p => p.Tag != null && p.Tag[0] == "User"));
            foreach (var passenger in dynamicData.PassengersTracks)
            {
                // Builds the name in the same column-then-row form, so that it can match the set
                // above.
                string seat = passenger.InitialSeat.Column.ToString() + passenger.InitialSeat.Row;
                Assert.True(seats.Contains(seat), n + ": seat " + seat + " is not in seat map " + mandatory.SeatMapName);
                Assert.NotEmpty(passenger.PersonBehaviorEvent);
                Assert.All(passenger.PersonBehaviorEvent, e => Assert.NotNull(e.Behavior.Name));
            }
            // A scenario with no CrewTracks element must declare zero cabin crew.
            Assert.Equal(mandatory.CabinCrewNumber, dynamicData.CrewTracks == null ? 0 : dynamicData.CrewTracks.Length);
            foreach (var crew in dynamicData.CrewTracks ?? new CrewTrackType[0])
            {
                // The cast throws unless the initial position is a placeholder, so every crew
                // member must start at a named placeholder.
                Assert.NotNull(((PlaceholderPositionType)crew.InitialPosition).PlaceholderName);
                Assert.NotEmpty(crew.PersonBehaviorEvent);
                Assert.All(crew.PersonBehaviorEvent, e => Assert.NotNull(e.Behavior.Name));
            }

            var aircraft = dynamicData.AircraftTracks;
            // Door, slide and audio tracks must be present; water, smoke and fire tracks may be
            // absent and are then checked as empty.
            Assert.All(aircraft.DoorStatusTrack, t => { Assert.NotNull(t.ExitName); Assert.NotEmpty(t.DoorStatusEvent); });
            Assert.All(aircraft.SlideStatusTrack, t => { Assert.NotNull(t.ExitName); Assert.NotEmpty(t.SlideStatusEvent); });
            Assert.All((aircraft.WaterTrack ?? new WaterTrackType[0]).SelectMany(t => t.WaterEvent), e => { Assert.NotNull(e.Position); Assert.NotNull(e.Rotation); });
            Assert.All((aircraft.SmokeTrack ?? new SmokeTrackType[0]).SelectMany(t => t.SmokeEvent), e => { Assert.NotNull(e.Position); Assert.NotNull(e.Size); });
            Assert.All((aircraft.FireTrack ?? new FireTrackType[0]).SelectMany(t => t.FireEvent), e => { Assert.NotNull(e.Position); Assert.NotNull(e.Size); });
            Assert.All(dynamicData.AudioTracks, t => { Assert.NotNull(t.Source.PlaceholderName); Assert.All(t.AudioEvent, e => Assert.NotNull(e.ResourceName)); });
        }

        // The level managers read these tracks by index: smokeSources[0..2], fireSources[0..1].
        Assert.True(scenarios["EvacGame_Overrun_777"].DynamicData.AircraftTracks.FireTrack.Length >= 1);
        Assert.True(scenarios["EvacGame_Overrun_777"].DynamicData.AircraftTracks.SmokeTrack.Length >= 1);
        Assert.True(scenarios["EvacGame_AFatalEncounter_777"].DynamicData.AircraftTracks.FireTrack.Length >= 2);
        Assert.True(scenarios["EvacGame_AFatalEncounter_777"].DynamicData.AircraftTracks.SmokeTrack.Length >= 2);
        Assert.True(scenarios["EvacGame_Survivor_A320"].DynamicData.AircraftTracks.SmokeTrack.Length >= 3);
        // The last place event of the ditching level must be Ocean.
        var ditching = scenarios["EvacGame_UnplannedDitching_A320"].DynamicData.SettingTracks.PlaceTrack.PlaceEvent;
        Assert.Equal(PlaceType.Ocean, ditching[ditching.Length - 1].Place);
    }

    /// <summary>
    /// Every behaviour name in the scenarios and complex files must be one that BehaviorManager or
    /// a complex-behaviour file supplies.
    /// </summary>
    [Fact]
    public void EveryBehaviourNameIsOneTheBehaviorManagerKnows()
    {
        var crewOnly = new HashSet<string>(BehaviorManager.atomicBehaviorsForCrewCharacters);
        // Crew-only names also count as known here; they are kept apart only for the passenger
        // check below.
        var atomic = new HashSet<string>(BehaviorManager.atomicBehaviorsForAllCharacters.Concat(BehaviorManager.atomicBehaviorsForAICharacters)
            .Concat(BehaviorManager.atomicBehaviorsForPassengerCharacters).Concat(crewOnly));
        var complex = All<ComplexBehaviorType>("XML/ComplexBehaviors");
        // A null name is unknown, and lookups are case-sensitive because both collections use the
        // default string comparer.
        Func<string, bool> known = name => name != null && (atomic.Contains(name) || complex.ContainsKey(name));

        foreach (var entry in complex)
        {
            // Each complex file's Name must equal its asset name, because the known check looks
            // names up by asset name.
            Assert.Equal(entry.Key, entry.Value.Name);
            Assert.False(atomic.Contains(entry.Key), entry.Key + " hides an atomic behaviour");
            var choice = entry.Value as ChoiceBehaviorType;
            // ChoiceBehavior evaluates every choice's condition, so none may be missing.
            if (choice != null) Assert.All(choice.Choice, c => Assert.NotNull(c.BooleanCondition));
            else Assert.NotEmpty(((SequenceBehaviorType)entry.Value).Step);
            Assert.All(SubBehaviors(entry.Value), b => Assert.True(known(b.Name), entry.Key + ": unknown behaviour " + b.Name));
        }
        // Every complex behaviour that the level managers set by name must exist as a file.
        foreach (var name in complexNamedByCode) Assert.Contains(name, complex.Keys);

        // A passenger's behaviour, down every complex one, must not be crew-only: the user's
        // InitializeUserBehavior returns null for those.
        Func<string, HashSet<string>, bool> forPassengers = null;
        // Declared null first so that the lambda can call itself. A crew-only name anywhere in the
        // tree gives false. An atomic or unknown name gives true, since the known check catches
        // unknown names. seen.Add returns false for a complex name already visited, which ends
        // that branch as true, so cycles stop: if A steps to B and B back to A, both are added and
        // the second visit to A returns true.
        forPassengers = (name, seen) => !crewOnly.Contains(name) && (!complex.ContainsKey(name) || !seen.Add(name)
            || SubBehaviors(complex[name]).All(b => forPassengers(b.Name, seen)));
        foreach (var name in complexNamedByCode) Assert.True(forPassengers(name, new HashSet<string>()), name);

        // Each passenger event must name a known behaviour that passes the crew-only check; crew
        // events only need a known name.
        foreach (var entry in All<EmergencyScenarioType>("XML/Scenarios"))
        {
            foreach (var passenger in entry.Value.DynamicData.PassengersTracks)
                Assert.All(passenger.PersonBehaviorEvent, e => Assert.True(known(e.Behavior.Name) && forPassengers(e.Behavior.Name, new HashSet<string>()),
                    entry.Key + ": passenger behaviour " + e.Behavior.Name));
            foreach (var crew in entry.Value.DynamicData.CrewTracks ?? new CrewTrackType[0])
                Assert.All(crew.PersonBehaviorEvent, e => Assert.True(known(e.Behavior.Name), entry.Key + ": crew behaviour " + e.Behavior.Name));
        }
    }
}
