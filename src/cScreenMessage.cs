using UnityEngine;

// screen to show a message
public class cScreenMessage : StateManager
{
	// states of the message screen
	public const int STATE_NULL = -1;
	public const int STATE_APPEAR = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_DISAPPEAR = 2;
	

    /// <summary>
    /// These sizes are fixed when the component is created and do not follow later resolution
    /// changes.
    /// </summary>
    private int WIDTH_BUTTON = Screen.width/5;
    private int HEIGHT_BUTTON = Screen.height/8;
	
	// skin to the buttons in the game
	public GUISkin m_background;

	private int WIDTH_MESSAGE = (int)(Screen.width/1.5f);
	private int HEIGHT_MESSAGE = (int)(Screen.height/2.0f);
	
	private int m_type = -1;
	private string m_message = string.Empty;
	private float m_timeDisplayMessage = -1.0f;
	
	// constructor
	public cScreenMessage()
	{
		// change state to null
		ChangeState(STATE_NULL);
	}

	// Use this for initialization
	void Start()
	{ }

	public void Init(int _type, string _message, float _time)
	{
		m_type = _type;
		m_message = _message;
		m_timeDisplayMessage = _time;
		
		// change state
		ChangeState(STATE_IDLE);
	}
	
	// destructor
	private void Destroy()
	{ }
	
	void OnGUI()
	{		
		GUI.skin = m_background;

		// logic of the different states
		Logic();
		
		switch(m_state)
		{
		case STATE_APPEAR:
				
			break;
			
		case STATE_IDLE:
			int posX = (Screen.width - WIDTH_MESSAGE)/2;
			// The box sits one button height below the top, and the button two heights above the
			// bottom. On a 1080-high screen that puts the box at y=135 and the button at y=810.
			int posY = HEIGHT_BUTTON;
			GUI.Box(new Rect(posX, posY, WIDTH_MESSAGE, HEIGHT_MESSAGE),m_message);

			posX = (Screen.width - WIDTH_BUTTON)/2;
			posY = (Screen.height - 2 * HEIGHT_BUTTON);

			// OK (in the click's own event) removes the screen and returns; the timeout counts in the
			// Repaint event.
			if (GUI.Button(new Rect(posX, posY, WIDTH_BUTTON, HEIGHT_BUTTON),"OK"))
			{
				WorldEngine.Instance.DestroyMessageScreen();
				return;
			}

			// A negative time keeps the message until OK is pressed.
			if (m_timeDisplayMessage >= 0.0f && Event.current.type == EventType.Repaint)
			{
				m_timeAcum+= Time.deltaTime;
				if (m_timeAcum> m_timeDisplayMessage)
				{
					ChangeState(STATE_NULL);
					WorldEngine.Instance.DestroyMessageScreen();
				}
			}
		break;
			
		case STATE_DISAPPEAR:
				
		break;
			
		}
    }
}
