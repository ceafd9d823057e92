/*
 * Keeps a saved food counter under the PlayerPrefs key "EatTotalTime", plus a shadow copy offset
 * by a random number, and picks the dog-food sprite from the counter. Start loads or seeds the
 * counter. WatchAdLessEatTime changes both copies, then CheckEatTimeIsOK saves only while the
 * shadow still equals counter plus offset, and otherwise resets to 100. When the counter reaches
 * 0, a saved MaxTime grows by 5 up to 30, the unlock UI opens and the counter refills by 100.
 */
using UnityEngine;
using UnityEngine.UI;

public class EatControl : MonoBehaviour {

	public int score;//吃的分数
	public int random;
	/// <summary>
	/// Should always equal score + random; any other value makes CheckEatTimeIsOK reset the counter
	/// to 100.
	/// </summary>
	public int hiddenValue;
	public Text TotalTimeText;
	public MainControl MainControlComponent;

	// Use this for initialization
	void Start () {

		// The offset is in 0..9999 and new on every run; it is never saved, so hiddenValue is
		// rebuilt from it here.
		random = Random.Range (0, 10000);
		hiddenValue = random;

		if (!PlayerPrefs.HasKey ("EatTotalTime")) {
			PlayerPrefs.SetInt ("EatTotalTime", 100);
			PlayerPrefs.Save ();
			score = 100;
			hiddenValue = hiddenValue + 100;
			TotalTimeText.text = score.ToString ();
		} else {
			int getValues = PlayerPrefs.GetInt ("EatTotalTime");
			score = getValues;
			hiddenValue = hiddenValue + getValues;
			TotalTimeText.text=score.ToString ();



		}

		CheckDogFoodImage ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//觀看廣告後減少飼料能量
	public void WatchAdLessEatTime(int amount){
		// amount may be negative; e.g. score 100 with amount -10 gives 90, which selects sprite
		// index 1.
		score = score + amount;
		hiddenValue = hiddenValue + amount;
		CheckEatTimeIsOK ();
	}

	public void CheckDogFoodImage(){

		if (score >= 100) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [0];
		
		} else if (score<100 && score>89) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [1];
		} else if (score<90 && score>79) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [2];
		} else if (score<80 && score>69) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [3];
		} else if (score<70 && score>59) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [4];
		} else if (score<60 && score>49) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [5];
		} else if (score<50 && score>39) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [6];
		} else if (score<40 && score>29) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [7];
		} else if (score<30 && score>9) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [8];
		} else if (score<10) {
			MainControlComponent.DodFoodImage.sprite = MainControlComponent.DodFoodLevelList [9];
		}
	
	}

	public void CheckEatTimeIsOK(){

		if (hiddenValue == (score + random)) {
			PlayerPrefs.SetInt ("EatTotalTime", score);
			PlayerPrefs.Save ();
			TotalTimeText.text = score.ToString ();
			Debug.Log ("Current");
			CheckDogFoodImage ();

			if (score == 0) {
				//延長遊戲時間
				if (PlayerPrefs.HasKey ("MaxTime")) {
					int getMaxTime = PlayerPrefs.GetInt ("MaxTime");
					getMaxTime = getMaxTime + 5;
					if (getMaxTime >= 30) {
						getMaxTime = 30;
					}

					MainControlComponent.HumanControlComponent.MaxTime = getMaxTime;
					MainControlComponent.HumanControlComponent.TimerSlider.maxValue = getMaxTime;
					PlayerPrefs.SetInt ("MaxTime", getMaxTime);
					PlayerPrefs.Save ();
				}



				MainControlComponent.OpenUnlockUI ();
				// Refills from 0 to 100 and runs the check again, which saves the new value.
				WatchAdLessEatTime (100);
			}


		} else {
			//數值不對
			PlayerPrefs.SetInt ("EatTotalTime", 100);
			PlayerPrefs.Save ();
			score = 100;
			hiddenValue = score + random;
			TotalTimeText.text = score.ToString ();
			Debug.Log ("You have Fix");
			CheckDogFoodImage ();
		}


	}


}
