/*
 * Shows a challenge banner that fades in over FADE_TIME, stays up, then fades out and deactivates
 * its object. ShowText keeps the banner up until Disappear is called; ShowTextTimed also starts a
 * countdown, after which the banner fades out by itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpReportChallenge : StateManager
{
	// states of the screen of presentation
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0;
	public const int STATE_SHOW = 1;
	public const int STATE_DISAPPEAR = 2;

	// time to show message
	public const float FADE_TIME = 0.4f;
	public const float SHOW_TIME = 3.0f;
	
	protected Text m_textDescription;
	protected CanvasGroup m_canvasGroup;
	
	protected string m_text;
	private float m_timeFade = 0;



	protected float m_timeDisplayMessage = -1.0f;

	// constructor
	public PopUpReportChallenge()
	{
		ChangeState(STATE_NULL);
	}

	// Use this for initialization
	void Start()
	{ }

	// show text of 
	public void ShowText(string _text)
	{
		m_textDescription = transform.Find("Label_Challenge/Label/Text_").GetComponent<Text>();
		m_text = _text;
		m_textDescription.text = m_text;
		
		
		m_timeFade = 0.0f;
		m_timeDisplayMessage = -1.0f;
		m_canvasGroup = transform.Find("Label_Challenge").GetComponent<CanvasGroup>();

		gameObject.SetActive(true);

		ChangeState(STATE_SHOW);
	}

	public void ShowTextTimed(string _text, float _fadeTimeout)
	{
		m_textDescription = transform.Find("Label_Challenge/Label/Text_").GetComponent<Text>();
		m_text = _text;
		m_textDescription.text = m_text;		
		
		m_timeFade = 0.0f;
		// Passing -1 selects SHOW_TIME, so the banner stays for 3 seconds after fading in.
		m_timeDisplayMessage = (_fadeTimeout != -1.0f) ? _fadeTimeout:SHOW_TIME;
		m_canvasGroup = transform.Find("Label_Challenge").GetComponent<CanvasGroup>();
		
		gameObject.SetActive(true);
		
		ChangeState(STATE_SHOW);
	}
	
	public void Disappear()
	{
		// Starting at FADE_TIME makes the fade-out run alpha from 1 down to 0; with a 0.1 s frame
		// the timer goes from 0.4 to 0.3, giving alpha 0.75.
		m_timeFade = FADE_TIME;
		ChangeState(STATE_DISAPPEAR);
	}

	private void Destroy()
	{
	
		
	}

	void OnGUI()
	{
		// Timers advance only in the Repaint event, so each frame's deltaTime is counted once.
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
			// An alpha already at 1, as when a visible banner is shown again, skips the fade-in
			// and goes straight to the countdown.
			if (m_timeFade > FADE_TIME || (m_canvasGroup.alpha == 1.0f))
			{	// time finish
				m_canvasGroup.alpha = 1.0f;
				// reduce time to display message				
				if (m_timeDisplayMessage >= 0.0f)
				{
					// The countdown uses up m_timeDisplayMessage itself; a value of -1 leaves the
					// banner untimed.
					m_timeDisplayMessage-= Time.deltaTime;
					if (m_timeDisplayMessage <= 0.0f)
					{
						Disappear();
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
				// Once the object is inactive, OnGUI stops running until ShowText or ShowTextTimed
				// turns it back on.
				gameObject.SetActive(false);
			}
			else
			{
				m_canvasGroup.alpha = m_timeFade / FADE_TIME;
			}
			break;
		}
	}

}
