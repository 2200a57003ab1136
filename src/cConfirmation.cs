/*
 * Runs a confirmation popup that offers help at the cost of the gold bonus and fades in and out
 * over a fixed time. Init wires the accept and cancel buttons, sets the prompt text and leaves the
 * popup transparent in STATE_NULL. Show fades it in, and Disappear fades it out and then resumes
 * the game. All fading happens in OnGUI on repaint events and is driven by m_state. Accepting
 * marks the run as cheated, hides the popup and opens a walkthrough link for the current level.
 */
using UnityEngine;
using UnityEngine.UI;


public class cConfirmation : StateManager
{
    public const int STATE_NULL          =  -1;
    public const int STATE_LOAD          =   0;
    public const int STATE_SHOW          =   1;
    public const int STATE_DISAPPEAR     =   2;
    public const int STATE_FREEZE        =   3;


    public const float FADE_TIME           =  0.5f;



    CanvasGroup m_canvasGroup;

    /// <summary>
    /// Seconds into the current fade; it counts up while showing and down from FADE_TIME while
    /// disappearing.
    /// </summary>
    float       m_timeFade;
    float       m_timeDisplayMessage       =  -1.0f;




    
    /////////////////////////
    /// 
    /// Constructors
    /// 
    /////////////////////////

    public cConfirmation()
    {
        ChangeState(STATE_NULL);
    }
    




    
    /////////////////////////
    /// 
    /// Methods
    /// 
    /////////////////////////


    #region Methods



    void Start ()
    {

    }

    public void Destroy()
    {
    }

	
    public void Init ( )
    {
        m_canvasGroup        =  transform.Find("Popup").GetComponent<CanvasGroup>();
        m_canvasGroup.alpha  =  0.0f;




        Button buttonAccept  =  transform.Find("Popup/Button_Accept").GetComponent<Button>();

        buttonAccept.onClick.AddListener(() => {
            PressAccept();
        });




        Button buttonCancel  =  transform.Find("Popup/Button_Cancel").GetComponent<Button>();

        buttonCancel.onClick.AddListener(() => {
            PressCancel();
        });



        transform.Find("Popup/Text_").GetComponent<Text>().text  =  "You are about to get help, but you will lose all gold bonus. Are you sure?";




	    // Starting in STATE_NULL keeps OnGUI from changing alpha until Show is called.
	    ChangeState(STATE_NULL);
    }


    public void Show()
    {
        // Reset alpha and timer so the fade-in starts from fully transparent.
        m_canvasGroup.alpha  =  0.0f;
        m_timeFade           =  0.0f;

        gameObject.SetActive(true);

        ChangeState(STATE_SHOW);
    }


    public void Disappear()
    {
        SoundController.Instance.PlaySoundSelection ();

        m_timeFade  =  FADE_TIME;

        ChangeState(STATE_DISAPPEAR);
    }
    



    public void PressAccept()
    {
        SoundController.Instance.PlaySoundSelection ();

        WorldEngine.Instance.Cheated  =  true;


        // Takes the text between the first underscore and ".txt" in Global.Level; for example,
        // Level_12.txt gives "12", which then indexes the walkthrough link list.
        string levelNumberStr  =  Global.Level.Substring(Global.Level.IndexOf("_") + 1, (Global.Level.IndexOf(".txt") - (Global.Level.IndexOf("_") + 1)));

        int   levelNumber      =  int.Parse(levelNumberStr);

        // Freeze forces alpha to zero on the next repaint instead of fading out, and it does not
        // resume the game.
        ChangeState(STATE_FREEZE);

        WorldEngine.Instance.CreateMessageScreen(-1, "YouTube Level Walkthrough: " + cInterface.YOUTUBE_GAMEPLAY_LEVEL[levelNumber], -1.0f, true);

        // The link is opened in a new browser window through JavaScript evaluated on the hosting
        // page.
        Application.ExternalEval("window.open('" + cInterface.YOUTUBE_GAMEPLAY_LEVEL[levelNumber] + "','_blank')");
    }


    public void PressCancel()
    {
        // Disappear plays the selection sound.
        Disappear();
    }


    #endregion



    void OnGUI()
    {
        // Only repaint events advance the fades, so each frame adds its delta time once even
        // though OnGUI can run several times per frame.
        if (Event.current.type != EventType.Repaint)
            return;
        Logic();


        switch (m_state)
        {
            case STATE_LOAD:
            {
                break;
            }

            case STATE_SHOW:
            {
                m_timeFade  +=  Time.deltaTime;

                // Alpha rises linearly: after 0.25 s it is 0.25 / 0.5 = 0.5, and it is held at 1
                // once FADE_TIME has passed.
                if (m_timeFade > FADE_TIME || m_canvasGroup.alpha == 1.0f)
                {
                    m_canvasGroup.alpha  =  1.0f;
                }
                else
                {
                    m_canvasGroup.alpha  =  m_timeFade / FADE_TIME;
                }

                break;
            }


            case STATE_FREEZE:
            {
                if (m_canvasGroup.alpha != 0.0f)
                {
                    m_canvasGroup.alpha  =  0.0f;
                }
                 
                break;
            }


            case STATE_DISAPPEAR:
            {
                m_timeFade  -=  Time.deltaTime;

                // Once the countdown drops below zero, the popup is fully hidden and the game is
                // resumed.
                if (m_timeFade < 0.0f)
                {
                    m_canvasGroup.alpha  =  0.0f;

                    WorldEngine.Instance.ResumeGame();
                }
                else
                {
                    m_canvasGroup.alpha  =  m_timeFade / FADE_TIME;
                }

                break;
            }
        }
    }
}
