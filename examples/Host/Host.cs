// The start: plays Unity's part for the game's scripts. Boots the persistent SceneChanger object,
// builds each scene that the game loads, steps frames and hands on the player's input lines.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host {

	public const float FrameTime = 1f / 30f;

	static TextWriter Output { get { return Console.Out; } }

	public static void Main (string[] args) {
		Boot();
		Run(Console.In);
	}

	/// A fresh world: the boot object of the first scene, then the main menu.
	public static void Boot () {
		World.Reset();
		Application.dataPath = Path.Combine(Environment.CurrentDirectory, "Program_Data");
		SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
		Scenes.BuildBoot();
		SceneManager.LoadScene("MainMenu");
		Frame();
		Frame();
	}

	/// Reads input lines until they end or the game quits.
	public static void Run (TextReader input) {
		string line;
		while (!World.QuitRequested && (line = input.ReadLine()) != null) {
			if (line.Trim().Length > 0) Execute(line.Trim());
		}
	}

	public static void Frame () { World.Step(FrameTime); }

	public static void Wait (float seconds) {
		for (float t = 0f; t < seconds - 0.0001f && !World.QuitRequested; t += FrameTime) Frame();
	}

	/// One input line (see shared/DESIGN.md): wait, send, click, key, type, show.
	public static void Execute (string line) {
		string[] part = line.Split(new[] { ' ' }, 4);
		if (part.Length < 2) part = new[] { part[0], "" };
		switch (part[0]) {
			case "wait":
				Wait(float.Parse(part[1], CultureInfo.InvariantCulture));
				return;
			case "key":
				Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), part[1]));
				break;
			case "send":
				Send(part[1], part[2], part.Length > 3 ? part[3] : null);
				break;
			case "click":
				Click(part[1]);
				break;
			case "type":
				Type(part[1], line.Length > 6 + part[1].Length ? line.Substring(6 + part[1].Length) : "");
				break;
			case "show":
				Show(part[1]);
				return;
			default:
				Output.WriteLine("unknown input: " + line);
				return;
		}
		Frame();
	}

	static GameObject Active (string name) {
		GameObject go = GameObject.Find(name);
		if (go == null) Output.WriteLine("no active object " + name);
		return go;
	}

	/// The scene's wiring of a UI control: METHOD on the object's script that has it.
	public static void Send (string objectName, string method, string arg) {
		GameObject go = Active(objectName);
		if (go == null) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
			MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (m == null) continue;
			object[] values = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
			try {
				m.Invoke(mb, values);
			} catch (TargetInvocationException e) {
				World.Report(e);
			}
			return;
		}
		Output.WriteLine("no method " + method + " on " + objectName);
	}

	static object Convert (string arg, System.Type type) {
		if (type == typeof(string)) return arg;
		if (type == typeof(bool)) return bool.Parse(arg);
		if (type.IsEnum) return Enum.Parse(type, arg);
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}

	/// The pointer moved onto an object and pressed: its EventTrigger's PointerEnter and PointerDown, or its Button or Toggle.
	public static void Click (string objectName) {
		GameObject go = Active(objectName);
		if (go == null) return;
		PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
		EventTrigger trigger = go.GetComponent<EventTrigger>();
		if (trigger != null) {
			trigger.Raise(EventTriggerType.PointerEnter, data);
			trigger.Raise(EventTriggerType.PointerDown, data);
		} else {
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
		}
	}

	/// Types the text into the object's InputField a character at a time.
	public static void Type (string objectName, string text) {
		GameObject go = Active(objectName);
		InputField field = go == null ? null : go.GetComponent<InputField>();
		if (field == null) return;
		foreach (char c in text) {
			field.caretPosition = field.text.Length + 1;
			field.text = field.text + c;
		}
	}

	/// Prints whether the object is active, and the texts and sprites of it and its children.
	public static void Show (string objectName) {
		GameObject go = World.AllObjects().FirstOrDefault(g => g.name == objectName && g.activeInHierarchy)
			?? World.AllObjects().FirstOrDefault(g => g.name == objectName);
		if (go == null) {
			Output.WriteLine(objectName + ": none");
			return;
		}
		Output.WriteLine(objectName + ": " + (go.activeInHierarchy ? "active" : "inactive"));
		foreach (Text t in go.GetComponentsInChildren<Text>(true)) {
			if (t.gameObject.activeInHierarchy && t.enabled) Output.WriteLine("  " + t.name + ": " + t.text.Replace("\n", " / "));
		}
		foreach (SpriteRenderer r in go.GetComponentsInChildren<SpriteRenderer>()) {
			if (r.enabled && r.sprite != null) Output.WriteLine("  " + r.name + ": [" + r.sprite.name + "]");
		}
		foreach (Image i in go.GetComponentsInChildren<Image>()) {
			if (i.enabled && i.sprite != null) Output.WriteLine("  " + i.name + ": [" + i.sprite.name + "]");
		}
	}
}
