/*
 * Seats a person on the raft of the Slide object named by target. It turns the person to match the
 * free seat the slide picks, places them on it, plays TrySeatingOnRaft and completes once that
 * animation is over. User passengers lose input for the duration and get it back on completion or
 * early destruction.
 */
using UnityEngine;

public class TrySeatingOnRaftBehavior : ElevaidBehavior
{
    bool completeAfterMoving;
    Slide mySlide;
    RaftSeat mySeat;
    UserControls myUserControls;
    Animator myAnimator;
    Person myPerson;
    string animationName;

    void Start()
    {
        completed = false;
        completeAfterMoving = false;

        // GameObject.Find runs in Start, after BehaviorManager has assigned target; the seat is
        // chosen once here and may be null.
        mySlide = GameObject.Find(target).GetComponent<Slide>();
        mySeat = mySlide.GetCloserFreeSeat(transform.position);
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        myPerson = GetComponent<Person>();
        if (myPerson is UserPassenger)
        {
            myUserControls = GetComponent<UserControls>();
            myUserControls.DisableInteraction(false);
        }
        animationName = "TrySeatingOnRaft";
    }

    void Update()
    {

        // Acts only on frames when the animator is not playing TrySeatingOnRaft or TurnOnSpot and
        // is not in a transition; the first such frame after the trigger completes the behavior.
        if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("TurnOnSpot") && !myAnimator.IsInTransition(0))
            {
                if (completeAfterMoving == false)
                {
                    RotateAndSeat();
                }
                else
                {
                    if (myPerson is UserPassenger)
                    {
                        myUserControls.EnableInteraction();
                    }
                    completed = true;
                }
            }
        }
    }

    // Private Methods:

    private void RotateAndSeat()
    {
        if (mySeat != null)
        {
            // Uses the same thresholds as the luggage turn: beyond 40 degrees through the
            // Direction parameter, 5 to 40 by direct rotation, and within 5 the person is moved
            // onto the seat and the animation triggered.
            float req_rotate = Utils.FloorAngle(transform.rotation, mySeat.myGameObject.transform.rotation);

            if (req_rotate > 40.0f || req_rotate < -40.0f)
            {
                myAnimator.SetFloat("Direction", req_rotate);
            }
            else if (req_rotate > 5.0f || req_rotate < -5.0f)
            {
                myAnimator.SetFloat("Direction", 0);
                transform.Rotate(new Vector3(0.0f, req_rotate, 0.0f));
            }
            else
            {
                transform.position = mySeat.myGameObject.transform.position;

                myAnimator.SetFloat("Direction", 0);
                myAnimator.SetTrigger(animationName);

                completeAfterMoving = true;
            }
        }
        else // elevAID: it can happen that the passenger searching for a raft seat is already seated at that moment: this closes an hypothetic loop
        {
            myAnimator.SetFloat("Direction", 0);
            myAnimator.SetTrigger(animationName);

            completeAfterMoving = true;
        }
    }

    public override void SafelyDestroy()
    {
        if (myPerson is UserPassenger && !completed)
        {
            myUserControls.EnableInteraction();
        }

        base.SafelyDestroy();
    }
}
