// Stand-in for the Unity engine (not rebuilt): the frame loop and its bookkeeping. The start (or a
// test) drives it with Step; it sends the MonoBehaviour messages, runs coroutines and Invoke,
// destroys objects at the end of the frame, and fills the references a scene or prefab would have
// held with blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
		private static int placeholderDepth;
		private static int placeholderArrayLength = 13;
		private static string[] oneObject = new string[0];
		private static GameObject oneObjectMade;

		/// <summary>Runs once a frame after Update, with the scaled and unscaled frame times (tweens use it).</summary>
		public static event Action<float, float> FrameTick;
		/// <summary>Raised by Reset, for the plug-in stand-ins that keep their own state.</summary>
		public static event Action Resetting;
		/// <summary>Set when Application.Quit is called.</summary>
		public static bool QuitRequested { get; internal set; }

		private class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
		}

		internal static void Register(GameObject go) => objects.Add(go);
		internal static IEnumerable<GameObject> AllObjects() => objects.Where(o => !o.destroyed).ToArray();

		/// <summary>Clears every object, coroutine and scene, as a fresh start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			QuitRequested = false;
			SceneManagement.SceneManager.ResetScenes();
			Resetting?.Invoke();
		}

		/// <summary>Runs one frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			Time.time += Time.deltaTime;
			Time.frameCount++;

			SceneManagement.SceneManager.ProcessPendingLoads();
			RunPendingStarts();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) CallMessage(mb, "Update");
			FrameTick?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
			RunCoroutines(false);
			RunInvokes();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) CallMessage(mb, "LateUpdate");
			RunCoroutines(true);
			ProcessDestroys();
		}

		/// <summary>Runs frames of dt seconds until seconds of game time have passed.</summary>
		public static void RunFor(float seconds, float dt = 0.02f)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end) Step(dt);
		}

		/// <summary>
		/// Runs frames until the condition holds or the game-time limit passes; sleeps a little
		/// each frame so that sockets and downloads on other threads can answer.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f, float dt = 0.02f)
		{
			float end = Time.unscaledTime + timeoutSeconds;
			while (!condition())
			{
				if (Time.unscaledTime >= end) return false;
				Step(dt);
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		private static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed) yield return mb;
			}
		}

		private static void RunPendingStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = Behaviours().Where(mb => !mb.started && mb.awoken && mb.isActiveAndEnabled).ToList();
				if (pending.Count == 0) return;
				foreach (MonoBehaviour mb in pending)
				{
					if (mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					object result = CallMessage(mb, "Start");
					if (result is IEnumerator routine) StartCoroutine(mb, routine, null);
				}
			}
		}

		// ---- messages ----

		public static MethodInfo FindMethod(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				if (m != null) return m;
			}
			return null;
		}

		private static MethodInfo MessageMethod(Type type, string name)
		{
			if (!messageCache.TryGetValue((type, name), out MethodInfo m))
			{
				m = FindMethod(type, name);
				if (m != null && m.GetParameters().Length > 1) m = null;
				messageCache[(type, name)] = m;
			}
			return m;
		}

		internal static object CallMessage(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = MessageMethod(mb.GetType(), name);
			if (m == null) return null;
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
				return null;
			}
		}

		/// <summary>Sends a message with an argument to every behaviour that has it, e.g. OnApplicationPause.</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in Behaviours().ToList())
				if (mb.awoken) CallMessage(mb, message, arg);
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) CallMessage(mb, name, value);
		}

		internal static void SendEnableMessage(MonoBehaviour mb, bool enabled)
		{
			CallMessage(mb, enabled ? "OnEnable" : "OnDisable");
		}

		// ---- components and activation ----

		internal static Component AddComponent(GameObject go, Type type, bool fillPlaceholders)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = go;
			go.components.Add(c);
			if (fillPlaceholders) FillPlaceholders(c);
			if (c is MonoBehaviour mb && go.activeInHierarchy) Awaken(mb);
			return c;
		}

		/// <summary>Adds a component as the scene or prefab would have held it: its references get blank placeholders.</summary>
		public static T AddSceneComponent<T>(GameObject go) where T : Component => (T)AddComponent(go, typeof(T), true);
		public static Component AddSceneComponent(GameObject go, Type type) => AddComponent(go, type, true);
		/// <summary>
		/// The same, for a scene whose lists hold listLength elements where the code keeps arrays of that length,
		/// and whose references named in oneObject are one object (the first made serves the others).
		/// </summary>
		public static Component AddSceneComponent(GameObject go, Type type, int listLength, params string[] oneObject)
		{
			int usual = placeholderArrayLength;
			placeholderArrayLength = listLength;
			Engine.oneObject = oneObject;
			try { return AddComponent(go, type, true); }
			finally { placeholderArrayLength = usual; Engine.oneObject = new string[0]; oneObjectMade = null; }
		}

		private static void Awaken(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			CallMessage(mb, "Awake");
			if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) CallMessage(mb, "OnEnable");
		}

		internal static void HierarchyActivationChanged(GameObject root, bool active)
		{
			var affected = new List<GameObject>();
			Collect(root, affected);
			foreach (GameObject go in affected)
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
					if (active)
					{
						if (!mb.awoken) Awaken(mb);
						else if (mb.enabled) CallMessage(mb, "OnEnable");
					}
					else
					{
						if (mb.awoken && mb.enabled) CallMessage(mb, "OnDisable");
						StopCoroutines(mb, x => true);
					}
				}
		}

		private static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.transform.children.ToArray())
				if (c.gameObject.activeSelf) Collect(c.gameObject, into);
		}

		// ---- placeholders ----

		private static readonly Assembly engineAssembly = typeof(Engine).Assembly;

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
				}
		}

		private static void FillPlaceholders(Component c)
		{
			Type type = c.GetType();
			if (type.Assembly == engineAssembly || placeholderDepth > 3) return;
			placeholderDepth++;
			try
			{
				foreach (FieldInfo f in SerializedFields(type))
				{
					// Fields hidden from the inspector, and fields of a base class that other
					// scripts derive from, are set by the code at run time, not in the scene.
					if (f.IsDefined(typeof(HideInInspector), false) || IsBaseOfOthers(f.FieldType)) continue;
					// A list the script declares with its length (new T[n]) holds that many elements.
					if (f.GetValue(c) is Array slots && typeof(Object).IsAssignableFrom(slots.GetType().GetElementType()))
						for (int i = 0; i < slots.Length; i++)
							if (slots.GetValue(i) == null) slots.SetValue(Placeholder(slots.GetType().GetElementType(), f.Name, c.transform), i);
					if (f.GetValue(c) != null) continue;
					object value = Held(c, f.FieldType) ?? Placeholder(f.FieldType, f.Name, c.transform);
					if (value != null) f.SetValue(c, value);
				}
			}
			finally { placeholderDepth--; }
		}

		// A script of the game's own that the object or one of its parents already holds: a prefab's
		// reference to it points there (a seat's parts refer to the seat's script).
		private static Component Held(Component c, Type t)
		{
			if (!typeof(Component).IsAssignableFrom(t) || t.Assembly == engineAssembly) return null;
			for (Transform p = c.transform; p != null; p = p.parent)
				foreach (Component held in p.gameObject.components)
					if (held != c && !held.destroyed && t.IsInstanceOfType(held)) return held;
			return null;
		}

		private static readonly Dictionary<Type, bool> baseTypes = new Dictionary<Type, bool>();

		private static bool IsBaseOfOthers(Type t)
		{
			if (!typeof(Component).IsAssignableFrom(t) || t.Assembly == engineAssembly) return false;
			if (!baseTypes.TryGetValue(t, out bool isBase))
				baseTypes[t] = isBase = t.Assembly.GetTypes().Any(x => x.BaseType == t);
			return isBase;
		}

		private static object Placeholder(Type t, string name, Transform owner)
		{
			if (t == typeof(string)) return "";
			if (t == typeof(GameObject)) return NewPlaceholder(name, owner);
			if (typeof(Transform).IsAssignableFrom(t)) return NewPlaceholder(name, owner).transform;
			if (typeof(Component).IsAssignableFrom(t))
				return t.IsAbstract ? null : AddComponent(NewPlaceholder(name, owner), t, true);
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(1, 1) { name = name };
				if (t == typeof(TextAsset)) return new TextAsset(new byte[0]) { name = name };
				if (t.IsAbstract) return null;
				var asset = (Object)Activator.CreateInstance(t, true);
				asset.name = name;
				return asset;
			}
			if (t.IsArray)
			{
				// The scene's list of elements: its length is not known here, so it holds as many as
				// the longest list the game uses (a hand of 13 cards), or the scene's own length.
				Type element = t.GetElementType();
				bool objects = typeof(Object).IsAssignableFrom(element);
				Array array = Array.CreateInstance(element, objects ? placeholderArrayLength : 0);
				for (int i = 0; i < array.Length; i++) array.SetValue(Placeholder(element, name, owner), i);
				return array;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t);
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t))
				return Activator.CreateInstance(t);
			return null;
		}

		/// <summary>A prefab from an asset bundle: a blank object that holds whatever component is asked of it.</summary>
		public static GameObject NewPrefab(string name) => new GameObject(name, true);

		// Each placeholder stands inside a holder of its own, as a scene's element stands inside its
		// panel, so that code reaching for the element's parent moves only that panel.
		private static GameObject NewPlaceholder(string name, Transform owner)
		{
			if (oneObjectMade != null && oneObject.Contains(name)) return oneObjectMade;
			var holder = new GameObject(name, true) { holder = true };
			holder.transform.SetParent(owner, false);
			var go = new GameObject(name, true);
			go.transform.SetParent(holder.transform, false);
			if (oneObject.Contains(name)) oneObjectMade = go;
			return go;
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay) =>
			pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

		private static void ProcessDestroys()
		{
			if (pendingDestroy.Count == 0) return;
			var due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
			foreach (var p in due) pendingDestroy.Remove(p);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				foreach (GameObject g in go.transform.SelfAndDescendants(true)) all.Add(g);
				bool active = go.activeInHierarchy;
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken)
						{
							if (active && g.activeInHierarchy && mb.enabled) CallMessage(mb, "OnDisable");
							CallMessage(mb, "OnDestroy");
						}
				if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					foreach (Component c in g.components) { c.destroyed = true; if (c is MonoBehaviour m) Forget(m); }
				}
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Transform) { DestroyNow(((Transform)obj).gameObject); }
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb && mb.awoken)
				{
					if (mb.isActiveAndEnabled) CallMessage(mb, "OnDisable");
					CallMessage(mb, "OnDestroy");
					Forget(mb);
				}
				comp.gameObject?.components.Remove(comp);
				comp.destroyed = true;
			}
			else obj.destroyed = true;
		}

		private static void Forget(MonoBehaviour mb)
		{
			StopCoroutines(mb, c => true);
			invokes.RemoveAll(i => i.Owner == mb);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { Routine = routine, Owner = owner, MethodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.Owner == owner && which(c)).ToList())
			{
				c.Done = true;
				coroutines.Remove(c);
			}
		}

		// Resumes the routine until its next yield, and records what it waits on.
		private static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.Routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e, co.Owner);
				more = false;
			}
			if (!more || co.Done)
			{
				co.Done = true;
				coroutines.Remove(co);
				return;
			}
			object y = co.Routine.Current;
			co.Waiting = y;
			co.ResumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) co.ResumeTime = Time.time + w.seconds;
			else if (y is IEnumerator nested && !(y is CustomYieldInstruction))
				co.Waiting = StartCoroutine(co.Owner, nested, null) ?? new Coroutine { Done = true };
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.Waiting;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			switch (y)
			{
				case null: return Time.frameCount >= co.ResumeFrame;
				case WaitForSeconds _: return Time.time >= co.ResumeTime;
				case Coroutine c: return c.Done;
				case CustomYieldInstruction ci: return !ci.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return Time.frameCount >= co.ResumeFrame;
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.Done) continue;
				if (co.Owner == null || !co.Owner.gameObject.activeInHierarchy)
				{
					co.Done = true;
					coroutines.Remove(co);
					continue;
				}
				bool ready;
				try { ready = Ready(co, endOfFrame); }
				catch (Exception e) { Debug.LogException(e, co.Owner); co.Done = true; coroutines.Remove(co); continue; }
				if (ready) Advance(co);
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
			invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });

		internal static void CancelInvokes(MonoBehaviour owner, string method) =>
			invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));

		internal static bool IsInvoking(MonoBehaviour owner, string method) =>
			invokes.Any(i => i.Owner == owner && (method == null || i.Method == method));

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.Where(i => i.Due <= Time.time).ToList())
			{
				if (!invokes.Contains(e)) continue;
				if (e.Repeat > 0) e.Due = Time.time + e.Repeat; else invokes.Remove(e);
				if (e.Owner.destroyed) { invokes.Remove(e); continue; }
				MethodInfo m = FindMethod(e.Owner.GetType(), e.Method);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called."); continue; }
				try { m.Invoke(e.Owner, null); }
				catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, e.Owner); }
			}
		}
	}
}
