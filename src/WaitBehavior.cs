/*
 * Keeps a person idle until its boolean condition, if one is set, holds for this person and
 * target; with no condition set it never completes itself. For the first second locomotion is
 * driven to a standstill. After that the animator is turned off while the player is beyond
 * noAnimDistance.
 */
using UnityEngine;

public class WaitBehavior : ElevaidBehavior
{
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;

    // Use this for initialization
    void Start()
    {
        completed = false;
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);
        user = GameObject.FindGameObjectWithTag("Player").transform;
        timeFromStart = 0.0f;
    }

    // Update is called once per frame
    void Update ()
    {
        if (booleanConditionType != null && BooleanCondition.Evaluate(booleanConditionType, GetComponent<Person>(), target))
        {
            // Once set, completed is not cleared here, even if the condition later stops holding.
            completed = true;
        }
        if (timeFromStart > 1.0f)
        {
            float distanceFromUser = Utils.FloorDistance(user.transform.position, transform.position);
            if (distanceFromUser > SimulationManager.simulationManagerInstance.noAnimDistance && !animator.IsInTransition(0))
                animator.enabled = false;
            else
                animator.enabled = true;
        }
        else
        {
            // The timer stops counting past 1 s, so this branch and the idle locomotion run only
            // during that first second.
            timeFromStart += Time.deltaTime;
            locomotion.Do(0.0f, 0.0f);
        }
    }

    override public void SafelyDestroy()
    {
        base.SafelyDestroy();
    }
}
