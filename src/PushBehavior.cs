/*
 * Plays a push animation for a passenger and marks the behavior completed when it is over. Start
 * picks the animator state and trigger from the Seated and OnSeatBlock flags. Update fires the
 * trigger the first time the animator is outside that state and not transitioning. When the state
 * is entered, the WrongBehavior clip is queued with a one-second delay. Once the animator has left
 * the state again, the behavior completes. A passenger carrying luggage has its right hand pinned
 * by IK to where it was at Start.
 */
using UnityEngine;

/// <summary>
/// Used when the person has to push somebody else to get past
/// </summary>
public class PushBehavior : ElevaidBehavior
{
    private bool completeAfterMoving;
    private Passenger myPassenger;
    private Animator myAnimator;
    private AudioSource myAudioSource;
    private bool hasClipToPlay;
    private string animationName;
    private string triggerName;

    private Vector3 originalHandPosition;
    private Quaternion originalHandRotation;

    // Use this for initialization
    private void Start()
    {
        completed = false;
        completeAfterMoving = false;
        this.myPassenger = this.GetComponent<Passenger>();
        myAnimator = this.GetComponent<Animator>();
        myAnimator.enabled = true;

        if (myAnimator.GetBool("Seated"))
        {
            animationName = "PushSeated";
            // Seated and seat-block pushes append the target to the trigger name, so a target X
            // gives PushX; pushes on the aisle always use PushForward.
            triggerName = "Push" + this.target;
        }
        else if (myAnimator.GetBool("OnSeatBlock"))
        {
            animationName = "PushOnSeatBlock";
            triggerName = "Push" + this.target;
        }
        else
        {
            animationName = "PushOnAisle";
            triggerName = "PushForward";
        }

        if (myPassenger.hasLuggage)
        {
            Transform hand = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/" +
                "Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");

            // World pose captured once, so the luggage hand stays at this spot even if the body
            // moves during the push.
            originalHandPosition = hand.position;
            if (myPassenger.IsFacedTowardsFront())
            {
                // The extra 90-degree roll about z has its sign picked by the facing direction.
                originalHandRotation = Quaternion.Euler(0, 0, 90) * hand.rotation;
            }
            else
            {
                originalHandRotation = Quaternion.Euler(0, 0, -90) * hand.rotation;
            }
            
        }

        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.loop = false;
        myAudioSource.clip = (AudioClip)Resources.Load("Sounds/Passengers/WrongBehavior", typeof(AudioClip));
        this.hasClipToPlay = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // The first time the animator is out of the state, the trigger fires. Later frames inside
        // the state or in a transition play the clip once. The next time it is out of the state,
        // the behavior completes.
        if (!myAnimator.GetCurrentAnimatorStateInfo(0).IsName(this.animationName)
            && !myAnimator.IsInTransition(0))
        {
            if (completeAfterMoving)
            {
                this.completed = true;
            }
            else
            {
                myAnimator.SetTrigger(this.triggerName);
                this.hasClipToPlay = true;
                completeAfterMoving = true;
            }
        }
        else if (this.hasClipToPlay)
        {
            this.hasClipToPlay = false;
            // Starts the clip one second after the push state is reached.
            myAudioSource.PlayDelayed(1);
        }
    }

    void OnAnimatorIK()
    {
        if (myPassenger.hasLuggage)
        {
            myAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
            myAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
            myAnimator.SetIKPosition(AvatarIKGoal.RightHand, originalHandPosition);
            myAnimator.SetIKRotation(AvatarIKGoal.RightHand, originalHandRotation);
        }
    }
}
