/*
 * On each frame while it has no child, this behavior tries its choices in order and starts the
 * sub-behavior of the first one whose condition holds, through BehaviorManager. It completes once
 * that child completes, or at once when no condition holds.
 */
using UnityEngine;
using Schemas;

public class ChoiceBehavior : ElevaidBehavior
{
    ChoiceBehaviorType choiceBehaviorType;

    void Start()
    {
        completed = false;
        CustomStart();
    }

    void Update()
    {
        if (subBehavior == null)
        {
            for (int i = 0; i < choiceBehaviorType.Choice.Length; i++)
            {
                if (BooleanCondition.Evaluate(choiceBehaviorType.Choice[i].BooleanCondition, GetComponent<Person>(), target))
                {
                    string newTarget = choiceBehaviorType.Choice[i].SubBehavior.Target;
                    // ParentTarget is a placeholder that makes the child act on this behavior's
                    // own target.
                    if (newTarget == "ParentTarget")
                        newTarget = target;
                    
                    subBehavior = BehaviorManager.behaviorManagerInstance.AddElevaidBehavior(gameObject, choiceBehaviorType.Choice[i].SubBehavior.Name, newTarget, choiceBehaviorType.Choice[i].SubBehavior.BooleanCondition, choiceBehaviorType.Choice[i].SubBehavior.HealthCondition);
                    GetComponent<Person>().currentLeafBehavior = choiceBehaviorType.Choice[i].SubBehavior;
                    
                    return;
                }
            }
            completed = true;
        }
        else if (subBehavior.completed)
        {
            // Tears down the child and its own children, logging their end events, before
            // signalling completion.
            subBehavior.SafelyDestroy();
            completed = true;
        }

    }

    protected virtual void CustomStart()
    {
    }

    protected virtual void CustomChoice()
    {
    }

    /// <summary>
    /// Must be called before the first Update reads choiceBehaviorType; AddElevaidBehavior does
    /// this right after adding the component.
    /// </summary>
    public void SetXML(ChoiceBehaviorType choiceBehaviorType)
    {
        this.choiceBehaviorType = choiceBehaviorType;
    }
}
