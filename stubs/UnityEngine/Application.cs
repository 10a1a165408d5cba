// Stand-in for Unity's Application, Time, Screen, Debug, PlayerPrefs, Resources and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { Android }
	public enum SystemLanguage { English, Spanish }

	public static class Application
	{
		public static int targetFrameRate;
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always Android, unlike Unity, which reports the platform the game runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage = SystemLanguage.Spanish;
		public static string persistentDataPath { get { return Engine.DataPath; } }
		public static string version = "1.51";
		public static int loadedLevel { get { return Engine.LoadedLevel; } }
		public static void LoadLevel(int index) { Engine.LoadLevel(index); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.LoadLevel(index); }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); Engine.Quit(); }
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = Engine.FrameTime;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// Follows time, the scaled game clock, whereas Unity's real time runs on regardless of
		/// timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen
	{
		public static int width = 1536, height = 2048;
		public static float dpi = 320f;
		public static bool fullScreen;
		public static int sleepTimeout;
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		/// <summary>
		/// Warnings and errors are logged as plain messages with no level; the context object is
		/// ignored.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogWarning(object message, Object context) { Log(message); }
		public static void LogError(object message) { Log(message); }
		public static void LogError(object message, Object context) { Log(message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string File { get { return Path.Combine(Engine.DataPath, "playerprefs.json"); } }
		internal static void Load()
		{
			prefs = System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) : new Dictionary<string, object>();
		}
		public static void Save() { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs)); }
		/// <summary>
		/// Every set writes the file at once, whereas Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		static void Set(string key, object value) { prefs[key] = value; Save(); }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (prefs.Remove(key)) Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}

	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (loaded.TryGetValue(key, out o)) return o;
			string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
				? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
			o = FromFile(file, type, Path.GetFileName(path));
			return loaded[key] = o;
		}
		static Object FromFile(string file, Type type, string name)
		{
			bool image = file != null && (file.EndsWith(".png") || file.EndsWith(".jpg"));
			if (typeof(TextAsset).IsAssignableFrom(type) || (type == typeof(Object) && file != null && !image))
				return file == null ? null : new TextAsset(System.IO.File.ReadAllBytes(file)) { name = name };
			// A missing file asked for as Object, Texture or Sprite gives a blank 2x2 texture or
			// sprite here, where Unity gives null; so does a non-image file asked for as Texture
			// or Sprite.
			if (typeof(Texture).IsAssignableFrom(type) || typeof(Sprite).IsAssignableFrom(type) || type == typeof(Object))
			{
				Texture2D tex = new Texture2D(2, 2) { name = name };
				if (image) tex.LoadImage(System.IO.File.ReadAllBytes(file));
				if (typeof(Sprite).IsAssignableFrom(type)) return new Sprite { texture = tex, name = name };
				return tex;
			}
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		static Object[] LoadAll(string path, Type type)
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new Object[0];
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), type)).Where(o => o != null).ToArray();
		}
		/// <summary>
		/// Frees nothing: every loaded asset stays in the cache.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
}

namespace UnityEngine.UI { class Namespace { } }
namespace UnityEngine.SceneManagement { class Namespace { } }
