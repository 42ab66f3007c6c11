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

    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Transform crewPlaceTransform;
    private Transform crewHandleTransform;

    private AudioSource myAudioSource;

    private Person myPerson;

    private string mySubtitle;
    private bool repeatClip;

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
        crewPlaceTransform = GameObject.Find(this.target).transform.FindChild("CrewPlace");
        crewHandleTransform = crewPlaceTransform.FindChild("CrewHandle");

        myAudioSource = GetComponent<AudioSource>();
        myAudioSource.clip = null;
        // The source itself does not loop; Update replays the clip while repeatClip is set, so the
        // subtitle repeats with each play.
        myAudioSource.loop = false;
        repeatClip = true;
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
            // Moves linearly from the pose at start to the crew place within the first second.
            transform.position = Vector3.Lerp(initialPosition, crewPlaceTransform.position, timeFromStart);
            transform.rotation = Quaternion.Lerp(initialRotation, crewPlaceTransform.rotation, timeFromStart);
            timeFromStart += Time.deltaTime;
            locomotion.Do(0f, 0f);
        }

        // Restarts the looping clip whenever it has ended, and shows the subtitle again with each
        // restart.
        if (!myAudioSource.isPlaying && myAudioSource.clip != null &&
            repeatClip)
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
            repeatClip = false;
        }
        else
        {
            myAudioSource.clip = Resources.Load(clipPath) as AudioClip;
            repeatClip = true;
            this.mySubtitle = subtitle;
        }
    }
}
