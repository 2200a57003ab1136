/// <summary>
/// Action codes that a condition can name.
/// </summary>
public class ActionsManager
{
	public const int ACTION_ATTACK = 0;
	public const int ACTION_BOMB = 1;
	public const int ACTION_SPECIAL = 2;
	public const int ACTION_WALK = 3;
	public const int ACTION_DODGE = 4;
}
