/*
 * Walks a person over the nav mesh to the SlidePlace child of the target, steering the animation
 * from the agent's desired velocity. On arrival the agent is switched off and the obstacle on,
 * with obstacle radius 0.3 and capsule radius 0.35, and the behavior completes. Beyond
 * noAnimDistance from the player the animator is disabled and the agent turns the body. Nearer the
 * player, OnAnimatorMove applies root rotation only. Touching another enabled obstacle slows the
 * agent and lengthens its stopping distance.
 */
using UnityEngine;

public class MoveToWingSlideBehavior : ElevaidBehavior {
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
        // Kept off while travelling and switched on only at arrival, when the agent is switched
        // off.
        obstacle.enabled = false;
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        agent.enabled = true;
        // From 0, each Update raises speed to a 0.4 floor, then adds 1.5 per second up to 3.5;
        // after 2 s it is about 3.4.
        agent.speed = 0.0f;
        // Find out where my goal is
        GameObject wingGameObject = GameObject.Find(target);
        agent.SetDestination(wingGameObject.transform.FindChild("SlidePlace").position);
        // Setup animator and locomotion
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);
    }
	
    void OnAnimatorMove()
    {
        // Position is left to the agent; only the root rotation is taken from the animation.
        transform.rotation = animator.rootRotation;
    }

    bool AgentDone()
    {
        // pathPending is checked first because remainingDistance is not valid until the path has
        // been computed.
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
                // With the animator off, OnAnimatorMove no longer turns the body, so the agent
                // rotates it instead.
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
            // Look towards the slide place
            desiredVelocity = agent.desiredVelocity;
            // Move forward
            float distanceFromTarget = desiredVelocity.magnitude;
            // Brings the desired velocity into local space. Atan2(x, z) then gives signed degrees
            // from forward, positive to the right; local (1,0,1) gives 45.
            Vector3 versor = (Quaternion.Inverse(transform.rotation) * desiredVelocity.normalized).normalized;
            float angle = Mathf.Atan2(versor.x, versor.z) * 180.0f / 3.14159f;
            // The magnitude is the agent's desired speed. It serves as the locomotion speed and
            // picks the turn limit: above 1.6 the person stops to turn only past 90°, at or below
            // 1.6 already past 40°.
            if (distanceFromTarget > 1.6f)
            {
                if (angle > 90.0f || angle < -90.0f)
                {
                    agent.speed = 0.0f;
                    // Zeroed so that the agent.velocity assignment at the end halts the agent
                    // while it turns on the spot.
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
            agent.velocity = desiredVelocity;
        }
    }

    void OnTriggerStay(Collider other)
    {
        NavMeshObstacle navMeshObstacle = other.GetComponent<NavMeshObstacle>();
        if (navMeshObstacle && navMeshObstacle.enabled)
        {
            if (agent.speed > 0.5f)
                agent.speed -= 3.0f * Time.deltaTime;
            // Grows in proportion to itself: 0.5 becomes about 0.51 after a 0.02 s frame, up to
            // 1.0. A stopping distance of 0 never grows. Arrival can thus be declared short of
            // SlidePlace.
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
