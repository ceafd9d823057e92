/*
 * Serializable entry that pairs a chosen name with an audio clip and its volume (0 to 1).
 */
using UnityEngine;

[System.Serializable]
public class AudioInfo {

	public string clipName;								// 自取的名子
	public AudioClip audioClip 		= null;				// 音檔

	[Range(0f, 1f)]
	public float audioVolume	= 0.7f;						// 音量

	public AudioInfo()
	{

	}
}
