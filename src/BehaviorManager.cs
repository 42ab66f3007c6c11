/*
 * Maps behavior names to behavior components. Start publishes the static instance and merges the
 * fixed atomic name lists into two lookup arrays. It also deserializes every text asset under
 * Resources/XML/ComplexBehaviors into sequence or choice definitions. AddElevaidBehavior turns a
 * name into a component on a person, either an atomic behavior class or a
 * SequenceBehavior/ChoiceBehavior fed with the matching definition, and logs a start event;
 * ElevaidBehavior.SafelyDestroy logs the matching end event. InitializeUserBehavior resolves the
 * same names into user-side objects without touching any game object. Both lookups read arrays
 * filled in Start, so calling them earlier hits null arrays.
 */
using UnityEngine;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using Schemas;

public class BehaviorManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start and used by other components to reach the manager, as ChoiceBehavior does;
    /// it stays null until Start has run, and a second manager's Start would overwrite it.
    /// </summary>
    public static BehaviorManager behaviorManagerInstance;

    /// <summary>
    /// Each name here and in the three lists below has its own case in the AddElevaidBehavior
    /// switch; a name added without a case only prints the missing-behavior message. The lists hold
    /// 27, 9, 8 and 6 names.
    /// </summary>
    public static readonly string[] atomicBehaviorsForAllCharacters = { "BendDown", "Brace", "CheckDoorBlockedByCarts", "DesperatelyLookAtPlane", "EnterFLDoor", "ExitFLDoorOnRaft", "ExitFLDoorOnWings", "ExitOverwingDoor", "FastenSeatBelt", "HesitateAtExit", "InflateLifeVest", "JumpAndSlide", "Lean", "OpenFloorLevelDoor", "OpenOverwingDoor", "Rise", "SeatOnRaft", "SideStep", "SitDown", "StandUp", "StepOnAisle", "StepOnSeatBlock", "TakeAndWearLifeVest", "TakeAndWearOxygenMask", "Unbrace", "UnfastenSeatBelt", "WarnLuggager" };
    /// <summary>
    /// Copied second into both merged arrays, so these names also count as passenger names for
    /// InitializeUserBehavior.
    /// </summary>
    public static readonly string[] atomicBehaviorsForAICharacters = { "Idle", "IdleKO", "MoveOnAisle", "MoveOnAisleBentDown", "MoveToSafePlaceOnLand", "MoveToSafePlaceOnRaft", "MoveToSafePlaceOnWings", "MoveToWingSlide", "Wait" };
    public static readonly string[] atomicBehaviorsForPassengerCharacters = { "CalmDownAndRedirect", "DropLuggage", "IdleWithLifeVest", "IdleWithLifeVestAndRedirect", "Push", "TakeLuggage", "TrySeatingOnRaft", "TryTakingLifeVest" };
    /// <summary>
    /// Left out of the passenger array, so InitializeUserBehavior never resolves these names, while
    /// AddElevaidBehavior and IsAtomic accept them.
    /// </summary>
    public static readonly string[] atomicBehaviorsForCrewCharacters = { "BlockExit", "EvacGameManageFlowOnExit", "ManageFlowOnExit", "ShowSeat", "StandBack", "WelcomeOnBoard" };

    /// <summary>
    /// The all-character, AI and passenger lists back to back; the lookup InitializeUserBehavior
    /// uses.
    /// </summary>
    string[] allPassengerAtomicBehaviorNames;
    /// <summary>
    /// The passenger array followed by the crew list; the lookup used by AddElevaidBehavior and
    /// IsAtomic.
    /// </summary>
    string[] allAtomicBehaviorNames;

    /// <summary>
    /// Definitions parsed in Start and matched by Name; each entry is one of the two subtypes the
    /// root type registers with XmlInclude.
    /// </summary>
    ComplexBehaviorType[] complexBehaviors;

    void Start()
    {
        behaviorManagerInstance = this;

        // Length is 27 + 9 + 8 = 44, and the CopyTo offsets 0, 27 and 36 place the three lists end
        // to end.
        allPassengerAtomicBehaviorNames = new string[atomicBehaviorsForAllCharacters.Length + atomicBehaviorsForAICharacters.Length + atomicBehaviorsForPassengerCharacters.Length];
        atomicBehaviorsForAllCharacters.CopyTo(allPassengerAtomicBehaviorNames, 0);
        atomicBehaviorsForAICharacters.CopyTo(allPassengerAtomicBehaviorNames, atomicBehaviorsForAllCharacters.Length);
        atomicBehaviorsForPassengerCharacters.CopyTo(allPassengerAtomicBehaviorNames, atomicBehaviorsForAllCharacters.Length + atomicBehaviorsForAICharacters.Length);

        // 44 passenger names plus 6 crew names gives 50, with crew starting at index 44.
        allAtomicBehaviorNames = new string[atomicBehaviorsForAllCharacters.Length + atomicBehaviorsForAICharacters.Length + atomicBehaviorsForPassengerCharacters.Length + atomicBehaviorsForCrewCharacters.Length];
        allPassengerAtomicBehaviorNames.CopyTo(allAtomicBehaviorNames, 0);
        atomicBehaviorsForCrewCharacters.CopyTo(allAtomicBehaviorNames, allPassengerAtomicBehaviorNames.Length);

        // One serializer is reused for every file. The root type is abstract, so each document
        // must name a concrete subtype through xsi:type. A malformed file makes Deserialize throw,
        // which stops Start and leaves the remaining entries null.
        XmlSerializer mySerializer = new XmlSerializer(typeof(ComplexBehaviorType));
        // An empty or missing folder yields an empty array, so only atomic names resolve.
        TextAsset[] complexBehaviorsXMLFiles = Resources.LoadAll<TextAsset>("XML/ComplexBehaviors");
        complexBehaviors = new ComplexBehaviorType[complexBehaviorsXMLFiles.Length];
        for (int curBehavior = 0; curBehavior < complexBehaviorsXMLFiles.Length; curBehavior++)
        {
            using (StringReader reader = new StringReader(complexBehaviorsXMLFiles[curBehavior].text))
            {
                complexBehaviors[curBehavior] = (ComplexBehaviorType)mySerializer.Deserialize(reader);
            }
        }
    }

    /// <summary>
    /// Searches the atomic names first and the complex definitions second, adding the matching
    /// component to the person. When neither matches it returns null, adds nothing and logs no
    /// event. The fields are assigned right after AddComponent, which is early enough because Unity
    /// runs the new component's Start later, before its first Update; Start methods such as
    /// TrySeatingOnRaftBehavior's read target.
    /// </summary>
    public ElevaidBehavior AddElevaidBehavior(GameObject personGameObject, string behaviorName, string target, BooleanConditionType booleanCondition, HealthConditionType healthCondition)
    {
        ElevaidBehavior newBehavior = null;

        // if atomic behavior, create atomic behavior object
        for (int i = 0; i < allAtomicBehaviorNames.Length; i++)
        {
            // The match only selects which component class to add; the switch repeats the same
            // names as the arrays.
            if (allAtomicBehaviorNames[i] == behaviorName)
            {
                switch (behaviorName)
                {
                    case "BendDown":
                        newBehavior = personGameObject.AddComponent<BendDownBehavior>(); break;
                    case "Brace":
                        newBehavior = personGameObject.AddComponent<BraceBehavior>(); break;
                    case "CheckDoorBlockedByCarts":
                        newBehavior = personGameObject.AddComponent<CheckDoorBlockedByCartsBehavior>(); break;
                    case "DesperatelyLookAtPlane":
                        newBehavior = personGameObject.AddComponent<DesperatelyLookAtPlaneBehavior>(); break;
                    case "EnterFLDoor":
                        newBehavior = personGameObject.AddComponent<EnterFLDoorBehavior>(); break;
                    case "ExitFLDoorOnRaft":
                        newBehavior = personGameObject.AddComponent<ExitFLDoorOnRaftBehavior>(); break;
                    case "ExitFLDoorOnWings":
                        newBehavior = personGameObject.AddComponent<ExitFLDoorOnWingsBehavior>(); break;
                    case "ExitOverwingDoor":
                        newBehavior = personGameObject.AddComponent<ExitOverwingDoorBehavior>(); break;
                    case "FastenSeatBelt":
                        newBehavior = personGameObject.AddComponent<FastenSeatBeltBehavior>(); break;
                    case "HesitateAtExit":
                        newBehavior = personGameObject.AddComponent<HesitateAtExitBehavior>(); break;
                    case "InflateLifeVest":
                        newBehavior = personGameObject.AddComponent<InflateLifeVestBehavior>(); break;
                    case "JumpAndSlide":
                        newBehavior = personGameObject.AddComponent<JumpAndSlideBehavior>(); break;
                    case "Lean":
                        newBehavior = personGameObject.AddComponent<LeanBehavior>(); break;
                    case "OpenFloorLevelDoor":
                        newBehavior = personGameObject.AddComponent<OpenFloorLevelDoorBehavior>(); break;
                    case "OpenOverwingDoor":
                        newBehavior = personGameObject.AddComponent<OpenOverwingDoorBehavior>(); break;
                    case "Rise":
                        newBehavior = personGameObject.AddComponent<RiseBehavior>(); break;
                    case "SeatOnRaft":
                        newBehavior = personGameObject.AddComponent<SeatOnRaftBehavior>(); break;
                    case "SideStep":
                        newBehavior = personGameObject.AddComponent<SideStepBehavior>(); break;
                    case "SitDown":
                        newBehavior = personGameObject.AddComponent<SitDownBehavior>(); break;
                    case "StandUp":
                        newBehavior = personGameObject.AddComponent<StandUpBehavior>(); break;
                    case "StepOnAisle":
                        newBehavior = personGameObject.AddComponent<StepOnAisleBehavior>(); break;
                    case "StepOnSeatBlock":
                        newBehavior = personGameObject.AddComponent<StepOnSeatBlockBehavior>(); break;
                    case "TakeAndWearLifeVest":
                        newBehavior = personGameObject.AddComponent<TakeAndWearLifeVestBehavior>(); break;
                    case "TakeAndWearOxygenMask":
                        newBehavior = personGameObject.AddComponent<TakeAndWearOxygenMaskBehavior>(); break;
                    case "Unbrace":
                        newBehavior = personGameObject.AddComponent<UnbraceBehavior>(); break;
                    case "UnfastenSeatBelt":
                        newBehavior = personGameObject.AddComponent<UnfastenSeatBeltBehavior>(); break;
                    case "WarnLuggager":
                        newBehavior = personGameObject.AddComponent<WarnLuggagerBehavior>(); break;
                    case "Idle":
                        newBehavior = personGameObject.AddComponent<IdleBehavior>(); break;
                    case "IdleKO":
                        newBehavior = personGameObject.AddComponent<IdleKOBehavior>(); break;
                    case "MoveOnAisle":
                        newBehavior = personGameObject.AddComponent<MoveOnAisleBehavior>(); break;
                    case "MoveOnAisleBentDown":
                        newBehavior = personGameObject.AddComponent<MoveOnAisleBentDownBehavior>(); break;
                    case "MoveToSafePlaceOnLand":
                        newBehavior = personGameObject.AddComponent<MoveToSafePlaceOnLandBehavior>(); break;
                    case "MoveToSafePlaceOnRaft":
                        newBehavior = personGameObject.AddComponent<MoveToSafePlaceOnRaftBehavior>(); break;
                    case "MoveToSafePlaceOnWings":
                        newBehavior = personGameObject.AddComponent<MoveToSafePlaceOnWingsBehavior>(); break;
                    case "MoveToWingSlide":
                        newBehavior = personGameObject.AddComponent<MoveToWingSlideBehavior>(); break;
                    case "Wait":
                        newBehavior = personGameObject.AddComponent<WaitBehavior>(); break;
                    case "CalmDownAndRedirect":
                        newBehavior = personGameObject.AddComponent<CalmDownAndRedirectBehavior>(); break;
                    case "DropLuggage":
                        newBehavior = personGameObject.AddComponent<DropLuggageBehavior>(); break;
                    case "IdleWithLifeVest":
                        newBehavior = personGameObject.AddComponent<IdleWithLifeVestBehavior>(); break;
                    case "IdleWithLifeVestAndRedirect":
                        newBehavior = personGameObject.AddComponent<IdleWithLifeVestAndRedirectBehavior>(); break;
                    case "Push":
                        newBehavior = personGameObject.AddComponent<PushBehavior>(); break;
                    case "TakeLuggage":
                        newBehavior = personGameObject.AddComponent<TakeLuggageBehavior>(); break;
                    case "TrySeatingOnRaft":
                        newBehavior = personGameObject.AddComponent<TrySeatingOnRaftBehavior>(); break;
                    case "TryTakingLifeVest":
                        newBehavior = personGameObject.AddComponent<TryTakingLifeVestBehavior>(); break;
                    case "BlockExit":
                        newBehavior = personGameObject.AddComponent<BlockExitBehavior>(); break;
                    case "EvacGameManageFlowOnExit":
                        newBehavior = personGameObject.AddComponent<EvacGameManageFlowOnExitBehavior>(); break;
                    case "ManageFlowOnExit":
                        newBehavior = personGameObject.AddComponent<ManageFlowOnExitBehavior>(); break;
                    case "StandBack":
                        newBehavior = personGameObject.AddComponent<StandBackBehavior>(); break;
                    case "WelcomeOnBoard":
                        newBehavior = personGameObject.AddComponent<WelcomeOnBoardBehavior>(); break;
                    case "ShowSeat":
                        newBehavior = personGameObject.AddComponent<ShowSeatBehavior>(); break;
                    default:
                        // Leaves newBehavior null, so unless a complex definition carries the same
                        // name the method returns null.
                        print("MISSING BEHAVIOR: " + behaviorName); break;
                }
            }
        }
        // Complex definitions are searched even after an atomic match. SetXML hands the new
        // component the steps or choices that its Update walks through.
        for (int i = 0; i < complexBehaviors.Length; i++)
        {
            if (complexBehaviors[i].Name == behaviorName)
            {
                if (complexBehaviors[i] is SequenceBehaviorType)
                {
                    SequenceBehavior sb = personGameObject.AddComponent<SequenceBehavior>();
                    sb.SetXML(complexBehaviors[i] as SequenceBehaviorType);
                    newBehavior = sb;
                }
                else if (complexBehaviors[i] is ChoiceBehaviorType)
                {
                    ChoiceBehavior cb = personGameObject.AddComponent<ChoiceBehavior>();
                    cb.SetXML(complexBehaviors[i] as ChoiceBehaviorType);
                    newBehavior = cb;
                }
            }
        }
        // Uses Unity's bool conversion, so this is false for null; only a created component gets
        // its fields and a start event.
        if (newBehavior)
        {
            newBehavior.behaviorName = behaviorName;
            newBehavior.target = target;
            newBehavior.booleanConditionType = booleanCondition;
            newBehavior.healthCondition = healthCondition;
            // True marks the start of the behavior; SafelyDestroy sends the same name and target
            // with false when it ends.
            SimulationManager.simulationManagerInstance.EnqueueRuntimeEvent(personGameObject, behaviorName, target, true);
        }
        return newBehavior;
    }

    /// <summary>
    /// Builds a user-side object with new, attached to no game object, carrying name, target and
    /// boolean condition; the health condition is not copied. Only passenger atomic names count, so
    /// a crew name falls through to the complex search and then to null. Both searches return on
    /// their first match.
    /// </summary>
    public UserBehavior InitializeUserBehavior(PersonBehaviorType personBehavior)
    {
        // initialize atomic behavior object
        for (int i = 0; i < allPassengerAtomicBehaviorNames.Length; i++)
        {
            if (allPassengerAtomicBehaviorNames[i] == personBehavior.Name)
            {
                return new UserBehavior()
                {
                    name = personBehavior.Name,
                    target = personBehavior.Target,
                    booleanCondition = personBehavior.BooleanCondition
                };
            }
        }
        for (int i = 0; i < complexBehaviors.Length; i++)
        {
            if (complexBehaviors[i].Name == personBehavior.Name)
            {
                if (complexBehaviors[i] is SequenceBehaviorType)
                {
                    UserSequenceBehavior sb = new UserSequenceBehavior();
                    // A sequence begins at its first step.
                    sb.currentStepNumber = 0;
                    sb.name = personBehavior.Name;
                    sb.target = personBehavior.Target;
                    sb.booleanCondition = personBehavior.BooleanCondition;
                    sb.SetXML(complexBehaviors[i] as SequenceBehaviorType);
                    return sb;
                }
                else if (complexBehaviors[i] is ChoiceBehaviorType)
                {
                    UserChoiceBehavior cb = new UserChoiceBehavior();
                    cb.name = personBehavior.Name;
                    cb.target = personBehavior.Target;
                    cb.booleanCondition = personBehavior.BooleanCondition;
                    cb.SetXML(complexBehaviors[i] as ChoiceBehaviorType);
                    return cb;
                }
            }
        }
        // Reached for unknown names and for crew atomic names.
        return null;
    }

    /// <summary>
    /// True only for names in the 50-entry merged list, crew included; complex behavior names give
    /// false. Equals is called on the stored name, so a null argument simply yields false.
    /// </summary>
    public bool IsAtomic(string behaviorName)
    {
        for (int i = 0; i < allAtomicBehaviorNames.Length; i++)
        {
            if (allAtomicBehaviorNames[i].Equals(behaviorName))
                return true;
        }
        return false;
    }
}
