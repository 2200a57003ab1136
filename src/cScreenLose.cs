using UnityEngine;
using UnityEngine.UI;

// screen when the level finish
public class cScreenLose : StateManager
{
	// states of the screen of presentation
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0;
	public const int STATE_SHOW = 1;
	public const int STATE_DISAPPEAR = 2;
	
	public const float TIME_TO_SHOW = 2.0f;
	
	// time to show message
	public const float FADE_TIME = 2.0f;
	
	private float m_timeFade;
	private CanvasGroup m_canvasGroup;

	private float m_timeDisplayMessage = -1;
		
	// constructor
	public cScreenLose()
	{
		ChangeState(STATE_NULL);
	}
	
	// Use this for initialization
	void Start()
	{ }

	/// <summary>
	/// Init must run before Show, which uses the canvas group found here. Calling Init twice adds
	/// each button listener twice.
	/// </summary>
	public void Init()
	{
		m_canvasGroup = transform.Find("Content").GetComponent<CanvasGroup>();

		// add callbacks to events of buttons level
		Button b = transform.Find("Content/Base_Map/Button_Home").GetComponent<Button>();
		b.onClick.AddListener(delegate { PressHome(); });

		 b = transform.Find("Content/Base_Map/Button_Replay").GetComponent<Button>();
		b.onClick.AddListener(delegate { PressReplay(); });
	}
	
	public void Show()
	{
		m_canvasGroup.alpha = 0.0f;
		m_timeFade = 0.0f;
		// The failed level is reported each time Show is called.
		CommController.Instance.Request("EVENT_COMM_LEVEL_FAILED", GameDataManager.Instance.CurrentLevel);
		
		ChangeState(STATE_SHOW);
	}
	
	private void Destroy()
	{
	}

	#region ButtonsPlay
	public void PressHome()
	{
		SoundController.Instance.PlaySoundSelection();
		WorldEngine.Instance.ReturnMainMenu();
	}
	// button pressed
	public void PressReplay()
	{
		SoundController.Instance.PlaySoundSelection();
		WorldEngine.Instance.RestartLevel();
	}
	#endregion

	void OnGUI()
	{
		if (Event.current.type != EventType.Repaint)
			return;
		// logic of the different states
		Logic();
		switch(m_state)
		{				
		// showing screen
		case STATE_SHOW:
			// The screen only fades in over 2 s and then stays; the Home and Replay buttons are
			// the way out.
			m_timeFade += Time.deltaTime;
			if (m_timeFade > FADE_TIME)
			{	// time finish
				m_canvasGroup.alpha = 1.0f;
			}
			else
			{
				m_canvasGroup.alpha = m_timeFade / FADE_TIME;
			}
			break;
		}
	}
}
