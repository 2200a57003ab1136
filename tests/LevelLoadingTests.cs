using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelLoadingTests
{
	static int Count(string tag) { return EngineLoop.SceneObjects().Count(go => go.tag == tag && go.activeInHierarchy); }

	// The centre of cell (i, j) of the level file in world units.
	public static Vector3 Cell(float i, float j)
	{
		GameLevelManager level = GameLevelManager.Instance;
		return new Vector3(level.AdaptXCoordinate((i + 0.5f) * level.CellSize), 0, (j + 0.5f) * level.CellSize);
	}

	[Fact]
	public void LoadingTheFirstLevelBuildsTheBoardAndThePathfindingGridAsTheFileSays()
	{
		Play.FirstStart("Engine");
		EngineLoop.Seconds(5f);
		WorldEngine engine = Object.FindObjectOfType<WorldEngine>();
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		Assert.Equal(8, GameLevelManager.Instance.Width);
		Assert.Equal(6, GameLevelManager.Instance.Height);
		Assert.Equal(44, Count("FLOOR"));
		Assert.Equal(4, Count("HoleCollider"));
		Assert.Equal(3, Count("WALL"));
		Assert.NotNull(GameObject.Find("WALL5,2"));
		Vector3 door = GameObject.Find("DOOR1").transform.position;
		Assert.Equal(Cell(7, 5).x, door.x, 3);
		Assert.Equal(Cell(7, 5).z, door.z, 3);
		Vector3 player = engine.MyGameBoard.MyPlayer.Character.transform.position;
		Assert.Equal(Cell(0, 0).x, player.x, 3);
		Assert.Equal(Cell(0, 0).z, player.z, 3);

		PathFindingMatrix grid = PathFindingMatrix.Instance;
		Vector3 wall = Cell(5, 2), hole = Cell(2, 3), free = Cell(1, 4);
		Assert.Equal(PathFindingMatrix.CELL_COLLISION, grid.GetCellContentByRealPosition(wall.x, 0, wall.z));
		Assert.Equal(PathFindingMatrix.CELL_COLLISION_HOLE, grid.GetCellContentByRealPosition(hole.x, 0, hole.z));
		Assert.Equal(PathFindingMatrix.CELL_EMPTY, grid.GetCellContentByRealPosition(free.x, 0, free.z));
		Assert.Equal("level_0.txt", GameMapManager.Instance.CurrentMapLevel.Id);
		Assert.Equal("level_1.txt", GameMapManager.Instance.CurrentMapLevel.Doors[0].NextLevel);
	}

	[Fact]
	public void AMissingLevelFileGivesAClearMessage()
	{
		List<string> log = new List<string>();
		System.Action<string> output = Debug.Output;
		Debug.Output = log.Add;
		try
		{
			Play.FirstStart("Menus");
			PlayerPrefs.SetString("STEALHEzCURRENT_LEVEL", "level_99.txt");
			EngineLoop.LoadScene("Engine");
			EngineLoop.Seconds(1f);
		}
		finally { Debug.Output = output; }
		Assert.Contains(log, line => line.Contains("There is no level file named 'level_99.txt'"));
	}
}
