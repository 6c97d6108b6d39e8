// Stand-in for Unity: Object, GameObject, Component, Behaviour and MonoBehaviour, with the
// lifetime rules that the game's scripts rely on (deferred Destroy, destroyed objects equal null,
// Awake/OnEnable/Start/Update, coroutines, Invoke, Instantiate's deep copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute {}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object {
		static int nextId;
		readonly int instanceId = ++nextId;
		internal bool destroyed;
		string objectName = "";

		/// <summary>
		/// The flags are only stored; nothing here reads them.
		/// </summary>
		public HideFlags hideFlags;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public override string ToString () { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull (Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator == (Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !IsNull(o); }
		public override bool Equals (object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
		public override int GetHashCode () { return instanceId; }

		public static void Destroy (Object obj, float t = 0f) {
			if (IsNull(obj)) return;
			World.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate (Object obj) {
			if (IsNull(obj)) return;
			World.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad (Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Unity applies this only to root objects and warns otherwise; this stub instead keeps
			// the whole hierarchy from the object's root.
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T Instantiate<T> (T original) where T : Object { return (T)World.Clone(original, null, false, null); }
		public static T Instantiate<T> (T original, Transform parent) where T : Object { return (T)World.Clone(original, parent, false, null); }
		public static T Instantiate<T> (T original, Transform parent, bool worldPositionStays) where T : Object { return (T)World.Clone(original, parent, worldPositionStays, null); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)World.Clone(original, null, false, position, rotation);
		}
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			return (T)World.Clone(original, parent, true, position, rotation);
		}

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType (Type type) { return World.FindObjects(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T> () where T : Object { return World.FindObjects(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType (Type type) {
			List<Object> found = World.FindObjects(type).ToList();
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keptOnLoad;
		Transform selfTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject () : this("New Game Object") {}
		public GameObject (string name) : this(name, new Type[0]) {}
		public GameObject (string name, params Type[] components) {
			this.name = name;
			bool rect = components.Contains(typeof(RectTransform));
			selfTransform = rect ? new RectTransform() : new Transform();
			selfTransform.Attach(this);
			this.components.Add(selfTransform);
			World.Register(this);
			foreach (Type t in components) {
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
			}
		}
		internal GameObject (string name, bool rect, bool register) {
			this.name = name;
			selfTransform = rect ? new RectTransform() : new Transform();
			selfTransform.Attach(this);
			components.Add(selfTransform);
			if (register) World.Register(this);
		}

		public Transform transform { get { return selfTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = selfTransform; t != null; t = t.parentTransform) {
					if (!t.gameObject.activeSelfValue) return false;
				}
				return !destroyed;
			}
		}

		public void SetActive (bool value) {
			if (value == activeSelfValue) return;
			activeSelfValue = value;
			World.Refresh(this);
		}

		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			World.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent (Type type) {
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}
		public Component GetComponent (string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T> () { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			List<T> found = new List<T>();
			Collect(selfTransform, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T> (Transform t, bool includeInactive, List<T> found) {
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, found);
		}
		public T GetComponentInParent<T> () {
			for (Transform t = selfTransform; t != null; t = t.parentTransform) {
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null && !(c is Object o && o == null)) return c;
			}
			return default(T);
		}

		public void SendMessage (string methodName, object value = null) { World.SendMessage(this, methodName, value); }

		public static GameObject Find (string name) { return World.Find(name); }
		public static GameObject FindGameObjectWithTag (string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return World.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		GameObject owner;
		internal bool awoken, started, enableNotified;
		internal long order = World.NextOrder(), updateOrder;

		// The engine's messages: scripts get theirs by name; built-in components override this.
		internal virtual void Message (string message) {}

		internal virtual void Attach (GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag (string t) { return owner.tag == t; }

		public T GetComponent<T> () { return owner.GetComponent<T>(); }
		public Component GetComponent (Type type) { return owner.GetComponent(type); }
		public Component GetComponent (string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T> () { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T> (bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T> () { return owner.GetComponentInParent<T>(); }
		public void SendMessage (string methodName, object value = null) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component {
		internal bool enabledValue = true;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (value == enabledValue) return;
				enabledValue = value;
				World.Refresh(gameObject);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	public class Coroutine : YieldInstruction {
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly MonoBehaviour owner;
		internal object waiting;
		internal bool done;
		internal int frame;
		internal string methodName;
		internal Coroutine (MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}

	public class MonoBehaviour : Behaviour {
		internal override void Message (string message) { World.CallMethod(this, message, null); }

		public static void print (object message) { Debug.Log(message); }

		public Coroutine StartCoroutine (IEnumerator routine) { return World.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine (string methodName) {
			// For a method that does not exist, GetMethod gives null and the Invoke below throws,
			// while Unity only logs that the coroutine could not be started.
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Coroutine co = StartCoroutine((IEnumerator)m.Invoke(this, null));
			co.methodName = methodName;
			return co;
		}
		public void StopCoroutine (Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine (IEnumerator routine) { World.StopCoroutines(this, routine); }
		public void StopCoroutine (string methodName) { World.StopCoroutines(this, methodName); }

		public void Invoke (string methodName, float time) { World.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { World.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke () { World.CancelInvoke(this, null); }
		public void CancelInvoke (string methodName) { World.CancelInvoke(this, methodName); }
		public bool IsInvoking () { return World.IsInvoking(this, null); }
		public bool IsInvoking (string methodName) { return World.IsInvoking(this, methodName); }
	}
}
