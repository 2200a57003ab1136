using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The scenes of the game, built as the editor would have saved them: their root objects and
// components, with blank placeholders for the canvases and art that this project lacks.
public static class Scenes
{
	public static void Register()
	{
		EngineLoop.RegisterScene("Menus", BuildMenus);
		EngineLoop.RegisterScene("VisualDebugging", VisualDebuggingScene.Build);
		EngineLoop.RegisterScene("Engine", BuildEngine);
	}

	// A canvas that the scripts find by name; its children are blank placeholders made when looked up.
	static GameObject Canvas(string name)
	{
		GameObject canvas = EngineLoop.Placeholder(name);
		canvas.AddComponent<Canvas>();
		return canvas;
	}

	static void BuildMenus()
	{
		GameObject camera = new GameObject("CameraMenu");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>().clip = new AudioClip { name = "MainMenuMelody", length = 60f };
		camera.AddComponent<AudioSource>().clip = new AudioClip { name = "Select", length = 0.2f };
		camera.AddComponent<MenusScript>().ImageMenuLoading = new Texture2D(1, 1);

		Canvas("CanvasLogo");
		Canvas("CanvasMain");
		GameObject credits = Canvas("CanvasCredits");
		GameObject names = new GameObject("ScrollNames");
		names.transform.SetParent(credits.transform.Find("Content"), false);
		names.AddComponent<ScrollCredits>();
		Canvas("CanvasSettings");
		Canvas("CanvasLoading");
		Canvas("CanvasStory");
		Canvas("CanvasMessageAcceptCancel");
		Canvas("CanvasMessageText");
	}

	// The level files shipped with the game (src/Levels), as the scene's TextAssets.
	public static string LevelsFolder = Path.Combine(AppContext.BaseDirectory, "Levels");

	// The prefabs whose game script the code takes from their copies.
	static readonly Dictionary<string, Type> s_prefabScripts = new Dictionary<string, Type>
	{
		{ "canvasShop", typeof(cShop) }, { "canvasPause", typeof(cPause) }, { "screenMap", typeof(cMap) },
		{ "canvasLoading", typeof(LoadingController) }, { "presentationTheme", typeof(PresentationTheme) },
		{ "screenLose", typeof(cScreenLose) }, { "canvasChallenge", typeof(cChallenges) },
		{ "canvasConfirmation", typeof(cConfirmation) }, { "canvasBloodEffect", typeof(BloodEffect) },
		{ "popUpInfoText", typeof(PopUpInfoText) }, { "popUpInfoImage", typeof(PopUpInfoImage) },
		{ "popUpFeebackText", typeof(PopUpFeedbackText) }, { "screenMessage", typeof(cScreenMessage) },
		{ "screenPresentation", typeof(cScreenPresentation) }, { "screenPause", typeof(cScreenPause) },
		{ "CanvasReportChallenge", typeof(PopUpReportChallenge) }, { "CanvasReportTroll", typeof(PopUpReportTroll) },
		{ "emptyCollider", typeof(EmptyCollider) }, { "floorCollider", typeof(EmptyCollider) }, { "holeCollider", typeof(HoleCollider) },
		{ "PlaneAreaVision", typeof(PlaneFromPoly) },
		{ "itemCracker", typeof(Cracker) }, { "itemGranade", typeof(Granade) }, { "itemShuriken", typeof(Shuriken) },
		{ "itemVortex", typeof(Vortex) }, { "itemEnemyFireWarlock", typeof(FireWarlock) }, { "itemEnemyOrcWave", typeof(OrcWave) },
		{ "itemEnemyMeteor", typeof(FireBoss) }, { "itemGold", typeof(Generic) }, { "itemJump", typeof(Generic) },
		{ "itemInvisibility", typeof(Generic) }, { "itemIndestructible", typeof(Generic) }, { "itemCompleted", typeof(Generic) },
		{ "itemSteam", typeof(Generic) }, { "habilityStrength", typeof(Generic) }, { "habilityZoom", typeof(Generic) },
		{ "habilityTeleport", typeof(Generic) },
	};

	// A blank prefab: a canvas for the 2D screens, else a unit cube with a box collider.
	static GameObject BlankPrefab(string name)
	{
		// The conveyor looks up its tiles by name until one is missing, so its blank makes up no child.
		GameObject prefab = name == "mainTrasport" ? EngineLoop.Prefab(name) : EngineLoop.PlaceholderPrefab(name);
		Type script;
		if (name.StartsWith("canvas", StringComparison.OrdinalIgnoreCase) || name.StartsWith("screen") || name.StartsWith("popUp") || name.StartsWith("presentation"))
			prefab.AddComponent<Canvas>();
		// The bases under the spikes and the objects are models, and the effects particles, without a
		// collider of their own.
		else if (name != "mainBaseSpikes" && name != "mainObjectBases" && !name.StartsWith("fx") && !name.Contains("Effect"))
		{
			prefab.AddComponent<BoxCollider>();
			// The actors, board objects (the named ones too) and items that the code moves carry a body.
			if (name.StartsWith("main") || name.StartsWith("item") || name == "BALL" || name.StartsWith("CHAIR") || name.StartsWith("ROCK_"))
			{
				Rigidbody body = prefab.AddComponent<Rigidbody>();
				// The player stands upright (Player.FreeControl lets it turn for a moment).
				body.freezeRotation = name.StartsWith("mainPlayer");
				// The cracker and the granade are thrown by a push and fall to the floor.
				bool thrown = name == "itemCracker" || name == "itemGranade";
				body.isKinematic = !thrown;
				body.useGravity = thrown;
			}
			// The walls carry a body too, which a vortex sets loose.
			if (name.StartsWith("Walls")) prefab.AddComponent<Rigidbody>().isKinematic = true;
			// An item's look, which the screen print names.
			if (name.StartsWith("item") || name.StartsWith("hability")) prefab.AddComponent<MeshRenderer>().material = new Material { name = name };
			// The player and the enemies are on the layer that the sight and path rays leave out; an
			// enemy's box is a trigger, which tells it what it runs into.
			if (name.StartsWith("mainPlayer") || name == "mainEnemy") prefab.layer = LayerMask.NameToLayer("Ignore Raycast");
			if (name == "mainEnemy") prefab.GetComponent<Collider>().isTrigger = true;
		}
		// The triggers that follow what moves over the cells, and the holes, on the layers that the
		// touch ray leaves out.
		if (name == "emptyCollider" || name == "floorCollider" || name == "holeCollider")
		{
			prefab.GetComponent<Collider>().isTrigger = true;
			prefab.layer = LayerMask.NameToLayer(name == "holeCollider" ? "Hole" : "Switch");
		}
		if (s_prefabScripts.TryGetValue(name, out script))
			FillAssets((MonoBehaviour)prefab.AddComponent(script));
		// The picture of the image pop-up, which its script looks up by name in the scene.
		if (name == "popUpInfoImage")
			prefab.transform.Find("Popup/Base_Map/Image example");
		return prefab;
	}

	// Fills a script's asset fields as the scene would: prefabs, textures, fonts, materials, sounds.
	static void FillAssets(MonoBehaviour script)
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (f.GetValue(script) != null) continue;
			if (f.FieldType == typeof(GameObject)) f.SetValue(script, BlankPrefab(f.Name));
			else if (f.FieldType == typeof(GameObject[]))
			{
				GameObject[] prefabs = new GameObject[8];
				for (int i = 0; i < prefabs.Length; i++) prefabs[i] = BlankPrefab(f.Name);
				f.SetValue(script, prefabs);
			}
			else if (f.FieldType == typeof(Texture2D)) f.SetValue(script, new Texture2D(1, 1) { name = f.Name });
			else if (f.FieldType == typeof(Font)) f.SetValue(script, new Font { name = f.Name, material = new Material { mainTexture = new Texture2D(1, 1) } });
			else if (f.FieldType == typeof(Material)) f.SetValue(script, new Material { name = f.Name });
			else if (f.FieldType == typeof(PhysicMaterial)) f.SetValue(script, new PhysicMaterial { name = f.Name });
			else if (f.FieldType == typeof(GUISkin)) f.SetValue(script, new GUISkin { name = f.Name });
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(script, new AudioClip { name = f.Name });
			// As many pictures as the code indexes: the image pop-up reads up to ImagesMessages[23].
			else if (f.FieldType == typeof(Sprite[]))
			{
				Sprite[] sprites = new Sprite[24];
				for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite();
				f.SetValue(script, sprites);
			}
		}
	}

	static void BuildEngine()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		WorldEngine engine = camera.AddComponent<WorldEngine>();
		List<TextAsset> levels = new List<TextAsset>();
		foreach (string file in Directory.GetFiles(LevelsFolder, "*.txt"))
			levels.Add(new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(file) });
		engine.levelsData = levels.ToArray();
		// The empty object that an actor's red sight line hangs from.
		engine.objectNothing = EngineLoop.Prefab("objectNothing");
		FillAssets(engine);
		// The plain enemy's model plays named clips (Animation); the other kinds' models are Animators.
		EngineLoop.Prefab("Model", typeof(Animation)).transform.SetParent(engine.mainEnemy[0].transform, false);

		GameObject ui = EngineLoop.Placeholder("CanvasInterface");
		ui.AddComponent<Canvas>();
		FillAssets(ui.AddComponent<cInterface>());
		// The zoom button's event trigger: the camera zooms while a finger holds the button.
		EventTrigger.Entry down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown }, up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
		down.callback.AddListener(data => engine.OnPressZoom());
		up.callback.AddListener(data => engine.OnReleaseZoom());
		ui.transform.Find("Game_Screen/Button_Zoom").gameObject.AddComponent<EventTrigger>().triggers.AddRange(new[] { down, up });
	}
}
