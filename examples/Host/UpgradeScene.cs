// The "Upgrade" scene, as the host builds it.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {

	static void BuildUpgrade () {
	}
}
