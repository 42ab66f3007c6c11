using UnityEngine;

/// <summary>
/// Tracks whether a UserPassenger is inside this trigger.
/// </summary>
public class RedirectCollider : MonoBehaviour {

	public bool userIsIn;

	// Use this for initialization
	void Start () {
		userIsIn = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.GetComponent<UserPassenger>())
		{
			userIsIn=true;
		}
	}


	void OnTriggerExit(Collider other)
	{
		// Any UserPassenger leaving clears the flag, even if another one is still inside.
		if(other.GetComponent<UserPassenger>())
		{
			userIsIn=false;
		}
	}
}
