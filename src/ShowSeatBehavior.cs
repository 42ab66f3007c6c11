/*
 * Makes a crew member look at the player and, during its first second, keep forcing the
 * CrewSpecific Point_Still state so the person points at a seat. It sets a small nav obstacle and
 * a narrow capsule. After the first second, the animator is switched off while the player is
 * farther than noAnimDistance and no transition is running. SafelyDestroy restores the capsule
 * radius and stops looking at the player.
 */
using UnityEngine;

/// <summary>
/// Trigger ShowSeat that makes a person point at a seat
/// Used in EVAC GAME
/// </summary>
public class ShowSeatBehavior : ElevaidBehavior
{
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;
    private NavMeshObstacle obstacle;
    private CapsuleCollider capsule;
    private AudioClip myAudioClip;

    private float originalCapsuleRadius;

    private Person myPerson;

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
        obstacle.radius = 0.2f;

        //CapsuleCollider for person's volume
        capsule = GetComponent<CapsuleCollider>();
        originalCapsuleRadius = capsule.radius;
        // Narrowed while pointing; SafelyDestroy puts originalCapsuleRadius back.
        capsule.radius = 0.25f;

        myPerson = GetComponent<Person>();
        myPerson.lookAtUser = true;
    }

    // Update is called once per frame
    private void Update()
    {
        // Computed every frame but read only after the first second.
        float distance = Utils.FloorDistance(user.transform.position, transform.position);

        if (timeFromStart > 1f)
        {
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

            // Re-issued each frame until the animator reports the state, so the pose is entered
            // despite other transitions in that first second.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Point_Still"))
            {
                animator.Play("CrewSpecific.Point_Still");
            }
        }
    }

    public override void SafelyDestroy()
    {
        animator.enabled = true;
        animator.SetBool("BlockedExit", false);
        obstacle.radius = 0.2f;
        capsule.radius = originalCapsuleRadius;
        myPerson.lookAtUser = false;
        base.SafelyDestroy();
    }
}
