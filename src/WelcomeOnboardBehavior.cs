/*
 * Greets the player: a crew member looks at the player and, during its first second, forces the
 * CrewSpecific GoRightSlow state with zero locomotion. It sets a small obstacle and a narrow
 * capsule. After the first second, the animator is turned off when the player is farther than
 * noAnimDistance and no transition is running. The first time the player comes within 1.5 floor
 * units while nothing is playing, the welcome clip plays with an Italian or English subtitle.
 * SafelyDestroy restores the capsule radius, stops the audio and stops looking at the player.
 */
using UnityEngine;

/// <summary>
/// Trigger Welcome OnBoard behavior that welcomes the visitors onboard
/// Used in EVAC GAME
/// </summary>
public class WelcomeOnBoardBehavior : ElevaidBehavior
{
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;
    private NavMeshObstacle obstacle;
    private CapsuleCollider capsule;
    private AudioSource myAudioSource;
    private AudioClip myAudioClip;

    private float originalCapsuleRadius;

    private Person myPerson;

    /// <summary>
    /// One-shot guard for the welcome clip; this class never sets it back to false.
    /// </summary>
    private bool played;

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
        capsule.radius = 0.25f;

        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.clip = Resources.Load("Sounds/EvacGameSounds/Shared/English/FAf_Welcome") as AudioClip;
        myAudioSource.loop = false;
        myAudioSource.pitch = 1;
        myAudioSource.volume = 1f;
        // At or inside this distance the 3D source plays at full volume; farther away it fades.
        myAudioSource.minDistance = 1f;

        myPerson = GetComponent<Person>();
        myPerson.lookAtUser = true;

        played = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // Computed every frame because both the culling and the greeting read it.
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

            // Re-issued each frame until the state is reported, only during the first second.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("GoRightSlow"))
            {
                animator.Play("CrewSpecific.GoRightSlow");
            }
        }

        // For example, a player at 1.4 units triggers the greeting; stepping away and back does
        // not replay it.
        if (!myAudioSource.isPlaying && distance < 1.5f && !played)
        {
            myAudioSource.Play();
            if (SimulationManager.simulationManagerInstance.useSubtitles &&
                SubtitleManager.subtitleManagerInstance != null)
            {
                if (SimulationManager.simulationManagerInstance.subtitleLanguage ==
                    ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                {
                    SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Benvenuto!");
                }
                else
                {
                    SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Welcome!");
                }
            }
            played = true;
        }
    }

    public override void SafelyDestroy()
    {
        animator.enabled = true;
        animator.SetBool("BlockedExit", false);
        myAudioSource.Stop();
        obstacle.radius = 0.2f;
        capsule.radius = originalCapsuleRadius;
        myPerson.lookAtUser = false;
        base.SafelyDestroy();
    }
}
