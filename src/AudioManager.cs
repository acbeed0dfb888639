using System.Collections.Generic;
using UnityEngine;

/// <summary>Plays sound effects by clip name and the soundtrack of the current mode.</summary>
public class AudioManager : MonoBehaviour {

	public enum Mode {MainMenu}

	public static AudioManager instance;

	public List<AudioClip> clips = new List<AudioClip>();
	public AudioSource sfxSource;
	public AudioSource musicSource;

	void Awake() {
		instance = this;
	}

	/// <summary>Returns the clip's length, or 0 when no clip has that name.</summary>
	public float PlayOneShotById(string id) {
		var clip = clips.Find(c => c.name == id);
		if(clip == null) {
			return 0f;
		}
		sfxSource.PlayOneShot(clip);
		return clip.length;
	}

	/// <summary>The main menu's soundtrack is the clip named after the mode, whatever the character.</summary>
	public void UpdateMainSoundtrack(Mode mode, AI.Character character) {
		var clip = clips.Find(c => c.name == mode.ToString());
		if(clip != null && musicSource.clip != clip) {
			musicSource.clip = clip;
			musicSource.Play();
		}
	}
}
