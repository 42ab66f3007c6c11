/*
 * Base behavior component: carries the name, target and conditions set by BehaviorManager, a
 * completed flag that parents poll and an optional child. SafelyDestroy removes the child first,
 * logs the end event, then destroys itself.
 */
using UnityEngine;
using System.Xml.Schema;
using System.Xml.Serialization;
using Schemas;

public abstract class ElevaidBehavior : MonoBehaviour
{
    public string behaviorName;
    public string target;
    public HealthConditionType healthCondition;
    public BooleanConditionType booleanConditionType;
    public bool completed;
    public ElevaidBehavior subBehavior;

    public virtual void SafelyDestroy()
    {
        if (subBehavior)
            subBehavior.SafelyDestroy();

        SimulationManager.simulationManagerInstance.EnqueueRuntimeEvent(gameObject, behaviorName, target, false);
        Destroy(this);
    }
}
