// Stand-in for the Unity engine (not rebuilt): UnityEngine.Object, GameObject, Component and the
// object tree, with the engine's bookkeeping (activation, messages, destruction, cloning, and
// blank placeholders for the references a scene or prefab would have held).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
	[AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float h = 8) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { }

	public class Object
	{
		private static int nextId;
		private readonly int instanceId = ++nextId;
		internal bool destroyed;
		private string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() => instanceId;
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => instanceId;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { if (!(obj is null)) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.scene = SceneManagement.SceneManager.DontDestroyScene;
		}

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T clone = Instantiate(original, null, false);
			GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
			if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
			return clone;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T clone = Instantiate(original, parent, false);
			GameObject go = clone as GameObject ?? (clone as Component)?.gameObject;
			if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
			return clone;
		}
		/// <summary>
		/// instantiateInWorldSpace is never passed on, so it has no effect in this stub; in Unity,
		/// true keeps the clone's world position under the new parent, and false places it relative
		/// to that parent. An object that is neither a GameObject nor a Component comes back as the
		/// same instance, where Unity returns a copy.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
				return (T)(Object)Cloner.Clone(go, parent);
			if (original is Component c)
			{
				GameObject copy = Cloner.Clone(c.gameObject, parent);
				int index = c.gameObject.components.IndexOf(c);
				return (T)(Object)copy.components[index];
			}
			// Assets (sprites, textures, clips) are shared, not copied.
			return original;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T t) return t;
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		// True for the blank objects standing in for a scene's or prefab's references:
		// GetComponent<T>() on them adds T, since the real object would have held it.
		internal bool placeholder;
		// The panel a placeholder stands in; the device's tree leaves it out.
		internal bool holder;
		internal SceneManagement.Scene sceneRef;
		private string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool placeholder)
		{
			this.name = name;
			this.placeholder = placeholder;
			var t = new RectTransform();
			t.gameObjectRef = this;
			components.Add(t);
			sceneRef = SceneManagement.SceneManager.SceneForNewObject();
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfFlag;
		public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public string tag { get { return tagValue; } set { tagValue = value; } }
		public int layer { get; set; }
		public bool CompareTag(string t) => tagValue == t;
		public SceneManagement.Scene scene
		{
			get { return transform.root.gameObject.sceneRef; }
			internal set { sceneRef = value; }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool before = activeInHierarchy;
			activeSelfFlag = value;
			bool after = activeInHierarchy;
			if (before != after) Engine.HierarchyActivationChanged(this, after);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) => Engine.AddComponent(this, type, placeholder);

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T t) return t;
			if (placeholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsInterface)
				return (T)(object)AddComponent(typeof(T));
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject go in transform.SelfAndDescendants(includeInactive))
				foreach (Component c in go.components)
					if (!c.destroyed && c is T t) return t;
			if (placeholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsInterface)
				return (T)(object)AddComponent(typeof(T));
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (GameObject go in transform.SelfAndDescendants(includeInactive))
				foreach (Component c in go.components)
					if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components)
					if (!c.destroyed && c is T r) return r;
			return default(T);
		}

		/// <summary>
		/// The name is compared whole, so a name containing '/' is not walked as a path as Unity
		/// does. When several active objects share the name, the last one listed by
		/// Engine.AllObjects is the one returned.
		/// </summary>
		public static GameObject Find(string name)
		{
			GameObject found = null;
			foreach (GameObject go in Engine.AllObjects())
				if (go.activeInHierarchy && go.name == name) found = go;
			return found;
		}
		public void SendMessage(string methodName, object value = null) => Engine.SendMessage(this, methodName, value);
	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;
		public GameObject gameObject => gameObjectRef;
		public Transform transform => gameObjectRef?.transform;
		public override string name { get { return gameObjectRef?.name; } set { if (gameObjectRef != null) gameObjectRef.name = value; } }
		public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
		public bool CompareTag(string t) => gameObjectRef.CompareTag(t);
		public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
		public Component GetComponent(Type type) => gameObjectRef.GetComponent(type);
		public Component GetComponent(string type) => gameObjectRef.GetComponent(type);
		public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectRef.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null) => gameObjectRef.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (gameObjectRef != null && gameObjectRef.activeInHierarchy && this is MonoBehaviour mb && mb.awoken)
					Engine.SendEnableMessage(mb, value);
			}
		}
		public bool isActiveAndEnabled => enabledFlag && gameObjectRef != null && gameObjectRef.activeInHierarchy;
	}

	// Blank placeholders for art and other assets the project references but the stand-in has not.
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot argument is ignored and the sprite keeps no pivot, unlike Unity's Sprite,
		/// which stores it.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
	}
	public class Texture : Object { public virtual int width { get; protected set; } public virtual int height { get; protected set; } }
	/// <summary>
	/// Always 0 seconds in this stub; in Unity, length is the clip's duration.
	/// </summary>
	public class AudioClip : Object { public float length => 0f; }
	public class Material : Object { }
	public class Font : Object { }
	public class TextAsset : Object
	{
		private readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public string text => System.Text.Encoding.UTF8.GetString(data);
		public byte[] bytes => data;
	}
	public class AssetBundle : Object { }
}
