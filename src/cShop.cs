/*
 * Runs a shop screen. Init binds the Back button and hands the object to GameDataManager to build
 * the shop. Refresh reloads its contents and shows it fully opaque. Leaving through Back hides the
 * screen and reopens the pause popup via WorldEngine.
 */
using UnityEngine;
using UnityEngine.UI;

public class cShop : StateManager {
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
    
    // =============================================================================

    public cShop() {
        ChangeState(STATE_NULL);
    }

    public void Init() {
        Button btnBack = gameObject.transform.Find("Shop_Screen/Button_Back").GetComponent<Button>();
        // Clearing listeners first keeps repeated Init calls from stacking Back handlers, so one
        // click triggers one Quit.
        btnBack.onClick.RemoveAllListeners();
        btnBack.onClick.AddListener(delegate {
                SoundController.Instance.PlaySoundSelection();
                Quit();
			});
        m_canvasGroup = gameObject.transform.Find("Shop_Screen").GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 1.0f;
        GameDataManager.Instance.InitCanvasShop(gameObject);
    }

    /** Quit */
    private void Quit() {
        m_timeFade = 0.0f;
        ChangeState(STATE_NULL);
        gameObject.SetActive(false);
        WorldEngine.Instance.ShowPause();
    }
    public void Refresh() {
        GameDataManager.Instance.RefreshShop();
        m_canvasGroup.alpha = 1.0f;
        m_timeFade = 0;
        ChangeState(STATE_SHOW);
    }

    void Start() {
    }

    /** Destructor */
    public void Destroy() {
        // After this, Init must run again before Refresh or OnGUI use the CanvasGroup.
        m_canvasGroup = null;
    }

    void OnGUI() {
        if (Event.current.type != EventType.Repaint)
            return;
        Logic();
        switch(m_state) {
        case STATE_NULL:
            break;
        case STATE_LOAD:
            break;
        case STATE_SHOW:
            m_timeFade += Time.deltaTime;
            // Refresh sets alpha to 1, so this branch holds immediately and no fade-in is visible.
            if (m_timeFade > FADE_TIME || m_canvasGroup.alpha == 1.0f ) {
                m_canvasGroup.alpha = 1.0f;
            }
            else {
                m_canvasGroup.alpha = m_timeFade / FADE_TIME;
            }

            break;
        case STATE_DISAPPEAR:
            m_timeFade -= Time.deltaTime;
            // Once the countdown passes zero, Quit hides the shop and returns to the pause popup.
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
