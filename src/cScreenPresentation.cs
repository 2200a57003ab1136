using UnityEngine;

// presentation screen of the level
public class cScreenPresentation : StateManager
{
	public const int STATE_NULL = -1;
	
	
	public const int WIDTH_BUTTON = 500;
	public const int HEIGHT_BUTTON = 200;
	
	// skin to the buttons in the game
	public GUISkin m_background;

	public Texture m_blue;

	
	// constructor
	public cScreenPresentation()
	{
		// change state to null
		ChangeState(STATE_NULL);
	}
	
	// Use this for initialization
	public void Start()
	{ }
	
	// destructor
	private void Destroy()
	{
		// destroy the game object itself
		Destroy(gameObject.gameObject);


	}
	
	void OnGUI()
	{
		GUI.skin = m_background;
	
		// The texture is drawn under a button with the same rect, a quarter of the way down the
		// screen, so it acts as the button's background.
		GUI.DrawTexture(new Rect((Screen.width- WIDTH_BUTTON)/2, Screen.height/4, WIDTH_BUTTON, HEIGHT_BUTTON),m_blue);

		// Global.Level is shown plus one, so level 0 reads "LEVEL 1".
		if (GUI.Button(new Rect((Screen.width- WIDTH_BUTTON)/2, Screen.height/4, WIDTH_BUTTON, HEIGHT_BUTTON),"LEVEL "+(Global.Level+1)+"\n INTERACTION WITH MOUSE \n 1-SELECT A POINT TO GO \n 2-GO TO THE GREEN CUBES TO OTHER LEVELS"))
		{
			WorldEngine.Instance.ChangeState(WorldEngine.STATE_RUN);

			// The object is destroyed after the state change, which ends these OnGUI calls.
			Destroy();
		}
	}
}
