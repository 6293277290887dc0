using UnityEngine;

public class AudioManager : MonoBehaviour {

	public AudioClip[] clips;
	private AudioSource[] sources;
	private AudioSource gameMusicAS;
	private	GameObject go;
	private static bool IsSoundOn;
	private static bool IsMusicOn;
	// Use this for initialization
	void Awake () {
		gameMusicAS = GetComponent<AudioSource>();
		// One child AudioSource per clip; SoundFX values index into this array, so enum order must
		// match the clips order.
		sources = new AudioSource[clips.Length];
		for (int i = 0; i < clips.Length; i++) {
			go = new GameObject ();
			go.name = clips [i].name;
			go.transform.parent = this.transform;
			go.AddComponent<AudioSource> ();
			sources [i] = go.GetComponent<AudioSource> ();
			sources [i].volume = 1;
			sources [i].clip = clips [i];
			sources [i].rolloffMode = AudioRolloffMode.Custom;
			sources [i].maxDistance = 50;
			sources [i].playOnAwake = false;
			sources [i].dopplerLevel = 0;
			// A clip named "engine" always loops.
			if (clips [i].name == "engine") {
				sources [i].loop = true;
			}
		}
		CheckSoundAndMusic ();
		ContinueAll();
	}

	#region Method Definition For Class.
	/// <summary>
	/// Methood <c>PlaySFX</c> plays the specified sound effect once.
	/// </summary>
	public void PlaySFX (SoundFX s, float pitch = 1.0F, bool isLooping = false, bool ignorePlay = false  )
	{
		if (IsSoundOn) {
			if (isLooping) {
				sources [(int)s].loop = true;
			}
			// Without ignorePlay a sound already playing is not restarted.
			if (ignorePlay || (! ignorePlay && !sources [(int)s].isPlaying)) {
				SetPitch (s, pitch);
				sources [(int)s].Play ();
			}
		}


	}

	/// <summary>
	/// Method <c>PauseSFX</c> pauses the specified sound effect.
	/// </summary>
	public void PauseSFX (SoundFX s)
	{

		sources [(int)s].Pause ();
	}

	/// <summary>
	/// Method <c>PauseAll</c> pauses all audio.
	/// </summary>
	public void PauseAll()
	{
		AudioListener.pause = true;
	}

	/// <summary>
	/// Method <c>ContinueAll</c> Unpauses all audio.
	/// </summary>
	public void ContinueAll()
	{
		AudioListener.pause = false;
	}

	/// <summary>
	/// Method <c>SetPitch</c> sets the pitch of the specified sound.
	/// </summary>
	public void SetPitch ( SoundFX s, float p )
	{
		sources [(int)s].pitch = p;

	}

	public void CheckSoundAndMusic(){
		// No saved setting reads as 0, so sound and music start off until toggled on.
		IsSoundOn = PlayerPrefs.GetInt ("IsSoundOn") == 1 ? true : false;
		IsMusicOn = PlayerPrefs.GetInt ("IsMusicOn") == 1 ? true : false;
	}

	public void PlayMusic (Music m){
		if(IsMusicOn){
			switch (m) {
			case Music.GameMusic:
				gameMusicAS.Play ();
				break;
			}
		}
	}

	public void PauseMusic(Music m){
		switch (m) {
		case Music.GameMusic:
			gameMusicAS.Pause ();
			break;
		}
	}

	public void StopMusic(){
		gameMusicAS.Stop ();
	}

	/// <summary>
	/// Method <c>StopAllSFX</c> Stops all sound effect.
	/// </summary>
	public void StopAllSFX(){
		for (int i = 0; i < sources.Length; i++) {
			sources [i].Stop ();
		}
	}

	public static void ToggleSound(bool isOn){
		IsSoundOn = isOn;
		PlayerPrefs.SetInt ("IsSoundOn", (isOn ? 1 : 0));
	}

	public static void ToggleMusic(bool isOn){
		IsMusicOn = isOn;
		PlayerPrefs.SetInt ("IsMusicOn", (isOn ? 1 : 0));
	}
	#endregion
}
