/*
 * Makes a character warn the passenger named by target to leave their luggage: a coroutine plays
 * the warning clip, shows an Italian or English subtitle when subtitles and a SubtitleManager
 * exist, waits 2.5 seconds, then drops a physics copy of the carried luggage. Update completes
 * once the luggager's hasLuggage is false.
 */
using UnityEngine;
using System.Collections;

public class WarnLuggagerBehavior : ElevaidBehavior {
	private AudioSource myAudioSource;
	private Passenger luggager;

	void Start () {
		myAudioSource = GetComponent<AudioSource>();
		// Looked up by object name, so target must name a scene object holding a Passenger.
		luggager = GameObject.Find(target).GetComponent<Passenger>();
		StartCoroutine(WarnAndDrop());
	}

	IEnumerator WarnAndDrop() {
		myAudioSource.clip = Resources.Load<AudioClip>("Sounds/EvacGameSounds/Shared/English/User_WarnLuggager");
		myAudioSource.loop = false;
		myAudioSource.Play();

		if(SimulationManager.simulationManagerInstance.useSubtitles && SubtitleManager.subtitleManagerInstance) {
			if(SimulationManager.simulationManagerInstance.subtitleLanguage == ElevaidEnums.ElevaidSupportedLanguages.Italiano) {
				SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Lascia il bagaglio! Ci rallenti tutti!");
			} else {
				SubtitleManager.subtitleManagerInstance.StartNewSubtitle("Leave your luggage! You are slowing down everyone!");
			}
		}

		// duration of sentence audio 2.2s
		yield return new WaitForSeconds(2.5f);

		// drop luggage
		GameObject luggage = luggager.transform.Find("Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/LuggageHorizontal").gameObject;
		// A clone falls under gravity, while the hand-attached original is only hidden.
		GameObject luggageToDrop = (GameObject)Instantiate(luggage, luggage.transform.position, luggage.transform.rotation);
		luggageToDrop.GetComponent<Collider>().enabled = true;
		Rigidbody luggageRigidBody = luggageToDrop.AddComponent<Rigidbody>();
		luggageRigidBody.useGravity = true;
		// remove luggage from person, since it is also in first class
		luggage.SetActive(false);
		luggager.hasLuggage = false;
	}

	void Update () {
		if(!luggager.hasLuggage) {
			completed = true;
		}
	}

	public override void SafelyDestroy() {
		base.SafelyDestroy();
	}
}
