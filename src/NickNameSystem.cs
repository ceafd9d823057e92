/*
 * Gives the player a nickname, taken from the input field or built from the device ID when the
 * field is empty. The name is saved under the PlayerPrefs key "NickName" and passed to
 * KiiManagerComponent.RegisterKii. The field then shows a waiting message, and DelayToClose
 * refreshes MainControl's player name and hides this object after five seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NickNameSystem : MonoBehaviour {

	public Button GetButton;			// 按下獲取暱稱按鈕先禁用
	public InputField NameInputField;	// 輸入姓名欄位

	public MainControl MainControlComponent;
	public KiiManager KiiManagerComponent;	


	// Use this for initialization
	void Start () {
		// 名子限制20個字
		NameInputField.characterLimit = 20;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnEnterName() {
		// 一按下去先禁用按鈕
		GetButton.interactable = false;
	
		if(NameInputField.text == string.Empty) {
			// 用 Device ID 取暱稱
			string deviceID = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
			string lower = deviceID.ToLower();
			// The device ID must have at least five characters left after dashes are removed; for
			// example, "1A2B-3C4D" becomes "1a2b3c4d", giving the key "1a2b3" and the nickname
			// "Player_1a2b3".
			string key   = lower.Substring(0, 5);

			string nickName = "Player_" + key;

			PlayerPrefs.SetString("NickName", nickName);
			PlayerPrefs.Save();

			KiiManagerComponent.RegisterKii(nickName);

			// The input field doubles as a status display; any language other than these three
			// falls back to English.
			if(Application.systemLanguage == SystemLanguage.ChineseTraditional)
			{
				NameInputField.text = "等待註冊...";
			}		
			else if(Application.systemLanguage == SystemLanguage.English)
			{
				NameInputField.text = "Wait for regist";
			}		
			else if(Application.systemLanguage == SystemLanguage.Japanese)
			{
				NameInputField.text = "登録待ち";
			}		
			else
			{
				NameInputField.text = "Wait for regist";
			}

			StartCoroutine(DelayToClose(5));
		}
		else
		{
			string NickName = NameInputField.text;
			PlayerPrefs.SetString("NickName", NickName);
			PlayerPrefs.Save();

			KiiManagerComponent.RegisterKii(NickName);

			if(Application.systemLanguage == SystemLanguage.ChineseTraditional)
			{
				NameInputField.text = "等待註冊...";
			}		
			else if(Application.systemLanguage == SystemLanguage.English)
			{
				NameInputField.text = "Wait for regist";
			}		
			else if(Application.systemLanguage == SystemLanguage.Japanese)
			{
				NameInputField.text = "登録待ち";
			}		
			else
			{
				NameInputField.text = "Wait for regist";
			}	

			StartCoroutine(DelayToClose(5));
		}
			
	}

	// 延遲
	IEnumerator DelayToClose(int sTime)
	{
		// Locks the status text during the wait.
		NameInputField.interactable = false;
		yield return new WaitForSeconds(sTime);
		// Runs only after the wait, so MainControl reads the saved nickname before this panel is
		// hidden.
		MainControlComponent.RefreshPlayerName();
		this.gameObject.SetActive(false);
	}

}
