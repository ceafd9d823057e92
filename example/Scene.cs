/*
 * Builds the game's object graph in code. Each manager is a component on its own GameObject, and
 * the constructor wires their references to each other and to named placeholder panels, labels,
 * sprites and clips. AddComponent on an active object already runs Awake while those fields are
 * still unset, so all wiring must be done before the host's first frame, when Start runs. Panels
 * and labels made through the helpers are recorded, so Screen can print which panels are active
 * and what the labels say. Command gates each typed command on the same visibility and
 * interactable state a player would see, then calls the handler that button would.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as the Unity scene holds it, with blank placeholder art named
/// after the field it fills, and its buttons: Command turns a typed command into a click.
/// </summary>
public class Scene
{
	public readonly SoundManager Sound;
	public readonly UnlockManager Unlocks;
	public readonly HumanControl Humans;
	public readonly EatControl Eat;
	public readonly KiiManager Cloud;
	public readonly LeaderBoardManager Board;
	public readonly MainControl Main;
	public readonly NickNameSystem NickName;

	/// <summary>
	/// Every object made through Panel and Label lands in one of these lists, and Screen reports
	/// only these; a panel made with new GameObject directly would never appear in the panels row.
	/// </summary>
	readonly List<GameObject> panels = new List<GameObject> ();
	readonly List<Text> texts = new List<Text> ();

	public Scene ()
	{
		// Created in this order, so they start in it: the unlock progress is read before the best
		// score is checked against it.
		Sound = new GameObject ("SoundManager").AddComponent<SoundManager> ();
		Unlocks = new GameObject ("UnlockManager").AddComponent<UnlockManager> ();
		Humans = new GameObject ("HumanControl").AddComponent<HumanControl> ();
		Eat = new GameObject ("EatControl").AddComponent<EatControl> ();
		Cloud = new GameObject ("KiiManager").AddComponent<KiiManager> ();
		Board = new GameObject ("LeaderBoardManager").AddComponent<LeaderBoardManager> ();
		Main = new GameObject ("MainControl").AddComponent<MainControl> ();

		Sound.AllEffectSound = Clips ("Sound", 24);
		Sound.EndGameEffectSound = Clips ("EndSound", 13);

		Main.EatControlComponent = Eat;
		Main.HumanControlComponent = Humans;
		Main.KiiManagerComponent = Cloud;
		Main.MainUIObj = Panel ("MainUI", true);
		Main.GameUIObj = Panel ("GameUI", false);
		Main.IntroObj = Panel ("Intro", false);
		Main.RankObj = Panel ("Rank", false);
		Main.UnlockObj = Panel ("FoodUnlock", false);
		Main.SerialObj = Panel ("Serial", false);
		Main.NickNameUIObj = Panel ("NickName", false);
		Main.LimitUIObj = Panel ("ADLimit", false);
		Main.PlayerText_InLeaderBoard = Label ("player");
		Main.PlayerScore_InLeaderBoard = Label ("best");
		Main.UnlockTimeText = Label ("unlockTime");
		Main.Translate_InputName = Label ("InputName");
		Main.Translate_FoodIntro = Label ("FoodIntro");
		Main.Translate_FoodIntro_sec = Label ("FoodIntro_sec");
		Main.Translate_Serial = Label ("Serial");
		Main.Translate_MaxValue = Label ("MaxValue");
		Main.Translate_ADLimit = Label ("ADLimit");
		Main.DodFoodLevelList = Art ("DodFoodLevel", 10);
		Main.DodFoodImage = Add<Image> ("DodFood");

		// The nickname panel is created inactive, so the engine host skips this component's Awake
		// and runs neither its Start nor its Update until the panel is shown.
		NickName = Main.NickNameUIObj.AddComponent<NickNameSystem> ();
		NickName.GetButton = Add<Button> ("NameButton");
		NickName.NameInputField = Add<InputField> ("NameField");
		NickName.MainControlComponent = Main;
		NickName.KiiManagerComponent = Cloud;

		Eat.TotalTimeText = Label ("food");
		Eat.MainControlComponent = Main;

		Cloud.LeaderManagerComponent = Board;
		Cloud.MainControlComponent = Main;
		Cloud.NickNameComponent = NickName;

		// Board rows are made with Labels, which does not register them in texts; Screen prints
		// them in its own board row instead.
		Board.HitsList = Labels ("Hits", 10);
		Board.NamesList = Labels ("Names", 10);
		Board.RanksList = Labels ("Ranks", 10);
		Board.NextPageObj = Panel ("NextPage", false);
		Board.LastPageObj = Panel ("LastPage", false);
		Board.FirstPageBG = new Sprite ("FirstPageBG");
		Board.SecondPAgeBG = new Sprite ("SecondPAgeBG");
		Board.LeaderBoardBG = Add<Image> ("LeaderBoardBG");

		Humans.MasterBackground = new Sprite ("MasterBackground");
		Humans.MasterEngry = new Sprite ("MasterEngry");
		Humans.MasterNormal = new Sprite ("MasterNormal");
		Humans.PukyNormal = new Sprite ("PukyNormal");
		Humans.PukyPassBadGuy = new Sprite ("PukyPassBadGuy");
		Humans.PukyChooiseBasGuy = new Sprite ("PukyChooiseBasGuy");
		Humans.PukyHappy = new Sprite ("PukyHappy");
		Humans.PukyImage = Add<Image> ("Puky");
		// Screen reads this sprite's name on every call, so the dog's image must hold a sprite
		// from the start; a null sprite would throw there.
		Humans.PukyImage.sprite = Humans.PukyNormal;
		Humans.BadGuyList = Art ("BadGuy", 12).ToList ();
		Humans.BadGuyBackgroundList = Art ("BadGuyBackground", 10).ToList ();
		Humans.BadGuyKoera = new Sprite ("BadGuyKoera");
		Humans.TimerSlider = Add<Slider> ("Timer");
		Humans.TimerSlider.maxValue = 10;
		Humans.ClickTimesText = Label ("score");
		Humans.HomeBtn = Add<Button> ("Go");
		Humans.NextBtn = Add<Button> ("Next");
		Humans.PauseBTN = Add<Button> ("Pause");
		Humans.Pause_0 = new Sprite ("Pause_0");
		Humans.Pause_1 = new Sprite ("Pause_1");
		Humans.PauseBTN.image = Add<Image> ("PauseImage");
		Humans.PauseBTN.image.sprite = Humans.Pause_0;
		Humans.KeepBG = Panel ("PauseBG", false);
		Humans.TimesUpObj = Panel ("TimesUp", false);
		Humans.UnlockManUI = Panel ("NewVillain", false);
		Humans.Unlock_head = Add<Image> ("Unlock_head");
		Humans.Unlock_AllBody = Add<Image> ("Unlock_AllBody");
		Humans.NumberImageList = Art ("Number", 10);
		Humans.ShowSecondImage = Enumerable.Range (0, 6).Select (i => Add<Image> ("Second" + i)).ToArray ();
		// Each end panel carries an EndGameAudio, which the endsound and endloop commands look up
		// on whichever end panel is active.
		Humans.EndGameObjs = Enumerable.Range (0, 13).Select (i => Panel ("EndGame" + i, false)).ToArray ();
		foreach (GameObject end in Humans.EndGameObjs) {
			end.AddComponent<EndGameAudio> ();
		}
		Humans.KiiManagerComponent = Cloud;
		Humans.UnlockManagerComponent = Unlocks;
		Humans.MainControlComponent = Main;
		// Twelve customers in fixed slots, slot 0 at the door.
		for (int i = 0; i < 12; i++) {
			GameObject customer = new GameObject ("Customer" + i);
			customer.AddComponent<Image> ().sprite = Humans.MasterNormal;
			customer.AddComponent<Human> ();
			customer.AddComponent<Animator> ();
			customer.transform.localPosition = new Vector3 (0, 100 * i, 0);
			Humans.SortingGameObject.Add (customer);
		}

		Unlocks.UnlockLevelTimes = new[] { 5, 10, 15, 20, 30, 40, 50, 60 };
		Unlocks.HumanControlComponent = Humans;
		Unlocks.LockImage = new Sprite ("LockImage");
		Unlocks.BossLockImage = new Sprite ("BossLockImage");
		// All ten gallery items start with the lock sprite and the last is then given the boss
		// lock, so a fresh gallery row prints LockImage nine times and BossLockImage last.
		Unlocks.UnlockItem = Enumerable.Range (0, 10).Select (i => Add<Image> ("UnlockItem" + i)).ToArray ();
		foreach (Image item in Unlocks.UnlockItem) {
			item.sprite = Unlocks.LockImage;
		}
		Unlocks.UnlockItem [9].sprite = Unlocks.BossLockImage;
	}

	/// <summary>
	/// Calls what the command's button calls; false when the button is not on screen or not
	/// interactable, and nothing happens.
	/// </summary>
	public bool Command (string line)
	{
		// Splits at the first space only: "name Rex Dog" gives the command name and the argument
		// "Rex Dog"; with no space the argument is empty.
		string[] words = line.Trim ().Split (' ', 2);
		string arg = words.Length > 1 ? words [1] : string.Empty;
		bool onMenu = Main.MainUIObj.activeSelf;
		// The first end screen showing, or null; the comparison uses the engine's Object equality,
		// so a destroyed panel counts as absent.
		GameObject end = Humans.EndGameObjs.FirstOrDefault (o => o != null && o.activeSelf);
		// Only rank and food carry their argument into the key: "rank next" stays "rank next", a
		// bare "rank" becomes "rank " and opens the board, a bare "food" becomes "food " and falls
		// to default, while "voice0 3" becomes "voice0" with 3 left in arg.
		switch (words [0] + (words [0] == "rank" || words [0] == "food" ? " " + arg : string.Empty)) {
		case "start": return Click (onMenu, null, Main.OnStartGame);
		case "play": return Click (Main.IntroObj.activeSelf, null, Main.OnClickStartGame);
		case "go": return Click (Main.GameUIObj.activeSelf, Humans.HomeBtn, Humans.OnClickGO);
		case "next": return Click (Main.GameUIObj.activeSelf, Humans.NextBtn, Humans.OnClickNext);
		case "pause": return Click (Main.GameUIObj.activeSelf, Humans.PauseBTN, Humans.ClickPause);
		case "keep": return Click (Humans.UnlockManUI.activeSelf, null, Humans.OnClickKeep);
		case "home": return Click (end != null, null, Main.BackToMainUI);
		// The typed name is put in the field only while the field is editable; OnEnterName then
		// runs either way, on whatever the field holds.
		case "name": return Click (Main.NickNameUIObj.activeSelf, NickName.GetButton, () => {
				if (NickName.NameInputField.interactable) {
					NickName.NameInputField.text = arg;
				}
				NickName.OnEnterName ();
			});
		// The rank panel is shown before OpenLeaderBoardUI runs, and on close it is hidden only
		// after OnCloseLeaderBoardUI.
		case "rank ": return Click (onMenu, null, () => {
				Main.RankObj.SetActive (true);
				Main.OpenLeaderBoardUI ();
			});
		case "rank next": return Click (Main.RankObj.activeSelf && Board.NextPageObj.activeSelf, null, Board.GoNextPage);
		case "rank last": return Click (Main.RankObj.activeSelf && Board.LastPageObj.activeSelf, null, Board.GoLastPage);
		case "rank close": return Click (Main.RankObj.activeSelf, null, () => {
				Board.OnCloseLeaderBoardUI ();
				Main.RankObj.SetActive (false);
			});
		case "ad": return Click (onMenu, null, Main.ShowAd);
		case "food close": return Click (Main.UnlockObj.activeSelf, null, () => {
				Main.UnlockObj.SetActive (false);
				SoundManager.instance.CloseUnlockUI ();
			});
		// The number is parsed inside the action, after the gate has passed, so a missing or
		// malformed argument throws out of Command instead of returning false.
		case "voice0": return Click (onMenu, null, () => Sound.PlayNewUnlock0 (int.Parse (arg)));
		case "voice1": return Click (onMenu, null, () => Sound.PlayNewUnlock1 (int.Parse (arg)));
		case "fb": return Click (onMenu, null, Main.OpenFB);
		case "seed": return Click (onMenu, null, Cloud.SaveTestDataToKii);
		case "unlockall": return Click (onMenu, null, Unlocks.UnlockAll);
		// Called by the end screen's animation, so only while one shows.
		case "endsound": return Click (end != null, null, () => end.GetComponent<EndGameAudio> ().PlayOneAudio (int.Parse (arg)));
		case "endloop": return Click (end != null, null, () => end.GetComponent<EndGameAudio> ().PlayOneAudioLoop (int.Parse (arg)));
		case "endloop2": return Click (end != null, null, () => end.GetComponent<EndGameAudio> ().PlayOneAudioLoop2 (int.Parse (arg)));
		// An unknown command throws, so a caller can tell it apart from a known command whose
		// button is hidden, which returns false.
		default: throw new ArgumentException ("unknown command: " + line);
		}
	}

	/// <summary>
	/// What the screen shows: active panels, the texts, the dog, the line's first four, the timer,
	/// the unlock gallery and the clips playing.
	/// </summary>
	public string Screen ()
	{
		// One row per leaderboard line, with rank, name and hits joined by spaces and trimmed,
		// e.g. "1 Rex 42"; lines whose three texts are all empty are dropped.
		IEnumerable<string> rows = Enumerable.Range (0, 10)
			.Select (i => (Board.RanksList [i].text + " " + Board.NamesList [i].text + " " + Board.HitsList [i].text).Trim ())
			.Where (row => row.Length > 0);
		// Six rows joined by newlines: labels with empty text are left out, the line shows at most
		// its first four entries, and the timer prints as e.g. "3.50/10" whatever the culture.
		return string.Join ("\n",
			"panels: " + string.Join (" ", panels.Where (p => p.activeSelf).Select (p => p.name)),
			"texts: " + string.Join (" | ", texts.Where (t => t.text.Length > 0).Select (t => t.gameObject.name + "=" + t.text)),
			"board: " + string.Join (" | ", rows),
			"dog: " + Humans.PukyImage.sprite.name
				+ "  line: " + string.Join (" ", Humans.m_LineUp.Take (4).Select (c => c.GetComponent<Image> ().sprite.name))
				+ string.Format (CultureInfo.InvariantCulture, "  timer: {0:0.00}/{1}", Humans.TimerSlider.value, Humans.TimerSlider.maxValue),
			"gallery: " + string.Join (" ", Unlocks.UnlockItem.Select (item => item.sprite.name)),
			"playing: " + string.Join (" ", Sound.gameObject.GetComponents<AudioSource> ().Where (s => s.isPlaying).Select (s => s.clip.name)));
	}

	/// <summary>
	/// Gates an action on visibility and, when a button is given, on its interactable flag; a null
	/// button means there is no flag to check. True means only that the action ran.
	/// </summary>
	static bool Click (bool shown, Button button, Action action)
	{
		if (!shown || (button != null && !button.interactable)) {
			return false;
		}
		action ();
		return true;
	}

	/// <summary>
	/// Registered in panels, so Screen lists it whenever it is active.
	/// </summary>
	GameObject Panel (string name, bool active)
	{
		GameObject panel = new GameObject (name);
		panel.SetActive (active);
		panels.Add (panel);
		return panel;
	}

	static T Add<T> (string name) where T : Component
	{
		return new GameObject (name).AddComponent<T> ();
	}

	Text Label (string name)
	{
		Text label = Add<Text> (name);
		texts.Add (label);
		return label;
	}

	static Text[] Labels (string name, int count)
	{
		return Enumerable.Range (0, count).Select (i => Add<Text> (name + i)).ToArray ();
	}

	static Sprite[] Art (string name, int count)
	{
		return Enumerable.Range (0, count).Select (i => new Sprite (name + i)).ToArray ();
	}

	// Silent clips of a second.
	static AudioInfo[] Clips (string name, int count)
	{
		// Each entry's clipName matches its clip's name, such as Sound0, and Screen's playing row
		// prints that name.
		return Enumerable.Range (0, count).Select (i => new AudioInfo { clipName = name + i, audioClip = new AudioClip (name + i, 1f) }).ToArray ();
	}
}
