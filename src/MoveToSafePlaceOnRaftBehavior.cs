using UnityEngine;

/// <summary>
/// Walks a person to a free seat of the Slide named by target; the seat is picked again whenever
/// the current one is taken.
/// </summary>
public class MoveToSafePlaceOnRaftBehavior : ElevaidBehavior {
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    private bool onWings;
    public RaftSeat destinationSeat;
    private Slide mySlide;
    private bool isUser;
    public Vector3 destinationSeatPosition;
    public float speed;
    private bool braking;

    // Use this for initialization
	void Start ()
    {
        // Find the player, useful for distance evaluation to manage animations accordingly
        user = GameObject.FindGameObjectWithTag("Player").transform;
        // Seat choice depends on whether this is the player, because GetFirstFreeSeat is told so
        // and a seat taken by the player is left by others.
        isUser = GetComponent<UserPassenger>() != null;
        // Find out where my goal is (a seat on slide)
        GameObject slideGameObject = GameObject.Find(target);
        mySlide = slideGameObject.GetComponent<Slide>();
        destinationSeat = mySlide.GetFirstFreeSeat(isUser);
        destinationSeatPosition = destinationSeat.myGameObject.transform.position;
        // Setup animator and locomotion
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);
    }
	
    void OnAnimatorMove()
    {
        transform.rotation = animator.rootRotation;
        transform.position = animator.rootPosition;
    }

	// Update is called once per frame
	void Update () 
    {
        // Check if another seat is closer (because the previous one might be occupied)
        if (!destinationSeat.free || (destinationSeat.occupiedByUser && !isUser))
        {
            destinationSeat = mySlide.GetFirstFreeSeat(isUser);
            destinationSeatPosition = destinationSeat.myGameObject.transform.position;
        }
        // If destination is reached then complete
        if ((destinationSeatPosition - transform.position).magnitude < 0.1f)
        {
            animator.enabled = true;
            locomotion.Stop();
            completed = true;
        }
        else
        {
            // Disable the animator or keep it working based on distance from the player
            float distanceFromUser = Utils.FloorDistance(user.transform.position, transform.position);
            if (distanceFromUser > SimulationManager.simulationManagerInstance.noAnimDistance && !animator.IsInTransition(0))
                animator.enabled = false;
            else
                animator.enabled = true;
            // Keep a walking or running speed, unless braking behind someone ahead in the queue
            if (!braking)
                speed = Mathf.Max(speed, 0.5f);
            braking = false;
            speed += 1.5f * Time.deltaTime;
            speed = Mathf.Min(speed, 2.0f);
            if ((destinationSeatPosition - transform.position).magnitude < 0.75f)
                speed = Mathf.Min(speed, 1.0f);
            // Look towards the safe place
            transform.LookAt(destinationSeatPosition);
            // Move forward
            if (animator.enabled)
                locomotion.Do(speed, 0.0f);
            else
                transform.position += transform.forward * speed * Time.deltaTime;
        }    
    }

    void OnTriggerStay(Collider other)
    {
        NavMeshObstacle navMeshObstacle = other.GetComponent<NavMeshObstacle>();
        // Brakes only while an enabled obstacle is nearer to the seat on the floor than this
        // person, that is, someone ahead in the queue; speed never goes below 0.
        if (navMeshObstacle && navMeshObstacle.enabled && Utils.FloorDistance(other.transform.position, destinationSeatPosition) < Utils.FloorDistance(transform.position, destinationSeatPosition))
        {
            speed = Mathf.Max(0.0f, speed - 3.0f * Time.deltaTime);
            braking = true;
        }
    }

    override public void SafelyDestroy()
    {
        animator.enabled = true;
        locomotion.Stop();
        base.SafelyDestroy();
    }
}
