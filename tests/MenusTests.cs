using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenusTests
{
	const string Settings = "CanvasSettings/Content/Base_Map/";

	[Fact]
	public void FirstStartShowsTheLogoOnceThenTheMainScreenWithTheStoredSound()
	{
		Play.FirstStart("Menus");
		PlayerPrefs.SetInt("KEY_SOUND", 0);
		Play.Start("Menus");
		Assert.True(Play.Active("CanvasLogo"));
		Assert.False(Play.Active("CanvasMain"));
		EngineLoop.Seconds(3.5f);
		Assert.True(Play.Active("CanvasMain"));
		Assert.False(Global.Sound);
		EngineLoop.LoadScene("Menus");
		EngineLoop.Frames(1);
		Assert.False(Play.Active("CanvasLogo"));
		Assert.True(Play.Active("CanvasMain"));
	}

	[Fact]
	public void TheSoundToggleFlipsTheIconsAndIsKeptForTheNextStart()
	{
		Play.FirstStart("Menus");
		EngineLoop.Seconds(3.5f);
		Play.Press("CanvasMain/Content/Button_Settings");
		Assert.True(Play.Active(Settings + "Label_Sound/Button_Sound/Icon_SoundOn"));
		Play.Press(Settings + "Label_Sound/Button_Sound");
		Assert.True(Play.Active(Settings + "Label_Sound/Button_Sound/Icon_SoundOff"));
		Assert.False(Play.Active(Settings + "Label_Sound/Button_Sound/Icon_SoundOn"));
		Play.Press(Settings + "Button_Close");
		Assert.True(Play.Active("CanvasMain"));

		Global.Sound = true;
		Play.Start("Menus");
		EngineLoop.Seconds(3.5f);
		Assert.False(Global.Sound);
		Play.Press("CanvasMain/Content/Button_Settings");
		Assert.True(Play.Active(Settings + "Label_Sound/Button_Sound/Icon_SoundOff"));
	}

	[Fact]
	public void ResetDataDeletesTheProgressOnlyWhenAccepted()
	{
		Play.FirstStart("Menus");
		PlayerPrefs.SetString("FIRST_GAME", "true");
		EngineLoop.Seconds(3.5f);
		Play.Press("CanvasMain/Content/Button_Settings");
		Play.Press(Settings + "Label_ResetData/Button_ResetData");
		Assert.Equal("Do you want to delete all your progress?", Play.Text("CanvasMessageAcceptCancel/Popup/Text_"));
		Play.Press("CanvasMessageAcceptCancel/Popup/Button_Cancel");
		Assert.False(Play.Active("CanvasMessageAcceptCancel"));
		Assert.True(PlayerPrefs.HasKey("FIRST_GAME"));

		Play.Press(Settings + "Label_ResetData/Button_ResetData");
		Play.Press("CanvasMessageAcceptCancel/Popup/Button_Accept");
		Assert.False(PlayerPrefs.HasKey("FIRST_GAME"));
		Assert.Equal("All your progress has been deleted.", Play.Text("CanvasMessageText/Popup/Text_"));
		Play.Press("CanvasMessageText/Popup/Button_OK");
		Assert.False(Play.Active("CanvasMessageText"));
	}

	[Fact]
	public void TheCreditsScrollByThemselvesAndBackOrEscapeReturnToSettings()
	{
		Play.FirstStart("Menus");
		EngineLoop.Seconds(3.5f);
		Play.Press("CanvasMain/Content/Button_Settings");
		Play.Press(Settings + "Label_Credits/Button_Credits");
		ScrollRect names = GameObject.Find("ScrollNames").GetComponent<ScrollRect>();
		EngineLoop.Seconds(3f);
		Assert.True(names.normalizedPosition.y < 0.95f);
		Play.Press("CanvasCredits/Content/Button_Back");
		Assert.True(Play.Active("CanvasSettings"));

		Play.Press(Settings + "Label_Credits/Button_Credits");
		Assert.Equal(1f, names.normalizedPosition.y);
		Commands.Run("drag 500 400 500 300");
		float dragged = names.normalizedPosition.y;
		EngineLoop.Seconds(2f);
		Assert.Equal(dragged, names.normalizedPosition.y);
		Commands.Run("key Escape");
		Assert.True(Play.Active("CanvasSettings"));
	}

	[Fact]
	public void PlayShowsTheStoryOnAFirstGameThenLoadsTheEngineScene()
	{
		Play.FirstStart("Menus");
		EngineLoop.Seconds(3.5f);
		Play.Press("CanvasMain/Content/Button_Play");
		Assert.True(Play.Active("CanvasStory"));
		Play.Press("CanvasStory/Content/Button_Continue");
		Assert.True(Play.Active("CanvasLoading"));
		EngineLoop.Seconds(5f);
		Assert.Equal("Engine", EngineLoop.CurrentScene);
	}

	[Fact]
	public void PlayOnALaterGameGoesStraightToLoading()
	{
		Play.FirstStart("Menus");
		PlayerPrefs.SetString("FIRST_GAME", "true");
		EngineLoop.Seconds(3.5f);
		Play.Press("CanvasMain/Content/Button_Play");
		Assert.False(Play.Active("CanvasStory"));
		Assert.True(Play.Active("CanvasLoading"));
	}

	[Fact]
	public void EscapeInTheSettingsGoesBackToTheMainScreenWhereEscapeQuits()
	{
		Play.FirstStart("Menus");
		EngineLoop.Seconds(3.5f);
		Play.Press("CanvasMain/Content/Button_Settings");
		Commands.Run("key Escape");
		Assert.False(EngineLoop.QuitRequested);
		Assert.True(Play.Active("CanvasMain"));
		Commands.Run("key Escape");
		Assert.True(EngineLoop.QuitRequested);
	}
}
