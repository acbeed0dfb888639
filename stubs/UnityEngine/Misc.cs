// Stands in for the Unity engine (plain stand-in, no rendering): PlayerPrefs (a JSON file), Screen (logs each resolution set),
// Application, Resources (files under Resources.root), TextAsset, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	/// <summary>
	/// Starts as a local network and changes only when assigned, whereas Unity reports the device's
	/// actual connection.
	/// </summary>
	public static class PlayerPrefs {
		public static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";
		static Dictionary<string, string> data;
		static string loadedPath;

		static Dictionary<string, string> Data {
			get {
				if (data == null || loadedPath != filePath)
					data = File.Exists(loadedPath = filePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath)) : new Dictionary<string, string>();
				return data;
			}
		}
		public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) {
			Data[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
			// Writes the whole dictionary to the file on every SetString, whereas Unity keeps
			// changes in memory until PlayerPrefs.Save is called or the application quits.
			File.WriteAllText(filePath, JsonSerializer.Serialize(Data));
		}
		internal static void Forget() => data = null;
	}

	public struct Resolution {
		public int width, height;
	}

	public static class Screen {
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen = true;
		public static void SetResolution(int w, int h, bool full) {
			width = w;
			height = h;
			fullScreen = full;
			Debug.Log("[screen] " + w + "x" + h + " full screen " + (full ? "on" : "off"));
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public class TextAsset : Object {
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Call(so, "Awake");
			Engine.Call(so, "OnEnable");
			return so;
		}
	}

	public static class Resources {
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		// A TextAsset from Resources/<path>.<extension>; a ScriptableObject filled from that file's JSON.
		public static Object Load(string path, Type type) {
			var dir = Path.GetDirectoryName(Path.Combine(root, path));
			var files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
			if (files.Length == 0) return null;
			Array.Sort(files);
			var text = File.ReadAllText(files[0]);
			Object o = null;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) {
				o = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(text, o);
			} else if (type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(text);
			if (o != null) o.name = Path.GetFileName(path);
			return o;
		}
	}
}
