using UnityEngine;

/// <summary>
/// Trigger EvacGameManageFlowOnExit behavior that handles organization of  passenger flow exits
/// Used in EVAC GAME
/// </summary>
public class EvacGameManageFlowOnExitBehavior : ElevaidBehavior
{
    private Animator personAnimator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private float timeFromStart;

    private Transform initialTransform;
    private Transform crewPlaceTransform;
    private Transform crewHandleTransform;

    private AudioSource myAudioSource;

    private Person myPerson;

    private string mySubtitle;

    // Use this for initialization
    private void Start()
    {
        myPerson = GetComponent<Person>();
        personAnimator = GetComponent<Animator>();
        personAnimator.enabled = true;
        locomotion = new ElevaidLocomotion(personAnimator);

        user = GameObject.FindGameObjectWithTag("Player").transform;

        timeFromStart = 0f;

        initialTransform = transform;
        crewPlaceTransform = GameObject.Find(this.target).transform.FindChild("CrewPlace");
        crewHandleTransform = crewPlaceTransform.FindChild("CrewHandle");

        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.clip = null;
        // Loop is only a flag here; Update replays the clip itself so the subtitle repeats with
        // each play.
        myAudioSource.loop = true;
        myAudioSource.pitch = 1;
        myAudioSource.minDistance = 3.5f;

        this.mySubtitle = string.Empty;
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
            // initialTransform is this same transform, not a copy, so each frame blends from the
            // current position toward the crew place; the motion eases in rather than running
            // linearly.
            transform.position = Vector3.Lerp(initialTransform.position, crewPlaceTransform.position, timeFromStart);
            transform.rotation = Quaternion.Lerp(initialTransform.rotation, crewPlaceTransform.rotation, timeFromStart);
            timeFromStart += Time.deltaTime;
            locomotion.Do(0f, 0f);
        }

        // Restarts the looping clip whenever it has ended, and shows the subtitle again with each
        // restart.
        if (!myAudioSource.isPlaying && myAudioSource.clip != null &&
            myAudioSource.loop)
        {
            myAudioSource.Play();
            if (mySubtitle != null && mySubtitle != string.Empty &&
                SubtitleManager.subtitleManagerInstance != null)
            {
                SubtitleManager.subtitleManagerInstance.StartNewSubtitle(mySubtitle);
            }
        }
    }

    /// <summary>
    /// Sets the clip to be repeated from Update; nothing plays until the next Update sees the
    /// source stopped.
    /// </summary>
    public void PlayClip(string clipPath, string subtitle)
    {
        // An empty path only ends looping; the current clip finishes and is then not restarted.
        if (clipPath.Equals(string.Empty))
        {
            myAudioSource.loop = false;
        }
        else
        {
            myAudioSource.clip = Resources.Load(clipPath) as AudioClip;
            myAudioSource.loop = true;
            this.mySubtitle = subtitle;
        }
    }
}
