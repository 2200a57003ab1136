using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base info pop-up that shows a text, fades in, and closes on OK or after an optional display
/// time.
/// </summary>
public class PopUpInfoText : StateManager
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



	// constructor
	public PopUpInfoText()
	{
		ChangeState(STATE_NULL);
	}

	// Use this for initialization
	void Start()
	{ }

	public virtual void Destroy()
	{
		// The OK listener is removed first, so a reused screen registers it only once on the next
		// ShowText.
		if (m_okButton!=null)
		{
			m_okButton.onClick.RemoveAllListeners();
			m_okButton = null;
		}

		WorldEngine.Instance.DestroyMessageScreen();
	}
 
	// show text of 
	public void ShowText(string _text, float _time, bool _fade)
	{
		if (m_okButton==null)
		{
			m_okButton = transform.Find("Popup/Button_OK").GetComponent<Button>();
			m_okButton.onClick.AddListener(OkAction);
			m_textDescription = transform.Find("Popup/Text_").GetComponent<Text>();
			m_canvasGroup = transform.Find("Popup").GetComponent<CanvasGroup>();
		}

		m_text = _text;
		m_textDescription.text = m_text;
		// A negative _time keeps the message until OK is pressed.
		m_timeDisplayMessage = _time;
		m_fade = _fade;
		// Without fade the pop-up is fully visible at once, and m_timeFade starts at 1.0, so the
		// first frame already counts toward the display time.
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
		SoundController.Instance.PlaySoundSelection();

		// A fading pop-up runs the fade-out from 1.0. Any other pop-up vanishes and is destroyed
		// within this call.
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
			m_timeFade += Time.deltaTime;
			if (m_timeFade > FADE_TIME)
			{	// time finish
				m_canvasGroup.alpha = 1.0f;

				// reduce time to display message				
				if (m_timeDisplayMessage >= 0.0f)
				{
					// The timeout counts in m_timeAcum only once the pop-up is fully visible, so
					// with fade the 1 s fade-in comes on top of _time.
					m_timeAcum+= Time.deltaTime;
					if (m_timeAcum > m_timeDisplayMessage)
					{
						// The timeout takes the same close path as the button, including the
						// selection sound.
						OkAction();
					}
				}
			}
			else
			{
				m_canvasGroup.alpha = m_timeFade / FADE_TIME;
			}
			break;

		case STATE_DISAPPEAR:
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
