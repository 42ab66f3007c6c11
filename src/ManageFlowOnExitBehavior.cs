/*
 * Moves a crew member during its first second from its starting pose onto the CrewPlace child of
 * the target. After that it switches the animator off while the player is far away. Whenever no
 * audio is playing, it starts a random one of five recorded crowd instructions, so lines follow
 * each other back to back. OnAnimatorIK puts one hand on the CrewHandle. The hand and its wrist
 * angle are picked from whether the target name contains L or R and whether the person faces the
 * front.
 */
using UnityEngine;

/// <summary>
/// Trigger ManageFlowOnExit behavior that handles organization of  passenger flow exits
/// Used in EVAC GAME
/// </summary>
public class ManageFlowOnExitBehavior : ElevaidBehavior
{
    private Animator personAnimator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;

    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Transform crewPlaceTransform;
    private Transform crewHandleTransform;

    private AudioSource myAudioSource;
    /// <summary>
    /// Five clips; Random.Range with int bounds excludes the maximum, so the index is 0 to 4, and
    /// the same clip can be picked twice in a row.
    /// </summary>
    private AudioClip[] myAudioClips;

    private Person myPerson;

    // Use this for initialization
    private void Start()
    {
        myPerson = GetComponent<Person>();
        personAnimator = GetComponent<Animator>();
        personAnimator.enabled = true;
        locomotion = new ElevaidLocomotion(personAnimator);

        user = GameObject.FindGameObjectWithTag("Player").transform;

        timeFromStart = 0f;

        initialPosition = transform.position;
        initialRotation = transform.rotation;
        // Requires a target object with a CrewPlace child; CrewHandle may be absent, in which case
        // the IK position and rotation are not set.
        crewPlaceTransform = GameObject.Find(this.target).transform.FindChild("CrewPlace");
        crewHandleTransform = crewPlaceTransform.FindChild("CrewHandle");

        myAudioSource = GetComponent<AudioSource>();
        myAudioClips = new AudioClip[5];
        myAudioClips[0] = Resources.Load("Sounds/FlightAssistant/Male/OneAtATime") as AudioClip;
        myAudioClips[1] = Resources.Load("Sounds/FlightAssistant/Male/FormOneLine") as AudioClip;
        myAudioClips[2] = Resources.Load("Sounds/FlightAssistant/Male/HurryHurry") as AudioClip;
        myAudioClips[3] = Resources.Load("Sounds/FlightAssistant/Male/KeepMoving") as AudioClip;
        myAudioClips[4] = Resources.Load("Sounds/FlightAssistant/Male/ComeThisWay") as AudioClip;
        myAudioSource.loop = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (timeFromStart > 1f)
        {
            float distance = Utils.FloorDistance(user.transform.position, transform.position);

            if (distance > SimulationManager.simulationManagerInstance.noAnimDistance &&
                !personAnimator.IsInTransition(0))
            {
                personAnimator.enabled = false;
            }
            else
            {
                personAnimator.enabled = true;
            }
        }
        else
        {
            // The blend uses timeFromStart before it is incremented, so the first frame stays at
            // the start pose and, for example, 0.25 s in the person is a quarter of the way.
            transform.position = Vector3.Lerp(initialPosition, crewPlaceTransform.position, timeFromStart);
            transform.rotation = Quaternion.Lerp(initialRotation, crewPlaceTransform.rotation, timeFromStart);
            timeFromStart += Time.deltaTime;
            locomotion.Do(0f, 0f);
        }

        if (!myAudioSource.isPlaying)
        {
            myAudioSource.clip = myAudioClips[Random.Range(0, myAudioClips.Length)];
            myAudioSource.Play();
        }
    }

    void OnAnimatorIK()
    {
        // Skipped while distance culling has the animator off.
        if (personAnimator.enabled)
        {
            int deltaY = 1;
            int deltaZ = 1;
            if (this.target.Contains("L"))
            {
                deltaY = -1;
            }

            AvatarIKGoal goal = AvatarIKGoal.RightHand;
            // Left hand when the name contains L and the person faces front, or contains R and
            // faces back; otherwise right. For example, an L target faced front gives LeftHand
            // with deltaY -1 and deltaZ -1, so the rotation is Euler(0, -90, 90).
            if ((this.target.Contains("L") && myPerson.IsFacedTowardsFront()) ||
                (this.target.Contains("R") && !myPerson.IsFacedTowardsFront()))
            {
                goal = AvatarIKGoal.LeftHand;
                deltaZ = -1;
            }

            personAnimator.SetIKPositionWeight(goal, 1);
            personAnimator.SetIKRotationWeight(goal, 1);

            if (crewHandleTransform != null)
            {
                personAnimator.SetIKPosition(goal, crewHandleTransform.position);
                Quaternion iRot = Quaternion.Euler(0, deltaY * 90, deltaZ * -90);
                personAnimator.SetIKRotation(goal, iRot);
            }
        }
    }
}
