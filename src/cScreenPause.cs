using UnityEngine;

// pause screen of the game
public class cScreenPause : StateManager
{
	public const int STATE_NULL = -1;
	
	
	public const int WIDTH_BUTTON = 300;
	public const int HEIGHT_BUTTON = 100;
	
	// skin to the buttons in the game
	public GUISkin m_background;
	
	// constructor
	public cScreenPause()
	{
		// change state to null
		ChangeState(STATE_NULL);
	}
	
	// Use this for initialization
	void Start()
	{ }
	
	// destructor
	private void Destroy()
	{ }
	
	void OnGUI()
	{
		GUI.skin = m_background;
	
		// A fixed 300x100 button centred on screen; pressing it sets world engine state 2.
		if (GUI.Button(new Rect((Screen.width - WIDTH_BUTTON)/2, (Screen.height - HEIGHT_BUTTON)/2, WIDTH_BUTTON, HEIGHT_BUTTON),"RESUME"))
		{
			WorldEngine.Instance.ChangeState(WorldEngine.STATE_RUN);
		}
		
	}
}
