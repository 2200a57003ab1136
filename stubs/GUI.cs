// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIUtility, Event, EventType): written for
// this project. OnGUI runs once per event of a frame: a pending click's own Layout and MouseUp, then
// Layout and Repaint. Nothing is drawn: each call of the Repaint pass is recorded so that the start
// can print what the screen shows, and GUI.Button answers true, in the MouseUp pass, to a click made
// inside its rect.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		// What the Repaint pass drew: "Button", "Box" or "Texture", its screen rect (y down) and text.
		public struct Drawn
		{
			public string kind;
			public Rect rect;
			public string text;
			public Texture texture;
		}

		static List<Drawn> s_drawing = new List<Drawn>();
		static readonly Stack<Vector2> s_offsets = new Stack<Vector2>();
		static Vector2 s_offset;
		static Vector2? s_click;
		static Vector2? s_pendingClick;

		public static List<Drawn> LastFrame { get; private set; } = new List<Drawn>();
		public static GUISkin skin { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		// A click at a screen point (y down, as GUI rects are) for the next frame's OnGUI.
		public static void Click(Vector2 guiPoint) { s_pendingClick = guiPoint; }

		// The frame's events, each a pass of OnGUI.
		internal static List<EventType> BeginFrame()
		{
			s_drawing = new List<Drawn>();
			s_click = s_pendingClick;
			s_pendingClick = null;
			List<EventType> events = new List<EventType>();
			if (s_click.HasValue) { events.Add(EventType.Layout); events.Add(EventType.MouseUp); }
			events.Add(EventType.Layout);
			events.Add(EventType.Repaint);
			return events;
		}
		internal static void BeginEvent(EventType type)
		{
			Event.current = new Event(type);
			s_offsets.Clear();
			s_offset = Vector2.zero;
			matrix = Matrix4x4.identity;
		}
		internal static void EndFrame() { LastFrame = s_drawing; s_click = null; }
		internal static void Reset() { LastFrame = new List<Drawn>(); s_drawing = new List<Drawn>(); s_pendingClick = null; s_click = null; }

		static Rect Record(string kind, Rect position, string text, Texture texture)
		{
			Rect r = new Rect(position.x + s_offset.x, position.y + s_offset.y, position.width, position.height);
			Drawn d = new Drawn();
			d.kind = kind; d.rect = r; d.text = text; d.texture = texture;
			if (Event.current.type == EventType.Repaint) s_drawing.Add(d);
			return r;
		}

		public static bool Button(Rect position, string text)
		{
			Rect r = Record("Button", position, text, null);
			if (Event.current.type == EventType.MouseUp && s_click.HasValue && r.Contains(s_click.Value))
			{
				s_click = null;
				return true;
			}
			return false;
		}
		public static void Box(Rect position, string text) { Record("Box", position, text, null); }
		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, null, image); }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { Record("Texture", position, null, image); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			s_offsets.Push(s_offset);
			s_offset = new Vector2(s_offset.x + position.x - scrollPosition.x, s_offset.y + position.y - scrollPosition.y);
			return scrollPosition;
		}
		public static void EndScrollView() { if (s_offsets.Count > 0) s_offset = s_offsets.Pop(); }
	}

	public enum EventType { MouseUp, Repaint, Layout }

	// The event that the current OnGUI call is for.
	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; private set; }
		internal Event(EventType type) { this.type = type; }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Matrix4x4 toPivot = Matrix4x4.TRS(new Vector3(pivotPoint.x, pivotPoint.y, 0), Quaternion.identity, new Vector3(1, 1, 1));
			Matrix4x4 back = Matrix4x4.TRS(new Vector3(-pivotPoint.x, -pivotPoint.y, 0), Quaternion.identity, new Vector3(1, 1, 1));
			GUI.matrix = toPivot * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), new Vector3(1, 1, 1)) * back * GUI.matrix;
		}
	}
}
