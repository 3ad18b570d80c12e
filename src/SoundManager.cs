/*
 * Plays the collision, win and fail clips when MyCarControl calls these methods by name through
 * SendMessage. Each method stops the AudioSource, resets its pitch to 1, then plays its clip once.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioClip collision;
	public AudioClip winningSound;
	public AudioClip failSound;

	// Use this for initialization
	private void Start () {
	
	}

	// Update is called once per frame
	private void Update () {
	
	}

	private void PlayCollisionAudio()
	{
		// Stop ends whatever the source was playing through Play; pitch 1 plays the clip at its
		// normal speed.
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().pitch = 1;
		GetComponent<AudioSource>().PlayOneShot (collision);
	}

	private void PlayWinningAudio()
	{
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().pitch = 1;
		GetComponent<AudioSource>().PlayOneShot (winningSound);
	}

	private void PlayFailAudio()
	{
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().pitch = 1;
		GetComponent<AudioSource>().PlayOneShot (failSound);
	}
}
