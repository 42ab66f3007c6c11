/// <summary>
/// Data holder for a user behavior: its name, target string and optional gating condition.
/// </summary>
public class UserBehavior
{
    public string target;
    public string name;
    public Schemas.BooleanConditionType booleanCondition;
}
