using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// What a player would see now: the active canvases with their active children and texts, and the
// IMGUI buttons and labels drawn in the last frame.
public static class ScreenPrint
{
	public static string Describe()
	{
		StringBuilder b = new StringBuilder();
		b.AppendLine("== screen: scene " + EngineLoop.CurrentScene + ", time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s ==");
		foreach (GameObject go in EngineLoop.SceneObjects())
			if (go.transform.parent == null && go.activeInHierarchy && go.GetComponent<Canvas>() != null) Canvas(b, go.transform, 0);
		foreach (GUI.Drawn d in GUI.LastFrame)
		{
			if (d.kind == "Texture" || string.IsNullOrEmpty(d.text) && d.kind != "Button") continue;
			b.AppendLine(d.kind + " \"" + d.text.Replace("\n", " / ") + "\" at " + Rect(d.rect));
		}
		return b.ToString();
	}

	static string Rect(Rect r)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0} size {2:0}x{3:0}", r.x, r.y, r.width, r.height);
	}

	static void Canvas(StringBuilder b, Transform t, int depth)
	{
		b.Append(' ', depth * 2).Append(t.name);
		// GetComponents, unlike GetComponent, makes no blank component on a placeholder.
		if (t.GetComponents<Button>().Length > 0) b.Append(" [button]");
		foreach (Text text in t.GetComponents<Text>())
			if (text.text != "") b.Append(" \"" + text.text + "\"");
		foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
			if (group.alpha < 1f) b.Append(" (alpha " + group.alpha.ToString("0.00", CultureInfo.InvariantCulture) + ")");
		b.AppendLine();
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Canvas(b, child, depth + 1);
	}
}
