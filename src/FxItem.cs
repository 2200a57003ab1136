/// <summary>
/// Impact effects, as the ids that GameBoard.AddFxItem handles.
/// </summary>
public class FxItem
{
	public const int TYPE_EXPLOSION = Skill.SKILL_CRACKERS;
	public const int TYPE_FIREWARLOCK = 100;
	public const int TYPE_FIREBOSS = 102;
}
