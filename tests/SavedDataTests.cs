using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SavedDataTests
{
	[Fact]
	public void ALevelRecordPacksAndUnpacksWithItsDoorsChestsAndGoals()
	{
		List<DoorData> doors = new List<DoorData> { new DoorData(1, new Vector3(2.5f, 0, 4), "level_1.txt", 0) };
		List<ChestData> chests = new List<ChestData> { new ChestData("C1", new Vector3(6, 0, 2), 3, 2, 1234567, 1, 0) };
		List<GoalData> goals = new List<GoalData> { new GoalData(GoalData.GOAL_DOOR, "1", true, new List<string>()),
			new GoalData(GoalData.TROLLS, "3", false, new List<string> { "WOLF1@0", "ORC2@1" }) };
		MapLevel level = new MapLevel("level_0.txt", 10, 8, 2, "Hello", doors, chests, goals);
		level.CompletedLevel = 1;

		MapLevel back = new MapLevel(level.Pack());

		Assert.Equal(level.Pack(), back.Pack());
		Assert.Equal("level_0.txt", back.Id);
		Assert.Equal(8, back.Height);
		Assert.Equal(2, back.Theme);
		Assert.Equal("Hello", back.Message);
		Assert.Equal(1, back.CompletedLevel);
		Assert.Equal("level_1.txt", back.Doors[0].NextLevel);
		Assert.Equal(2.5f, back.Doors[0].Position.x);
		Assert.Equal(1234567L, back.Chests[0].TimestampLastOpened);
		Assert.True(back.Chests[0].HasBeenOpened());
		Assert.False(back.Chests[0].ExistsChest());
		Assert.Equal(GoalData.GOAL_DOOR, back.Goals[0].Type);
		Assert.True(back.Goals[0].Done);
		Assert.Equal(new List<string> { "WOLF1@0", "ORC2@1" }, back.Goals[1].TrollsList);
		Assert.Equal(3, back.Goals[1].TotalTrolls);
	}

	[Fact]
	public void DoorsAndChestsKeepTheirFractionalPositionsUnderACommaCultureAndReadThoseSavedWithAPoint()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		System.Globalization.CultureInfo.CurrentCulture = comma;
		try
		{
			DoorData door = new DoorData(new DoorData(1, new Vector3(2.5f, 0.25f, 4), "level_1.txt", 3).Pack());
			ChestData chest = new ChestData(new ChestData("C1", new Vector3(6, 0.75f, 2.5f), 3, 2, 1234567, 1, 1).Pack());
			Assert.Equal(new Vector3(2.5f, 0.25f, 4), door.Position);
			Assert.Equal("level_1.txt", door.NextLevel);
			Assert.Equal("C1", chest.ID);
			Assert.Equal(new Vector3(6, 0.75f, 2.5f), chest.Position);
			Assert.Equal(2, chest.Units);
			Assert.Equal(0.5f, new DoorData("1,0.5,0,4,level_1.txt,3").Position.x);
			Assert.Equal(0.5f, new ChestData("C1,0.5,0,2,3,2,1234567,1,1").Position.x);
		}
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void TheNumberOfSavedLevelsCountsEachVisitedLevelOnce()
	{
		Play.Level(Play.Open, Play.NoWalls, Play.PlayerAt(0, 0));
		Assert.Equal(1, GameMapManager.Instance.GetNumberLevels());
	}
}
