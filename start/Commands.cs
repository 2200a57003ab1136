using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The player's input lines. Screen points are pixels from the top left corner, as the screen print
// gives them:
//   press PATH            taps the UI button at that object path (e.g. CanvasMain/Content/Button_Play)
//   hold PATH SECONDS     holds a finger on the UI object at that path for that long, then taps it
//   type PATH TEXT        types the text into the input field at that path
//   activate PATH         switches on the object at that path, as the editor does (SetActive(true))
//   touch X Y             taps the screen there (IMGUI buttons, and the finger on the board)
//   drag X1 Y1 X2 Y2      drags a finger from one point to the other (scroll views follow it)
//   key NAME              presses a key (Escape, Space, UpArrow...)
//   wait SECONDS          lets that much game time go by
//   show                  prints what the screen shows now
//   where I J             prints where the centre of board cell I,J shows on the screen
//   quit                  ends the program
public static class Commands
{
	public static string Run(string line)
	{
		string[] w = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		try
		{
			switch (w[0].ToLowerInvariant())
			{
				case "press": return Press(line.Trim().Substring(5).Trim());
				case "hold": return Hold(w[1], F(w[2]));
				case "type": return Type(w[1], line.Trim().Substring(line.Trim().IndexOf(w[1]) + w[1].Length).Trim());
				case "activate": return Activate(line.Trim().Substring(8).Trim());
				case "touch": Touch(F(w[1]), F(w[2])); return "";
				case "drag": Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); return "";
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					EngineLoop.Frames(1);
					return "";
				case "wait": EngineLoop.Seconds(F(w[1])); return "";
				case "show": return ScreenPrint.Describe();
				case "where": return ScreenPrint.Where(F(w[1]), F(w[2])) + "\n";
				case "quit": Application.Quit(); return "";
				default: return "Unknown command: " + w[0] + " (press, hold, type, activate, touch, drag, key, wait, show, where, quit)\n";
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			return "Bad input line: " + line + "\n";
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static string Press(string path)
	{
		GameObject go = Existing(path);
		Button button = go == null ? null : go.GetComponent<Button>();
		if (button == null) return "No active button at " + path + "\n";
		string answer = button.Press() ? "" : "The button " + path + " does not answer\n";
		EngineLoop.Frames(1);
		return answer;
	}

	// The finger goes down on a UI object (its event triggers hear it), stays, comes up and taps it.
	static string Hold(string path, float seconds)
	{
		GameObject go = Existing(path);
		if (go == null) return "No active object at " + path + "\n";
		PointerEventData finger = new PointerEventData();
		foreach (EventTrigger t in go.GetComponents<EventTrigger>()) if (t.enabled) t.OnPointerDown(finger);
		EngineLoop.Seconds(seconds);
		foreach (EventTrigger t in go.GetComponents<EventTrigger>()) if (t.enabled) t.OnPointerUp(finger);
		foreach (Button button in go.GetComponents<Button>()) button.Press();
		EngineLoop.Frames(1);
		return "";
	}

	// The text replaces what the input field held.
	static string Type(string path, string text)
	{
		GameObject go = Existing(path);
		InputField[] fields = go == null ? new InputField[0] : go.GetComponents<InputField>();
		if (fields.Length == 0) return "No active input field at " + path + "\n";
		fields[0].text = text;
		EngineLoop.Frames(1);
		return "";
	}

	// The editor's part of switching an object on: the object at the path, active or not, is set active.
	static string Activate(string path)
	{
		GameObject go = Existing(path, false);
		if (go == null) return "No object at " + path + "\n";
		go.SetActive(true);
		return "";
	}

	// The active object (or any, when asked) at a path, without making blank children on placeholders.
	static GameObject Existing(string path, bool active = true)
	{
		string[] parts = path.Split('/');
		foreach (GameObject root in EngineLoop.SceneObjects())
		{
			if (root.transform.parent != null || root.name != parts[0] || active && !root.activeInHierarchy) continue;
			Transform t = root.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
			{
				Transform next = null;
				foreach (Transform child in t) if (child.name == parts[i] && (child.gameObject.activeSelf || !active)) next = child;
				t = next;
			}
			if (t != null) return t.gameObject;
		}
		return null;
	}

	static Vector3 ToInput(float x, float y) { return new Vector3(x, Screen.height - y, 0); }

	// A tap: the finger goes down and up at one point, and IMGUI sees a click there.
	public static void Touch(float x, float y)
	{
		Input.mousePosition = ToInput(x, y);
		GUI.Click(new Vector2(x, y));
		FingerGestures.Down(Input.mousePosition);
		EngineLoop.Frames(1);
		FingerGestures.Up(Input.mousePosition);
		EngineLoop.Frames(1);
	}

	// The finger goes down at one point, moves to the other in a few frames and comes up there.
	public static void Drag(float x1, float y1, float x2, float y2)
	{
		Input.mousePosition = ToInput(x1, y1);
		FingerGestures.Down(Input.mousePosition);
		EngineLoop.Frames(1);
		const int steps = 5;
		for (int i = 1; i <= steps; i++)
		{
			Input.mousePosition = ToInput(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
			FingerGestures.Move(Input.mousePosition);
			EngineLoop.Frames(1);
		}
		PointerEventData drag = new PointerEventData();
		drag.position = Input.mousePosition;
		drag.delta = new Vector2(x2 - x1, y1 - y2);
		foreach (GameObject go in EngineLoop.SceneObjects())
		{
			if (!go.activeInHierarchy) continue;
			foreach (ScrollRect scroll in go.GetComponents<ScrollRect>())
				if (scroll.enabled) scroll.OnDrag(drag);
		}
		FingerGestures.Up(Input.mousePosition);
		EngineLoop.Frames(1);
	}
}
