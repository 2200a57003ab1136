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
}
