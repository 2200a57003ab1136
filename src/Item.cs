/// <summary>
/// Rewards shown when a chest is opened.
/// </summary>
public class Item
{
	public const string ACTOR_SUBTYPE_GOLD = Chest.GOLD_CHEST;
}
