/*
 * Routes music and sound effects through three audio sources, reached through a static instance,
 * and stores an on/off sound flag in PlayerPrefs. Start and ToggleSound both read that flag,
 * defaulting to 1, set the whole object's active state to match it, and restart the music when
 * sound is on.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioSource MusicChannel;
	public AudioSource SFXChannel;
	public AudioSource CharacterSFXChannel;

	static SoundManager _instance = null;

	// Use this for initialization
	void Start () {
		_instance = this;

		int SoundEnabled = PlayerPrefs.GetInt("SoundEnabled",1);

		this.gameObject.SetActive(SoundEnabled == 1);

		if(SoundEnabled == 1)
		{
			MusicChannel.Play();
		}
	}

	public static SoundManager Instance()
	{
		if(_instance == null)
		{
			// Searches for the object tagged SoundManager when this is called before Start has set
			// the instance.
			_instance = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
		}
		return _instance;
	}

	public void ToggleSound()
	{
		int SoundEnabled = PlayerPrefs.GetInt("SoundEnabled",1);
		// Flips 1 to 0 and 0 to 1, while any other stored value, such as 2, becomes -1 and counts
		// as off.
		SoundEnabled = 1 - SoundEnabled;

		PlayerPrefs.SetInt("SoundEnabled",SoundEnabled);
		PlayerPrefs.Save();


		this.gameObject.SetActive(SoundEnabled == 1);
		if(SoundEnabled == 1)
		{
			MusicChannel.Play();
		}

		PlayCharacterSFX("birdcheck");
	}

	public void FadeMusic()
	{
		MusicChannel.volume = 0.1f;
	}

	public void NormalizeMusic()
	{
		MusicChannel.volume = 0.8f;
	}

	public void PlayCharacterSFX(string sfxname)
	{
		// Clips are loaded by name from an Audio folder under Resources.
		AudioClip clip = Resources.Load<AudioClip>("Audio/"+sfxname);

		CharacterSFXChannel.PlayOneShot(clip);
	}

	public void StopCharacterSFX()
	{
		CharacterSFXChannel.Stop();
	}

	public void PlaySFX(AudioClip clip)
	{
		SFXChannel.PlayOneShot(clip);
	}


	public void PlaySFX(string sfxname)
	{
		AudioClip clip = Resources.Load<AudioClip>("Audio/"+sfxname);
		SFXChannel.PlayOneShot(clip);		
	}
}
