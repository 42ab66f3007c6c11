/*
 * Plays the assigned clip once on the given AudioSource when PlayAudio is called.
 */
using UnityEngine;

public class AircraftFlyingSoudEffect : MonoBehaviour
{

    public AudioSource audio;
    public AudioClip clip;

    public void PlayAudio()
    {
        audio.PlayOneShot(clip);
    }
}
