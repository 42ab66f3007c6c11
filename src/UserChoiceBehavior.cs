/// <summary>
/// Picks, at most once, the first schema choice whose condition holds and builds the matching
/// UserBehavior from it.
/// </summary>
public class UserChoiceBehavior : UserBehavior
{

    private Schemas.ChoiceBehaviorType choiceBehaviorType;
    private bool alreadyChosen;

    public UserChoiceBehavior()
    {
        alreadyChosen = false;
    }

    public void SetXML(Schemas.ChoiceBehaviorType choiceBehaviorType)
    {
        this.choiceBehaviorType = choiceBehaviorType;
    }
    
    public UserBehavior GetSubBehavior(Person person)
    {
        // The flag is set before searching, so even a call that finds no match makes every later
        // call return null.
        if (alreadyChosen)
            return null;
        alreadyChosen = true;
        for (int i = 0; i < choiceBehaviorType.Choice.Length; i++) {
            // Each choice's condition goes straight to Evaluate, so every choice needs one;
            // "ParentTarget" is replaced by this behavior's target.
            if (BooleanCondition.Evaluate(choiceBehaviorType.Choice[i].BooleanCondition, person, target))
            {
                UserBehavior userBehavior = BehaviorManager.behaviorManagerInstance.InitializeUserBehavior(choiceBehaviorType.Choice[i].SubBehavior);
                userBehavior.name = choiceBehaviorType.Choice[i].SubBehavior.Name;
                userBehavior.target = choiceBehaviorType.Choice[i].SubBehavior.Target;
                userBehavior.booleanCondition = choiceBehaviorType.Choice[i].SubBehavior.BooleanCondition;
                if (choiceBehaviorType.Choice[i].SubBehavior.Target == "ParentTarget")
                    userBehavior.target = target;
                return userBehavior;
            }
        }
        return null;
    }
}
