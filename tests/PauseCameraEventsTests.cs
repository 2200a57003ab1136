using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The pause menu, the camera, the sound, the scripted events of the levels and their pop-ups, the
// posts to the studio's web server and the walkthrough confirmation.
public class PauseCameraEventsTests : IDisposable
{
	const string Open = Play.Open, NoWalls = Play.NoWalls;
	const string Pause = "canvasPause(Clone)/Popup_Pause/Base_Map/";

	// What a test changes outside its scene goes back as it was.
	public void Dispose()
	{
		Global.Sound = true;
		Global.TimesFailedLevel = 0;
		Environment.SetEnvironmentVariable("WWW_SERVER", null);
	}

	static WorldEngine Engine() { return UnityEngine.Object.FindObjectOfType<WorldEngine>(); }
	static Vector3 PlayerPosition() { return Engine().MyGameBoard.MyPlayer.Character.transform.position; }
	static AudioSource[] Sources() { return SoundController.Instance.GetComponents<AudioSource>(); }

	// An object of the level on cell i, j with its state names and actions.
	static string Obj(string id, int i, int j, string states, params string[] actions)
	{
		return "<object id=\"" + id + "\" type=\"OBJECT\" z=\"0\" height=\"32\" tiles=\"false\" states=\"" + states + "\" data=\"\" kinematic=\"true\"><point x=\""
			+ i + "\" y=\"" + j + "\"/>" + string.Concat(actions) + "</object>";
	}
	static string Act(string type, int time, string data, bool consume = true)
	{
		return "<action id=\"" + type + "\" x=\"0\" y=\"0\" z=\"0\" type=\"" + type + "\" time=\"" + time + "\" stop=\"\" consume=\"" + (consume ? "CONSUME" : "") + "\" data=\"" + data + "\"/>";
	}
	static string If(string conditions, string actions) { return Act("IF", 0, "-CONDITIONS:" + conditions + ".-ACTIONS:" + actions + ".-END.", false); }

	static void AssertNear(Vector3 expected, Vector3 actual, float tolerance)
	{
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " but got " + actual);
	}

	[Fact]
	public void ThePauseButtonFreezesTheBoardUnderThePauseMenuWhosePlayResumesAndWhoseSoundButtonFlipsAndStoresTheSound()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		engine.MyGameBoard.MyPlayer.SetTarget(LevelLoadingTests.Cell(5, 0), -1);
		EngineLoop.Frames(5);
		Play.Press("CanvasInterface/Game_Screen/Button_Pause");
		Assert.Equal(WorldEngine.STATE_PAUSE, engine.State);
		Vector3 paused = PlayerPosition();
		Vector2 pausedCell = Play.PlayerCell();
		EngineLoop.Seconds(1f);
		Assert.Equal(paused, PlayerPosition());

		Play.Press(Pause + "Button_Sound");
		Assert.False(Global.Sound);
		Assert.Equal(0, PlayerPrefs.GetInt("KEY_SOUND", 1));
		Assert.Equal(0f, Sources()[0].volume);
		Assert.True(Play.Active(Pause + "Button_Sound/Icon_SoundOff"));
		Play.Press(Pause + "Button_Sound");
		Assert.True(Global.Sound);
		Assert.Equal(1, PlayerPrefs.GetInt("KEY_SOUND", 0));

		Play.Press(Pause + "Button_Play");
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		Assert.False(Play.Active("canvasPause(Clone)"));
		EngineLoop.Seconds(1f);
		Assert.True(Play.PlayerCell().x > pausedCell.x + 0.5f, "the player is still at " + Play.PlayerCell());
	}

	[Fact]
	public void FromThePauseReplayReloadsWithoutSavingHomeSavesAndGoesToTheMenusAsEscapeDoesAndShopOpensTheShop()
	{
		Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		GameDataManager.Instance.Gold = 75;
		Commands.Run("key Escape");
		Play.Press(Pause + "Button_Replay");
		EngineLoop.Seconds(6f);
		Assert.Equal("Engine", EngineLoop.CurrentScene);
		Assert.Equal(WorldEngine.STATE_RUN, Engine().State);
		Assert.Equal(0, GameDataManager.Instance.Gold);

		GameDataManager.Instance.Gold = 75;
		Commands.Run("key Escape");
		Play.Press(Pause + "Button_Home");
		// The theme fades down from its 0.4.
		Assert.InRange(Sources()[0].volume, 0.3f, 0.4f);
		EngineLoop.Seconds(3f);
		Assert.Equal("Menus", EngineLoop.CurrentScene);
		Assert.Equal(75, PlayerPrefs.GetInt("STEALHEzGOLD"));

		Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		Commands.Run("key Escape");
		Commands.Run("key Escape");
		EngineLoop.Seconds(3f);
		Assert.Equal("Menus", EngineLoop.CurrentScene);

		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		Commands.Run("key Escape");
		Play.Press(Pause + "Button_Shop");
		Assert.Equal(WorldEngine.STATE_SHOP, engine.State);
		Assert.True(Play.Active("canvasShop(Clone)"));
	}

	[Fact]
	public void TheCameraFollowsThePlayerAndTheTurnButtonTurnsItAQuarterWhileTheBoardWaitsThenPlayGoesOn()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		Transform camera = Camera.main.transform;
		Vector3 offset = camera.position - PlayerPosition();
		engine.MyGameBoard.MyPlayer.SetTarget(LevelLoadingTests.Cell(3, 0), -1);
		EngineLoop.Seconds(2f);
		Assert.Equal(3f, Play.PlayerCell().x, 0);
		AssertNear(offset, camera.position - PlayerPosition(), 0.01f);

		engine.MyGameBoard.MyPlayer.SetTarget(LevelLoadingTests.Cell(3, 3), -1);
		Play.Press("CanvasInterface/Game_Screen/Button_Spin");
		Assert.Equal(WorldEngine.STATE_ROTATION_CAMERA, engine.State);
		Vector3 waiting = PlayerPosition();
		EngineLoop.Frames(20);
		Assert.Equal(waiting, PlayerPosition());
		EngineLoop.Seconds(1.5f);
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		EngineLoop.Seconds(2.5f);
		Assert.Equal(3f, Play.PlayerCell().y, 0);
		AssertNear(new Vector3(offset.z, offset.y, -offset.x), camera.position - PlayerPosition(), 0.01f);

		Play.Touch(5, 1);
		EngineLoop.Seconds(3f);
		AssertNear(new Vector2(5, 1), Play.PlayerCell(), 0.3f);
	}

	[Fact]
	public void TheZoomButtonZoomsOutWhileHeldAndACameraActionTravelsItToItsObjectAndBackToThePlayer()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0) + Obj("FAR", 5, 3, "", Act("CAMERA", 3000, "OBJECT:FAR")));
		Transform camera = Camera.main.transform, far = GameObject.Find("FAR").transform;
		Assert.Equal(CCamera.STATE_TRAVELLING, engine.MyCamera.State);
		EngineLoop.Frames(50);
		Vector3 atFar = camera.position - far.position;
		EngineLoop.Seconds(4f);
		Assert.Equal(CCamera.STATE_IDLE, engine.MyCamera.State);
		Assert.True(engine.Interaction);
		Vector3 atPlayer = camera.position - PlayerPosition();
		AssertNear(new Vector3(atPlayer.x, 0, atPlayer.z), new Vector3(atFar.x, 0, atFar.z), 0.2f);

		GameDataManager.Instance.EagleEye = 1;
		EngineLoop.Frames(1);
		float radius = engine.MyCamera.Radius;
		Assert.Equal("", Commands.Run("hold CanvasInterface/Game_Screen/Button_Zoom 1"));
		Assert.InRange(engine.MyCamera.Radius - radius, 1.5f, 1.9f);
		Assert.Equal(3 * engine.MyCamera.Radius, camera.position.y, 3);
		radius = engine.MyCamera.Radius;
		EngineLoop.Seconds(1f);
		Assert.Equal(radius, engine.MyCamera.Radius);

		// On level_5 the travel to the statue ends behind its message; after OK the camera stays on
		// the player.
		File.Delete(Play.PrefsFile);
		PlayerPrefs.FilePath = Play.PrefsFile;
		PlayerPrefs.SetString("STEALHEzCURRENT_LEVEL", "level_5.txt");
		Play.Start("Engine");
		EngineLoop.Seconds(11f);
		Play.Press("popUpInfoText(Clone)/Popup/Button_OK");
		camera = Camera.main.transform;
		atPlayer = camera.position - PlayerPosition();
		EngineLoop.Seconds(2.5f);
		AssertNear(atPlayer, camera.position - PlayerPosition(), 0.2f);
	}

	[Fact]
	public void ACameraTravelToTheOriginToTheSamePointOrToTheSameActorRunsAgainOnceTheLastOneHasEnded()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0) + Obj("FAR", 5, 3, ""));
		CCamera camera = engine.MyCamera;
		Action<Action> travels = request =>
		{
			request();
			Assert.Equal(CCamera.STATE_TRAVELLING, camera.State);
			EngineLoop.Seconds(3.5f);
			Assert.Equal(CCamera.STATE_IDLE, camera.State);
		};
		travels(() => camera.SetTravellingCamera(1f, Vector3.zero));
		travels(() => camera.SetTravellingCamera(1f, LevelLoadingTests.Cell(5, 3)));
		travels(() => camera.SetTravellingCamera(1f, LevelLoadingTests.Cell(5, 3)));
		travels(() => camera.SetTravellingCamera(1f, engine.MyGameBoard.GetActor("FAR")));
		travels(() => camera.SetTravellingCamera(1f, engine.MyGameBoard.GetActor("FAR")));
	}

	[Fact]
	public void TheChestZoomInAndOutAlsoChangeTheRadiusOfAFreeCamera()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		CCamera camera = engine.MyCamera;
		camera.Mode = CCamera.MODE_FREE;
		float radius = camera.Radius = 2 * camera.Radius;
		engine.ChangeStateTreasure();
		EngineLoop.Seconds(1f);
		Assert.Equal(WorldEngine.STATE_ZOOM_IN, engine.State);
		Assert.True(camera.Radius < radius - 1f, "the radius is still " + camera.Radius);
		EngineLoop.Seconds(3f);
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		Assert.InRange(camera.Radius, radius, radius + 1f);
	}

	[Fact]
	public void TheThemeMelodyLoopsTheEffectsPlayAndWithTheSoundOffNothingIsHeard()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		AudioSource melody = Sources()[0], effects = Sources()[1];
		Assert.Equal("gameMelodyDesert", melody.clip.name);
		Assert.True(melody.isPlaying && melody.loop);
		Assert.Equal(0.4f, melody.volume);
		Play.Press("CanvasInterface/Game_Screen/Button_Pause");
		Assert.Equal("gameFXSelection", effects.lastOneShot.name);
		Play.Press(Pause + "Button_Play");
		engine.GameLoseFall();
		EngineLoop.Frames(2);
		Assert.False(melody.isPlaying);
		Assert.Equal("gameMelodyLose", effects.lastOneShot.name);

		engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0));
		melody = Sources()[0];
		effects = Sources()[1];
		Play.Press("CanvasInterface/Game_Screen/Button_Pause");
		Play.Press(Pause + "Button_Sound");
		Play.Press(Pause + "Button_Play");
		engine.GameLoseFall();
		EngineLoop.Frames(2);
		Assert.Equal(0f, melody.volume);
		Assert.Equal("gameFXSelection", effects.lastOneShot.name);
	}

	// Draws a sprite at 100, 50 as its callers do, from OnGUI.
	public class SpriteDrawer : MonoBehaviour
	{
		public FrameSprite sprite;
		void OnGUI() { sprite.Render(100, 50); }
	}

	[Fact]
	public void ASpriteThatDoesNotLoopStaysOnItsLastFrameAndAFlippedOneIsMirroredInPlace()
	{
		Play.Start("Menus");
		GameObject go = new GameObject("Sprite");
		FrameSprite sprite = go.AddComponent<FrameSprite>();
		sprite.images = new[] { new Texture2D(20, 30), new Texture2D(20, 30), new Texture2D(20, 30) };
		sprite.animations = new[] { "0,2,0.1" };
		sprite.InitAnimation();
		sprite.ChangeAnimation(0, false, FrameSprite.ALIGN_TOP_LEFT, true);
		go.AddComponent<SpriteDrawer>().sprite = sprite;
		EngineLoop.Seconds(1f);
		GUI.Drawn drawn = GUI.LastFrame.Find(d => Array.IndexOf(sprite.images, d.texture) >= 0);
		Assert.Same(sprite.images[2], drawn.texture);
		Assert.Equal(new Rect(120, 50, -20, 30), drawn.rect);
	}

	[Fact]
	public void TheThemeFadesInAndStaysItsTimeAndAMessageScreenStaysItsTime()
	{
		Play.FirstStart("Engine");
		Assert.True(Play.Within(2f, () => GameObject.Find("presentationTheme(Clone)") != null));
		EngineLoop.Seconds(0.25f);
		Assert.InRange(GameObject.Find("presentationTheme(Clone)/Presentation").GetComponent<CanvasGroup>().alpha, 0.4f, 0.7f);
		EngineLoop.Seconds(2f);
		Assert.NotNull(GameObject.Find("presentationTheme(Clone)"));

		UnityEngine.Object.Instantiate(Engine().screenMessage).GetComponent<cScreenMessage>().Init(-1, "Two seconds", 2f);
		EngineLoop.Seconds(1.5f);
		Assert.Contains(GUI.LastFrame, d => d.text == "Two seconds");
	}

	[Fact]
	public void TheFirstLevelShowsItsHintAfterTwentySecondsOfPlayByItsIfAndPlayGoesOnAfterTheHintsTime()
	{
		Play.FirstStart("Engine");
		EngineLoop.Seconds(19f);
		WorldEngine engine = Engine();
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		EngineLoop.Seconds(6f);
		Assert.Equal(WorldEngine.STATE_MESSAGE, engine.State);
		Assert.Equal("HINT", engine.MyGameBoard.GetActor("SIGN").StateName);
		Assert.Equal("The way out is the door in the far corner", Play.Text("popUpInfoText(Clone)/Popup/Text_"));
		EngineLoop.Seconds(8f);
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		Assert.Null(GameObject.Find("popUpInfoText(Clone)"));
	}

	[Fact]
	public void TheActionsOfALevelSetAStateShowANumberDestroyAWallKillAnObjectAndTheirIfShowsTheImageMessageUntilOk()
	{
		WorldEngine engine = Play.Level(Open, "0 0 0 0 0 0\n0 0 0 1 0 0\n0 0 0 0 0 0\n0 0 0 0 0 0", Play.PlayerAt(0, 0)
			+ Obj("LAMP", 5, 0, "OFF,ON") + Obj("BOX", 5, 3, "")
			+ Obj("SCRIPT", 0, 3, "GO,DONE", Act("NUMBER", 0, "2:OBJECT:LAMP"), Act("DESTROY", 0, "3,1"), Act("KILL", 0, "BOX"), Act("SET", 0, "STATE,LAMP,ON"),
				If("AND,LAMP,STATE,==,ON", "true,SET,STATE,OWN,DONE"), Act("++REFERENCE", 0, "DONE", false), Act("MESSAGE", 0, "2:The lamp is on:-1")));
		EngineLoop.Seconds(1f);
		GameBoard board = engine.MyGameBoard;
		Assert.Equal("ON", board.GetActor("LAMP").StateName);
		Assert.Equal("DONE", board.GetActor("SCRIPT").StateName);
		Assert.Null(board.GetActor("BOX"));
		Assert.Null(GameObject.Find("BOX"));
		Assert.Null(GameObject.Find("WALL3,1"));
		Vector3 wall = LevelLoadingTests.Cell(3, 1), lamp = GameObject.Find("LAMP").transform.position;
		Assert.Equal(PathFindingMatrix.CELL_EMPTY, PathFindingMatrix.Instance.GetCellContentByRealPosition(wall.x, 0, wall.z));
		Assert.Single(EngineLoop.SceneObjects().FindAll(go => go.name == "number2"));
		Assert.Equal(lamp.x, GameObject.Find("number2").transform.position.x, 3);

		Assert.Equal(WorldEngine.STATE_MESSAGE, engine.State);
		PopUpInfoImage popUp = GameObject.Find("popUpInfoImage(Clone)").GetComponent<PopUpInfoImage>();
		Assert.Equal("The lamp is on", Play.Text("popUpInfoImage(Clone)/Popup/Text_"));
		Assert.Same(popUp.ImagesMessages[2], GameObject.Find("Image example").GetComponent<Image>().overrideSprite);
		EngineLoop.Seconds(5f);
		Assert.Equal(WorldEngine.STATE_MESSAGE, engine.State);
		Play.Press("popUpInfoImage(Clone)/Popup/Button_OK");
		EngineLoop.Seconds(1.2f);
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		Assert.Null(GameObject.Find("popUpInfoImage(Clone)"));
	}

	[Fact]
	public void AConditionNeedsItsFiveFieldsAndComparesStatesByNameLifeAndCompletedActionsAsWritten()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0) + Obj("A", 5, 0, "OFF,ON"));
		Actor a = engine.MyGameBoard.GetActor("A");
		Func<string, bool> check = data => new IfCondition(a, data).Check();
		Assert.True(check("AND,A,STATE,==,OFF"));
		Assert.True(check("AND,OWN,STATE,!=,ON"));
		Assert.False(check("AND,A,STATE,>,OFF"));
		Assert.False(check("AND,NOBODY,STATE,!=,ON"));
		Assert.True(check("AND,A,LIFE,==,100"));
		Assert.True(check("AND,NOBODY,LIFE,==,0"));
		Assert.False(check("AND,NOBODY,LIFE,!=,0"));
		a.CompleteActions = 4;
		Assert.True(check("AND,A,COMPLETE_ACTIONS,%,3#1"));
		Assert.False(check("AND,A,COMPLETE_ACTIONS,%,3#2"));
		Assert.True(check("AND,A,COMPLETE_ACTIONS,!=,3"));
		Assert.False(check("AND,A,STATE,=="));
		Assert.False(check("AND,A,COLOUR,==,OFF"));
		Assert.False(check("AND,A,STATE,~,OFF"));
		Assert.True(new IfCondition(a, "AND,A,STATE,==,OFF").AndOperator);
		Assert.False(new IfCondition(a, "and,A,STATE,==,OFF").AndOperator);
	}

	[Fact]
	public void AnIfJoinsItsConditionsFromLeftToRightAndRunsTheActionsOfTheResult()
	{
		WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0) + Obj("A", 5, 0, "OFF,ON") + Obj("B", 5, 1, "OFF,ON") + Obj("C", 5, 2, "OFF,ON")
			+ Obj("D", 5, 3, "WAIT,YES,NO") + Obj("T", 0, 3, "", If("OR,A,STATE,==,ON.OR,B,STATE,==,ON.AND,C,STATE,==,ON", "true,SET,STATE,D,YES.false,SET,STATE,D,NO")));
		GameBoard board = engine.MyGameBoard;
		Action<string, string, string, string> expect = (a, b, c, d) =>
		{
			board.GetActor("A").ChangeState(a);
			board.GetActor("B").ChangeState(b);
			board.GetActor("C").ChangeState(c);
			EngineLoop.Frames(2);
			Assert.Equal(d, board.GetActor("D").StateName);
		};
		expect("OFF", "OFF", "OFF", "NO");
		expect("ON", "OFF", "ON", "YES");
		expect("ON", "OFF", "OFF", "NO");
		expect("OFF", "ON", "ON", "YES");
	}

	[Fact]
	public void TheStudiosServerGetsTheLevelPlayedTheFeedbackFromItsPopUpAndTheLevelFailed()
	{
		List<string> posts = new List<string>();
		TcpListener server = StudioServer.Start(0, line => { lock (posts) posts.Add(line); });
		Func<int, List<string>> received = count =>
		{
			for (int i = 0; i < 200 && posts.Count < count; i++) System.Threading.Thread.Sleep(25);
			lock (posts) return new List<string>(posts);
		};
		try
		{
			Environment.SetEnvironmentVariable("WWW_SERVER", "127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
			WorldEngine engine = Play.Level(Open, NoWalls, Play.PlayerAt(0, 0) + Obj("ASK", 5, 3, "", Act("FEEDBACK", 0, "0:Tell us")));
			Assert.Equal(new[] { "POST " + CommController.URL_LEVEL_PLAYED.Substring(7) + ": level=\"test_level.txt\"" }, received(1));

			Assert.Equal(WorldEngine.STATE_QUIET, engine.State);
			Assert.Equal("Tell us", Play.Text("popUpFeebackText(Clone)/Popup/Text_"));
			Assert.Equal("", Commands.Run("type popUpFeebackText(Clone)/Popup/Text_Email me@example.org"));
			Assert.Equal("", Commands.Run("type popUpFeebackText(Clone)/Popup/Text_Feedback Fine, thanks"));
			Play.Press("popUpFeebackText(Clone)/Popup/Button_OK");
			Assert.Equal("POST " + CommController.URL_DEMO_COMPLETED.Substring(7) + ": email=\"me@example.org\", feedback=\"Fine, thanks\"", received(2)[1]);
			EngineLoop.Seconds(1.2f);
			Assert.Equal(WorldEngine.STATE_RUN, engine.State);
			Assert.True(GameDataManager.Instance.Steam);

			engine.GameLoseFall();
			EngineLoop.Seconds(3f);
			Assert.Equal("POST " + CommController.URL_LEVEL_FAILED.Substring(7) + ": level=\"test_level.txt\"", received(3)[2]);
		}
		finally { server.Stop(); }
	}

	[Fact]
	public void TheWalkthroughConfirmationOpensFromItsButtonCancelResumesAndAcceptMarksACheatAndOpensTheVideo()
	{
		Global.TimesFailedLevel = cInterface.FAIL_TIMES_TO_SHOW;
		Play.FirstStart("Engine");
		EngineLoop.Seconds(4f);
		WorldEngine engine = Engine();
		const string Popup = "canvasConfirmation(Clone)/Popup/";
		Play.Press("CanvasInterface/Game_Screen/Button_YouTube");
		Assert.Equal(WorldEngine.STATE_CONFIRMATION, engine.State);
		Assert.Equal("You are about to get help, but you will lose all gold bonus. Are you sure?", Play.Text(Popup + "Text_"));
		Play.Press(Popup + "Button_Cancel");
		EngineLoop.Seconds(1f);
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
		Assert.False(engine.Cheated);

		List<string> log = new List<string>();
		Action<string> output = Debug.Output;
		Debug.Output = log.Add;
		try
		{
			Play.Press("CanvasInterface/Game_Screen/Button_YouTube");
			Play.Press(Popup + "Button_Accept");
		}
		finally { Debug.Output = output; }
		Assert.True(engine.Cheated);
		Assert.Contains("Application.ExternalEval: window.open('" + cInterface.YOUTUBE_GAMEPLAY_LEVEL[0] + "','_blank')", log);
		Assert.Equal(WorldEngine.STATE_MESSAGE, engine.State);
		Assert.Equal("YouTube Level Walkthrough: " + cInterface.YOUTUBE_GAMEPLAY_LEVEL[0], Play.Text("popUpInfoText(Clone)/Popup/Text_"));
		Play.Press("popUpInfoText(Clone)/Popup/Button_OK");
		EngineLoop.Seconds(1.2f);
		Assert.Equal(WorldEngine.STATE_RUN, engine.State);
	}
}
