/*
 * Places a person at the aisle place of the target and plays a check-the-blocked-door animation.
 * When the player comes close from the right side, it plays a voice line with optional subtitles
 * and points toward the other exit. Start widens the nav obstacle and the capsule and keeps the
 * capsule's radius. SafelyDestroy restores the capsule, sets the obstacle to 0.2, and stops the
 * audio and the looking. In the first second the person is eased onto the aisle place and held
 * idle. After that the animator is switched off while the player is beyond noAnimDistance.
 */
using UnityEngine;

public class CheckDoorBlockedByCartsBehavior : ElevaidBehavior
{
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;
    private NavMeshObstacle obstacle;
    private CapsuleCollider capsule;
    private AudioSource myAudioSource;
    private float originalCapsuleRadius;
    private Person myPerson;
    private Transform aislePlace;
    public bool noPlay;

    // Use this for initialization
    void Start()
    {
        completed = false;
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);
        user = GameObject.FindGameObjectWithTag("Player").transform;
        timeFromStart = 0.0f;
        obstacle = GetComponent<NavMeshObstacle>();
        obstacle.radius = 0.3f;
        capsule = GetComponent<CapsuleCollider>();
        // Saved so SafelyDestroy can put the capsule back after the widening below.
        originalCapsuleRadius = capsule.radius;
        capsule.radius = 0.35f;
        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/LV6/English/NP_BlockingCarts");
        myAudioSource.loop = false;
        myPerson = GetComponent<Person>();
        aislePlace = GameObject.Find(target).transform.FindChild("AislePlace");
        noPlay = false;
    }

    // Update is called once per frame
    void Update()
    {
        float distanceFromUser = Utils.FloorDistance(user.transform.position, transform.position);
        if (timeFromStart > 1.0f)
        {
            if (distanceFromUser > SimulationManager.simulationManagerInstance.noAnimDistance && !animator.IsInTransition(0))
                animator.enabled = false;
            else
                animator.enabled = true;
        }
        else
        {
            timeFromStart += Time.deltaTime;
            locomotion.Do(0.0f, 0.0f);
            // The trigger fires again on each frame of the first second until the state is
            // reached.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("CheckDoorBlockedByCarts"))
                animator.SetTrigger("EGCheckDoorBlockedByCarts");
        }
        // Turn to user and speak if he's close
        float angle = Vector3.Angle(user.forward, transform.position - user.position);
        // Speaks when within 1.3 floor units and either within 120° of the player's view with the
        // player more than 0.8 further along +Z, or within 30° of it and less than 0.5 apart on X.
        if (distanceFromUser < 1.3f && ((angle < 120.0f && user.position.z > transform.position.z + 0.8f) || (angle < 30.0f && Mathf.Abs(user.position.x - transform.position.x) < 0.5f)))
        {
            // noPlay only silences the voice; looking at the user still follows the distance test.
            if (!noPlay && !myAudioSource.isPlaying)
            {
                myAudioSource.Play();
                if (SimulationManager.simulationManagerInstance.useSubtitles && SubtitleManager.subtitleManagerInstance)
                {
                    if (SimulationManager.simulationManagerInstance.subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                    {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Questa uscita sembra bloccata! Controlla l'altra!");
                    }
                    else
                    {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("This exit seams blocked! Check the other one!");
                    }
                }
            }
            myPerson.lookAtUser = true;
        }
        else
        {
            myPerson.lookAtUser = false;
        }
        // Pointing lasts only while the clip is between 1.5 s and 5 s into playback.
        animator.SetBool("EGOPointOppositeExit", myAudioSource.isPlaying &&  myAudioSource.time > 1.5f && myAudioSource.time < 5.0f);
    }

    void LateUpdate()
    {
        // Lerp clamps t to 1. At timeFromStart 0.5 the person moves halfway to aislePlace each
        // frame, and once past 1 it is snapped there on every frame.
        transform.position = Vector3.Lerp(transform.position, aislePlace.position, timeFromStart);
        transform.rotation = Quaternion.Lerp(transform.rotation, aislePlace.rotation, timeFromStart);
    }

    override public void SafelyDestroy()
    {
        animator.enabled = true;
        animator.SetBool("EGOPointOppositeExit", false);
        myAudioSource.Stop();
        obstacle.radius = 0.2f;
        capsule.radius = originalCapsuleRadius;
        myPerson.lookAtUser = false;
        base.SafelyDestroy();
    }
}
