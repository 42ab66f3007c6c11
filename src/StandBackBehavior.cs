/*
 * Makes a person stand in front of an exit turned 187 degrees from the target object's facing,
 * with a widened obstacle and capsule. During the first second it turns and starts a looping
 * StandBack voice clip. After that the StandBack animator flag is set only while the player is
 * near enough for the animator to be enabled. When the boolean condition holds, the animation and
 * audio stop, the radii are restored and the behavior completes. SafelyDestroy performs the same
 * restoration.
 */
using UnityEngine;

/// <summary>
/// Trigger StandBack behavior that blocks the emergency exit
/// Used in EVAC GAME
/// </summary>
public class StandBackBehavior : ElevaidBehavior
{
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;
    private NavMeshObstacle obstacle;
    private CapsuleCollider capsule;
    private AudioSource myAudioSource;

    private Quaternion initialRotation;
    private Quaternion targetRotation;

    private float originalCapsuleRadius;

    // Use this for initialization
    private void Start()
    {
        completed = false;
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);

        user = GameObject.FindGameObjectWithTag("Player").transform;

        timeFromStart = 0f;

        //NavMeshObstacle for locomotion control
        obstacle = GetComponent<NavMeshObstacle>();
        obstacle.radius = 0.6f;

        //CapsuleCollider for person's volume
        capsule = GetComponent<CapsuleCollider>();
        originalCapsuleRadius = capsule.radius;
        // Enlarged while standing back; completion and SafelyDestroy restore
        // originalCapsuleRadius.
        capsule.radius = 0.75f;

        //Setup for sound
        myAudioSource = GetComponent<AudioSource>();

        myAudioSource.clip = Resources.Load("Sounds/FlightAssistant/Male/StandBack") as AudioClip;
        myAudioSource.loop = true;

        //Setup rotation
        initialRotation = transform.rotation;
        targetRotation = GameObject.Find(this.target).transform.rotation;
        // 187 degrees about world up: roughly opposite the target's facing, with a slight extra
        // turn.
        targetRotation = Quaternion.AngleAxis(187, Vector3.up) * targetRotation;
    }

    // Update is called once per frame
    private void Update()
    {
        //If there is a boolean condition, check it
        if (booleanConditionType != null &&
            BooleanCondition.Evaluate(booleanConditionType, this.GetComponent<Person>(), target))
        {
            animator.enabled = true;
            animator.SetBool("StandBack", false);
            // Checked every frame, so these resets repeat while the condition stays true.
            myAudioSource.Stop();
            obstacle.radius = 0.2f;
            capsule.radius = originalCapsuleRadius;
            completed = true;
        }

        if (timeFromStart > 1f)
        {
            float distance = Utils.FloorDistance(user.transform.position, transform.position);

            if (distance > SimulationManager.simulationManagerInstance.noAnimDistance &&
                !animator.IsInTransition(0))
            {
                animator.enabled = false;
            }
            else
            {
                animator.enabled = true;
                // While the player is far away, the flag is not set, and the pose starts only once
                // the player comes within noAnimDistance.
                if (!animator.GetBool("StandBack"))
                {
                    animator.SetBool("StandBack", true);
                }
            }
        }
        else
        {
            timeFromStart += Time.deltaTime;
            locomotion.Do(0f, 0f);

            transform.rotation = Quaternion.Lerp(initialRotation, targetRotation, timeFromStart);

            // Playback is started only in the first second; after that the clip keeps going
            // because the source loops.
            if (!myAudioSource.isPlaying)
            {
                myAudioSource.Play();
            }
        }
    }

    public override void SafelyDestroy()
    {
        animator.enabled = true;
        animator.SetBool("StandBack", false);
        myAudioSource.Stop();
        obstacle.radius = 0.2f;
        capsule.radius = originalCapsuleRadius;
        base.SafelyDestroy();
    }
}
