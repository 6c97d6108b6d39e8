// The "Opening" and "Ending" scenes, as the host builds them.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	static void BuildStory (StoryType type) {
	}
}
