/*
 * Fades a blood overlay on the CanvasGroup under the child "Content". Show resets it and starts a
 * one-second rise to half opacity. OnGUI then runs on Repaint events after the base Logic call and
 * counts the timer down until the overlay is clear and the state returns to STATE_NULL.
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodEffect : StateManager {
    public const int STATE_NULL = -1;
    public const int STATE_LOAD = 0;
    public const int STATE_SHOW = 1;
    public const int STATE_DISAPPEAR = 2;

    public const float FADE_TIME = 1.0f;
    public const float FADE_TIME_OUT = 9.0f;
    private CanvasGroup m_canvasGroup;
    private float m_timeFade;

    void Start() {
    }

    public BloodEffect() {
        ChangeState(STATE_LOAD);
    }

    void Destroy() {
    }

    public void Show() {
        m_canvasGroup = transform.Find("Content").GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0;
        m_timeFade = 0;
        ChangeState(STATE_SHOW);
    }

    void OnGUI() {
        if (Event.current.type != EventType.Repaint)
            return;
        Logic();
        switch (m_state) {
        case STATE_SHOW:
            m_timeFade += Time.deltaTime;
            if (m_timeFade > FADE_TIME) {
                m_canvasGroup.alpha = 0.5f;
                // Jumping the timer to 4.5 makes the fade-out start at alpha 0.5 (4.5 / 9), where
                // the fade-in ended, and take 4.5 seconds to reach zero.
                m_timeFade = FADE_TIME_OUT / 2.0f;
                ChangeState(STATE_DISAPPEAR);
            }
            else {
                m_canvasGroup.alpha = m_timeFade / (FADE_TIME * 2.0f);
            }
            break;
        case STATE_DISAPPEAR:
            m_timeFade -= Time.deltaTime;
            if (m_timeFade < 0.0f) {
                m_canvasGroup.alpha = 0f;
                m_timeFade = 0;
                ChangeState(STATE_NULL);
            }
            else {
                m_canvasGroup.alpha = m_timeFade / FADE_TIME_OUT;
            }
            break;
        }
    }
}
