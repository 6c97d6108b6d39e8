// The "MainMenu" scene, as the host builds it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes {

	/// <summary>
	/// Builds the menu scene's event system, music, two shared sound sources, menu, profiles,
	/// options with credits, and highscores, then hands the menu to ScreenMenu.
	/// </summary>
	static void BuildMainMenu () {
		Add<EventSystem>(Root("EventSystem"));
		Add<BGMSetter>(Root("MenuBGM")).stageBGM = Resources.Load<AudioClip>("BGM/MainMenu");
		// Two root sound objects with the same clip, each with an SFXControl like those made by
		// GpAudio.
		foreach (string name in new[] { "ButtonSFX", "WindowSFX" }) {
			GameObject sfx = Root(name);
			Add<AudioSource>(sfx).clip = Resources.Load<AudioClip>("Sounds/Blank");
			Add<SFXControl>(sfx);
		}

		// The menu: its labels, the stage select's relaxed toggle and the relaxed question.
		GameObject menu = Root("MainMenu", true, true);
		Add<MainMenuControl>(menu);
		string[] labels = { "Play", "StageSelect", "Options", "Highscores", "Credits", "Quit" };
		for (int i = 0; i < labels.Length; i++) MenuText(Child(menu, labels[i] + "Label"), 2 + i);
		// isOn is set inside MenuToggle before the listener is added, so the initial value does
		// not call RelaxedToggled.
		Toggle relaxed = MenuToggle(menu, "RelaxedToggle", 16, true);
		relaxed.onValueChanged.AddListener(menu.GetComponent<MainMenuControl>().RelaxedToggled);
		MenuConfirm(Child(menu, "ConfirmRelaxed"), "Texts/Confirm/Relaxed");

		// Players: typing a name and pressing Enter (or OK) adds the player and loads its save.
		GameObject profiles = Root("Profiles", true, true);
		MenuText(Child(profiles, "Title"), 8);
		GameObject field = Child(profiles, "NameField");
		InputField input = Add<InputField>(field);
		input.textComponent = Label(field, "NameText");
		Button ok = Add<Button>(Child(profiles, "NameOK"));
		MenuText(Child(ok.gameObject, "Label"), 9);
		Add<NameFieldControl>(field).buttonSimulated = ok.transform;
		// AddPlayer's result goes straight into LoadPlayerData, and then the field is cleared for
		// the next name.
		ok.onClick.AddListener(() => {
			GameManager.Instance.LoadPlayerData(GameManager.Instance.AddPlayer(input.text));
			input.text = "";
		});
		MenuConfirm(Root("ConfirmProfileError", true, true), "Texts/Confirm/ProfileError");

		// Options and credits.
		GameObject options = Root("Options", true, true);
		OptionsControl oc = Add<OptionsControl>(options);
		Anim(options, "OptionEnter", "OptionExit", "CreditEnter", "CreditExit");
		Child(options, "Hider", false);
		// Each toggle gets its starting value before its listener is attached below, so building
		// the options fires none of the change handlers.
		oc.sfxToggle = MenuToggle(options, "SFXToggle", 12, false);
		oc.musicToggle = MenuToggle(options, "MusicToggle", 13, false);
		oc.fullscreenToggle = MenuToggle(options, "FullscreenToggle", 14, false);
		oc.tutorialToggle = MenuToggle(options, "TutorialToggle", 15, false);
		oc.sfxToggle.onValueChanged.AddListener(oc.SFXChanged);
		oc.musicToggle.onValueChanged.AddListener(oc.MusicChanged);
		oc.fullscreenToggle.onValueChanged.AddListener(oc.FullScreenChanged);
		oc.tutorialToggle.onValueChanged.AddListener(oc.TutorialChanged);
		oc.sfxSlider = MenuSlider(options, "SFXSlider");
		oc.musicSlider = MenuSlider(options, "MusicSlider");
		GameObject credits = Child(options, "Credits");
		Text roll = Label(credits, "CreditText");
		// The credits use the Whole text type with a single Text, unlike MenuText's single
		// numbered line.
		TranslatableTextsControl whole = Add<TranslatableTextsControl>(roll.gameObject);
		whole.textType = TextType.Whole;
		whole.textTranslation = Asset("Texts/Credits");
		whole.textObjects = new[] { roll };
		oc.creditAnim = Anim(credits);
		// The cast holds because a UI Text requires a RectTransform on its object.
		Add<CreditRoller>(credits).rolledObject = (RectTransform)roll.transform;

		// Highscores: five rows.
		GameObject scores = Root("Highscores", true, true);
		MenuText(Child(scores, "Title"), 5);
		GameObject rows = Child(scores, "Rows");
		// Five labels, Row1 to Row5, which HighScoreShower receives through their parent.
		for (int i = 1; i <= 5; i++) Label(rows, "Row" + i);
		Add<HighScoreShower>(scores).displayer = rows.transform;
		ScreenMenu(menu);
	}

	/// A Text showing one line of Texts/GameTexts.
	static Text MenuText (GameObject go, int line) {
		// The line argument indexes into the "Texts/GameTexts" asset; the Text is returned so
		// callers can keep it.
		Text t = Add<Text>(go);
		TranslatableTextsControl tr = Add<TranslatableTextsControl>(go);
		tr.textType = TextType.OneLine;
		tr.textTranslation = Asset("Texts/GameTexts");
		tr.lineNumber = line;
		return t;
	}

	static Toggle MenuToggle (GameObject parent, string name, int line, bool on) {
		GameObject go = Child(parent, name);
		MenuText(Child(go, "Label"), line);
		Toggle t = Add<Toggle>(go);
		// Set while the toggle has no listeners yet.
		t.isOn = on;
		return t;
	}

	/// A stepped slider of 0..10 whose "MaskInside" width shows the value.
	static CustomSlider MenuSlider (GameObject parent, string name) {
		GameObject go = Child(parent, name);
		((RectTransform)Child(go, "MaskInside").transform).sizeDelta = new Vector2(200f, 20f);
		CustomSlider s = Add<CustomSlider>(go);
		// Only the maximum is set here; the minimum keeps the component's default.
		s.maxValue = 10f;
		return s;
	}

	/// A confirm window: "Hider" and "Window" (with "Title" and "Text") under a ConfirmControl.
	static ConfirmControl MenuConfirm (GameObject go, string text) {
		Child(go, "Hider", false);
		GameObject window = Child(go, "Window");
		// Reuses the replay window's appear and disappear clips for every confirm window.
		Anim(window, "ReplayWindowAppear", "ReplayWindowDisappear");
		Label(window, "Title");
		Label(window, "Text");
		ConfirmControl c = Add<ConfirmControl>(go);
		c.confirmText = Asset(text);
		return c;
	}
}
