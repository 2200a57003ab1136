/*
 * Fades a loading-screen canvas in and out as a singleton, driven by a per-frame state machine.
 * Instance returns an existing LoadingController, or instantiates WorldEngine's loading canvas
 * prefab and keeps it across scene loads. Show and Disappear look up the "Content" CanvasGroup,
 * set its starting alpha, record the fade length and switch state. Update then changes alpha
 * linearly each frame. When fading out ends, Update calls WorldEngine.Instance.StartGameAfterFade
 * and moves to STATE_NULL, where the object deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------

public class LoadingController : StateManager
{
	public const int STATE_NULL = -1;
	public const int STATE_IDLE = 0;
	public const int STATE_LOAD = 1;
	public const int STATE_SHOW = 2;
	public const int STATE_DISAPPEAR = 3; 

	public const float TIME_TO_SHOW = 2.0f;
	/// <summary>
	/// Fallback fade length used when Show or Disappear receives zero or a negative time.
	/// </summary>
	public const float FADE_TIME = 0.5f;	

	private static LoadingController _instance;

	//------------------------------------------------------------------------------------------------------------------
	private float m_timeFade;
	/// <summary>
	/// Holds the full fade length while m_timeFade counts down, so it serves as the divisor of the
	/// alpha ratio. Both callers set it from a positive value, so the division never sees zero.
	/// </summary>
	private float m_totalTimeFade;

	private CanvasGroup m_canvasGroup;

	private LoadingController() {}

	//------------------------------------------------------------------------------------------------------------------
	public static LoadingController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(LoadingController)) as LoadingController;
				if (_instance == null)
				{
					// The prefab must carry a LoadingController component, because GetComponent on
					// the copy supplies the instance.
					GameObject container = Instantiate(WorldEngine.Instance.canvasLoading) as GameObject;
					container.name = "LoadingController";

					_instance = container.GetComponent<LoadingController>();

					// Only an instance created here is kept across scene loads; one found already
					// in the scene is not.
					DontDestroyOnLoad(_instance.gameObject);
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Valid only after SetAlpha, Show or Disappear has looked up the CanvasGroup; before that
	/// m_canvasGroup is null.
	/// </summary>
	public float AlphaGroup
	{
		get{ return m_canvasGroup.alpha;}
	}

	public void Destroy()
	{
		if (_instance != null)
		{
			DestroyObject(_instance.gameObject);
			_instance = null;
		}
	}

	public void SetAlpha(float _alpha)
	{
		// Only sets the alpha and goes idle without fading, and it also caches the CanvasGroup
		// that AlphaGroup reads.
		m_canvasGroup = transform.Find("Content").GetComponent<CanvasGroup>();
		m_canvasGroup.alpha = _alpha;
		_instance.gameObject.SetActive(true);
		ChangeState(STATE_IDLE);
	}

	public void Show(float _time)
	{
		// For example, Show(0) or Show(-1) falls back to FADE_TIME, giving a 0.5 s fade.
		if (_time > 0f)
		{
			m_timeFade = _time;
		}
		else
		{
			m_timeFade = FADE_TIME;
		}
		m_totalTimeFade = m_timeFade;

		m_canvasGroup = transform.Find("Content").GetComponent<CanvasGroup>();
		m_canvasGroup.alpha = 0f;

		_instance.gameObject.SetActive(true);

		Debug.Log("LoadingController::Show::SHOWING LOADING SCREEN!!!!!!!!!!!!!!!!!!!!");

		ChangeState(STATE_SHOW);
	}

	public void Disappear(float _time)
	{
		if (_time > 0f)
		{
			m_timeFade = _time;
		}
		else
		{
			m_timeFade = FADE_TIME;
		}
		m_totalTimeFade = m_timeFade;

		m_canvasGroup = transform.Find("Content").GetComponent<CanvasGroup>();
		m_canvasGroup.alpha = 1f;

		_instance.gameObject.SetActive(true);

		Debug.Log("LoadingController::Dissappear::DISAPPEARING LOADING SCREEN::(ACTIVE=" + _instance.gameObject.activeSelf + ")!!!!!!!!!!!!!!!!!!!!");

		ChangeState(STATE_DISAPPEAR);
	}

	//------------------------------------------------------------------------------------------------------------------
	void Update()
	{
		Logic();

		// STATE
		switch(m_state)
		{
		case STATE_IDLE:
			break;
		case STATE_SHOW:
			m_timeFade -= Time.deltaTime;
			if (m_timeFade < 0f)
			{
				m_canvasGroup.alpha = 1f;
				ChangeState(STATE_IDLE);
			}
			else
			{
				// Alpha rises from 0 toward 1, so with a total of 0.5 and 0.2 left it is (0.5 -
				// 0.2) / 0.5 = 0.6.
				m_canvasGroup.alpha = (m_totalTimeFade - m_timeFade) / m_totalTimeFade;
			}
			break;
		case STATE_DISAPPEAR:
			m_timeFade -= Time.deltaTime;
			if (m_timeFade < 0f)
			{
				m_canvasGroup.alpha = 0f;
				m_timeFade = 0f;				

				// Runs once, after alpha is pinned to 0, because the state then leaves
				// STATE_DISAPPEAR.
				WorldEngine.Instance.StartGameAfterFade();
				ChangeState(STATE_NULL);
			}
			else
			{
				// Alpha falls from 1 toward 0, so with a total of 0.5 and 0.1 left it is 0.2.
				m_canvasGroup.alpha = m_timeFade / m_totalTimeFade;
			}
			break;
		case STATE_NULL:
			// Hiding the object stops its Update, so this branch ends there until Show or
			// Disappear activates it again.
			if (_instance.gameObject.activeSelf)
			{
				_instance.gameObject.SetActive(false);
			}
			break;
		}
	}
	
}
