/*
 * Drives a person into a brace pose. On each frame outside an animator transition it computes a
 * BraceDistance for the animator and sets Brace. This goes on until the KeepBracePosition state
 * has been seen; the next frame outside a transition then marks the person as bracing and
 * completes.
 */
using UnityEngine;

public class BraceBehavior : ElevaidBehavior
{
    private bool completeAfterMoving;
    private Animator myAnimator;
    private string animationName;
    private Person myPerson;

    // Use this for initialization
    void Start()
    {
        completed = false;
        completeAfterMoving = false;
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        myPerson = GetComponent<Person>();
        animationName = "KeepBracePosition";
    }

    // Update is called once per frame
    void Update()
    {
        if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
        {
            // Latched: once the state has been seen, this stays true even after the state is left.
            completeAfterMoving = true;
        }
        if (!myAnimator.IsInTransition(0))
        {
            if (completeAfterMoving)
            {
                myPerson.isBracing = true;
                completed = true;
            }
            else
            {
                // Find distance to an obstacle
                float braceDistance = 0.5f;
                if (myPerson is CrewMember)
                {
                    // Crew members brace with distance 0 and skip both the raycast and the
                    // position lock.
                    braceDistance = 0.0f;
                }
                else
                {
                    // Lock parent in brace position
                    transform.localPosition = Vector3.zero;
                    // Raycast to find obstacle with the mask BraceTarget
                    Transform head = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head");
                    if (head)
                    {
                        RaycastHit hit;
                        int layerMask = 1 << LayerMask.NameToLayer("BraceTarget");
                        // The ray runs along world +Z, not the head's facing, for up to 10 units,
                        // and only on the BraceTarget layer. Hits at 5 or more are ignored, which
                        // keeps the 0.5 default.
                        if (Physics.Raycast(head.position, Vector3.forward, out hit, 10.0f, layerMask))
                        {
                            if (hit.distance < 5.0f)
                                braceDistance = hit.distance;
                        }
                    }
                    // Adjust brace distance to different types of people
                    if (myPerson is UserPassenger)
                    {
                        // Example: a hit at 0.8 gives 0.65 for the user's passenger and 0.78 for
                        // others. With no hit, others get 0.48.
                        braceDistance -= 0.15f;
                    }
                    else
                    {
                        braceDistance -= 0.02f;
                    }
                }
                myAnimator.SetFloat("BraceDistance", braceDistance);
                myAnimator.SetBool("Brace", true);
            }
        }
    }

    override public void SafelyDestroy()
    {
        myPerson.isBracing = true;
        base.SafelyDestroy();
    }
}
