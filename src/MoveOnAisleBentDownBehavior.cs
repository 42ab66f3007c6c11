/*
 * Aisle walk in which the person moves bent down while more than one unit from the destination and
 * stands up for the last unit. Update keeps the base order of path request, path apply and
 * arrival. Between them, it waits for the animator to enter or leave its WalkBentDown state before
 * moving, widens the blocker scan while bent down, and lets the agent rotate the person. Speeds
 * are lower and a stopped person always turns toward the destination. LateUpdate adds a scripted
 * turn while the person is stopped in the bent-down walk.
 */
using System;
using UnityEngine;
using System.Linq;

public class MoveOnAisleBentDownBehavior : MoveOnAisleBehavior
{
    protected override void Update()
    {
        float floorDistance = Utils.FloorDistance(user.position, transform.position);

        if (currentDestination == null)
        {
            currentDestination = targetDestination;

            if (currentDestination != null)
            {
                // Only a destination more than one unit away starts the walk bent down; closer
                // ones are walked upright.
                if(Utils.FloorDistance(transform.position, currentDestination.position) > 1)
                {
                    myAnimator.SetBool("BentDown", true);
                    myPerson.isBentDown = true;
                }
                this.agent.CalculatePath(currentDestination.position, path);
                pathToApply = true;
            }

            return;
        }

        if (pathToApply)
        {
            agent.SetPath(path);
            pathToApply = false;
            myAnimator.enabled = true;
            detectCollisionTime = 0;
            // Call function to immediately detect collisions
            DetectCollisions();
            return;
        }

        // Arrival clears the BentDown parameter and leaves the person as an obstacle.
        if (agent.enabled && AgentDone())
        {
            myAnimator.enabled = true;
            locomotion.Stop();

            agent.radius = 0.2f;
            agent.speed = 1.5f;
            agent.enabled = false;
            obstacle.enabled = true;
            myAnimator.SetBool("BentDown", false);
            completed = true;
            return;
        }

        // Within one unit the person stands up; while the animator is still in WalkBentDown, the
        // agent is held at zero speed and nothing else runs this frame.
        if(Utils.FloorDistance(transform.position, currentDestination.position) <= 1)
        {
            myAnimator.enabled = true;
            myAnimator.SetBool("BentDown", false);
            myPerson.isBentDown = false;
            if(myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkBentDown"))
            {
                agent.speed = 0;
                locomotion.Do(0, 0);
                return;
            }

            // Upright values restore the base scan radii and hand rotation back to the animator.
            movingSphereSize = 0.25f;
            stoppedSphereSize = 0.4f;
            agent.updateRotation = false;
        }
        else
        {
            // While bent down, nothing below runs, collision scans included, until the animator
            // has reached WalkBentDown.
            if(myPerson.isBentDown && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkBentDown"))
            {
                return;
            }
            // Bent down, the scan sphere is larger (0.8 moving, 1 stopped) and the agent rotates
            // the person.
            movingSphereSize = 0.8f;
            stoppedSphereSize = 1f;
            agent.updateRotation = true;
        }

        detectCollisionTime += Time.deltaTime;
        if (detectCollisionTime > Mathf.Max(0.5f, Mathf.Log(floorDistance) / SimulationManager.simulationManagerInstance.noAnimDistance))
        {
            detectCollisionTime = 0f;
            // Call function to periodically detect collisions to reduce calls
            DetectCollisions();
        }

        // Takes 0.04 per frame while the radius is above 0.04; from 0.2 that is about 4 frames.
        if (shouldReduceRadius && agent.radius > 0.04f)
        {
            this.agent.radius -= 0.04f;
            this.agent.speed = Mathf.Min(this.agent.speed, 1.6f);
        }

        // The animator is switched off far from the user only while bent down; upright, it was
        // already enabled above.
        if (myPerson.isBentDown)
        {
            if (floorDistance > SimulationManager.simulationManagerInstance.noAnimDistance && !myAnimator.IsInTransition(0))
            {
                myAnimator.enabled = false;
            }
            else
            {
                myAnimator.enabled = true;
            }
        }

        if (stopped)
        {
            this.agent.speed = 0;
            if (myPerson.currentAisles.Find(x => x.aislePosition == Aisle.AislePosition.FullWidth))
                this.agent.stoppingDistance = 0.7f;

            desiredVelocity = Vector3.zero;

            locomotion.Do(0, 0);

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
            // Rotate
            if (myAnimator.enabled)
            {
                locomotion.Do(0f, angleToRotate);
            }
            else
            {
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
            agent.velocity = desiredVelocity;
            return;
        }

        agent.stoppingDistance = 0.2f;

        // Both cases start from a floor of 0.2; with luggage speed grows 0.5 per second up to
        // 0.75, otherwise 1.5 per second up to 1.5, which is reached about 0.87 s after the floor.
        agent.speed = Mathf.Max(agent.speed, 0.2f);
        if (myPassenger && myPassenger.hasLuggage)
        {
            agent.speed += 0.5f * Time.deltaTime;
            agent.speed = Mathf.Min(agent.speed, 0.75f);
        }
        else
        {
            agent.speed += 1.5f * Time.deltaTime;
            agent.speed = Mathf.Min(agent.speed, 1.5f);
        }

        desiredVelocity = agent.desiredVelocity;

        float desiredSpeed = desiredVelocity.magnitude;
        Vector3 localVelociy = (Quaternion.Inverse(this.transform.rotation) * desiredVelocity.normalized).normalized;
        float angle = Mathf.Atan2(localVelociy.x, localVelociy.z) * 180 / 3.14159f;

        if (desiredSpeed > 1.6f)
        {
            if (angle > 90 || angle < -90)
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
            locomotion.Do(desiredSpeed, 0);
        }

        agent.radius -= 0.002f;

        agent.velocity = desiredVelocity;
    }

    /// <summary>
    /// Runs after the animation update, so this turn is applied on top of the root rotation copied
    /// in OnAnimatorMove; it covers a stopped person still in WalkBentDown and is clamped like the
    /// scripted turn in Update.
    /// </summary>
    private void LateUpdate()
    {
        if(stopped && myAnimator.enabled)
        {
            // Rotate on no movement
            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName("WalkBentDown"))
            {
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
                if (angleToRotate > 0 && angleToRotate > 180 * Time.deltaTime)
                {
                    angleToRotate = UnityEngine.Random.Range(90f, 180f) * Time.deltaTime;
                }
                if (angleToRotate < 0 && angleToRotate < -180 * Time.deltaTime)
                {
                    angleToRotate = -UnityEngine.Random.Range(90f, 180f) * Time.deltaTime;
                }
                transform.Rotate(transform.up, angleToRotate);
            }
        }
    }

    public override void SafelyDestroy()
    {
        // Clears the bent-down animation before the base teardown switches the person to idle.
        myAnimator.SetBool("BentDown", false);
        base.SafelyDestroy();
    }
}
