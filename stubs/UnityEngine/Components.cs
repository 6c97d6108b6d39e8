// Stand-in for Unity's built-in components: AudioSource, legacy Animation, Animator, renderers,
// Camera, ParticleSystem and Rigidbody2D. No sound, rendering or physics: they keep their values,
// and audio and animations keep their time.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool mute;
		public bool loop;
		public float pitch = 1f;
		float endTime = -1f;
		bool playing;

		internal override void Message (string message) {
			if (message == "OnDisable") Stop();
		}

		public void Play () { PlayDelayed(0f); }
		public void PlayDelayed (float delay) {
			playing = clip != null;
			endTime = Time.unscaledTime + delay + (clip != null ? clip.length : 0f);
		}
		public void Stop () { playing = false; }
		/// <summary>
		/// Pause forgets the position here, so a later Play starts from the beginning, unlike
		/// Unity's UnPause, which resumes.
		/// </summary>
		public void Pause () { playing = false; }
		/// <summary>
		/// Pitch plays no part in the end time here, while Unity plays a clip faster or slower with
		/// pitch.
		/// </summary>
		public bool isPlaying { get { return playing && (loop || Time.unscaledTime < endTime); } }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationEvent {
		public float time;
		public string functionName;
		public string stringParameter;
		public Object objectReferenceParameter;
	}

	public struct Keyframe {
		public float time;
		public float value;
		public Keyframe (float time, float value) { this.time = time; this.value = value; }
	}

	/// Keyed values over time: linear between keys, held before the first and after the last.
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve (params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Constant (float timeStart, float timeEnd, float value) {
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}
		/// <summary>
		/// Unity shapes each span with the keys' tangents; this stub has none and interpolates in
		/// straight lines.
		/// </summary>
		public float Evaluate (float time) {
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class AnimationClip : Object {
		public float length;
		public WrapMode wrapMode;
		public AnimationEvent[] events = new AnimationEvent[0];
		internal readonly List<(string path, System.Type type, string property, AnimationCurve curve)> curves = new List<(string, System.Type, string, AnimationCurve)>();
		public void AddEvent (AnimationEvent e) { events = events.Concat(new[] { e }).OrderBy(x => x.time).ToArray(); }
		/// Animates a property of the object at the path below the animated one ("" is itself).
		public void SetCurve (string relativePath, System.Type type, string propertyName, AnimationCurve curve) {
			curves.Add((relativePath, type, propertyName, curve));
		}
	}

	class AnimationState {
		public AnimationClip clip;
		public float time;
	}

	/// Legacy animation: named clips, played one at a time; each clip's events call the named
	/// method on the object's scripts when the clip's time passes them, and its curves set their
	/// properties as it plays.
	public class Animation : Behaviour {
		public AnimationClip clip;
		public bool playAutomatically = true;
		public List<AnimationClip> clips = new List<AnimationClip>();
		AnimationState current;

		internal override void Message (string message) {
			if (message == "OnEnable" && playAutomatically && clip != null) Play();
			if (message == "Update") Advance(Time.deltaTime);
		}

		public void AddClip (AnimationClip c, string newName) {
			c.name = newName;
			clips.RemoveAll(x => x.name == newName);
			clips.Add(c);
			if (clip == null) clip = c;
		}

		public AnimationClip GetClip (string name) { return clips.FirstOrDefault(c => c.name == name); }

		public bool Play () { return clip != null && Play(clip.name); }
		public bool Play (string name, PlayMode mode = PlayMode.StopSameLayer) {
			AnimationClip c = GetClip(name);
			if (c == null) {
				Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			current = new AnimationState { clip = c };
			Sample(current);
			if (c.events.Any(e => e.time <= 0f)) Advance(0f, true);
			return true;
		}

		public void Stop () { current = null; }
		public void Stop (string name) { if (current != null && current.clip.name == name) current = null; }
		public bool isPlaying { get { return current != null; } }
		public bool IsPlaying (string name) { return current != null && current.clip.name == name; }

		void Advance (float dt, bool first = false) {
			AnimationState state = current;
			if (state == null || !isActiveAndEnabled) return;
			float from = state.time;
			state.time += dt;
			Sample(state);
			foreach (AnimationEvent e in state.clip.events) {
				bool due = first ? e.time <= 0f : e.time > from && e.time <= state.time;
				if (due) SendMessage(e.functionName, (object)e.objectReferenceParameter ?? e.stringParameter);
				if (current != state) return;
			}
			if (state.time >= state.clip.length && state.clip.wrapMode != WrapMode.Loop && state.clip.wrapMode != WrapMode.ClampForever) {
				if (current == state) current = null;
			} else if (state.time >= state.clip.length && state.clip.wrapMode == WrapMode.Loop && state.clip.length > 0f) {
				state.time -= state.clip.length;
			}
		}

		/// Applies the clip's curves at its time: a GameObject's "m_IsActive", a Behaviour's "m_Enabled".
		void Sample (AnimationState state) {
			foreach (var c in state.clip.curves) {
				Transform target = c.path == "" ? transform : transform.Find(c.path);
				if (target == null) continue;
				bool on = c.curve.Evaluate(state.time) != 0f;
				if (c.type == typeof(GameObject) && c.property == "m_IsActive") target.gameObject.SetActive(on);
				else if (c.property == "m_Enabled" && target.GetComponent(c.type) is Behaviour b) b.enabled = on;
			}
		}
	}

	public class Animator : Behaviour {
		public readonly List<string> triggers = new List<string>();
		/// <summary>
		/// The trigger is only recorded here; no state machine reads or clears it.
		/// </summary>
		public void SetTrigger (string name) { triggers.Add(name); }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public static class Graphics {
		/// <summary>
		/// Nothing is drawn or copied in this stub.
		/// </summary>
		public static void Blit (Texture source, RenderTexture dest, Material mat) {}
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public static Camera main {
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}
	}

	public class ParticleSystem : Component {
		public struct MinMaxCurve {
			public float constant;
			public static implicit operator MinMaxCurve (float value) { return new MinMaxCurve { constant = value }; }
		}
		public struct MainModule {
			internal ParticleSystem system;
			public MinMaxCurve startSize { get { return system.startSize; } set { system.startSize = value; } }
		}
		MinMaxCurve startSize = 1f;
		public MainModule main { get { return new MainModule { system = this }; } }
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play () { playing = true; }
		public void Stop () { playing = false; }
		public void Pause () { playing = false; }
		public void Clear () {}
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public bool simulated = true;
		/// <summary>
		/// Torque is ignored in this stub.
		/// </summary>
		public void AddTorque (float torque) {}
		/// <summary>
		/// The force is added straight to velocity here, while Unity divides it by mass and scales
		/// it by the physics step.
		/// </summary>
		public void AddForce (Vector2 force) { velocity = new Vector2(velocity.x + force.x, velocity.y + force.y); }
	}
}
