/// <summary>
/// Hands out the sequence's steps as UserBehavior objects, one per call, and returns null once
/// currentStepNumber reaches the step count.
/// </summary>
public class UserSequenceBehavior : UserBehavior
{
    public int currentStepNumber;
    private Schemas.SequenceBehaviorType sequenceBehaviorType;

    public UserBehavior GetCurrentSubBehavior(Person person)
    {
        if (currentStepNumber == sequenceBehaviorType.Step.Length)
            return null;
        Schemas.StepType step = sequenceBehaviorType.Step[currentStepNumber];
        // Skips steps whose condition is false: with steps A (false) and B (true, repeatable), a
        // call returns B and leaves the index on B, so each later call returns a new B.
        while (step.BooleanCondition != null && !BooleanCondition.Evaluate(step.BooleanCondition, person, target))
        {
            currentStepNumber++;
            if (currentStepNumber == sequenceBehaviorType.Step.Length)
                return null;
            step = sequenceBehaviorType.Step[currentStepNumber];
        }
        UserBehavior userBehavior = BehaviorManager.behaviorManagerInstance.InitializeUserBehavior(step.SubBehavior);
        userBehavior.name = step.SubBehavior.Name;
        userBehavior.target = step.SubBehavior.Target;
        if (step.SubBehavior.Target == "ParentTarget")
            userBehavior.target = target;
        if (!step.repeatable)
            currentStepNumber++;
        return userBehavior;
    }

    public void SetXML(Schemas.SequenceBehaviorType sequenceBehaviorType)
    {
        this.sequenceBehaviorType = sequenceBehaviorType;
    }
}
