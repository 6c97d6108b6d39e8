// Stand-in for Unity's player loop: the one world of objects, stepped a frame at a time by the
// host. Not a Unity API; the host (examples/Host) calls Reset, Step and the input setters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public static class World {
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<InvokeCall> invokes = new List<InvokeCall>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static long orderCounter;
		static string pendingScene;

		/// Exceptions thrown by the scripts, logged as Unity does and kept for the tests.
		public static readonly List<Exception> Errors = new List<Exception>();
		internal static int FrameCount { get; private set; }
		public static bool QuitRequested { get; set; }
		/// The keys pressed for this frame.
		internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

		class InvokeCall {
			public MonoBehaviour target;
			public string method;
			public float at, repeat;
		}

		/// Empties the world: a fresh start for the host or for a test.
		public static void Reset () {
			objects = new List<GameObject>();
			coroutines = new List<Coroutine>();
			invokes = new List<InvokeCall>();
			destroys = new List<KeyValuePair<Object, float>>();
			pendingScene = null;
			Errors.Clear();
			KeysDown.Clear();
			FrameCount = 0;
			QuitRequested = false;
			Time.Reset();
			Input.mousePosition = Vector3.zero;
			SceneManager.Reset();
		}

		internal static long NextOrder () { return ++orderCounter; }

		internal static void Register (GameObject go) { objects.Add(go); }

		public static IEnumerable<GameObject> AllObjects () { return objects.Where(g => !g.destroyed).ToList(); }

		internal static int RootIndex (Transform t) {
			return objects.Where(g => !g.destroyed && g.transform.parent == null).ToList().IndexOf(t.gameObject);
		}

		/// One frame of dt seconds of unscaled time: Start, Update, coroutines, Invoke, LateUpdate,
		/// then the deferred Destroy calls and a pending scene load.
		public static void Step (float dt) {
			FrameCount++;
			Time.Advance(dt);
			RunStarts();
			// Only components started above get Update and LateUpdate this frame, so one list serves both.
			List<Component> started = Components(c => c.updateOrder).Where(c => c.started).ToList();
			foreach (Component c in started) {
				if (Live(c)) Call(c, "Update");
			}
			RunCoroutines();
			RunInvokes();
			foreach (Component c in started) {
				if (Live(c)) Call(c, "LateUpdate");
			}
			EndOfFrame();
			KeysDown.Clear();
		}

		/// Every component, in creation order or in the given order.
		static List<Component> Components (Func<Component, long> order = null) {
			return objects.Where(g => !g.destroyed).SelectMany(g => g.components).OrderBy(order ?? (c => c.order)).ToList();
		}

		static bool Live (Component c) {
			if (c.destroyed || c.gameObject.destroyed || !c.gameObject.activeInHierarchy) return false;
			return !(c is Behaviour b) || b.enabledValue;
		}

		static void RunStarts () {
			while (true) {
				List<Component> pending = Components().Where(c => !c.started && c.awoken && Live(c)).ToList();
				if (pending.Count == 0) return;
				foreach (Component c in pending) {
					if (c.started || !Live(c)) continue;
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		internal static void EndOfFrame () {
			float now = Time.time;
			List<KeyValuePair<Object, float>> due = destroys.Where(d => d.Value <= now).ToList();
			destroys.RemoveAll(d => d.Value <= now);
			foreach (var d in due) DestroyNow(d.Key);
			// Unlike Unity, nothing from the named scene is created. Loading only destroys the
			// roots that were not kept and then raises sceneLoaded with the new name.
			if (pendingScene != null) {
				string scene = pendingScene;
				pendingScene = null;
				foreach (GameObject g in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keptOnLoad).ToList()) {
					DestroyNow(g);
				}
				SceneManager.Loaded(scene);
			}
		}

		internal static void LoadScene (string name) { pendingScene = name; }

		// Messages --------------------------------------------------------------------------

		internal static void Call (Component c, string message) { Guard(() => c.Message(message)); }

		/// Runs a script's code as the engine does: an exception is logged and play goes on.
		internal static void Guard (Action action) {
			try {
				action();
			} catch (Exception e) {
				Report(e);
			}
		}

		public static void Report (Exception e) {
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo FindMethod (Type type, string name, int args) {
			string key = type.FullName + ":" + name + ":" + args;
			if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
			}
			methodCache[key] = found;
			return found;
		}

		/// Calls a method by name, as Unity's messages do; a coroutine method is started.
		internal static void CallMethod (MonoBehaviour target, string name, object arg) {
			MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
			if (m == null && arg != null) m = FindMethod(target.GetType(), name, 0);
			// Unity's SendMessage logs an error by default when no receiver is found. This stub
			// returns silently.
			if (m == null) return;
			object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			if (result is IEnumerator routine) target.StartCoroutine(routine);
		}

		internal static void SendMessage (GameObject go, string name, object value) {
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) CallMethod(mb, name, value);
		}

		// Activation ------------------------------------------------------------------------

		internal static void ComponentAdded (Component c) { Refresh(c.gameObject, c); }

		/// Brings every component under go in line with its active state: Awake once when first
		/// active, OnEnable/OnDisable as it turns on or off; coroutines stop when it turns off.
		internal static void Refresh (GameObject go, Component only = null) {
			foreach (Component c in Subtree(go.transform).SelectMany(t => t.gameObject.components).ToList()) {
				if (only != null && c != only) continue;
				if (c.destroyed || c is Transform) continue;
				bool active = c.gameObject.activeInHierarchy;
				if (active && !c.awoken) {
					c.awoken = true;
					Call(c, "Awake");
				}
				bool on = active && (!(c is Behaviour b) || b.enabledValue) && !c.destroyed;
				if (on && !c.enableNotified) {
					c.enableNotified = true;
					// As in Unity, a behaviour joins the end of the update list when it is enabled.
					c.updateOrder = NextOrder();
					Call(c, "OnEnable");
				} else if (!on && c.enableNotified) {
					c.enableNotified = false;
					Call(c, "OnDisable");
				}
				if (!active) StopCoroutines(c as MonoBehaviour, null);
			}
		}

		static IEnumerable<Transform> Subtree (Transform t) {
			yield return t;
			foreach (Transform c in t.children.ToList()) {
				foreach (Transform d in Subtree(c)) yield return d;
			}
		}

		// Destroy ---------------------------------------------------------------------------

		internal static void ScheduleDestroy (Object obj, float delay) {
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow (Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList()) DestroyComponent(c);
				go.destroyed = true;
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				objects.Remove(go);
			} else if (obj is Transform t) {
				// Unity refuses to destroy a Transform on its own and logs an error. Here,
				// destroying a Transform destroys its whole GameObject.
				DestroyNow(t.gameObject);
			} else if (obj is Component comp) {
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			} else {
				obj.destroyed = true;
			}
		}

		static void DestroyComponent (Component c) {
			if (c.enableNotified) {
				c.enableNotified = false;
				Call(c, "OnDisable");
			}
			if (c.awoken) Call(c, "OnDestroy");
			StopCoroutines(c as MonoBehaviour, null);
			invokes.RemoveAll(i => i.target == (object)c);
			c.destroyed = true;
		}

		// Finding ---------------------------------------------------------------------------

		internal static GameObject Find (string path) {
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in objects) {
				if (g.destroyed || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--) {
					t = t.parentTransform;
					match = t != null && t.name == parts[i];
				}
				if (match && (!path.StartsWith("/") || t.parentTransform == null)) return g;
			}
			return null;
		}

		internal static IEnumerable<Object> FindObjects (Type type) {
			if (type == typeof(GameObject)) return objects.Where(g => !g.destroyed && g.activeInHierarchy).Cast<Object>().ToList();
			return objects.Where(g => !g.destroyed && g.activeInHierarchy)
				.SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
		}

		// Coroutines ------------------------------------------------------------------------

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance (Coroutine co) {
			co.waiting = null;
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Report(e);
					co.done = true;
					return;
				}
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds w) current = new WaitUntilTime(Time.time + w.seconds);
				co.waiting = current;
				co.frame = FrameCount;
				return;
			}
		}

		class WaitUntilTime {
			public readonly float at;
			public WaitUntilTime (float at) { this.at = at; }
		}

		static void RunCoroutines () {
			foreach (Coroutine co in coroutines.ToList()) {
				if (co.done) continue;
				if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.frame == FrameCount) continue;
				object w = co.waiting;
				// Any yielded object other than these three, such as WaitForEndOfFrame, resumes in
				// the next frame's coroutine pass, not at the end of the current frame as in
				// Unity.
				bool ready = w == null
					|| (w is WaitUntilTime t && Time.time >= t.at)
					|| (w is Coroutine other && other.done)
					|| (w is AsyncOperation op && op.isDone)
					|| !(w is WaitUntilTime || w is Coroutine || w is AsyncOperation);
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines (MonoBehaviour owner, object which) {
			if (owner == null) return;
			foreach (Coroutine co in coroutines) {
				if ((object)co.owner != owner) continue;
				if (which == null || co.stack.Contains(which as IEnumerator) || (which is string s && co.methodName == s)) co.done = true;
			}
		}

		// Invoke ----------------------------------------------------------------------------

		internal static void AddInvoke (MonoBehaviour target, string method, float delay, float repeat) {
			invokes.Add(new InvokeCall { target = target, method = method, at = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke (MonoBehaviour target, string method) {
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static bool IsInvoking (MonoBehaviour target, string method) {
			return invokes.Any(i => i.target == (object)target && (method == null || i.method == method));
		}

		static void RunInvokes () {
			foreach (InvokeCall call in invokes.ToList()) {
				if (!invokes.Contains(call) || call.at > Time.time) continue;
				if (call.target == null) { invokes.Remove(call); continue; }
				if (call.repeat > 0f) call.at += call.repeat; else invokes.Remove(call);
				Guard(() => CallMethod(call.target, call.method, null));
			}
		}

		// Instantiate -----------------------------------------------------------------------

		internal static Object Clone (Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation = null) {
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) {
				Object copy = (Object)original.MemberwiseCloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyHierarchy(source, map);
			foreach (var pair in map.ToList()) {
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localScale = source.transform.lossyScale;
			if (parent != null && !worldPositionStays) {
				root.transform.localPosition = source.transform.localPosition;
				root.transform.localScale = source.transform.localScale;
			}
			if (parent != null) {
				root.transform.parentTransform = parent;
				parent.children.Add(root.transform);
				if (worldPositionStays && !position.HasValue) root.transform.position = source.transform.position;
			}
			if (position.HasValue) root.transform.position = position.Value;
			// Without a rotation argument, the root keeps the source's local rotation, which was
			// copied as a field. Unity would keep the source's world rotation, so a source under a
			// rotated parent comes out turned differently.
			if (rotation.HasValue) root.transform.rotation = rotation.Value;
			Refresh(root);
			return (Object)map[original];
		}

		static GameObject CopyHierarchy (GameObject source, Dictionary<object, object> map) {
			GameObject copy = new GameObject(source.name, source.transform is RectTransform, true);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.Attach(copy);
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children) {
				if (child.destroyed) continue;
				GameObject childCopy = CopyHierarchy(child.gameObject, map);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		/// The fields that Unity keeps in a copy: all of a built-in component's state, and a script's
		/// serialized fields (public or [SerializeField], not [NonSerialized]).
		static List<FieldInfo> CopiedFields (Type type) {
			if (fieldCache.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType) {
				bool builtIn = t.Assembly == typeof(World).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (builtIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static void CopyFields (Component from, Component to, Dictionary<object, object> map) {
			foreach (FieldInfo f in CopiedFields(from.GetType())) {
				object value = CopyValue(f.GetValue(from), map);
				if (value != Skip) f.SetValue(to, value);
			}
		}

		static readonly object Skip = new object();

		static object CopyValue (object value, Dictionary<object, object> map) {
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			// Runtime delegates are copied with their targets remapped into the clone. This
			// includes listeners a UnityEvent got through AddListener, because stub types are
			// deep-copied below. Unity does not serialize those listeners, so its clones lose
			// them.
			if (value is Delegate d) return RemapDelegate(d, map);
			if (value is Array array) {
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (type.IsSerializable || type.Assembly == typeof(World).Assembly) {
				object copy = value.MemberwiseCloneObject();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(value), map));
					}
				}
				return copy;
			}
			return Skip;
		}

		static Delegate RemapDelegate (Delegate d, Dictionary<object, object> map) {
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList()) {
				Delegate copy = part;
				if (part.Target != null && map.TryGetValue(part.Target, out object target)) {
					copy = Delegate.CreateDelegate(part.GetType(), target, part.Method);
				}
				result = Delegate.Combine(result, copy);
			}
			return result;
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object MemberwiseCloneObject (this object o) { return memberwiseClone.Invoke(o, null); }
	}
}
