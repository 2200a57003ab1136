/// <summary>
/// Skills the player can select; each value is the GameDataManager.ID_* of the same action.
/// </summary>
public class Skill
{
	public const int SKILL_WALK = GameDataManager.ID_GO;
	public const int SKILL_DASH = GameDataManager.ID_JUMPS;
	public const int SKILL_CRACKERS = GameDataManager.ID_CRACKERS;
	public const int SKILL_GRANADE = GameDataManager.ID_GRANADES;
	public const int SKILL_INVISIBILITY = GameDataManager.ID_INVISIBILITY;
	public const int SKILL_SHURIKEN = GameDataManager.ID_SHURIKENS;
	public const int SKILL_INVINCIBLE = GameDataManager.ID_INVINCIBLE;
	public const int SKILL_VORTEX = GameDataManager.ID_VORTEX;
}
