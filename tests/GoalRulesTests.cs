using System.Collections.Generic;
using Xunit;

public class GoalRulesTests
{
	static WorldEngine Level()
	{
		WorldEngine engine = Play.Level("1 1\n1 1", "0 0\n0 0", Play.PlayerAt(0, 0));
		engine.InitialDoorEntry = 0;
		engine.FinalDoorEntry = 1;
		engine.TotalNumberDoors = 2;
		return engine;
	}

	static bool Check(string type, string value, bool doorReached)
	{
		return new GoalData(type, value, false, new List<string>()).CheckGoal(doorReached);
	}

	[Fact]
	public void EachGoalTypeIsMetByItsOwnCount()
	{
		WorldEngine engine = Level();
		Assert.False(Check(GoalData.GOAL_CHEST, "", true));
		engine.InitialNumberChests = 2;
		engine.OpenedNumberChests = 2;
		Assert.True(Check(GoalData.GOAL_CHEST, "", true));

		engine.EnemiesInitialNumber = 2;
		engine.EnemiesKilledWithoutWeapon = 1;
		engine.EnemiesKilledWeapon = 2;
		Assert.False(Check(GoalData.GOAL_KILL, "", true));
		Assert.True(Check(GoalData.GOAL_KILL_WEAPON, "", true));
		Assert.False(Check(GoalData.GOAL_STEALTH, "", true));
		engine.EnemiesKilledWeapon = 0;
		engine.EnemiesKilledWithoutWeapon = 0;
		Assert.True(Check(GoalData.GOAL_STEALTH, "", true));
		Assert.False(Check(GoalData.GOAL_STEALTH, "", false));
		engine.HasPlayerBeenDetected = true;
		Assert.False(Check(GoalData.GOAL_STEALTH, "", true));

		engine.TotalTimeCompleteLevel = 30;
		Assert.False(Check(GoalData.GOAL_TIME, "30", true));
		Assert.True(Check(GoalData.GOAL_TIME, "31", true));
		Assert.False(Check(GoalData.GOAL_TIME, "31", false));

		GoalData trolls = new GoalData(GoalData.TROLLS, "2", false, new List<string>());
		Assert.True(trolls.AddTroll("WOLF1", GoalData.DIE_BY_FALL));
		Assert.False(trolls.AddTroll("WOLF1", GoalData.DIE_BY_FALL));
		Assert.False(trolls.CheckGoal(true));
		trolls.AddTroll("WOLF1", GoalData.DIE_BY_SPIKES);
		Assert.True(trolls.CheckGoal(true));
		Assert.False(trolls.CheckGoal(true));
	}

	[Fact]
	public void TheDoorGoalNeedsTheYellowPortalAsEntryAndTheNamedDoorAsExit()
	{
		WorldEngine engine = Level();
		Assert.True(Check(GoalData.GOAL_DOOR, "1", true));
		Assert.True(Check(GoalData.GOAL_DOOR, "", true));
		engine.FinalDoorEntry = 2;
		Assert.False(Check(GoalData.GOAL_DOOR, "1", true));
		engine.InitialDoorEntry = 2;
		engine.FinalDoorEntry = 1;
		Assert.False(Check(GoalData.GOAL_DOOR, "1", true));
		engine.FinalDoorEntry = 2;
		Assert.False(Check(GoalData.GOAL_DOOR, "", true));
		// Other goals started elsewhere count when their value names the entry door.
		engine.InitialDoorEntry = 1;
		engine.FinalDoorEntry = 0;
		engine.InitialNumberChests = 1;
		engine.OpenedNumberChests = 1;
		Assert.False(Check(GoalData.GOAL_CHEST, "", true));
		Assert.True(Check(GoalData.GOAL_CHEST, "1", true));
	}
}
