using UnityEngine;

/// <summary>
/// Holds data only; nothing in this class sets or reads its fields.
/// </summary>
public class Human : MonoBehaviour {

	public int OrginalIndex;//原位
	public int HumanType;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
