using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DoorsAndMapTests
{
	static WorldEngine Engine() { return Object.FindObjectOfType<WorldEngine>(); }

	// Walks the player of the running level into the door at cell i, j and waits for the next level.
	static void LeaveThrough(int i, int j)
	{
		Engine().MyGameBoard.MyPlayer.SetTarget(LevelLoadingTests.Cell(i, j), -1);
		for (int f = 0; f < 900 && !(Engine() != null && Engine().State == WorldEngine.STATE_EXIT_DOOR); f++) EngineLoop.Frames(1);
		for (int f = 0; f < 900 && !(Engine() != null && Engine().State == WorldEngine.STATE_RUN); f++) EngineLoop.Frames(1);
	}

	static List<string> Images() { return GUI.LastFrame.Where(d => d.texture != null).Select(d => d.texture.name).ToList(); }
	static Rect ImageRect(string name) { return GUI.LastFrame.Last(d => d.texture != null && d.texture.name == name).rect; }

	[Fact]
	public void TheExitDoorLoadsTheLinkedLevelWithThePlayerOnItsDoorThatDoesNotSendItBack()
	{
		Play.FirstStart("Engine");
		EngineLoop.Seconds(4f);
		LeaveThrough(7, 5);
		Assert.Equal("level_1.txt", GameDataManager.Instance.CurrentLevel);
		Assert.Equal(6, GameLevelManager.Instance.Width);
		Assert.Equal(0, Engine().InitialDoorEntry);
		EngineLoop.Seconds(3f);
		Assert.Equal(WorldEngine.STATE_RUN, Engine().State);
		Vector2 c = Play.PlayerCell();
		Assert.True(c.magnitude < 0.3f, "the player is at " + c);
	}

	[Fact]
	public void AStartAgainGoesOnInTheSavedLevelWithItsGoldAndVisitedLevels()
	{
		Play.FirstStart("Engine");
		EngineLoop.Seconds(4f);
		GameDataManager.Instance.Gold = 75;
		LeaveThrough(7, 5);
		int gold = GameDataManager.Instance.Gold;

		Play.Start("Engine");
		EngineLoop.Seconds(4f);
		Assert.Equal("level_1.txt", GameDataManager.Instance.CurrentLevel);
		Assert.Equal(6, GameLevelManager.Instance.Width);
		Assert.Equal(gold, GameDataManager.Instance.Gold);
		Assert.True(gold >= 75);
		Assert.Equal(new[] { "level_0.txt", "level_1.txt" }, GameMapManager.Instance.MapLevels.Select(l => l.Id));
	}

	[Fact]
	public void TheMapShowsTheVisitedLevelsMovesWithADragAndOpensAChallengeScreen()
	{
		Play.FirstStart("Engine");
		EngineLoop.Seconds(4f);
		LeaveThrough(7, 5);
		Play.Press("CanvasInterface/Game_Screen/Button_Map");
		Assert.Equal(WorldEngine.STATE_MAP, Engine().State);
		Assert.Contains("MapLevelDesert", Images());
		Assert.Equal(ImageRect("MapLevelForest"), ImageRect("MapBackgroundLevelPlayer"));
		MapLevel level0 = GameMapManager.Instance.MapLevels.First(l => l.Id == "level_0.txt");
		Vector2 door1 = level0.GetDoorPosition(0, GameMapManager.Instance.ScaleMap);
		Assert.NotEqual(Vector2.zero, door1);
		Assert.Equal(door1, level0.GetDoorPositionByID(1, GameMapManager.Instance.ScaleMap));
		Rect desert = ImageRect("MapLevelDesert");
		Commands.Run("drag 500 400 400 300");
		Assert.Equal(desert.x - 100, ImageRect("MapLevelDesert").x, 0);

		desert = ImageRect("MapLevelDesert");
		Commands.Touch(desert.x + 5, desert.y + 5);
		Assert.Equal(WorldEngine.STATE_CHALLENGES, Engine().State);
		Assert.Equal("level_0.txt", Engine().LevelChallenge);
		Assert.Equal("Do the level in less than 60 s.", Play.Text("canvasChallenge(Clone)/Challenge_Screen/Challenge_01/Text_Challenge"));
		Play.Press("canvasChallenge(Clone)/Challenge_Screen/Button_Back");
		Assert.Equal(WorldEngine.STATE_MAP, Engine().State);
		Rect back = ImageRect("IconBack");
		Commands.Touch(back.x + 5, back.y + 5);
		Assert.Equal(WorldEngine.STATE_RUN, Engine().State);
	}

	[Fact]
	public void TheMapDrawsEachDoorOnItsCellOfTheLevelsTile()
	{
		Play.Level(Play.Open, Play.NoWalls, Play.PlayerAt(2, 1)
			+ "<object id=\"DOOR0\" type=\"DOOR\" z=\"0\" height=\"32\" tiles=\"false\" states=\"\" data=\"\" kinematic=\"true\"><point x=\"0\" y=\"0\"/></object>"
			+ "<object id=\"DOOR1\" type=\"DOOR\" z=\"0\" height=\"32\" tiles=\"false\" states=\"\" data=\"\" kinematic=\"true\"><point x=\"5\" y=\"3\"/></object>");
		Play.Press("CanvasInterface/Game_Screen/Button_Map");
		Rect tile = ImageRect("MapBackgroundLevelPlayer"), door0 = ImageRect("MapDoorSpriteChallenge"), door1 = ImageRect("MapDoorSpriteNormal");
		float cell = tile.width / 6;
		Assert.Equal(tile.x, door0.x, 0);
		Assert.Equal(tile.y, door0.y, 0);
		Assert.Equal(tile.x + 5 * cell, door1.x, 0);
		Assert.Equal(tile.y + 3 * cell, door1.y, 0);
	}

	// Two doors; the goal is to come in through DOOR0 and leave through DOOR1.
	const string TwoDoors = "<goal type=\"GOAL_DOOR\" value=\"1\"/>"
		+ "<object id=\"DOOR0\" type=\"DOOR\" z=\"0\" height=\"32\" tiles=\"false\" states=\"\" data=\"test_level.txt,DOOR1\" kinematic=\"true\"><point x=\"0\" y=\"0\"/></object>"
		+ "<object id=\"DOOR1\" type=\"DOOR\" z=\"0\" height=\"32\" tiles=\"false\" states=\"\" data=\"test_level.txt,DOOR0\" kinematic=\"true\"><point x=\"3\" y=\"0\"/></object>";

	// The level loads again as if the player had come in through DOOR0.
	static WorldEngine EnterThroughDoor0()
	{
		Global.IndexNextDoor = 0;
		EngineLoop.LoadScene("Engine");
		EngineLoop.Seconds(4f);
		return Engine();
	}

	[Fact]
	public void ALevelWithAllItsGoalsMetPaysAHundredGoldOnceAndNothingToACheat()
	{
		Play.Level("1 1 1 1\n1 1 1 1", "0 0 0 0\n0 0 0 0", Play.PlayerAt(1, 1) + TwoDoors);
		EnterThroughDoor0();
		int gold = GameDataManager.Instance.Gold;
		LeaveThrough(3, 0);
		Assert.Equal(gold + 100, GameDataManager.Instance.Gold);
		Assert.True(GameMapManager.Instance.AllGoalsDone("test_level.txt"));

		EnterThroughDoor0();
		LeaveThrough(3, 0);
		Assert.Equal(gold + 100, GameDataManager.Instance.Gold);

		Play.Level("1 1 1 1\n1 1 1 1", "0 0 0 0\n0 0 0 0", Play.PlayerAt(1, 1) + TwoDoors);
		EnterThroughDoor0().Cheated = true;
		gold = GameDataManager.Instance.Gold;
		LeaveThrough(3, 0);
		Assert.Equal(gold, GameDataManager.Instance.Gold);
		Assert.Equal(666, GameMapManager.Instance.LevelCompletedCode("test_level.txt"));
	}

	[Fact]
	public void AnOpenedChestIsMarkedOnTheMapWithAClock()
	{
		Play.Level("1 1 1 1\n1 1 1 1", "0 0 0 0\n0 0 0 0", Play.PlayerAt(0, 0)
			+ "<object id=\"CHEST1\" type=\"CHEST\" z=\"0\" height=\"16\" tiles=\"false\" states=\"OFF,ON\" data=\"GOLD,10\" kinematic=\"true\"><point x=\"2\" y=\"1\"/></object>");
		Assert.False(GameMapManager.Instance.HasBeenOpened("CHEST1"));
		Engine().MyGameBoard.MyPlayer.SetTarget(LevelLoadingTests.Cell(2, 1), -1);
		EngineLoop.Seconds(4f);
		Assert.True(GameMapManager.Instance.HasBeenOpened("CHEST1"));
		Play.Press("CanvasInterface/Game_Screen/Button_Map");
		Assert.Contains("MapClockSprite", Images());
		Assert.DoesNotContain("MapChestSprite", Images());
	}
}
