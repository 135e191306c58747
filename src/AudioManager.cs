using UnityEngine;

/// <summary>
/// Plays 2D sounds through the AudioSource on its own object. Instance is set in Awake so every
/// script can reach it.
/// </summary>
public class AudioManager : MonoBehaviour {

	public static AudioManager Instance;

	private AudioSource audioSource;

	private void Awake ()
	{
		Instance = this;
		audioSource = gameObject.AddComponent<AudioSource> ();
	}

	public void PlaySound2D (AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		audioSource.pitch = pitch;
		audioSource.PlayOneShot (clip, volume);
	}
}
