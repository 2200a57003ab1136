/*
 * Builds and runs a grid-based Unity game board: InitStaticLayout turns GameLevelManager's level
 * map into floor tiles, hole colliders and walls, while AddActor, AddObject and the AddItem
 * methods instantiate WorldEngine prefabs, attach unit components and record them in lists.
 * Actors, objects and items have their ObjectDestroyed event wired to a handler that takes them
 * out of their list, so the lists follow what is still alive. CreateBoard must run before any Add
 * call, because it creates those lists and moves the state to STATE_IDLE. From then on Logic calls
 * every unit's Logic, and Destroy tears the board down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Vectrosity;

/// <summary>
/// Class to control the game board.
/// It creates the enemies and the powerup items.
/// </summary>
public class GameBoard : StateManager
{
	public const int MODE_FIXED_BOARD = 0;
	public const int MODE_RUNNER_BOARD = 1;

	/// <summary>
	/// State ids handed to ChangeState; Logic only drives units in STATE_IDLE, and the board stays
	/// in STATE_LOAD from construction and Start until CreateBoard switches it.
	/// </summary>
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0; // First launch.
	public const int STATE_IDLE = 1;

    // All the actors
	private List<GameObject> m_actors;

    // All the objects: chest, door, spikes ...
	private List<GameObject> m_objects;

    // All the items...
	private List<GameObject> m_items;
    // List of numbers indicating the starting movement direction on the blocks transport
    private List<GameObject> m_numbers;

    // Player: A player can control 
    private GameObject m_player;
    private GameObject m_light;
    /// <summary>
    /// Marker objects created in InitStaticLayout and set back to null by Destroy; MoveTargetArea,
    /// MoveForbiddenArea and the two Disable methods read them directly, so they need
    /// InitStaticLayout to have run first.
    /// </summary>
    private GameObject m_targetArea;
    private GameObject m_forbiddenArea;
    private Renderer m_renderedTargetArea;

    // LOGIC
    Player m_lplayer;
    Enemy m_lenemy;

    // Reference to a dot (debug).
    private GameObject m_dotRef;

	/// <summary>
	/// Filled by AddActor when it builds a TYPE_BOSS enemy; the MyBoss setter lets other code
	/// replace or clear it.
	/// </summary>
	private Boss m_myBoss;

	private GameObject m_gameLevel;

	/// <summary>
	/// Floor tiles, hole colliders and walls from InitStaticLayout; DestroySolidWall takes walls
	/// out of it, and Destroy empties it and sets it to null.
	/// </summary>
	private List<GameObject> m_decorations;
    /// <summary>
    /// Makes CreateBoard a one-shot: once set, later calls return before any list is rebuilt or the
    /// state changes, and nothing shown here clears it.
    /// </summary>
    private bool m_hasBeenCreated;

    /// <summary>
    /// Backing value for CounterPlanes, which keeps it in the range 0 to 2.
    /// </summary>
    private int m_counterPlanes = 0;

    /// <summary>
    /// Hands out the live list rather than a copy, so callers see and can change the board's own
    /// decorations; it is null before InitStaticLayout and after Destroy.
    /// </summary>
    public List<GameObject> Decorations
    {
        get { return m_decorations; }
    }

	public Player MyPlayer
	{
		get { return m_lplayer; }
	}

	public GameObject MyGameLevel
	{
		get { return m_gameLevel; }
	}

	public List<GameObject> MyObjects
	{
		get { return m_objects; }
	}

	/// <summary>
	/// Holds enemies only; the player created by AddActor is kept apart in m_player and m_lplayer
	/// and never enters this list.
	/// </summary>
	public List<GameObject> MyActors
	{
		get { return m_actors; }
	}

	public GameObject TargetArea
	{
		get { return m_targetArea; }
	}

	public Boss MyBoss
	{
		get { return m_myBoss; }
		set { m_myBoss = value; }
	}

	/// <summary>
	/// Puts the board in STATE_LOAD as soon as it is constructed, so Logic does nothing until
	/// CreateBoard moves it to STATE_IDLE.
	/// </summary>
	public GameBoard()
    {
        this.ChangeState(STATE_LOAD);
    }

    #region Add objects

    /// <summary>
    /// The placeholder is scaled to _size but kept in no list and not returned, so neither Destroy
    /// nor any other member here can remove it later.
    /// </summary>
    public void AddPlaceholder(Vector3 _pos,Vector3 _size)
    {
        GameObject temp;

        temp = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainPlaceholder, _pos, new Quaternion(0.0f,0.0f,0.0f,0)));
        Global.SetScale(temp, _size.x,_size.y,_size.z); 
    }

    /// <summary>
    /// Same build as AddPlaceholder, but the object is returned and kept in no board list, so the
    /// caller owns it and must destroy it.
    /// </summary>
    public GameObject AddEmptyBoxCollider(Vector3 _pos, Vector3 _size)
    {
        GameObject temp;

        temp = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEmptyBoxCollider, _pos, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
        Global.SetScale(temp, _size.x, _size.y, _size.z);

        return temp;
    }

    /// <summary>
    /// Hides the forbidden marker first, so after either Move call only one of the two markers is
    /// visible. Only x and z come from _pos; y is fixed at 0.1 so the marker sits just above floor
    /// level.
    /// </summary>
    public void MoveTargetArea(Vector3 _pos)
    {
        DisableForbiddenArea();
        m_targetArea.SetActive(true);
        Global.SetPosition(m_targetArea.transform, new Vector3(_pos.x, 0.1f, _pos.z));
    }

    /// <summary>
    /// Mirror of MoveTargetArea: the target marker is hidden, the forbidden one shown at _pos.x,
    /// _pos.z with y fixed at 0.1.
    /// </summary>
    public void MoveForbiddenArea(Vector3 _pos)
    {
        DisableTargetArea();
        m_forbiddenArea.SetActive(true);
        Global.SetPosition(m_forbiddenArea.transform, new Vector3(_pos.x, 0.1f, _pos.z));
    }

    /// <summary>
    /// The activeSelf check means calling this when the marker is already hidden does nothing.
    /// </summary>
    public void DisableTargetArea()
    {
        if (m_targetArea.activeSelf)
        {
            m_targetArea.SetActive(false);
        }
    }

    public void DisableForbiddenArea()
    {
        if (m_forbiddenArea.activeSelf)
        {
            m_forbiddenArea.SetActive(false);
        }
    }

    /// <summary>
    /// Spawns a digit object from WorldEngine.mainNumbers above a transport cell and records it in
    /// m_numbers so Destroy and DestroyNumber can remove it.
    /// </summary>
    public void AddNumber(int _number, Vector3 _pos)
    {
        // Values of 4 or more are ignored without any object being made, which keeps the index
        // inside the first four prefabs.
        if (_number >= 4)
            return;

        GameObject numberObj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainNumbers[_number], _pos, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
        numberObj.name = "number" + _number;

		// Scale is half a cell and the object is raised by half that scale; with CellSize 2, scale
		// is 1 on every axis and the number is lifted 0.5 above _pos.
		float cellSize = GameLevelManager.Instance.CellSize / 2;
		Global.SetScale(numberObj.transform, cellSize, cellSize, cellSize);

		Global.MoveTransform(numberObj.transform, new Vector3(0, cellSize / 2, 0));
        m_numbers.Add(numberObj);
    }

    /// <summary>
    /// Only objects that AddNumber recorded are destroyed; an object not found in m_numbers is left
    /// alone and nothing is logged.
    /// </summary>
    public void DestroyNumber(GameObject _gameObject)
    {
        if (m_numbers.Remove(_gameObject) == true)
        {
            UnityEngine.Object.DestroyObject(_gameObject);
            Debug.Log("GameBoard::DestroyNumber::SUCCESSFULLY REMOVED NUMBER(" + _gameObject.name + ")");
        }
    }
    #endregion

    #region Base Events
    // Use this for initialization
    void Start()
    {
        // Unity calls Start before the first Update, so if CreateBoard has already run by then,
        // this puts the state back to STATE_LOAD and Logic stops driving units until ChangeState
        // is called again.
        this.ChangeState(STATE_LOAD);
    }
    #endregion

    #region Destroy
	/// <summary>
	/// Tears down units in a fixed order: enemies, player, objects, items, numbers, the pathfinding
	/// matrix, decorations, light and markers. Any exception is caught and logged, and every step
	/// after the failing one is skipped.
	/// </summary>
	public void Destroy()
	{
		int i = 0;
		try
		{
			Debug.Log("GameBoard::Destroy::m_actors=" + m_actors.Count);
			// Each loop pass destroys element 0 and relies on that unit's Destroy taking its
			// GameObject out of m_actors; the only removal shown for this list is
			// OnDestroyActorControlled, subscribed to ObjectDestroyed in AddNewEnemy. The loop
			// ends only once the list is empty.
			while (m_actors.Count > 0)
			{
				IUnit tempActor = (IUnit)m_actors[0].GetComponent("IUnit");
				tempActor.Destroy();
			}
			// The player is not in m_actors, so it is destroyed separately; its ObjectDestroyed
			// handler finds nothing to remove from m_actors.
			if (m_lplayer != null)
			{
				m_lplayer.Destroy();
			}
			Debug.Log("GameBoard::Destroy::m_objects=" + m_objects.Count);
			// Same pattern as the actor loop; removal here goes through
			// OnDestroyObjectsControlled, which AddObject subscribes.
			while (m_objects.Count > 0)
			{
				IUnit tempActor = (IUnit)m_objects[0].GetComponent("IUnit");
				tempActor.Destroy();
			}

			Debug.Log("GameBoard::Destroy::m_items=" + m_items.Count);
			// Items subscribed to OnDestroyItemsControlled in AddItem are removed from m_items
			// through that handler as each one is destroyed.
			while (m_items.Count > 0)
			{
				IUnit tempActor = (IUnit)m_items[0].GetComponent("IUnit");
				tempActor.Destroy();
			}

			// NUMBERS
			while (m_numbers.Count > 0)
			{
				// Numbers have no unit component, so each is removed from the list here before
				// destruction. The null test skips objects already destroyed elsewhere, which
				// Unity's overloaded == reports as null.
				GameObject number = m_numbers[0];
				m_numbers.Remove(number);
				if (number != null)
					UnityEngine.Object.DestroyObject(number);
			}


			// PATHFINDING
			Debug.Log("GameBoard::Destroy::PathFindingMatrix");
			// The pathfinding singleton is reset together with the board, so a new board needs its
			// matrix built again.
			PathFindingMatrix.Instance.Destroy();

			Debug.Log("GameBoard::Destroy::DECORATIONS");
			// Decorations are destroyed front to back and then taken out of the list. Entries
			// already destroyed, for example through DestroySolidWall, compare equal to null and
			// are only removed.
			while (m_decorations.Count > 0)
			{
				// DESTROY OBJECT
				if (m_decorations[0] != null)
					UnityEngine.Object.Destroy(m_decorations[0]);

				// REMOVE FROM MEMORY
				m_decorations.RemoveAt(0);
			}
			// After this, the Decorations property returns null until InitStaticLayout makes a new
			// list.
			m_decorations = null;

			Debug.Log("GameBoard::Destroy::LIGHT");
			if (m_light != null)
			{
				UnityEngine.Object.Destroy(m_light);
				m_light = null;
			}

			Debug.Log("GameBoard::Destroy::POINTER");
			// Both markers are nulled after destruction, so MoveTargetArea and the Disable methods
			// need InitStaticLayout to run again before they are used.
			if (m_targetArea != null)
			{
				UnityEngine.Object.Destroy(m_targetArea);
				m_targetArea = null;
			}
			if(m_forbiddenArea != null)
			{
				UnityEngine.Object.Destroy(m_forbiddenArea);
				m_forbiddenArea = null;
			}

			Debug.Log("GameBoard::Destroy::DESTROY COMPLETED");
		}
		catch (Exception ex)
		{
			// Only the message is logged, so a maintainer sees which step failed only from the
			// last progress log printed before it.
			Debug.Log("GameBoard::Destroy::ERROR=" + ex.Message);
		}
	}
	#endregion

    #region Create board
    /// <summary>
    /// Creates the four unit lists and switches to STATE_IDLE, which lets Logic start updating
    /// units; AddActor, AddObject, AddItem, AddNumber and the query methods all use these lists and
    /// need this call first.
    /// </summary>
    public void CreateBoard()
    {
        if (m_hasBeenCreated)
            return;

        m_hasBeenCreated = true;
        m_actors = new List<GameObject>();
        m_objects = new List<GameObject>();
        m_items = new List<GameObject>();
        m_numbers = new List<GameObject>();

		// The switch has only a default branch, so every value of Global.Level currently gets 60 *
		// 1000 = 60000 as WorldEngine.TotalTime.
		switch (Global.Level)
		{
		default:
			WorldEngine.Instance.TotalTime = 60 * 1000;
			break;
		}

		// From here on Logic calls LogicElements each time it runs, unless Start later resets the
		// state.
		this.ChangeState(STATE_IDLE);
    }

    /// <summary>
    /// Cycles through 1, 2, 0, 1 and so on: starting from 0, the first call pre-increments to 1 and
    /// 1 % 3 is 1, the third call reaches 3 and wraps to 0.
    /// </summary>
    private int CounterPlanes()
    {
        m_counterPlanes = (++m_counterPlanes) % 3;
        return m_counterPlanes;
    }

	/// <summary>
	/// Init the level dimension.
	/// </summary>
    public void InitStaticLayout()
    {
		// A new decorations list is created on every call, so any list reference taken earlier
		// through Decorations no longer matches the board's list.
		m_decorations = new List<GameObject>();

        //Floor holes
        for (int i = 0; i < GameLevelManager.Instance.Width; i++)
        {
            for (int j = 0; j < GameLevelManager.Instance.Height; j++)
            {
                // Layer 0 of the map is the ground: a nonzero value gets a floor tile, zero gets a
                // hole collider. Every cell gets one or the other.
                int value = GameLevelManager.Instance.Map[0][i][j];
                // With cell side c = CellWidthX * FactorScale, cell (i, j) starts at i * c on x
                // and j * c on z. distY is -c, so the floor tile is placed below the y = 0 plane.
                float posX = (i * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                float posZ = (j * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                float distY = -(GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);

                // The floor prefab comes from WorldEngine.Floor at the current Theme index and is
                // tagged FLOOR.
                if (value != 0)
                {
					GameObject floor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.Floor[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    floor.tag = "FLOOR";
					m_decorations.Add(floor);
					Global.SetScale(floor, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                    // The tile's center is half a cell in from the cell corner on every axis; with
                    // c = 2 and cell (3, 1), the center is x = 7, y = -1, z = 3, and only x is
                    // then passed through AdaptXCoordinate.
                    Vector3 newPos = new Vector3(posX + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, distY + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, posZ + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2);
                    newPos.x = GameLevelManager.Instance.AdaptXCoordinate(newPos.x);
                    Global.SetPosition(floor.transform, newPos);
                }
                else
                {
                    // A hole cell gets a collider tagged HoleCollider in place of a floor tile,
                    // centered at y = 0 in the same cell.
                    GameObject floor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.holeCollider, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    floor.tag = "HoleCollider";
					m_decorations.Add(floor);
					// The collider is a full cell wide and deep but only 2 * (c / 10) tall; with c
					// = 2 that is 0.4.
					Global.SetScale(floor, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale, 2.0f * ((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 10f), GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                    Vector3 newPos = new Vector3(posX + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, 0.0f, posZ + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2);
                    newPos.x = GameLevelManager.Instance.AdaptXCoordinate(newPos.x);
                    Global.SetPosition(floor.transform, newPos);
                }
            }
        }

        //Walls
        for (int l = 1; l < GameLevelManager.Instance.Layers; l++)
        {
            for (int i = 0; i < GameLevelManager.Instance.Width; i++)
            {
                for (int j = 0; j < GameLevelManager.Instance.Height; j++)
                {
                    // GetModelWall returns a Vector2 whose x is the index into the theme's wall
                    // prefab array and whose y is a rotation code; x equal to -1 means the cell
                    // has no wall in that layer.
                    Vector2 data = GameLevelManager.Instance.GetModelWall(l, i, j);
                    if (data.x != -1)
                    {
                        float posX = (i * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                        float posZ = (j * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                        // Layer l sits one cell above layer l - 1: distY is (l - 1) * c, so with c
                        // = 2, layer 1 is centered at y = 1 and layer 2 at y = 3.
                        float distY = (l - 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);

                        GameObject solidWall;
                        // Themes 0 to 3 each pick their own wall prefab array; any other theme
                        // value falls back to the desert array, still indexed by data.x.
                        switch (GameLevelManager.Instance.Theme)
                        {
                            case 0:
                                solidWall = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.WallsDesert[(int)data.x], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
                                break;
                            case 1:
                                solidWall = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.WallsForest[(int)data.x], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
                                break;
                            case 2:
                                solidWall = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.WallsCave[(int)data.x], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
                                break;
                            case 3:
                                solidWall = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.WallsTemple[(int)data.x], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
                                break;
                            default:
                                solidWall = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.WallsDesert[(int)data.x], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
                                break;
                        }
                        // The rotation code is turned into a quarter-turn about y: 1 gives 90
                        // degrees, 2 gives 180, 3 gives 270, and 0 or any other value leaves the
                        // wall unrotated.
                        switch ((int)data.y)
                        {
                            case 0:
                                Global.RotateEuler(solidWall.transform, 0, 0, 0);
                                break;
                            case 1:
                                Global.RotateEuler(solidWall.transform, 0, 90, 0);
                                break;
                            case 2:
                                Global.RotateEuler(solidWall.transform, 0, 180, 0);
                                break;
                            case 3:
                                Global.RotateEuler(solidWall.transform, 0, 270, 0);
                                break;
                            default:
                                Global.RotateEuler(solidWall.transform, 0, 0, 0);
                                break;
                        }
                        solidWall.tag = "WALL";
                        // The name holds only the cell, not the layer, so walls stacked at the
                        // same i, j in several layers share a name; DestroySolidWall(int, int)
                        // looks walls up by this name with GameObject.Find, which returns a single
                        // match.
                        solidWall.name = "WALL" + i + "," + j;
						m_decorations.Add(solidWall);
                        Global.SetScale(solidWall, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale / 1, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale / 1, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale / 1);
                        Vector3 newPos = new Vector3(posX + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, distY + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, posZ + (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2);
                        newPos.x = GameLevelManager.Instance.AdaptXCoordinate(newPos.x);
                        Global.SetPosition(solidWall.transform, newPos);
                    }
                }
            }
        }

		// Both markers are built once here, flattened to 0.07 by 0.01 by 0.07 of CellSize, and
		// start hidden until a Move call shows one.
		m_targetArea = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.TargetArea[GameLevelManager.Instance.Theme], new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0)));
		Global.SetScale(m_targetArea, GameLevelManager.Instance.CellSize * 0.07f, GameLevelManager.Instance.CellSize * 0.01f, GameLevelManager.Instance.CellSize * 0.07f);
		m_targetArea.SetActive(false);

		m_forbiddenArea = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.ForbiddenArea, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0)));
		Global.SetScale(m_forbiddenArea, GameLevelManager.Instance.CellSize * 0.07f, GameLevelManager.Instance.CellSize * 0.01f, GameLevelManager.Instance.CellSize * 0.07f);
		m_forbiddenArea.SetActive(false);
    }
    #endregion

    #region Add actors
    /// <summary>
    /// Builds one actor from level data. TYPE_PLAYER makes the single player object, every enemy
    /// type picks its prefab from WorldEngine.mainEnemy by a fixed index (0 for TYPE_ENEMY through
    /// 7 for TYPE_BOSS) and adds the matching component, and any other _type creates nothing.
    /// </summary>
    public void AddActor(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, float _viewDistance, int _angleView, string _data, XmlNodeList _actions, bool _kinematic, int _proportion, bool _useDefault)
    {
		GameObject gameActor = null;

        switch (_type)
        {
            case GeneratorEngine.TYPE_PLAYER:

				// When the level has a transport, the player uses the mainPlayerBox prefab rather
				// than mainPlayer.
				if (WorldEngine.Instance.ThereIsTransportInLevel)
				{
					m_player = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainPlayerBox, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				}
				else
				{
					m_player = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainPlayer, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f,0.0f,0.0f,0)));
				}

                m_player.AddComponent<Player>();
                m_player.GetComponent<Rigidbody>().isKinematic = false;
                m_player.GetComponent<Rigidbody>().useGravity = true;
                m_player.tag = "PLAYER";
                // A second player call overwrites m_player and m_lplayer, so the board tracks only
                // the most recent player.
                m_lplayer = m_player.GetComponent<Player>(); //THE PLAYER
                m_lplayer.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyActorControlled);

                // The y and z of _pos are swapped, so level data gives the board position in x and
                // y and the height in z; for the player the speed passed is always 0.
                m_lplayer.Init(_id, new Vector3(_pos.x, _pos.z, _pos.y), _size, 0.0f, _type, _states, _data);
                Debug.Log("GameBoard::AddActor::Player CREATED=" + m_player.transform.position.ToString()); // DEBUG
                break;

            // Each enemy case adds its component before AddNewEnemy, which then fetches it as
            // Enemy and as IUnit, so the component has to exist by then.
            case GeneratorEngine.TYPE_ENEMY:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[0], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                gameActor.AddComponent<GenericEnemy>();
                AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
                break;

            case GeneratorEngine.TYPE_MINOTAUR:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[1], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                gameActor.AddComponent<Minotaur>();
                AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
                break;

			case GeneratorEngine.TYPE_WARLOCK:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[2], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				gameActor.AddComponent<Warlock>();
				AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
				break;

			case GeneratorEngine.TYPE_ORC:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[3], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				gameActor.AddComponent<Orc>();
				AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
				break;

			case GeneratorEngine.TYPE_WOLF:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[4], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				gameActor.AddComponent<Wolf>();
				AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
				break;

			case GeneratorEngine.TYPE_SKELETON:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[5], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				gameActor.AddComponent<Skeleton>();
				AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
				break;

			case GeneratorEngine.TYPE_GHOST:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[6], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				gameActor.AddComponent<Ghost>();
				AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
				break;

			case GeneratorEngine.TYPE_BOSS:
				gameActor = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainEnemy[7], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
				// The boss is also remembered in m_myBoss after its component is added, then set
				// up like every other enemy.
				gameActor.AddComponent<Boss>();
				m_myBoss = gameActor.GetComponent<Boss>();
				AddNewEnemy(gameActor, _id, _type, _states, _pos, _size, _speed, _viewDistance, _angleView, _data, _actions, _kinematic, _proportion);
				break;

        }

		// Only enemies reach here with a non-null gameActor; the player leaves it null and so
		// stays out of m_actors.
		if (gameActor != null)
		{
			m_actors.Add(gameActor);
		}
    }

    /// <summary>
    /// Common set-up for every enemy: scale, physics, tag, Init through IUnit, vision values,
    /// actions, and the destroy callback that keeps m_actors in step.
    /// </summary>
    public void AddNewEnemy(GameObject _gameActor, string _id, string _type, string _states, Vector3 _pos, Vector3 _size, float _speed, float _viewDistance, int _angleView, string _data, XmlNodeList _actions, bool _kinematic, int _proportion)
	{
		Global.SetScale(_gameActor, _size.x, _size.y, _size.z);

		Enemy enemy = _gameActor.GetComponent<Enemy>();
		// Kinematic enemies get no gravity and non-kinematic ones get gravity, so the two flags
		// always end up opposite.
		_gameActor.GetComponent<Rigidbody>().isKinematic = _kinematic;
        if (_gameActor.GetComponent<Rigidbody>().isKinematic)
        {
            _gameActor.GetComponent<Rigidbody>().useGravity = false;
        }
        else
        {
            _gameActor.GetComponent<Rigidbody>().useGravity = true;
        }
        // Every enemy is tagged with TYPE_ENEMY whatever its _type; the query and group methods
        // below filter on this tag to tell enemies apart.
        _gameActor.tag = GeneratorEngine.TYPE_ENEMY;
        ((IUnit)_gameActor.GetComponent("IUnit")).Init(_id, new Vector3(_pos.x, _pos.z + _size.y / 2.0f, _pos.y), _size, _speed, _type, _states, _data);

        enemy.ViewDistance = _viewDistance;
        enemy.AngleView = _angleView;
        // _proportion is a percentage of the view distance; with _proportion 50 and _viewDistance
        // 8, DetectionDistance is 4.
        enemy.DetectionDistance = (_proportion/100.0f) * _viewDistance;
        enemy.InitActions(_actions);
        // Ties the enemy's destruction to OnDestroyActorControlled, which is how Destroy's while
        // loop over m_actors gets shorter.
        enemy.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyActorControlled);
    }

    #region Get life of enemies
    /// <summary>
    /// Looks up an actor by id: "PLAYER" returns the player's Actor, otherwise m_actors is searched
    /// and then m_objects, first match winning; null when nothing matches.
    /// </summary>
    public Actor GetActor(string _id)
	{
		if (_id == "PLAYER")
		{
			return m_player.GetComponent<Actor>();
		}
		for (int i = 0; i < m_actors.Count; i++)
		{
			Actor actor = m_actors[i].GetComponent<Actor>();
			if (actor.Id == _id)
			{
				return actor;
			}
		}
		for (int i = 0; i < m_objects.Count; i++)
		{
            Actor actor = m_objects[i].GetComponent<Actor>();
			if (actor.Id == _id)
			{
				return actor;
			}
		}
		return null;
	}
    /// <summary>
    /// Returns the first enemy in list order, not the nearest, for which IsEnemyDeath is true and
    /// the XZ distance from its transform to _position is strictly under _distance; null if none
    /// qualifies.
    /// </summary>
    public Enemy GetEnemyDeathInRange(Vector3 _position, float _distance)
    {
        for (int i = 0; i < m_actors.Count; i++)
        {
            Actor actor = m_actors[i].GetComponent<Actor>();
            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY && ((Enemy)actor).IsEnemyDeath() && Global.DistanceXZ(actor.transform.position, _position) < _distance)
            {
                return (Enemy)actor;
            }
        }
        return null;
    }

    /// <summary>
    /// Linear scan over tagged enemies using XZ distance only; on a tie the earlier enemy in
    /// m_actors is kept.
    /// </summary>
    public Enemy GetClosestEnemy(Vector3 _position)
    {
        // Starting value that any real distance on the board undercuts; if no enemy is closer than
        // it, or none is tagged, the method returns null.
        float minDistance = 10000000;
        Enemy closestEnemy = null;
        for (int i = 0; i < m_actors.Count; i++)
        {
            Actor actor = m_actors[i].GetComponent<Actor>();
            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY)
            {
                float distance = Global.DistanceXZ(actor.Character.transform.position, _position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestEnemy = (Enemy)actor;
                }
            }
        }
        return closestEnemy;
    }

    /// <summary>
    /// Every tagged enemy strictly inside _radius on the XZ plane is handed _position through
    /// CheckSuspiciousSound; height is ignored.
    /// </summary>
    public void CheckSuspiciousSoundEnemy(Vector3 _position, float _radius)
    {
        for (int i = 0; i < m_actors.Count; i++)
        {
            Actor actor = m_actors[i].GetComponent<Actor>();
            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY )
            {
                float distance = Global.DistanceXZ(actor.Character.transform.position, _position);
                if (distance < _radius)
                {
                    ((Enemy)actor).CheckSuspiciousSound(_position);
                }
            }
        }
    }

    /// <summary>
    /// Calls KillMe(true) on tagged enemies strictly inside _radius on the XZ plane, while
    /// KillAllEnemies passes false.
    /// </summary>
    public void KillEnemiesInRange(Vector3 _position, float _radius)
    {
        for (int i = 0; i < m_actors.Count; i++)
        {
            Actor actor = m_actors[i].GetComponent<Actor>();
            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY && Global.DistanceXZ(actor.Character.transform.position, _position) < _radius)
            {
                ((Enemy)actor).KillMe(true);
            }
        }
    }

    /// <summary>
    /// Only raises a flag on each enemy; the path is worked out again by the enemy itself, not
    /// here.
    /// </summary>
    public void RecalculatePathfinding()
    {
        for (int i = 0; i < m_actors.Count; i++)
        {
            Actor actor = m_actors[i].GetComponent<Actor>();
            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY)
            {
                ((Enemy)actor).RecalculatePathfinding = true;
            }
        }
    }

    /// <summary>
    /// Tries up to 25 random cells and returns the center of the first one that
    /// Global.CheckIsTherePathfinding reports reachable from _origin; the target keeps _origin.y.
    /// </summary>
    public Vector3 GetRandomAvailablePosition(Vector3 _origin, int[] _collisionTypes)
    {
        Vector3 target = Vector3.zero;
        int counter = 0;
		int max = 25;
        bool reachable;
        do
        {
            // Unity's integer Random.Range excludes its upper bound, so with Width 10 posX is
            // drawn from 1 to 7, keeping the outer cells out.
            int posX = UnityEngine.Random.Range(1, GameLevelManager.Instance.Width - 2);
            int posZ = UnityEngine.Random.Range(1, GameLevelManager.Instance.Height - 2);

            target = new Vector3(
                posX * GameLevelManager.Instance.CellSize + GameLevelManager.Instance.CellSize / 2,
                _origin.y,
                posZ * GameLevelManager.Instance.CellSize + GameLevelManager.Instance.CellSize / 2);
            counter++;
            reachable = Global.CheckIsTherePathfinding(_origin, target, _collisionTypes);
        } while (reachable == false && counter < max);
        // If none of the 25 tries is reachable, a copy of _origin is returned, so callers get
        // their own start point rather than a failure value.
        if (reachable == false)
        {
            target = Global.ClonePoint(_origin);
        }
        return target;
    }
    /// <summary>
    /// Handler for ObjectDestroyed on enemies and the player; Remove returns false for the player,
    /// which is never in m_actors, so nothing is logged for it.
    /// </summary>
    public void OnDestroyActorControlled(GameObject obj)
    {
        if(m_actors.Remove(obj))
        {
            Debug.Log("GameBoard::OnDestroyActorControlled:OBJECT REMOVED=" + obj.name);
        }
    }
    #endregion

    #region Events of Board
    /// <summary>
    /// Calls KillMe(false) on every actor whose Character carries the enemy tag, whatever its
    /// distance, logging each actor's Type on the way.
    /// </summary>
    public void KillAllEnemies()
    {
        foreach (GameObject gameActor in m_actors)
        {
            Actor actor = gameActor.GetComponent<Actor>();
            Debug.Log("KillAllEnemies::sActor.Type=" + actor.Type);
            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY)
            {
				Enemy enemy = gameActor.GetComponent<Enemy>();
                enemy.KillMe(false);
            }
        }
    }

    /// <summary>
    /// Calls ActionOnGameOver on every tagged enemy.
    /// </summary>
    public void AllEnemiesLookingAtPlayer()
    {
        foreach (GameObject gameActor in m_actors)
        {
            Actor actor = gameActor.GetComponent<Actor>();

            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY)
            {
                Enemy enemy = gameActor.GetComponent<Enemy>();
                enemy.ActionOnGameOver();
            }
        }
    }

    /// <summary>
    /// Only enemies with Life above 0 are sent to animation 0, so dead enemies keep their current
    /// animation.
    /// </summary>
    public void AllEnemiesToIdle()
    {
        foreach (GameObject gameActor in m_actors)
        {
            Actor actor = gameActor.GetComponent<Actor>();

            if (actor.Character.tag == GeneratorEngine.TYPE_ENEMY)
            {
				Enemy enemy = gameActor.GetComponent<Enemy>();
                if (gameActor.GetComponent<Enemy>().Life > 0)
                {
                    enemy.ChangeAnimation(0, true);                    
                }
            }
        }
    }
    #endregion
    #endregion

    #region Add objects
    /// <summary>
    /// Builds one object spanning the grid points in _points. With _tiles false, a single prefab is
    /// stretched over the bounding box; with _tiles true, an empty parent gets one child per point
    /// plus one trigger BoxCollider over the box. Either way a unit component is attached by _type,
    /// initialised, and added to m_objects.
    /// </summary>
    public GameObject AddObject(string _id, XmlNodeList _points, float _posZ, float _height, bool _tiles, string _type, string _states, string _data, XmlNodeList _actions, bool _kinematic)
    {
        GameObject obj = null;

        // Maximum values in a matrix.
        Vector2 posMin = new Vector2(1000000000, 1000000000);
        List<Vector2> elements = new List<Vector2>();
        // Find the smallest x any y.
        foreach (XmlNode _point in _points)
        {
            // Read x,y.
            int posX = int.Parse(_point.Attributes["x"].Value);
            // Point values are read with int.Parse, so a missing or non-integer x or y attribute
            // throws before anything is created.
            int posZ = int.Parse(_point.Attributes["y"].Value);

            // Update maximum values and minimum values in the matrix to fill.
            if (posMin.x > posX)
            {
                posMin.x = posX;
            }
            if (posMin.y > posZ)
            {
                posMin.y = posZ;
            }

            elements.Add(new Vector2(posX, posZ));
        }

        // We get the length to fill.
        Vector2 size = new Vector2(0, 0);
        // Points become offsets from the smallest x and y, and size keeps the largest offset, one
        // less than the span: points (3,5), (4,5), (5,5) give posMin (3,5), offsets (0,0), (1,0),
        // (2,0) and size (2,0).
        for (int i = 0; i < elements.Count; i++)
        {
            Vector2 tempPos = elements[i];
            tempPos.x -= posMin.x;
            tempPos.y -= posMin.y;

            elements[i] = tempPos;

            // Update maximum values and minimum values of the matrix to fill.
            if (size.x < tempPos.x)
            {
                size.x = tempPos.x;
            }
            if (size.y < tempPos.y)
            {
                size.y = tempPos.y;
            }
        }

        GameObject child = null;
        Vector2 dimension;
        float distX = 0.0f;
        float distY = 0.0f;
        float distZ = 0.0f;
        bool isKinematic = _kinematic;
        float cX;
        bool isTrigger = false;
        bool allowShadow = false;

        // _data is split on commas; spikes read the first three fields as x, y, z rotation angles
        // and TYPE_OBJECT reads its model name from the second field.
        string[] data = _data.Split(new Char[] { ',' });

        // Single-prefab path: the prefab is chosen by _type and usually by Theme, then scaled to
        // the whole bounding box.
        if (_tiles == false)
        {
            #region Place as base class the object
            switch (_type)
            {
                // CHEST
                case GeneratorEngine.TYPE_CHEST:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainChest[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    // Each chest built here raises WorldEngine's starting chest count by one.
                    WorldEngine.Instance.InitialNumberChests++;
                    break;

                // DOOR
                case GeneratorEngine.TYPE_DOOR:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainDoor[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    isTrigger = true;
                    break;

                // SPIKES
                case GeneratorEngine.TYPE_SPIKES:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSpikes[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    child = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainBaseSpikes[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    isTrigger = true;
                    // With at least three fields, obj and its base child are rotated by the parsed
                    // angles and the collider is a full 1 by 1 by 1; otherwise the collider is
                    // narrowed to 0.7 on x and z.
                    if (data.Length > 2)
                    {
                        Global.RotateEuler(obj.transform, int.Parse(data[0]), int.Parse(data[1]), int.Parse(data[2]));
                        Global.RotateEuler(child.transform, int.Parse(data[0]), int.Parse(data[1]), int.Parse(data[2]));
                        obj.GetComponent<BoxCollider>().size = new Vector3(1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        obj.GetComponent<BoxCollider>().size = new Vector3(0.7f, 1.0f, 0.7f);
                    }
                    break;

                // SWITCH
                case GeneratorEngine.TYPE_SWITCH:
                    // Keywords are tested as substrings in this order, so _data holding both
                    // SPIKES and FIRE gets the spikes switch; none of the four gives the plain
                    // switch prefab.
                    if (_data.IndexOf("SPIKES") != -1)
                    {
                        obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSwitchSpikes[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    }
                    else if (_data.IndexOf("FIRE") != -1)
                    {
                        obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSwitchFire[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    }
                    else if (_data.IndexOf("OBJECT") != -1)
                    {
                        obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSwitchObject[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    }
                    else if (_data.IndexOf("PLATFORM") != -1)
                    {
                        obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSwitchPlatform[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    }
                    else
                    {
                        obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSwitch[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    }
                    isTrigger = true;
                    break;

                // BLOCKS
                case GeneratorEngine.TYPE_BLOCK:
					// A "ONE" substring anywhere in _data selects the first block prefab array,
					// anything else the second; blocks are always kinematic triggers whatever
					// _kinematic says.
					if(_data.IndexOf("ONE") != -1)
					{
						obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainBlockShit[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
					}
					else
					{
						obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainBlockIceShit[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion()));
					}
                    isTrigger = true;
					isKinematic = true;
                    break;

                // PLATFORM
                case GeneratorEngine.TYPE_PLATFORM:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainPlatform[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    isTrigger = false;
                    isKinematic = true;
                    break;

                // TRANSPORT
                case GeneratorEngine.TYPE_TRANSPORT:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainTrasport[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    isTrigger = true;
                    isKinematic = true;
                    break;

                // SPEED
                case GeneratorEngine.TYPE_SPEED:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainSpeed[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    isTrigger = true;
                    isKinematic = true;
                    break;

				// OBJECT
				case GeneratorEngine.TYPE_OBJECT:
					// With fewer than two fields objectType stays empty and goes to the default
					// branch; only BALL turns on AllowShadow.
					string objectType = string.Empty;
					if(data.Length > 1)
 						objectType=data[1];
					switch(objectType)
					{
						case "BALL":
							allowShadow = true;
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.BALL, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						case "CHAIR1":
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.CHAIR1, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						case "CHAIR2":
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.CHAIR2, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						case "CHAIR3":
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.CHAIR3, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						case "ROCK_DESERT":
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.ROCK_DESERT, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						case "ROCK_FOREST":
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.ROCK_FOREST, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						case "ROCK_CAVE":
							obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.ROCK_CAVE, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							break;
						// A single non-empty field gives the standard object plus a base child, a
						// single empty field gives the horizontal prefab, and several fields with
						// an unknown name give the standard object with no base.
						default:
							if(data.Length==1)
							{
								if(data[0].Length!=0)
								{
									obj=((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainObject[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
									child = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainObjectBases[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
								}
								else
								{
									obj=((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainObjectHorizontal[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
								}
							}
							else
							{
								obj=((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainObject[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
							}
							break;
					}
					
					break;

                default:
                    obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.mainObject[GameLevelManager.Instance.Theme], new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                    break;
            }
            #endregion

            // Only this path sets the trigger flag on the prefab's own collider; the tiles path
            // sets it on the BoxCollider it adds.
            obj.GetComponent<Collider>().isTrigger = isTrigger;

            // The offset span becomes world size: size (2,0) with c = 2 gives 6 by 2.
            size.x = (size.x + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
            size.y = (size.y + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);

            // Free TYPE_OBJECT pieces with no actions and no kinematic flag are shrunk to 90% on
            // every axis, height included.
            if (_type == GeneratorEngine.TYPE_OBJECT && _actions.Count == 0 && isKinematic == false)
			{
                size.x = size.x * 0.9f;
                _height = _height * 0.9f;
                size.y = size.y * 0.9f;
			}

            Global.SetScale(obj.transform, size.x, _height, size.y);

            // The center is the lowest cell's corner plus half the size: posMin (3,5), size 6 by
            // 2, c = 2 give x = 6 + 3 = 9 and z = 10 + 1 = 11, and x is then passed through
            // AdaptXCoordinate.
            dimension = new Vector2(posMin.x * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale), posMin.y * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
            dimension.x += size.x / 2;
            dimension.y += size.y / 2;

            // Half the height, so the Init position below, _posZ + (_height - distY), comes out as
            // _posZ + _height / 2 and the prefab rests on _posZ.
            distY = _height / 2;
            cX = GameLevelManager.Instance.AdaptXCoordinate(dimension.x + distX);
        }
        else
        {
            // Tiles path: obj and child start as empty GameObjects and every point adds one tile,
            // plus a base tile for spikes and some objects, as their children.
            obj = new GameObject();
            child = new GameObject();
            // Factor applied to the group collider's footprint; it stays 1 except for spikes,
            // where it is 0.8.
            float extraWidthPercent = 1;
            for (int i = 0; i < elements.Count; i++)
            {
                Vector2 temp = elements[i];
                GameObject tile;
                GameObject tileBase = null;
                switch (_type)
                {
                    case GeneratorEngine.TYPE_SPIKES:
                        tile = NGUITools.AddChild(obj, WorldEngine.Instance.mainSpikes[GameLevelManager.Instance.Theme]);
                        tileBase = NGUITools.AddChild(child, WorldEngine.Instance.mainBaseSpikes[GameLevelManager.Instance.Theme]);
                        isTrigger = true;
                        extraWidthPercent = 0.8f;
                        if (data.Length > 2)
                        {
                            int rotX = int.Parse(data[0]);
                            int rotY = int.Parse(data[1]);
                            int rotZ = int.Parse(data[2]);
                            Global.RotateEuler(tile.transform, rotX, rotY, rotZ);
                            Global.RotateEuler(tileBase.transform, rotX, rotY, rotZ);
							
							if(rotX<0)
							{
	                            // Transform.Translate moves in the tile's own rotated space by
	                            // default, so these offsets shift the already rotated spike tile
	                            // by half a cell and down by half the height in its own frame.
	                            tile.transform.Translate(0.0f, -_height / 2f, (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2);
	                            tileBase.transform.Translate(0.0f, -_height / 2f, (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2);
							}
							if(rotX>0)
							{
	                            tile.transform.Translate(0.0f, -_height / 2f, -((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2));
	                            tileBase.transform.Translate(0.0f, -_height / 2f, -((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2));
							}
							if(rotZ>0)
							{
								tile.transform.Translate((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, -_height / 2f, 0f);	
								tileBase.transform.Translate((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2, -_height / 2f, 0f);
							}
							if(rotZ<0)
							{
                            	tile.transform.Translate(-((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2), -_height / 2f, 0f);
                            	tileBase.transform.Translate(-((GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2), -_height / 2f, 0f);
							}
                        }
                        break;
                    case GeneratorEngine.TYPE_PLATFORM:
                        tile = NGUITools.AddChild(obj, WorldEngine.Instance.mainPlatform[GameLevelManager.Instance.Theme]);
                        isTrigger = true;
                        isKinematic = true;
                        break;
                    case GeneratorEngine.TYPE_TRANSPORT:
                        tile = NGUITools.AddChild(obj, WorldEngine.Instance.mainTrasport[GameLevelManager.Instance.Theme]);
                        isTrigger = true;
                        isKinematic = true;
                        break;
                    case GeneratorEngine.TYPE_SPEED:
                        tile = NGUITools.AddChild(obj, WorldEngine.Instance.mainSpeed[GameLevelManager.Instance.Theme]);
                        isTrigger = true;
                        isKinematic = true;
                        break;
                    case "FIRE_THING":
                        tile = NGUITools.AddChild(obj, WorldEngine.Instance.mainFire[GameLevelManager.Instance.Theme]);
                        isTrigger = true;
                        isKinematic = true;
                        break;
                    case GeneratorEngine.TYPE_OBJECT:
						if(data.Length==1)
						{
							if(data[0].Length!=0)
							{
								tile = NGUITools.AddChild(obj,WorldEngine.Instance.mainObject[GameLevelManager.Instance.Theme]);
								tileBase = NGUITools.AddChild(child, WorldEngine.Instance.mainObjectBases[GameLevelManager.Instance.Theme]);
							}
							else
							{
								tile = NGUITools.AddChild(obj,WorldEngine.Instance.mainObjectHorizontal[GameLevelManager.Instance.Theme]);
							}
						}
						else
						{
							tile = NGUITools.AddChild(obj,WorldEngine.Instance.mainObjectHorizontal[GameLevelManager.Instance.Theme]);
						}
                        break;
                    default:
                        tile = NGUITools.AddChild(obj,WorldEngine.Instance.mainObject[GameLevelManager.Instance.Theme]);
                        break;
                }
                // Per-tile rigidbodies and colliders are stripped so the group's single Rigidbody
                // and BoxCollider handle physics.
                NGUITools.Destroy(tile.GetComponent<Rigidbody>());
                NGUITools.Destroy(tile.GetComponent<Collider>());
                Global.SetScale(tile, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale, _height, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                if (tileBase != null)
                {
                    NGUITools.Destroy(tileBase.GetComponent<Collider>());
                    Global.SetScale(tileBase, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale, _height, GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                }
                // Tiles are spread around the parent's origin: with size.x = 2 and c = 2, offsets
                // 0, 1, 2 give x = -3 + 1 = -2, 0 and 2, and every tile is lifted by _height / 2.
                float posX = temp.x * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                float posZ = 0.0f;
                posZ = _height/2;
                float posY = temp.y * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                posX = posX - (size.x + 1) / 2 * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                posY = posY - (size.y + 1) / 2 * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
                posX = posX + GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale / 2;
                posY = posY + GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale / 2;
                // The translate here uses the scaled local offsets and is added to any rotation
                // offset from the spikes case.
                tile.transform.Translate(posX, posZ, posY);
                tile.name = "ChildrenOfGroup" + i;
                if (tileBase != null)
                {
                    tileBase.transform.Translate(posX, posZ, posY);
                }
            }
            // One Rigidbody and BoxCollider cover the whole group: footprint (size + 1) * c times
            // extraWidthPercent, height 2 * _height. With three cells and c = 2 that is 6 by 4 for
            // ordinary tiles and 4.8 by 3.2 for spikes.
            obj.AddComponent<Rigidbody>();
            obj.AddComponent<BoxCollider>();
            BoxCollider miCollider = obj.GetComponent<BoxCollider>();
            miCollider.isTrigger = isTrigger;
            miCollider.size = new Vector3((size.x + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) * extraWidthPercent, 2 * _height, (size.y + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) * extraWidthPercent);

            dimension = new Vector2(posMin.x * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale), posMin.y * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
            // distY equals the full height, so the Init position y comes out as _posZ; the tiles
            // are already lifted inside the parent.
            distY = _height;
            distX = 0.0f;
            distZ = 0.0f;
            // Half the group's world size, so dimension plus distX and distZ is the center of the
            // covered area, the same point the single-prefab path finds.
            distX = (size.x + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2;
            distZ = (size.y + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) / 2;
            cX = GameLevelManager.Instance.AdaptXCoordinate(dimension.x + distX);
            // size only becomes world units here, after the tile offsets and the collider above
            // have used the cell span.
            size.x = (size.x + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
            size.y = (size.y + 1) * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);

        }

        // Kinematic objects lose gravity; for non-kinematic ones gravity is left as the Rigidbody
        // already has it.
        obj.GetComponent<Rigidbody>().isKinematic = isKinematic;
        if (obj.GetComponent<Rigidbody>().isKinematic)
        {
            obj.GetComponent<Rigidbody>().useGravity = false;
        }

        // Picks the unit component, tag and extra set-up by _type. Every case passes the same
        // center position and a size of size.x by _height by size.y, and subscribes
        // OnDestroyObjectsControlled so m_objects tracks destruction.
        switch (_type)
        {
            case GeneratorEngine.TYPE_CHEST:
                obj.tag = GeneratorEngine.TYPE_CHEST;
                obj.AddComponent<Chest>();
                Chest chest = obj.GetComponent<Chest>();
				// With _tiles false, a FIRE_THING is built from the default mainObject prefab and
				// only gets FirePlatform behaviour in this switch.
				chest.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                chest.IsTiles = _tiles;
                chest.InitActions(_actions);
                chest.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                break;
            case GeneratorEngine.TYPE_DOOR:
                obj.tag = GeneratorEngine.TYPE_DOOR;
                obj.AddComponent<Door>();
                Door door = obj.GetComponent<Door>();
                door.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                door.IsTiles = _tiles;
                door.InitActions(_actions);
                door.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                // Only the id DOOR0 gets the yellow effect; every other door gets DoorEffect. The
                // effect spawns at the object's position as it stands after Init.
                if (_id != "DOOR0")
                    door.Effect = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.DoorEffect, obj.transform.position, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                else
                    door.Effect = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.DoorYellow, obj.transform.position, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case GeneratorEngine.TYPE_SPIKES:
                obj.tag = GeneratorEngine.TYPE_SPIKES;
                obj.AddComponent<Spikes>();
                Spikes spikes = obj.GetComponent<Spikes>();
                Vector3 position = new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ);

                spikes.Init(_id, position, new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                spikes.IsTiles = _tiles;
                spikes.InitActions(_actions);
                spikes.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                // The spikes base is given to the component even when null; when present it is
                // placed at the object's center and, for a single prefab, scaled to spikes.Size.
                spikes.InitBaseSpikes(child);
                if (child != null)
                {
                    Global.SetPosition(child.transform, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ));
                    if (_tiles == false)
                        Global.SetScale(child, spikes.Size);
                }
                break;
            case GeneratorEngine.TYPE_SWITCH:
                obj.tag = GeneratorEngine.TYPE_SWITCH;
                obj.AddComponent<Switch>();
                Switch switcher = obj.GetComponent<Switch>();
                switcher.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                switcher.IsTiles = _tiles;
                switcher.InitActions(_actions);
                switcher.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                break;
            case GeneratorEngine.TYPE_BLOCK:
                obj.tag = GeneratorEngine.TYPE_BLOCK;
                obj.AddComponent<Block>();
                Block block = obj.GetComponent<Block>();
                block.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                block.IsTiles = _tiles;
                block.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                break;
            case GeneratorEngine.TYPE_PLATFORM:
                obj.tag = GeneratorEngine.TYPE_PLATFORM;
                obj.AddComponent<Platform>();
                Platform platform = obj.GetComponent<Platform>();
                platform.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                platform.IsTiles = _tiles;
                platform.InitActions(_actions);
                platform.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                break;
            case GeneratorEngine.TYPE_TRANSPORT:
                obj.tag = GeneratorEngine.TYPE_TRANSPORT;
                obj.AddComponent<Transport>();
                Transport transport = obj.GetComponent<Transport>();
                transport.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                transport.IsTiles = _tiles;
                transport.InitActions(_actions);
                // The transport also gets the lowest cell and the normalised offsets, so it knows
                // which cells it covers.
                transport.InitPositions(posMin,elements);
                transport.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                // Transport, speed and fire objects go on the Switch layer; every other type keeps
                // the prefab's layer.
                obj.layer = LayerMask.NameToLayer("Switch");
                break;
            case GeneratorEngine.TYPE_SPEED:
                obj.tag = GeneratorEngine.TYPE_SPEED;
                obj.AddComponent<SpeedModifier>();
                SpeedModifier speed = obj.GetComponent<SpeedModifier>();
                speed.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                speed.IsTiles = _tiles;
                speed.InitActions(_actions);
                speed.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                obj.layer = LayerMask.NameToLayer("Switch");
                break;
            case "FIRE_THING":
                obj.tag = "FIRE_THING";
                obj.AddComponent<FirePlatform>();
                FirePlatform firePlatform = obj.GetComponent<FirePlatform>();
                firePlatform.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                firePlatform.IsTiles = _tiles;
                firePlatform.InitActions(_actions);
                firePlatform.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                obj.layer = LayerMask.NameToLayer("Switch");
                break;
            default:
                // Unmatched types with no actions are tagged TYPE_OBJECT and those with actions
                // OBJECTSTATIC; GetAllObjects looks only for TYPE_OBJECT tags, so objects with
                // actions are left out.
                if (_actions.Count == 0)
                {
                    obj.tag = GeneratorEngine.TYPE_OBJECT;
                }
                else
                {
                    obj.tag = "OBJECTSTATIC";
                }
                obj.AddComponent<Objecto>();
                Objecto objecto = obj.GetComponent<Objecto>();
                objecto.Init(_id, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ), new Vector3(size.x, _height, size.y), 0.0f, _type, _states, _data);
                objecto.IsTiles = _tiles;
                objecto.InitActions(_actions);
                objecto.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyObjectsControlled);
                objecto.InitBaseObject(child);
				objecto.AllowShadow = allowShadow;
                if (child != null)
                {
                    Global.SetPosition(child.transform, new Vector3(cX, _posZ + (_height - distY), dimension.y + distZ));
                    if (_tiles == false)
                    {
                        Global.SetScale(child, objecto.Size);
                    }
                }
                break;
        }
        // Every type ends up in m_objects, which is what LogicElements, GetActor and the GetAll
        // methods scan.
        m_objects.Add(obj);
        return obj;
    }

    /// <summary>
    /// Picks blocks by their tag, not by component, so a block whose tag was changed afterwards is
    /// missed.
    /// </summary>
    public List<Block> GetAllBlocks()
    {
        List<Block> blocks = new List<Block>();
        for (int i = 0; i < m_objects.Count; i++)
        {
            GameObject gameObject = m_objects[i];
            if (gameObject.tag == GeneratorEngine.TYPE_BLOCK)
            {
                blocks.Add(gameObject.GetComponent<Block>());
            }
        }
        return blocks;
    }

    /// <summary>
    /// Only objects tagged TYPE_OBJECT are returned, which leaves out OBJECTSTATIC ones and any
    /// other type.
    /// </summary>
    public List<Objecto> GetAllObjects()
    {
        List<Objecto> objects = new List<Objecto>();
        for (int i = 0; i < m_objects.Count; i++)
        {
            GameObject gameObject = m_objects[i];
            if (gameObject.tag == GeneratorEngine.TYPE_OBJECT)
            {
                objects.Add(gameObject.GetComponent<Objecto>());
            }
        }
        return objects;
    }

    public List<Chest> GetAllChests()
    {
        List<Chest> chests= new List<Chest>();
        for (int i = 0; i < m_objects.Count; i++)
        {
            GameObject gameObject = m_objects[i];
            if (gameObject.tag == GeneratorEngine.TYPE_CHEST)
            {
                chests.Add(gameObject.GetComponent<Chest>());
            }
        }
        return chests;
    }
    /// <summary>
    /// Handler for ObjectDestroyed on everything AddObject builds; only a real removal is logged,
    /// under the actor handler's log prefix.
    /// </summary>
    public void OnDestroyObjectsControlled(GameObject obj)
    {
        if (m_objects.Remove(obj))
        {
            Debug.Log("GameBoard::OnDestroyActorControlled:OBJECT REMOVED=" + obj.name);
        }
    }
    #endregion

    #region Add items
    /// <summary>
    /// Convenience overload that passes -1 for _extra and no actor.
    /// </summary>
    public GameObject AddItem(GameObject _obj, int _id, Vector3 _origin, Vector3 _target, float _factorSpeed)
    {
        return AddItem(_obj, _id, _origin, _target, _factorSpeed, -1, null);
    }

    /// <summary>
    /// Spawns a projectile or effect item chosen by _id, sizes it, starts it with
    /// ApplyGenericAction and records it in m_items; an unmatched _id creates nothing and returns
    /// null.
    /// </summary>
    public GameObject AddItem(GameObject _obj, int _id, Vector3 _origin, Vector3 _target, float _factorSpeed, int _extra,  Actor _actor)
    {
        GameObject obj = null;
        // Default item size is half a cell on every axis; some cases below replace it.
        float sizeX = GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale * 0.5f;
        float sizeY = GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale * 0.5f;
        float sizeZ = GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale * 0.5f;
        string state = "NOTHING";

        switch (_id)
        {
            case Skill.SKILL_CRACKERS:
				state = "CRACKER";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemCracker, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Skill.SKILL_GRANADE:
				state = "GRANADES";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemGranade, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Skill.SKILL_SHURIKEN:
				state = "SHURIKENS";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemShuriken, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            // The vortex gets a collider two cells wide on every axis: with c = 2, 4 by 4 by 4.
            case Skill.SKILL_VORTEX:
				state = "VORTEX";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemVortex, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                //COLLIDER VORTEX
                sizeX = (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) * 2f;
                sizeY = (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) * 2f;
                sizeZ = (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale) * 2f;
                break;
            case GameDataManager.ENEMY_ID_FIRE:
				state = "FIREWARLOCK";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemEnemyFireWarlock, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case GameDataManager.ENEMY_ID_WAVE:
                state = "WAVEORC";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemEnemyOrcWave, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                // The wave is turned from _origin toward _target and given a footprint of 0.75
                // CellSize on x and z, keeping the half-cell height.
                Global.RotateTo(obj, _origin, _target);
                sizeX = GameLevelManager.Instance.CellSize * 0.75f;
                sizeZ = GameLevelManager.Instance.CellSize * 0.75f;
                break;
            case GameDataManager.ENEMY_ID_METEOR:
                state = "METEORWARLOCK";
                obj = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemEnemyMeteor, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
        }

        if (obj != null)
        {
            IUnit tempActor = (IUnit)obj.GetComponent("IUnit");
            // The state string set in the switch is used as the unit's id, and every item gets
            // TYPE_NOTHING as its type.
            tempActor.Init(state, _origin, new Vector3(sizeX, sizeY, sizeZ), 0.0f, GeneratorEngine.TYPE_NOTHING, string.Empty, string.Empty);
            tempActor.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyItemsControlled);
            // Target, source object, speed factor, extra value and actor are handed over in one
            // array, so the order here must match what the item's ApplyGenericAction reads.
            tempActor.ApplyGenericAction(new object[]{_target, _obj, _factorSpeed, _extra, _actor});
            m_items.Add(obj);
        }
        return obj;
    }
    /// <summary>
    /// Handler for ObjectDestroyed on items; takes the item out of m_items so LogicElements stops
    /// updating it.
    /// </summary>
    public void OnDestroyItemsControlled(GameObject obj)
    {
        if (m_items.Remove(obj))
        {
        }
    }

    /// <summary>
    /// Spawns a spinning pickup for a chest reward named by _value; an unmatched value returns
    /// null.
    /// </summary>
    public GameObject AddItemOpenChest(string _value, Vector3 _position)
    {
        GameObject itemObject = null;
        string state = "NOTHING";
        switch (_value)
        {
            case Actor.ACTION_JUMPS:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemJump, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Actor.ACTION_CRACKERS:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemCracker, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Actor.ACTION_GRANADES:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemGranade, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
			case Actor.ACTION_INVISIBILITY:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemInvisibility, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Actor.ACTION_SHURIKENS:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemShuriken, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Actor.ACTION_INVINCIBLE:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemIndestructible, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
			case Actor.ACTION_GOLD:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemGold, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            // HOLE_JUMP_DISTANCE reuses the same prefab as ACTION_JUMPS.
            case "HOLE_JUMP_DISTANCE":
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemJump, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case "EAGLE_EYE":
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.habilityZoom, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case "SUPER_FORCE":
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.habilityStrength, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Actor.ACTION_TELEPORT:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.habilityTeleport, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case "COMPLETED":
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemCompleted, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case GeneratorEngine.TYPE_STEAM:
                itemObject = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.itemSteam, new Vector3(0.0f, 0.0f, 0.0f), new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
        }

        // Every pickup gets RotateObject and half a CellSize of scale, and becomes kinematic with
        // no gravity and a trigger collider where those components exist. It is not put in
        // m_items, so LogicElements does not call its Logic.
        if (itemObject != null)
        {
            itemObject.AddComponent<RotateObject>();
            float _scale = GameLevelManager.Instance.CellSize * 0.5f;
            IUnit tempActor = (IUnit)itemObject.GetComponent("IUnit");
            // state stays NOTHING on every branch of the switch, so every pickup is initialised
            // with that id.
            tempActor.Init(state, _position, new Vector3(_scale, _scale, _scale), 0.0f, GeneratorEngine.TYPE_NOTHING, string.Empty, string.Empty);
            tempActor.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyItemsControlled);
            if (itemObject.GetComponent<Rigidbody>() != null)
            {
                itemObject.GetComponent<Rigidbody>().isKinematic = true;
                itemObject.GetComponent<Rigidbody>().useGravity = false;
            }
            if (itemObject.GetComponent<BoxCollider>() != null)
            {
                itemObject.GetComponent<BoxCollider>().isTrigger = true;
            }
        }
        return itemObject;
    }
    /// <summary>
    /// Spawns a one-cell effect at _position; the object is not stored or returned.
    /// </summary>
    public void AddFxItem(int _item, Vector3 _position)
    {
        GameObject fxItem = null;
        float scale = GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale;
        
        switch (_item)
        {
            case FxItem.TYPE_EXPLOSION:
                fxItem = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.fxCracker, _position, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Skill.SKILL_GRANADE:
                fxItem = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.fxGranade, _position, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            case Skill.SKILL_SHURIKEN:
                fxItem = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.fxShuriken, _position, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
            // Warlock and boss fire share the same effect prefab.
            case FxItem.TYPE_FIREWARLOCK:
            case FxItem.TYPE_FIREBOSS:
                fxItem = ((GameObject)MonoBehaviour.Instantiate(WorldEngine.Instance.fxFireWarlock, _position, new Quaternion(0.0f, 0.0f, 0.0f, 0)));
                break;
        }
        Global.SetScale(fxItem, scale, scale, scale);

    }

    /// <summary>
    /// Finds a wall by the WALL i,j name InitStaticLayout gave it; if no object has that name,
    /// nothing happens.
    /// </summary>
    public void DestroySolidWall(int _x, int _z)
    {
        GameObject wall = GameObject.Find("WALL" + _x + "," + _z);
        if (wall != null)
        {
            this.DestroySolidWall(wall);
        }
    }

    /// <summary>
    /// Removes a wall from the decorations, destroys it and then calls
    /// PathFindingMatrix.CreateCollider at its x and z.
    /// </summary>
    public void DestroySolidWall(GameObject _wall)
    {
        // The position is copied before destruction so it can still be passed to the pathfinding
        // call afterwards.
        Vector3 oldPos = Global.ClonePoint(_wall.transform.position);
        if (m_decorations.Remove(_wall) == true)
        {
            Debug.Log("WALL REMOVED CORRECTLY");
        }
        UnityEngine.Object.DestroyObject(_wall);
        PathFindingMatrix.Instance.CreateCollider(oldPos.x, oldPos.z);
    }

    /// <summary>
    /// Turns a static wall into a physics body: gravity on, solid collider, tag OBJECT and layer
    /// Dynamic. It stays in m_decorations, so Destroy still removes it.
    /// </summary>
    public void ConvertSolidWall(GameObject _wall)
    {
        Vector3 oldPos = Global.ClonePoint(_wall.transform.position);
        _wall.GetComponent<Rigidbody>().isKinematic = false;
        _wall.GetComponent<Rigidbody>().useGravity = true;
        _wall.GetComponent<BoxCollider>().isTrigger = false;
        _wall.GetComponent<Transform>().tag = "OBJECT";
        _wall.layer = LayerMask.NameToLayer("Dynamic");
        // Pathfinding is refreshed at the wall's cell from the position copied before the wall can
        // start to move.
        PathFindingMatrix.Instance.CreateCollider(oldPos.x, oldPos.z);
    }
    #endregion

    #region Check game
    public bool CheckGameVictory()
    {
		return false;
    }
    #endregion

    #region Render
    private void RenderBoardLines()
    {
        for (int i = 0; i < GameLevelManager.Instance.Width; i++)
        {
            for (int j = 0; j < GameLevelManager.Instance.Height; j++)
            {
                float posX = (i * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                float posZ = (j * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
            }
        }
    }

    #endregion

    #region Logic
    /// <summary>
    /// Updates actors, then objects, then items, then the player, each through its IUnit Logic;
    /// runs from Logic only in STATE_IDLE.
    /// </summary>
    public void LogicElements()
    {
        for(int i=0;i < m_actors.Count;i++)
        {
            ((IUnit)m_actors[i].GetComponent("IUnit")).Logic();
        }
        for(int i=0;i < m_objects.Count;i++)
        {
            ((IUnit)m_objects[i].GetComponent("IUnit")).Logic();
        }
        for(int i=0;i < m_items.Count;i++)
        {
            ((IUnit)m_items[i].GetComponent("IUnit")).Logic();
        }

    // The player is not in any list, so it gets its own Logic call last.
    if (m_lplayer != null)
        { 
            m_lplayer.Logic();
        }
    }

    /// <summary>
    /// Runs the base StateManager logic and draws the pathfinding debug view on every call,
    /// whatever the state; units are updated only in STATE_IDLE.
    /// </summary>
    public override void Logic()
    {
        base.Logic();
        PathFindingMatrix.Instance.RenderDebug();
        switch (m_state)
        {
            case STATE_LOAD:
                break;
            case STATE_IDLE:
                this.LogicElements();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Updates only the player, leaving enemies, objects and items as they are.
    /// </summary>
    public void LogicPlayer()
    {
        if (m_lplayer != null)
        {
            m_lplayer.Logic();
        }
    }
    #endregion
}
