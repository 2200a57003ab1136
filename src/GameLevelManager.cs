using System.Xml;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// StateManager is a State Machine
/// </summary>
public class GameLevelManager : StateManager
{
    public const bool ENABLE_NOTHING = false;

    public const int STATE_IDLE = 0;
    public const int STATE_RESTART = 1;

    public const string THEME_SAND = "THEME_SAND";
    public const string THEME_FOREST = "THEME_FOREST";
    public const string THEME_CASTLE = "THEME_CASTLE";
    public const string THEME_CAVE = "THEME_CAVE";

    private static GameLevelManager _instance;
    private static GameObject _gameObject;

    private XmlDocument m_xmlLevel;

    //Data of the Level		
    private int m_layers;
    private int m_width;
    private int m_height;
    private int m_cellwidth;
    private int m_cellheight;
    private int[][][] m_map; //this is the matrix itself

    private int m_experience;
    private List<Waypoint> m_waypoints;
    private List<Conexion> m_conexions;

    // Themes
    private List<Vector2> m_orientationWallsDesert;
    private List<Vector2> m_orientationWallsForest;
    private List<Vector2> m_orientationWallsCave;
    private List<Vector2> m_orientationWallsTemple;

    private int m_theme;

    List<Vector3> m_doors;
    List<Vector3> m_chests;
    List<Vector3> m_enemies;

    GameLevelManager()
    {

    }

    /// <summary>
    /// Lazy singleton: reuses a scene instance if one exists, otherwise creates a container object
    /// and attaches the component.
    /// </summary>
    public static GameLevelManager Instance
    {
        get
        {
            if (!_instance)
            {
                // check if an instance already exists in scene
                _instance = FindObjectOfType(typeof(GameLevelManager)) as GameLevelManager;

                // nope create a new one
                if (!_instance)
                {
                    // _gameObject is only assigned on this path; Destroy removes the manager's own
                    // object, found in the scene or made here.
                    _gameObject = new GameObject();
                    _gameObject.name = "GameLevelManagerContainer";
                    _instance = _gameObject.AddComponent(typeof(GameLevelManager)) as GameLevelManager;
                }
            }
            return _instance;
        }
    }

    public int Width
    {
        get { return m_width; }
    }

    public int Height
    {
        get { return m_height; }
    }
    public int Layers
    {
        get { return m_layers; }
    }
    public int CellWidthX
    {
        get { return m_cellwidth; }
    }
    public int CellHeightX
    {
        get { return m_cellheight; }
    }

    /// <summary>
    /// This square is up and down side proportion, always the same, no matter the ration widh-height,
    /// is used as an unit to portonianlize with the screen config to easy render sprites with the correct position.
    /// </summary>
    /// <value>The size of the 10.</value>
    public int CellSizeProportional
    {
        get { return m_cellwidth; }
    }
    public int[][][] Map
    {
        get { return m_map; }
    }

    public List<Waypoint> Waypoints
    {
        get { return m_waypoints; }
    }

    public List<Conexion> Conexions
    {
        get { return m_conexions; }
    }

    public List<Vector3> Doors
    {
        get { return m_doors; }
    }

    public List<Vector3> Chests
    {
        get { return m_chests; }
    }

    public List<Vector3> Enemies
    {
        get { return m_enemies; }
    }

    public int Theme
    {
        get { return m_theme; }
    }

    /// <summary>
    /// Maps one cell to 2 world units; with a cell width of 32 this is 0.0625. A zero cell width
    /// divides by zero and gives infinity.
    /// </summary>
    public float FactorScale
    {
        get { return 2 / (float)m_cellwidth; }
    }

    public float CellSize
    {
        // Always 2 whenever the cell width is nonzero, because FactorScale cancels the width.
        get { return CellWidthX * FactorScale; }
    }

    public float CellSizeRelative
    {
        // Screen.width / 124 is integer division, so screens narrower than 124 pixels give 0 and
        // the result jumps in whole steps.
        get { return CellWidthX * FactorScale * (Screen.width / 124); }
    }

    bool m_centerTarget = true;
    public bool CenterTarget
    {
        get { return m_centerTarget; }
    }


    // ====================================================================
    #region PUBLIC

    /// <summary>
    /// Destroy this instance and its GameObject.
    /// </summary>
    public void Destroy()
    {
        // The map manager is torn down first, so the map does not outlive the level.
        GameMapManager.Instance.Destroy();
        Destroy(gameObject);
        _gameObject = null;
    }

    /// <summary>
    /// Mirrors x across the level extent; for 10 cells the extent is 20 world units, so x = 3 gives
    /// 17.
    /// </summary>
    public float AdaptXCoordinate(float _x)
    {
        return m_width * m_cellwidth * FactorScale - _x;
    }

    public float AdaptZCoordinate(float _z)
    {

        // Uses the cell width, not the cell height, so the mirror assumes square cells.
        return m_height * m_cellwidth * FactorScale - _z;
    }

    /// <summary>
    /// Loads the level file named _levelFile from WorldEngine.levelsData (the XML format is in the
    /// README) and builds it: the map record, the static layout, the actors and objects, and the
    /// pathfinding grid, in that order.
    /// </summary>
    public void Init(string _levelFile)
    {
        TextAsset levelData = null;
        foreach (TextAsset level in WorldEngine.Instance.levelsData)
        {
            if (level.name == _levelFile)
                levelData = level;
        }
        if (levelData == null)
            throw new System.ArgumentException("GameLevelManager::Init::There is no level file named '" + _levelFile + "'");

        m_xmlLevel = new XmlDocument();
        m_xmlLevel.LoadXml(levelData.text);
        XmlElement root = m_xmlLevel.DocumentElement;

        m_width = int.Parse(root.GetAttribute("width"));
        m_height = int.Parse(root.GetAttribute("height"));
        m_layers = int.Parse(root.GetAttribute("layers"));
        m_cellwidth = int.Parse(root.GetAttribute("cell"));
        m_cellheight = m_cellwidth;
        m_theme = int.Parse(root.GetAttribute("theme"));
        m_experience = int.Parse(root.GetAttribute("experience"));

        XmlElement walls = (XmlElement)root.SelectSingleNode("walls");
        m_orientationWallsDesert = ReadRanges(walls, "desert");
        m_orientationWallsForest = ReadRanges(walls, "forest");
        m_orientationWallsCave = ReadRanges(walls, "cave");
        m_orientationWallsTemple = ReadRanges(walls, "temple");

        // Each layer is a text of rows: a row per z (j), a number per x (i).
        XmlNodeList layers = root.SelectNodes("layer");
        m_map = new int[m_layers][][];
        for (int l = 0; l < m_layers; l++)
        {
            string[] rows = layers[l].InnerText.Trim().Split('\n');
            m_map[l] = new int[m_width][];
            for (int i = 0; i < m_width; i++)
                m_map[l][i] = new int[m_height];
            for (int j = 0; j < m_height; j++)
            {
                string[] values = rows[j].Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < m_width; i++)
                    m_map[l][i][j] = int.Parse(values[i]);
            }
        }

        m_waypoints = new List<Waypoint>();
        foreach (XmlNode node in root.SelectNodes("waypoint"))
            m_waypoints.Add(new Waypoint(node));
        m_conexions = new List<Conexion>();
        foreach (XmlNode node in root.SelectNodes("conexion"))
            m_conexions.Add(new Conexion(node));

        // What the map keeps of the level: its doors, chests and goals.
        m_doors = new List<Vector3>();
        m_chests = new List<Vector3>();
        m_enemies = new List<Vector3>();
        List<DoorData> doors = new List<DoorData>();
        List<ChestData> chests = new List<ChestData>();
        List<GoalData> goals = new List<GoalData>();
        foreach (XmlElement obj in root.SelectNodes("object"))
        {
            XmlElement point = (XmlElement)obj.SelectSingleNode("point");
            Vector3 position = new Vector3(int.Parse(point.GetAttribute("x")), 0, int.Parse(point.GetAttribute("y")));
            string[] data = obj.GetAttribute("data").Split(',');
            string id = obj.GetAttribute("id");
            switch (obj.GetAttribute("type"))
            {
                case GeneratorEngine.TYPE_DOOR:
                    m_doors.Add(position);
                    // The map reads a door's world position: the centre of its cell.
                    Vector3 world = new Vector3(AdaptXCoordinate((position.x + 0.5f) * CellSize), 0, (position.z + 0.5f) * CellSize);
                    doors.Add(new DoorData(int.Parse(id.Substring(id.IndexOf(Door.TAG_DOOR) + Door.TAG_DOOR.Length)), world,
                        data.Length == 2 ? data[0] : string.Empty, data.Length == 2 ? int.Parse(data[1].Substring(data[1].IndexOf(Door.TAG_DOOR) + Door.TAG_DOOR.Length)) : -1));
                    break;
                case GeneratorEngine.TYPE_CHEST:
                    m_chests.Add(position);
                    chests.Add(new ChestData(id, position, 0, data.Length > 1 ? int.Parse(data[1]) : 0, 0, 0, 1));
                    break;
            }
        }
        foreach (XmlElement actor in root.SelectNodes("actor"))
        {
            if (actor.GetAttribute("type") != GeneratorEngine.TYPE_PLAYER)
                m_enemies.Add(new Vector3(float.Parse(actor.GetAttribute("x")), 0, float.Parse(actor.GetAttribute("y"))));
        }
        foreach (XmlElement goal in root.SelectNodes("goal"))
            goals.Add(new GoalData(goal.GetAttribute("type"), goal.GetAttribute("value"), false, new List<string>()));

        GameMapManager.Instance.Init();
        GameMapManager.Instance.AddLevel(_levelFile, m_width, m_height, m_theme, root.GetAttribute("message"), doors, chests, goals);

        WorldEngine.Instance.MyGameBoard.InitStaticLayout();
        GeneratorEngine.Generate(root);
        UpdatePathfinding();
        GameMapManager.Instance.DestroyChestOpened();
    }

    // "min-max min-max ...": the inclusive ranges of wall values of a theme.
    private List<Vector2> ReadRanges(XmlElement _walls, string _theme)
    {
        List<Vector2> ranges = new List<Vector2>();
        if (_walls == null)
            return ranges;
        foreach (string range in _walls.GetAttribute(_theme).Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            string[] limits = range.Split('-');
            ranges.Add(new Vector2(int.Parse(limits[0]), int.Parse(limits[1])));
        }
        return ranges;
    }

    public void UpdatePathfinding()
    {

        // Passes the cell width twice; the third one fills the proportional-size slot, which
        // matches CellSizeProportional.
        PathFindingMatrix.Instance.InitAI(m_width, m_height, m_layers, m_cellwidth, m_cellheight,
                                          m_cellwidth, 0, 0, 0, m_map);
        // The collision matrices are built before the colliders that are created from them.
        PathFindingMatrix.Instance.UpdateCollisionMatrixX2();
        PathFindingMatrix.Instance.UpdateCollisionMatrixFloor();
        PathFindingMatrix.Instance.CreateMatrixColliders();
        PathFindingMatrix.Instance.CreateFloorColliders();

    }

    /*
	 * The prefab plane has different model vertical rotation informations,
	 * this method generate a configuration to the engine choose what tha prefab for a specicfic 
	 * type of map using the following configuration
	 * 
	 * 	m_orientationWalls
	 *   		= GameGlobalSettings.MODEL_WALL_WEST 	* matrix[_i-1][j +1] 
	 *   		+ GameGlobalSettings.MODEL_WALL_NORTH 	* matrix[_i+1][j +1] 
	 *  		+ GameGlobalSettings.MODEL_WALL_EAST 	* matrix[_i+1][j-1] 
	 *  		+ GameGlobalSettings.MODEL_WALL_SOUTH 	* matrix[_i-1][j-1]
	 *  
	 * The model id is given by a bit mask of the matrix[_i][_j-1], matrix [_i + 1][_j],
	 * matrix[_i][j+1], matrix[_i-1][_j]
	 * 
	 * The value will be 0-15 depending of their else values will be then assigned
	 * 
	 *  The rotation depends of the Plane model, using the parameters given in the Blender Modelling process 
	 */
    public Vector2 GetModelWall(int _u, int _i, int _j)
    {
        // An unknown theme falls back to the desert table.
        List<Vector2> orientationWalls = m_orientationWallsDesert;
        switch (m_theme)
        {
            case 0:
                orientationWalls = m_orientationWallsDesert;
                break;
            case 1:
                orientationWalls = m_orientationWallsForest;
                break;
            case 2:
                orientationWalls = m_orientationWallsCave;
                break;
            case 3:
                orientationWalls = m_orientationWallsTemple;
                break;
        }
        int value = m_map[_u][_i][_j];
        Vector2 resultFinal = new Vector2(-1, -1);
        // Each entry is an inclusive [min, max] range of map values. x is the index of the
        // matching range, and y is the offset within it; a value of 7 in range (5, 9) gives (i,
        // 2).
        for (int i = 0; i < orientationWalls.Count; i++)
        {
            Vector2 tupla = orientationWalls[i];
            // No break, so if ranges overlap the last match wins; (-1, -1) means no range matched.
            if (tupla.x <= value && tupla.y >= value)
            {
                resultFinal.x = i;
                resultFinal.y = value - tupla.x;

            }
        }



        return resultFinal;
    }

    /*
     * This method just render render an object in the position where the pathfinding
     * graph is set
     */
    public void DebugRender()
    {
        //show conexions
        foreach (Waypoint w in m_waypoints)
        {
            GameObject dot = (GameObject)Instantiate(WorldEngine.Instance.dotPath, w.Position, Quaternion.identity);
            dot.transform.localScale = new Vector3(3.0f, 3.0f, 3.0f);
            dot.name = "DOT_PATH";
        }
        // The end points are gathered but never drawn, so only the waypoint dots appear.
        foreach (Conexion c in m_conexions)
        {
            Vector3[] points = new Vector3[2];
            points[0] = m_waypoints[c.WaypointA].Position;
            points[1] = m_waypoints[c.WaypointB].Position;
        }

    }

    public Waypoint GetWaypointByIndex(int index)
    {
        return m_waypoints[index];
    }

    public int GetWaypointIndexByPosition(Vector3 position)
    {
        // The starting distance of 1e6 means waypoints farther than that are never chosen; an
        // empty list returns -1.
        float minimumDistance = 1000000;
        int index = -1;
        foreach (Waypoint w in m_waypoints)
        {
            float distance = w.Distance(position);
            if (distance < minimumDistance)
            {
                minimumDistance = distance;
                // This returns the waypoint's Id, not its position in the list, so
                // GetWaypointByIndex only matches when the Ids equal the list order.
                index = w.Id;
            }
        }
        return index;
    }

    public int GetWaypointIndexByPosition(Vector2 position, float range)
    {
        float minimumDistance = 1000000;
        int index = -1;
        foreach (Waypoint w in m_waypoints)
        {
            float distance = w.Distance(position);
            if (distance < minimumDistance)
            {
                minimumDistance = distance;
                // Only the nearest waypoint overall is considered, and it is returned only if it
                // lies within range; otherwise the result is -1.
                if (minimumDistance <= range)
                    index = w.Id;
            }
        }
        return index;
    }

    public List<Conexion> GetAllConexions(int waypointIndex)
    {
        List<Conexion> _conexions = new List<Conexion>();
        foreach (Conexion c in m_conexions)
        {
            // Copies are returned, so edits by the caller do not touch the stored graph.
            if (c.WaypointA == waypointIndex || c.WaypointB == waypointIndex)
                _conexions.Add(c.Copy());
        }
        return _conexions;
    }


    /// <summary>
    /// Scales the units with the scale of x,z in terms of the initial level configuration
    /// </summary>
    /// <returns>The scaled value</returns>
    /// <param name="_units">Units.</param>
    public float GetScaledUnits(float _units)
    {
        // Because of the FactorScale cancellation this is _units * 2 for any nonzero cell width.
        return _units * CellWidthX * FactorScale;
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
