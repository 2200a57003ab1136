using UnityEngine;
using UnityEngine.Events;

/**
 *
 * @brief      Allows control the interface.
 **/

public class cMap : StateManager
{
	//States members
	public const int STATE_NULL = -1;

	//References UI
	public GUISkin m_skin;
	public GUISkin m_skinInMap;
	public Texture2D m_uiFrame;

	public Texture2D m_grey;
	public Texture2D m_black;
	public Texture2D m_door;
	public Texture2D m_chest;
	public Texture2D m_enemy;
	public Texture2D m_player;

	//Texts
	public Texture2D m_textPressOnRoom;
	public Texture2D m_textPressToGo;

	//Rect references
	private Rect m_dimensionsButton;
	public const float BUTTON_SIZE = 0.1f;

	/**
	 *
	 * Constructor / Destructor Section.
	 *
	 **/

	public cMap()
	{
		ChangeState(STATE_NULL);
	}

	void Start()
	{
	}

	/**
	 *
	 * Initialize / Destroy Section.
	 *
	 **/

	public void Destroy()
	{
		
	}

	public void ActivationMap() 
	{
		// Reset the map camera before the map becomes visible.
		GameMapManager.Instance.ResetCamera();
		this.gameObject.SetActive(true);
	}

	/***
	 *
	 * Position of the map in the screen.
	 *
	 *
	 **/

	public bool CheckForbiddenPosition(float _posX, float _posY) 
	{
		//The position is checked height - y, because of the different referencial coords
		Vector2 position = new Vector2(_posX, Screen.height - _posY);

		//The screen zone of the back button
		if (m_dimensionsButton.Contains(position))
		{
			return true;
		}

		return false;
	}

	/**
	 *
	 * Normal Functions Section.
	 *
	 **/

	private void OnGUI()
	{
		// IMGUI draws in call order, so this full-screen background must come first, and
		// everything after it lands on top.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), WorldEngine.Instance.ColorMap);
		GUI.skin = m_skin;

		//Back arrow
		int dimension = (int)(Screen.width * BUTTON_SIZE);
		// The button is a square 10% of the screen width, offset by a fifth of its size. At 1920
		// wide that is 192 at (38, 38). CheckForbiddenPosition reads this rect, so it only covers
		// the button after the first OnGUI.
		m_dimensionsButton = new Rect(dimension / 5, dimension / 5, dimension, dimension);
		if (GUI.Button(m_dimensionsButton, string.Empty))
		{
			SoundController.Instance.PlaySoundSelection();
			WorldEngine.Instance.ChangeToRun();
		}

		// The map is drawn with its own skin, then the frame is drawn over it.
		GUI.skin = m_skinInMap;
		GameMapManager.Instance.RenderMap();
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_uiFrame);

		// The same rect is drawn as a button again, so it appears above the map and frame. Only
		// the first call has an action.
		GUI.skin = m_skin;

		//Fake
		if (GUI.Button(m_dimensionsButton, string.Empty))
		{
		}

		//Render texture
		GUI.DrawTexture(m_dimensionsButton, WorldEngine.Instance.IconBack);

		//Render the texts
		int width = 2 * Screen.width / 3;
		int height = Screen.height / 12;
		// The prompt area is two thirds of the width, right-aligned, one twelfth of the height,
		// and sits half its height above the bottom. At 1920x1080 it is (640, 945, 1280, 90).
		Rect rect = new Rect(Screen.width - width, Screen.height - height * 1.5f, width, height);

		//Message to indicate the player needs to press one room
		if (!GameDataManager.Instance.PressedMapRoom)
		{
			GUI.DrawTexture(rect, m_textPressOnRoom);
		}

		//Message to indicate the player needs to go to the other zone
		if (GameDataManager.Instance.Teleport && !GameDataManager.Instance.PressedToGo)
		{
			// Both prompts share one rect, so when both conditions hold, this one covers the
			// first.
			GUI.DrawTexture(rect, m_textPressToGo);
		}
	}
}
