// Stand-in for UnityEngine's runtime services (Time, Application, Debug, Screen, Input, KeyCode,
// PlayerPrefs, Resources, TextAsset, WWW): written for this project. Time advances a fixed step a
// frame; Input is what the start or a test presses; PlayerPrefs is kept in a plain file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Unity smooths deltaTime over recent frames; this stub returns the last frame's step
		/// unchanged.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get; private set; }
		internal static void Advance(float step) { deltaTime = step; time += step; }
		internal static void Reset() { deltaTime = 0; time = 0; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static void LoadLevel(string name) { EngineLoop.RequestScene(name); }
		/// <summary>
		/// Unity closes the player here; this stub only logs the call and sets
		/// EngineLoop.QuitRequested.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.QuitRequested = true; }
		// There is no browser here: the address is printed.
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// In a web player Unity runs the script in the page; this stub only logs it.
		/// </summary>
		public static void ExternalEval(string script) { Debug.Log("Application.ExternalEval: " + script); }
	}

	public static class Debug
	{
		// Where Debug.Log lines go; the start prints them.
		public static Action<string> Output = Console.WriteLine;
		public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Output("Error: " + message); }
		public static void LogException(Exception e) { Output("Exception: " + e); }
		/// <summary>
		/// Unity draws the line in the Scene view; this stub draws nothing.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions
		{
			// Unity lists the modes the monitor supports; this stub returns a new array with one
			// 1920x1080 entry on each read.
			get { Resolution r = new Resolution(); r.width = 1920; r.height = 1080; return new Resolution[] { r }; }
		}
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, Return = 13,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		public static Vector3 mousePosition { get; set; }
		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }

		// The start and the tests press keys for the next frame.
		public static void PressKey(KeyCode key) { s_down.Add(key); s_held.Add(key); }
		internal static void EndFrame() { foreach (KeyCode k in s_down) s_held.Remove(k); s_down.Clear(); }
		internal static void Reset() { s_held.Clear(); s_down.Clear(); s_axes.Clear(); mousePosition = Vector3.zero; }
	}

	// Kept in a plain text file, a line a key: type, key and value, tab separated, escaped.
	public static class PlayerPrefs
	{
		static string s_path;
		static Dictionary<string, string> s_values;

		public static string FilePath
		{
			get { return s_path ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Environment.CurrentDirectory, "playerprefs.txt"); }
			set { s_path = value; s_values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return s_values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		/// <summary>
		/// Unity keeps changes in memory until Save or a normal quit; this stub rewrites the whole
		/// file on every Set and on DeleteAll.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}
		static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values) b.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
			File.WriteAllText(FilePath, b.ToString());
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v; int i;
			return Values.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v; float f;
			return Values.TryGetValue(key, out v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
	}

	public class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset(string text) { m_text = text; }
		public string text { get { return m_text; } }
		public override string ToString() { return m_text; }
	}

	public static class Resources
	{
		// The project has no Resources folder: nothing is found.
		public static Object Load(string path) { return null; }
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// Posts a form to a web address in the background; isDone turns true when the answer is in.
	// This machine stands in for the web: the post goes to the server that the setting WWW_SERVER
	// names (address:port, 127.0.0.1:8087 when unset), with the address's own host as its Host.
	public sealed class WWW
	{
		readonly System.Threading.Tasks.Task<string> m_task;
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			List<KeyValuePair<string, string>> fields = form.m_fields;
			string server = Environment.GetEnvironmentVariable("WWW_SERVER") ?? "127.0.0.1:8087";
			m_task = System.Threading.Tasks.Task.Run(() => Post(url, new Uri("http://" + server), fields));
		}
		static string Post(string url, Uri server, List<KeyValuePair<string, string>> fields)
		{
			Uri address = new Uri(url);
			using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
			{
				client.Timeout = TimeSpan.FromSeconds(10);
				System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, new UriBuilder(address) { Host = server.Host, Port = server.Port }.Uri);
				request.Headers.Host = address.Authority;
				request.Content = new System.Net.Http.FormUrlEncodedContent(fields);
				System.Net.Http.HttpResponseMessage answer = client.SendAsync(request).Result;
				return answer.Content.ReadAsStringAsync().Result;
			}
		}
		public string url { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
	}
}
