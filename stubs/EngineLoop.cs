// Stand-in for the Unity player loop: written for this project. It keeps the scene's objects, loads
// the scenes that the start registers, and runs frames (Start, physics, Update, coroutines,
// LateUpdate, OnGUI once per GUI event, then the destroys and the scene switch of that frame).
// Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// Game time that one frame advances.
		public static float Step = 1f / 30f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_toDestroy = new List<Object>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static List<MonoBehaviour> s_loadingQueue;
		static string s_pendingScene;

		internal static bool CreatingAssets;
		// Counts the changes that can move a collider or add one (transforms, new objects and
		// components), so the physics keeps its lookups while nothing changes.
		internal static int Changes;
		public static string CurrentScene { get; private set; }
		public static bool QuitRequested { get; internal set; }

		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }

		// Makes an object that is an asset (a prefab, a material holder): it is not in the scene and gets no messages.
		public static GameObject Prefab(string name, params Type[] components)
		{
			bool was = CreatingAssets;
			CreatingAssets = true;
			try { return new GameObject(name, components); }
			finally { CreatingAssets = was; }
		}

		public static GameObject Placeholder(string name)
		{
			GameObject go = new GameObject(name);
			go.m_placeholder = true;
			return go;
		}
		public static GameObject PlaceholderPrefab(string name)
		{
			GameObject go = Prefab(name);
			go.m_placeholder = true;
			return go;
		}

		// Forgets every object and scene: a new run of the program.
		public static void Reset()
		{
			foreach (GameObject go in s_objects)
			{
				go.m_destroyed = true;
				foreach (Component c in go.m_components) c.m_destroyed = true;
			}
			s_objects.Clear(); s_behaviours.Clear(); s_toDestroy.Clear(); s_scenes.Clear();
			s_loadingQueue = null; s_pendingScene = null; CurrentScene = null; QuitRequested = false;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Physics.Reset();
			Screen.SetResolution(1024, 768, false);
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (!s_scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
			foreach (GameObject go in SceneObjects())
				if (go.transform.m_parent == null && !go.m_keepOnLoad) DestroyNow(go);
			CurrentScene = name;
			s_loadingQueue = new List<MonoBehaviour>();
			try { build(); }
			finally
			{
				List<MonoBehaviour> queue = s_loadingQueue;
				s_loadingQueue = null;
				foreach (MonoBehaviour b in queue) Wake(b);
			}
		}
		internal static void RequestScene(string name) { s_pendingScene = name; }

		internal static void Register(GameObject go) { if (!go.m_asset) s_objects.Add(go); Changes++; }

		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_objects) if (!go.m_destroyed) list.Add(go);
			return list;
		}

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || c.gameObject.m_asset) return;
			s_behaviours.Add(b);
			if (s_loadingQueue != null) s_loadingQueue.Add(b);
			else if (c.gameObject.activeInHierarchy) Wake(b);
		}

		internal static void AddedByClone(MonoBehaviour b) { s_behaviours.Add(b); }

		static void Wake(MonoBehaviour b)
		{
			if (b.m_destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.m_awoken) { b.m_awoken = true; b.Send("Awake"); }
			if (b.enabled && !b.m_destroyed && b.gameObject.activeInHierarchy) b.Send("OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Collect(go, list);
			foreach (MonoBehaviour b in list)
			{
				if (nowActive) Wake(b);
				else if (b.enabled && b.m_awoken) b.Send("OnDisable");
			}
		}

		static void Collect(GameObject go, List<MonoBehaviour> list)
		{
			if (go != go.transform.root.gameObject && !go.m_activeSelf) return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed) list.Add((MonoBehaviour)c);
			foreach (Transform child in go.transform.m_children.ToArray())
				if (child.gameObject.m_activeSelf) Collect(child.gameObject, list);
		}

		// Awakes the scripts of a hierarchy made by Instantiate.
		internal static void Instantiated(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Collect(root, list);
			foreach (MonoBehaviour b in list)
			{
				if (s_loadingQueue != null) s_loadingQueue.Add(b);
				else Wake(b);
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null && obj is Transform) go = ((Transform)obj).gameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.m_destroyed = true;
				go.transform.m_destroyed = true;
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				s_objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null && b.m_awoken)
				{
					if (b.enabled && b.gameObject.activeInHierarchy) b.Send("OnDisable");
					b.Send("OnDestroy");
				}
				comp.m_destroyed = true;
				comp.gameObject.m_components.Remove(comp);
				if (b != null) s_behaviours.Remove(b);
				return;
			}
			obj.m_destroyed = true;
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in s_behaviours)
				if (IsRunning(b)) list.Add(b);
			return list;
		}
		static bool IsRunning(MonoBehaviour b) { return !b.m_destroyed && b.m_awoken && b.enabled && b.gameObject.activeInHierarchy; }

		public static void Frame()
		{
			Time.Advance(Step);
			foreach (MonoBehaviour b in Running())
				if (!b.m_started && IsRunning(b)) { b.m_started = true; b.Send("Start"); }
			// Physics runs once a frame here, over the whole Step, and no script gets FixedUpdate.
			// Unity instead sends FixedUpdate and steps physics at its fixed timestep as many
			// times as the frame's time needs, which can be zero or several.
			Physics.Step(Step);
			List<MonoBehaviour> running = Running();
			foreach (MonoBehaviour b in running) if (b.m_started && IsRunning(b)) b.Send("Update");
			foreach (MonoBehaviour b in running) if (IsRunning(b)) RunCoroutines(b);
			foreach (MonoBehaviour b in running) if (b.m_started && IsRunning(b)) b.Send("LateUpdate");
			foreach (EventType type in GUI.BeginFrame())
			{
				GUI.BeginEvent(type);
				foreach (MonoBehaviour b in Running()) if (b.m_started && IsRunning(b)) b.Send("OnGUI");
			}
			GUI.EndFrame();
			Input.EndFrame();
			while (s_toDestroy.Count > 0)
			{
				Object o = s_toDestroy[0];
				s_toDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				LoadScene(scene);
			}
		}

		public static void Frames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }
		public static void Seconds(float seconds) { Frames(Mathf.CeilToInt(seconds / Step - 0.001f)); }

		static void RunCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine c in b.m_coroutines.ToArray())
			{
				object wait = c.m_routine.Current;
				// Only a WWW that is not done holds a coroutine back here. Any other yielded
				// value, including a WaitForSeconds or a nested coroutine, resumes it on the next
				// frame, unlike Unity, which waits out the time or the inner coroutine.
				if (wait is WWW && !((WWW)wait).isDone) continue;
				bool more;
				try { more = c.m_routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (!more) b.m_coroutines.Remove(c);
			}
		}
	}

	// Copies a hierarchy with its components, as Instantiate does: serialized fields are copied and
	// references into the copied hierarchy point at the copies.
	static class Cloner
	{
		public static GameObject Clone(GameObject original)
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Copy(original, null, map);
			copy.name = original.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			EngineLoop.Instantiated(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			bool was = EngineLoop.CreatingAssets;
			EngineLoop.CreatingAssets = false;
			GameObject go = new GameObject(original.name);
			EngineLoop.CreatingAssets = was;
			go.tag = original.tag; go.layer = original.layer;
			go.m_activeSelf = original.m_activeSelf; go.m_placeholder = original.m_placeholder;
			map[original] = go;
			map[original.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			foreach (Component c in original.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(go);
				go.m_components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in original.transform.m_children) Copy(child.gameObject, t, map);
			foreach (Component nc in go.m_components) if (nc is MonoBehaviour) EngineLoop.AddedByClone((MonoBehaviour)nc);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			bool script = from is MonoBehaviour;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.GetCustomAttribute(typeof(NonSerializedAttribute)) != null) continue;
					// Private fields of a script are never copied here, even with SerializeField.
					// The check below also skips fields whose type is a plain class, or a struct
					// outside UnityEngine. Unity's Instantiate copies such fields when they are
					// serializable.
					if (script && !f.IsPublic) continue;
					object value = f.GetValue(from);
					if (script && !Serializable(f.FieldType)) continue;
					f.SetValue(to, Remap(value, map));
				}
			}
			if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType && t.Namespace == "UnityEngine";
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in list) copy.Add(Remap(o, map));
				return copy;
			}
			return value;
		}
	}
}
