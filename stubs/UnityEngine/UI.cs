// Stand-in for Unity's UI, events and scene manager: UnityEvent, Text, Image, Button, Toggle,
// InputField, EventTrigger, ExecuteEvents and SceneManager. Nothing is drawn; the controls keep
// their values and raise their events as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {

	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	public class UnityEvent {
		public UnityAction listeners;
		public void AddListener (UnityAction call) { listeners += call; }
		public void Invoke () { listeners?.Invoke(); }
	}

	public class UnityEvent<T0> {
		public UnityAction<T0> listeners;
		public void AddListener (UnityAction<T0> call) { listeners += call; }
		public void Invoke (T0 arg0) { listeners?.Invoke(arg0); }
	}
}

namespace UnityEngine.SceneManagement {

	public struct Scene {
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager {
		static Scene active;
		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene (string sceneName) { World.LoadScene(sceneName); }
		public static Scene GetActiveScene () { return active; }
		internal static void Reset () { active = new Scene(); sceneLoaded = null; }
		internal static void Loaded (string name) {
			active = new Scene { name = name };
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction<T0, T1> (T0 arg0, T1 arg1);
}

namespace UnityEngine.EventSystems {

	public class UIBehaviour : MonoBehaviour {}

	public class EventSystem : UIBehaviour {
		public static EventSystem current { get { return Object.FindObjectOfType<EventSystem>(); } }
	}

	public class BaseEventData {
		public BaseEventData (EventSystem eventSystem) {}
	}

	public class PointerEventData : BaseEventData {
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public InputButton button;
		public bool dragging;
		public Vector2 position;
		public PointerEventData (EventSystem eventSystem) : base(eventSystem) {}
	}

	public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16 }

	public interface IEventSystemHandler {}
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit (BaseEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick (PointerEventData eventData); }

	public class EventTrigger : MonoBehaviour {
		public class TriggerEvent : Events.UnityEvent<BaseEventData> {}
		public class Entry {
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		/// Raises every entry of the given kind, as the event system does for a pointer or a key.
		public void Raise (EventTriggerType type, BaseEventData data) {
			foreach (Entry e in triggers.Where(e => e.eventID == type).ToList()) World.Guard(() => e.callback.Invoke(data));
		}
	}

	public static class ExecuteEvents {
		public delegate void EventFunction<T1> (T1 handler, BaseEventData eventData);
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

		public static bool Execute<T> (GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			if (target == null || !target.activeInHierarchy) return false;
			T[] handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
			foreach (T h in handlers) World.Guard(() => functor(h, eventData));
			return handlers.Length > 0;
		}
	}
}

namespace UnityEngine.UI {

	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

	public struct TextGenerationSettings {
		public Vector2 generationExtents;
		public int fontSize;
		public bool resizeTextForBestFit;
		public int resizeTextMaxSize;
		public float scaleFactor;
	}

	/// A plain estimate of Unity's text layout: one line, each character half the font size wide.
	public class TextGenerator {
		public int fontSizeUsedForBestFit { get; private set; }
		public void Invalidate () {}
		public bool Populate (string text, TextGenerationSettings settings) {
			// Unlike Unity's layout, line breaks and the wrap mode are ignored. For example,
			// extents 100 wide and 10 characters give 100 / 5 = 20, then min(40, 20) = 20 when the
			// maximum is 40.
			int size = settings.resizeTextForBestFit ? settings.resizeTextMaxSize : settings.fontSize;
			if (settings.resizeTextForBestFit && text.Length > 0) {
				size = Math.Max(1, Math.Min(size, (int)(settings.generationExtents.x / (text.Length * 0.5f))));
			}
			fontSizeUsedForBestFit = size;
			return true;
		}
	}

	public class Graphic : UIBehaviour {
		public Color color = Color.white;
		/// <summary>
		/// This is a plain field that stays null until set, whereas Unity's Graphic.material
		/// returns the default material when none is assigned.
		/// </summary>
		public Material material;
	}

	public class MaskableGraphic : Graphic {}

	public class Text : MaskableGraphic {
		public string text = "";
		public int fontSize = 14;
		public HorizontalWrapMode horizontalOverflow;
		public bool resizeTextForBestFit;
		public int resizeTextMaxSize = 40;
		public readonly TextGenerator cachedTextGenerator = new TextGenerator();
		public TextGenerationSettings GetGenerationSettings (Vector2 extents) {
			return new TextGenerationSettings { generationExtents = extents, fontSize = fontSize, resizeTextForBestFit = resizeTextForBestFit, resizeTextMaxSize = resizeTextMaxSize, scaleFactor = 1f };
		}
		// A plain estimate: each character is about half the font size wide, each line one size high.
		public float preferredWidth { get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }
		public float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize; } }
	}

	public class Image : MaskableGraphic {
		public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
		public Sprite sprite;
		public Type type;
		/// <summary>
		/// This does nothing in the stub, while Unity resizes the RectTransform to the sprite's
		/// pixel size.
		/// </summary>
		public void SetNativeSize () {}
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable, ISubmitHandler, IPointerClickHandler {
		public class ButtonClickedEvent : Events.UnityEvent {}
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		void Press () { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
		public void OnSubmit (BaseEventData eventData) { Press(); }
		/// <summary>
		/// Unlike Unity's Button, the pointer button is not checked, so a right or middle click
		/// also presses it.
		/// </summary>
		public void OnPointerClick (PointerEventData eventData) { Press(); }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler {
		public class ToggleEvent : Events.UnityEvent<bool> {}
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool value;
		public bool isOn {
			get { return value; }
			set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); }
		}
		/// <summary>
		/// As with Button, any pointer button toggles here, while Unity acts only on the left
		/// button.
		/// </summary>
		public void OnPointerClick (PointerEventData eventData) { if (isActiveAndEnabled && interactable) isOn = !isOn; }
		public void OnSubmit (BaseEventData eventData) { OnPointerClick(null); }
	}

	public class InputField : Selectable {
		public class OnChangeEvent : Events.UnityEvent<string> {}
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public int caretPosition;
		public Text textComponent;
		string value = "";
		public string text {
			get { return value; }
			set {
				string v = value ?? "";
				if (this.value == v) return;
				this.value = v;
				if (textComponent != null) textComponent.text = v;
				World.Guard(() => onValueChanged.Invoke(v));
			}
		}
	}
}
