/*
 * Drives the pause popup. Init looks up the Popup_Pause CanvasGroup and wires the five buttons, so
 * it must run before Show, Disappear or any OnGUI fade. Show activates the object and enters
 * STATE_SHOW. Disappear starts a half-second fade-out that ends in Quit, which hides the object
 * and resumes the game through WorldEngine. The sound button flips and saves the global sound flag
 * and keeps its two icons in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class cPause : StateManager {
    // STATES
    public const int STATE_NULL = -1;
    public const int STATE_LOAD = 0;
    public const int STATE_SHOW = 1;
    public const int STATE_DISAPPEAR = 2;
    // CONSTANTS
    public const float FADE_TIME = 0.5f;

    // Fade's Time
    private float m_timeFade;
    private CanvasGroup m_canvasGroup;

    private float m_timeDisplayMessage = -1.0f;
    
    // =============================================================================

    public cPause() {
        ChangeState(STATE_NULL);
    }

    /** MonoBehaviour */
    void Start() {
    }

    /** Destructor */
    public void Destroy() {
    }

    public void Init() {
        m_canvasGroup = transform.Find("Popup_Pause").GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 1;
        // Listeners are added without clearing existing ones, so each further Init call attaches
        // another handler to every button.
        transform.Find("Popup_Pause/Base_Map/Button_Home").GetComponent<Button>().onClick.AddListener(PressHome);
        transform.Find("Popup_Pause/Base_Map/Button_Replay").GetComponent<Button>().onClick.AddListener(PressReplay);
        transform.Find("Popup_Pause/Base_Map/Button_Play").GetComponent<Button>().onClick.AddListener(PressContinue);
        transform.Find("Popup_Pause/Base_Map/Button_Shop").GetComponent<Button>().onClick.AddListener(PressShop);
        transform.Find("Popup_Pause/Base_Map/Button_Sound").GetComponent<Button>().onClick.AddListener(PressToggleSound);
        UpdateSoundButton();
        ChangeState(STATE_NULL);
    }
    public void Show() {
        m_canvasGroup.alpha = 1;
        gameObject.SetActive(true);
        UpdateSoundButton();
        ChangeState(STATE_SHOW);
    }
    public void Disappear() {
        SoundController.Instance.PlaySoundSelection();
        // Starting the timer at FADE_TIME lets OnGUI count it down, so alpha falls from 1 to 0
        // over half a second before Quit runs.
        m_timeFade = FADE_TIME;
        ChangeState(STATE_DISAPPEAR);
    }

    // BUTTON =================================================

    /** Pressed to return to menu home */
    public void PressHome() {
        SoundController.Instance.PlaySoundSelection();
        SoundController.Instance.FadeMainMelody();
        WorldEngine.Instance.ReturnMainMenu();
    }
    
    /** Pressed to replay the level */
    public void PressReplay() {
        SoundController.Instance.PlaySoundSelection();
        WorldEngine.Instance.RestartLevel();
    }

    /** Pressed to resume the game */
    public void PressContinue() {
        SoundController.Instance.PlaySoundSelection();
        // Continue skips the Disappear fade and hides the popup at once.
        Quit();
    }

    /** Quit */
    private void Quit() {
        // Show does not reset the timer itself, so resetting it here is what lets the next Show
        // start its fade count from zero.
        m_timeFade = 0.0f;
        ChangeState(STATE_NULL);
        gameObject.SetActive(false);
        WorldEngine.Instance.ResumeGame();
    }

    /** Pressed to go to the shop */
    public void PressShop() {
        SoundController.Instance.PlaySoundSelection();
        WorldEngine.Instance.ShowShop();
    }

    public void PressToggleSound() {
        Global.Sound = !Global.Sound;
        // Stored as 1 or 0 under KEY_SOUND so the choice persists through PlayerPrefs.
        PlayerPrefs.SetInt("KEY_SOUND", Global.Sound ? 1 : 0);
        SoundController.Instance.UpdateStateSound();
        UpdateSoundButton();
    }
    private void UpdateSoundButton() {
        // Exactly one of the two icons is active, matching Global.Sound.
        if (Global.Sound) {
            transform.Find("Popup_Pause/Base_Map/Button_Sound/Icon_SoundOn").gameObject.SetActive(true);
            transform.Find("Popup_Pause/Base_Map/Button_Sound/Icon_SoundOff").gameObject.SetActive(false);
        } else {
            transform.Find("Popup_Pause/Base_Map/Button_Sound/Icon_SoundOn").gameObject.SetActive(false);
            transform.Find("Popup_Pause/Base_Map/Button_Sound/Icon_SoundOff").gameObject.SetActive(true);
        }
    }


    void OnGUI() {
        // OnGUI runs once per GUI event, several times per frame, so the fades advance in the
        // Repaint event only.
        if (Event.current.type != EventType.Repaint)
            return;
        Logic();
        switch (m_state) {
        case STATE_NULL:
            break;
        case STATE_LOAD:
            break;
        case STATE_SHOW:
            m_timeFade += Time.deltaTime;
            // Show and Init leave alpha at 1, so the second test holds at once and the popup stays
            // opaque. The ramp, for example 0.25 / 0.5 giving alpha 0.5, runs only when alpha is
            // below 1.
            if (m_timeFade > FADE_TIME || m_canvasGroup.alpha == 1.0f ) {
                m_canvasGroup.alpha = 1.0f;
            }
            else {
                m_canvasGroup.alpha = m_timeFade / FADE_TIME;
            }

            break;
        case STATE_DISAPPEAR:
            m_timeFade -= Time.deltaTime;
            if (m_timeFade < 0.0f) {
                m_canvasGroup.alpha = 0f;
                Quit();
            }
            else {
                m_canvasGroup.alpha = m_timeFade / FADE_TIME;
            }
            break;
        }
    }
}
