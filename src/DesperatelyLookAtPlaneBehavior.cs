/*
 * Turns a person toward the plane object and then plays the Desperate animation. It completes once
 * that state has been left, or after 7 seconds in any case. Start points the person's chosenExit
 * at the target and clears their aisle list.
 */
using UnityEngine;

public class DesperatelyLookAtPlaneBehavior : ElevaidBehavior
{
    private bool completeAfterMoving;
    public Transform plane;
    private Animator myAnimator;
    private Person myPerson;
    private string animationName;
    private UserControls myUserControls;
    private float timeElapsed;

    // Use this for initialization
    void Start()
    {
        completed = false;
        completeAfterMoving = false;
        plane = GameObject.Find("PlaneAndPlaceholders").GetComponent<Transform>();
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        myPerson = GetComponent<Person>();
        animationName = "Desperate";
        myPerson.chosenExit = target;
        myPerson.currentAisles.Clear();
        timeElapsed = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        // Turning waits while Desperate or TurnOnSpot is playing or a transition runs. Once
        // turning has started Desperate, leaving that state completes.
        if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
        {
            if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName("TurnOnSpot") && !myAnimator.IsInTransition(0))
            {
                if (completeAfterMoving)
                {
                    completed = true;
                }
                else
                {
                    RotateAndCry();
                }
            }
        }
        timeElapsed += Time.deltaTime;
        // Time-out: after 7 s the animation is requested and completion is forced, whatever the
        // facing.
        if (timeElapsed > 7.0f)
        {
            myAnimator.SetFloat("Direction", 0.0f);
            myAnimator.SetBool(animationName, true);
            completed = true;
        }
    }

    void RotateAndCry()
    {
        // Vector3.Angle is unsigned, 0..180; the sign of the cross product's y turns it toward the
        // plane, negative to the left.
        float angle = Vector3.Angle(transform.forward, plane.position - transform.position) *
            Mathf.Sign(Vector3.Cross(transform.forward, plane.position - transform.position).y);
        // Beyond ±40° the animator's Direction drives a turn. Between 5° and 40° the body snaps by
        // the whole angle in one frame, so 20° is gone at once. Within ±5° Desperate starts.
        if (angle > 40.0f || angle < -40.0f)
        {
            myAnimator.SetFloat("Direction", angle);
        }
        else if(angle > 5.0f || angle < -5.0f)
        {
            myAnimator.SetFloat("Direction", 0.0f);
            transform.Rotate(new Vector3(0, angle, 0));
        }
        else
        {
            myAnimator.SetFloat("Direction", 0.0f);
            myAnimator.SetBool(animationName, true);
            completeAfterMoving = true;
        }
    }
}
