using UnityEngine;

/// <summary>
/// Moves a passenger's mouth while its voice (the AudioSource beside it) plays: on a detailed head
/// (four blend shapes) shape 1 opens the mouth.
/// </summary>
public class TalkingHumanPassenger : MonoBehaviour {
	private AudioSource voice;
	private SkinnedMeshRenderer head;

	void Start () {
		voice = GetComponent<AudioSource>();
		foreach (SkinnedMeshRenderer part in GetComponentsInChildren<SkinnedMeshRenderer>()) {
			if (part.name.Contains("HEAD") && part.sharedMesh && part.sharedMesh.blendShapeCount == 4) {
				head = part;
			}
		}
	}

	void Update () {
		if (head) {
			head.SetBlendShapeWeight(1, voice && voice.isPlaying ? (Mathf.Sin(Time.time * 15f) + 1f) * 50f : 0f);
		}
	}
}
