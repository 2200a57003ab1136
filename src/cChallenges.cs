/*
 * Drives the challenge screen for the level held in WorldEngine.Instance.LevelChallenge. Init must
 * run first: it looks up the back, OK and info buttons and the four challenge slots under
 * Challenge_Screen, wires their click handlers and hides the slots. Refresh then fills the slots
 * from GameMapManager's goal list and shows the OK button only when GameDataManager reports a
 * teleport. It also caches the level message, which the info button later splits and hands to
 * WorldEngine. Destroy detaches and removes the info button.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class cChallenges : StateManager
{
    public const int STATE_NULL                 =  -1;

    public const float BUTTON_SIZE              =  0.1f;


    /// <summary>
    /// Used when a level has no message of its own; it follows the same count:text:number layout
    /// that ShowMessageForLevel splits on colons, so its text must contain no colon.
    /// </summary>
    public const string MESSAGE_DEFAULT_CHALLENGES   =  "20:You can complete the challenges if you start the level in the yellow portal. The exception are the troll challenges that can be complete starting from any door:-1";


    public GUISkin m_skin;


    /// <summary>
    /// Filled by Refresh and read by the info button; it stays empty until the first Refresh, so
    /// pressing info before then does nothing.
    /// </summary>
    string m_messageLevel   =  string.Empty;

    Rect m_dimensionsButton;


    /// <summary>
    /// Four fixed slots; goal i of the current level is shown in slot i, so the goal list's order
    /// sets the display order.
    /// </summary>
    Transform[] m_challengeSlots;

    GameObject m_canvas;

    Button m_infoButton;




    
    /////////////////////////
    /// 
    /// Constructors
    /// 
    /////////////////////////

    public cChallenges()
    {
        ChangeState(STATE_NULL);
    }





    
    /////////////////////////
    /// 
    /// Methods
    /// 
    /////////////////////////


    #region Methods



    public void Init()
    {
        m_canvas = this.gameObject;


        Button buttonExit   =  m_canvas.transform.Find("Challenge_Screen/Button_Back").GetComponent<Button>();

        buttonExit.onClick.AddListener(() =>
        {
            SoundController.Instance.PlaySoundSelection();

            WorldEngine.Instance.ChangeToMap();
        });

       
        Button buttonOK  =  m_canvas.transform.Find("Challenge_Screen/Button_OK").GetComponent<Button>();

        buttonOK.onClick.AddListener(() =>
        {
            SoundController.Instance.PlaySoundSelection();

            // Without a teleport, Refresh hides this button, and this check also stops a click
            // from loading anything; the level is always entered at door 0.
            if (GameDataManager.Instance.Teleport == true)
            {
                Global.IndexNextLevel     =  WorldEngine.Instance.LevelChallenge;
                Global.IndexNextDoor      =  0;

                WorldEngine.Instance.LoadSelectedLevelByChallenge();
            }
        });


        m_infoButton  =  m_canvas.transform.Find("Challenge_Screen/Button_Info").GetComponent<Button>();

        m_infoButton.onClick.AddListener(() =>
        {
            ShowMessageForLevel();
        });


        m_challengeSlots     =  new Transform[4];

        m_challengeSlots[0]  =  m_canvas.transform.Find("Challenge_Screen/Challenge_01");
        m_challengeSlots[1]  =  m_canvas.transform.Find("Challenge_Screen/Challenge_02");
        m_challengeSlots[2]  =  m_canvas.transform.Find("Challenge_Screen/Challenge_03");
        m_challengeSlots[3]  =  m_canvas.transform.Find("Challenge_Screen/Challenge_04");


        // All slots start hidden; Refresh shows only as many as the level has goals.
        m_challengeSlots[0].gameObject.SetActive(false);
        m_challengeSlots[1].gameObject.SetActive(false);
        m_challengeSlots[2].gameObject.SetActive(false);
        m_challengeSlots[3].gameObject.SetActive(false);
    }


    public void Refresh()
    {
        // OK is labelled Play and shown only when a teleport is available.
        if (GameDataManager.Instance.Teleport == true)
        {
            m_canvas.transform.Find("Challenge_Screen/Button_OK").gameObject.SetActive(true);

            m_canvas.transform.Find("Challenge_Screen/Button_OK/Text_OK").GetComponent<Text>().text  =  "Play";
        }
        else
        {
            m_canvas.transform.Find("Challenge_Screen/Button_OK").gameObject.SetActive(false);
        }


        // Every slot is hidden first so that slots filled for a level with more goals don't stay
        // visible.
        m_challengeSlots[0].gameObject.SetActive(false);
        m_challengeSlots[1].gameObject.SetActive(false);
        m_challengeSlots[2].gameObject.SetActive(false);
        m_challengeSlots[3].gameObject.SetActive(false);


        List<GoalData> goalDataList  =  GameMapManager.Instance.GetGoals(WorldEngine.Instance.LevelChallenge);

        if (goalDataList != null)
        {
            for (int i = 0; i < goalDataList.Count; i++)
            {
                GoalData goalData  =  goalDataList[i];


                Transform challengeSlot  =  m_challengeSlots[i];

                challengeSlot.gameObject.SetActive(true);



                challengeSlot.Find("Text_Challenge").GetComponent<Text>().text  =  goalData.GetDescriptionChallenge();

                // The star icon is enabled only for goals already marked done.
                challengeSlot.Find("Icon_Challenge_Star").GetComponent<Image>().enabled  =  goalData.Done;
            }
        }


        m_messageLevel  =  GameMapManager.Instance.GetMessage(WorldEngine.Instance.LevelChallenge);

        // An empty message falls back to the default one, so the info button always has something
        // to show.
        if (m_messageLevel.Length == 0)
        {
            m_messageLevel  =  MESSAGE_DEFAULT_CHALLENGES;
        }



        m_infoButton.transform.gameObject.SetActive(true);



        // Both flags are only ever set to true here; PressedToGo is set only when a teleport is
        // available.
        if (GameDataManager.Instance.PressedMapRoom == false)
        {
            GameDataManager.Instance.PressedMapRoom  =  true;
        }


        if (GameDataManager.Instance.Teleport == true && GameDataManager.Instance.PressedToGo == false)
        {
            GameDataManager.Instance.PressedToGo  =  true;
        }
    }


    void ShowMessageForLevel()
    {
        if (m_messageLevel.Length > 0)
        {
            string[] splitResult = m_messageLevel.Split(':');

            // For example, the default message splits into "20", its text and "-1", giving an int
            // of 20 and a float of -1.0; a message that does not contain exactly two colons is
            // ignored.
            if (splitResult.Length == 3)
            {
                WorldEngine.Instance.CreateMessageChallengeScreen(int.Parse(splitResult[0]), splitResult[1], float.Parse(splitResult[2]));
            }
        }
    }


    #endregion
    



    void Start()
    {

    }


    public void Destroy()
    {
        if (m_infoButton != null)
        {
            // Listeners are removed before the Button component is destroyed, and the field is
            // then nulled so that a second call does nothing.
            m_infoButton.onClick.RemoveAllListeners();

            DestroyObject(m_infoButton);
            
            m_infoButton  =  null;
        }
    }





    void OnGUI()
    {
    }
}
