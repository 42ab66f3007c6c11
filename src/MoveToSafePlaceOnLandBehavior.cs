using UnityEngine;

/// <summary>
/// Walks a person to the nearest child of "SafePlacesOnLand" under physics, then freezes it on
/// arrival; Start needs at least one child or GetChild(0) throws.
/// </summary>
public class MoveToSafePlaceOnLandBehavior : ElevaidBehavior {
    private Animator animator;
    private ElevaidLocomotion locomotion;
    private Transform user;
    public Vector3 destinationPosition;
    public float speed;

    // Use this for initialization
	void Start ()
    {
        // Find the player, useful for distance evaluation to manage animations accordingly
        user = GameObject.FindGameObjectWithTag("Player").transform;
        // Find the nearest safe place on land
        Transform safePlacesOnLand = GameObject.Find("SafePlacesOnLand").transform;
        // MaxValue makes the first child always win the first comparison, so destinationPosition
        // is a real child before any random offset is added.
        float minDistance = float.MaxValue;
        destinationPosition = safePlacesOnLand.GetChild(0).transform.position;
        for (int i = 0; i < safePlacesOnLand.childCount; ++i)
        {
            Transform currentChild = safePlacesOnLand.GetChild(i);
            // Each safe place's collider is switched on here as a side effect of the search, for
            // every child, not just the chosen one.
            currentChild.GetComponent<Collider>().enabled = true;
            Vector3 position = currentChild.position;
            float distance = Vector3.Distance(transform.position, position);
            if (distance < minDistance)
            {
                minDistance = distance;
                destinationPosition = position;
            }
        }
        // Add some random perturbation to the destination
        destinationPosition += new Vector3(Mathf.Sign(destinationPosition.x) * Random.Range(0.0f, 20.0f), 0.0f, Random.Range(-10.0f, 10.0f));
        // Setup animator and locomotion
        animator = GetComponent<Animator>();
        animator.enabled = true;
        locomotion = new ElevaidLocomotion(animator);
        // Make the collider solid and enable the rigid body with gravity
        transform.position += new Vector3(0.0f, 0.1f, 0.0f);
        GetComponent<Collider>().isTrigger = false;
        Rigidbody rigidBody = GetComponent<Rigidbody>();
        rigidBody.isKinematic = false;
        rigidBody.useGravity = true;
    }

    /// <summary>
    /// Applies root motion by hand, so when the animator is disabled far from the player, movement
    /// falls back to the manual step in Update.
    /// </summary>
    void OnAnimatorMove()
    {
        transform.rotation = animator.rootRotation;
        transform.position = animator.rootPosition;
    }

	// Update is called once per frame
	void Update () 
    {
        // If destination is reached then complete
        if (Mathf.Abs(destinationPosition.x - transform.position.x) + Mathf.Abs(destinationPosition.z - transform.position.z) < 0.3f)
        {
            animator.enabled = true;
            locomotion.Stop();
            GetComponent<Collider>().isTrigger = true;
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<Rigidbody>().useGravity = false;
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
            // Keep a walking or running speed
            speed = Mathf.Max(speed, 1.6f);
            speed += 1.5f * Time.deltaTime;
            speed = Mathf.Min(speed, 4.0f);
            // Within 0.75 of the goal, full 3D distance, speed drops to 1.0 so the 0.3 arrival
            // window is not overshot.
            if ((destinationPosition - transform.position).magnitude < 0.75f)
                speed = Mathf.Min(speed, 1.0f);
            // Look towards the safe place
            Vector3 destination = new Vector3(destinationPosition.x, transform.position.y, destinationPosition.z);
            transform.LookAt(destination);
            // Move forward
            if (animator.enabled)
                locomotion.Do(speed, 0.0f);
            else
                transform.position += transform.forward * speed * Time.deltaTime;            
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Person person = collision.transform.GetComponent<Person>();
        if (person)
        {
            // stop moving if I'm close
            if ((destinationPosition - transform.position).magnitude < 5.0f)
            {
                GetComponent<Collider>().isTrigger = true;
                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<Rigidbody>().useGravity = false;
            }
        }
    }

    /// <summary>
    /// Restores the kinematic trigger state used on arrival so a cancelled walk leaves no falling,
    /// solid body behind.
    /// </summary>
    override public void SafelyDestroy()
    {
        animator.enabled = true;
        locomotion.Stop();
        GetComponent<Collider>().isTrigger = true;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Rigidbody>().useGravity = false;
        base.SafelyDestroy();
    }
}
