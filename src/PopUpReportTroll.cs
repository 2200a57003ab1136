/*
 * Shows a banner reporting how a creature was trolled or killed, with a picture chosen by creature
 * type and cause of death. The banner fades in from transparent over FADE_TIME, stays for a set
 * time, then fades out and deactivates its object. Disappear can start the fade-out early.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpReportTroll : StateManager
{
	// states of the screen of presentation
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0;
	public const int STATE_SHOW = 1;
	public const int STATE_DISAPPEAR = 2;

	// time to show message
	public const float FADE_TIME = 0.5f;
	public const float SHOW_TIME = 3.0f;

	public const int DEATH_BLOCK = 0;
	public const int DEATH_SPIKES = 1;
	public const int DEATH_FIRE = 2;
	public const int DEATH_KILLED = 3;
	public const int DEATH_FALL = 4;

	public const int ENEMY_MINOTAUR = 0;
	public const int ENEMY_WARLOCK = 1;
	public const int ENEMY_ORC = 2;
	public const int ENEMY_WOLF = 3;
	public const int ENEMY_SKELETON = 4;

	public Sprite[] MinotaurTrolled;
	public Sprite[] WarlockTrolled;
	public Sprite[] OrcTrolled;
	public Sprite[] WolfTrolled;
	public Sprite[] SkeletonTrolled;

	protected Text m_textDescription;
	protected CanvasGroup m_canvasGroup;

	protected string m_text;
	private float m_timeFade = 0;

	protected float m_timeDisplayMessage = -1.0f;
	private Image m_imageContent;

	// constructor
	public PopUpReportTroll()
	{
		ChangeState(STATE_NULL);
	}

	// Use this for initialization
	void Start()
	{ }

	// show text of 
	public void ShowTroll(string _type, int _death, float _timeDisplayMessage)
	{
		// A call is ignored while the banner is fading in or fully shown; during the fade-out a
		// call restarts it, because alpha is reset to 0 below.
		if (m_state == STATE_SHOW) return;

		m_textDescription = transform.Find("Label_Trolled/Label/Text_").GetComponent<Text>();
	
		m_timeFade = 0.0f;
		m_timeDisplayMessage = -1.0f;
		m_canvasGroup = transform.Find("Label_Trolled").GetComponent<CanvasGroup>();
		m_canvasGroup.alpha = 0.0f;

		// Passing -1 selects SHOW_TIME, so the banner stays for 3 seconds after fading in.
		m_timeDisplayMessage = (_timeDisplayMessage != -1.0f) ? _timeDisplayMessage:SHOW_TIME;

		m_imageContent = transform.Find("Label_Trolled/Label/Image_Trolled").GetComponent<Image>();

		// The cause picks the caption and a sprite index: fall 0, spikes 1, block 2, fire 3, and
		// minotaur, warlock or orc all 4. Any other cause keeps "TROLLED CREATURE" with index 0.
		// Each sprite array therefore needs five entries when a killer cause is used.
		int _image = 0;
		m_text = "TROLLED CREATURE";
		switch(_death)
		{
			case GoalData.DIE_BY_FALL:
				m_text = "TROLLED BY FALL";
			_image = 0;
			break;
			
			case GoalData.DIE_BY_SPIKES:
				m_text = "TROLLED BY SPIKES";
			_image = 1;
			break;
			
			case GoalData.DIE_BY_BLOCK:
				m_text = "TROLLED BY BLOCK";
			_image = 2;
			break;
			
			case GoalData.DIE_BY_FIRE:
				m_text = "TROLLED BY FIRE";
			_image = 3;
			break;

			case GoalData.DIE_BY_MINOTAUR:
				m_text = "KILLED BY MINOTAUR";
			_image = 4;
			break;
			
			case GoalData.DIE_BY_WARLOCK:
				m_text = "KILLED BY WARLOCK";
			_image = 4;
			break;
			
			case GoalData.DIE_BY_ORC:
				m_text = "KILLED BY ORC";
			_image = 4;
			break;
		}

		m_textDescription.text = m_text;

		// The type selects which sprite array is used; GHOST, BOSS and any unmatched type leave
		// the image's previous overrideSprite in place.
		switch(_type)
		{
			case "MINOTAUR":
				m_imageContent.overrideSprite = MinotaurTrolled[_image];
			break;

			case "WARLOCK":
				m_imageContent.overrideSprite = WarlockTrolled[_image];
			break;

			case "ORC":
				m_imageContent.overrideSprite = OrcTrolled[_image];
			break;

			case "WOLF":
				m_imageContent.overrideSprite = WolfTrolled[_image];
			break;

			case "SKELETON":
				m_imageContent.overrideSprite = SkeletonTrolled[_image];
			break;

			case "GHOST":
				break;

			case "BOSS":
				break;
		}

		gameObject.SetActive(true);

		ChangeState(STATE_SHOW);
	}
	
	public void Disappear()
	{
		m_timeFade = FADE_TIME;
		ChangeState(STATE_DISAPPEAR);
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
			// loading the screen
		case STATE_LOAD:
			if (m_text!=null)
			{
				ChangeState(STATE_SHOW);
			}
			break;

		case STATE_SHOW:
				m_timeFade += Time.deltaTime;
				// There is no shortcut for an alpha already at 1, since ShowTroll always starts
				// from 0; with FADE_TIME 0.5 and 0.1 s frames, alpha goes 0.2, 0.4 and so on.
				if (m_timeFade > FADE_TIME)
				{	// time finish
					m_canvasGroup.alpha = 1.0f;
				// reduce time to display message				
					if (m_timeDisplayMessage >= 0.0f)
					{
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
				// Deactivation stops OnGUI until the next ShowTroll turns the object back on.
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
