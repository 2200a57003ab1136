/// <summary>
/// Shared super states; the same values as Actor.SUPER_STATE_*.
/// </summary>
public class GameUtils
{
	/// <summary>
	/// Each value is copied from the Actor constant of the same name at compile time, so a state
	/// compared against either name gives the same number.
	/// </summary>
	public const int SUPER_STATE_STOP = Actor.SUPER_STATE_STOP;
	public const int SUPER_STATE_TRANSPORT = Actor.SUPER_STATE_TRANSPORT;
	public const int SUPER_STATE_ACTIONS = Actor.SUPER_STATE_ACTIONS;
	public const int SUPER_STATE_GO = Actor.SUPER_STATE_GO;
	public const int SUPER_STATE_RECOVER = Actor.SUPER_STATE_RECOVER;
	public const int SUPER_STATE_REPATROL = Actor.SUPER_STATE_REPATROL;
	public const int SUPER_STATE_NO_REACHEABLE_TARGET = Actor.SUPER_STATE_NO_REACHEABLE_TARGET;
}
