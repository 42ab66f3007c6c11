/*
 * Drives an exit slide. Start decides whether the exit is on the wings, then turns each child of
 * "Seats" into a RaftSeat and sorts them by row and column. Update starts the DeploySlide
 * coroutine when deployment is requested and allowed. Once deployed, Update keeps tilting the
 * slide so its end reaches the terrain height. Passengers pick slide seats through the free-seat
 * queries at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Schemas;

public class Slide : MonoBehaviour {
	public Queue<SlideStatusEventType> statusEventQueue;
	public bool deployable = false;
	public bool deployingRequested = false;
	public bool deployed = false;
	public bool free = true;

	/// <summary>
	/// Subtracted from the recorded slide Y when working out the drop to the terrain.
	/// </summary>
	const float slideHeight = 0.75f;

	public GameObject slideGameObject = null;
	private bool completeAfterAnimation;

	private Animator slideAnimator;
	private GameObject slideCollider;
	private RaftSeat[] seatPlaces;
	/// <summary>
	/// Also set before the coroutine starts, so Update launches DeploySlide only once. The flag is
	/// never reset.
	/// </summary>
	private bool isDeploying = false;	// Sound effect purposes
	private AudioSource myAudioSource;

	private float slideWidth;
	private float slideY;

	/// <summary>
	/// Tilt already applied to the slide, in radians.
	/// </summary>
	private float prevAlphaX = 0f;

	Transform terrain;

	private bool isOnWings;

	// Use this for initialization
	void Start ()
	{
		this.myAudioSource = GetComponent<AudioSource>();

		this.deployable = false;
		this.deployed = false;
		this.deployingRequested = false;
		this.free = true;
		// Exits whose name contains "Overwing" count as on the wings. Any other exit reads the
		// flag from its Door component.
		if(this.name.Contains("Overwing"))
		{
			this.isOnWings = true;
		}else
		{
			this.isOnWings = this.GetComponent<Door>().isOnWings;
		}
		

		this.prevAlphaX = 0;

		if(slideGameObject)
		{
			slideAnimator = slideGameObject.GetComponent<Animator>();
			slideCollider = slideGameObject.transform.Find("SlideCollider").gameObject;

			Transform seatsTransforms = slideGameObject.transform.Find("Seats");

			if(seatsTransforms)
			{
				// Instance seats
				seatPlaces = new RaftSeat[seatsTransforms.childCount];
				

				for(int i = 0; i < seatPlaces.Length; i++)
				{
					Transform tempChild = seatsTransforms.GetChild(i);
					seatPlaces[i] = tempChild.gameObject.AddComponent<RaftSeat>();
					seatPlaces[i].myGameObject = tempChild.gameObject;
					// The first two characters of the child name give the row, so "12..." is row
					// 12. The third character is parsed as a SeatColumnType name.
					seatPlaces[i].row = int.Parse(tempChild.name.Substring(0, 2));
					seatPlaces[i].column = (SeatColumnType)System.Enum.Parse(typeof(SeatColumnType), tempChild.name.Substring(2, 1));
					seatPlaces[i].free = true;
					seatPlaces[i].occupiedByUser = false;
				}

				SortSeats();
			}
		}
	}

	/// <summary>
	/// Orders seats by row, then by column value. Rows are scanned from 1 and columns from 0 up to
	/// the highest found, and the result is copied back over seatPlaces. For example, seats at
	/// rows/columns 2/1, 1/0, 1/1 become 1/0, 1/1, 2/1. GetFirstFreeSeat relies on this order.
	/// </summary>
	void SortSeats()
	{
		int rowCount = -1;
		int columnCount = -1;

		// Get row and column count
		for(int i = 0; i < seatPlaces.Length; i++)
		{
			if (seatPlaces[i].row > rowCount)
			{
				rowCount = seatPlaces[i].row;
			}

			if ((int)seatPlaces[i].column > columnCount)
			{
				columnCount = (int)seatPlaces[i].column;
			}
		}

		RaftSeat[] temp = new RaftSeat[seatPlaces.Length];
		int tempIndex = 0;

		for (int i = 1; i <=  rowCount; i++)
		{
			for (int j = 0; j <= columnCount; j++)
			{
				for (int k = 0; k < seatPlaces.Length; k++)
				{
					if (seatPlaces[k].row == i && (int)seatPlaces[k].column == j)
					{
						temp[tempIndex] = seatPlaces[k];
						tempIndex++;
					}
				}
			}
		}

		temp.CopyTo(seatPlaces, 0);
	}

	// Update is called once per frame
	void Update ()
	{
		if(slideAnimator)
		{
			if(deployed)
			{
				if(!terrain)
				{
					terrain = GameObject.Find("TerrainAttachedObjects").transform;
				}

				// The target angle is asin of the drop over the slide width. With slideY 3,
				// terrain 0 and width 4.5 the drop is 2.25, giving 0.5236 rad (30°). Steps larger
				// than 0.0001 are applied, with increases capped at 0.005 rad per frame, and then
				// converted to degrees for Rotate.
				float y = this.slideY - Slide.slideHeight - this.terrain.transform.position.y;

				float alphaX = Mathf.Asin(y / slideWidth);

				float deltaAlphaX = alphaX - prevAlphaX;

				if(deltaAlphaX > 0.0001f || deltaAlphaX < -0.0001f)
				{
					deltaAlphaX = Mathf.Min(deltaAlphaX, 0.005f);

					slideGameObject.transform.Rotate(new Vector3(1, 0, 0), deltaAlphaX * 180 / 3.14159f, Space.Self);
					prevAlphaX = prevAlphaX + deltaAlphaX;
				}
			}else if(deployingRequested && deployable && !isDeploying)
			{
				// Deploy
				isDeploying = true;
				SimulationManager.simulationManagerInstance.EnqueueRuntimeEvent(this.gameObject, "waiting to deploy", "slide", false);
				SimulationManager.simulationManagerInstance.EnqueueRuntimeEvent(this.gameObject, "deploying", "slide", true);
				StartCoroutine(DeploySlide());
			}
		}
	}

	/// <summary>
	/// On wing exits, the left or right pre-slide part is shown first, animated with sound, and
	/// followed by a 1.5 s wait. The main animation then runs, polled every 0.2 s until the state
	/// "SlideFullyDeployed" is reached. The coroutine then marks the slide deployed, enables its
	/// collider and records the width and Y that Update's tilt uses.
	/// </summary>
	IEnumerator DeploySlide()
	{
		// Simulate delayed operation (Slide PRE)
		if (this.isOnWings)
		{
			Transform slidePre;
			// Chosen as left when the name ends in "L" or contains "Left", otherwise right.
			if (name.EndsWith("L") || name.Contains("Left"))
			{
				slidePre = transform.FindChild("SlidePreLeft");
			}else{
				slidePre = transform.FindChild("SlidePreRight");
			}

			if(slidePre)
			{
				slidePre.GetComponent<Renderer>().enabled = true;
				slidePre.GetComponent<Animator>().SetTrigger("StartDeploy");

				// Sound Effect
				if (this.myAudioSource)
				{
					this.myAudioSource.loop = false;
					this.myAudioSource.clip = (AudioClip)Resources.Load("Sounds/Plane/SlideDeployment");
					this.myAudioSource.Play();
				}

				yield return new WaitForSeconds(1.5f);
			}
		}

		slideAnimator.SetTrigger("StartDeploy");

		// Sound Effect
		if (this.myAudioSource)
		{
			this.myAudioSource.loop = false;
			this.myAudioSource.clip = (AudioClip)Resources.Load("Sounds/Plane/SlideDeployment");
			this.myAudioSource.Play();
		}

		while (!slideAnimator.GetCurrentAnimatorStateInfo(0).IsName("SlideFullyDeployed"))
		{
			yield return new WaitForSeconds(0.2f);
		}

		this.deployed = true;
		if(slideCollider)
		{
			slideCollider.SetActive(true);
		}

		this.slideWidth = slideGameObject.GetComponent<Renderer>().bounds.size.x;
		this.slideY = slideGameObject.transform.position.y;

		SimulationManager.simulationManagerInstance.EnqueueRuntimeEvent(this.gameObject, "deploying", "slide", false);
	}

	/// <summary>
	/// Walks seats in sorted order without locking any. The user may take any free seat, while
	/// others skip seats the user currently overlaps. Returns null when there are no seats or none
	/// fit.
	/// </summary>
	public RaftSeat GetFirstFreeSeat(bool isUser)
	{
		if (seatPlaces != null)
		{
			for (int i = 0; i < seatPlaces.Length; i++)
			{
				if (seatPlaces[i].free)
				{
					if (isUser)
					{
						// No reason to block NPC for the user
						return seatPlaces[i];
					}
					else if(!seatPlaces[i].occupiedByUser)
					{
						return seatPlaces[i];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Picks the nearest free seat by floor distance; on a tie the earlier one wins because the
	/// comparison is strict. It then marks the seat taken and makes its collider solid. Returns
	/// null when no seat is free.
	/// </summary>
	public RaftSeat GetAndLockCloserFreeSeat(Vector3 position)
	{
		float dist = float.MaxValue;
		int index = -1;

		if (seatPlaces != null)
		{
			for(int i = 0; i < seatPlaces.Length; i++)
			{
				if(seatPlaces[i].free && Utils.FloorDistance(position, seatPlaces[i].myGameObject.transform.position) < dist)
				{
					index = i;
					dist = Utils.FloorDistance(position, seatPlaces[i].myGameObject.transform.position);
				}
			}

			if (index >= 0)
			{
				// Current code doesn't manage to handle seat blocking when colliding with user
				seatPlaces[index].GetComponent<Collider>().isTrigger = false;
				seatPlaces[index].free = false;
				return seatPlaces[index];
			}
		}
	
		return null;
	}

	/// <summary>
	/// Same nearest-free search as above, but the seat is left unlocked.
	/// </summary>
	public RaftSeat GetCloserFreeSeat(Vector3 position)
	{
		float dist = float.MaxValue;
		int index = -1;

		if (seatPlaces != null)
		{
			for(int i = 0; i < seatPlaces.Length; i++)
			{
				if(seatPlaces[i].free && Utils.FloorDistance(position, seatPlaces[i].myGameObject.transform.position) < dist)
				{
					index = i;
					dist = Utils.FloorDistance(position, seatPlaces[i].myGameObject.transform.position);
				}
			}

			if (index >= 0)
			{
				return seatPlaces[index];
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the nearest seat whether or not it is free, and reports whether that one is free.
	/// Returns false when there are no seats.
	/// </summary>
	public bool IsCloserSeatFree(Vector3 position)
	{
		float dist = float.MaxValue;
		int index = -1;
		if (seatPlaces != null)
		{
			for (int i = 0; i < seatPlaces.Length; i++)
			{
				if (Utils.FloorDistance(position, seatPlaces[i].myGameObject.transform.position) < dist)
				{
					index = i;
					dist = Utils.FloorDistance(position, seatPlaces[i].myGameObject.transform.position);
				}
			}

			if (index >= 0)
			{
				return seatPlaces[index].free;
			}
			else
				return false;
		}
		else
			return false;
	}
}
