using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// What a player would see now: the active canvases with their active children and texts (or, with
// neither canvas nor board, the scene's objects), and the IMGUI buttons and labels drawn in the last
// frame (and what the sound sources play).
public static class ScreenPrint
{
	public static string Describe()
	{
		StringBuilder b = new StringBuilder();
		b.AppendLine("== screen: scene " + EngineLoop.CurrentScene + ", time " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s ==");
		int length = b.Length;
		foreach (GameObject go in EngineLoop.SceneObjects())
			if (go.transform.parent == null && go.activeInHierarchy && go.GetComponents<Canvas>().Length > 0) Canvas(b, go.transform, 0);
		Board(b);
		if (b.Length == length) Objects(b);
		foreach (GUI.Drawn d in GUI.LastFrame)
		{
			if (d.kind == "Texture")
			{
				if (d.texture != null && d.texture.name != "") b.AppendLine("Image " + d.texture.name + " at " + Rect(d.rect));
				continue;
			}
			if (string.IsNullOrEmpty(d.text) && d.kind != "Button") continue;
			b.AppendLine(d.kind + " \"" + d.text.Replace("\n", " / ") + "\" at " + Rect(d.rect));
		}
		Sound(b);
		return b.ToString();
	}

	// The objects, each name once: how many there are and how many are active, the components of an
	// active one, and where a body is and how fast it moves (of many, how many move).
	static void Objects(StringBuilder b)
	{
		List<GameObject> all = EngineLoop.SceneObjects();
		List<string> names = new List<string>();
		foreach (GameObject go in all) if (!names.Contains(go.name)) names.Add(go.name);
		foreach (string name in names)
		{
			List<GameObject> active = all.FindAll(go => go.name == name && go.activeInHierarchy);
			b.Append(name + ": " + all.FindAll(go => go.name == name).Count + ", " + active.Count + " active");
			Component[] components = active.Count > 0 ? System.Array.FindAll(active[0].GetComponents<Component>(), c => !(c is Transform)) : new Component[0];
			if (components.Length > 0) b.Append("; " + string.Join(", ", System.Array.ConvertAll(components, c => c.GetType().Name)));
			List<Rigidbody> bodies = active.ConvertAll(go => go.GetComponents<Rigidbody>()).FindAll(r => r.Length > 0).ConvertAll(r => r[0]);
			if (bodies.Count == 1)
				b.Append(string.Format(CultureInfo.InvariantCulture, "; at {0:0.0},{1:0.0},{2:0.0}, speed {3:0.0}", bodies[0].position.x, bodies[0].position.y, bodies[0].position.z, bodies[0].velocity.magnitude));
			else if (bodies.Count > 1) b.Append("; " + bodies.FindAll(r => r.velocity != Vector3.zero).Count + " moving");
			b.AppendLine();
		}
	}

	// What would be heard: the clip of each sound source, whether it plays and how loud, and the
	// last effect it played.
	static void Sound(StringBuilder b)
	{
		foreach (GameObject go in EngineLoop.SceneObjects())
			if (go.activeInHierarchy)
				foreach (AudioSource s in go.GetComponents<AudioSource>())
					if (s.clip != null || s.lastOneShot != null)
						b.AppendLine("sound on " + go.name + ": " + (s.clip == null ? "no clip" : s.clip.name + (s.isPlaying ? " playing" : " stopped"))
							+ ", volume " + s.volume.ToString("0.00", CultureInfo.InvariantCulture) + (s.lastOneShot == null ? "" : ", last effect " + s.lastOneShot.name));
	}

	// What stands on each cell, by tag; the first found in this order shows.
	static readonly string[][] s_marks =
	{
		new string[] { "PLAYER", "P" }, new string[] { "ENEMY", "E" }, new string[] { "DOOR", "D" }, new string[] { "CHEST", "C" },
		new string[] { "SWITCH", "S" }, new string[] { "SPIKES", "^" }, new string[] { "BLOCK", "B" }, new string[] { "PLATFORM", "=" },
		new string[] { "TRANSPORT", ">" }, new string[] { "SPEED", "+" }, new string[] { "FIRE_THING", "F" }, new string[] { "OBJECT", "O" },
		new string[] { "OBJECTSTATIC", "O" }, new string[] { "WALL", "#" }, new string[] { "TARGET", "x" }, new string[] { "FLOOR", "." },
		new string[] { "HoleCollider", "o" },
	};

	// The board seen from above: a row per cell row (y), a mark per cell (x), as in the level file.
	static void Board(StringBuilder b)
	{
		WorldEngine engine = Object.FindObjectOfType<WorldEngine>();
		if (engine == null || engine.MyGameBoard == null || GameLevelManager.Instance.Map == null) return;
		GameLevelManager level = GameLevelManager.Instance;
		int w = level.Width, h = level.Height;
		int[,] marks = new int[w, h];
		for (int i = 0; i < w; i++) for (int j = 0; j < h; j++) marks[i, j] = s_marks.Length;
		foreach (GameObject go in EngineLoop.SceneObjects())
		{
			if (!go.activeInHierarchy || go.transform.parent != null) continue;
			string tag = go == engine.MyGameBoard.TargetArea ? "TARGET" : go.tag;
			int mark = System.Array.FindIndex(s_marks, m => m[0] == tag);
			Vector3 p = go.transform.position;
			int i = Mathf.FloorToInt(level.AdaptXCoordinate(p.x) / level.CellSize), j = Mathf.FloorToInt(p.z / level.CellSize);
			if (mark >= 0 && i >= 0 && i < w && j >= 0 && j < h && mark < marks[i, j]) marks[i, j] = mark;
		}
		// A board object marks every cell that it covers (a conveyor of three cells).
		foreach (GameObject go in engine.MyGameBoard.MyObjects)
		{
			Collider c = go != null && go.activeInHierarchy ? go.GetComponent<Collider>() : null;
			int mark = c == null ? -1 : System.Array.FindIndex(s_marks, m => m[0] == go.tag);
			for (int i = 0; i < w && mark >= 0; i++)
				for (int j = 0; j < h; j++)
					if (mark < marks[i, j] && c.bounds.Contains(new Vector3(level.AdaptXCoordinate((i + 0.5f) * level.CellSize), c.bounds.center.y, (j + 0.5f) * level.CellSize))) marks[i, j] = mark;
		}
		b.AppendLine("engine state " + StateName(engine.State) + ", board " + w + "x" + h + " (P player, E enemy, D door, C chest, S switch, ^ spikes, B block, = platform, > conveyor, + speed pad, F fire, O object, # wall, . floor, o hole, x target):");
		for (int j = 0; j < h; j++)
		{
			b.Append("  ");
			for (int i = 0; i < w; i++) b.Append(marks[i, j] < s_marks.Length ? s_marks[marks[i, j]][1] : " ").Append(' ');
			b.AppendLine();
		}
		Player player = engine.MyGameBoard.MyPlayer;
		if (player != null)
		{
			Vector3 p = player.Character.transform.position;
			b.AppendLine(string.Format(CultureInfo.InvariantCulture, "player at cell {0:0.0},{1:0.0} height {2:0.0}, on screen at {3}",
				level.AdaptXCoordinate(p.x) / level.CellSize - 0.5f, p.z / level.CellSize - 0.5f, p.y, OnScreen(p)));
		}
		// The board objects that the level names states for (a switch pressed, spikes down, fire out...).
		List<string> states = new List<string>();
		foreach (GameObject go in engine.MyGameBoard.MyObjects)
			if (go != null && !string.IsNullOrEmpty(go.GetComponent<Actor>().StateName)) states.Add(go.GetComponent<Actor>().Id + " " + go.GetComponent<Actor>().StateName);
		if (states.Count > 0) b.AppendLine("objects: " + string.Join(", ", states));
		// Each enemy, the way its drawn sight cone points (up is towards row 0) and the alert sign over it.
		string[] ways = { "right", "down-right", "down", "down-left", "left", "up-left", "up", "up-right" };
		foreach (GameObject go in EngineLoop.SceneObjects())
			foreach (Enemy enemy in go.activeInHierarchy ? go.GetComponents<Enemy>() : new Enemy[0])
			{
				Vector3 p = go.transform.position;
				int way = (Mathf.RoundToInt(Mathf.Atan2(Mathf.Sin(enemy.Yaw * Mathf.Deg2Rad), -Mathf.Cos(enemy.Yaw * Mathf.Deg2Rad)) * Mathf.Rad2Deg / 45f) + 8) % 8;
				bool alert = EngineLoop.SceneObjects().Exists(a => a.name == "AlertedSymbol(Clone)" && a.activeInHierarchy && Global.DistanceXZ(a.transform.position, p) < level.CellSize / 2);
				b.AppendLine(string.Format(CultureInfo.InvariantCulture, "enemy {0} ({1}) at cell {2:0.0},{3:0.0} {4}", enemy.Id, enemy.Type,
					level.AdaptXCoordinate(p.x) / level.CellSize - 0.5f, p.z / level.CellSize - 0.5f, enemy.Life <= 0 ? "dead" : "looking " + ways[way] + (alert ? ", alert sign shown" : "")));
			}
		// The items by their look: what is thrown, and a chest's reward turning over the player.
		foreach (GameObject go in EngineLoop.SceneObjects())
			foreach (MeshRenderer look in go.activeInHierarchy && go.GetComponents<Generic>().Length > 0 ? go.GetComponents<MeshRenderer>() : new MeshRenderer[0])
			{
				Vector3 p = go.transform.position;
				b.AppendLine(string.Format(CultureInfo.InvariantCulture, "item {0}{1} at cell {2:0.0},{3:0.0} height {4:0.0}", look.material.name, go.GetComponents<RotateObject>().Length > 0 ? " (a chest's reward, turning)" : "",
					level.AdaptXCoordinate(p.x) / level.CellSize - 0.5f, p.z / level.CellSize - 0.5f, p.y));
			}
	}

	static string StateName(int state)
	{
		foreach (System.Reflection.FieldInfo f in typeof(WorldEngine).GetFields())
			if (f.IsLiteral && f.Name.StartsWith("STATE_") && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == state) return f.Name;
		return state.ToString();
	}

	// Where the centre of a board cell (as the level file counts them) shows on the screen.
	public static string Where(float i, float j)
	{
		if (GameLevelManager.Instance.Map == null) return "No board";
		Vector2 p = ScreenPoint(i, j);
		return string.Format(CultureInfo.InvariantCulture, "cell {0},{1} on screen at {2:0},{3:0}", i, j, p.x, p.y);
	}

	// The same in pixels from the top left.
	public static Vector2 ScreenPoint(float i, float j)
	{
		GameLevelManager level = GameLevelManager.Instance;
		Vector3 s = Camera.main.WorldToScreenPoint(new Vector3(level.AdaptXCoordinate((i + 0.5f) * level.CellSize), 0, (j + 0.5f) * level.CellSize));
		return new Vector2(s.x, Screen.height - s.y);
	}

	// Where a world point shows on the screen, in pixels from the top left.
	public static string OnScreen(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0}", s.x, Screen.height - s.y);
	}

	static string Rect(Rect r)
	{
		return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0} size {2:0}x{3:0}", r.x, r.y, r.width, r.height);
	}

	static void Canvas(StringBuilder b, Transform t, int depth)
	{
		// An image that is switched off is not seen.
		Graphic[] graphics = t.GetComponents<Graphic>();
		if (graphics.Length > 0 && System.Array.TrueForAll(graphics, g => !g.enabled)) return;
		b.Append(' ', depth * 2).Append(t.name);
		// GetComponents, unlike GetComponent, makes no blank component on a placeholder.
		if (t.GetComponents<Button>().Length > 0) b.Append(System.Array.Exists(t.GetComponents<Button>(), button => !button.interactable || !button.enabled) ? " [button, off]" : " [button]");
		foreach (Image image in t.GetComponents<Image>())
			if (image.color == Color.black) b.Append(" (black)");
		foreach (Text text in t.GetComponents<Text>())
			if (text.text != "") b.Append(" \"" + text.text + "\"");
		foreach (InputField field in t.GetComponents<InputField>()) b.Append(" [input \"" + field.text + "\"]");
		foreach (ScrollRect scroll in t.GetComponents<ScrollRect>())
			b.Append(string.Format(CultureInfo.InvariantCulture, " [scroll at {0:0.00},{1:0.00}]", scroll.normalizedPosition.x, scroll.normalizedPosition.y));
		foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
			if (group.alpha < 1f) b.Append(" (alpha " + group.alpha.ToString("0.00", CultureInfo.InvariantCulture) + ")");
		b.AppendLine();
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Canvas(b, child, depth + 1);
	}
}
