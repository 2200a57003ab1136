/// <summary>
/// Action kinds that a condition can name.
/// </summary>
public enum eActionType
{
	FORMATION_ATTACK,
	SKELETON_BOMB,
	SKELETON_SUICIDE,
	FORMATION_WALK
}
