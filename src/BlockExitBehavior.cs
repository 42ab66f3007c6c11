/*
 * Makes a person block the exit it stands at, turning it during its first second to face the way
 * opposite the target object's facing. It also sets the BlockedExit animator flag and enlarges its
 * nav obstacle and capsule collider so others are kept farther off. After that first second,
 * Update turns the animator off while the player is farther than noAnimDistance and no transition
 * is running. When the boolean condition holds, the radii are restored and the behavior is marked
 * completed. Other code calls PlayClip to voice a line with a subtitle, and SafelyDestroy undoes
 * the animator, audio and collider changes.
 */
using UnityEngine;

/// <summary>
/// Trigger BlockExit behavior that blocks the emergency exit
/// Used in EVAC GAME
/// </summary>
public class BlockExitBehavior : ElevaidBehavior
{
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;
    private NavMeshObstacle obstacle;
    private CapsuleCollider capsule;
    private AudioSource myAudioSource;

    /// <summary>
    /// Endpoints of the turn blended during the first second.
    /// </summary>
    private Quaternion initialRotation;
    private Quaternion targetRotation;

    /// <summary>
    /// Kept so completion and SafelyDestroy can put the collider back to its size before blocking.
    /// </summary>
    private float originalCapsuleRadius;

    /// <summary>
    /// Path of the clip last started by PlayClip; empty means no clip is current.
    /// </summary>
    private string currentClipPath;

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
        // Both radii are widened while blocking; completion and SafelyDestroy set the obstacle to
        // 0.2 and the capsule back to originalCapsuleRadius.
        obstacle.radius = 0.6f;

        //CapsuleCollider for person's volume
        capsule = GetComponent<CapsuleCollider>();
        originalCapsuleRadius = capsule.radius;
        capsule.radius = 0.7f;

        //Setup for sound
        myAudioSource = GetComponent<AudioSource>();

        myAudioSource.clip = null;
        myAudioSource.pitch = 1;

        currentClipPath = string.Empty;

        //Setup rotation
        initialRotation = transform.rotation;
        targetRotation = GameObject.Find(this.target).transform.rotation;
        // Spins the target's rotation 180 degrees about world up, so the person ends up facing
        // opposite to the target object.
        targetRotation = Quaternion.AngleAxis(180, Vector3.up) * targetRotation;
    }

    // Update is called once per frame
    private void Update()
    {
        //If there is a boolean condition, check it
        if (booleanConditionType != null && BooleanCondition.Evaluate(booleanConditionType, this.GetComponent<Person>(), target))
        {
            // This condition is checked every frame, so once it holds these resets and completed =
            // true are repeated each frame.
            animator.enabled = true;
            animator.SetBool("BlockedExit", false);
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
            }
        }
        else
        {
            timeFromStart += Time.deltaTime;
            locomotion.Do(0f, 0f);

            // timeFromStart is the blend factor: after 0.5 s the turn is halfway, and
            // Quaternion.Lerp clamps any factor above 1 to the target.
            transform.rotation = Quaternion.Lerp(initialRotation, targetRotation, timeFromStart);

            if (!animator.GetBool("BlockedExit"))
            {
                animator.SetBool("BlockedExit", true);
            }
        }
    }

    public void PlayClip(string clipPath, bool loop, string mySubtitle)
    {
        if (clipPath.Equals(string.Empty))
        {
            this.currentClipPath = string.Empty;
            myAudioSource.loop = false;
        }
        else
        {
            // The clip is reloaded and restarted only when the path changes or the loop flag
            // differs. The same path with the same loop flag leaves the playing clip alone.
            if (!clipPath.Equals(currentClipPath) || myAudioSource.loop != loop)
            {
                myAudioSource.clip = Resources.Load(clipPath) as AudioClip; ;
                this.currentClipPath = clipPath;
                myAudioSource.Play();
                if (mySubtitle != null && mySubtitle != string.Empty &&
                    SubtitleManager.subtitleManagerInstance != null)
                {
                    SubtitleManager.subtitleManagerInstance.StartNewSubtitle(mySubtitle);
                }
            }

            // The loop flag is applied in every non-empty case, including when no restart
            // happened.
            myAudioSource.loop = loop;
        }
    }

    public override void SafelyDestroy()
    {
        animator.enabled = true;
        animator.SetBool("BlockedExit", false);
        myAudioSource.Stop();
        obstacle.radius = 0.2f;
        capsule.radius = originalCapsuleRadius;
        base.SafelyDestroy();
    }
}
