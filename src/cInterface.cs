/*
 * Drives the in-game HUD. On its first OnGUI pass it looks up the Game_Screen buttons by child
 * path, wires their click handlers and loads the power panel through GameDataManager. After that,
 * each OnGUI pass fades the canvas group out while the game is neither running nor quiet.
 * Otherwise it shows the canvas, keeps the zoom button in step with EagleEye, drives camera zoom
 * while it is held, rebuilds the screen rectangles that Contains tests, and draws the boss life
 * bar with immediate-mode GUI. Init has to run before any method that touches the buttons, and
 * OnGUI guarantees this by calling it while m_canvasGroup is null.
 */
using GameChallenge;
using GameSocial;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/**
 *
 * @brief      Allows control the interface.
 **/

public class cInterface : StateManager
{
	//Global
	public const int FAIL_TIMES_TO_SHOW = 100000;
	public const int FAIL_TIMES_TO_POP_UP_INFO_ABOUT_FUCKING_BUTTON = 100000;

	//Actions
	public const int STATE_NULL = -1;

	//Element type of the trap death
	public const int DEATH_BLOCK = 0;
	public const int DEATH_SPIKES = 1;
	public const int DEATH_FIRE = 2;
	public const int DEATH_KILLED = 3;
	public const int DEATH_FALL = 4;

	//Enemy type ID
	public const int ENEMY_MINOTAUR = 0;
	public const int ENEMY_WARLOCK = 1;
	public const int ENEMY_ORC = 2;
	public const int ENEMY_WOLF = 3;
	public const int ENEMY_SKELETON = 4;

	//YouTube videos, Gameplay level by level
	public static readonly string[] YOUTUBE_GAMEPLAY_LEVEL = {
		"https://www.youtube.com/watch?v=eFZb-Dpi7Xs",
		"https://www.youtube.com/watch?v=-hUU8sns1H4",
		"https://www.youtube.com/watch?v=K2Jt2iIa3OY",
		"https://www.youtube.com/watch?v=701skXNWpac",
		"https://www.youtube.com/watch?v=mSBCk_UTZ5A",
		"https://www.youtube.com/watch?v=wNgtPqGGjqE",
		"https://www.youtube.com/watch?v=GiCycbPLomo",
		"https://www.youtube.com/watch?v=D6CSbgY7DzE",
		"https://www.youtube.com/watch?v=Cm6TirPOBIw",
		"https://www.youtube.com/watch?v=EEgjLa_f6p0",
		"https://www.youtube.com/watch?v=SVlq5DTxEDs",
		"https://www.youtube.com/watch?v=n2PDRC_c-Rw",
		"https://www.youtube.com/watch?v=YNvV_wqhuCQ",
		"https://www.youtube.com/watch?v=QejtcHJgU-Q",
		"https://www.youtube.com/watch?v=8H05pDkqEzA",
		"https://www.youtube.com/watch?v=l0fRmR3ZiPY",
		"https://www.youtube.com/watch?v=h-FLzrddDFY",
		"https://www.youtube.com/watch?v=jhKDWCPhidM",
		"https://www.youtube.com/watch?v=2J388bdoN8Q",
		"https://www.youtube.com/watch?v=KeQBeF5Q1JY",
		"https://www.youtube.com/watch?v=8Pu2030sWnE",
		"https://www.youtube.com/watch?v=1O2eMdxJqwo",
		"https://www.youtube.com/watch?v=Smddvmbr15U",
		"https://www.youtube.com/watch?v=N_AJTiXiPKs",
		"https://www.youtube.com/watch?v=FN6K2ZJ8fwI",
		"https://www.youtube.com/watch?v=PMcRC5gETwo",
		"https://www.youtube.com/watch?v=dlBlkaocxSg",
		"https://www.youtube.com/watch?v=q135-zeONHA",
		"https://www.youtube.com/watch?v=-Aj136hCL2s",
		"https://www.youtube.com/watch?v=3nJO4s-7zM0",
		"https://www.youtube.com/watch?v=hpfQUcX7-5w",
		"https://www.youtube.com/watch?v=z_XqHDqyp-4",
		"https://www.youtube.com/watch?v=Fd3AIBnylVU",
		"https://www.youtube.com/watch?v=kqDCliAPdYM",
		"https://www.youtube.com/watch?v=wGSVhKfgK0I",
		"https://www.youtube.com/watch?v=2BKm15iqMe8",
		"https://www.youtube.com/watch?v=Ka-QcoO3rk4",
		"https://www.youtube.com/watch?v=ghTqFn1_2LY",
		"https://www.youtube.com/watch?v=36Dup4BuPbA",
		"https://www.youtube.com/watch?v=mbBPu_pFR3k",
		"https://www.youtube.com/watch?v=I-u5k87b9O0",
		"https://www.youtube.com/watch?v=mVHYorbSMcM",
		"https://www.youtube.com/watch?v=jLqZlOwMu9I",
		"https://www.youtube.com/watch?v=sJGg-9zukdc",
		"https://www.youtube.com/watch?v=Z6qt7PI3PdY",
		"https://www.youtube.com/watch?v=HsaICLGfPJg",
		"https://www.youtube.com/watch?v=nPaqONPUJTY",
		"https://www.youtube.com/watch?v=-64L2yIuVCE",
		"https://www.youtube.com/watch?v=TmZec4FxQVg",
		"https://www.youtube.com/watch?v=Xym1b0tT5pU",
		"https://www.youtube.com/watch?v=_bJ5M09R1oE",
		"https://www.youtube.com/watch?v=4kFBYOC1UvE",
		"https://www.youtube.com/watch?v=HNWmrYrVKt0",
		"https://www.youtube.com/watch?v=yx607FRs1A4",
		"https://www.youtube.com/watch?v=WfpBK7f_ZFA",
		"https://www.youtube.com/watch?v=ConjmJGbdzU",
		"https://www.youtube.com/watch?v=KEQ8JHmiXFk",
		"https://www.youtube.com/watch?v=66cfW8nEkUE",
		"https://www.youtube.com/watch?v=dc4dxWAYXMw",
		"https://www.youtube.com/watch?v=tTxrwFqplqQ",
		"https://www.youtube.com/watch?v=2_sb-RHb2bs",
		"https://www.youtube.com/watch?v=eWCzHmglIss",
		"https://www.youtube.com/watch?v=UI8pe19dae4",
		"https://www.youtube.com/watch?v=eJRTVTRNg2U",
		"https://www.youtube.com/watch?v=lvRfoC3zjmA"
	};

	//Member
	private int m_separation;
	/// <summary>
	/// These rectangles are in GUI coordinates (y grows downward) and are rebuilt on every running
	/// OnGUI pass. Until that first pass they are zero-sized, so Contains returns false.
	/// </summary>
	private Rect m_rectHorizontal; //Pause, Zoom, Spin, YouTube
	private Rect m_rectHorizontalShop; //Power
	private Rect m_rectVertical; //Map

	//References
	public Sprite[] SpritesIconHabilities;

	/// <summary>
	/// Prefabs that are cloned on demand. The live clones are kept in the private fields below.
	/// </summary>
	public GameObject CanvasReportChallenge;
	public GameObject CanvasReportTroll;

	/// <summary>
	/// Created lazily by the report methods and AddTroll, then reused by later calls. Destroy
	/// destroys them and nulls them, so the next report builds a fresh one.
	/// </summary>
	private GameObject m_canvasReportChallenge;
	private GameObject m_canvasReportTroll;

	/// <summary>
	/// Filled by Init from fixed child paths and null before that. Every method that dereferences
	/// them depends on Init having run.
	/// </summary>
	private Button m_button_Pause;
	private Button m_button_Map;
	private Button m_button_Zoom;
	private Button m_button_Spin;
	private Button m_button_Power;
	private Button m_button_YouTube;

	/// <summary>
	/// Also serves as the init flag: Init returns early when it is set, and OnGUI calls Init while
	/// it is null.
	/// </summary>
	private CanvasGroup m_canvasGroup;

	//Boss dependences
	public Texture2D m_backgroundFour;
	public Texture2D m_backgroundEight;
	public Texture2D m_barLife;

	/// <summary>
	/// True between OnPressZoom and OnReleaseZoom. While it is set, OnGUI calls Zooming once per
	/// repaint event.
	/// </summary>
	private bool m_isZooming;
	/// <summary>
	/// Set by Init. The first running OnGUI pass then clears it and resets ActionSelected to ID_GO.
	/// </summary>
	private bool m_checkFirstSetUpPowerIcon;

	/**
	 *
	 * Constructor / Destructor Section.
	 *
	 **/

	public cInterface()
	{
		ChangeState(STATE_NULL);
	}

	/**
	 *
	 * Initialize / Destroy Section.
	 *
	 **/

	public void Init() 
	{
		// The early return keeps repeated calls from adding duplicate click listeners.
		if (m_canvasGroup != null) 
		{ return; }

		// If no CanvasGroup is found, Init stops before wiring anything, and OnGUI will call it
		// again on its next pass.
		m_canvasGroup = this.transform.Find("Game_Screen").GetComponent<CanvasGroup>();
		if (m_canvasGroup == null) 
		{ return; }

		m_button_Pause = this.transform.Find("Game_Screen/Button_Pause").GetComponent<Button>();
		m_button_Map = this.transform.Find("Game_Screen/Button_Map").GetComponent<Button>();
		m_button_Zoom = this.transform.Find("Game_Screen/Button_Zoom").GetComponent<Button>();
		m_button_Spin = this.transform.Find("Game_Screen/Button_Spin").GetComponent<Button>();
		m_button_Power = this.transform.Find("Game_Screen/Button_Power").GetComponent<Button>();
		m_button_YouTube = this.transform.Find("Game_Screen/Button_YouTube").GetComponent<Button>();

		//Load power panel
		GameDataManager.Instance.LoadPowerPanel(
		    this.transform.Find("Game_Screen/Power_Panel"),
		    this.transform.Find("Game_Screen/Power_Panel/ScrollRect/Group")
		);

		//Add event listener
		m_button_Pause.onClick.AddListener(PressPause);
		// The zoom button gets no click listener. CheckEagleEye shows or hides it, and zoom state
		// comes from OnPressZoom and OnReleaseZoom.
		m_button_Map.onClick.AddListener(PressMap);
		m_button_Spin.onClick.AddListener(PressSpin);
		m_button_Power.onClick.AddListener(PressPower);
		m_button_YouTube.onClick.AddListener(PressYouTube);

		// Uses the same threshold test as RecoverButtonYouTube.
		if (Global.TimesFailedLevel < FAIL_TIMES_TO_SHOW)
		{
			m_button_YouTube.gameObject.SetActive(false);
		}
		else
		{
			m_button_YouTube.gameObject.SetActive(true);
		}

		CheckEagleEye();

		m_checkFirstSetUpPowerIcon = true;
	}

	/// <summary>
	/// Assumes Init has run. The zoom button is forced active here, and CheckEagleEye hides it
	/// again on the next running OnGUI pass if EagleEye is zero.
	/// </summary>
	public void Destroy()
	{
		m_button_Zoom.transform.gameObject.SetActive(true);

		//Fucking Prefab
		if (m_canvasReportChallenge != null) 
		{ 
			Object.DestroyObject(m_canvasReportChallenge);
			m_canvasReportChallenge = null;
		}

		//Fucking Prefab
		if (m_canvasReportTroll != null) 
		{ 
			Object.DestroyObject(m_canvasReportTroll);
			m_canvasReportTroll = null;
		}
	}

	/// <summary>
	/// Shows the zoom button only when EagleEye is above zero. The activeSelf checks skip SetActive
	/// calls when the state would not change, since this runs on every running OnGUI pass.
	/// </summary>
	private void CheckEagleEye() 
	{
		if (GameDataManager.Instance.EagleEye > 0)
		{
			if (m_button_Zoom.transform.gameObject.activeSelf == false)
			{
				m_button_Zoom.transform.gameObject.SetActive(true);
			}
		}
		else
		{
			if (m_button_Zoom.transform.gameObject.activeSelf == true)
			{
				m_button_Zoom.transform.gameObject.SetActive(false);
			}
		}
	}

	/**
	 *
	 * Press Button Section.
	 *
	 **/

	public void OnPressZoom(UnityAction _event) 
	{ 
		// The parameter is ignored; this only sets the flag.
		m_isZooming = true;
		Debug.Log("cInterface::OnPressZoom");
	}

	public void OnReleaseZoom(GameObject _event) 
	{ 
		m_isZooming = false; 
		Debug.Log("cInterface::OnReleaseZoom");
	}

	private void PressPause() 
	{ 
		SoundController.Instance.PlaySoundSelection();
		WorldEngine.Instance.ShowPause();
	}

	private void PressMap() 
	{ 
		SoundController.Instance.PlaySoundSelection();
		WorldEngine.Instance.ChangeToMap();
	}

	private void PressSpin() 
	{ 
		SoundController.Instance.PlaySoundSelection();
		// The selection sound plays even when EnableActionsInterface refuses the rotation.
		if (WorldEngine.Instance.EnableActionsInterface())
		{
			WorldEngine.Instance.MyCamera.RotateCameraLeft();
		}
	}

	/// <summary>
	/// Toggles the power panel. Opening it resets the button to the no-power look, without changing
	/// ActionSelected, and hides the YouTube button until RecoverButtonYouTube runs. Closing it
	/// sets ActionSelected to ID_GO.
	/// </summary>
	private void PressPower() 
	{
		//Play sound
		SoundController.Instance.PlaySoundSelection();

		//The panel isn't shown
		if (!GameDataManager.Instance.IsShowingPowerPanel)
		{
			DisplayPowerSelectedGO();

			//Show the panel
			GameDataManager.Instance.ShowPowerPanel();

			//Hide the button to show the information about the youtube link
			m_button_YouTube.gameObject.SetActive(false);
		}
		//Hide the panel
		else
		{
			//Hide the panel
			GameDataManager.Instance.HidePowerPanel();

			//Set action as no powers selected
			GameDataManager.Instance.ActionSelected = GameDataManager.ID_GO;
		}
	}

	private void PressYouTube() 
	{
		//Show the confirmation screen
		WorldEngine.Instance.ShowConfirmationScreen();
	}

	/// <summary>
	/// Re-applies the visibility rule from Init, for example after PressPower has hidden the
	/// button.
	/// </summary>
	public void RecoverButtonYouTube()
	{
		if (Global.TimesFailedLevel < FAIL_TIMES_TO_SHOW)
		{
			m_button_YouTube.gameObject.SetActive(false);
		}
		else
		{
			m_button_YouTube.gameObject.SetActive(true);
		}
	}

	/**
	 *
	 * Update Actions Section.
	 *
	 **/

	private void DisplayPowerSelectedGO()
	{
		//Hide number, timer
		m_button_Power.transform.Find("Circle_Number").transform.gameObject.SetActive(false);
		// Index 0 of SpritesIconHabilities is the no-power icon.
		m_button_Power.transform.Find("Circle_Timer").transform.gameObject.SetActive(false);

		//Default icon of the power
		m_button_Power.transform.Find("Icon_Power").GetComponent<Image>().overrideSprite = SpritesIconHabilities[0];
	}

	/// <summary>
	/// _action indexes SpritesIconHabilities directly, so the array needs an entry for every action
	/// ID used.
	/// </summary>
	public void UpdateActionSelected(int _action)
	{
		//Set the icon as no power selected
		if (_action == GameDataManager.ID_GO)
		{
			DisplayPowerSelectedGO();
		}
		//Power selected
		else
		{
			//Set icon
			m_button_Power.transform.Find("Icon_Power").GetComponent<Image>().overrideSprite = SpritesIconHabilities[_action];

			//Display the number
			m_button_Power.transform.Find("Circle_Number").transform.gameObject.SetActive(true);
			// The unit count shown comes from ListActions at
			// GameDataManager.Instance.ActionSelected.
			m_button_Power.transform.Find("Circle_Number/Number").GetComponent<Text>().text = GameDataManager.Instance.ListActions[GameDataManager.Instance.ActionSelected].Units.ToString();

			//Hide the real time to recharge it
			m_button_Power.transform.Find("Circle_Timer").transform.gameObject.SetActive(false);
		}
	}

	//Display the recharge timer of the power
	public void ActivateTimerPower(int _time)
	{
		//Display the timer
		if (!m_button_Power.transform.Find("Circle_Timer").transform.gameObject.activeSelf)
		{
			// The timer circle is activated once; later calls only rewrite its number.
			m_button_Power.transform.Find("Circle_Timer").transform.gameObject.SetActive(true);
		}

		//Change the text
		m_button_Power.transform.Find("Circle_Timer/Number").GetComponent<Text>().text = _time.ToString();
	}

	/**
	 *
	 * Area Zone Section.
	 *
	 **/

	//The position is checked on the up left corner
	public bool Contains(Vector2 _position) 
	{
		// Check if the event was trigger inside one of buttons area
		// GUI coords have the y inverted
		Vector2 position = new Vector2(_position.x, Screen.height - _position.y);

		// Worked example with Screen.height 1080: a point at y 1000 becomes 80, which falls inside
		// a top rectangle such as Pause or Power.
		if (m_rectHorizontal.Contains(position))
		{
			return true;			
		}
		else if (m_rectVertical.Contains(position))
		{
			return true;
		}
		else if (m_rectHorizontalShop.Contains(position))
		{
			return true;
		}

		return false;
	}

	/**
	 *
	 * Challenge Section.
	 *
	 **/

	public void ReportChallengeComplete(string _text)
	{
		// Both challenge reports share this single pop-up instance.
		if (m_canvasReportChallenge == null)
		{
			m_canvasReportChallenge = Instantiate(CanvasReportChallenge);
		}

		m_canvasReportChallenge.GetComponent<PopUpReportChallenge>().ShowText(_text);
	}

	public void ReportChallengeState(string _text)
	{
		if (m_canvasReportChallenge == null)
		{
			m_canvasReportChallenge = Instantiate(CanvasReportChallenge);
		}

		m_canvasReportChallenge.GetComponent<PopUpReportChallenge>().ShowTextTimed(_text, -1);
	}

	public void AddTroll(string _type, int _death)
	{
		if (m_canvasReportTroll == null)
		{
			m_canvasReportTroll = Instantiate(CanvasReportTroll);
		}

		m_canvasReportTroll.GetComponent<PopUpReportTroll>().ShowTroll(_type, _death, -1);
	}

	/**
	 *
	 * Normal Functions Section.
	 *
	 **/

	private void OnGUI()
	{
		// Lazy initialization on the first GUI pass.
		if (m_canvasGroup == null)
		{
			Init();
		}

		// Returns before the rectangles are rebuilt, so Contains keeps using the values from the
		// last running pass.
		if (!WorldEngine.Instance.GameIsRunning() && !WorldEngine.Instance.GameIsQuiet())
		{
			if (m_canvasGroup.alpha != 0)
			{
				m_canvasGroup.alpha = 0; //OFF
			}
			return;
		}

		//Set icon
		if (m_checkFirstSetUpPowerIcon)
		{
			m_checkFirstSetUpPowerIcon = false;
			GameDataManager.Instance.ActionSelected = GameDataManager.ID_GO;
		}

		//Check for Eagle Eye achievment
		CheckEagleEye();

		if (m_canvasGroup.alpha != 1)
		{
			m_canvasGroup.alpha = 1; //ON
		}

		// OnGUI runs several times per frame (layout, input and repaint events), so filtering on
		// Repaint zooms once per frame.
		if (m_isZooming && Event.current.type == EventType.Repaint)
		{ 
			WorldEngine.Instance.MyCamera.Zooming();
		}

		if (m_canvasGroup != null) {
			// Worked example with height 1080: dimension is 186. The top-left strip is then 409.2
			// by 186, and the bottom-left strip starts at y 670.8 and is 186 wide and 409.2 tall.
			int dimension = (int)(Screen.height / 5.8f);
			float ratioButtons = 2.2f;
			m_rectHorizontal = new Rect(0, 0, ratioButtons * dimension, dimension); //Pause, (Info), Zoom, Spin
			m_rectVertical = new Rect(0, Screen.height - ratioButtons * dimension, dimension, ratioButtons * dimension);

			// Integer division, so 1080 gives 216. The power zone is a 216 square at the top
			// right, or a full-height column while the panel is open.
			dimension = Screen.height / 5;
			if (!GameDataManager.Instance.IsShowingPowerPanel)
			{
				m_rectHorizontalShop = new Rect(Screen.width - dimension, 0, dimension, dimension); //Power
			}
			else
			{
				m_rectHorizontalShop = new Rect(Screen.width - dimension, 0, dimension, Screen.height); //Power
			}
		}

		//Render the Boss Life
		int pos_x = 0;
		int pos_y = 0;

		// Worked example at 1920 by 1080 with TotalUnitsLife 8: each slot is 64 by 108, pos_x is
		// (1920 - 512) / 2 = 704 and pos_y is 72.
		if (WorldEngine.Instance.MyGameBoard.MyBoss != null && WorldEngine.Instance.MyGameBoard.MyBoss.Life > 0)
		{
			int dimension_x = Screen.width / 30;
			int dimension_y = Screen.height / 10;
			pos_x = (Screen.width - (WorldEngine.Instance.MyGameBoard.MyBoss.TotalUnitsLife * dimension_x)) / 2;
			pos_y = Screen.height / 15;

			int i = 0;
			// Integer division, so Life 35 draws 3 segments.
			int life = WorldEngine.Instance.MyGameBoard.MyBoss.Life / 10;

			if (WorldEngine.Instance.MyGameBoard.MyBoss.TotalUnitsLife > 4)
			{
				// The background extends 10 pixels past the slots on each side.
				GUI.DrawTexture(new Rect(pos_x - 10, pos_y, WorldEngine.Instance.MyGameBoard.MyBoss.TotalUnitsLife * dimension_x + 20, dimension_y), m_backgroundEight);
			}
			else
			{
				GUI.DrawTexture(new Rect(pos_x - 10, pos_y, WorldEngine.Instance.MyGameBoard.MyBoss.TotalUnitsLife * dimension_x + 20, dimension_y), m_backgroundFour);
			}

			for (i = 0; i < life; i++)
			{
				// Each segment is inset 4 pixels horizontally and 10 vertically within its slot.
				GUI.DrawTexture(new Rect(pos_x + 4, pos_y + 10, dimension_x - 8, dimension_y - 20), m_barLife);
				pos_x += dimension_x;
			}
		}
	}
}
