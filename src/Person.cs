/*
 * Simulated passenger that always has a behavior running: Update recreates an Idle one whenever
 * none is set. It also tracks its seat, nearby aisles, head look-at and oxygen mask. Awake caches
 * the animator, the user's camera head point, the mask placeholder and the "Characters" object,
 * which is the parent while standing. AssignSeat toggles seat free flags and reparents the person,
 * and the seat and aisle queries pass currentSeat or the position to the Airplane. OnAnimatorIK
 * fades head tracking in and out, and LateUpdate places the mask after animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Schemas;

public class Person : MonoBehaviour {

	public Queue<PersonBehaviorEventType> behaviorEventQueue;
	public ElevaidBehavior mainBehavior;

	public Seat prevSeat;
	public Seat currentSeat;
	protected Animator personAnimator;
	public Airplane plane;
	public bool isSeated;
	public bool hasSeatBeltFastened;
	public bool isBracing;
	public bool hasLifeVest;
	public bool hasInflatedLiveVest;
	public bool isBentDown;
	public PersonBehaviorType currentLeafBehavior;
	/// <summary>
	/// Rebuilt on every aisle detection pass, and left empty while seated or once an exit is
	/// chosen.
	/// </summary>
	public List<Aisle> currentAisles;
	public string chosenExit;

	public bool lookAtUser;
	/// <summary>
	/// Head look-at blend weight, moved by 0.05 per IK pass, so going from 0 to 1 takes 20 passes.
	/// </summary>
	float lookAtWeight = 0f;
	Transform userHeadTransform;
	Transform defaultParent;
	Transform userTransform;
	/// <summary>
	/// Seconds since the last aisle detection. Starting at float.MaxValue makes the first Update
	/// run detection at once.
	/// </summary>
	protected float detectCollisionTime;

	public Transform oxygenMask;
	Transform myMaskPlaceholder;

	public Transform myTransform;

	protected virtual void Awake()
	{
		this.isSeated = true;
		this.hasSeatBeltFastened = false;
		this.hasLifeVest = false;
		this.hasInflatedLiveVest = false;
		this.isBracing = false;
		this.isBentDown = false;
		this.personAnimator = GetComponent<Animator>();
		this.currentAisles = new List<Aisle>();
		this.chosenExit = string.Empty;

		// Cache transform
		this.myTransform = GetComponent<Transform>();

		var user = FindObjectOfType<UserPassenger>();

		// The head target comes from UserPassenger if one exists, else from UserControls. With
		// neither, userHeadTransform stays null and OnAnimatorIK only changes the weight.
		if(user)
		{
			userHeadTransform = user.transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/CameraPlaceHolder").transform;
		}else
		{
			var user2 = FindObjectOfType<UserControls>();

			if(user2)
			{
				userHeadTransform = user2.transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/CameraPlaceHolder").transform;
			}
		}

		string maskName = "MaskPlaceholder";
		myMaskPlaceholder = Utility.RecursiveSearch(myTransform, maskName);

		defaultParent = GameObject.Find("Characters").transform;
		detectCollisionTime = float.MaxValue;
		oxygenMask = null;
	}

	protected virtual void Update()
	{
		if(mainBehavior != null)
		{
			if(this.mainBehavior.completed)
				this.mainBehavior.SafelyDestroy();
		}else
		{
			this.mainBehavior = BehaviorManager.behaviorManagerInstance.AddElevaidBehavior(this.gameObject, "Idle", null, null, HealthConditionType.Healthy);
			this.currentLeafBehavior = new PersonBehaviorType
			{
				Name = "Idle",
				Target = string.Empty
			};
		}

		if (!userTransform)
		{
			userTransform = GameObject.FindGameObjectWithTag("Player").transform;
		}

		var planeDist = Utils.FloorDistance(userTransform.position, this.myTransform.position);

		this.detectCollisionTime = this.detectCollisionTime + Time.deltaTime;

		// Check when to detect aisles
		if(this.detectCollisionTime > Mathf.Max(0.5f, Mathf.Log(planeDist)/SimulationManager.simulationManagerInstance.noAnimDistance))
		{
			this.detectCollisionTime = 0f;

			// A fresh list on each pass, so aisles from the previous pass are dropped even when
			// the search below is skipped.
			this.currentAisles = new List<Aisle>();

			if((this.currentSeat == null) && (this.chosenExit == string.Empty))
			{
				// The sphere has radius 0.2 and sits one unit above the feet. The Contains check
				// lists an aisle with several colliders only once.
				Collider[] colliders = Physics.OverlapSphere(this.myTransform.position + new Vector3(0, 1, 0), 0.2f);
				
				for (int i = 0; i < colliders.Length; i++)
				{
					Aisle aisle = colliders[i].GetComponent<Aisle>();
					if (aisle && !this.currentAisles.Contains(aisle))
					{
						this.currentAisles.Add(aisle);
					}
				}
			}
		}

		if(!this.isSeated)
		{
			this.oxygenMask = null;
		}
		
	}

	/// <summary>
	/// The current behavior is destroyed before the replacement is added, and the leaf record is
	/// swapped along with it.
	/// </summary>
	public virtual void SetTrackBehavior (PersonBehaviorType personBehavior)
	{
		if(this.mainBehavior)
			this.mainBehavior.SafelyDestroy();

		this.mainBehavior = BehaviorManager.behaviorManagerInstance.AddElevaidBehavior(this.gameObject, personBehavior.Name, personBehavior.Target, personBehavior.BooleanCondition, personBehavior.HealthCondition);
		this.currentLeafBehavior = personBehavior;	
	}

	public bool IsOnSeatNearOverwingExit(string target)
	{
		if(currentSeat == null)
		{
			return false;
		}else{
			return this.plane.IsSeatOnOverwingExitBlock(currentSeat, target);
		}

	}

	public bool IsOnSeatBlock()
	{
		return this.currentSeat != null;
	}

	/// <summary>
	/// Reads currentSeat without a null check, so call this only while IsOnSeatBlock is true. The
	/// same holds for the side and neighbour queries below.
	/// </summary>
	public bool IsOnLeftSeat()
	{
		return this.currentSeat.columnBlock == SeatColumnBlockType.Left;
	}

	public bool IsOnRightSeat()
	{
		return this.currentSeat.columnBlock == SeatColumnBlockType.Right;
	}

	public bool IsOnCentralSeat()
	{
		return this.currentSeat.columnBlock == SeatColumnBlockType.Central;
	}

	public bool IsOnCentralSeatCloserToRight()
	{
		return this.currentSeat.columnBlock == SeatColumnBlockType.Central && this.plane.IsSeatCloserToRight(this.currentSeat);
	}

	public bool IsOnCentralSeatCloserToLeft()
	{
		return this.currentSeat.columnBlock == SeatColumnBlockType.Central && this.plane.IsSeatCloserToLeft(this.currentSeat);
	}

	public Seat GetSeatOnLeft()
	{
		return this.plane.GetSeatOnLeft(this.currentSeat);
	}

	public Seat GetSeatOnRight()
	{
		return this.plane.GetSeatOnRight(this.currentSeat);
	}

	/// <summary>
	/// The previous seat is freed and kept in prevSeat for UnLockAisle. A non-null seat is marked
	/// taken and becomes the parent, while null returns the person to the Characters object.
	/// </summary>
	public void AssignSeat(Seat seat)
	{
		// Update seat information
		if (this.currentSeat != null)
		{
			this.prevSeat = this.currentSeat;
			this.currentSeat.free = true;
		}

		// Assign current seat
		this.currentSeat = seat;

		// Set player as child of the gameobject
		if (this.currentSeat != null)
		{
			// Update new seat information
			this.currentSeat.free = false;

			// Assign
			this.myTransform.parent = this.currentSeat.gameObject.transform;
		}
		else
		{
			// Free from previous parenting seat and resume rotation
			this.myTransform.parent = defaultParent;
			// Only yaw is kept, so a person leaving a tilted seat stands upright.
			this.myTransform.rotation = Quaternion.Euler(0, myTransform.rotation.eulerAngles.y, 0);
		}
	}

	public Seat GetCurrentSeat()
	{
		return this.currentSeat;
	}

	public Seat GetSeatOnAisleNearOverwingExit(string target)
	{
		return this.plane.GetSeatOnAisleNearOverwingExit(target);
	}

	public Seat GetSeatOnAisleOnSide(string side, Aisle.AislePosition aislePosition)
	{
		return this.plane.GetSeatOnAisleNearPositionAndOnSide(this.myTransform.position, side, aislePosition);
	}

	public bool IsNearbyAisleFree()
	{
		return this.plane.IsAisleNearSeatFree(this.currentSeat);
	}

	public void LockNearbyAisle()
	{
		this.plane.LockAisleNearSeat(this.currentSeat);
	}

	/// <summary>
	/// Releases the aisle near the seat left by the last AssignSeat, and does nothing before any
	/// seat change.
	/// </summary>
	public void UnLockAisle()
	{
		if (this.prevSeat != null)
		{
			this.plane.UnlockAisleNearSeat(this.prevSeat);
		}
	}

	public bool IsFacedTowardsFront()
	{
		// An angle under 90 degrees means the target lies in the half-space ahead. At exactly 90
		// it counts as not ahead.
		return Vector3.Angle(this.myTransform.forward, GameObject.Find("AircraftFront").transform.position - this.myTransform.position) < 90;
	}

	public bool IsExitForward(string target)
	{
		return Vector3.Angle(this.myTransform.forward, GameObject.Find(target).transform.position - this.myTransform.position) < 90;
	}

	void OnAnimatorIK()
	{
		// While looking at the user the weight rises toward 1. Afterwards it falls toward 0 while
		// still aiming at the user, so the head eases back instead of snapping.
		if(this.lookAtUser)
		{
			this.lookAtWeight = Mathf.Min(this.lookAtWeight + 0.05f, 1f);
			this.personAnimator.SetLookAtWeight(this.lookAtWeight);

			if(this.userHeadTransform)
			{
				this.personAnimator.SetLookAtPosition(this.userHeadTransform.position);
			}
		}else if(this.lookAtWeight > 0)
		{
			this.lookAtWeight = Mathf.Max(this.lookAtWeight - 0.05f, 0f);
			this.personAnimator.SetLookAtWeight(this.lookAtWeight);

			if(this.userHeadTransform)
			{
				this.personAnimator.SetLookAtPosition(this.userHeadTransform.position);
			}
		}
	}

	void LateUpdate()
	{
		// Runs after animation so the mask follows the posed placeholder. The Top child's local x
		// is 0.04 when bracing and 0.15 otherwise, with the same rotation.
		if(this.oxygenMask)
		{
			oxygenMask.position = myMaskPlaceholder.position;
			oxygenMask.rotation = myMaskPlaceholder.rotation;
			if(this.isBracing)
			{
				oxygenMask.Find("Top").localPosition = new Vector3(0.04f, 0f, 0.19f);
				oxygenMask.Find("Top").localRotation = Quaternion.Euler(0f, -80f, 0f);
			}else
			{
				oxygenMask.Find("Top").localPosition = new Vector3(0.15f, 0f, 0.15f);
				oxygenMask.Find("Top").localRotation = Quaternion.Euler(0f, -80f, 0f);
			}
		}
	}
}
