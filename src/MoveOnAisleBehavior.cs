/*
 * Walks a person along the aisle to the "AislePlace" child of the object named by target, using a
 * NavMeshAgent for the path and an animator-driven locomotion wrapper for steps and turns. Update
 * runs as a small state machine. One frame requests a path and the next applies it and scans for
 * blockers. After that, every frame checks for arrival, rescans for blockers on a distance-based
 * interval, and either turns toward the destination while stopped or ramps up speed and walks.
 * DetectCollisions fills the collided lists and sets stopped, which Update reads until the next
 * scan. IsPersonOnMyWay is also called on other instances to test whether two people block each
 * other. On arrival or SafelyDestroy the agent is switched off and a NavMeshObstacle switched on,
 * so others path around the person.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MoveOnAisleBehavior : ElevaidBehavior
{
    /// <summary>
    /// Stays null until the first Update copies targetDestination into it; while it is null, Update
    /// does nothing but that copy and the path request.
    /// </summary>
    public Transform currentDestination;
    /// <summary>
    /// Recomputed only by DetectCollisions, so it holds between scans; while it is set, Update
    /// turns in place instead of walking.
    /// </summary>
    public bool stopped;

    protected NavMeshAgent agent;
    protected NavMeshObstacle obstacle;
    protected Animator myAnimator;
    protected Person myPerson;
    protected Passenger myPassenger;
    protected ElevaidLocomotion locomotion;
    /// <summary>
    /// Seconds since the last blocker scan, compared in Update against an interval that grows with
    /// the distance to the user.
    /// </summary>
    protected float detectCollisionTime;

    public Transform user;
    /// <summary>
    /// Set by DetectCollisions when the user is inside the scan sphere and has no seat or a seat in
    /// row 0; IsStoppedByUser also requires the user to be ahead.
    /// </summary>
    public bool hitByUser;
    protected List<Passenger> collidedPassengers;
    protected List<CrewMember> collidedCrewMembers;
    protected List<Transform> collidedStepCubes;
    protected Transform targetDestination;
    /// <summary>
    /// Set when this person and another moving person are each on the other's way; while it is set,
    /// Update shrinks the agent radius so they can squeeze past instead of both stopping.
    /// </summary>
    protected bool shouldReduceRadius;

    protected NavMeshPath path;
    /// <summary>
    /// Splits path setup over two frames: CalculatePath fills path on one frame and SetPath applies
    /// it on the next.
    /// </summary>
    protected bool pathToApply;

    protected Vector3 desiredVelocity;

    /// <summary>
    /// Scan radius while walking, with the stopped one below; because the stopped sphere is larger,
    /// a blocker must move further away before a stopped person starts again.
    /// </summary>
    protected float movingSphereSize;
    protected float stoppedSphereSize;

    public Collider[] collidedObjects;

    // Use this for initialization
    protected virtual void Start()
    {
        user = GameObject.FindGameObjectWithTag("Player").transform;
        collidedPassengers = new List<Passenger>();
        collidedCrewMembers = new List<CrewMember>();
        collidedStepCubes = new List<Transform>();
        obstacle = GetComponent<NavMeshObstacle>();
        // The obstacle stays off while the agent moves the person; Update's arrival branch and
        // SafelyDestroy swap the two when the walk ends.
        obstacle.enabled = false;
        myPerson = GetComponent<Person>();
        myPassenger = myPerson as Passenger;
        agent = GetComponent<NavMeshAgent>();
        agent.enabled = true;
        agent.radius = 0.2f;
        // Rotation normally comes from the animator's root rotation copied in OnAnimatorMove;
        // Update hands it to the agent only when the animator is switched off.
        agent.updateRotation = false;
        // Update lifts this to a per-case floor on the first walking frame and accelerates from
        // there.
        agent.speed = 0;

        // Requires an object named target with an AislePlace child; the destination is that child,
        // not the object itself.
        targetDestination = UnityEngine.GameObject.Find(target).transform.FindChild("AislePlace").transform;
        path = new NavMeshPath();
        pathToApply = false;
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        myAnimator.SetBool("OnSeatBlock", false);
        myAnimator.SetInteger("IdleVariant", 0);

        locomotion = new ElevaidLocomotion(myAnimator);
        locomotion.Stop();

        // float.MaxValue makes the periodic check in Update fire at once if it is reached before a
        // path has been applied; applying a path resets it to 0.
        detectCollisionTime = float.MaxValue;

        movingSphereSize = 0.25f;
        stoppedSphereSize = 0.4f;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Horizontal distance to the user decides both the scan interval and whether the animator
        // is switched off for this person.
        float floorDistance = Utils.FloorDistance(this.user.position, this.transform.position);

        if (currentDestination == null)
        {
            // First frame: adopt the target and request a path; nothing else runs until the next
            // frame.
            currentDestination = targetDestination;

            if (currentDestination != null)
            {
                this.agent.CalculatePath(currentDestination.position, path);
                pathToApply = true;
            }

            return;
        }

        if (pathToApply)
        {
            // Second frame: apply the path and scan right away, so stopped is valid before the
            // first step.
            agent.SetPath(path);
            pathToApply = false;
            myAnimator.enabled = true;
            detectCollisionTime = 0;
            // Call function to immediately detect collisions
            DetectCollisions();
            return;
        }

        // agent.enabled is false after this block, so arrival is handled once; the person is left
        // idle as an obstacle for others to avoid.
        if (agent.enabled && AgentDone())
        {
            myAnimator.enabled = true;
            locomotion.Stop();

            agent.radius = 0.2f;
            agent.speed = 1.5f;
            agent.enabled = false;
            obstacle.enabled = true;
            myAnimator.SetInteger("IdleVariant", 0);
            myAnimator.CrossFade("Locomotion.Idle", 0);
            completed = true;
            return;
        }

        detectCollisionTime += Time.deltaTime;
        // The interval is ln(floorDistance)/noAnimDistance seconds, never below 0.5. For example,
        // with noAnimDistance 2 and the user 20 units away, ln 20 ≈ 3.0 gives about 1.5 s. A
        // distance of 0 gives -Infinity from Log, so the 0.5 floor applies.
        if (detectCollisionTime > Mathf.Max(0.5f, Mathf.Log(floorDistance) / SimulationManager.simulationManagerInstance.noAnimDistance))
        {
            detectCollisionTime = 0f;
            // Call function to periodically detect collisions to reduce calls
            DetectCollisions();
        }

        // Runs every frame while the flag from the last scan is set, taking 0.03 off the radius
        // until it is at or below 0.05 (from 0.2 that is about 5 frames) and capping speed at 1.6.
        if (shouldReduceRadius && agent.radius > 0.05f)
        {
            this.agent.radius -= 0.03f;
            this.agent.speed = Mathf.Min(this.agent.speed, 1.6f);
        }

        // Beyond noAnimDistance from the user the animator is turned off and the agent rotates the
        // person; while an animator transition is running the animator stays on, so a blend is not
        // cut off.
        if (floorDistance > SimulationManager.simulationManagerInstance.noAnimDistance && !myAnimator.IsInTransition(0))
        {
            // Calculate rotation using script
            agent.updateRotation = true;
            // Disable animator to avoid unnecesary calculations
            myAnimator.enabled = false;
        }
        else
        {
            // Calculate rotation using animator
            agent.updateRotation = false;
            // Activate the animator
            myAnimator.enabled = true;
        }

        if (stopped)
        {
            this.agent.speed = 0;
            // Find returns null when no full-width aisle is current, which the bool test treats as
            // false; inside such an aisle the larger stopping distance lets AgentDone count the
            // person as arrived from further away.
            if (myPerson.currentAisles.Find(x => x.aislePosition == Aisle.AislePosition.FullWidth))
                this.agent.stoppingDistance = 0.7f;

            desiredVelocity = Vector3.zero;

            locomotion.Do(0, 0);

            // Signed yaw difference toward the destination, folded into -180..180; for example, a
            // destination bearing of 350 while facing 10 gives -340, which becomes +20.
            Quaternion lookRotation = Quaternion.LookRotation(currentDestination.position - this.transform.position);
            float angleToCenter = lookRotation.eulerAngles.y;
            float angleToRotate = angleToCenter - this.transform.rotation.eulerAngles.y;
            if (angleToRotate < -180)
            {
                angleToRotate += 360;
            }
            else if (angleToRotate > 180)
            {
                angleToRotate -= 360;
            }
            // Differences within ±30 degrees count as already facing the destination.
            if (angleToRotate > 30 || angleToRotate < -30)
            {
                // Rotate
                if (myAnimator.enabled)
                {
                    locomotion.Do(0f, angleToRotate);
                }
                else
                {
                    // Without the animator, the turn is limited to a random 90–180 degrees per
                    // second. With deltaTime 0.02, any turn above 3.6 degrees becomes 1.8–3.6
                    // degrees this frame, so a large turn spreads over several frames.
                    if (angleToRotate > 0 && angleToRotate > 180 * Time.deltaTime)
                    {
                        angleToRotate = UnityEngine.Random.Range(90f, 180f) * Time.deltaTime;
                    }
                    if (angleToRotate < 0 && angleToRotate < -180 * Time.deltaTime)
                    {
                        angleToRotate = -UnityEngine.Random.Range(90f, 180f) * Time.deltaTime;
                    }
                    this.transform.Rotate(this.transform.up, angleToRotate);
                }
            }
            else
            {
                // Idle
                if (myAnimator.enabled)
                {
                    // Random.Range with ints excludes the upper bound, so the variant is -1 to 7.
                    myAnimator.SetInteger("IdleVariant", UnityEngine.Random.Range(-1, 8));
                }
            }
            // Overwrites the agent's velocity with zero so it does not drift while stopped.
            agent.velocity = desiredVelocity;
            return;
        }

        agent.stoppingDistance = 0.2f;
        myAnimator.SetInteger("IdleVariant", 0);

        // myPassenger is null for people who are not passengers, so they take the faster branch.
        if (myPassenger && myPassenger.hasLuggage)
        {
            // Speed is raised to a floor, then accelerated, then capped: with luggage the floor is
            // 0.1, the gain +0.1 per second and the cap 0.4.
            agent.speed = Mathf.Max(agent.speed, 0.1f);
            agent.speed += 0.1f * Time.deltaTime;
            agent.speed = Mathf.Min(agent.speed, 0.4f);
        }
        else
        {
            // Without luggage the floor is 0.8, the gain +1.5 per second and the cap 3.4, so the
            // cap is reached about 1.7 s after leaving the floor.
            agent.speed = Mathf.Max(agent.speed, 0.8f);
            agent.speed += 1.5f * Time.deltaTime;
            agent.speed = Mathf.Min(agent.speed, 3.4f);
        }

        desiredVelocity = agent.desiredVelocity;

        float desiredSpeed = desiredVelocity.magnitude;
        // The direction is rotated into the person's local frame; Atan2(x, z) in degrees gives 0
        // straight ahead, positive to the right and ±180 behind.
        Vector3 localVelociy = (Quaternion.Inverse(this.transform.rotation) * desiredVelocity.normalized).normalized;
        float angle = Mathf.Atan2(localVelociy.x, localVelociy.z) * 180 / 3.14159f;

        // Fast movement keeps walking through turns of up to ±90 degrees; slower movement stops
        // and turns in place beyond ±40.
        if (desiredSpeed > 1.6f)
        {
            if (angle > 90 || angle < -90)
            {
                // Speed and velocity are zeroed so the person turns on the spot; speed then ramps
                // up again from its floor on later frames.
                this.agent.speed = 0;
                desiredVelocity = Vector3.zero;
                if (myAnimator.enabled)
                {
                    locomotion.Do(0f, angle);
                }
                else
                {
                    this.transform.Rotate(new Vector3(0f, angle, 0f));
                }
            }
            else
            {
                locomotion.Do(desiredSpeed, angle);
            }
        }
        else if (angle > 40 || angle < -40)
        {
            this.agent.speed = 0;
            desiredVelocity = Vector3.zero;
            if (myAnimator.enabled)
            {
                locomotion.Do(0f, angle);
            }
            else
            {
                this.transform.Rotate(new Vector3(0f, angle, 0f));
            }
        }
        else if (myAnimator.enabled)
        {
            // Small angles walk straight with no turn input; with the animator off nothing is
            // sent, and the agent's own rotation steers.
            locomotion.Do(desiredSpeed, 0);
        }

        // Shrinks by 0.002 per frame until the next scan resets it to 0.2; at 60 frames per second
        // over a 0.5 s interval it falls to about 0.14.
        agent.radius -= 0.002f;

        agent.velocity = desiredVelocity;
    }

    /// <summary>
    /// Defining this method stops the animator from applying root motion by itself; only its
    /// rotation is copied, so position stays under the agent.
    /// </summary>
    protected void OnAnimatorMove()
    {
        transform.rotation = myAnimator.rootRotation;
    }

    /// <summary>
    /// True once the path has been computed and the remaining distance is within the stopping
    /// distance: 0.2 while walking, or 0.7 after being stopped in a full-width aisle.
    /// </summary>
    protected bool AgentDone()
    {
        return !agent.pathPending && AgentStopping();
    }

    protected bool AgentStopping()
    {
        return agent.remainingDistance <= agent.stoppingDistance;
    }

    /// <summary>
    /// Rebuilds the blocker lists from one sphere overlap and recomputes stopped; it also restores
    /// the agent radius to 0.2, undoing the shrinking done in Update.
    /// </summary>
    protected void DetectCollisions()
    {
        agent.radius = 0.2f;
        collidedPassengers.Clear();
        collidedCrewMembers.Clear();
        collidedStepCubes.Clear();
        hitByUser = false;
        
        float sphereSize = movingSphereSize;
        if(stopped)
        {
            sphereSize = stoppedSphereSize;
        }
        
        // The sphere is centred one unit above the person's origin.
        collidedObjects = Physics.OverlapSphere(transform.position + new Vector3(0, 1f, 0), sphereSize);
        foreach (Collider collidedObject in collidedObjects)
        {
            // Colliders are tested as user, then passenger, then crew member, then step cube; each
            // continue ensures a collider is counted under its first match only.
            UserPassenger user = collidedObject.GetComponent<UserPassenger>();
            if (user)
            {
                // A user seated in any row other than 0 never blocks.
                if(user.GetCurrentSeat() == null || user.GetCurrentSeat().row == 0)
                {
                    hitByUser = true;
                }
                continue;
            }

            Passenger passenger = collidedObject.GetComponent<Passenger>();
            if (passenger && passenger != myPerson)
            {
                collidedPassengers.Add(passenger);
                continue;
            }

            CrewMember crewMember = collidedObject.GetComponent<CrewMember>();
            if (crewMember && crewMember != myPerson)
            {
                collidedCrewMembers.Add(crewMember);
                continue;
            }

            if (collidedObject.name.Contains("StepCube"))
            {
                collidedStepCubes.Add(collidedObject.transform);
                continue;
            }
        }
        shouldReduceRadius = false;
        // shouldReduceRadius was cleared above and only IsStoppedByPerson sets it again; the ||
        // chain stops at the first check that returns true, so later checks may not run.
        stopped = this.IsStoppedByUser() ||
            this.IsStoppedByOtherPassenger() ||
            this.IsStoppedByCrewMember() ||
            this.IsStoppedByStepCube();
    }

    protected bool IsStoppedByUser()
    {
        // The user blocks only when nearer the target than this person by more than 0.1.
        if (hitByUser &&
            Utils.FloorDistance(transform.position, targetDestination.position) > Utils.FloorDistance(user.position, targetDestination.position) + 0.1f)
        {
            return true;
        }
        
        return false;
    }

    protected bool IsStoppedByOtherPassenger()
    {
        foreach(Passenger passenger in collidedPassengers)
        {
            if(this.IsStoppedByPerson(passenger))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Decides whether otherPerson blocks this one; used for passengers and for crew members
    /// walking the aisle.
    /// </summary>
    protected bool IsStoppedByPerson(Person otherPerson)
    {
        NavMeshObstacle otherPassengerObstacle = otherPerson.GetComponent<NavMeshObstacle>();
        MoveOnAisleBehavior otherPassengerMoveOnAisle = otherPerson.GetComponent<MoveOnAisleBehavior>();

        // Parses as (!obstacle && !behavior) || seated: a seated person, or one neither standing
        // as an obstacle nor walking the aisle, never blocks. This return also ensures
        // otherPassengerMoveOnAisle exists below whenever the obstacle is off.
        if (!otherPassengerObstacle.enabled && !otherPassengerMoveOnAisle || otherPerson.currentSeat != null)
        {
            return false;
        }

        // A standing person, or one without a destination yet, blocks only when between this
        // person and the destination.
        if (otherPassengerObstacle.enabled || otherPassengerMoveOnAisle.currentDestination == null)
        {   // Other passenger doesn't have somewhere to go
            if(this.IsPersonOnMyWay(otherPerson))
            {
                return true;
            }
            return false;
        }

        if (this.IsPersonOnMyWay(otherPerson))
        {   // Both passenger are going to same destination
            // Each is on the other's way, so neither stops; the flag makes Update shrink this
            // agent's radius instead.
            if(otherPassengerMoveOnAisle.IsPersonOnMyWay(myPerson))
            {
                // Both passengers want to go the same place. Therefore they should stop for each other
                shouldReduceRadius = true;
                return false;
            }
            // Only the other is on this person's way, so this person yields.
            return true;
        }

        return false;
    }

    protected bool IsStoppedByCrewMember()
    {
        foreach (CrewMember crewMember in collidedCrewMembers)
        {
            if (crewMember.currentLeafBehavior.Name == null)
            {
                continue;
            }

            // Wait blocks whatever the crew member's target; the other three states block only
            // when their behavior's target equals this person's target.
            if (crewMember.currentLeafBehavior.Name == "Wait" ||
                (crewMember.currentLeafBehavior.Name == "BlockExit" && crewMember.GetComponent<BlockExitBehavior>().target.Equals(this.target)) ||
                (crewMember.currentLeafBehavior.Name == "StandBack" && crewMember.GetComponent<StandBackBehavior>().target.Equals(this.target)) ||
                (crewMember.currentLeafBehavior.Name == "OpenFloorLevelDoor" && crewMember.GetComponent<OpenFloorLevelDoorBehavior>().target.Equals(this.target))
                )
            {
                // Crew in these states block only when they are nearer this person's destination;
                // the others are still checked.
                if(Utils.FloorDistance(crewMember.transform.position, currentDestination.position) < Utils.FloorDistance(this.transform.position, currentDestination.position))
                {
                    return true;
                }
                continue;
            }
            
            // Crew managing the exit flow never block.
            if (crewMember.currentLeafBehavior.Name == "ManageFlowOnExit")
            {
                continue;
            }

            // Crew walking the aisle are judged like passengers; any other behavior name is
            // ignored.
            if(crewMember.currentLeafBehavior.Name == "MoveOnAisle" && 
                this.IsStoppedByPerson(crewMember))
            {
                return true;
            }
        }

        return false;
    }

    protected bool IsStoppedByStepCube()
    {
        foreach (Transform stepCube in collidedStepCubes)
        {
            // Unity's null test skips step cubes destroyed since the scan; a cube blocks when it
            // is nearer the target than this person.
            if (stepCube && Utils.FloorDistance(transform.position, targetDestination.position) > Utils.FloorDistance(stepCube.position, targetDestination.position))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Leaves the person idle and standing as an obstacle before the base teardown, the same end
    /// state as the arrival branch of Update.
    /// </summary>
    public override void SafelyDestroy()
    {
        myAnimator.enabled = true;
        locomotion.Stop();
        myAnimator.SetInteger("IdleVariant", 0);
        myAnimator.CrossFade("Locomotion.Idle", 0);

        agent.radius = 0.2f;
        agent.speed = 1.5f;
        agent.stoppingDistance = 0.15f;
        agent.enabled = false;
        obstacle.enabled = true;
        base.SafelyDestroy();
    }

    /// <summary>
    /// Tests whether otherPerson lies strictly between this person and currentDestination along
    /// world z. In a full-width aisle whose collider contains the destination, lying between them
    /// along world x is also enough.
    /// </summary>
    public bool IsPersonOnMyWay(Person otherPerson)
    {

        // Get local offset of destination
        float localDestinationOffsetZ = this.currentDestination.transform.position.z;
        float localPositionOffsetZ = this.transform.position.z;
        // Orders the two values so localDestinationOffsetZ holds the smaller one; for example,
        // position 5 and destination 2 give the open range 2 to 5, so someone at 3 is on the way
        // and someone at exactly 5 is not.
        if (localDestinationOffsetZ > localPositionOffsetZ)
        {
            var tmpOffsetZ = localDestinationOffsetZ;
            localDestinationOffsetZ = localPositionOffsetZ;
            localPositionOffsetZ = tmpOffsetZ;
        }

        // Null when no full-width aisle is current, which leaves only the z test.
        Aisle commonAisle = myPerson.currentAisles.Find(x => x.aislePosition == Aisle.AislePosition.FullWidth);
        if (commonAisle != null)
        {
            if (commonAisle.GetComponent<Collider>().bounds.Contains(this.currentDestination.position))
            {
                // Get local offset of destination
                float localDestinationOffsetX = this.currentDestination.transform.position.x;
                float localPositionOffsetX = this.transform.position.x;
                if (localDestinationOffsetX > localPositionOffsetX)
                {
                    var tmpOffsetX = localDestinationOffsetX;
                    localDestinationOffsetX = localPositionOffsetX;
                    localPositionOffsetX = tmpOffsetX;
                }
                return (otherPerson.transform.position.z > localDestinationOffsetZ &&
                    otherPerson.transform.position.z < localPositionOffsetZ) ||
                    (otherPerson.transform.position.x > localDestinationOffsetX &&
                    otherPerson.transform.position.x < localPositionOffsetX);
            }
        }

        return otherPerson.transform.position.z > localDestinationOffsetZ &&
            otherPerson.transform.position.z < localPositionOffsetZ;
    }
}
