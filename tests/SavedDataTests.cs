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
}
