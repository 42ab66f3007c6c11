/*
 * Turns a person into a calming figure placed at the RedirectCollider named after the target: one
 * unit below it and with the same rotation, playing EGOCalmDown. While the player is inside that
 * collider, the person looks at the player and plays the EGORedirect animation. Each time the
 * player enters, the first frame logs a WrongDirection non-fatal error, plays the redirect clip
 * once and shows an Italian or English subtitle. Leaving clears the guard, so a re-entry logs and
 * speaks again. SafelyDestroy clears both animator flags and stops looking at the player.
 */
using UnityEngine;

/// <summary>
/// Behavior that makes a person calm down and redirect the user towards the closest exit
/// </summary>
public class CalmDownAndRedirectBehavior : ElevaidBehavior
{
    private Person myCharacter;
    private Animator animator;

    private AudioSource myAudioSource;
    /// <summary>
    /// Set after the first frame of a stay in the collider and cleared when the player leaves, so
    /// logging and playback happen once per entry.
    /// </summary>
    private bool playedOnceR;
    private bool playedOnceN;

    private RedirectCollider redirectCollider;

    private float originalCapsuleRadius;

    private AudioClip redirectClip;

    // Use this for initialization
    private void Start()
    {
        myCharacter = this.GetComponent<Person>();
        animator = GetComponent<Animator>();
        animator.enabled = true;

        playedOnceR = false;
        playedOnceN = false;

        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.loop = true;

        animator.SetBool("EGOCalmDown", true);

        GameObject redirectGO = GameObject.Find("RedirectCollider" + this.target);
        // Without the collider object, redirectCollider stays null, the person keeps its own pose,
        // and Update always takes the not-inside branch.
        if (redirectGO)
        {
            this.redirectCollider = redirectGO.GetComponent<RedirectCollider>();
            // One unit below the collider's origin, presumably to put the feet on the floor under
            // a raised trigger volume.
            this.transform.position = new Vector3(redirectCollider.transform.position.x,
                                                 redirectCollider.transform.position.y - 1,
                                                 redirectCollider.transform.position.z);
            this.transform.rotation = redirectCollider.transform.rotation;
        }

        redirectClip = Resources.Load("Sounds/EvacGameSounds/LV5/English/RP9") as AudioClip;
    }

    // Update is called once per frame
    private void Update()
    {
        // Unity's bool conversion treats a missing or destroyed collider as false.
        if(redirectCollider && redirectCollider.userIsIn)
        {
            myCharacter.lookAtUser = true;
            animator.SetBool("EGORedirect", true);
            myAudioSource.clip = redirectClip;
            myAudioSource.loop = false;
            
            if (!playedOnceR)
            {
                EvacGameLogger.loggerInstance.AddLogEvent(new EvacGameNonFatalErrorLogEventType(System.DateTime.Now, GameObject.FindGameObjectWithTag("Player").transform.position, EvacGameErrorManager.NonFatalErrorCause.WrongDirection));
                myAudioSource.Play();
                if (SimulationManager.simulationManagerInstance.useSubtitles &&
                    SubtitleManager.subtitleManagerInstance != null)
                {
                    // Only Italiano gets the Italian subtitle; every other language gets English.
                    if (SimulationManager.simulationManagerInstance.subtitleLanguage ==
                        ElevaidEnums.ElevaidSupportedLanguages.Italiano)
                    {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("L'uscita più vicina è da quella parte!");
                    }
                    else
                    {
                        SubtitleManager.subtitleManagerInstance.StartNewSubtitle("The closest exit is that way!");
                    }
                }
                playedOnceR = true;
            }
            playedOnceN = false;
        }
        else
        {
            myCharacter.lookAtUser = false;
            animator.SetBool("EGORedirect", false);
            myAudioSource.loop = false;
            playedOnceR = false;
        }
    }

    public override void SafelyDestroy()
    {
        myCharacter.lookAtUser = false;
        animator.SetBool("EGORedirect", false);
        animator.SetBool("EGOCalmDown", false);
        myAudioSource.loop = false;
        base.SafelyDestroy();
    }
}
