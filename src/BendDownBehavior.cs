/*
 * Plays a bent-down walk on this person and reports completion once the animator is in the
 * WalkBentDown state. For the user's passenger, Start takes away player interaction if the
 * controls are enabled, and Update or SafelyDestroy gives it back, again only while those controls
 * stay enabled.
 */
using UnityEngine;

public class BendDownBehavior : ElevaidBehavior
{
    public bool completeAfterMoving;
    private Animator myAnimator;
    public string animationName;
    private Person myPerson;
    private UserControls myUserControls;

    // Use this for initialization
    void Start()
    {
        completed = false;
        completeAfterMoving = false;
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        myPerson = GetComponent<Person>();
        animationName = "WalkBentDown";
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
        if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
        {
            // Enable interaction with user
            if (myPerson is UserPassenger && myUserControls.enabled)
                myUserControls.EnableInteraction();
            // Set on every frame the state holds, and interaction is given back on each of those
            // frames too.
            completed = true;
        }
        else if (!myAnimator.IsInTransition(0))
        {
            // Requested only outside a transition; the person's isBentDown flag is raised right
            // away, before the animation arrives.
            myAnimator.SetBool("BentDown", true);
            myPerson.isBentDown = true;
        }
    }

    override public void SafelyDestroy()
    {
        // Enable interaction with user
        if (myPerson is UserPassenger && myUserControls.enabled)
            myUserControls.EnableInteraction();
        base.SafelyDestroy();
    }
}
