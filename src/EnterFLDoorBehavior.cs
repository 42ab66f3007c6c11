/*
 * Makes a person exit through a door onto a raft. It waits for the door's free flag, takes the
 * door by clearing the flag, turns to the door's floor heading and triggers ExitOnRaft. When that
 * is over, it frees the door and completes. For the user's passenger, player interaction is
 * disabled in Start and restored on completion or in SafelyDestroy, in each case only while the
 * controls are enabled.
 */
using UnityEngine;

public class EnterFLDoorBehavior : ElevaidBehavior
{
    private bool completeAfterMoving;
    private bool isRotating;
    private Door door;
    private Animator myAnimator;
    private Person myPerson;
    private string animationName;
    private UserControls myUserControls;

    // Use this for initialization
    void Start()
    {
        completed = false;
        completeAfterMoving = false;
        isRotating = false;
        door = GameObject.Find(target).GetComponent<Door>();
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        myPerson = GetComponent<Person>();
        animationName = "ExitOnRaft";
        myPerson.chosenExit = target;
        myPerson.currentAisles.Clear();
        // Disable interaction with user
        if (myPerson is UserPassenger)
        {
            myUserControls = GetComponent<UserControls>();
            if (myUserControls.enabled)
                myUserControls.DisableInteraction(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("TurnOnSpot") && !myAnimator.IsInTransition(0))
            {
                if (completeAfterMoving)
                {
                    // Enable interaction with user
                    if (myPerson is UserPassenger && myUserControls.enabled)
                        myUserControls.EnableInteraction();
                    door.free = true;
                    completed = true;
                }
                else if (isRotating)
                {
                    // Once rotation has begun, this person already holds the door, so turning goes
                    // on without checking free.
                    RotateAndExit();
                }
                else if (door.free)
                {
                    // Clearing free makes the door exclusive: others running this behavior wait at
                    // this check until this person completes and sets it back.
                    door.free = false;
                    RotateAndExit();
                }
            }
        }
    }

    void RotateAndExit()
    {
        // Used as signed degrees. Beyond ±40 the animator turns via Direction, from 5 to 40 the
        // body is snapped in one frame, and within 5 the exit is triggered.
        float angle = Utils.FloorAngle(transform.rotation, door.transform.rotation);
        if (angle > 40.0f || angle < -40.0f)
        {
            isRotating = true;
            myAnimator.SetFloat("Direction", angle);
        }
        else if (angle > 5.0f || angle < -5.0f)
        {
            isRotating = true;
            myAnimator.SetFloat("Direction", 0.0f);
            transform.Rotate(new Vector3(0, angle, 0));
        }
        else
        {
            isRotating = false;
            myAnimator.SetFloat("Direction", 0.0f);
			// A trigger fires once. Completion then comes on the first frame that is in neither
			// ExitOnRaft nor TurnOnSpot nor a transition.
			myAnimator.SetTrigger(animationName);
            completeAfterMoving = true;
        }
    }

    override public void SafelyDestroy()
    {
        // Gives back the player's input only if completion has not already done so; a door taken
        // by this person and not yet freed is freed.
        if (!completed && myPerson is UserPassenger && myUserControls.enabled)
            myUserControls.EnableInteraction();
        if (!completed && (isRotating || completeAfterMoving))
            door.free = true;
        base.SafelyDestroy();
    }
}
