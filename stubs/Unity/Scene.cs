// Stand-in for the Unity engine (not rebuilt): scenes. Scenes are not written: the start registers
// a table of scene names, each with the code that builds it (the view script it holds), and
// loading a scene runs that code at the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal SceneRecord record;
		public string name => record?.Name;
		public bool isLoaded => record != null && record.Loaded;
		public bool IsValid() => record != null;
		public int buildIndex => record == null ? -1 : record.Index;
		public GameObject[] GetRootGameObjects()
		{
			SceneRecord r = record;
			return UnityEngine.Engine.AllObjects().Where(g => r != null && g.transform.parent == null && g.sceneRef.record == r).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) => a.record == b.record;
		public static bool operator !=(Scene a, Scene b) => a.record != b.record;
		public override bool Equals(object o) => o is Scene s && s.record == record;
		public override int GetHashCode() => record == null ? 0 : record.GetHashCode();
	}

	internal class SceneRecord
	{
		public string Name;
		public int Index;
		public bool Loaded;
	}

	public static class SceneManager
	{
		private static readonly Dictionary<string, Action> table = new Dictionary<string, Action>();
		private static readonly List<string> order = new List<string>();
		private static readonly List<SceneRecord> loaded = new List<SceneRecord>();
		private static readonly List<KeyValuePair<SceneRecord, AsyncOperation>> pending = new List<KeyValuePair<SceneRecord, AsyncOperation>>();
		private static SceneRecord active, building;
		private static SceneRecord dontDestroy = new SceneRecord { Name = "DontDestroyOnLoad", Index = -1, Loaded = true };

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static Scene DontDestroyScene => new Scene { record = dontDestroy };
		public static int sceneCount => loaded.Count;

		/// <summary>The scene table, as the build settings would hold it: what a scene of that name contains.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!table.ContainsKey(name)) order.Add(name);
			table[name] = build;
		}

		/// <summary>Opens the first scene at once, as the player does at launch.</summary>
		public static Scene CreateScene(string name)
		{
			var rec = new SceneRecord { Name = name, Index = order.IndexOf(name), Loaded = true };
			loaded.Add(rec);
			if (active == null) active = rec;
			return new Scene { record = rec };
		}

		internal static void ResetScenes()
		{
			loaded.Clear();
			pending.Clear();
			active = building = null;
			dontDestroy = new SceneRecord { Name = "DontDestroyOnLoad", Index = -1, Loaded = true };
		}

		internal static Scene SceneForNewObject()
		{
			if (building != null) return new Scene { record = building };
			if (active == null) CreateScene("boot");
			return new Scene { record = active };
		}

		public static Scene GetActiveScene() => new Scene { record = active };
		public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded) return false; active = scene.record; return true; }
		public static Scene GetSceneByName(string name) => new Scene { record = loaded.LastOrDefault(r => r.Name == name) };
		public static Scene GetSceneAt(int index) => new Scene { record = loaded[index] };

		public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
		public static void LoadScene(string name, LoadSceneMode mode) => LoadSceneAsync(name, mode);
		public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
		{
			if (!table.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation();
			var rec = new SceneRecord { Name = name, Index = order.IndexOf(name) };
			if (mode == LoadSceneMode.Single)
				pending.Add(new KeyValuePair<SceneRecord, AsyncOperation>(null, null));
			pending.Add(new KeyValuePair<SceneRecord, AsyncOperation>(rec, op));
			return op;
		}

		// Called by the frame loop: the scenes asked for in the last frame are built now.
		internal static void ProcessPendingLoads()
		{
			while (pending.Count > 0)
			{
				var p = pending[0];
				pending.RemoveAt(0);
				if (p.Key == null)
				{
					foreach (SceneRecord r in loaded.ToList()) Unload(r);
					continue;
				}
				SceneRecord rec = p.Key;
				loaded.Add(rec);
				SceneRecord previous = building;
				building = rec;
				try { table[rec.Name](); }
				catch (Exception e) { Debug.LogException(e); }
				finally { building = previous; }
				rec.Loaded = true;
				if (active == null) active = rec;
				// The mode passed is always Additive in this stub, even for a Single load; Unity
				// passes the mode the load was asked with.
				sceneLoaded?.Invoke(new Scene { record = rec }, LoadSceneMode.Additive);
				p.Value.Complete();
			}
		}

		[Obsolete("Use UnloadSceneAsync")]
		public static bool UnloadScene(string name)
		{
			SceneRecord rec = loaded.LastOrDefault(r => r.Name == name);
			if (rec == null) return false;
			Unload(rec);
			return true;
		}
		[Obsolete("Use UnloadSceneAsync")]
		public static bool UnloadScene(Scene scene) => scene.isLoaded && UnloadScene(scene.name);

		public static AsyncOperation UnloadSceneAsync(string name)
		{
			SceneRecord rec = loaded.LastOrDefault(r => r.Name == name);
			if (rec == null) return null;
			// The scene is unloaded at once and the returned operation is already complete; in
			// Unity, the unload runs over later frames.
			Unload(rec);
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.isLoaded ? UnloadSceneAsync(scene.name) : null;

		private static void Unload(SceneRecord rec)
		{
			loaded.Remove(rec);
			rec.Loaded = false;
			foreach (GameObject go in UnityEngine.Engine.AllObjects())
				if (go.transform.parent == null && go.sceneRef.record == rec)
					UnityEngine.Engine.DestroyNow(go);
			if (active == rec) active = loaded.FirstOrDefault();
		}
	}
}
