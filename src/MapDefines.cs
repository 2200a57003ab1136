/// <summary>
/// Map codes as the player reads them. The CELL_* values are PathFindingMatrix cell contents:
/// GetCellContent for the collision layer, GetFloorContent for the floor (0 = no floor).
/// </summary>
public class MapDefines
{
	// The push directions of a block, as Block reads them.
	public const int DIRECTION_LEFT = Global.LEFT;
	public const int DIRECTION_RIGHT = Global.RIGHT;
	public const int DIRECTION_UP = Global.UP;
	public const int DIRECTION_DOWN = Global.DOWN;

	// Player.StartEffect receives the Skill value of the power.
	public const int POWER_INVISIBILITY = Skill.SKILL_INVISIBILITY;
	public const int POWER_INVINCIBILITY = Skill.SKILL_INVINCIBLE;

	public const int CELL_NORMAL = PathFindingMatrix.CELL_EMPTY;
	// A wall of the first map layer above the floor.
	public const int CELL_FLOOR_LEVEL_1 = PathFindingMatrix.CELL_COLLISION;
	public const int CELL_MATERIAL_WOOD = PathFindingMatrix.CELL_COLLISION_DYNAMIC;
	public const int CELL_PLATFORM_LEVEL_1 = PathFindingMatrix.CELL_COLLISION_STATIC;
	// A cell without floor, crossed only on a platform or by jumping.
	public const int CELL_PLATFORM = PathFindingMatrix.CELL_COLLISION_HOLE;
	public const int CELL_MOBILE_BLOCK = PathFindingMatrix.CELL_COLLISION_BLOCK;
	// The conveyor belts.
	public const int CELL_MATERIAL_IRON = PathFindingMatrix.CELL_COLLISION_TRANSPORT;
}
