using System.Xml;
using UnityEngine;

/// <summary>
/// Level generator. The TYPE_* values are the actor and object types of the level data and also
/// the tags given to their game objects.
/// </summary>
public class GeneratorEngine
{
	public const string TYPE_PLAYER = Global.PLAYER_TAG;
	public const string TYPE_ENEMY = Enemy.TYPE_ENEMY;
	public const string TYPE_MINOTAUR = Enemy.TYPE_MINOTAUR;
	public const string TYPE_WARLOCK = Enemy.TYPE_WARLOCK;
	public const string TYPE_ORC = Enemy.TYPE_ORC;
	public const string TYPE_WOLF = Enemy.TYPE_WOLF;
	public const string TYPE_SKELETON = Enemy.TYPE_SKELETON;
	public const string TYPE_GHOST = Enemy.TYPE_GHOST;
	public const string TYPE_BOSS = Enemy.TYPE_BOSS;
	public const string TYPE_CHEST = Chest.TAG_CHEST;
	public const string TYPE_DOOR = Door.TAG_DOOR;
	public const string TYPE_SPIKES = Spikes.TAG_SPIKES;
	public const string TYPE_SWITCH = Switch.TAG_SWITCH;
	public const string TYPE_BLOCK = Block.TAG_BLOCK;
	public const string TYPE_PLATFORM = Platform.TAG_PLATFORM;
	public const string TYPE_TRANSPORT = Transport.TAG_TRANSPORT;
	public const string TYPE_SPEED = SpeedModifier.TAG_SPEED;
	public const string TYPE_OBJECT = Objecto.TAG_OBJECT;
	public const string TYPE_STEAM = GameDataManager.STRING_STEAM;
	// Type of the thrown items and chest rewards: matches no type that Actor treats specially.
	public const string TYPE_NOTHING = "NOTHING";

	/// <summary>
	/// Puts the level's objects and actors on the board. Lengths of actors and actions are in level
	/// units (a cell is GameLevelManager.CellWidthX of them), object points are cells. The player
	/// who arrives through a door starts on it.
	/// </summary>
	public static void Generate(XmlElement _level)
	{
		GameLevelManager level = GameLevelManager.Instance;
		GameBoard board = WorldEngine.Instance.MyGameBoard;
		float scale = level.FactorScale;

		WorldEngine.Instance.TotalNumberDoors = _level.SelectNodes("object[@type='" + TYPE_DOOR + "']").Count;
		WorldEngine.Instance.EnemiesInitialNumber = _level.SelectNodes("actor[@type!='" + TYPE_PLAYER + "']").Count;
		WorldEngine.Instance.ThereIsTransportInLevel = _level.SelectNodes("object[@type='" + TYPE_TRANSPORT + "']").Count > 0;

		foreach (XmlElement obj in _level.SelectNodes("object"))
		{
			board.AddObject(obj.GetAttribute("id"), obj.SelectNodes("point"), float.Parse(obj.GetAttribute("z")) * scale, float.Parse(obj.GetAttribute("height")) * scale,
				obj.GetAttribute("tiles") == "true", obj.GetAttribute("type"), obj.GetAttribute("states"), obj.GetAttribute("data"), obj.SelectNodes("action"), obj.GetAttribute("kinematic") == "true");
		}

		XmlElement entry = (XmlElement)_level.SelectSingleNode("object[@type='" + TYPE_DOOR + "' and @id='" + TYPE_DOOR + WorldEngine.Instance.InitialDoorEntry + "']/point");
		foreach (XmlElement actor in _level.SelectNodes("actor"))
		{
			Vector3 pos = new Vector3(level.AdaptXCoordinate(float.Parse(actor.GetAttribute("x")) * scale), float.Parse(actor.GetAttribute("y")) * scale, float.Parse(actor.GetAttribute("z")) * scale);
			if (actor.GetAttribute("type") == TYPE_PLAYER && entry != null)
			{
				pos.x = level.AdaptXCoordinate((int.Parse(entry.GetAttribute("x")) + 0.5f) * level.CellSize);
				pos.y = (int.Parse(entry.GetAttribute("y")) + 0.5f) * level.CellSize;
			}
			Vector3 size = new Vector3(float.Parse(actor.GetAttribute("width")), float.Parse(actor.GetAttribute("height")), float.Parse(actor.GetAttribute("depth"))) * scale;
			board.AddActor(actor.GetAttribute("id"), pos, size, float.Parse(actor.GetAttribute("speed")) * scale, actor.GetAttribute("type"), actor.GetAttribute("states"),
				float.Parse(actor.GetAttribute("view")) * scale, int.Parse(actor.GetAttribute("angle")), actor.GetAttribute("data"), actor.SelectNodes("action"),
				actor.GetAttribute("kinematic") == "true", int.Parse(actor.GetAttribute("proportion")), actor.GetAttribute("default") == "true");
		}
		if (entry != null)
			board.MyPlayer.DoorEntered = WorldEngine.Instance.InitialDoorEntry;
	}
}
