/// <summary>
/// Runs the steps of a schema sequence one at a time as child behaviors on the same GameObject and
/// marks itself completed after the last step. Nothing happens until SetXML supplies the sequence.
/// </summary>
public class SequenceBehavior : ElevaidBehavior
{

    protected int currentStepNumber;
    private Schemas.SequenceBehaviorType sequenceBehaviorType;

    void Start()
    {
        completed = false;
        currentStepNumber = 0;
    }
    
    void Update()
    {
        if (subBehavior != null && subBehavior.completed)
            subBehavior.SafelyDestroy();
        if (subBehavior == null && sequenceBehaviorType != null) { 
            if (currentStepNumber == sequenceBehaviorType.Step.Length) {
                completed = true;
                return;
            }
            Schemas.StepType step = sequenceBehaviorType.Step[currentStepNumber];
            // A step whose condition is false is skipped; a repeatable step keeps the index, so it
            // starts again after each run while its condition holds.
            if (step.BooleanCondition == null || BooleanCondition.Evaluate(step.BooleanCondition, GetComponent<Person>(), target))
            {
                string subBehaviorTarget = step.SubBehavior.Target;
                // The literal target "ParentTarget" passes this behavior's own target down.
                if (subBehaviorTarget == "ParentTarget")
                    subBehaviorTarget = target;
                subBehavior = BehaviorManager.behaviorManagerInstance.AddElevaidBehavior(gameObject, step.SubBehavior.Name, subBehaviorTarget, step.SubBehavior.BooleanCondition, step.SubBehavior.HealthCondition);
                GetComponent<Person>().currentLeafBehavior = sequenceBehaviorType.Step[currentStepNumber].SubBehavior;
                if (!step.repeatable)
                    currentStepNumber++;
            }
            else
            {
                currentStepNumber++;
            }
        }
    }

    public void SetXML(Schemas.SequenceBehaviorType sequenceBehaviorType)
    {
        this.sequenceBehaviorType = sequenceBehaviorType;
    }
}
