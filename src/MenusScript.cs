/*
 * Runs the menu scene. Start wires the buttons of six canvas screens and two popups, then shows
 * one screen per state. On each repainted frame, OnGUI fades the shown screen's content in and
 * advances the timers, the credits auto-scroll and the Escape handling. Each state constant is
 * also an index into m_canvasScreens, so ChangeState both changes the inherited state and switches
 * the visible canvas. Sound and fullscreen choices persist in PlayerPrefs as 1 or 0. Reset and
 * fullscreen use two popups in turn: first an accept/cancel choice, then an OK message whose
 * stored action runs when it is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenusScript : StateManager
{
    /// <summary>
    /// State codes double as indexes into m_canvasScreens, which Start fills in this same order:
    /// logo 0, main 1, credits 2, settings 3, loading 4, story 5; STATE_NULL matches no screen.
    /// </summary>
    public const int STATE_NULL = -1;
    public const int STATE_MENU_LOGO = 0;
    public const int STATE_MENU_MAIN = 1;
    public const int STATE_MAIN_CREDITS = 2;
    public const int STATE_MAIN_SETTINGS = 3;
    public const int STATE_MAIN_LOADING = 4;
    public const int STATE_MAIN_STORY = 5;
    /// <summary>
    /// Seconds a screen's Content group takes to fade from alpha 0 to 1.
    /// </summary>
    public const float FADE_TIME = 1f;

    /// <summary>
    /// Action stored in m_actionInfoMessage by ShowInfoMessage and carried out by HideInfoMessage
    /// when the OK popup is dismissed.
    /// </summary>
    public const int ACTION_NOTHING = -1;
    public const int ACTION_ZENRIVIK = 0;
    public const int ACTION_FULLSCREEN_QUIT = 1;

    /// <summary>
    /// Normalized scroll distance per second for the credits; going from the top (1) to the bottom
    /// (0) takes about 33 s.
    /// </summary>
    public const float DISTANCE_TO_SCROLL = 0.03f;
    /// <summary>
    /// Choice stored in m_actionChoiceMessage by ShowChoiceMessage and acted on by ConfirmedDelete
    /// when Accept is pressed.
    /// </summary>
    public const int CHOICE_NOTHING = -1;
    public const int CHOICE_RESET_DATA = 0;
    public const int CHOICE_FULLSCREEN = 1;
    
    public Texture2D ImageMenuLoading;

    //Screens
    private GameObject m_canvasScreenLogo;
    private GameObject m_canvasScreenMain;
    private GameObject m_canvasPlayContinue;
    private GameObject m_canvasScreenCredits;
    private GameObject m_canvasScreenSettings;
    private GameObject m_canvasScreenLoading;
    private GameObject m_canvasScreenStory;
    private GameObject m_scrollNames;
    private GameObject m_canvasMessageAcceptCancel;
    private GameObject m_canvasMessageText;
    /// <summary>
    /// Each Add in Start must follow the state-constant order, because ActivateScreen uses the
    /// state as the list index.
    /// </summary>
    private System.Collections.Generic.List<GameObject> m_canvasScreens = new System.Collections.Generic.List<GameObject>();
    private AudioSource m_audioMelody;
    private AudioSource m_audioSelect;
    /// <summary>
    /// Content CanvasGroup of the screen last shown; OnGUI reads and fades it, so the ChangeState
    /// call at the end of Start must set it before the first repaint.
    /// </summary>
    private CanvasGroup m_canvasGroup;

    /// <summary>
    /// Set once the user drags the credits list, which stops auto-scroll until CreditsGame clears
    /// it.
    /// </summary>
    private bool m_scrollCreditsHasBeenMoved;
    private float m_delaySetResolution;
    private bool m_isPlayingMainMelody;
    private int m_actionChoiceMessage = CHOICE_NOTHING;
    private int m_actionInfoMessage = ACTION_NOTHING;

    void Start()
    {
        //InitSound
        if (PlayerPrefs.HasKey("KEY_SOUND"))
            Global.Sound = PlayerPrefs.GetInt("KEY_SOUND") == 1;
        // Saved preferences override the Global values only when their keys exist; a stored 1
        // means on.
        if (PlayerPrefs.HasKey("KEY_FULLSCREEN"))
            Global.Fullscreen = PlayerPrefs.GetInt("KEY_FULLSCREEN") == 1;
        // Applied after the preference is read, so a saved fullscreen choice takes effect at
        // start-up.
        Screen.fullScreen = Global.Fullscreen;

        // Relies on component order: the first AudioSource on this object is the melody, the
        // second the select click.
        AudioSource[] a = GetComponents<AudioSource>();
        m_audioMelody = a[0];
        m_audioSelect = a[1];

        // Logo
        m_canvasScreenLogo = GameObject.Find("CanvasLogo");
        m_canvasScreens.Add(m_canvasScreenLogo);

        // Main
        m_canvasScreenMain = GameObject.Find("CanvasMain");
        (m_canvasScreenMain.transform.Find("Content/Button_Play").GetComponent<Button>()).onClick.AddListener(ContinueGame);
        (m_canvasScreenMain.transform.Find("Content/Button_Settings").GetComponent<Button>()).onClick.AddListener(SettingsGame);
        (m_canvasScreenMain.transform.Find("Content/Button_Exit").GetComponent<Button>()).onClick.AddListener(ExitGame);
        (m_canvasScreenMain.transform.Find("Content/Button_Info").GetComponent<Button>()).onClick.AddListener(InfoGame);

        // Exit and Info keep their listeners but are hidden from the main screen.
        m_canvasScreenMain.transform.Find ("Content/Button_Exit").gameObject.SetActive (false);
        m_canvasScreenMain.transform.Find ("Content/Button_Info").gameObject.SetActive (false);
        m_canvasScreens.Add(m_canvasScreenMain);

        // Credits
        m_canvasScreenCredits = GameObject.Find("CanvasCredits");
        (m_canvasScreenCredits.transform.Find("Content/Button_Back").GetComponent<Button>()).onClick.AddListener(SettingsGame);
        // Credits are opened from settings, and their Back button leads to settings too; drags on
        // the list are reported through ScrollDragged.
        m_scrollNames = GameObject.Find("ScrollNames");
        m_scrollNames.GetComponent<ScrollRect>().onValueChanged.AddListener(ScrollCreditsMoved);
        m_canvasScreens.Add(m_canvasScreenCredits);

        // Settings
        m_canvasScreenSettings = GameObject.Find("CanvasSettings");
        (m_canvasScreenSettings.transform.Find("Content/Base_Map/Button_Close").GetComponent<Button>()).onClick.AddListener(BackToMainScreen);
        (m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Sound/Button_Sound").GetComponent<Button>()).onClick.AddListener(ToggleGame);
        (m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_ResetData/Button_ResetData").GetComponent<Button>()).onClick.AddListener(ResetData);
        (m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Credits/Button_Credits").GetComponent<Button>()).onClick.AddListener(CreditsGame);
        (m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Fullscreen/Button_FullScreen").GetComponent<Button>()).onClick.AddListener(FullscreenGame);
        // The fullscreen row is hidden, but its button keeps the FullscreenGame listener.
        m_canvasScreenSettings.transform.Find ("Content/Base_Map/Label_Fullscreen").gameObject.SetActive (false);

        (m_canvasScreenSettings.transform.Find("Content/Base_Map/Text_Version").GetComponent<Text>()).text = "Version 1.05";
        // The icons are synced only after the preferences above are read; UpdateFullscreenButton
        // also sets a screen resolution at every start.
        UpdateSoundButton();
        UpdateFullscreenButton();
        
        m_canvasScreens.Add(m_canvasScreenSettings);

        // Loading
        m_canvasScreenLoading = GameObject.Find("CanvasLoading");
        m_canvasScreens.Add(m_canvasScreenLoading);

        // Story
        m_canvasScreenStory = GameObject.Find("CanvasStory");
        (m_canvasScreenStory.transform.Find("Content/Button_Continue").GetComponent<Button>()).onClick.AddListener(StartStoryScreen);
        m_canvasScreens.Add(m_canvasScreenStory);

        //Message BoxAcceptCancel
        m_canvasMessageAcceptCancel = GameObject.Find("CanvasMessageAcceptCancel");
        (m_canvasMessageAcceptCancel.transform.Find("Popup/Button_Accept").GetComponent<Button>()).onClick.AddListener(ConfirmedDelete);
        (m_canvasMessageAcceptCancel.transform.Find("Popup/Button_Cancel").GetComponent<Button>()).onClick.AddListener(CancelDelete);
        // Both popups start hidden; ShowChoiceMessage and ShowInfoMessage bring them up.
        m_canvasMessageAcceptCancel.SetActive(false);

        //Message BoxText
        m_canvasMessageText = GameObject.Find("CanvasMessageText");
        (m_canvasMessageText.transform.Find("Popup/Button_OK").GetComponent<Button>()).onClick.AddListener(CancelDelete);
        // The OK button shares CancelDelete with Cancel, so dismissing the text popup runs
        // HideInfoMessage and its stored action.
        m_canvasMessageText.SetActive(false);

        // Set before the first ChangeState, so that entering main with a NULL previous state fades
        // in.
        m_lastState = STATE_NULL;
        if (Global.SHOW_LOGO_ZENRIVIK)
        {
            // Cleared before switching, so the logo state is chosen only while the flag is still
            // set.
            Global.SHOW_LOGO_ZENRIVIK = false;
            ChangeState(STATE_MENU_LOGO);
        }
        else
        {
            ChangeState(STATE_MENU_MAIN);
        }
    }

    private void ScrollCreditsMoved(Vector2 _moved)
    {

    }

    /// <summary>
    /// Called by ScrollCredits.OnDrag whenever the user drags the credits list.
    /// </summary>
    public void ScrollDragged()
    {
        m_scrollCreditsHasBeenMoved = true;
    }

    // Actions
    private void InfoGame()
    {
        ShowInfoMessage("This is a demo with 40% of the whole game. If you complete this demo you will get a code for the game for free in Steam. Do you have any feedback/suggestions? Feel free to contact with us in our website", ACTION_ZENRIVIK);
    }

    private void ExitGame()
    {
        Application.Quit();
    }

    private void ToggleGame()
    {
        // StopSounds clears m_isPlayingMainMelody, so turning sound back on lets
        // PlayMainMenuMelody start the melody again.
        Global.Sound = !Global.Sound;
        if(Global.Sound)
        {
            PlayMainMenuMelody();
        }else{
            StopSounds();
        }
        PlayerPrefs.SetInt("KEY_SOUND", Global.Sound?1:0);
        UpdateSoundButton();
    }

    private void UpdateSoundButton()
    {
        if(Global.Sound)
        {
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Sound/Button_Sound/Icon_SoundOn").gameObject.SetActive(true);
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Sound/Button_Sound/Icon_SoundOff").gameObject.SetActive(false);
        }else{
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Sound/Button_Sound/Icon_SoundOn").gameObject.SetActive(false);
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Sound/Button_Sound/Icon_SoundOff").gameObject.SetActive(true);
        }
    }

    private void FullscreenGame(){
        // Only asks; the mode changes after Accept in ConfirmedDelete and then OK in
        // HideInfoMessage.
        ShowChoiceMessage(Global.Fullscreen? "Do you want to change to window mode?" : "Do you want to change to fullscreen mode?", CHOICE_FULLSCREEN);
    }
    private void FullscreenGameConfirmation(){
        // Reached through the ACTION_FULLSCREEN_QUIT message; the new mode is saved before
        // quitting, so Start applies it on the next launch.
        Global.Fullscreen = !Global.Fullscreen;
        PlayerPrefs.SetInt("KEY_FULLSCREEN", Global.Fullscreen?1:0);
        Screen.fullScreen = Global.Fullscreen;
        UpdateFullscreenButton();
        Application.Quit();
    }
    private void UpdateFullscreenButton(){
        if(Global.Fullscreen)
        {
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Fullscreen/Button_FullScreen/Icon_Fullscreen").gameObject.SetActive(true);
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Fullscreen/Button_FullScreen/Icon_FullscreenOff").gameObject.SetActive(false);
            // Fullscreen uses the last entry of Screen.resolutions; windowed mode is set to 1024
            // by 768.
            Screen.SetResolution(Screen.resolutions[Screen.resolutions.Length-1].width, Screen.resolutions[Screen.resolutions.Length-1].height, true);
        }else{
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Fullscreen/Button_FullScreen/Icon_Fullscreen").gameObject.SetActive(false);
            m_canvasScreenSettings.transform.Find("Content/Base_Map/Label_Fullscreen/Button_FullScreen/Icon_FullscreenOff").gameObject.SetActive(true);
            Screen.SetResolution(1024,768,false);
        }
    }

    /// <summary>
    /// Handles Accept for both choices. A reset deletes every PlayerPrefs key, sound and fullscreen
    /// included. The fullscreen choice only shows an OK message, and the switch and quit happen
    /// when that message is dismissed.
    /// </summary>
    private void ConfirmedDelete()
    {
        m_canvasMessageAcceptCancel.SetActive(false);
        switch(m_actionChoiceMessage){
            case CHOICE_RESET_DATA:
                PlaySelect();
                PlayerPrefs.DeleteAll();
                ShowInfoMessage("All your progress has been deleted.", ACTION_NOTHING);
            break;
            case CHOICE_FULLSCREEN:
                ShowInfoMessage(Global.Fullscreen? "The game will be closed after changing to window mode" : "The game will be closed after changing to fullscreen mode", ACTION_FULLSCREEN_QUIT);
            break;
        }
    }
    /// <summary>
    /// Serves both the Cancel button of the choice popup and the OK button of the text popup.
    /// </summary>
    private void CancelDelete()
    {
        PlaySelect();
        m_canvasMessageAcceptCancel.SetActive(false);
        HideInfoMessage();
    }
    /// <summary>
    /// Showing a new message replaces any action stored by an earlier one.
    /// </summary>
    private void ShowInfoMessage(string _text, int _action)
    {
        m_canvasMessageText.transform.Find("Popup/Text_").GetComponent<Text>().text = _text;
        m_actionInfoMessage = _action;
        m_canvasMessageText.SetActive(true);
    }
    private void ShowChoiceMessage(string _text, int _action)
    {
        m_canvasMessageAcceptCancel.transform.Find("Popup/Text_").GetComponent<Text>().text = _text;
        m_actionChoiceMessage = _action;
        m_canvasMessageAcceptCancel.SetActive(true);
    }
    /// <summary>
    /// ACTION_ZENRIVIK opens a web page, ACTION_FULLSCREEN_QUIT toggles the mode and quits, and
    /// ACTION_NOTHING only closes the popup.
    /// </summary>
    private void HideInfoMessage()
    {
        m_canvasMessageText.SetActive(false);
        if(m_actionInfoMessage == ACTION_ZENRIVIK)
        {
            Application.OpenURL("http://www.zenrivik.com/");
        }   
        if(m_actionInfoMessage == ACTION_FULLSCREEN_QUIT)
        {
            FullscreenGameConfirmation();
        }    
    }
    private void NewGame() {
        PlaySelect();
        if (!PlayerPrefs.HasKey("FIRST_GAME"))
            ChangeState(STATE_MAIN_STORY);
        else
            ChangeState(STATE_MAIN_LOADING);
    }

    /// <summary>
    /// Continue on the story screen leads on to loading.
    /// </summary>
    private void StartStoryScreen()
    {
        PlaySelect();
        ChangeState(STATE_MAIN_LOADING);
    }

    private void ResetData() {
        PlaySelect();
        ShowChoiceMessage("Do you want to delete all your progress?", CHOICE_RESET_DATA);
    }

    /// <summary>
    /// A missing FIRST_GAME key, as after a reset, sends the player through the story screen first;
    /// otherwise play goes straight to loading.
    /// </summary>
    private void ContinueGame()
    {
        PlaySelect();
        if (!PlayerPrefs.HasKey("FIRST_GAME"))
            ChangeState(STATE_MAIN_STORY);
        else
            ChangeState(STATE_MAIN_LOADING);
    }

    private void SettingsGame() {
        PlaySelect();
        ChangeState(STATE_MAIN_SETTINGS);
    }

    /// <summary>
    /// Each time credits open, the list returns to the top (y = 1) and auto-scroll is turned back
    /// on.
    /// </summary>
    private void CreditsGame() {
        PlaySelect();
        m_scrollCreditsHasBeenMoved = false;
        m_scrollNames.GetComponent<ScrollRect>().normalizedPosition = new Vector2(0.0f, 1f);
        ChangeState(STATE_MAIN_CREDITS);
    }

    private void BackToMainScreen() {
        PlaySelect();
        ChangeState(STATE_MENU_MAIN);

    }

    // MAIN
    private void ActivateScreen(int _screen) {
        // Deactive all screens
        for (int a = 0; a < m_canvasScreens.Count; a++)
            m_canvasScreens[a].SetActive(false);

        // Active screen
        if (_screen >= 0 && _screen < m_canvasScreens.Count) {
            // Only a valid index shows a screen; STATE_NULL (-1) leaves all screens hidden and
            // m_canvasGroup unchanged.
            m_canvasScreens[_screen].SetActive(true);
            // Every screen needs a Content child with a CanvasGroup, which OnGUI fades in.
            m_canvasGroup = m_canvasScreens[_screen].transform.Find("Content").GetComponent<CanvasGroup>();

            // && binds tighter than ||, so content starts transparent when leaving or entering the
            // logo, entering loading from any state but story, entering main with no previous
            // state, or entering story. For example, settings to main gives lastState 3 and state
            // 1, so alpha is 1 and there is no fade.
            if (m_lastState == STATE_MENU_LOGO || m_state == STATE_MENU_LOGO || m_state == STATE_MAIN_LOADING && m_lastState != STATE_MAIN_STORY || ((m_state == STATE_MENU_MAIN && m_lastState == STATE_NULL) || m_state == STATE_MAIN_STORY) )
                m_canvasGroup.alpha = 0f;
            else
                m_canvasGroup.alpha = 1f;
        }
    }

    /// <summary>
    /// Calls the inherited ChangeState first, so ActivateScreen reads m_state and m_lastState after
    /// the base call.
    /// </summary>
    public override void ChangeState(int newState) {
        base.ChangeState(newState);
        ActivateScreen(newState);
    }

    void Destroy() {

    }

    /// <summary>
    /// The flag stops repeated calls from restarting the melody; with sound off the source is
    /// stopped instead.
    /// </summary>
    private void PlayMainMenuMelody() {
        if (m_isPlayingMainMelody)
            return;

        if (!Global.Sound) {
            m_audioMelody.Stop();
            return;
        }

        m_audioMelody.Play();
        m_isPlayingMainMelody = true;
    }

    private void PlaySelect() {
        if (!Global.Sound)
            return;

        m_audioSelect.Play();
    }

    private void StopSounds() {
        m_isPlayingMainMelody = false;
        m_audioMelody.Stop();
        m_audioSelect.Stop();
    }

    /// <summary>
    /// OnGUI runs once per GUI event, several times per frame, so the timers and the Escape key
    /// below are read in the Repaint event only, once per frame.
    /// </summary>
    void OnGUI() {
        if (Event.current.type != EventType.Repaint)
            return;
        Logic();

        // Fades the active Content in as alpha = m_timeAcum / FADE_TIME; at 0.4 s alpha is 0.4,
        // and past 1 s it is pinned to 1, which ends the fade.
        if (m_canvasGroup.alpha != 1f) {
            m_timeAcum += Time.deltaTime;
            if (m_timeAcum > FADE_TIME) {
                m_canvasGroup.alpha = 1f;
            }
            else
            {
                m_canvasGroup.alpha = m_timeAcum / FADE_TIME;
            }
        }

        // Escape backs out one level: credits go to settings, settings go to main, and logo or
        // main quits.
        switch (m_state) {
            case STATE_MENU_LOGO:
                // While the logo is still fading, m_timeAcum also grows in the fade block above,
                // so it advances twice per frame. Starting from 0, alpha reaches 1 after about 0.5
                // s and the 3 s threshold is passed after about 2.5 s of real time.
                m_timeAcum += Time.deltaTime;
                if (m_timeAcum > 3f)
                    ChangeState(STATE_MENU_MAIN);

                // Detect ESCAPE
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                    Application.Quit();
                break;
            case STATE_MENU_MAIN:
                // PlayMainMenuMelody returns early while the melody is flagged as playing, so
                // calling it each frame that m_iterator is 1 does not restart it.
                if (m_iterator == 1)
                    PlayMainMenuMelody();

                // Detect ESCAPE
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                    Application.Quit();
                break;
            case STATE_MAIN_CREDITS:
                switch (m_iterator) {
                    case 1:
                        m_timeAcum += Time.deltaTime;
                        if (m_timeAcum < 0.75f)
                            m_iterator = 0;
                        break;
                    default:
                        // Until the user drags, y drops by DISTANCE_TO_SCROLL per second; starting
                        // from 1, the list reaches the bottom after about 33 s.
                        if (!m_scrollCreditsHasBeenMoved) {
                            m_scrollNames.GetComponent<ScrollRect>().normalizedPosition = new Vector2(m_scrollNames.GetComponent<ScrollRect>().normalizedPosition.x, m_scrollNames.GetComponent<ScrollRect>().normalizedPosition.y - DISTANCE_TO_SCROLL * Time.deltaTime);
                        }
                        break;
                }
                // Detect ESCAPE
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                    ChangeState(STATE_MAIN_SETTINGS);
                break;
            case STATE_MAIN_SETTINGS:
                // Detect ESCAPE
                if (Input.GetKeyDown(KeyCode.Escape) == true)
                    ChangeState(STATE_MENU_MAIN);
                break;
            case STATE_MAIN_STORY:
                break;
            case STATE_MAIN_LOADING:
                switch (m_iterator) {
                    case 1:
                        break;
                    case 2:
                        m_timeAcum += Time.deltaTime;
                        if (m_timeAcum < 4f) {
                            // Melody volume falls linearly over 4 s: at m_timeAcum 1 it is 0.75,
                            // and at 3 it is 0.25.
                            m_audioMelody.volume = 1f - (m_timeAcum / 4f);
                            m_iterator = 1;
                        }
                        break;
                    case 3:
                        // Loads the scene named Engine, which leaves this menu.
                        Application.LoadLevel("Engine");
                        break;
                }
                break;
        }
    }
}
