using UnityEngine;

/// <summary>
/// Used when a passenger has to drop the luggage he is carrying
/// (ie before going towards the slide)
/// </summary>
public class DropLuggageBehavior : ElevaidBehavior
{
    private Passenger myPassenger;
    private GameObject luggage;

    // Use this for initialization
    private void Start()
    {
        completed = false;
        myPassenger = this.GetComponent<Passenger>();

        // The bag must be a child of the right hand at this exact bone path, or Find returns null
        // and Start throws.
        luggage = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/" +
                "Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/" +
                "LuggageHorizontal").gameObject;
    }

    // Update is called once per frame
    private void Update()
    {
        // Spawns a physics copy of the held bag where the hand is and hides the held one; done
        // once, after which the behaviour completes next frame.
        if (myPassenger.hasLuggage)
        {
            myPassenger.hasLuggage = false;
            GameObject newLuggage = (GameObject)Instantiate(luggage,
                                                                   luggage.transform.position,
                                                                   luggage.transform.rotation);
            // The copy gets an enabled collider and gravity so it falls and rests on the floor.
            newLuggage.GetComponent<Collider>().enabled = true;
            var rigidbody = newLuggage.AddComponent<Rigidbody>();
            rigidbody.useGravity = true;
            luggage.SetActive(false);
        }
        else
        {
            completed = true;
        }
    }
}
