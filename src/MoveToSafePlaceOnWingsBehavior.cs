using UnityEngine;

/// <summary>
/// Drives a NavMeshAgent to the "SafePlace" child of the wing named by target, steering by the
/// animator near the player and by the agent far from it.
/// </summary>
public class MoveToSafePlaceOnWingsBehavior : ElevaidBehavior {
    private NavMeshAgent agent;
    private NavMeshObstacle obstacle;
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Vector3 desiredVelocity;
    private Transform user;

    // Use this for initialization
	void Start ()
    {
        // Find the player, useful for distance evaluation to manage animations accordingly
        user = GameObject.FindGameObjectWithTag("Player").transform;
        // Setup my navigation agent and disable the obstacle until I reach destination
        obstacle = GetComponent<NavMeshObstacle>();
        // Agent and obstacle must not be active at once on the same body, so the obstacle waits
        // until arrival.
        obstacle.enabled = false;
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        agent.enabled = true;
        // Starting at 0 lets the ramp in Update accelerate from standstill.
        agent.speed = 0.0f;
        // Find out where my goal is
        GameObject wingGameObject = GameObject.Find(target);
        agent.SetDestination(wingGameObject.transform.FindChild("SafePlace").position);
        // Setup animator and locomotion
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);
    }
	
    void OnAnimatorMove()
    {
        transform.rotation = animator.rootRotation;
    }

    bool AgentDone()
    {
        // A pending path reports an unreliable remainingDistance, so arrival is only tested once
        // pathing has finished.
        return !agent.pathPending && AgentStopping();
    }

    bool AgentStopping()
    {
        return agent.remainingDistance <= agent.stoppingDistance;
    }

	// Update is called once per frame
	void Update () 
    {
        // If destination is reached then complete
        if (agent.enabled && AgentDone())
        {
            // On arrival the person becomes an obstacle with slightly wider collider, so later
            // arrivals stop around it.
            agent.enabled = false;
            obstacle.enabled = true;
            animator.enabled = true;
            locomotion.Stop();
            obstacle.radius = 0.3f;
            (GetComponent<Collider>() as CapsuleCollider).radius = 0.35f;
            completed = true;
        }
        else
        {
            // Disable the animator or keep it working based on distance from the player
            float distanceFromUser = Utils.FloorDistance(user.transform.position, transform.position);
            if (distanceFromUser > SimulationManager.simulationManagerInstance.noAnimDistance && !animator.IsInTransition(0))
            {
                // Far from the player the agent owns rotation because no root rotation is applied
                // while the animator is off.
                agent.updateRotation = true;
                animator.enabled = false;
            }
            else
            {
                agent.updateRotation = false;
                animator.enabled = true;
            }
            // Keep a walking or running speed
            agent.speed = Mathf.Max(agent.speed, 0.4f);
            agent.speed += 1.5f * Time.deltaTime;
            agent.speed = Mathf.Min(agent.speed, 3.5f);
            // Look towards the safe place
            desiredVelocity = agent.desiredVelocity;
            // Move forward
            float distanceFromTarget = desiredVelocity.magnitude;
            // The desired direction in local space gives a signed yaw; e.g. a target on the right
            // gives about +90.
            Vector3 versor = (Quaternion.Inverse(transform.rotation) * desiredVelocity.normalized).normalized;
            float angle = Mathf.Atan2(versor.x, versor.z) * 180.0f / 3.14159f;
            // Above 1.6 a turn up to 90 degrees is taken while walking; slower, anything past 40
            // stops the agent and turns on the spot.
            if (distanceFromTarget > 1.6f)
            {
                if (angle > 90.0f || angle < -90.0f)
                {
                    agent.speed = 0.0f;
                    desiredVelocity = Vector3.zero;
                    if (animator.enabled)
                        locomotion.Do(0.0f, angle);
                    else
                        transform.Rotate(new Vector3(0.0f, angle, 0.0f));
                }
                else
                {
                    if (animator.enabled)
                        locomotion.Do(distanceFromTarget, angle);
                }
            }
            else if (angle > 40.0f || angle < -40.0f)
            {
                agent.speed = 0.0f;
                desiredVelocity = Vector3.zero;
                if (animator.enabled)
                    locomotion.Do(0.0f, angle);
                else
                    transform.Rotate(new Vector3(0.0f, angle, 0.0f));
            }
            else
            {
                if (animator.enabled)
                    locomotion.Do(distanceFromTarget, 0);
            }
            // Writing velocity back to the agent makes the zeroed value during turns stop it in
            // place.
            agent.velocity = desiredVelocity;
        }
    }

    void OnTriggerStay(Collider other)
    {
        NavMeshObstacle navMeshObstacle = other.GetComponent<NavMeshObstacle>();
        if (navMeshObstacle && navMeshObstacle.enabled)
        {
            // Queuing behind an obstacle slows to about 0.5 and grows stoppingDistance by its own
            // size per second, capped at 1.0, so arrival can be declared short of the goal.
            if (agent.speed > 0.5f)
                agent.speed -= 3.0f * Time.deltaTime;
            agent.stoppingDistance = Mathf.Min(agent.stoppingDistance + agent.stoppingDistance * Time.deltaTime, 1.0f);
        }
    }

    override public void SafelyDestroy()
    {
        agent.enabled = false;
        obstacle.enabled = true;
        animator.enabled = true;
        locomotion.Stop();
        base.SafelyDestroy();
    }
}
