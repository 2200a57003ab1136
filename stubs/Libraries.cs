// Stand-ins for the outside libraries that src/ calls, written for this project from their callers:
// Vectrosity (VectorLine keeps its points and a scene object; nothing is drawn), FingerGestures (the
// finger and pinch events), NGUI (NGUITools.AddChild/Destroy), the in-app purchase SDK (SmartIAP, a
// billing stand-in that answers unpaid), and the namespaces that src names by `using` only.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous = 0 }

	public class VectorLine
	{
		public string name;
		public Vector3[] points3;
		public Material material;
		public bool active { get; set; } = true;
		// As in Vectrosity, a line is a scene object of its name (its mesh), until VectorLine.Destroy.
		GameObject m_object;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			this.name = name; points3 = points; this.material = material;
			m_object = new GameObject(name);
		}

		// Fills the points with a circle of segments (pairs of points for the line's segments) around origin,
		// in the plane whose normal is up.
		public void MakeCircle(Vector3 origin, Vector3 up, float radius)
		{
			Quaternion turn = Quaternion.FromToRotation(Vector3.up, up.normalized);
			int segments = points3.Length / 2;
			for (int i = 0; i < segments; i++)
			{
				points3[i * 2] = origin + turn * Point(i, segments, radius);
				points3[i * 2 + 1] = origin + turn * Point(i + 1, segments, radius);
			}
		}
		static Vector3 Point(int i, int segments, float radius)
		{
			float a = 2f * Mathf.PI * i / segments;
			return new Vector3(Mathf.Cos(a) * radius, 0, Mathf.Sin(a) * radius);
		}

		public void Draw3D() { }
		public void Draw3DAuto() { }

		public static void Destroy(ref VectorLine line) { if (line != null) Object.Destroy(line.m_object); line = null; }
	}
}

public class FingerEvent
{
	public Vector2 Position { get; set; }
}
public class FingerDownEvent : FingerEvent { }
public class FingerMotionEvent : FingerEvent { }
public class FingerUpEvent : FingerEvent { }

public enum ContinuousGesturePhase { Started = 1, Updated = 2 }

public class ContinuousGesture
{
	public ContinuousGesturePhase Phase { get; set; }
}

public class PinchGesture : ContinuousGesture
{
	public float Delta { get; set; }
	public float Gap { get; set; }
}

// The gesture library: the start hands it the player's finger, and it sends the messages to every
// active script of the scene that has them. Positions are screen pixels from the bottom left.
public static class FingerGestures
{
	public static void Down(Vector2 position) { Send("OnFingerDown", new FingerDownEvent { Position = position }); }
	public static void Move(Vector2 position) { Send("OnFingerMove", new FingerMotionEvent { Position = position }); }
	public static void Up(Vector2 position) { Send("OnFingerUp", new FingerUpEvent { Position = position }); }

	static void Send(string message, object gesture)
	{
		foreach (GameObject go in EngineLoop.SceneObjects())
		{
			if (!go.activeInHierarchy) continue;
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
				if (script.enabled && script.m_awoken) script.Send(message, gesture);
		}
	}
}

public static class NGUITools
{
	// A copy of prefab as a child of parent, at the parent's place and on its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate<GameObject>(prefab);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = new Vector3(1, 1, 1);
			go.layer = parent.layer;
		}
		return go;
	}

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.SetParent(null, true);
		Object.Destroy(obj);
	}
}

// The purchase SDK: no store is reached, every purchase answers unpaid.
public class SmartIAP
{
	static readonly SmartIAP s_instance = new SmartIAP();
	public readonly List<string> Requests = new List<string>();

	public static SmartIAP Instance() { return s_instance; }

	public bool Purchase(string productId)
	{
		Requests.Add(productId);
		Debug.Log("SmartIAP: purchase of " + productId + " not paid");
		return false;
	}
}

// A namespace is seen from another assembly only through a type in it: each holds one empty marker.
namespace Tacticsoft { static class Namespace { } }
namespace IAPLib { static class Namespace { } }
namespace GameSocial { static class Namespace { } }
namespace GameChallenge { static class Namespace { } }
