using UnityEngine;

/// <summary>
/// Forwards sound IDs to the SoundManager singleton, so each ID's meaning is defined there.
/// </summary>
public class EndGameAudio : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
   
	}
	// Update is called once per frame
	void Update ()
    {

    }

    public void PlayOneAudio(int ID)
    {
        SoundManager.instance.PlayEndGameAudio(ID);
    }
    public void PlayOneAudioLoop( int ID )
    {
        SoundManager.instance.SetBgAudio(ID);
    }

    public void PlayOneAudioLoop2(int ID)
    {
        SoundManager.instance.SetBgAudio2(ID);
    }

}
