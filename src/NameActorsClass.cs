/// <summary>
/// Tags of the actors' game objects.
/// </summary>
public class NameActorsClass
{
	public const string NAME_CLASS_PLAYER = GeneratorEngine.TYPE_PLAYER;
	public const string NAME_CLASS_ENEMY = GeneratorEngine.TYPE_ENEMY;
	public const string NAME_CLASS_OBJECT = GeneratorEngine.TYPE_OBJECT;
	public const string NAME_CLASS_BLOCK = GeneratorEngine.TYPE_BLOCK;
}
