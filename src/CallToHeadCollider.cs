using UnityEngine;

/// <summary>
/// Class to represent the trigger that notifies if the user has called only the eletric team and not the rescueers team by using the CalloToHeadBehavior
/// </summary>
public class CallToHeadCollider : MonoBehaviour
{
    public bool wasTriggeredByUser;

    private void Start()
    {
        wasTriggeredByUser = false;
    }

    private void Update()
    {

    }

    /// <summary>
    /// Only a collider carrying UserPassenger sets the flag, so other passengers entering the
    /// trigger do not. The flag is never reset after Start.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        //Only set true if the user entered and not any passenger
        if (other.GetComponent<UserPassenger>())
        {
            wasTriggeredByUser = true;
        }
    }

}
