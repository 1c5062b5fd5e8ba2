// Stand-in for the Unity engine (not rebuilt): the player's platform services with plain values of
// this machine — the log on standard output, PlayerPrefs kept in a file, Resources read from the
// files shipped beside the program, and inert devices (camera, audio, vibration, Android bridge).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		private static readonly object gate = new object();
		/// <summary>Every line logged, for whoever drives the player (the start prints them; tests read them).</summary>
		public static event Action<string> Logged;
		public static bool developerConsoleVisible { get; set; }
		/// <summary>
		/// Always true in this stub; in Unity it is true only in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild => true;

		private static void Write(string kind, object message)
		{
			string line = kind + (message == null ? "Null" : message.ToString());
			lock (gate) Console.WriteLine(line);
			Logged?.Invoke(line);
		}
		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
		public static void LogException(Exception exception) => Write("Exception: ", exception);
		public static void LogException(Exception exception, Object context) => Write("Exception: ", exception);
		/// <summary>
		/// These do nothing in this stub; in Unity, DrawLine and DrawRay draw lines for the editor
		/// to show.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }
		public static void DebugBreak() { }
		public static void ClearDeveloperConsole() { }
	}

	/// <summary>Kept in a JSON file: PLAYERPREFS_FILE, or game.prefs.json in the working folder.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> values;
		private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0 ? p : "game.prefs.json";

		private static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, JsonElement>();
					if (File.Exists(FilePath))
						values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
				}
				return values;
			}
		}

		/// <summary>Drops what is held in memory; the next read comes from the file, as after a restart.</summary>
		public static void Reload() => values = null;

		private static void Set(string key, object value) => Values[key] = JsonSerializer.SerializeToElement(value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) =>
			Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void DeleteAll() => Values.Clear();
		/// <summary>
		/// Only this call writes the file; Unity also writes PlayerPrefs to disk when the
		/// application quits.
		/// </summary>
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
	}

	/// <summary>Reads the files shipped under Resources/ beside the program (src/Resources in the tree).</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			// The first file found whose name is the path's last part, with any extension, becomes
			// a TextAsset whatever it holds. So Load<T> gives null here for any T other than
			// TextAsset, where Unity would load the asset as its own type, such as a Texture2D.
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			return null;
		}
		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// Fixed values in this stub, not read from the device or the project's build settings.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static string identifier => "com.game.client";
		public static string bundleIdentifier => identifier;
		public static string version => "1.0";
		public static string productName => "Game";
		public static string dataPath => AppContext.BaseDirectory;
		public static string persistentDataPath => Path.GetDirectoryName(Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0 ? p : "game.prefs.json"));
		public static string temporaryCachePath => Path.GetTempPath();
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = 60;
		public static bool isMobilePlatform => false;
		public static bool isEditor => false;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Only logs the URL; Unity opens it in the system's browser or matching handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("[device] open URL " + url);
		public static void Quit() => Engine.QuitRequested = true;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static string deviceModel => "stand-in";
		public static string deviceName => Environment.MachineName;
	}

	public static class Input
	{
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetMouseButton(int button) => false;
		public static Vector3 mousePosition => Vector3.zero;
		public static bool GetKeyDown(KeyCode key) => false;
	}
	public enum KeyCode { None, Escape = 27 }

	public static class Handheld { public static void Vibrate() { } }

	public class Texture2D : Texture
	{
		private readonly Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[Math.Max(0, width * height)]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear;
		public void Apply() { }
		/// <summary>
		/// Empty arrays in this stub; Unity returns the encoded image bytes.
		/// </summary>
		public byte[] EncodeToJPG() => new byte[0];
		public byte[] EncodeToPNG() => new byte[0];
		public byte[] GetRawTextureData() => new byte[pixels.Length * 4];
		/// <summary>
		/// Nothing is decoded and the size stays as constructed; the call only reports whether any
		/// bytes came in. Unity decodes PNG or JPG data and resizes the texture to fit the image.
		/// </summary>
		public bool LoadImage(byte[] data) => data != null && data.Length > 0;
	}
	public enum TextureFormat { RGBA32 = 4, RGB24 = 3, ARGB32 = 5 }

	public class Camera : Behaviour
	{
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (GameObject go in Engine.AllObjects())
					if (go.activeInHierarchy) list.AddRange(go.GetComponents<Camera>());
				return list.ToArray();
			}
		}
		public static Camera main => allCameras.Length > 0 ? allCameras[0] : null;
		public Vector3 ScreenToWorldPoint(Vector3 p) => p;
		public Vector3 WorldToScreenPoint(Vector3 p) => p;
		public float orthographicSize { get; set; } = 5f;
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public AudioRolloffMode rolloffMode;
		public bool loop, mute;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop or Pause, and no sound or end of clip happens;
		/// PlayOneShot plays nothing.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public struct AnimatorStateInfo
	{
		public float length => 1f;
		public float normalizedTime => 1f;
		public bool IsName(string name) => false;
	}

	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;
		public void Play(string stateName) { }
		public void Play(string stateName, int layer) { }
		public void Play(string stateName, int layer, float normalizedTime) { }
		public void SetTrigger(string name) { }
		public void SetBool(string name, bool value) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo();
	}

	public class Renderer : Component { public bool enabled { get; set; } = true; public int sortingOrder { get; set; } }
	public class Canvas : Behaviour { public bool overrideSorting { get; set; } public int sortingOrder { get; set; } }
	public class CanvasGroup : Behaviour { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }

	// The Android bridge: inert on this machine.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T Call<T>(string method, params object[] args) => default(T);
		public void Call(string method, params object[] args) { }
		public T GetStatic<T>(string field) => default(T);
		public T CallStatic<T>(string method, params object[] args) => default(T);
		public void CallStatic(string method, params object[] args) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
	public class AndroidJavaProxy { public AndroidJavaProxy(string javaInterface) { } }
}
