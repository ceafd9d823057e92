/*
 * Drives the menu-to-game flow of a Unity scene. It switches between the main menu, intro and
 * in-game UI objects, copies the player's nickname, best score and max play time from PlayerPrefs
 * into UI text, and picks localized labels by system language. Start initializes the ad manager,
 * then either shows the nickname entry panel or refreshes the name and asks the leaderboard
 * component about registration. OnStartGame resets the human controller and shows the intro,
 * OnClickStartGame then starts its countdown, and BackToMainUI reverses the switch. Rewarded ads
 * go through AdManager, and a finished ad lowers eat time and increments a persistent view
 * counter.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Advertisements;


public class MainControl : MonoBehaviour {
	public EatControl EatControlComponent;
	public HumanControl HumanControlComponent;
	public GameObject MainUIObj;
	public GameObject GameUIObj;
	public GameObject RankObj;
	public GameObject UnlockObj;
	public GameObject SerialObj;
	public GameObject NickNameUIObj;
	public Text PlayerText_InLeaderBoard;
	public Text PlayerScore_InLeaderBoard;
	public KiiManager KiiManagerComponent;
	public Text UnlockTimeText;
	public GameObject IntroObj;

	public Text Translate_InputName;
	public Text Translate_FoodIntro;
	public Text Translate_FoodIntro_sec;
	public Text Translate_Serial;
	public Text Translate_MaxValue;
	public Text Translate_ADLimit;

	/// <summary>
	/// Counts OnStartGame calls in this session only; it is never written to PlayerPrefs, unlike
	/// the PlayTimes key that BackToMainUI reads.
	/// </summary>
	public int ThisPlayTimes = 0;


	public GameObject LimitUIObj;

	/// <summary>
	/// Created together with this component rather than assigned in the Inspector; Start calls Init
	/// on it, and both ad methods below reuse this one instance.
	/// </summary>
	AdManager _AdManager = new AdManager();


	/// <summary>
	/// Writes the stored best score into the leaderboard score text; when the key is missing it is
	/// created as 0 and saved, and the text shows "0".
	/// </summary>
	public void RefreshScoreClient(){
		if (!PlayerPrefs.HasKey ("SelfBestScore")) {
			PlayerPrefs.SetInt ("SelfBestScore", 0);
			PlayerPrefs.Save ();
			PlayerScore_InLeaderBoard.text = "0";

		} else {
			int SelfScore = PlayerPrefs.GetInt ("SelfBestScore");
			PlayerScore_InLeaderBoard.text = SelfScore.ToString ();
		}
	}

	void Start () {

		SoundManager.instance.SetBgAudio (13);

		_AdManager.Init ();
		// A missing NickName key means no name has been entered yet, so the nickname panel is
		// shown and the registration check is not made here.
		if (!PlayerPrefs.HasKey ("NickName")) {
			NickNameUIObj.SetActive (true);
		} else {
			RefreshPlayerName ();
			// Runs only for players who already have a nickname.
			KiiManagerComponent.CheckIsRegisterKii ();
		}

		// These run on both branches; RefreshPlayerName leaves the name text empty when no
		// nickname exists.
		RefreshScoreClient ();
		RefreshPlayerName ();
		CheckLanguage ();

	}



	/// <summary>
	/// Sets every translatable label for Traditional Chinese, English or Japanese, and any other
	/// system language falls back to the English texts. The max-time label shows the saved MaxTime
	/// value, or 10 seconds when the key has never been stored, for example a saved 15 becomes "Max
	/// : 15 S".
	/// </summary>
	public void CheckLanguage(){
	
			if (Application.systemLanguage == SystemLanguage.ChineseTraditional) {
				Translate_InputName.text = "請輸入您的名字...";
				Translate_FoodIntro.text = "當觀看廣告每達一百次,  遊戲時間最大值增加  5 秒";
				Translate_Serial.text = "請輸入序號";
				Translate_FoodIntro_sec.text = "+ 5 秒";
				if (PlayerPrefs.HasKey ("MaxTime")) {
					int MaxValue = PlayerPrefs.GetInt ("MaxTime");
					Translate_MaxValue.text = "最大值 : " + MaxValue + " 秒";
				} else {
					Translate_MaxValue.text = "最大值 : 10 秒";
				}
				Translate_ADLimit.text = "網路異常或  今日觀看廣告已達上限";


			} else if (Application.systemLanguage == SystemLanguage.English) {

				Translate_InputName.text = "Enter your Nickname...";
				Translate_FoodIntro.text = "When Read advertisements over 100 times.              Playtime Max add 5 second.";
				Translate_Serial.text = "Please Input Serial No.";
				Translate_FoodIntro_sec.text = "+ 5 Sec";
				if (PlayerPrefs.HasKey ("MaxTime")) {
					int MaxValue = PlayerPrefs.GetInt ("MaxTime");
					Translate_MaxValue.text = "Max : " + MaxValue + " S";
				} else {
					Translate_MaxValue.text = "Max : 10 S";
				}
				Translate_ADLimit.text = "Network Abort or Reached the maximum number today of watch AD";

			} else if (Application.systemLanguage == SystemLanguage.Japanese) {
				Translate_InputName.text = "名前を入力してください...";
				Translate_FoodIntro.text = "100回までCMを見ると、ゲーム時間の最大値が5秒増える。";
				Translate_Serial.text = "シリアルナンバーを入力してください";
				Translate_FoodIntro_sec.text = "+ 5 秒";
				if (PlayerPrefs.HasKey ("MaxTime")) {
					int MaxValue = PlayerPrefs.GetInt ("MaxTime");
					Translate_MaxValue.text = "最大値 : " + MaxValue + " 秒";
				} else {
					Translate_MaxValue.text = "最大値 : 10 秒";
				}
				Translate_ADLimit.text = "ネットワーク接続障害や本日CMを見る回数が上限に達する";


			} else {
				Translate_InputName.text = "Enter your Nickname...";
				Translate_FoodIntro.text = "When Read advertisements over 100 times.              Playtime Max add 5 second.";
				Translate_Serial.text = "Please Input Serial No.";
				Translate_FoodIntro_sec.text = "+ 5 Sec";
				if (PlayerPrefs.HasKey ("MaxTime")) {
					int MaxValue = PlayerPrefs.GetInt ("MaxTime");
					Translate_MaxValue.text = "Max : " + MaxValue + " S";
				} else {
					Translate_MaxValue.text = "Max : 10 S";
				}
				Translate_ADLimit.text = "Network Abort or Reached the maximum number today of watch AD";
					}
	}

	/// <summary>
	/// Requests the leaderboard through the manager component and fills the player's own best score
	/// the same way RefreshScoreClient does, creating the key as 0 when it is absent.
	/// </summary>
	public void OpenLeaderBoardUI(){



		KiiManagerComponent.GetLeaderBoardFromKii ();
			

		if (!PlayerPrefs.HasKey ("SelfBestScore")) {
			PlayerPrefs.SetInt ("SelfBestScore", 0);
			PlayerPrefs.Save ();
			PlayerScore_InLeaderBoard.text = "0";

		} else {
			int SelfScore = PlayerPrefs.GetInt ("SelfBestScore");
			PlayerScore_InLeaderBoard.text = SelfScore.ToString ();
		}
	}

	public void RefreshPlayerName(){
		if (PlayerPrefs.HasKey ("NickName")) {
			string NickName = PlayerPrefs.GetString ("NickName");
			PlayerText_InLeaderBoard.text = NickName;
		} else {
			PlayerText_InLeaderBoard.text = string.Empty;
		}

	}

	public void OpenFB(){
		Application.OpenURL("https://www.facebook.example/examplepage");

	}

	// Update is called once per frame
	void Update () {

	}



	/// <summary>
	/// Shows the unlock panel with the human controller's current MaxTime, so a MaxTime of 15
	/// displays "15 s", and mutes the main background music through SoundManager.OpenUnlockUI.
	/// </summary>
	public void OpenUnlockUI(){
		UnlockTimeText.text = HumanControlComponent.MaxTime + " s";
		UnlockObj.SetActive (true);
		SoundManager.instance.OpenUnlockUI ();
	}



	/// <summary>
	/// Second step of starting a round: hides the intro that OnStartGame showed and sets the flag
	/// that lets the human controller run its countdown.
	/// </summary>
	public void OnClickStartGame(){
		IntroObj.SetActive (false);
		HumanControlComponent.bStartCD = true;

	}




	/// <summary>
	/// Prepares a round without starting it: switches to the game music, hides the other panels,
	/// resets the human controller and shows the intro, which waits for OnClickStartGame.
	/// </summary>
	public void OnStartGame(){
		ThisPlayTimes++;

		SoundManager.instance.SetBgAudio (14);
		GameUIObj.SetActive (true);
		HumanControlComponent.TimesUpObj.SetActive (false);

		// Random.Range with int arguments excludes the upper bound, so the value lies between 0
		// and 9999; the same number is assigned to hiddenValue.
		HumanControlComponent.random = Random.Range(0, 10000);
		HumanControlComponent.hiddenValue = HumanControlComponent.random;

		HumanControlComponent.NextBtn.interactable = true;
		HumanControlComponent.HomeBtn.interactable = true;


		RankObj.SetActive (false);
		UnlockObj.SetActive (false);
		SerialObj.SetActive (false);

		HumanControlComponent.BackToOrginal ();
		MainUIObj.SetActive (false);
		IntroObj.SetActive (true);



	}

	/// <summary>
	/// Returns from a round to the main menu. An ad is requested when the stored PlayTimes value is
	/// a multiple of 10, such as 10 or 20 (0 also matches); nothing is requested when the key is
	/// absent. Its not-ready handler only logs, so no limit panel appears on this path.
	/// </summary>
	public void BackToMainUI(){
		if (PlayerPrefs.HasKey ("PlayTimes")) {
			int PlayTimes = PlayerPrefs.GetInt ("PlayTimes");
			if (PlayTimes% 10 == 0 ) {
				ShowAdFormGame();
			}
		}

		HumanControlComponent.TimesUpObj.SetActive (false);


		// Stops the second background track and restarts clip 13 on the main one, the clip Start
		// plays for the menu.
		SoundManager.instance.SetBg2Stop ();

		SoundManager.instance.SetBgAudio (13);
		HumanControlComponent.bStartCD = false;
		MainUIObj.SetActive (true);
		GameUIObj.SetActive (false);

		// Null slots in EndGameObjs are skipped instead of dereferenced.
		for (int i = 0;i < HumanControlComponent.EndGameObjs.Length; i++) {
			if (HumanControlComponent.EndGameObjs [i] != null) {
				HumanControlComponent.EndGameObjs [i].SetActive (false);
			}
		}

		RefreshScoreClient ();
		SoundManager.instance.StopNewUnlockManAudio ();
	}




	#region Ad&&Unlock



	/// <summary>
	/// Requests a rewarded video with pause set in the options; if the ad is not ready, ADNotReady
	/// shows the limit panel whose text CheckLanguage fills with the network or daily-limit
	/// message.
	/// </summary>
	public void ShowAd()
	{

		AdManager.ShowData _ShowData = new AdManager.ShowData ();

		_ShowData._ShowOptions.pause = true;
		_ShowData._ShowOptions.resultCallback = AdShowCallBack;
		_ShowData._ZoneId = AdManager.EZoneID.AD_Zone_rewardedVideoZone;
		_ShowData._NotYetReadyCallback = ADNotReady;

			_AdManager.Show (_ShowData);

	}

	public void ShowAdFormGame()
	{
	
		AdManager.ShowData _ShowData = new AdManager.ShowData ();

		_ShowData._ShowOptions.pause = true;
		_ShowData._ShowOptions.resultCallback = AdShowCallBack;
		_ShowData._ZoneId = AdManager.EZoneID.AD_Zone_rewardedVideoZone;
		_ShowData._NotYetReadyCallback = ADNotReadyFromGame;


		_AdManager.Show (_ShowData);
	}
		
	void ADNotReady(){
		Debug.Log ("-----------------ADNotReady");
		LimitUIObj.SetActive (true);

	}

	void ADNotReadyFromGame(){
		Debug.Log ("-----------------ADNotReady");

	}


	/// <summary>
	/// Handles the result of both ad requests. Only Finished grants the reward: WatchAdLessEatTime
	/// is called with -1, and ViewADTimes is created as 1 or incremented and saved, for example 99
	/// becomes 100. Skipped and Failed only log.
	/// </summary>
	void AdShowCallBack(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:

			EatControlComponent.WatchAdLessEatTime (-1);

			if (!PlayerPrefs.HasKey ("ViewADTimes")) {
				PlayerPrefs.SetInt ("ViewADTimes", 1);
				PlayerPrefs.Save ();
			} else {
				int TimeValue = PlayerPrefs.GetInt ("ViewADTimes");
				TimeValue++;
				PlayerPrefs.SetInt ("ViewADTimes", TimeValue);
				PlayerPrefs.Save ();
			}

			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;

		}

	}

	#endregion

	public Sprite[] DodFoodLevelList;
	public Image DodFoodImage;

}
