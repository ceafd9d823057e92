/*
 * Plays the example game's scene through text commands and engine frames of 0.1 s, then checks its
 * UI, PlayerPrefs, Kii cloud objects and audio. Each test gets its own data folder, and Dispose
 * puts back the UI culture and the error writer and deletes that folder. Launch may be called
 * again on the same folder to act as a later launch, because files written there stay. Deleting
 * PlayerPrefs.json acts as a new install while the cloud account and scores remain. Click and the
 * move helpers assert that each command is accepted, so a refused command fails the test at that
 * step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in runs one scene at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test launches the example's scene on a fresh data folder and plays it through its
/// commands, running frames through the engine's host entry.
/// </summary>
public class GameTests : IDisposable
{
	/// <summary>
	/// The "N" format gives 32 hex digits with no hyphens. xUnit builds a new instance for each
	/// test, so no two tests share a folder.
	/// </summary>
	readonly string folder = Path.Combine (Path.GetTempPath (), "dogdoor-test-" + Guid.NewGuid ().ToString ("N"));
	/// <summary>
	/// The culture and the error writer are captured at construction because Launch and one test
	/// change them globally, and Dispose restores both.
	/// </summary>
	readonly CultureInfo culture = CultureInfo.CurrentUICulture;
	readonly TextWriter standardError = Console.Error;
	Scene scene;

	public void Dispose ()
	{
		CultureInfo.CurrentUICulture = culture;
		Console.SetError (standardError);
		Directory.Delete (folder, true);
	}

	Scene Launch (string language = "en-US")
	{
		// The culture is set before the engine starts and the scene is built, so captions come out
		// in that language. The single frame afterwards lets the scene's first frame of work run
		// before any assertion.
		CultureInfo.CurrentUICulture = new CultureInfo (language);
		EngineHost.StartAfresh (folder);
		scene = new Scene ();
		EngineHost.RunFrame (0.1f);
		return scene;
	}

	static void Wait (float seconds)
	{
		// The frame count is seconds / 0.1, rounded. Wait(4.5f) runs 45 frames, Wait(0.2f) runs 2,
		// and Wait(0) runs none.
		for (int i = 0; i < Math.Round (seconds / 0.1f); i++) {
			EngineHost.RunFrame (0.1f);
		}
	}

	void Click (string command)
	{
		// The command text is the assert message, so a failure names it. Tests that must read
		// state before any time passes call scene.Command directly instead.
		Assert.True (scene.Command (command), command);
		EngineHost.RunFrame (0.1f);
	}

	Human Front => scene.Humans.m_LineUp.Peek ().GetComponent<Human> ();

	/// <summary>
	/// An open unlock panel is closed first because moves are refused while it shows. HumanType 0
	/// is treated as a guest, who is let in with go; any other type is turned away with next. Both
	/// moves score a point.
	/// </summary>
	void Right ()
	{
		if (scene.Humans.UnlockManUI.activeSelf) {
			Click ("keep");
		}
		Click (Front.HumanType == 0 ? "go" : "next");
	}

	// Starts a round and makes right moves until the front customer is a villain, or a guest.
	void PlayUntilFront (bool villain)
	{
		Click ("start");
		Click ("play");
		RightUntilFront (villain);
	}

	void RightUntilFront (bool villain)
	{
		// The loop stops after 500 moves, and the assert below fails instead of looping forever
		// when the wanted kind never reaches the front.
		for (int i = 0; i < 500 && (Front.HumanType != 0) != villain; i++) {
			Right ();
		}
		Assert.Equal (villain, Front.HumanType != 0);
		// This closes the panel if the last move unlocked a villain, so the clock runs again and
		// the test's next command is accepted.
		if (scene.Humans.UnlockManUI.activeSelf) {
			Click ("keep");
		}
	}

	void TurnAGuestAwayAndGoHome ()
	{
		// Turning a guest away ends the round. The end screen appears 2 s later, and only then is
		// home pressed.
		PlayUntilFront (villain: false);
		Click ("next");
		Wait (2);
		Click ("home");
	}

	void Named (string name = "Alice")
	{
		Launch ();
		Click ("name " + name);
	}

	/// <summary>
	/// The query callback fills found. The zero-length frame lets the callback run without moving
	/// game time, and found stays null if the callback has not run by then.
	/// </summary>
	static List<KiiObject> Scores ()
	{
		List<KiiObject> found = null;
		Kii.Bucket ("game_score").Query (new KiiQuery (), (result, e) => found = result);
		EngineHost.RunFrame (0);
		return found;
	}

	/// <summary>
	/// The device id is taken without hyphens and in lower case, which is the form the tests expect
	/// as the Kii username and as the "user" field of scores.
	/// </summary>
	static string DeviceUser => SystemInfo.deviceUniqueIdentifier.Replace ("-", string.Empty).ToLower ();

	/// <summary>
	/// de-DE expects the English captions, so a language with no translation falls back to English.
	/// "10" matches the default MaxTime of 10 s used by the other tests.
	/// </summary>
	[Theory]
	[InlineData ("en-US", "Enter your Nickname...", "Max : 10 S")]
	[InlineData ("ja-JP", "名前を入力してください...", "最大値 : 10 秒")]
	[InlineData ("de-DE", "Enter your Nickname...", "Max : 10 S")]
	public void FirstLaunchPlaysMenuMusicAsksForANameAndCaptionsByLanguage (string language, string inputName, string maxValue)
	{
		Launch (language);
		Assert.True (scene.Sound.BgAudioSource.isPlaying);
		Assert.Equal ("Sound13", scene.Sound.BgAudioSource.clip.name);
		Assert.True (scene.Main.NickNameUIObj.activeSelf);
		Assert.Equal (inputName, scene.Main.Translate_InputName.text);
		Assert.Equal (maxValue, scene.Main.Translate_MaxValue.text);
		Assert.Equal ("0", scene.Main.PlayerScore_InLeaderBoard.text);
	}

	[Fact]
	public void LaterLaunchKnowsThePlayerSignsInWithTheStoredTokenAndShowsTheBestScore ()
	{
		Named ();
		PlayUntilFront (villain: true);
		Click ("go");
		int best = PlayerPrefs.GetInt ("SelfBestScore");
		string token = PlayerPrefs.GetString ("AccessToken");

		// This second launch on the same folder finds the stored name, so no name panel appears,
		// and the stored token signs the player in.
		Launch ();
		Assert.False (scene.Main.NickNameUIObj.activeSelf);
		Assert.Equal ("Alice", scene.Main.PlayerText_InLeaderBoard.text);
		Assert.Equal (best.ToString (), scene.Main.PlayerScore_InLeaderBoard.text);
		Assert.Equal ("Alice", KiiUser.CurrentUser.Displayname);
		Assert.Equal (token, KiiUser.AccessToken);

		// A kept name whose account never reached the server is registered, with no error.
		File.Delete (Path.Combine (folder, "kii.json"));
		File.WriteAllText (Path.Combine (folder, "PlayerPrefs.json"), "{\"NickName\":\"Bob\"}");
		StringWriter errors = new StringWriter ();
		Console.SetError (errors);
		Launch ();
		Wait (0.3f);
		Assert.Equal (string.Empty, errors.ToString ());
		Assert.Equal ("Bob", KiiUser.CurrentUser.Displayname);
		Assert.Equal (KiiUser.AccessToken, PlayerPrefs.GetString ("AccessToken"));
	}

	[Fact]
	public void ATypedNameIsStoredRegisteredAndShownAndThePanelCloses ()
	{
		Named ();
		Assert.Equal ("Alice", PlayerPrefs.GetString ("NickName"));
		Assert.Equal ("Alice", scene.Main.PlayerText_InLeaderBoard.text);
		Assert.False (scene.Main.NickNameUIObj.activeSelf);
		Assert.Equal (DeviceUser, KiiUser.CurrentUser.Username);
		Assert.Equal ("Alice", KiiUser.CurrentUser.Displayname);
		Assert.NotEqual (string.Empty, PlayerPrefs.GetString ("AccessToken"));
	}

	[Fact]
	public void AnEmptyNameGivesPlayerAndFiveCharactersOfTheDeviceId ()
	{
		// The empty name becomes "Player_" plus the first five characters of the device id.
		Named ("");
		Assert.Equal ("Player_" + DeviceUser.Substring (0, 5), scene.Main.PlayerText_InLeaderBoard.text);
		Assert.Equal ("Player_" + DeviceUser.Substring (0, 5), KiiUser.CurrentUser.Displayname);
	}

	[Fact]
	public void AFailedRegisterShowsTheWaitingTextLocksTheFieldAndClosesAfterFiveSeconds ()
	{
		// The device's player is registered, then the game is installed anew.
		Named ();
		// The account for this device stays on the server while the prefs are gone, so registering
		// the device id again fails.
		File.Delete (Path.Combine (folder, "PlayerPrefs.json"));
		Launch ();
		Click ("name Bob");
		Assert.Equal ("Wait for regist", scene.NickName.NameInputField.text);
		Assert.False (scene.NickName.NameInputField.interactable);
		Assert.False (scene.NickName.GetButton.interactable);
		Assert.True (scene.Main.NickNameUIObj.activeSelf);
		// With Click's frame, 4.6 s have passed and the panel is still open. After another 0.5 s,
		// 5.1 s have passed and it has closed.
		Wait (4.5f);
		Assert.True (scene.Main.NickNameUIObj.activeSelf);
		Wait (0.5f);
		Assert.False (scene.Main.NickNameUIObj.activeSelf);
		Assert.Equal ("Bob", scene.Main.PlayerText_InLeaderBoard.text);
	}

	[Fact]
	public void StartingARoundShowsTheIntroWithThreeQuartersOfMaxTimeAndCountsDownOnlyAfterPlay ()
	{
		Named ();
		Click ("start");
		Assert.True (scene.Main.IntroObj.activeSelf);
		Assert.False (scene.Main.MainUIObj.activeSelf);
		Assert.Equal ("Sound14", scene.Sound.BgAudioSource.clip.name);
		// The intro does not count down: the time stays at 7.5, which is 0.75 × 10. After play,
		// Click's frame plus 1 s is 1.1 s, giving 7.5 − 1.1 = 6.4.
		Wait (1);
		Assert.Equal (7.5f, scene.Humans.SetOrginalTime);
		Click ("play");
		Wait (1);
		Assert.Equal (6.4f, scene.Humans.SetOrginalTime, 3);
		Assert.Equal (6.4f, scene.Humans.TimerSlider.value, 3);
	}

	[Fact]
	public void GoLetsAGuestInForAPointAndAQuarterSecond ()
	{
		Named ();
		PlayUntilFront (villain: false);
		int score = scene.Humans.TotalClickTimes;
		float time = scene.Humans.SetOrginalTime;
		// Command is called without a frame here, so the 0.25 s bonus is not mixed with countdown.
		// The bonus is capped at MaxTime, which is 10 here.
		Assert.True (scene.Command ("go"));
		Assert.Equal (score + 1, scene.Humans.TotalClickTimes);
		Assert.Equal ((score + 1).ToString (), scene.Humans.ClickTimesText.text);
		Assert.Equal (Math.Min (time + 0.25f, 10f), scene.Humans.SetOrginalTime, 3);
		Assert.Equal ("PukyHappy", scene.Humans.PukyImage.sprite.name);
	}

	[Fact]
	public void GoOnAVillainEndsTheRoundWithItsOwnEndScreenAfterTwoSecondsAndSubmits ()
	{
		Named ();
		PlayUntilFront (villain: true);
		int type = Front.HumanType;
		int score = scene.Humans.TotalClickTimes;
		Click ("go");
		// The round is over, so a second go is refused. Click's frame plus the zero-length frame
		// in Scores give the two frames a submission needs, and the submitted "time" is the score
		// from before the wrong go.
		Assert.False (scene.Command ("go"));
		Assert.Equal (1, PlayerPrefs.GetInt ("PlayTimes"));
		Assert.Equal (score, (int)Scores ().Single ().GetDouble ("time"));
		// After Click's frame and 1.8 s, 1.9 s have passed and no end screen shows. After another
		// 0.2 s, 2.1 s have passed and only the screen at index HumanType, out of 13, is active.
		Wait (1.8f);
		Assert.DoesNotContain (scene.Humans.EndGameObjs, o => o.activeSelf);
		Wait (0.2f);
		Assert.Equal (new[] { type }, Enumerable.Range (0, 13).Where (i => scene.Humans.EndGameObjs [i].activeSelf));
		Assert.False (scene.Sound.BgAudioSource.isPlaying);
	}

	[Fact]
	public void NextTurnsAVillainAwayForAPointAndAGuestAwayEndsTheRound ()
	{
		Named ();
		PlayUntilFront (villain: true);
		int score = scene.Humans.TotalClickTimes;
		Assert.True (scene.Command ("next"));
		Assert.Equal (score + 1, scene.Humans.TotalClickTimes);
		Assert.Equal ("PukyPassBadGuy", scene.Humans.PukyImage.sprite.name);

		RightUntilFront (villain: false);
		Click ("next");
		// Turning a guest away puts the angry sprite on the last customer in the line and ends the
		// round. End screen 0 is shown 2 s later.
		Assert.Equal ("MasterEngry", scene.Humans.m_LineUp.Last ().GetComponent<Image> ().sprite.name);
		Assert.Equal (1, PlayerPrefs.GetInt ("PlayTimes"));
		Wait (2);
		Assert.True (scene.Humans.EndGameObjs [0].activeSelf);
	}

	[Fact]
	public void WhenTheClockRunsOutTimesUpShowsEndScreenZeroAndTheScoreIsSubmittedOnce ()
	{
		Named ();
		Click ("start");
		Click ("play");
		// Click's frame plus 7.5 s uses up the whole 7.5 s round. Times up disables next, and end
		// screen 0 follows 2 s later. The further 3 s show that the score is not submitted again.
		Wait (7.5f);
		Assert.True (scene.Humans.TimesUpObj.activeSelf);
		Assert.False (scene.Humans.NextBtn.interactable);
		Wait (2);
		Assert.True (scene.Humans.EndGameObjs [0].activeSelf);
		Wait (3);
		Assert.Equal (1, PlayerPrefs.GetInt ("PlayTimes"));
		Assert.Single (Scores ());
	}

	[Fact]
	public void ASubmittedScoreIsCountedKeptAsTheBestAndRaisesTheCloudObjectOnlyWhenHigher ()
	{
		Named ();
		// Each submission is asked, then saved, on the next two frames.
		scene.Cloud.UpdateScoreToKii (3);
		Wait (0.2f);
		scene.Cloud.UpdateScoreToKii (1);
		Wait (0.2f);
		// PlayTimes counts both submissions, while SelfBestScore and the one cloud object keep the
		// 3. The lower 1 changes neither, and the 5 raises both.
		Assert.Equal (2, PlayerPrefs.GetInt ("PlayTimes"));
		Assert.Equal (3, PlayerPrefs.GetInt ("SelfBestScore"));
		KiiObject stored = Scores ().Single ();
		Assert.Equal (3, stored.GetDouble ("time"));
		Assert.Equal ("Alice", stored.GetString ("NickName"));
		Assert.Equal (DeviceUser, stored.GetString ("user"));

		scene.Cloud.UpdateScoreToKii (5);
		Wait (0.2f);
		Assert.Equal (5, Scores ().Single ().GetDouble ("time"));
		Assert.Equal (5, PlayerPrefs.GetInt ("SelfBestScore"));

		// Installed anew: a lower best does not lower the cloud's.
		File.Delete (Path.Combine (folder, "PlayerPrefs.json"));
		// After the reinstall the local best starts again, yet 4 still does not replace the
		// cloud's 5.
		Launch ();
		scene.Cloud.UpdateScoreToKii (4);
		Wait (0.2f);
		Assert.Equal (5, Scores ().Single ().GetDouble ("time"));
	}

	[Fact]
	public void ReachingAThresholdUnlocksTheNextVillainAndFreezesTheClockUntilKeep ()
	{
		Named ();
		Click ("start");
		Click ("play");
		// Five points reach the first threshold, which sets UnlockID to 2 and shows villain 2's
		// art in the panel and in the gallery. The clock stays frozen for 3 s while the panel is
		// open.
		while (scene.Humans.TotalClickTimes < 5) {
			Right ();
		}
		Assert.Equal (2, PlayerPrefs.GetInt ("UnlockID"));
		Assert.True (scene.Humans.UnlockManUI.activeSelf);
		Assert.Equal ("BadGuy2", scene.Humans.Unlock_AllBody.sprite.name);
		Assert.Equal ("BadGuyBackground2", scene.Humans.Unlock_head.sprite.name);
		Assert.Equal ("BadGuyBackground2", scene.Unlocks.UnlockItem [2].sprite.name);
		Assert.Equal ("Sound23", scene.Sound.UnlockManAudio.clip.name);
		float time = scene.Humans.SetOrginalTime;
		Wait (3);
		Assert.Equal (time, scene.Humans.SetOrginalTime);
		Assert.False (scene.Command ("go"));

		Click ("keep");
		// Keep restarts the clock, so Click's frame already lowers the time.
		Assert.True (scene.Humans.SetOrginalTime < time);
		Assert.True (scene.Humans.NextBtn.interactable);
	}

	[Fact]
	public void UnlockAllFillsTheGallery ()
	{
		Named ();
		Click ("unlockall");
		// Gallery slots 0 to 9 all get their backgrounds, and UnlockID ends at the last slot, 9.
		Assert.Equal (Enumerable.Range (0, 10).Select (i => "BadGuyBackground" + i), scene.Unlocks.UnlockItem.Select (item => item.sprite.name));
		Assert.Equal (9, PlayerPrefs.GetInt ("UnlockID"));
	}

	[Fact]
	public void PauseStopsTheClockAndTheButtonsUntilPausedAgain ()
	{
		Named ();
		Click ("start");
		Click ("play");
		Click ("pause");
		float time = scene.Humans.SetOrginalTime;
		Wait (2);
		Assert.Equal (time, scene.Humans.SetOrginalTime);
		Assert.True (scene.Humans.KeepBG.activeSelf);
		Assert.Equal ("Pause_1", scene.Humans.PauseBTN.image.sprite.name);
		Assert.False (scene.Command ("go"));
		Assert.False (scene.Command ("next"));

		Click ("pause");
		Assert.False (scene.Humans.KeepBG.activeSelf);
		Assert.True (scene.Humans.SetOrginalTime < time);
		// The || means next is only tried when go is refused, so accepting either move shows that
		// the buttons work again.
		Assert.True (scene.Command ("go") || scene.Command ("next"));
	}

	[Fact]
	public void HomeHidesTheEndScreenShowsTheBestScoreAndShowsAnAdEveryTenthPlay ()
	{
		Named ();
		// With PlayTimes set to 4 the round makes it 5, and no ad plays, so food stays at 100. Set
		// to 9, the round makes the tenth play, which plays an ad that lowers food to 99 and
		// counts one view.
		PlayerPrefs.SetInt ("PlayTimes", 4);
		TurnAGuestAwayAndGoHome ();
		Assert.True (scene.Main.MainUIObj.activeSelf);
		Assert.False (scene.Main.GameUIObj.activeSelf);
		Assert.DoesNotContain (scene.Humans.EndGameObjs, o => o.activeSelf);
		Assert.Equal (PlayerPrefs.GetInt ("SelfBestScore").ToString (), scene.Main.PlayerScore_InLeaderBoard.text);
		Assert.Equal ("Sound13", scene.Sound.BgAudioSource.clip.name);
		Assert.Equal ("100", scene.Eat.TotalTimeText.text);

		PlayerPrefs.SetInt ("PlayTimes", 9);
		TurnAGuestAwayAndGoHome ();
		Assert.Equal ("99", scene.Eat.TotalTimeText.text);
		Assert.Equal (1, PlayerPrefs.GetInt ("ViewADTimes"));
	}

	[Fact]
	public void TheLeaderboardListsScoresHighToLowPagesWithRanksAndClears ()
	{
		// A device with no account yet gets the board too.
		Launch ();
		Click ("seed");
		Click ("rank");
		Assert.Equal ("12", scene.Board.HitsList [0].text);
		Click ("rank close");

		Click ("name Alice");
		scene.Cloud.UpdateScoreToKii (3);
		Click ("seed");
		Click ("rank");
		Assert.Equal ("3", scene.Main.PlayerScore_InLeaderBoard.text);
		// The first page shows the ten highest scores with blank ranks and no back arrow. Alice's
		// 3 opens page two with rank 11 and a different background. Last goes back to page one.
		Assert.Equal (new[] { "12", "12", "11", "11", "10", "10", "9", "9", "8", "8" }, scene.Board.HitsList.Select (t => t.text));
		Assert.Equal ("測試4", scene.Board.NamesList [0].text);
		Assert.Equal (string.Empty, scene.Board.RanksList [0].text);
		Assert.False (scene.Board.LastPageObj.activeSelf);

		Click ("rank next");
		Assert.Equal (new[] { "11", "Alice", "3" }, new[] { scene.Board.RanksList [0].text, scene.Board.NamesList [0].text, scene.Board.HitsList [0].text });
		Assert.Equal (string.Empty, scene.Board.HitsList [1].text);
		Assert.Equal ("SecondPAgeBG", scene.Board.LeaderBoardBG.sprite.name);
		Click ("rank last");
		Assert.Equal ("12", scene.Board.HitsList [0].text);
		Assert.Equal (string.Empty, scene.Board.RanksList [0].text);

		Click ("rank close");
		Assert.All (scene.Board.HitsList.Concat (scene.Board.NamesList), t => Assert.Equal (string.Empty, t.text));
		Assert.False (scene.Main.RankObj.activeSelf);
	}

	[Fact]
	public void AFinishedAdLowersTheFoodAndCountsTheView ()
	{
		Named ();
		Click ("ad");
		Assert.Equal ("99", scene.Eat.TotalTimeText.text);
		Assert.Equal (99, PlayerPrefs.GetInt ("EatTotalTime"));
		Assert.Equal (1, PlayerPrefs.GetInt ("ViewADTimes"));
		Assert.Equal ("DodFoodLevel1", scene.Main.DodFoodImage.sprite.name);
	}

	[Fact]
	public void BeforeTheAdsServiceIsReadyTheLimitPanelShows ()
	{
		// No Launch and no frame have run, so the ads service is not ready and the ad command
		// opens the limit panel instead.
		EngineHost.StartAfresh (folder);
		scene = new Scene ();
		Assert.True (scene.Command ("ad"));
		Assert.True (scene.Main.LimitUIObj.activeSelf);
	}

	[Theory]
	[InlineData (10, 15)]
	[InlineData (28, 30)]
	public void FoodAtZeroAddsFiveSecondsUpToThirtyOpensTheUnlockPanelAndRefills (int maxTime, int grown)
	{
		Launch ();
		// Food is set to 1 so that one ad brings it to 0. The scene is relaunched so it reads the
		// stored values. MaxTime grows by 5 up to 30, so 10 becomes 15 and 28 becomes 30. Music is
		// muted while the unlock panel shows and goes back to 0.3 when it closes.
		PlayerPrefs.SetInt ("EatTotalTime", 1);
		PlayerPrefs.SetInt ("MaxTime", maxTime);
		PlayerPrefs.Save ();
		Launch ();
		Click ("ad");
		Assert.Equal (grown, scene.Humans.MaxTime);
		Assert.Equal (grown, scene.Humans.TimerSlider.maxValue);
		Assert.Equal (grown, PlayerPrefs.GetInt ("MaxTime"));
		Assert.True (scene.Main.UnlockObj.activeSelf);
		Assert.Equal (grown + " s", scene.Main.UnlockTimeText.text);
		Assert.Equal (0, scene.Sound.BgAudioSource.volume);
		Assert.Equal ("100", scene.Eat.TotalTimeText.text);
		Assert.Equal (100, PlayerPrefs.GetInt ("EatTotalTime"));

		Click ("food close");
		Assert.False (scene.Main.UnlockObj.activeSelf);
		Assert.Equal (0.3f, scene.Sound.BgAudioSource.volume);
	}

	[Fact]
	public void AFoodValueChangedBehindTheCheckGoesBackToOneHundred ()
	{
		Named ();
		// Setting the field directly, without passing the game's check, makes the next ad reset
		// food to 100 rather than lower it to 4.
		scene.Eat.score = 5;
		Click ("ad");
		Assert.Equal ("100", scene.Eat.TotalTimeText.text);
		Assert.Equal (100, PlayerPrefs.GetInt ("EatTotalTime"));
	}

	[Fact]
	public void TheScoreIsDrawnInDigitsAndAClickCountChangedBehindTheCheckIsZeroed ()
	{
		Named ();
		// Digits are drawn from the least significant: 347 shows 7, 4 and 3 in the first three
		// images, and the other three images are hidden.
		scene.Humans.SetSecond (347);
		Assert.Equal (new[] { true, true, true, false, false, false }, scene.Humans.ShowSecondImage.Select (i => i.enabled));
		Assert.Equal (new[] { "Number7", "Number4", "Number3" }, scene.Humans.ShowSecondImage.Take (3).Select (i => i.sprite.name));

		PlayUntilFront (villain: false);
		// A count changed directly, without passing the check, is reset to 0 on the next go
		// instead of going up by one.
		scene.Humans.TotalClickTimes += 40;
		Click ("go");
		Assert.Equal (0, scene.Humans.TotalClickTimes);
		Assert.Equal ("0", scene.Humans.ClickTimesText.text);
	}

	[Fact]
	public void APoolOfThreeDropsAFourthSoundTheVoicesToggleAndEndGameAudioForwards ()
	{
		Named ();
		// Only three pass sources exist, so the fourth sound is dropped while the first three are
		// still playing.
		for (int i = 1; i <= 4; i++) {
			scene.Sound.PlayGo (i);
		}
		Assert.Equal (new[] { "Sound1", "Sound2", "Sound3" }, scene.Sound.PassSource.Where (s => s.isPlaying).Select (s => s.clip.name));

		// The same voice command starts the sound and then stops it.
		Click ("voice0 3");
		Assert.True (scene.Sound.Unlock0.isPlaying);
		Click ("voice0 3");
		Assert.False (scene.Sound.Unlock0.isPlaying);

		EndGameAudio end = scene.Humans.EndGameObjs [0].GetComponent<EndGameAudio> ();
		// The end-screen audio component forwards each call to the shared sound sources: the
		// one-shot goes to EndGameSource[0], and the two loops go to the two background sources.
		end.PlayOneAudio (2);
		end.PlayOneAudioLoop (5);
		end.PlayOneAudioLoop2 (6);
		Assert.Equal ("EndSound2", scene.Sound.EndGameSource [0].clip.name);
		Assert.Equal ("Sound5", scene.Sound.BgAudioSource.clip.name);
		Assert.Equal ("Sound6", scene.Sound.BgAudioSource2.clip.name);
		Assert.True (scene.Sound.BgAudioSource2.isPlaying);
	}
}
