/*
 * Puts a person into the IdleWithLifeVest pose with a narrower capsule, and eases it toward a spot
 * next to the redirect collider named after the target. That spot uses the collider's horizontal
 * position, keeps the person's own height, and takes the rotation of the collider's RPlaceholder
 * child. As in the calm-down redirect, each entry of the player into the collider logs a
 * WrongDirection non-fatal error, plays the life-vest redirect clip once and shows a subtitle.
 * Between entries the person stops looking at the player. SafelyDestroy restores the capsule
 * radius and clears both animator flags.
 */
using UnityEngine;

/// <summary>
/// Behavior that makes a person wearing a life vest redirect the user
/// towards the closest exit
/// </summary>
public class IdleWithLifeVestAndRedirectBehavior : ElevaidBehavior
{
    private Person myCharacter;
    private Animator animator;

    /// <summary>
    /// Seconds since Start, used as the easing factor for the first second.
    /// </summary>
    private float time;

    private AudioSource myAudioSource;
    private bool playedOnce;

    private Vector3 rPos;
    private Quaternion rRot;

    private CapsuleCollider myCapsuleCollider;

    private RedirectCollider redirectCollider;

    private float originalCapsuleRadius;

    // Use this for initialization
    private void Start()
    {
        myCharacter = this.GetComponent<Person>();
        animator = GetComponent<Animator>();
        animator.enabled = true;

        playedOnce = false;

        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.clip = Resources.Load("Sounds/EvacGameSounds/Shared/English/RP_LifeVest") as AudioClip;
        myAudioSource.loop = false;

        animator.SetBool("IdleWithLifeVest", true);

        myCapsuleCollider = GetComponent<CapsuleCollider>();
        originalCapsuleRadius = myCapsuleCollider.radius;
        // Shrunk while idling; SafelyDestroy restores originalCapsuleRadius.
        myCapsuleCollider.radius = 0.4f;

        // Without a redirect object the person keeps its own place and facing.
        rPos = this.transform.position;
        rRot = this.transform.rotation;
        GameObject redirectGO = GameObject.Find("RedirectCollider" + this.target);
        if (redirectGO)
        {
            this.redirectCollider = redirectGO.GetComponent<RedirectCollider>();
            // Keeps the person's own y so the move is horizontal only.
            rPos = new Vector3(redirectGO.transform.position.x,
                                    this.transform.position.y,
                                    redirectGO.transform.position.z);

            // Needs a child named RPlaceholder under the redirect object.
            rRot = redirectGO.transform.Find("RPlaceholder").rotation;
        }

        time = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        if (redirectCollider && redirectCollider.userIsIn)
        {
            myCharacter.lookAtUser = true;
            animator.SetBool("EGORedirect", true);

            // Once per stay in the collider; cleared on leaving.
            if (!playedOnce)
            {
                EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameNonFatalErrorLogEventType(System.DateTime.Now, GameObject.FindGameObjectWithTag("Player").transform.position, EvacGameErrorManager.NonFatalErrorCause.WrongDirection));
                myAudioSource.Play();
                if (SimulationManager.simulationManagerInstance.useSubtitles &&
                    SubtitleManager.subtitleManagerInstance != null)
                {
                    if (SimulationManager.simulationManagerInstance.subtitleLanguage ==
                        ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                    {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("L'uscita più vicina è dall'altra parte! Di là!");
                    }
                    else
                    {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("The closest exit is in the other direction. That way!");
                    }
                }
                playedOnce = true;
            }
        }
        else
        {
            myCharacter.lookAtUser = false;
            animator.SetBool("EGORedirect", false);
            playedOnce = false;
        }

        if (time < 1)
        {
            time = time + Time.deltaTime;
            // Lerps from the current pose with a growing factor, so motion slows as it nears the
            // target. For example, at time 0.5 it covers half the remaining gap. On the frame time
            // passes 1 the factor clamps and the pose lands exactly on rPos and rRot.
            this.transform.position = Vector3.Lerp(this.transform.position, rPos, time);
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, rRot, time);
        }
    }

    public override void SafelyDestroy()
    {
        myCapsuleCollider.radius = originalCapsuleRadius;
        myCharacter.lookAtUser = false;
        animator.SetBool("IdleWithLifeVest", false);
        animator.SetBool("EGORedirect", false);
        base.SafelyDestroy();
    }
}
