using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Feedback pop-up with email and comment fields. It fades in over FADE_TIME, and OK sends both
/// fields before fading out and destroying itself.
/// </summary>
public class PopUpFeedbackText : StateManager
{
	// states of the screen of presentation
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0;
	public const int STATE_SHOW = 1;
	public const int STATE_DISAPPEAR = 2;

	// time to show message
	public const float FADE_TIME = 1.0f;
 
	protected Text m_textDescription;
	protected Button m_okButton;
	protected CanvasGroup m_canvasGroup;

	protected string m_text;
	protected float m_timeDisplayMessage = -1.0f;

	private float m_timeFade = 0;
	private bool m_fade = true;

	protected InputField m_textEmail;
	protected InputField m_textFeedback;



	// constructor
	public PopUpFeedbackText()
	{
		ChangeState(STATE_NULL);
	}

	// Use this for initialization
	void Start()
	{ }

	/// <summary>
	/// Drops the OK listener before asking the world engine to remove the screen, so the next
	/// ShowText looks the children up again and adds the listener only once.
	/// </summary>
	public virtual void Destroy()
	{
		if (m_okButton!=null)
		{
			m_okButton.onClick.RemoveAllListeners();
			m_okButton = null;
		}

		WorldEngine.Instance.DestroyFeedbackScreen();
	}
 
	// show text of 
	public void ShowText(string _text)
	{
		// Children are looked up once, and m_okButton marks that the lookup has run.
		if (m_okButton==null)
		{
			m_okButton = transform.Find("Popup/Button_OK").GetComponent<Button>();
			m_okButton.onClick.AddListener(OkAction);
			m_textDescription = transform.Find("Popup/Text_").GetComponent<Text>();
			m_textEmail = transform.Find("Popup/Text_Email").GetComponent<InputField>();
			m_textFeedback = transform.Find("Popup/Text_Feedback").GetComponent<InputField>();			
			m_canvasGroup = transform.Find("Popup").GetComponent<CanvasGroup>();
		}

		m_text = _text;
		m_textDescription.text = m_text;
		// Fade is always forced on here, so the else branch below is never taken.
		m_fade = true;
		if(m_fade)
		{	// no message is showed, the screen is in black
			m_timeFade = 0.0f;
			m_canvasGroup.alpha = 0.0f;
		}
		else
		{	// no message is showed, the screen is in black, nerver fade screen
			m_timeFade = 1.0f;
			m_canvasGroup.alpha = 1.0f;
		}

		ChangeState(STATE_SHOW);
	}

	protected void OkAction()
	{
		// A press while fading out is ignored, so the feedback is sent once.
		if (m_state == STATE_DISAPPEAR) return;
		SoundController.Instance.PlaySoundSelection();
		// The email and feedback text are sent on the OK press, before the fade-out starts.
		CommController.Instance.Request("EVENT_COMM_DEMO_COMPLETED",m_textEmail.text,m_textFeedback.text);

		if (m_fade)
		{	// no message is showed, the screen is in black
			m_timeFade = 1.0f;
			ChangeState(STATE_DISAPPEAR);
		}
		else
		{
			m_canvasGroup.alpha = 0.0f;
			m_timeFade = 0.0f;
			ChangeState(STATE_NULL);
			Destroy();
		}
	}

	void OnGUI()
	{
		if (Event.current.type != EventType.Repaint)
			return;
		// logic of the different states
		Logic();
		switch(m_state)
		{
		// loading the screen
		case STATE_LOAD:
			if (m_text!=null)
			{
				ChangeState(STATE_SHOW);
			}
			break;

		case STATE_SHOW:
			// Alpha rises linearly, so 0.5 s into the fade gives 0.5 / 1.0 = 0.5; past FADE_TIME
			// it is held at 1.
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

		case STATE_DISAPPEAR:
			// The fade-out counts down from the 1.0 set in OkAction, and the screen is destroyed
			// once it drops below zero.
			m_timeFade -= Time.deltaTime;
			if (m_timeFade < 0.0f)
			{	// time finish
				m_canvasGroup.alpha = 0.0f;
				m_timeFade = 0.0f;
				ChangeState(STATE_NULL);
				Destroy();
			}
			else
			{
				m_canvasGroup.alpha = m_timeFade / FADE_TIME;
			}
			break;
		}
	}
}
