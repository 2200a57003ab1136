using UnityEngine;
using UnityEngine.UI;

// The scenes of the game, built as the editor would have saved them: their root objects and
// components, with blank placeholders for the canvases and art that this project lacks.
public static class Scenes
{
	public static void Register()
	{
		EngineLoop.RegisterScene("Menus", BuildMenus);
		EngineLoop.RegisterScene("VisualDebugging", VisualDebuggingScene.Build);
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
}
