// Stand-in for Unity: time, input, screen, application, logging and the yield instructions.
using System;

namespace UnityEngine {

	public static class Time {
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale = 1f;

		internal static void Reset () { time = deltaTime = unscaledTime = unscaledDeltaTime = 0f; timeScale = 1f; }
		internal static void Advance (float dt) {
			unscaledTime += dt;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public enum KeyCode {
		None = 0, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271, F1 = 282, F2, F3, F4, F5, F6, F7, F8,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input {
		public static Vector3 mousePosition;
		public static bool GetKeyDown (KeyCode key) { return World.KeysDown.Contains(key); }
		// True for the frame in which the host pressed the button's key (Mouse0 is the left button).
		public static bool GetMouseButtonDown (int button) { return World.KeysDown.Contains(KeyCode.Mouse0 + button); }
		/// Host side: the player presses the key for the next frame.
		public static void Press (KeyCode key) { World.KeysDown.Add(key); }
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;
		/// <summary>
		/// This is fixed here, while Unity reports the display's actual mode.
		/// </summary>
		public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
		/// <summary>
		/// The new size is visible at once here, while Unity applies it at the end of the frame.
		/// </summary>
		public static void SetResolution (int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application {
		public static string productName = "Program";
		public static string dataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "Program_Data");
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate = -1;
		public static void Quit () { World.QuitRequested = true; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
	}

	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction {
		internal int readyFrame;
		public bool isDone { get { return World.FrameCount >= readyFrame; } }
	}
}
