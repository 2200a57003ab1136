using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Vectrosity;
using System.Linq;
using IAPLib;
using Tacticsoft;

public class WorldEngine : StateManager
{

	/* states definition */
	public const int STATE_NULL 			= -1;
	public const int STATE_LOAD 			= 0;
	public const int STATE_PRESENTATION 	= 1;
	public const int STATE_RUN 				= 2;
	public const int STATE_QUIET 			= 3;
	public const int STATE_MAP 				= 4;
	public const int STATE_SHOP 			= 5;
	public const int STATE_WIN 				= 6;
	public const int STATE_LOSE 			= 7;
	public const int STATE_ZOOM_IN 			= 8;
	public const int STATE_ZOOM_OUT 		= 9;
	public const int STATE_PAUSE 			= 10;
	public const int STATE_FREE_RESOURCES 	= 11;
	public const int STATE_MESSAGE 			= 12;
	public const int STATE_CHALLENGES 		= 13;
	public const int STATE_EXIT_DOOR 		= 14;
	public const int STATE_THEME 			= 15;
	public const int STATE_CONFIRMATION 	= 16;
	public const int STATE_ROTATION_CAMERA 	= 17;
	public const int STATE_WAKE_UP 			= 18;
	public const int STATE_GAME_OVER 		= 19;

	public const float SIZE_BIG_TEXT 		= 1.0f;
	public const float HEIGHT_BIG_TEXT 		= 61.27f;
	public const float SIZE_TEXT 			= 2f;
	public const float HEIGHT_TEXT 			= 41.27f;
	public const float SIZE_TEXT_SMALL 		= 2.5f;
	public const float HEIGHT_TEXT_SMALL	= 33.02f;
	public const float SIZE_TEXT_TINY 		= 4f;
	public const float HEIGHT_TEXT_TINY 	= 20.63f;
	public const float SIZE_TEXT_MICRO 		= 5f;
	public const float HEIGHT_TEXT_MICRO 	= 16.71f;

	private static WorldEngine _instance;
	
	//PREFAB
	public Font FontGeneral;
	public Font FontWhite;
	public GUISkin EmptySkin;

	public TextAsset[] levelsData;

	public GameObject screenInterface;
	public GameObject screenMap;
	public GameObject screenShop;
	public GameObject screenChallenges;
	public GameObject screenWin;
	public GameObject screenLose;
	public GameObject screenPresentation;
	public GameObject screenPause;
	public GameObject screenMessage;
	public Texture2D loadingImage;
	public GameObject canvasShop;
	public GameObject canvasChallenge;
	public GameObject popUpInfoText;
	public GameObject popUpInfoImage;
	public GameObject popUpFeebackText;

	public GameObject presentationTheme;
    public GameObject canvasLoading;
	public GameObject canvasPause;
	public GameObject canvasBloodEffect;
	public GameObject canvasConfirmation;

	public GameObject mainPlaceholder;
	public GameObject mainEmptyBoxCollider;
	
	//Portions of floor
	public GameObject[] Floor;
	
	//Collision prefabs
	public GameObject emptyCollider;
	public GameObject outCollider;
	public GameObject holeCollider;
	public GameObject floorCollider;
	public GameObject safeBox;
	
	public GameObject objectNothing;
	
	public GameObject[] WallsDesert;
	public GameObject[] WallsForest;
	public GameObject[] WallsCave;
	public GameObject[] WallsTemple;
	
	//Player character
	public GameObject mainPlayer;
	public GameObject mainPlayerBox;
	public GameObject[] mainEnemy;
	
	/* Main objects */
	public GameObject[] mainObject;
	public GameObject[] mainObjectHorizontal;
	public GameObject[] mainObjectBases;
	public GameObject DoorEffect;
	public GameObject DoorYellow;
	public GameObject[] mainDoor;
	public GameObject[] mainChest;
	public GameObject[] mainSpikes;
	public GameObject[] mainBaseSpikes;
	public GameObject[] mainSwitch;
	public GameObject[] mainSwitchSpikes;
	public GameObject[] mainSwitchFire;
	public GameObject[] mainSwitchObject;
	public GameObject[] mainSwitchPlatform;
	public GameObject[] mainPlatform;
	public GameObject[] mainTrasport;
	public GameObject[] mainSpeed;
	public GameObject[] mainFire;
	public GameObject[] mainNumbers;
	public GameObject[] mainBlockShit;
	public GameObject[] mainBlockIceShit;
	public PhysicMaterial MaterialStaticFriction;

	/* HUD */
	public GameObject habilityStrength;
	public GameObject habilityJump;
	public GameObject habilityZoom;
	public GameObject habilityTeleport;
	public GameObject itemGold;
	public GameObject itemJump;
	public GameObject itemCracker;
	public GameObject itemGranade;
	public GameObject itemInvisibility;
	public GameObject itemShuriken;
	public GameObject itemIndestructible;
	public GameObject itemVortex;
	public GameObject itemEnemyFireWarlock;
	public GameObject itemEnemyOrcWave;
	public GameObject itemEnemyMeteor;
	public GameObject itemCompleted;
	public GameObject itemSteam;

	/* Effects */
	public GameObject fxCracker;
	public GameObject fxGranade;
	public GameObject fxInvisibility;
	public GameObject fxShuriken;
	public GameObject fxIndestructible;
	public GameObject fxFireWarlock;
	public GameObject fxMinotaurHit;
	public GameObject fxFinalFlash;
	public GameObject fxPortalDimensions;
	public string[] RangeWalls;
	
	public GameObject[] PlaneWalls;
	public GameObject shadowCharacter;
	
	public GameObject dotPath;

	public GameObject lightAmbient;

	public Texture2D ColorGrey;
	public Texture2D ColorBlack;
	public Texture2D ColorGreen;
	public Texture2D ColorBlue;
	public Texture2D ColorRed;
	public Texture2D ColorPink;
	public Texture2D ColorYellow;
	
	public Texture2D ColorMap;
	public Texture2D MapDoorSpriteChallenge;
	public Texture2D MapDoorSpriteNormal;
	public Texture2D MapChestSprite;
	public Texture2D MapClockSprite;
	public Texture2D MapPlayerSprite;
	public Texture2D MapBackgroundLevelPlayer;
	public Texture2D MapLevelDesert;
	public Texture2D MapLevelForest;
	public Texture2D MapLevelCave;
	public Texture2D MapLevelTemple;
	
	/* materials */
	public Material MaterialRed;
	public Material MaterialWhite;
	public Material MaterialBlue;
	public Material MaterialBlueAlpha;
	public Material MaterialGreen;
	public Material MaterialBlack;
	public Material MaterialGrey;
	public Material MaterialOrange;
	public Material MaterialWhiteAlpha;	
	public Material MaterialRedAlpha;		
	public Material MaterialBlackAlpha;		
	public Material MaterialRedAlphaDegradado;		
	
	public GameObject PlaneAreaVision;
	public GameObject ShadowCracker;
	public GameObject ShadowBomb;
	
	//Floor props (Desert)
	public GameObject BALL;
	public GameObject CHAIR1;
	public GameObject CHAIR2;
	public GameObject CHAIR3;
	
	//Floor props (Forest)
	//Floor props (Cave)
	public GameObject ROCK_DESERT;
	public GameObject ROCK_FOREST;
	public GameObject ROCK_CAVE;
	
	public Texture2D BaseButton;
	public Texture2D IconBack;
	public Texture2D StarCompleteChallenge;
	public Texture2D StarShadowChallenge;
	public Texture2D LabelChallenges;
	
	public PhysicMaterial MaxFrictionMaterial;
	
	public GameObject[] TargetArea;
	public GameObject ForbiddenArea;
	public GameObject EffectPlayerInvincible;
	public GameObject EffectPlayerInvisible;
	public GameObject AlertedSymbol;

	/* AUDIO ATTRIBUTES */
	public AudioClip gameMelodyWin;
	public AudioClip gameMelodyLose;
	public AudioClip gameFXAlerted1;
	public AudioClip gameFXAlerted2;
	public AudioClip gameFXTreasureGold;
	public AudioClip gameFXTreasureSpecial;
	public AudioClip gameFXChallengeComplete;
	public AudioClip gameFXItemCrackers;
	public AudioClip gameFXItemBomb;
	public AudioClip gameFXSelection;
	public AudioClip gameFXSwitch;
	public AudioClip gameFXTeleport;
	public AudioClip gameFXBreakRock;
	public AudioClip gameFXGroan;
	public AudioClip gameFXDeathMinotaur;
	public AudioClip gameFXDeathWarlock;
	public AudioClip gameFXDeathOrc;
	public AudioClip gameFXDeathWolf;
	public AudioClip gameFXDeathSkeleton;
	public AudioClip gameFXDeathGhost;
	public AudioClip gameFXDeathBoss;
	public AudioClip gameFXAttackBoss;
	public AudioClip gameMelodyDesert;
	public AudioClip gameMelodyForest;
	public AudioClip gameMelodyCave;
	public AudioClip gameMelodyTemple;
	
	private GameObject m_interface;
	private GameObject m_map;
	private GameObject m_shop;
	private GameObject m_pause;
	private GameObject m_canvasShop;
	private GameObject m_canvasChallenge;
	private GameObject m_screenWin;
	private GameObject m_screenLose;
	private GameObject m_screenPresentation;
	private GameObject m_screenPause;
	private GameObject m_screenMessage;
	private GameObject m_screenFeedback;
	private GameObject m_canvasBloodEffect;	
	private GameObject m_canvasConfirmation;
	private GameObject m_presentationTheme;

	private CCamera m_camera;
	private GameBoard m_gameboard;
	private cInterface m_linterface;

	private int m_totalNumberDoors;
	private int m_initialNumberChests;
	private int m_openedNumberChests;
	private int m_enemiesInitialNumber;
	private int m_enemiesKilledWithoutWeapon;
	private int m_enemiesKilledWeapon;
	private bool m_hasPlayerBeenDetected;
	private float m_totalTimeCompleteLevel;
	private bool m_playerHasFirstMoved;
	private bool previousStateSound;

	private AudioSource audio1;
	private AudioSource audio2;
	private float m_sizeBigText;
	private float m_heightBigText;
	private float m_sizeText;
	private float m_heightText;
	private float m_sizeTextSmall;
	private float m_heightTextSmall;
	private float m_sizeTextTiny;
	private float m_heightTextTiny;
	private float m_sizeTextMicro;
	private float m_heightTextMicro;
	private int m_timeDif;
	private bool m_isPressedFinger;
	private int m_holesJumped;
	private bool m_thereIsTransportInLevel;
	private bool m_showPriceForAllChallengesDone;
	private bool m_removeMaterialFromPlayer;
	private bool m_visionEnemiesGrey;
	private bool m_specialShit;
	private bool m_cheated;
	private bool m_bonusCompletedByYourself;

	private int m_layerMaskPlayerNumber;
	private int m_layerMaskHoleNumber;
	private int m_layerMaskSwitchNumber;

	private int m_initialDoorEntry = -1;
	private int m_finalDoorEntry = -1;
	
	private Material m_materialLine;
	private VectorLine m_myTrajectory;
	
	private List<GoalData> m_goalsData = new List<GoalData>();
	
	private bool m_spikesInTheWay;
	private bool m_pinching;
	private bool m_consumeWin;
	private bool m_thereIsChangeOfTheme;
	private bool m_enteredInShowingSomething;

	public int BossLifeUnits = 2;
	private string m_nextSceneToLoad = "Engine";
	
	//
	private int m_lastCycleMiliseconds = -1;
	private int m_totalTime = 10000000;
	private bool m_interaction = true;

	// Steering
	private Vector3 m_newGoal = Vector3.zero;
	List<Vector3> m_waypoints = new List<Vector3>();
	
	private Vector3 m_targetRayCollided = Vector3.zero;
	private int m_proceedWithAction = -1;
	private Vector3 m_targetOfThrow = Vector3.zero;

	private float m_timeChallengeDoor = 5;
	private string m_levelChallenge = string.Empty;
	
	private WorldEngine():base()
	{
		this.ChangeState(STATE_LOAD);
	}

	/**
	 * @return WorldEngine unique instance of WorldEngine 
	 */
	public static WorldEngine Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(WorldEngine)) as WorldEngine;
				if (!_instance)
				{
					var go = new GameObject();
					go.name = "WorldEngine";
					_instance = go.AddComponent(typeof(WorldEngine)) as WorldEngine;
				}
			}

			return _instance;
		}
	}

	public int LayerMaskPlayer
	{
		get{ 
			return m_layerMaskPlayerNumber;
		}
	}

	public int LayerMaskHoleNumber
	{
		get{ 
			return m_layerMaskHoleNumber;
		}
	}

	public int LayerMaskSwitchNumber
	{
		get{ 
			return m_layerMaskSwitchNumber;
		}
	}
	
	public CCamera MyCamera
	{
		get{ 
			return m_camera;
		}
	}

	public GameBoard MyGameBoard
	{
		get{ 
			return m_gameboard;
		}
	}

	public cInterface MyInterface
	{
		get{ 
			return m_linterface;
		}
	}	
	
	public int TimeDif
	{
		get	{
			return m_timeDif;
		}
	}
	
	public GameObject MyMap
	{
		get{ 
			return m_map;
		}
	}

	public int TotalTime
	{
		set{ 
			this.m_totalTime = value;
		}
		get{ 
			return this.m_totalTime;
		}
	}
	
	public float SizeText
	{
		get{ 
			return m_sizeText;
		}
	}
	
	public float HeightText
	{
		get{ 
			return m_heightText;
		}
	}
	
	public float SizeTextSmall
	{
		get{ 
			return m_sizeTextSmall;
		}
	}
	
	public float HeightTextSmall
	{
		get{ 
			return m_heightTextSmall;
		}
	}	
	
	public float SizeTextTiny
	{
		get{ 
			return m_sizeTextTiny;
		}
	}
	
	public float HeightTextTiny
	{
		get{ 
			return m_heightTextTiny;
		}
	}
	
	public float SizeTextMicro
	{
		get{ 
			return m_sizeTextMicro;
		}
	}
	
	public float HeightTextMicro
	{
		get{ 
			return m_heightTextMicro;
		}
	}

	public bool Interaction
	{
		set{ 
			this.m_interaction = value;
		}
		get{ 
			return this.m_interaction;
		}
	}
	
	public int TotalNumberDoors
	{
		set{ 
			this.m_totalNumberDoors = value;
		}
		get{ 
			return this.m_totalNumberDoors;
		}
	}
		
	public int InitialDoorEntry
	{
		set{ 
			this.m_initialDoorEntry = value;
		}
		get{ 
			return this.m_initialDoorEntry;
		}
	}
	
	public int FinalDoorEntry
	{
		set{ 
			this.m_finalDoorEntry = value;
		}
		get{ 
			return this.m_finalDoorEntry;
		}
	}
	
	public int InitialNumberChests
	{
		set{ 
			this.m_initialNumberChests = value;
		}
		get{ 
			return this.m_initialNumberChests;
		}
	}
	
	public int OpenedNumberChests
	{
		set{ 
			this.m_openedNumberChests = value;
		}
		get{ 
			return this.m_openedNumberChests;
		}
	}
	
	public int EnemiesInitialNumber
	{
		set{ 
			this.m_enemiesInitialNumber = value;
		}
		get{ 
			return this.m_enemiesInitialNumber;
		}
	}	

	public int EnemiesKilledWithoutWeapon
	{
		set{ 
			this.m_enemiesKilledWithoutWeapon = value;
		}
		get{ 
			return this.m_enemiesKilledWithoutWeapon;
		}
	}	

	public int EnemiesKilledWeapon
	{
		set{ 
			this.m_enemiesKilledWeapon = value;
		}
		get{ 
			return this.m_enemiesKilledWeapon;
		}
	}	
	
	public bool HasPlayerBeenDetected
	{
		set{ 
			this.m_hasPlayerBeenDetected = value;
		}
		get{ 
			return this.m_hasPlayerBeenDetected;
		}
	}

	public float TotalTimeCompleteLevel
	{
		set{ 
			this.m_totalTimeCompleteLevel = value;
		}
		get{ 
			return this.m_totalTimeCompleteLevel;
		}
	}
	
    public bool PlayerHasFirstMoved => this.m_playerHasFirstMoved;

    public bool ThereIsTransportInLevel
	{
		set{ 
			this.m_thereIsTransportInLevel = value;
		}
		get{ 
			return this.m_thereIsTransportInLevel;
		}
	}
	
	public List<GoalData> GoalsData
	{
		set{ 
			this.m_goalsData = value;
		}
		get{ 
			return this.m_goalsData;
		}
	}

	public GameObject BloodEffect
	{
		get{ 
			return m_canvasBloodEffect;
		}
	}
	
	public bool RemoveMaterialFromPlayer
	{
		set{ 
			this.m_removeMaterialFromPlayer = value;
		}
		get{ 
			return this.m_removeMaterialFromPlayer;
		}
	}

	public bool VisionEnemiesGrey
	{
		set{ 
			this.m_visionEnemiesGrey = value;
		}
		get{ 
			return this.m_visionEnemiesGrey;
		}
	}

	public bool SpecialShit
	{
		set{ 
			this.m_specialShit = value;
		}
		get{ 
			return this.m_specialShit;
		}
	}

	public bool Cheated
	{
		set{ 
			this.m_cheated = value;
		}
		get{ 
			return this.m_cheated;
		}
	}
	
    void Start()
    {
        // DONT DESTROY SERVICES
        // sound
        SoundController.Instance.Init();

        // basic events service
        BasicController.Instance.BasicEvent += OnBasicEvent;

        m_materialLine = Resources.Load("MyRed") as Material;

        LoadingController.Instance.SetAlpha(1f);

        this.ChangeState(WorldEngine.STATE_LOAD);
    }
	void OnBasicEvent(string _nameEvent, params object[] _list)
	{
	}
	
	private void SetFontSizes()
	{
		m_sizeBigText 		= 740f / Screen.height;
		m_heightBigText 	= HEIGHT_BIG_TEXT * Screen.height / 740f;
		m_sizeText 			= 1480f / Screen.height;
		m_heightText 		= HEIGHT_TEXT * Screen.height / 740f;
		m_sizeTextSmall 	= 1850f / Screen.height;
		m_heightTextSmall 	= HEIGHT_TEXT_SMALL * Screen.height / 740f;
		m_sizeTextTiny 		= 2960f / Screen.height;
		m_heightTextTiny 	= HEIGHT_TEXT_TINY * Screen.height / 740f;
 		m_sizeTextMicro 	= 3700f / Screen.height;
		m_heightTextMicro 	= HEIGHT_TEXT_MICRO * Screen.height / 740f;
	}	
	
	private void OnFingerDown( FingerDownEvent eventfinger )
	{
		if(m_interaction == false)
		{
			switch(m_state)
			{
			case STATE_MAP:
				GameMapManager.Instance.SetAnchor((int)Input.mousePosition.x, (int)Input.mousePosition.y);
				if(m_map.GetComponent<cMap>().CheckForbiddenPosition((int)Input.mousePosition.x, (int)Input.mousePosition.y))
				{
					GameMapManager.Instance.MovedMap = true;
				}
				break;
			}
			
			return;
		}	
		
		Vector2 _positionTouch = new Vector2(eventfinger.Position.x, eventfinger.Position.y);
		
		if(!m_isPressedFinger)
		{
			m_isPressedFinger = true;
			
			BasicController.Instance.DispatchBasicEvent("EVENT_MOUSE_DOWN", _positionTouch);
		}
		
		if(m_interface != null)
			if(m_interface.GetComponent<cInterface>().Contains(_positionTouch))
				return;
		
		
		TracePathToTarget();
	}
	
	private void OnFingerMove( FingerMotionEvent eventfinger )
	{
		if(m_interaction == false)
		{
			switch(m_state)
			{
			case STATE_MAP:
				GameMapManager.Instance.MoveFromAnchor((int)Input.mousePosition.x, (int)Input.mousePosition.y);
				break;
			}
			
			return;
		}
		Vector2 _positionTouch = new Vector2(eventfinger.Position.x, eventfinger.Position.y);
		
		BasicController.Instance.DispatchBasicEvent("EVENT_MOUSE_MOVE", _positionTouch);
		
		if(m_interface != null && m_interface.GetComponent<cInterface>().Contains(_positionTouch))
		{
			m_isPressedFinger = false;
			DestroyLineVectrosity();

			m_waypoints.Clear();
			m_targetRayCollided = Vector3.zero;
			Global.DestroyCircle();
			return;
		}
		
		if(m_isPressedFinger)
		{
			TracePathToTarget();
		}
	}
	
	public bool SpikesInTheWay
	{
		get 
		{
			return m_spikesInTheWay;
		}
	}
	
	public void PlaceObject(Vector3 _position)
	{
		Instantiate(WorldEngine.Instance.safeBox, 
		            _position, 
		            new Quaternion(0.0f,0.0f,0.0f,0.0f));
	}
	
	
	private void TracePathToTarget()
	{
		if(m_state != WorldEngine.STATE_RUN)
			return;

		switch(GameDataManager.Instance.ActionSelected)
		{
		case Skill.SKILL_WALK:
		case Skill.SKILL_INVISIBILITY:
        case Skill.SKILL_INVINCIBLE:
            {
                CheckActionGo();
                break;
            }
		case Skill.SKILL_DASH:
			{
				if(!WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform)
					CheckActionGo();
				break;
			}
		case Skill.SKILL_CRACKERS:
			CheckActionThrow();
			if(m_targetRayCollided.Equals(Vector3.zero))
			{
				Global.DestroyAreaCircle();
				MyGameBoard.MyPlayer.DrawAreaItem(m_targetRayCollided, GameLevelManager.Instance.GetScaledUnits(5f), Skill.SKILL_CRACKERS, false);
				DestroyLineVectrosity();
                break;
			}
			if(Global.DistanceXZ(m_targetRayCollided, MyGameBoard.MyPlayer.Character.transform.position) > GameLevelManager.Instance.GetScaledUnits(5f))
			{
				Vector3 _derivative = m_targetRayCollided - MyGameBoard.MyPlayer.Character.transform.position;
				_derivative.Normalize();
				m_targetRayCollided = MyGameBoard.MyPlayer.Character.transform.position + GameLevelManager.Instance.GetScaledUnits(5f) * _derivative;
			}
			if(m_targetRayCollided.Equals(Vector3.zero))
			{
                break;
			}				
			
			MyGameBoard.MyPlayer.DrawAreaItem(m_targetRayCollided, GameLevelManager.Instance.GetScaledUnits(5f), Skill.SKILL_CRACKERS, true);
			
			ShowDirectPath(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, m_targetRayCollided);
			break;
		case Skill.SKILL_GRANADE:
			CheckActionThrow();
			if(m_targetRayCollided.Equals(Vector3.zero))
			{
				Global.DestroyAreaCircle();
				MyGameBoard.MyPlayer.DrawAreaItem(m_targetRayCollided, GameLevelManager.Instance.GetScaledUnits(5f), Skill.SKILL_GRANADE, false);
				DestroyLineVectrosity();
                break;
			}
			if(Global.DistanceXZ(m_targetRayCollided, MyGameBoard.MyPlayer.Character.transform.position) > GameLevelManager.Instance.GetScaledUnits(4f))
			{
				Vector3 _derivative = m_targetRayCollided - MyGameBoard.MyPlayer.Character.transform.position;
				_derivative.Normalize();
				m_targetRayCollided = MyGameBoard.MyPlayer.Character.transform.position + GameLevelManager.Instance.GetScaledUnits(4f) * _derivative;
			}
			if(!m_targetRayCollided.Equals(Vector3.zero))
			{
				MyGameBoard.MyPlayer.DrawAreaItem(m_targetRayCollided, GameLevelManager.Instance.GetScaledUnits(3f), Skill.SKILL_GRANADE, true);
			}
			
			ShowDirectPath(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, m_targetRayCollided);
			break;
		case Skill.SKILL_SHURIKEN:
		case Skill.SKILL_VORTEX:
			CheckActionThrow();
			ShowDirectPath(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, m_targetRayCollided);
			break;
		}
	}
	
	private void CheckActionThrow()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		hit = new RaycastHit();
		m_targetRayCollided = Vector3.zero;
		
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMaskPlayer))
		{
			string _tag = hit.collider.gameObject.tag;
			if(_tag != "WALL" || GameDataManager.Instance.ActionSelected == Skill.SKILL_VORTEX)
			{
				m_targetRayCollided = hit.point;
			}
		}
	}
	
	private void CheckActionGo()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		hit = new RaycastHit();
		
		bool _normalize = false;
		
		bool _hit = Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMaskPlayer);
		Vector3 _cell = new Vector3();
		bool _typeDoor = false;
		bool _typePlatform = false;
		
		if (_hit)
		{
			_cell = new Vector3(hit.point.x, 1.0f * GameLevelManager.Instance.FactorScale, hit.point.z);
			
			string _tag = hit.collider.gameObject.tag;
			if(_tag == "WALL" || _tag == "HoleCollider")
			{
				bool _searchMoreHoles = true;
				if(_tag == "HoleCollider")
				{
					RaycastHit _hitHole = new RaycastHit();
					bool _hitMoreHoles = Physics.Raycast(ray, out _hitHole, Mathf.Infinity, LayerMaskHoleNumber);
					if (_hitMoreHoles) 
					{
						string _tagHole = _hitHole.collider.gameObject.tag;
						if(_tagHole == "PLATFORM")
						{
							_searchMoreHoles = false;
							_cell = new Vector3(_hitHole.point.x, 1.0f * GameLevelManager.Instance.FactorScale, _hitHole.point.z);
							int newX = (int)(_cell.x / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
							int newZ = (int)(_cell.z / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
							int _content = PathFindingMatrix.Instance.GetFloorContent(newX, newZ);
							if(_content == 0)
							{
								_typeDoor = true;
							}
							else
							{
								_typePlatform = true;
							}
						}
					}
				}
				if(_searchMoreHoles)
				{
					float _nx = 0f;
					float _nz = 0f;
					
					float _distX = hit.collider.gameObject.transform.position.x - _cell.x;
					float _distZ = hit.collider.gameObject.transform.position.z - _cell.z;
					
					_nx = GameLevelManager.Instance.CellSize * (int)(hit.collider.gameObject.transform.position.x / GameLevelManager.Instance.CellSize);
					_nz = GameLevelManager.Instance.CellSize * (int)(hit.collider.gameObject.transform.position.z / GameLevelManager.Instance.CellSize);
					_nx += GameLevelManager.Instance.CellSize / 2f;
					_nz += GameLevelManager.Instance.CellSize / 2f;
					
					if(Mathf.Abs(_distX) > Mathf.Abs(_distZ))
					{
						if(_distX > 0)
						{
							_nx -= GameLevelManager.Instance.CellSize;
						}
						else
						{
							_nx += GameLevelManager.Instance.CellSize;
						}
					}
					else
					{
						if(_distZ > 0)
						{
							_nz -= GameLevelManager.Instance.CellSize;
						}
						else
						{
							_nz += GameLevelManager.Instance.CellSize;
						}
					}
					
					_cell = new Vector3(_nx, 1.0f * GameLevelManager.Instance.FactorScale, _nz);
					m_newGoal = new Vector3(_cell.x, _cell.y, _cell.z);
					
					_normalize = true;
				}
			}
			else
			{
				if(GameLevelManager.Instance.CenterTarget)
				{
					float _nx = 0f;
					float _nz = 0f;
					_nx = GameLevelManager.Instance.CellSize * (int)(hit.collider.gameObject.transform.position.x / GameLevelManager.Instance.CellSize);
					_nz = GameLevelManager.Instance.CellSize * (int)(hit.collider.gameObject.transform.position.z / GameLevelManager.Instance.CellSize);
					_nx += GameLevelManager.Instance.CellSize / 2f;
					_nz += GameLevelManager.Instance.CellSize / 2f;
					
					_cell = new Vector3(_nx, 1.0f * GameLevelManager.Instance.FactorScale, _nz);
				}
				m_newGoal = new Vector3(_cell.x, _cell.y, _cell.z);
				_normalize = true;
			}
		}

		// a door under the platform collider is not a walk target
		if(!_typeDoor)
		{
			if(_typePlatform || WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform)
			{
				PathFindingMatrix.Instance.ClearDotPaths();
				if(_hit)
				{
					m_targetRayCollided = Global.ClonePoint(_cell);
					ShowDirectPath(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, m_targetRayCollided);
				}
				else
				{
					m_targetRayCollided = Vector3.zero;
				}
			}
			else
			{
				string _contentInPath = Instance.MyGameBoard.MyPlayer.CheckFreePathContent(_cell, LayerMaskPlayer);
				if(_contentInPath.Length > 0)
				{
					m_spikesInTheWay = _contentInPath == "SPIKES" || _contentInPath == "HoleCollider";
					m_targetRayCollided = Vector3.zero;
					ShowPathTo(m_newGoal, _normalize);
				}
				else
				{
					PathFindingMatrix.Instance.ClearDotPaths();
					if(_hit)
					{
						m_targetRayCollided = Global.ClonePoint(_cell);
						ShowDirectPath(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, m_targetRayCollided);
					}
					else
					{
						m_targetRayCollided = Vector3.zero;
					}
				}
			}
		
			if(!m_targetRayCollided.Equals(Vector3.zero))
			{
				MyGameBoard.MoveTargetArea(m_targetRayCollided);
			}
		}
    }

	private void ShowPathTo(Vector3 _posGoal, bool _update)
	{
		if(_posGoal == Vector3.zero)
			return;

		int _goalX = (int)(_posGoal.x / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
		int _goalY = (int)(_posGoal.y / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
		int _goalZ = (int)(_posGoal.z / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
		
		int _posX = (int)(MyGameBoard.MyPlayer.Character.transform.position.x / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
		int _posY = (int)(MyGameBoard.MyPlayer.Character.transform.position.y / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
		int _posZ = (int)(MyGameBoard.MyPlayer.Character.transform.position.z / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
		
		if(_update)
		{
			m_waypoints.Clear();
			if(!PathFindingMatrix.Instance.CheckCollidedContent(_goalX, _goalZ, _goalY, m_gameboard.MyPlayer.CollisionTypes))
			{
				m_holesJumped = 0;
				if(GameDataManager.Instance.HoleJumpDistance > 0)
				{
					m_holesJumped = PathFindingMatrix.Instance.SearchAStar(_posX, _posZ, _posY, _goalX, _goalZ, _goalY, m_waypoints, true, m_gameboard.MyPlayer.CollisionTypesNoHoleConsidered, true, LayerMaskPlayer);
				}
				if(GameDataManager.Instance.HoleJumpDistance < m_holesJumped
				   || GameDataManager.Instance.HoleJumpDistance == 0)
				{
					m_waypoints.Clear();
					m_holesJumped = 0;
					PathFindingMatrix.Instance.SearchAStar(_posX, _posZ, _posY, _goalX, _goalZ, _goalY, m_waypoints, true, m_gameboard.MyPlayer.CollisionTypes, !m_spikesInTheWay, LayerMaskPlayer);
				}
			}
		}
		
		DestroyLineVectrosity();
		
		int _waypointsToShow = m_waypoints.Count;
		
		bool _theListIsOdd = false;
		if(m_waypoints.Count % 2 != 0)
		{
			_theListIsOdd = true;
			_waypointsToShow ++;
		}
		
		Vector3[] _vs = new Vector3[_waypointsToShow];
		for( int _iterator = 0; _iterator < m_waypoints.Count; _iterator ++)
		{
			Vector3 _v = m_waypoints[_iterator];
			_vs[_iterator] = new Vector3(_v.x, 0.1f, _v.z);
		}
		if(_waypointsToShow > m_waypoints.Count)
		{
			Vector3 _vRepeat = m_waypoints[m_waypoints.Count - 1];
			_vs[_waypointsToShow - 1] = new Vector3(_vRepeat.x, 0.1f, _vRepeat.z);
		}		
		
		Material _materialTraj = MaterialRed;

		m_proceedWithAction = GameDataManager.Instance.ActionSelected;
		switch(GameDataManager.Instance.ActionSelected)
		{
		case Skill.SKILL_CRACKERS:
		case Skill.SKILL_GRANADE:
		case Skill.SKILL_SHURIKEN:
        case Skill.SKILL_VORTEX:
                m_proceedWithAction = -1;
            break;
		case Skill.SKILL_WALK:
				_materialTraj = MaterialBlueAlpha;
			break;
		case Skill.SKILL_DASH:
				_materialTraj = MaterialBlueAlpha;
			break;
		case Skill.SKILL_INVISIBILITY:
				_materialTraj = MaterialBlueAlpha;
			break;
		case Skill.SKILL_INVINCIBLE:
				_materialTraj = MaterialBlueAlpha;
			break;
		}

		try{
		if(m_proceedWithAction != -1)
		{
		    Vector3[] _vTarget = new Vector3[_vs.Length];
		    for( int _iterator = 0; _iterator < _vs.Length; _iterator ++)
		    {
		        Vector3 _v = _vs[_iterator];
		        _vTarget[_iterator] = new Vector3(_v.x, _v.y, _v.z);
		    }
		    if(_vs.Length > 1)
		    {
		        Vector3 _last = _vs[_vs.Length - 2];
		        if(_theListIsOdd){
		            _last = _vs[_vs.Length - 3];
		        }
		        Vector3 _lastPoint = _vs[_vs.Length - 1];
		        Vector3 _derivative = _lastPoint - _last;

		        _derivative.Normalize();

		        Vector3 _endPoint = _lastPoint - _derivative * (GameLevelManager.Instance.CellSize / 3f);

		        _vTarget[_vs.Length - 1] = _endPoint;
		        if(_theListIsOdd){
		            _vTarget[_vs.Length - 2] = _endPoint;
		        }
		    }

		    m_myTrajectory = new VectorLine("MyTrajectory", _vTarget, _materialTraj, 4f, LineType.Continuous);
		    m_myTrajectory.Draw3D();
		}
		} catch (Exception){}
		
		if(_vs.Length > 0)
		{
			MyGameBoard.MoveTargetArea(_vs[_vs.Length - 1]);
		}
		else
		{
			MyGameBoard.MoveForbiddenArea(_posGoal);
		}
	}

	private void ShowDirectPath(Vector3 _origin, Vector3 _target)
	{
		DestroyLineVectrosity();
		Material _materialTraj = MaterialBlueAlpha;
		
		m_proceedWithAction = GameDataManager.Instance.ActionSelected;
		switch(GameDataManager.Instance.ActionSelected)
		{
			case Skill.SKILL_WALK:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_CRACKERS:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_DASH:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_INVISIBILITY:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_GRANADE:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_INVINCIBLE:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_VORTEX:
				_materialTraj = MaterialBlueAlpha;
				break;
			case Skill.SKILL_SHURIKEN:
				_materialTraj = MaterialBlueAlpha;
				break;
		}
		
		Vector3[] _vTarget = new Vector3[2];
		_vTarget[0] = new Vector3(_origin.x, 0.1f, _origin.z);
		_vTarget[1] = new Vector3(_target.x, 0.1f, _target.z);
		
		
		Vector3 _derivative = _target - _origin;
		_derivative.Normalize();
		_vTarget[0] = _origin + _derivative * (GameLevelManager.Instance.CellSize / 2f);
		
		_derivative = _target - _origin;
		_derivative.Normalize();
		_vTarget[1] = _target - _derivative * (GameLevelManager.Instance.CellSize / 3f);
		
		m_myTrajectory = new VectorLine("MyTrajectory", _vTarget, _materialTraj, 4f, LineType.Continuous);
		
		m_myTrajectory.Draw3D();
		
		m_waypoints.Clear();
	}
	
	private void OnFingerUp( FingerUpEvent eventfinger )
	{
		if(m_interaction == false)
		{
			switch(m_state)
			{
			case STATE_MAP:
				GameMapManager.Instance.ReleaseAnchor((int)Input.mousePosition.x, (int)Input.mousePosition.y);
				break;
			}
			return;
		}
		MyGameBoard.DisableForbiddenArea();
		
		m_isPressedFinger = false;
		Vector2 _positionTouch = new Vector2(eventfinger.Position.x, eventfinger.Position.y);
		
		BasicController.Instance.DispatchBasicEvent("EVENT_MOUSE_UP", _positionTouch);
		
		if(m_interface != null)
			if(m_interface.GetComponent<cInterface>() != null)
			if(m_interface.GetComponent<cInterface>().Contains(_positionTouch))
				return;
		
		if(m_myTrajectory != null)
		{
			m_myTrajectory.active = false;
			VectorLine.Destroy(ref m_myTrajectory);
			m_myTrajectory = null;
		}
		
		switch(m_proceedWithAction)
		{
		case Skill.SKILL_WALK:
			Instance.MyGameBoard.MyPlayer.Invisibility = false;
			Instance.MyGameBoard.MyPlayer.Invincible = false;
            m_playerHasFirstMoved = true;
            RunActionGo();
			break;
		case Skill.SKILL_DASH:
			Instance.MyGameBoard.MyPlayer.Invisibility = false;
			Instance.MyGameBoard.MyPlayer.Invincible = false;
            m_playerHasFirstMoved = true;
            RunActionGo();
			break;
		case Skill.SKILL_CRACKERS:
			if(m_targetRayCollided != Vector3.zero && GameDataManager.Instance.NumberOfCrackers > 0)
			{
				m_gameboard.AddItem(MyGameBoard.MyPlayer.Character, Skill.SKILL_CRACKERS, m_gameboard.MyPlayer.Character.transform.position, m_targetRayCollided, 100);
				GameDataManager.Instance.NumberOfCrackers --;
				m_gameboard.MyPlayer.ActivateAttackAnimation(m_targetRayCollided);
				MyGameBoard.MyPlayer.DrawAreaItem(m_targetRayCollided, GameLevelManager.Instance.GetScaledUnits(5f), Skill.SKILL_CRACKERS, false);
			}
			break;
		case Skill.SKILL_GRANADE:
			if(m_targetRayCollided != Vector3.zero && GameDataManager.Instance.NumberOfGranades > 0)
			{
				m_gameboard.AddItem(MyGameBoard.MyPlayer.Character, Skill.SKILL_GRANADE, m_gameboard.MyPlayer.Character.transform.position, m_targetRayCollided, 100);
				GameDataManager.Instance.NumberOfGranades --;
				m_gameboard.MyPlayer.ActivateAttackAnimation(m_targetRayCollided);
				MyGameBoard.MyPlayer.DrawAreaItem(m_targetRayCollided, GameLevelManager.Instance.GetScaledUnits(5f), Skill.SKILL_GRANADE, false);
			}
			break;
		case Skill.SKILL_INVISIBILITY:
			if(!Instance.MyGameBoard.MyPlayer.Invisibility && GameDataManager.Instance.NumberOfInvisibility > 0)
			{
				GameDataManager.Instance.NumberOfInvisibility --;
				Instance.MyGameBoard.MyPlayer.StartEffect(Skill.SKILL_INVISIBILITY);
			}
            RunActionGo();
            break;
		case Skill.SKILL_SHURIKEN:
			if(m_targetRayCollided != Vector3.zero && GameDataManager.Instance.NumberOfShurikens > 0)
			{
				m_gameboard.AddItem(MyGameBoard.MyPlayer.Character, Skill.SKILL_SHURIKEN, m_gameboard.MyPlayer.Character.transform.position, m_targetRayCollided, 100);
				GameDataManager.Instance.NumberOfShurikens --;
				m_gameboard.MyPlayer.ActivateAttackAnimation(m_targetRayCollided);
			}
			break;
        case Skill.SKILL_VORTEX:
            if (m_targetRayCollided != Vector3.zero && GameDataManager.Instance.NumberOfVortex > 0)
            {
                m_gameboard.AddItem(MyGameBoard.MyPlayer.Character, Skill.SKILL_VORTEX, m_gameboard.MyPlayer.Character.transform.position, m_targetRayCollided, 100);
                GameDataManager.Instance.NumberOfVortex--;
                m_gameboard.MyPlayer.ActivateAttackAnimation(m_targetRayCollided);
            }
            break;
        case Skill.SKILL_INVINCIBLE:
			if(!Instance.MyGameBoard.MyPlayer.Invincible && GameDataManager.Instance.NumberOfInvincible > 0)
			{
				GameDataManager.Instance.NumberOfInvincible --;
				Instance.MyGameBoard.MyPlayer.StartEffect(Skill.SKILL_INVINCIBLE);
            }
            RunActionGo();
            break;
		}
		m_proceedWithAction = -1;
		Global.DestroyCircle();
		MyGameBoard.MyPlayer.DestroyReduceVision();
		MyGameBoard.DisableTargetArea();
	}

    void RunActionGo()
    {
		if (MyGameBoard.MyPlayer.SuperState == Actor.SUPER_STATE_TRANSPORT)
			return;

        if (m_waypoints.Count > 0)
        {
            MyGameBoard.MyPlayer.SetTarget(m_waypoints[m_waypoints.Count - 1], m_holesJumped);
            m_waypoints.Clear();
        }
        else if (m_targetRayCollided != Vector3.zero)
            MyGameBoard.MyPlayer.SetTarget(m_targetRayCollided, -1);
    }

    void OnPinch( PinchGesture gesture )
	{
		switch(m_state)
		{
		case STATE_MAP:
			if(gesture.Phase == ContinuousGesturePhase.Started)
			{
				m_pinching = true;
			}
			else if(gesture.Phase == ContinuousGesturePhase.Updated)
			{
				if(m_pinching)
				{
					float _z = gesture.Delta / 150f;
					
					GameMapManager.Instance.ScaleMap += _z;
				}
			}
			else
			{
				if(m_pinching)
				{
					m_pinching = false;
				}
			}
			break;
		}
	}

	void Destroy()
	{
	}

	private void UpdateTotalTime()
	{
		TotalTime = TotalTime - (int)(Time.deltaTime * 1000);
	}

	public string GetTotalTime()
	{		
		int _time = (int)Math.Floor((double)(TotalTime / 1000));
		int _timeMinutes = (int)Math.Floor((double)(_time / 60));
		int _timeSeconds = _time - (_timeMinutes * 60);
		string _strTimeMinutes = (_timeMinutes < 10 ? "0" : "") + _timeMinutes;
		string _strTimeSeconds;
		if(_timeSeconds < 10)
		{
			_strTimeSeconds = "0" + _timeSeconds;
		}
		else
		{
			_strTimeSeconds = "" + _timeSeconds;
		}
		return _strTimeMinutes + ":" + _strTimeSeconds;
	}
	
	public void ChangeStateTreasure()
	{
		this.ChangeState(STATE_ZOOM_IN);
	}
	
	public void GameWin()
	{
		m_consumeWin = true;
	}
	
	public void GameLoseX()
	{
		if(!MyGameBoard.MyPlayer.Invincible)
		{
			MyGameBoard.AllEnemiesLookingAtPlayer();
			this.ChangeState(STATE_LOSE);
		}
	}

	public void GameLoseFall()
	{
		MyGameBoard.AllEnemiesLookingAtPlayer();
		this.ChangeState(STATE_LOSE);
	}
		
	private void DisplayLoading()
	{
	}

	public void ReturnMainMenu()
	{
		m_nextSceneToLoad = "Menus";
		Global.IndexNextLevel = Global.Level;
		Global.IndexNextDoor = Global.IndexBackupDoor;
		LoadingController.Instance.Show(1f);
		this.ChangeState(WorldEngine.STATE_FREE_RESOURCES);
	}

	public void RestartLevel()
	{
		Global.IsReplay = true;
		Global.TimesFailedLevel ++;
		Global.IndexNextLevel = Global.Level;
		Global.IndexNextDoor = Global.IndexBackupDoor;
		LoadingController.Instance.Show(1f);
		this.ChangeState(WorldEngine.STATE_FREE_RESOURCES);
	}

	public void LoadNextLevel()
	{
		if(Global.IndexNextLevel.Length == 0)
		{
			return;
		}
		ChangeState(WorldEngine.STATE_EXIT_DOOR);
	}

	public void LoadSelectedLevel()
	{
		if(Global.IndexNextLevel.Length == 0)
		{
			return;
		}
		LoadingController.Instance.Show(1f);
		this.ChangeState(WorldEngine.STATE_FREE_RESOURCES);
	}

	public void LoadSelectedLevelByChallenge()
	{
		if(Global.IndexNextLevel.Length == 0)
		{
			return;
		}
		LoadingController.Instance.SetAlpha(1f);
		this.ChangeState(WorldEngine.STATE_FREE_RESOURCES);
	}
	
	public void ChangeToMap()
	{
		CancelMovement();
		m_levelChallenge = string.Empty;
		m_map.GetComponent<cMap>().ActivationMap();
		m_interface.SetActive(false);
		m_canvasChallenge.SetActive(false);
		ChangeState(WorldEngine.STATE_MAP);
	}
	
	public void ChangeToRun()
	{
		CancelMovement();
		m_levelChallenge = string.Empty;
		m_map.SetActive(false);
		m_interface.SetActive(true);
		m_canvasChallenge.SetActive(false);
		ChangeState(WorldEngine.STATE_RUN);
	}

	public string LevelChallenge
	{
		get{ 
			return m_levelChallenge;
		}
	}
	
	public void ChangeToChallenges(string _level)
	{
		if(m_state != STATE_CHALLENGES)
		{
			m_levelChallenge = _level;
			m_map.SetActive(false);
			m_interface.SetActive(false);
			this.Interaction = false;
			GameMapManager.Instance.CheckGoals(GameDataManager.Instance.CurrentLevel, false);
			m_canvasChallenge.SetActive(true);
			m_canvasChallenge.GetComponent<cChallenges>().Refresh();
			ChangeState(STATE_CHALLENGES);
		}
	}

	public void ShowShop()
	{
		CancelMovement();
		m_canvasShop.SetActive (true);
		m_interface.SetActive(false);
		ChangeState (WorldEngine.STATE_SHOP);
	}
	
	public void ResumeGame()
	{
		CancelMovement();
		m_canvasShop.SetActive(false);
		m_pause.SetActive(false);
		m_canvasConfirmation.SetActive(false);
		m_interface.SetActive(true);
		ChangeState (WorldEngine.STATE_RUN);
	}

	public void ShowConfirmationScreen()
	{
		CancelMovement();
		m_interface.SetActive (false);
		m_canvasConfirmation.SetActive(true);
		m_canvasConfirmation.GetComponent<cConfirmation>().Show();
		ChangeState (WorldEngine.STATE_CONFIRMATION);
	}

	public void ShowPause()
	{
		CancelMovement();
		m_canvasShop.SetActive(false);
		m_interface.SetActive (false);
		m_canvasConfirmation.SetActive(false);
		m_pause.GetComponent<cPause>().Show();
		ChangeState (WorldEngine.STATE_PAUSE);
	}

	public void CancelMovement()
	{
		m_waypoints.Clear ();
		m_targetRayCollided = Vector3.zero;
		DestroyLineVectrosity();
	}
	
	public bool GameIsRunning()
	{
		return m_state == WorldEngine.STATE_RUN ||  m_state == WorldEngine.STATE_PRESENTATION || m_state == WorldEngine.STATE_EXIT_DOOR;
	}
	
	public bool EnableActionsInterface()
	{
		return (m_state == WorldEngine.STATE_RUN);
	}
	
	public bool GameIsQuiet()
	{
		return m_state == WorldEngine.STATE_QUIET;
	}
	
	// The board is flat: every floor tile has its top face at y = 0 (GameBoard.InitStaticLayout).
	public float GetHeightTerrain(Vector3 _position)
	{
		return 0.0f;
	}
	
	public void DestroyLineVectrosity()
	{
		if(m_myTrajectory != null)
		{
			m_myTrajectory.active = false;
			VectorLine.Destroy(ref m_myTrajectory);
			m_myTrajectory = null;
		}
	}

	public void CreateFeedbackScreen(string _message)
	{
		m_interaction = false;
		
		m_screenFeedback = Instantiate(popUpFeebackText) as GameObject;
		m_screenFeedback.GetComponent<PopUpFeedbackText>().ShowText(_message);
		ChangeState(WorldEngine.STATE_QUIET);
	}
	
	public void DestroyFeedbackScreen()
	{
		m_interaction = true;
		if(m_screenFeedback != null)
		{
			DestroyObject(m_screenFeedback);
			m_screenFeedback = null;
		}
		
		if(m_state != WorldEngine.STATE_FREE_RESOURCES)
		{
			ChangeState(WorldEngine.STATE_RUN);
		}
	}

	public void CreateMessageScreen(int _type, string _message, float _time, bool _changeState)
	{
		m_interaction = false;
		
		if(_type == -1)
		{
			m_screenMessage = Instantiate(popUpInfoText) as GameObject;
			m_screenMessage.GetComponent<PopUpInfoText>().ShowText(_message, _time, _changeState);
		}
		else
		{
			m_screenMessage = Instantiate(popUpInfoImage) as GameObject;
			m_screenMessage.GetComponent<PopUpInfoImage>().ShowTextImage(_type, _message, _time, _changeState);
		}
		if(_changeState)
		{
			ChangeState (WorldEngine.STATE_MESSAGE);
		}
	}

	public void CreateMessageChallengeScreen(int _type, string _message, float _time)
	{
		m_screenMessage = Instantiate(popUpInfoImage) as GameObject;
		m_screenMessage.GetComponent<PopUpInfoImage>().ShowTextImage(_type, _message, _time, false, false, GameDataManager.Instance.DisplayedMessages.Count > 0);
	}

	public void CreateMessageLoser(int _type, string _message, float _time)
	{
		m_screenMessage = Instantiate(popUpInfoImage) as GameObject;
		m_screenMessage.GetComponent<PopUpInfoImage>().ShowTextImage(_type, _message, _time, false);
	}

	public void CreatePresentationTheme(int _theme)
	{
		m_presentationTheme = Instantiate(presentationTheme) as GameObject;
		m_presentationTheme.GetComponent<PresentationTheme>().ShowTheme(_theme, -1f);
	}

	public void DestroyMessageScreen()
	{
		m_interaction = true;
		if(m_screenMessage != null)
		{
			DestroyObject(m_screenMessage);
			m_screenMessage = null;
		}
		
		if(m_state == WorldEngine.STATE_MESSAGE)
		{
			m_interface.SetActive(true);
			ChangeState(WorldEngine.STATE_RUN);
		}
	}
	
	public void DestroyPresentationTheme()
	{
		if(m_presentationTheme != null)
		{
			DestroyObject(m_presentationTheme);
			m_presentationTheme = null;
		}
		
		if(m_state == WorldEngine.STATE_THEME)
		{
			ChangeState(WorldEngine.STATE_RUN);
		}
	}

	public void StartGameAfterFade()
	{
		if(SoundController.Instance.PlaySoundMelodyGame())
		{
			ChangeState (WorldEngine.STATE_THEME);
		}
		else
		{
			ChangeState (WorldEngine.STATE_RUN);
		}
		m_camera.Logic();
		MyGameBoard.MyPlayer.Logic();
	}

	public void Update()
	{
		base.Logic();
		switch(m_state)
		{
		case STATE_LOAD:
			switch(m_iterator)
			{
			case 1:
				break;
			case 2:
				SetFontSizes();
				
				Global.IsReplay = false;
				m_totalTimeCompleteLevel = 0;
				m_gameboard = new GameBoard();
				m_gameboard.CreateBoard();
				
				m_camera = new CCamera();
				m_camera.MyCamera = GetComponent<Camera>();
				
				GameDataManager.Instance.Init();

				m_initialDoorEntry = Global.IndexNextDoor;

				Global.Level = GameDataManager.Instance.CurrentLevel;
				
				if(!Global.UNLOCK_ALL_LEVELS)
				{
					if(GameMapManager.Instance.GetNumberLevels() < 65)
					{
					}
				}
				
				m_linterface = FindObjectOfType<cInterface>();
				m_interface = m_linterface.gameObject;
				m_linterface.Init();
				break;
			case 3:
				if(Global.UNLOCK_ALL_LEVELS)
				{
					GameLevelManager.Instance.Init("level_" + Global.CounterUnlockLevel + ".txt");
					Global.CounterUnlockLevel ++;
				}
				else
				{
					GameLevelManager.Instance.Init(Global.Level);
				}
				CommController.Instance.Request("EVENT_COMM_LEVEL_PLAYED", GameDataManager.Instance.CurrentLevel);
				break;
			case 4:
				Application.targetFrameRate = 60;

				m_layerMaskPlayerNumber = ~(1 << LayerMask.NameToLayer("Dynamic"));
				m_layerMaskSwitchNumber = ~(1 << LayerMask.NameToLayer("Switch"));
				m_layerMaskPlayerNumber = m_layerMaskPlayerNumber & m_layerMaskSwitchNumber;

				m_layerMaskHoleNumber = ~(1 << LayerMask.NameToLayer("Hole"));
				m_layerMaskHoleNumber = m_layerMaskHoleNumber & m_layerMaskSwitchNumber;
				
				if(!Global.UNLOCK_ALL_LEVELS)
				{
					m_camera.Goal = m_gameboard.MyPlayer.Character.transform;
					m_camera.Mode = CCamera.MODE_FIXED;
					
					Physics.gravity = new Vector3(0,-50, 0);
					RenderSettings.ambientLight = new Color(1, 1, 1, 1);
					
					if(screenMap != null)
					{
						m_map = Instantiate(screenMap) as GameObject;
						m_map.SetActive(false);
					}
					
					if(canvasShop != null)
					{
						m_canvasShop = Instantiate(canvasShop) as GameObject;
						m_canvasShop.GetComponent<cShop>().Init();
						m_canvasShop.SetActive(false);
					}
					
					if(canvasPause != null)
					{
						m_pause = Instantiate(canvasPause) as GameObject;
						m_pause.GetComponent<cPause>().Init();
						m_pause.SetActive(false);
					}
					
					if(canvasChallenge != null)
					{
						m_canvasChallenge = Instantiate(canvasChallenge) as GameObject;
						m_canvasChallenge.GetComponent<cChallenges>().Init();
						m_canvasChallenge.SetActive(false);
					}

					if(canvasConfirmation != null)
					{
						m_canvasConfirmation = Instantiate(canvasConfirmation) as GameObject;
						m_canvasConfirmation.GetComponent<cConfirmation>().Init();
						m_canvasConfirmation.SetActive(false);
					}
					
					if(screenLose != null)
					{
						m_screenLose = Instantiate(screenLose) as GameObject;
						m_screenLose.GetComponent<cScreenLose>().Init();
						m_screenLose.SetActive(false);
					}

					if(canvasBloodEffect != null)
					{
						m_canvasBloodEffect = Instantiate(canvasBloodEffect) as GameObject;
						m_canvasBloodEffect.SetActive(false);
					}
				}
				break;
			case 5:
				if(Global.UNLOCK_ALL_LEVELS)
				{
					if(Global.CounterUnlockLevel < 65)
					{
						ChangeState(WorldEngine.STATE_FREE_RESOURCES);
					}
				}
				else
				{
					LoadingController.Instance.Disappear(1f);
				}
				break;
			default:
				m_camera.Logic();
				break;
			}
			break;
		case STATE_THEME:
			if(m_iterator == 1)
			{
				m_interaction = false;
				CreatePresentationTheme(GameLevelManager.Instance.Theme);
			}
			m_camera.Logic();
			MyGameBoard.MyPlayer.Logic();
			break;
		case STATE_PRESENTATION:
                if (m_iterator == 1)
                {
                    MyGameBoard.MyPlayer.ChangeSuperStateVortex();
                    m_interaction = false;
                }
			m_camera.Logic();
			MyGameBoard.MyPlayer.Logic();
			m_timeAcum += Time.deltaTime;
			if(m_timeAcum > 1f)
			{
				m_interaction = true;
				ChangeState(WorldEngine.STATE_RUN);
			}
			break;
		case STATE_EXIT_DOOR:
			switch(m_iterator)
			{
			case 1:
				SoundController.Instance.PlaySoundTeleport();
				m_interaction = false;
				MyGameBoard.MyPlayer.ChangeSuperStateVortex();
				MyGameBoard.AllEnemiesToIdle();
				GameMapManager.Instance.CheckGoals(GameDataManager.Instance.CurrentLevel, true);
				if(!GameMapManager.Instance.HasBeenAlreadyCompleted(GameDataManager.Instance.CurrentLevel, m_cheated))
				{
					if(GameMapManager.Instance.LevelCompletedCode(GameDataManager.Instance.CurrentLevel) == 666)
					{
						m_cheated = true;
					}
					if(Instance.InitialDoorEntry == 0 && Instance.FinalDoorEntry != 0)
					{
						m_bonusCompletedByYourself = false;
					}
				}
				if(m_goalsData.Count == 0)
				{
					m_iterator = 2;
				}
				else
				{
					m_enteredInShowingSomething = true;
					SoundController.Instance.PlaySoundChallengeDone();
					if(GameMapManager.Instance.AllGoalsDone(GameDataManager.Instance.CurrentLevel))
					{
						m_showPriceForAllChallengesDone = true;
						if (!m_cheated)
						{
							GameDataManager.Instance.Gold += 100;
						}
					}
					m_interface.GetComponent<cInterface>().ReportChallengeComplete(m_goalsData[m_goalsData.Count - 1].GetDescriptionComplete());
				}
				break;
			case 2:
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum > 1.5f)
				{
					m_timeAcum = 0;
					if(m_goalsData.Count > 0)
					{
						m_goalsData.RemoveAt(m_goalsData.Count - 1);
						if(m_goalsData.Count > 0)
						{
							SoundController.Instance.PlaySoundChallengeDone();
							m_interface.GetComponent<cInterface>().ReportChallengeComplete(m_goalsData[m_goalsData.Count - 1].GetDescriptionComplete());
						}
						else
						{
							if(m_showPriceForAllChallengesDone)
							{
								SoundController.Instance.PlaySoundTreasureSpecial();
								if (!m_cheated)
								{
									m_interface.GetComponent<cInterface>().ReportChallengeComplete("Challenges Completed. +100 Gold");
								}
								else
								{
									m_interface.GetComponent<cInterface>().ReportChallengeComplete("Challenges Completed. No gold, cheater");
								}
							}
						}
						m_iterator = 1;
					}
					else
					{
						if(m_showPriceForAllChallengesDone)
						{
							m_showPriceForAllChallengesDone = false;
							m_iterator = 1;
						}
					}
				}
				else
				{
					m_iterator = 1;
				}
				break;
			case 3:
				if(m_bonusCompletedByYourself)
				{
					if(m_timeAcum == 0)
					{
						m_interface.GetComponent<cInterface>().ReportChallengeComplete("By yourself +25 Gold");
					}
					m_timeAcum += Time.deltaTime;
					if(m_timeAcum < 1.1f)
					{
						m_iterator = 2;
					}
				}
				break;
			case 4:
				if(m_enteredInShowingSomething)
				{
					Instantiate (Instance.fxFinalFlash, MyGameBoard.MyPlayer.transform.position, new Quaternion(0.0f,0.0f,0.0f,0.0f));
					MyGameBoard.MyPlayer.Character.SetActive(false);
				}
				else
				{
					m_timeAcum += Time.deltaTime;
					if(m_timeAcum > 1f)
					{
						Instantiate (Instance.fxFinalFlash, MyGameBoard.MyPlayer.transform.position, new Quaternion(0.0f,0.0f,0.0f,0.0f));
						MyGameBoard.MyPlayer.Character.SetActive(false);
					}
					else
					{
						m_iterator = 2;
					}
				}
				break;
				default:
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum > 0.2f)
				{
					LoadingController.Instance.Show(1f);
					ChangeState(WorldEngine.STATE_FREE_RESOURCES);
				}
				break;
			}
			m_camera.Logic();
			MyGameBoard.MyPlayer.Logic();
			break;
		case STATE_RUN:
			if(!m_interaction)
			{
				m_interaction = true;
				CancelMovement();
			}
			
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				#if UNITY_WP8
				return;
				#else
				Instance.ShowPause();
				return;
				#endif
			}
			m_totalTimeCompleteLevel += Time.deltaTime;
			m_camera.Logic();
			m_gameboard.Logic();
			UpdateTotalTime();
			
			if(m_state == WorldEngine.STATE_RUN && m_consumeWin)
			{
				m_consumeWin = false;
				ChangeState(STATE_WIN);
			}
			
			if(Global.TimesFailedLevel > 100000 && !GameDataManager.Instance.ShowLoserMessage)
			{
				GameDataManager.Instance.ShowLoserMessage = true;
				WorldEngine.Instance.CreateMessageLoser(28, "Do you need some help? You always can press this button to get help to complete the level", -1);
				ChangeState(STATE_MESSAGE);
			}
			break;
		case STATE_ZOOM_IN:
			if(m_iterator == 1)
			{
				m_camera.GoZoomIn();
			}
			m_camera.Logic();
			m_gameboard.LogicPlayer();
			UpdateTotalTime();
			m_timeAcum += Time.deltaTime;
			if(m_timeAcum > 2f)
			{
				ChangeState(STATE_ZOOM_OUT);
			}
			break;
		case STATE_ZOOM_OUT:
			if(m_iterator == 1)
			{
				m_camera.GoZoomOut();
			}
			m_camera.Logic();
			m_gameboard.LogicPlayer();
			UpdateTotalTime();
			if(m_camera.IsZoomFinished)
			{
				m_gameboard.MyPlayer.RecoverFromChest();
				m_camera.ChangeState(CCamera.STATE_IDLE);
				ChangeState(STATE_RUN);
			}			
			break;
		case STATE_QUIET:
			m_camera.Logic();
			break;
		case STATE_MAP:
			if(m_iterator == 1)
			{
				this.Interaction = false;
				m_map.GetComponent<cMap>().ActivationMap();
			}
			break;
		case STATE_SHOP:
			if(m_iterator == 1)
			{
				this.Interaction = false;
				m_canvasShop.SetActive(true);
				m_canvasShop.GetComponent<cShop>().Refresh();
			}
			break;
		case STATE_PAUSE:
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				#if UNITY_WP8
				return;
				#else
				SoundController.Instance.PlaySoundSelection ();
				SoundController.Instance.FadeMainMelody ();
				this.ReturnMainMenu();
				#endif
			}
			break;
		case STATE_WIN:
			if(m_iterator == 1)
			{
				Destroy(m_interface);
				
				if(screenWin != null)
				{
					m_screenWin = Instantiate(screenWin) as GameObject;
				}
				m_camera.GoContinuousRotation();
				MyGameBoard.KillAllEnemies();
				SoundController.Instance.PlaySoundMelodyWin();
			}
			m_camera.Logic();
			break;
		case STATE_LOSE:
			switch(m_iterator)
			{
			case 1:
				Destroy(m_interface);
				m_camera.GoContinuousRotation();
				SoundController.Instance.PlaySoundMelodyLose();
				break;
			case 2:
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum < 2)
				{
					m_iterator = 1;
				}
				break;
			case 3:
				m_screenLose.SetActive (true);
				m_screenLose.GetComponent<cScreenLose>().Show();
				break;
			}
			m_camera.Logic();
			break;
		case STATE_MESSAGE:
			m_camera.Logic();
			break;
		case STATE_CHALLENGES:
			break;
		case STATE_CONFIRMATION:
			m_camera.Logic();
			break;
		case STATE_ROTATION_CAMERA:
		case STATE_GAME_OVER:
			m_camera.Logic();
			break;
		case STATE_WAKE_UP:
			ChangeState(STATE_RUN);
			break;
		case STATE_FREE_RESOURCES:
			switch(m_iterator)
			{
			case 1:
				if(LoadingController.Instance.AlphaGroup != 1)
				{
					m_iterator = 0;
				}
				break;
			case 2:
				if(!Global.IsReplay)
				{
					GameDataManager.Instance.SavePlayerData();
					GameMapManager.Instance.SaveProgress();
					Global.TimesFailedLevel = 0;
				}
				
				if(m_interface != null)
				{
					m_interface.GetComponent<cInterface>().Destroy();
					Destroy(m_interface);
					m_interface = null;
				}
				if(m_map != null)
				{
					m_map.GetComponent<cMap>().Destroy();
					Destroy(m_map);
					m_map = null;
				}
				if(m_shop != null)
				{
					Destroy(m_shop);
					m_shop = null;
				}
				if(m_canvasShop != null)
				{
					m_canvasShop.GetComponent<cShop>().Destroy();
					Destroy(m_canvasShop);
					m_canvasShop = null;
				}
				if(m_canvasChallenge != null)
				{
					m_canvasChallenge.GetComponent<cChallenges>().Destroy();
					Destroy(m_canvasChallenge);
					m_canvasChallenge = null;
				}
				if(m_pause != null)
				{
					m_pause.GetComponent<cPause>().Destroy();
					Destroy(m_pause);
					m_pause = null;
				}
				if(m_canvasConfirmation != null)
				{
					m_canvasConfirmation.GetComponent<cConfirmation>().Destroy();
					Destroy(m_canvasConfirmation);
					m_canvasConfirmation = null;
				}
				if(m_canvasBloodEffect != null)
				{
					Destroy(m_canvasBloodEffect);
					m_canvasBloodEffect = null;
				}
				DestroyMessageScreen();
				DestroyFeedbackScreen();
				DestroyPresentationTheme();
				
				MyGameBoard.Destroy();
				GameLevelManager.Instance.Destroy();
				BasicController.Instance.Destroy();
				
				DestroyLineVectrosity();
				
				if(m_camera != null)
				{
					m_camera.Destroy();
					m_camera = null;
				}
				if(m_screenLose != null)
				{
					Destroy(m_screenLose);
					m_screenLose = null;
				}
				if(m_screenWin != null)
				{
					Destroy(m_screenWin);
					m_screenWin = null;
				}
				if(m_screenPause != null)
				{
					Destroy(m_screenPause);
					m_screenPause = null;
				}
				if(m_screenPresentation != null)
				{
					Destroy(m_screenPresentation);
					m_screenPresentation = null;
				}
				
				Global.DestroyAreaCircle();
				
				if(m_nextSceneToLoad == "Menus")
				{
					SoundController.Instance.Destroy();
					LoadingController.Instance.Destroy();
				}
				
				Global.Level = Global.IndexNextLevel;
				Global.IndexNextLevel = string.Empty;
				
				GameDataManager.Instance.CurrentLevel = Global.Level;

				Debug.Log("WorldEngine::STATE_FREE_RESOURCES::Global.Level=" + Global.Level);
				Debug.Log("WorldEngine::STATE_FREE_RESOURCES::Global.CurrentLevel=" + GameDataManager.Instance.CurrentLevel);

				GameDataManager.Instance.Destroy();
				GameMapManager.Instance.Destroy();
				break;
			case 3:
				break;				
			default:
				Application.LoadLevel(m_nextSceneToLoad);
				break;
			}
			break;
		}
	}

	void OnGUI()
	{
		GUI.skin = EmptySkin;
		
		switch(m_state)
		{
		case STATE_FREE_RESOURCES:
			if(Global.UNLOCK_ALL_LEVELS)
			{
				LoadingController.Instance.Destroy();				
			}
			break;
		}
	}
	
	public void OnPressZoom()
	{
		Debug.Log("cInterface::OnPressZoom");
		
		m_linterface.OnPressZoom(null);
	}
	
	public void OnReleaseZoom()
	{
		Debug.Log("cInterface::OnReleaseZoom");
		
		m_linterface.OnReleaseZoom(null);
	}
}
