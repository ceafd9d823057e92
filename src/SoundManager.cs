/*
 * Keeps one persistent audio manager reachable through the static instance. Awake claims the
 * singleton, marks the object to survive scene loads, and adds AudioSource components for each
 * role that has none. Effects are looked up by index in the AudioInfo arrays, and their clip and
 * volume are copied onto a source before it plays. Three pools of three sources let up to three
 * sounds of a kind overlap, while background, UI and unlock sounds each use one dedicated source.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	
	[HideInInspector]
	public AudioSource efxSource;
	[HideInInspector]
	public AudioSource musicSource;

	/// <summary>
	/// Both arrays are indexed directly by the ID arguments, so an index outside an array throws.
	/// </summary>
	public AudioInfo[] EndGameEffectSound;
	public AudioInfo[] AllEffectSound;

	[HideInInspector]
	public AudioSource UIAudioSource;

	[HideInInspector]
	public AudioSource BgAudioSource;
	[HideInInspector]
	public AudioSource BgAudioSource2;


	[HideInInspector]
	public AudioSource UnlockManAudio;

	[HideInInspector]
	public AudioSource Unlock0;
	[HideInInspector]
	public AudioSource Unlock1;

	/// <summary>
	/// Starting volume for every source Awake creates; the play methods overwrite it with the
	/// entry's own audioVolume.
	/// </summary>
	[HideInInspector]
	public float AudioVolumn = 0.7f;
	[HideInInspector]
	public float lowPitchRange = .95f;
	[HideInInspector]
	public float highPitchRange = 1.05f;


	[HideInInspector]
	public List<AudioSource> EndGameSource = new List<AudioSource>();
	[HideInInspector]
	public List<AudioSource> GoSource = new List<AudioSource>();
	[HideInInspector]
	public List<AudioSource> PassSource = new List<AudioSource>();





	[HideInInspector]
	public static SoundManager instance = null;					//Allows other scripts to call functions from SoundManager.	

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the rest of Awake still runs for a
	/// duplicate object as well.
	/// </summary>
	void Awake()
	{
		//Check if there is already an instance of SoundManager

		if (instance == null) {
			//if not, set it to this.
			instance = this;
		}
		else if (instance != this)
		{
			//Destroy this, this enforces our singleton pattern so there can only be one instance of SoundManager.
			Destroy (gameObject);
		}

		//Then tell Unity not to destroy this object when loading a new scene.
		DontDestroyOnLoad (gameObject);



		// Each pool receives three linear-rolloff sources only when it is empty, so a pool that
		// already holds sources is kept as it is.
		if (EndGameSource == null || EndGameSource.Count == 0) {

			AudioSource EndGameSource0 = this.gameObject.AddComponent<AudioSource> ();
			EndGameSource.Add (EndGameSource0);

			AudioSource EndGameSource1 = this.gameObject.AddComponent<AudioSource> ();
			EndGameSource.Add (EndGameSource1);

			AudioSource EndGameSource2 = this.gameObject.AddComponent<AudioSource> ();
			EndGameSource.Add (EndGameSource2);


			EndGameSource0.rolloffMode = AudioRolloffMode.Linear;
			EndGameSource0.volume = AudioVolumn;

			EndGameSource1.rolloffMode = AudioRolloffMode.Linear;
			EndGameSource1.volume = AudioVolumn;

			EndGameSource2.rolloffMode = AudioRolloffMode.Linear;
			EndGameSource2.volume = AudioVolumn;
		}


		if (GoSource == null || GoSource.Count == 0) {

			AudioSource GoSource0 = this.gameObject.AddComponent<AudioSource> ();
			GoSource.Add (GoSource0);

			AudioSource GoSource1 = this.gameObject.AddComponent<AudioSource> ();
			GoSource.Add (GoSource1);

			AudioSource GoSource2 = this.gameObject.AddComponent<AudioSource> ();
			GoSource.Add (GoSource2);


			GoSource0.rolloffMode = AudioRolloffMode.Linear;
			GoSource0.volume = AudioVolumn;

			GoSource1.rolloffMode = AudioRolloffMode.Linear;
			GoSource1.volume = AudioVolumn;

			GoSource2.rolloffMode = AudioRolloffMode.Linear;
			GoSource2.volume = AudioVolumn;
		}


		if (PassSource == null || PassSource.Count == 0) {

			AudioSource PassSource0 = this.gameObject.AddComponent<AudioSource> ();
			PassSource.Add (PassSource0);

			AudioSource PassSource1 = this.gameObject.AddComponent<AudioSource> ();
			PassSource.Add (PassSource1);

			AudioSource PassSource2 = this.gameObject.AddComponent<AudioSource> ();
			PassSource.Add (PassSource2);


			PassSource0.rolloffMode = AudioRolloffMode.Linear;
			PassSource0.volume = AudioVolumn;

			PassSource1.rolloffMode = AudioRolloffMode.Linear;
			PassSource1.volume = AudioVolumn;

			PassSource2.rolloffMode = AudioRolloffMode.Linear;
			PassSource2.volume = AudioVolumn;
		}


		// The single-role sources are added only while unassigned; both background sources and
		// both unlock sources loop, while the UI source and UnlockManAudio play once.
		if (UIAudioSource == null) {
			UIAudioSource = this.gameObject.AddComponent<AudioSource> ();
			UIAudioSource.rolloffMode = AudioRolloffMode.Linear;
			UIAudioSource.volume = AudioVolumn;
		}

		if (BgAudioSource == null) {
			BgAudioSource = this.gameObject.AddComponent<AudioSource> ();
			BgAudioSource.loop = true;
			BgAudioSource.rolloffMode = AudioRolloffMode.Linear;
			BgAudioSource.volume = AudioVolumn;
		}


		if (BgAudioSource2 == null) {
			BgAudioSource2 = this.gameObject.AddComponent<AudioSource> ();
			BgAudioSource2.loop = true;
			BgAudioSource2.rolloffMode = AudioRolloffMode.Linear;
			BgAudioSource2.volume = AudioVolumn;
		}


		if (UnlockManAudio == null) {
		
			UnlockManAudio = this.gameObject.AddComponent<AudioSource> ();
			UnlockManAudio.loop = false;
			UnlockManAudio.rolloffMode = AudioRolloffMode.Linear;
			UnlockManAudio.volume = AudioVolumn;
		}


		if (Unlock0 == null) {

			Unlock0 = this.gameObject.AddComponent<AudioSource> ();
			Unlock0.loop = true;
			Unlock0.rolloffMode = AudioRolloffMode.Linear;
			Unlock0.volume = AudioVolumn;
		}

		if (Unlock1 == null) {

			Unlock1 = this.gameObject.AddComponent<AudioSource> ();
			Unlock1.loop = true;
			Unlock1.rolloffMode = AudioRolloffMode.Linear;
			Unlock1.volume = AudioVolumn;
		}

	}


	/// <summary>
	/// Plays on the first idle source of the pool and returns; when all three are busy the request
	/// is dropped, so a fourth call while three end-game sounds play does nothing.
	/// </summary>
	public void PlayEndGameAudio(int ID){
		foreach (AudioSource Source in EndGameSource) {
			if (Source.isPlaying == false) {
			
				Source.clip = EndGameEffectSound [ID].audioClip;
				Source.volume = EndGameEffectSound [ID].audioVolume;
				Source.Play ();
				return;
			}
		
		}
	}


	/// <summary>
	/// Same first-idle-source pattern as PlayEndGameAudio, here over the GoSource pool with entries
	/// from AllEffectSound.
	/// </summary>
	public void PlayPass(int ID){
		foreach (AudioSource Source in GoSource) {
			if (Source.isPlaying == false) {

				Source.clip = AllEffectSound [ID].audioClip;
				Source.volume = AllEffectSound [ID].audioVolume;
				Source.Play ();
				return;
			}

		}
	}


	/// <summary>
	/// Uses the PassSource pool with AllEffectSound entries and otherwise behaves like PlayPass.
	/// </summary>
	public void PlayGo(int ID){
		foreach (AudioSource Source in PassSource) {
			if (Source.isPlaying == false) {
			
				Source.clip = AllEffectSound [ID].audioClip;
				Source.volume = AllEffectSound [ID].audioVolume;
				Source.Play ();
				return;
			}

		}
	}



	public void SetBgStop(){
		BgAudioSource.Stop ();
	}

	public void SetBg2Stop(){
		BgAudioSource2.Stop ();
	}

	/// <summary>
	/// Mutes only BgAudioSource; CloseUnlockUI then restores a fixed 0.3 rather than the entry
	/// volume that SetBgAudio applied.
	/// </summary>
	public void OpenUnlockUI(){
		BgAudioSource.volume = 0;
	}

	public void CloseUnlockUI(){
		BgAudioSource.volume = 0.3f;
	}


	/// <summary>
	/// Replaces the looping main background clip with AllEffectSound[Type] and restarts playback,
	/// even when the same clip was already playing.
	/// </summary>
	public void SetBgAudio(int Type){
		BgAudioSource.clip = AllEffectSound [Type].audioClip;
		BgAudioSource.volume = AllEffectSound [Type].audioVolume;
		BgAudioSource.Play ();
	}

	public void SetBgAudio2(int Type){
		BgAudioSource2.clip = AllEffectSound [Type].audioClip;
		BgAudioSource2.volume = AllEffectSound [Type].audioVolume;
		BgAudioSource2.Play ();
	}



	/// <summary>
	/// Always uses entry 23, so AllEffectSound needs at least 24 entries.
	/// </summary>
	public void UnlockMan(){
		UnlockManAudio.clip = AllEffectSound [23].audioClip;
		UnlockManAudio.volume = AllEffectSound [23].audioVolume;
		UnlockManAudio.Play ();
	}




	/// <summary>
	/// One source serves every UI click, so a new click cuts off the previous click sound.
	/// </summary>
	public void UIClickAudio(int AudioID){
		UIAudioSource.clip = AllEffectSound[AudioID].audioClip;
		UIAudioSource.volume = AllEffectSound[AudioID].audioVolume;
		UIAudioSource.Play();

	}




	void Start (){
	
	}


	/// <summary>
	/// Acts as a toggle: when idle it starts the looping clip, and when already playing it stops
	/// without switching clips, so a second call with any ID silences it. PlayNewUnlock1 works the
	/// same way on Unlock1.
	/// </summary>
	public void PlayNewUnlock0(int ID){
		if (Unlock0.isPlaying == false) {

			Unlock0.clip = AllEffectSound [ID].audioClip;
			Unlock0.volume = AllEffectSound [ID].audioVolume;
			Unlock0.Play ();
			return;
		}else{
			Unlock0.Stop ();
		}
	}


	public void PlayNewUnlock1(int ID){
		if (Unlock1.isPlaying == false) {

			Unlock1.clip = AllEffectSound [ID].audioClip;
			Unlock1.volume = AllEffectSound [ID].audioVolume;
			Unlock1.Play ();
			return;
		}else{
			Unlock1.Stop ();
		}
	}


	/// <summary>
	/// MainControl.BackToMainUI calls this so the unlock loops do not carry over into the menu.
	/// </summary>
	public void StopNewUnlockManAudio(){
		Unlock0.Stop ();
		Unlock1.Stop ();
	}






	// Update is called once per frame
	void Update () {

	}




}
