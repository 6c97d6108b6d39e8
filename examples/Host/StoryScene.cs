// The "Opening" and "Ending" scenes, as the host builds them.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	/// <summary>
	/// The story type chooses the "Opening" or "Ending" prefix, which then names the text asset,
	/// the two voice clips (e.g. Opening1, Opening2) and the two image prefabs (OpeningImage0,
	/// OpeningImage1).
	/// </summary>
	static void BuildStory (StoryType type) {
		GameObject cam = Root("Main Camera");
		Add<Camera>(cam);
		Add<CamScaler>(cam);

		string name = type == StoryType.Opening ? "Opening" : "Ending";
		GameObject root = Root("Story", true, true);
		GameObject images = Child(root, "Images");
		Add<AudioSource>(Child(root, "Voice"));
		Anim(Child(root, "Hider"), false, Clip("StoryFadeIn", 1f), Clip("StoryFadeOut", 1f));
		GameObject particles = Child(root, "Particles");
		Child(particles, "Particle");
		GameObject texts = Child(Child(root, "TextContainer"), "Texts");
		for (int i = 0; i < 3; i++) {
			GameObject row = Child(texts, "Row" + i);
			Text t = Label(row, "Text");
			// Caps best-fit resizing at the label's current font size, so text can shrink but
			// never grow.
			t.resizeTextMaxSize = t.fontSize;
			t.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 40f);
		}
		Add<StoryTypeWriter>(texts).particleParent = particles.transform;
		GameObject skip = Child(root, "SkipBtn");
		Label(skip, "Label", "Skip");

		StoryControl story = Add<StoryControl>(root);
		// The skip button calls the StoryControl added just above.
		Add<Button>(skip).onClick.AddListener(story.SkipPressed);
		story.storyType = type;
		story.textStory = Asset("Texts/Story/" + name);
		story.voices = new[] { Resources.Load<AudioClip>("Voice/Story/" + name + "1"), Resources.Load<AudioClip>("Voice/Story/" + name + "2") };
		story.BGM = Resources.Load<AudioClip>("BGM/Story");
		story.imageContainer = images.transform;
		story.images = new Transform[2];
		for (int i = 0; i < 2; i++) {
			GameObject image = Prefab(name + "Image" + i);
			Add<Image>(image);
			story.images[i] = image.transform;
		}
		ScreenStory(cam, root);
	}
}
