/*
 * Shows a theme picture that fades in over FADE_TIME, stays for a set time, fades out and then
 * asks WorldEngine to destroy it. It counts its own hold time, so no further call is needed after
 * ShowTheme.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresentationTheme : StateManager
{
	// states of the screen of presentation
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0;
	public const int STATE_SHOW = 1;
	public const int STATE_DISAPPEAR = 2;

	public const float TIME_TO_SHOW = 2.0f;

	// time to show message
	public const float FADE_TIME = 0.5f;
	
	public Sprite[] ImagesThemes;

	private Image m_imageContent;
	
	private float m_timeFade;
	private CanvasGroup m_canvasGroup;


	private float m_timeDisplayMessage = -1;

	// constructor
	public PresentationTheme()
	{
		ChangeState(STATE_NULL);
	}

	
	// Use this for initialization
	void Start()
	{ }

	// show text of 
	public void ShowTheme(int _theme, float _time)
	{
		m_imageContent = transform.Find("Presentation/ImageContent").GetComponent<Image>();
		m_imageContent.overrideSprite = ImagesThemes[_theme];

		// A time of zero or less falls back to TIME_TO_SHOW; e.g. _time 0 keeps the picture on
		// screen for about 0.5 + 2 + 0.5 = 3 seconds.
		if (_time > 0.0f)
		{
			m_timeDisplayMessage = _time;
		}
		else
		{
			m_timeDisplayMessage = TIME_TO_SHOW;
		}

		m_canvasGroup = transform.Find("Presentation").GetComponent<CanvasGroup>();

		ChangeState(STATE_SHOW);
	}

	private void Destroy()
	{
	}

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
			// m_timeFade is not reset in ShowTheme; it starts from 0 when the object is created
			// and is set back to 0 after each fade-out.
			m_timeFade += Time.deltaTime;
			if (m_timeFade > FADE_TIME)
			{	// time finish
				m_canvasGroup.alpha = 1.0f;
				if (m_timeDisplayMessage >= 0.0f)
				{
					// The hold time adds up in m_timeAcum and is compared against
					// m_timeDisplayMessage, rather than counted down.
					m_timeAcum+= Time.deltaTime;
					if (m_timeAcum > m_timeDisplayMessage)
					{
						m_timeFade = FADE_TIME;
						ChangeState(STATE_DISAPPEAR);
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
				WorldEngine.Instance.DestroyPresentationTheme();
			}
			else
			{
				m_canvasGroup.alpha = m_timeFade / FADE_TIME;
			}
			break;
		}
	}
}
