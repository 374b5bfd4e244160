using UnityEngine;

/// <summary>
/// A character's set of sounds, played on its AudioSource by index.
/// </summary>
public class AudioMultiSound : MonoBehaviour {

	public AudioClip[] Sounds;

	public void PlaySpecific (int index, float volume) {
		AudioSource source = GetComponent<AudioSource>();
		source.clip = Sounds[index];
		source.volume = volume;
		source.Play();
	}
}
