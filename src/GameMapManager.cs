/*
 * Keeps the record of levels the player has visited, stored in PlayerPrefs, and draws them as one
 * connected map. Init rebuilds the MapLevel list from the comma-separated LEVELS_KEY string, and
 * AddLevel, called from GameLevelManager.Init after Init, either registers and saves a new level
 * or selects the stored one as current. Chest, troll and goal calls that take no id forward to
 * that current level, so they need AddLevel to have run first. RenderMap places the current level
 * on screen and follows its doors recursively, while the anchor methods shift the drawing as the
 * map is dragged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// StateManager is a State Machine
/// </summary>
public class GameMapManager : StateManager
{


    // state machine constants
    public const string LEVELS_KEY = "STEALHEzLevels";
    public const int STATE_IDLE = 0;				// do nothing in IDLE
    public const int STATE_RESTART = 1;				// restart the game


    // store a private static reference to this instance
    private static GameMapManager _instance;
    private static GameObject _gameObject;

    /// <summary>
    /// Every level loaded from or added to PlayerPrefs; each is matched by its Id string.
    /// </summary>
    List<MapLevel> m_mapLevels;
    /// <summary>
    /// Null until AddLevel runs; the id-less chest and troll methods dereference it.
    /// </summary>
    MapLevel m_currentMapLevel;

    bool m_movedMap = false;
    /// <summary>
    /// Zoom factor for the map drawing, kept between 0.1 and 0.4 by the ScaleMap setter.
    /// </summary>
    float m_scaleMap = 0.4f;

    // ====================================================================
    #region INIT

    GameMapManager()
    {
    }
    // ====================================================================
    #endregion

    public static GameMapManager Instance
    {
        get
        {
            if (!_instance)
            {

                _instance = FindObjectOfType(typeof(GameMapManager)) as GameMapManager;
                if (!_instance)
                {
                    // _gameObject is set only on this path, not when an existing instance is found
                    // in the scene.
                    _gameObject = new GameObject();
                    _gameObject.name = "GameMapManagerContainer";
                    _instance = _gameObject.AddComponent(typeof(GameMapManager)) as GameMapManager;
                }
            }
            return _instance;
        }
    }

    public List<MapLevel> MapLevels
    {
        get { return m_mapLevels; }
    }

    public MapLevel CurrentMapLevel
    {
        get { return m_currentMapLevel; }
    }

    public float ScaleMap
    {
        get { return m_scaleMap; }
        set
        {
            m_scaleMap = value;
            if (m_scaleMap <= 0.1f)
                m_scaleMap = 0.1f;
            if (m_scaleMap >= 0.4f)
                m_scaleMap = 0.4f;
            // Zeroing the camera makes the next RenderMap centre the level again for the new size.
            m_camera = Vector2.zero;
        }
    }

    public bool MovedMap
    {
        get { return m_movedMap; }
        set { m_movedMap = value; }
    }

    /// <summary>
    /// Top-left screen position of the current level; zero means not placed yet and triggers
    /// centring in RenderMap.
    /// </summary>
    Vector2 m_camera = Vector2.zero;

    public void ResetCamera()
    {
        m_camera = Vector2.zero;
    }


    public void Init()
    {
        m_mapLevels = new List<MapLevel>();

        if (PlayerPrefs.HasKey((LEVELS_KEY)))
        {
            string levelsToLoad = PlayerPrefs.GetString((LEVELS_KEY));
            Debug.Log("GameMapManager::Init::levelsToLoad=" + levelsToLoad);
            // Splitting keeps empty entries, such as the one before the leading comma AddLevel
            // writes; entries for which MapLevel.CreateMapLevel returns null are skipped.
            string[] listlevels = levelsToLoad.Split(new char[] { ',' });
            for (int i = 0; i < listlevels.Length; i++)
            {
                MapLevel save = MapLevel.CreateMapLevel(listlevels[i]);
                if (save != null)
                {
                    m_mapLevels.Add(save);
                }
                else { }
            }
        }
    }

    public void AddLevel(string _level, int _width, int _height, int _theme, string _message, List<DoorData> _doors, List<ChestData> _chests, List<GoalData> _goals)
    {
        bool isFound = false;
        string levelsToSave = string.Empty;
        // Whether the level is already known is decided by the saved key string, not by
        // m_mapLevels.
        if (PlayerPrefs.HasKey((LEVELS_KEY)))
        {
            levelsToSave = PlayerPrefs.GetString((LEVELS_KEY));
            string[] listLevelsSaved = levelsToSave.Split(new char[] { ',' });
            for (int i = 0; i < listLevelsSaved.Length; i++)
            {
                if (listLevelsSaved[i] == _level)
                    isFound = true;
            }
        }
        if (!isFound)
        {
            m_mapLevels.Add(new MapLevel(_level, _width, _height, _theme, _message, _doors, _chests, _goals));
            m_currentMapLevel = m_mapLevels[m_mapLevels.Count - 1];
            // With no key yet this yields a leading comma, e.g. ",level1", and later
            // ",level1,level2".
            levelsToSave += "," + _level;
            PlayerPrefs.SetString((LEVELS_KEY), levelsToSave);
            Debug.Log("GameMapManager::Init::Adding Level=" + levelsToSave);

            // Rewrites the packed data of every known level, not only the new one.
            SaveProgress();
        }
        else
        {
            // A known level is made current again and its chests refreshed with
            // UpdateChestsAvailables; nothing is saved on this path.
            m_currentMapLevel = GetLevel(_level);
            m_currentMapLevel.UpdateChestsAvailables();
            Debug.Log("GameMapManager::Init::Selecting Level(" + _level + ")::m_currentMapLevel=" + m_currentMapLevel + " of total(" + m_mapLevels.Count + ")");
        }

    }

    public int GetNumberLevels()
    {
        if (PlayerPrefs.HasKey((LEVELS_KEY)))
        {
            string levelsToSave = PlayerPrefs.GetString((LEVELS_KEY));
            string[] listLevelsSaved = levelsToSave.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The leading empty entry is not counted, so a single saved level returns 1.
            return listLevelsSaved.Length;
        }
        return 0;
    }

    /// <summary>
    /// Linear search by Id; returns null when no level matches, which the render methods check.
    /// </summary>
    MapLevel GetLevel(string _level)
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            MapLevel level = m_mapLevels[i];
            if (level.Id == _level)
            {
                return level;
            }
        }
        return null;
    }

    public void OpenChest(string _id)
    {
        m_currentMapLevel.OpenChest(_id);
    }

    public bool HasBeenOpened(string _id)
    {
        return m_currentMapLevel.HasBeenOpened(_id);
    }

    /// <summary>
    /// The interface is updated only when the current level's AddTroll returns true.
    /// </summary>
    public bool AddTroll(string _id, string _type, int _death)
    {
        if (m_currentMapLevel.AddTroll(_id, _death))
        {
            WorldEngine.Instance.MyInterface.AddTroll(_type, _death);
            return true;
        }
        return false;
    }

    public GoalData GetTrolls()
    {
        return m_currentMapLevel.GetTrolls();
    }

    /// <summary>
    /// Compares the chests placed on the board with those the current level still lists: a chest
    /// the level no longer lists gets a pathfinding collider at its position, is opened with false
    /// and is taken off InitialNumberChests, while a listed chest that has already been opened only
    /// has its actions cleared. GameLevelManager.Init calls this last, after UpdatePathfinding.
    /// </summary>
    public void DestroyChestOpened()
    {
        List<Chest> chests = WorldEngine.Instance.MyGameBoard.GetAllChests();
        Debug.Log("GameMapManager::DestroyChestOpened::chests=" + chests.Count);
        for (int i = 0; i < chests.Count; i++)
        {
            Chest chest = chests[i];
            if (!ExistsChest(chest.Id))
            {
                PathFindingMatrix.Instance.CreateCollider(chest.Character.transform.position.x, chest.Character.transform.position.z);
                chest.OpenChest(false);
                WorldEngine.Instance.InitialNumberChests--;
            }
            else
            {
                if (HasBeenOpened(chest.Id))
                    chest.ClearActions();
            }
        }
    }

    public bool ExistsChest(string _id)
    {
        return m_currentMapLevel.ExistsChest(_id);
    }

    #region PERSISTENCE

    /// <summary>
    /// Does not touch LEVELS_KEY; AddLevel maintains that id list separately.
    /// </summary>
    public void SaveProgress()
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            MapLevel level = m_mapLevels[i];
            // Each level is stored under its own key.
            PlayerPrefs.SetString(MapLevel.LEVEL_KEY + level.Id, level.Pack());
        }
    }


    #endregion
    /// <summary>
    /// Destroy this instance and its GameObject.
    /// </summary>
    public void Destroy()
    {
        if (m_mapLevels != null)
        {
            m_mapLevels.Clear();
            m_mapLevels = null;
        }
        m_currentMapLevel = null;
        Destroy(_gameObject);
        _gameObject = null;
    }

    // ====================================================================
    #region PUBLIC

    #region MAP_FUNCTIONS
    // We are moving the map to compute next level location by the values offset given
    public void SetAnchor(int _x, int _y)
    {
        // Starts a drag: the shift is zeroed and MovedMap cleared until MoveFromAnchor runs.
        m_anchor = new Vector2(-_x, _y);
        m_anchorShift = Vector2.zero;
        m_movedMap = false;
    }

    public void MoveFromAnchor(int _x, int _y)
    {
        // Example: anchor set at (100, 50) and moved to (130, 70) gives (-100, 50) - (-130, 70) =
        // (30, -20), the offset RenderMap adds to m_camera while dragging.
        m_anchorShift = m_anchor - new Vector2(-_x, _y);
        m_movedMap = true;
    }

    Vector2 m_anchor = Vector2.zero;
    Vector2 m_anchorShift = Vector2.zero;

    public void ReleaseAnchor(int _x, int _y)
    {
        // Folds the drag offset into the camera so the map stays where it was dropped.
        m_camera = m_camera + m_anchorShift;
        m_anchorShift = Vector2.zero;
    }
    #endregion

    /// <summary>
    /// Runs CheckGoals on the level with the matching Id and appends copies of the goals it returns
    /// to WorldEngine.GoalsData; with no match nothing is added.
    /// </summary>
    public void CheckGoals(string _id, bool _doorReached)
    {
        List<GoalData> goalsDone = new List<GoalData>();
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {
                goalsDone = m_mapLevels[i].CheckGoals(_doorReached);
            }
        }

        for (int i = 0; i < goalsDone.Count; i++)
        {
            WorldEngine.Instance.GoalsData.Add(goalsDone[i].Copy());
        }
    }

    public List<GoalData> GetGoals(string _id)
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {
                return m_mapLevels[i].GetGoals();
            }
        }
        return null;
    }

    public string GetMessage(string _id)
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {
                return m_mapLevels[i].Message;
            }
        }
        return null;
    }

    public GoalData GetTrolls(string _id)
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {
                return m_mapLevels[i].GetTrolls();
            }
        }
        return null;
    }

    /// <summary>
    /// True when every known level reports AllGoalsDone, and also when no levels are known.
    /// </summary>
    public bool AllGameChallengesDone()
    {
        bool allDones = true;
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            allDones = allDones && m_mapLevels[i].AllGoalsDone();
        }
        return allDones;
    }

    public bool AllGoalsDone(string _id)
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {
                return m_mapLevels[i].AllGoalsDone();
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false only for a matching level not yet completed, or when _cheated, and only if the
    /// level has a single door or the run entered by door 0 and left by another door; in that case
    /// CompletedLevel is set to 666 when cheated, otherwise 1. Every other case, including an
    /// unknown id, returns true.
    /// </summary>
    public bool HasBeenAlreadyCompleted(string _id, bool _cheated)
    {

        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {

                if (m_mapLevels[i].CompletedLevel == 0 || _cheated)
                {
                    //fixing the only one bug when start on a door
                    if (WorldEngine.Instance.TotalNumberDoors == 1)
                    {
                        m_mapLevels[i].CompletedLevel = _cheated ? 666 : 1;
                        return false;
                    }
                    if (WorldEngine.Instance.InitialDoorEntry == 0 && WorldEngine.Instance.FinalDoorEntry != 0)
                    {
                        m_mapLevels[i].CompletedLevel = _cheated ? 666 : 1;
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public int LevelCompletedCode(string _id)
    {
        for (int i = 0; i < m_mapLevels.Count; i++)
        {
            if (m_mapLevels[i].Id == _id)
            {
                return m_mapLevels[i].CompletedLevel;
            }
        }
        return -1;//error
    }


    /// <summary>
    /// Ids already drawn in the current RenderMap pass; RenderMap empties it each time.
    /// </summary>
    List<string> m_renderedLevels = new List<string>();
    public void RenderMap()
    {
        m_renderedLevels.Clear();
        m_renderedLevels = new List<string>();

        Vector2 theSize = m_currentMapLevel.GetSize(ScaleMap);
        // Centring example: a 1024x768 screen and a level size of 400x300 give a camera of (312,
        // 234). A camera dragged exactly back to zero is centred again.
        if (m_camera.Equals(Vector2.zero))
            m_camera = new Vector2((int)((Screen.width - theSize.x) / 2), (int)((Screen.height - theSize.y) / 2));
        // The drag offset is added here rather than stored, so it only becomes lasting through
        // ReleaseAnchor.
        RenderMapRecursive(m_currentMapLevel.Id, m_camera + m_anchorShift, 0);
    }
    // Render from a given point in the given size
    public void RenderMapRecursive(string _id, Vector2 _center, int _depth)
    {

        // avoid render the same level forever like a Groundhod Day
        if (m_renderedLevels.IndexOf(_id) != -1)
        {
            return;
        }

        // An id with no stored level ends this branch without drawing.
        MapLevel level = GetLevel(_id);

        if (level == null)
            return;
        Vector3 levelSize = level.GetSize(ScaleMap);
        // The third argument is true for the level matching Global.Level.
        level.Render(_center, ScaleMap, Global.Level == _id);
        m_renderedLevels.Add(_id);
        for (int i = 0; i < level.Doors.Count; i++)
        {

            // Only doors whose NextLevel is a known level are followed.
            MapLevel nextLevel = GetLevel(level.Doors[i].NextLevel);
            if (nextLevel != null)
            {

                Vector2 doorPos = level.GetDoorPosition(i, ScaleMap, _center);
                Vector2 doorOffset = level.GetDoorPosition(i, ScaleMap);
                Vector2 levelSizeSecond = nextLevel.GetSize(ScaleMap);
                Vector2 c = new Vector2(_center.x + levelSize.x / 2, (_center.y + levelSize.y / 2));

                int borderSelect = -1;
                // A door within one scaled cell of an edge counts as on that edge; e.g. a cell of
                // 32 at scale 0.4 gives 12.8, so a door offset of x = 5 picks the left edge (1).
                // Later tests overwrite earlier ones, so in a corner a top or bottom match wins
                // over a side match.
                float tolerance = GameLevelManager.Instance.CellWidthX * ScaleMap;
                if (doorOffset.x - 1 * tolerance <= 0)
                    borderSelect = 1;
                if (doorOffset.x + 1 * tolerance >= levelSize.x)
                    borderSelect = 2;
                if (doorOffset.y - 1 * tolerance <= 0)
                    borderSelect = 100;
                if (doorOffset.y + 1 * tolerance >= levelSize.y)
                    borderSelect = 200;

                // Where the linked door sits inside the next level, used to line that door up with
                // this one.
                Vector2 doorPosNext = nextLevel.GetDoorPositionByID(level.Doors[i].NextDoor, ScaleMap);
                Vector2 result;

                result = new Vector2();

                // This switch handle the displacement of the map by checking the border
                switch (borderSelect)
                {
                    // Top edge: the next level goes above, its x shifted so both doors share a
                    // column.
                    case 100:
                        result = new Vector2((int)doorPos.x - doorPosNext.x, (int)(doorPos.y - levelSizeSecond.y)); // the up-down case
                        break;
                    case 200:
                        result = new Vector2((int)doorPos.x - doorPosNext.x, (int)doorPos.y + levelSize.z);
                        break;
                    // Left edge: the next level goes to the left, its y shifted so both doors
                    // share a row.
                    case 1:
                        result = new Vector2((int)(doorPos.x - levelSizeSecond.x), (int)(doorPos.y - doorPosNext.y)); // the left-right case
                        break;
                    case 2:
                        result = new Vector2((int)(doorPos.x + levelSize.z), (int)(doorPos.y - doorPosNext.y));
                        break;
                }
                // If no edge matched, result is still the zero vector, so the next level is drawn
                // at the screen origin.
                RenderMapRecursive(nextLevel.Id, result, _depth + 1);
            }
        }
    }


    // ====================================================================
    #endregion

    // ====================================================================
    #region PRIVATE

    /// <summary>
    /// This logic method runs every frame and is called by the StateManager
    /// It runs the currnet machine state logic and can change the state to
    /// to the next state until IDLE is active
    /// </summary>
    public override void Logic()
    {
        // run base class StateManager Logic()
        base.Logic();

        // Define State Behavior
        switch (m_state)
        {
            case STATE_IDLE:					// no need to check anything, just waiting for Destroy to happen
                break;
            case STATE_RESTART:					// remove all objects, collision detection and create new level from title menu
                break;
        }
    }

    #endregion PRIVATE
}
