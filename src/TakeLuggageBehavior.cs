/*
 * Slides a passenger under the overhead bin above the seat FindSeatUnderLuggage returns, turns
 * them, plays TakeLuggage while swinging the bin door and swapping the shelf luggage for the one
 * in hand, then marks them as carrying luggage. Update runs a 0.7 s slide and then an
 * animation-driven phase. RotateAndTakeLuggage handles the turn and the trigger. User passengers
 * have input disabled for the whole run and restored on completion or early destruction.
 */
using UnityEngine;

public class TakeLuggageBehavior : ElevaidBehavior
{
    bool completeAfterMoving;
    Passenger myPassenger;
    Animator myAnimator;
    string animationName;
    GameObject luggage;
    GameObject luggageOnShelf;
    UserControls myUserControls;
    Transform overheadBinDoor;

    Vector3 targetPos;
    Vector3 startPos;

    float time;

    void Start()
    {
        completed = false;
        completeAfterMoving = false;

        myPassenger = GetComponent<Passenger>();
        if (myPassenger is UserPassenger)
        {
            myUserControls = GetComponent<UserControls>();
            myUserControls.DisableInteraction(false); //passenger-level interaction should always be disabled
        }
        myAnimator = GetComponent<Animator>();
        myAnimator.enabled = true;
        animationName = "TakeLuggage";

        // Luggage model under the right hand bone, switched on once the animation passes 70%.
        luggage = transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/LuggageHorizontal").gameObject;
        Seat seatAfterMove = SimulationManager.simulationManagerInstance.plane.FindSeatUnderLuggage(myPassenger.initialSeat);

        // FYI: targetPos calculated in first frame of execution

        RaycastHit[] hits = Physics.SphereCastAll(seatAfterMove.gameObject.transform.position, 0.1f, Vector3.up, 5f);
        // Sphere cast of radius 0.1 straight up for 5 units from that seat; the last hit whose
        // name contains either spelling of OverheadBin becomes the door.
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].transform.name.Contains("OverheadBin") || hits[i].transform.name.Contains("OverHeadBin"))
                overheadBinDoor = hits[i].transform;
        }
        if (myPassenger is UserPassenger)
            luggageOnShelf = GameObject.Find("LuggageOnShelf");
        else
            luggageOnShelf = overheadBinDoor.GetChild(0).gameObject;

        targetPos = Vector3.zero;
        startPos = transform.position;
        time = 0.0f;
    }

    void Update()
    {
        // Phase one lasts 0.7 s of game time: at a deltaTime of 0.02 that is about 35 frames, and
        // Lerp clamps t so the last frame lands exactly on targetPos.
        if (time < 0.7f)
        {
            if (targetPos == Vector3.zero)
            {
                // x comes from the first current aisle that is not FullWidth, height is kept, and
                // z is aligned with the bin door.
                targetPos = new Vector3(myPassenger.currentAisles.Find(x => x.aislePosition != Aisle.AislePosition.FullWidth).transform.position.x, transform.position.y, overheadBinDoor.position.z);
            }

            time += Time.deltaTime;
            transform.position = Vector3.Lerp(startPos, targetPos, time / 0.7f);
        }
        else
        {
            if (myAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
            {
                float normalizedTime = myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                if (normalizedTime > 0.4f)
                {
                    // Between 40% and 60% the door angle is interpolated over a 0.2 window. At 0.5
                    // the fraction is 0.5, so the OverHeadBin_L case gives 270 + 0.5 × 45 = 292.5
                    // degrees. The simulation type is tested before the bin name, and nothing
                    // moves between 60% and 70%.
                    if (normalizedTime < 0.6f)
                    {
                        if (SimulationManager.simulationManagerInstance is SMForA320UnplannedDitchingEG6bis)
                            overheadBinDoor.localRotation = Quaternion.Euler(0f, Mathf.Lerp(0f, 80f, (normalizedTime - 0.4f) / 0.2f), -180f);
                        else if (SimulationManager.simulationManagerInstance is SMForA320Survivor)
                            overheadBinDoor.localRotation = Quaternion.Euler(0f, Mathf.Lerp(0f, -80f, (normalizedTime - 0.4f) / 0.2f), 0);
                        else if (SimulationManager.simulationManagerInstance is SMFor777OverrunEG5)
                            overheadBinDoor.localRotation = Quaternion.Euler(Mathf.Lerp(270f, 305f, (normalizedTime - 0.4f) / 0.2f), 90f, 180f);
                        else if (overheadBinDoor.name.Contains("OverHeadBin_L ") || overheadBinDoor.name.Contains("OverHeadBin_RC "))
                            overheadBinDoor.localRotation = Quaternion.Euler(Mathf.Lerp(270f, 315f, (normalizedTime - 0.4f) / 0.2f), 90f, 180f);
                        else if (overheadBinDoor.name.Contains("OverHeadBin_LC ") || overheadBinDoor.name.Contains("OverHeadBin_R "))
                            overheadBinDoor.localRotation = Quaternion.Euler(Mathf.Lerp(270f, 225f, (normalizedTime - 0.4f) / 0.2f), 90f, 180f);

                    }
                    else if (normalizedTime > 0.7f)
                    {
                        luggageOnShelf.SetActive(false);
                        luggage.SetActive(true);
                    }
                }

                // Set on every frame the state plays, so the first settled frame after it ends
                // completes instead of turning again.
                completeAfterMoving = true;
            }
            else if (!myAnimator.IsInTransition(0) && !myAnimator.GetCurrentAnimatorStateInfo(0).IsName("TurnOnSpot"))
            {
                // Reached only when the animator is neither blending nor in TurnOnSpot, so a turn
                // finishes before the next decision.
                if (completeAfterMoving == false)
                {
                    RotateAndTakeLuggage();
                }
                else
                {
                    myPassenger.hasLuggage = true;
                    myPassenger.hadLuggage = true;

                    if (myPassenger is UserPassenger)
                    {
                        myUserControls.EnableInteraction();
                    }

                    completed = true;
                }
            }
        }
    }

    public override void SafelyDestroy()
    {
        // Restores input here only when Update has not already done so on completion.
        if (myPassenger is UserPassenger && !completed)
        {
            myUserControls.EnableInteraction();
        }

        base.SafelyDestroy();
    }

    // Private Methods:

    private void RotateAndTakeLuggage()
    {
        // Target facing is the initial seat's rotation turned +90 degrees about Y when the seat's
        // x is greater than the person's, otherwise -90.
        Quaternion myAngleComparedToIdle;
        if (myPassenger.initialSeat.gameObject.transform.position.x > transform.position.x)
            myAngleComparedToIdle = Quaternion.Euler(0.0f, 90.0f, 0.0f);
        else
            myAngleComparedToIdle = Quaternion.Euler(0.0f, -90.0f, 0.0f);

        float req_rotate = Utils.FloorAngle(transform.rotation, myAngleComparedToIdle * myPassenger.initialSeat.gameObject.transform.rotation);

        // Beyond 40 degrees the angle goes to the animator's Direction parameter. From 5 to 40
        // degrees it is applied as a direct rotation, so 20 sets Direction 0 and rotates 20
        // degrees. Within 5 degrees the take animation is triggered.
        if (req_rotate > 40.0f || req_rotate < -40.0f)
        {
            myAnimator.SetFloat("Direction", req_rotate);
        }
        else if (req_rotate > 5.0f || req_rotate < -5.0f)
        {
            myAnimator.SetFloat("Direction", 0);
            transform.Rotate(new Vector3(0.0f, req_rotate, 0.0f));
        }
        else
        {
            myAnimator.SetFloat("Direction", 0);
            myAnimator.SetTrigger(animationName);

            completeAfterMoving = true;
        }
    }
}
