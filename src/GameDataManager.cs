/*
 * Keeps the player's saved game data in one scene-wide singleton. Init loads the values from
 * PlayerPrefs and builds m_listActions, the table of action slots indexed by the ID_* constants,
 * and SavePlayerData writes them back. The uGUI shop (InitCanvasShop, RefreshShop), the power
 * panel (LoadPowerPanel, ShowPowerPanel) and the immediate-mode selector
 * (DrawButtonActionSelector) all read and change three shared fields: that table, m_gold and
 * m_actionSelected. Init must run before any member that reads the table, and LoadPowerPanel must
 * run before ActionSelected is set or the panel is shown or hidden, because those paths
 * dereference m_powerPanel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Gets its state machine base from StateManager; the STATE_* constants below are its state values.
/// </summary>
public class GameDataManager : StateManager
{
	// CONSTANTS
	public const int STATE_IDLE = 0;
	public const int STATE_RESTART = 1;

	/// <summary>
	/// PlayerPrefs key for the '#'-joined list of messages already shown to the player.
	/// </summary>
	public const string ID_DISPLAYED_MESSAGES = "ID_DISPLAYED_MESSAGES";
	/// <summary>
	/// These two camera keys are public, and both must exist before Init restores the camera.
	/// </summary>
	public const string ID_CAMERA_RADIUS = "CAMERARADIUS_A";
	public const string ID_CAMERA_HEIGHT = "CAMERAHEIGHT_A";

	//STRINGS FOR CHEST
	public const string STRING_GO = "GO";
	/// <summary>
	/// Chest values. OpenChestData switches on these strings, so each one must stay equal to its
	/// case label there.
	/// </summary>
	public const string STRING_JUMPS = "JUMPS";
	public const string STRING_CRACKERS = "CRACKERS";
	public const string STRING_GRANADES = "GRANADES";
	public const string STRING_INVISIBILITY = "INVISIBILITY";
	public const string STRING_SHURIKENS = "SHURIKENS";
	public const string STRING_INVINCIBLE = "INVINCIBLE";
	public const string STRING_VORTEX = "VORTEX";

	/// <summary>
	/// Chest values that change upgrades and flags rather than action counts.
	/// </summary>
	public const string STRING_GOLD = "GOLD";
	public const string STRING_HOLE_JUMP_DISTANCE = "HOLE_JUMP_DISTANCE";
	public const string STRING_EAGLE_EYE = "EAGLE_EYE";
	public const string STRING_SUPER_FORCE = "SUPER_FORCE";
	public const string STRING_TELEPORT = "TELEPORT";
	public const string STRING_COMPLETED = "COMPLETED";
	public const string STRING_STEAM = "STEAM";
	public const string STRING_PRESS_MAP_ROOM = "PRESS_MAP_ROOM";
	public const string STRING_PRESS_MAP_TO_GO = "PRESS_MAP_TO_GO";
	public const string STRING_SHOW_LOSER_MESSAGE = "STRING_SHOW_LOSER_MESSAGE";

	// PLAYERPREFS KEYS
	private const string CURRENT_LEVEL = "STEALHEzCURRENT_LEVEL";
	/// <summary>
	/// Private PlayerPrefs keys. They all share one prefix, so changing any of them orphans the
	/// value already stored under the old key.
	/// </summary>
	private const string GOLD = "STEALHEzGOLD";
	private const string HOLE_JUMP_DISTANCE = "STEALHEzHOLE_JUMP_DISTANCE";
	private const string EAGLE_EYE = "STEALHEzEAGLE_EYE";
	private const string SUPER_FORCE = "STEALHEzSUPER_FORCE";
	private const string TELEPORT = "STEALHEzTELEPORT";
	private const string COMPLETED = "STEALHEzCOMPLETED";
	private const string STEAM = "STEALHEzSTEAM";
	private const string PRESS_MAP_ROOM = "STEALHEzPRESS_MAP_ROOM";
	private const string PRESS_MAP_TO_GO = "STEALHEzPRESS_MAP_TO_GO";
	private const string SHOW_LOSER_MESSAGE = "STEALHEzSTRING_SHOW_LOSER_MESSAGE";

	// PLAYERPREFS KEYS USED TO SAVE NUMBER OF ITEMS: GO, JUMP...
	private const string NUMBER_GO = "STEALHEzNUMBERGO";
	/// <summary>
	/// Per-action count keys. Each one is handed to its GameDataSlot in Init, and the slot saves
	/// under it.
	/// </summary>
	private const string NUMBER_JUMPS = "STEALHEzNUMBERJUMPS";
	private const string NUMBER_CRACKERS = "STEALHEzNUMBERCRACKERS";
	private const string NUMBER_GRANADES = "STEALHEzNUMBERGRANADES";
	private const string NUMBER_INVISIBILITY = "STEALHEzNUMBERINVISIBILITY";
	private const string NUMBER_SHURIKENS = "STEALHEzNUMBERSHURIKENS";
	private const string NUMBER_INVINCIBLE = "STEALHEzNUMBERINVINCIBLE";
	private const string NUMBER_VORTEX = "STEALHEzNUMBERVORTEX";

	// SHOP PRICES
	private const int PRICE_GO = 0;
	/// <summary>
	/// Shop prices in gold. A buy needs Gold &gt;= price and then subtracts it; for example, 1000
	/// gold buying JUMPS leaves 700.
	/// </summary>
	private const int PRICE_JUMPS = 300;
	private const int PRICE_CRACKERS = 500;
	private const int PRICE_GRANADES = 700;
	private const int PRICE_INVISIBILITY = 900;
	private const int PRICE_SHURIKENS = 1200;
	private const int PRICE_INVINCIBLE = 2000;
	private const int PRICE_VORTEX = 1500;

	// IDs
	public const int ID_GO = 0;
	/// <summary>
	/// Each ID is the index of its slot in m_listActions. For IDs 1 to 7, ID - 1 is also the index
	/// into m_graphicSlots and m_habilities, because GO has no shop or panel entry.
	/// </summary>
	public const int ID_JUMPS = 1;
	public const int ID_CRACKERS = 2;
	public const int ID_GRANADES = 3;
	public const int ID_INVISIBILITY = 4;
	public const int ID_SHURIKENS = 5;
	public const int ID_INVINCIBLE = 6;
	public const int ID_VORTEX = 7;

	/// <summary>
	/// The plain move is the GO slot, and the count setters fall back to it when they reset the
	/// selection.
	/// </summary>
	public const int ACTION_SELECTED_NORMAL = ID_GO;
	// Waiting for a platform; no ID_* uses it.
	public const int ACTION_SELECTED_CALL_PLATFORM = 8;

	//ENEMIES
	public const int ENEMY_ID_FIRE = 100;
	/// <summary>
	/// Enemy IDs begin at 100, so they never collide with the action IDs 0 to 8.
	/// </summary>
	public const int ENEMY_ID_WAVE = 101;
	public const int ENEMY_ID_METEOR = 102;

	/// <summary>
	/// Length of m_listActions. The shop and panel loops run i from 1 to TOTAL_ACTIONS - 1, which
	/// is 7 entries.
	/// </summary>
	public const int TOTAL_ACTIONS = 8;  // NUMBER OF ACTIONS

	// INDICES TO ACCESS LIST_ACTIONS
	public const int LIST_TYPE = 0;
	/// <summary>
	/// Column indices for a per-action list layout; ListActions itself is an array of GameDataSlot.
	/// </summary>
	public const int LIST_PRICE = 1;
	public const int LIST_UNITS = 2;
	public const int LIST_TITLE = 3;
	
	public const string EVENT_SHOP_BUTTON = "EVENT_SHOP_BUTTON";

	// PRIVATE VARIABLES
	private static GameDataManager _instance;

	/// <summary>
	/// The container object made by Instance when the scene has no GameDataManager. Destroy removes
	/// it.
	/// </summary>
	private static GameObject _gameObject;

	/// <summary>
	/// Name of the level file. The CurrentLevel setter saves it at once; Init and SavePlayerData
	/// also read and write it.
	/// </summary>
	private string m_currentLevel = "level_0.txt";
	private int m_gold;
	/// <summary>
	/// Upgrade levels. They stay -1 until PlayerPrefs supplies a value or a chest sets them to 1.
	/// </summary>
	private int m_holeJumpDistance = -1;
	private int m_eagleEye = -1;
	private int m_superForce = -1;
	private bool m_teleport;
	private bool m_completed;
	private bool m_steam;
	private bool m_pressedMapRoom;
	private bool m_pressedToGo;
	private bool m_showLoserMessage;
	


	/// <summary>
	/// Action slots, created in Init. Every shop, panel and selector member reads them by ID.
	/// </summary>
	private GameDataSlot[] m_listActions;
	/// <summary>
	/// The ID of the current action. Some paths write it directly, bypassing the ActionSelected
	/// setter and so its interface update and panel hide.
	/// </summary>
	private int m_actionSelected;
	/// <summary>
	/// The open popup of the immediate-mode selector, or null while it is closed.
	/// </summary>
	private Slots m_slots;
	/// <summary>
	/// Text holder for the shop's coin total. It is set by InitCanvasShop, and every gold refresh
	/// needs it.
	/// </summary>
	private Transform m_totalGold;

	/// <summary>
	/// Message texts already shown. AddNewMessage keeps them unique, and they persist through
	/// Read/SaveMessagesDisplayed.
	/// </summary>
	private List<string> m_displayedMessages = new List<string>();
	/// <summary>
	/// One shop entry for each non-GO action: entry i - 1 belongs to m_listActions[i].
	/// </summary>
	private Transform[] m_graphicSlots = new Transform[7];
	/// <summary>
	/// The selector button's screen rect, stored on each draw so Contains can hit-test it later. It
	/// is zero-sized until the first draw.
	/// </summary>
	private Rect m_rectButton;
	private Rect m_rectSlots;

	//used by power panel when a level is completed
	private Transform m_powerPanel;
	/// <summary>
	/// Power panel buttons in ID order: entry i belongs to m_listActions[i + 1].
	/// </summary>
	private List<Transform> m_habilities = new List<Transform>();
	private bool m_isShowingPowerPanel; //showig power panel flag


	/// <summary>
	/// Instances come from Instance, which finds one in the scene or adds the component to a new
	/// GameObject.
	/// </summary>
	private GameDataManager(){}
	/// <summary>
	/// Lazy singleton lookup. The cached instance is reused while it is alive; otherwise the scene
	/// is searched, and as a last resort a new container object is created.
	/// </summary>
	public static GameDataManager Instance{
		get{
			// Unity's overloaded bool test also treats a destroyed component as missing, which
			// forces a new lookup.
			if (!_instance) {
				// check if a GameDataManager is already available in the scene graph
				_instance = FindObjectOfType(typeof(GameDataManager)) as GameDataManager;
	
				// nope, create a new one else it already exists, do nothing
				if (!_instance) {
					// The container is stored in _gameObject so that Destroy can remove it later.
					_gameObject = new GameObject();
					_gameObject.name = "GameDataManagerContainer";
					_instance = _gameObject.AddComponent(typeof(GameDataManager)) as GameDataManager;
				}
			}

			return _instance;
		}
	}

	/*
	* GETTERS and SETTERS
	*/

	public GameDataSlot[] ListActions{
		get{ return m_listActions; }
	}

	/// <summary>
	/// Setting the action refreshes the interface icon when one exists and always hides the power
	/// panel, so m_powerPanel must already be loaded.
	/// </summary>
	public int ActionSelected{
		get{ return m_actionSelected; }
		set{ 
			m_actionSelected = value; 
			if ( WorldEngine.Instance.MyInterface != null ) // It wont be initialized when Instance is called on Game0Manager
				WorldEngine.Instance.MyInterface.UpdateActionSelected(m_actionSelected);
			// This call dereferences m_powerPanel with no null check.
			HidePowerPanel();
		}
	}

	/// <summary>
	/// The setter ignores null or empty names; a valid name is saved to PlayerPrefs at once.
	/// </summary>
	public string CurrentLevel{
		get{ return m_currentLevel; }
		set{ 
			if ( value != null && value.Length > 0 ){
				m_currentLevel = value;
				PlayerPrefs.SetString( CURRENT_LEVEL, m_currentLevel ); 
			}
		}
	}

	/// <summary>
	/// Changing Gold does not persist it; that takes SaveGold, AddPremium or SavePlayerData.
	/// </summary>
	public int Gold{
		get{ return m_gold; }
		set{ m_gold = value; }
	}

	/// <summary>
	/// Reports the stored distance only while JUMPS is selected and has units left, otherwise 0.
	/// For example, with GO selected it returns 0 even if the stored distance is 1.
	/// </summary>
	public int HoleJumpDistance{
		get{ 				
			if ( NumberOfJumps > 0 )
				return m_holeJumpDistance; 
			else
				return 0;
		}
		set{ m_holeJumpDistance = value; }
	}

	public int EagleEye{
		get{ return m_eagleEye; }
		set{ m_eagleEye = value; }
	}

	public int SuperForce{
		get{ return m_superForce; }
		set{ m_superForce = value; }
	}

	public bool Teleport{
		get{ return m_teleport; }
		set{ m_teleport = value; }
	}
	
	/// <summary>
	/// This and the other NumberOf* properties read 0 and ignore writes unless their own action is
	/// the current one, so callers only touch the active action's count.
	/// </summary>
	public int NumberOfJumps{
		get{
			if ( m_actionSelected == ID_JUMPS )
				return m_listActions[ID_JUMPS].Units;
			return 0;
		}
		set{
			// The setter falls back to GO only when the count reaches 0, writing the field
			// directly, then pushes the selection to the interface without hiding the power panel.
			if ( m_actionSelected == ID_JUMPS ){
				m_listActions[ID_JUMPS].Units = value;
				// For example, setting the count from 1 to 0 switches the selection to GO; setting
				// it to 2 keeps JUMPS selected.
				if ( m_listActions[ID_JUMPS].Units == 0 )
					m_actionSelected = ID_GO;

				WorldEngine.Instance.MyInterface.UpdateActionSelected(m_actionSelected);
			}
		}
	}

	public int NumberOfCrackers{
		get{
			if ( m_actionSelected == ID_CRACKERS )
				return m_listActions[ID_CRACKERS].Units;
			return 0;
		}
		// Unlike JUMPS, this setter returns to GO after every write, through ActionSelected, which
		// also hides the power panel. GRANADES and VORTEX behave the same way.
		set{
			if ( m_actionSelected == ID_CRACKERS ){
				m_listActions[ID_CRACKERS].Units = value;
				// Going through the property rather than the field adds the interface refresh and
				// the panel hide.
				ActionSelected = ID_GO;
			}
		}
	}

	public int NumberOfGranades{
		get{
			if ( m_actionSelected == ID_GRANADES )
				return m_listActions[ID_GRANADES].Units;
			return 0;
		}
		set{
			if ( m_actionSelected == ID_GRANADES ){
				m_listActions[ID_GRANADES].Units = value;
				ActionSelected = ID_GO;
			}
		}
	}

	public int NumberOfInvisibility{
		get{
			if ( m_actionSelected == ID_INVISIBILITY )
				return m_listActions[ID_INVISIBILITY].Units;
			return 0;
		}
		// Same rule as JUMPS: the selection drops to GO only when the count reaches 0.
		set{
			if ( m_actionSelected == ID_INVISIBILITY ){
				m_listActions[ID_INVISIBILITY].Units = value;
				if ( m_listActions[ID_INVISIBILITY].Units == 0 )
					m_actionSelected = ID_GO;

				WorldEngine.Instance.MyInterface.UpdateActionSelected(m_actionSelected);
			}
		}
	}

	public int NumberOfShurikens{
		get{
			if ( m_actionSelected == ID_SHURIKENS )
				return m_listActions[ID_SHURIKENS].Units;
			return 0;
		}
		set{
			if ( m_actionSelected == ID_SHURIKENS ){
				m_listActions[ID_SHURIKENS].Units = value;
				if ( m_listActions[ID_SHURIKENS].Units == 0 )
					m_actionSelected = ID_GO;

				WorldEngine.Instance.MyInterface.UpdateActionSelected(m_actionSelected);
			}
		}
	}

	public int NumberOfInvincible{
		get{
			if ( m_actionSelected == ID_INVINCIBLE )
				return m_listActions[ID_INVINCIBLE].Units;
			return 0;
		}
		set{
			if ( m_actionSelected == ID_INVINCIBLE ){
				m_listActions[ID_INVINCIBLE].Units = value;
				if ( m_listActions[ID_INVINCIBLE].Units == 0 )
					m_actionSelected = ID_GO;

				WorldEngine.Instance.MyInterface.UpdateActionSelected(m_actionSelected);
			}
		}
	}

	public int NumberOfVortex{
		get{
			if ( m_actionSelected == ID_VORTEX )
				return m_listActions[ID_VORTEX].Units;
			return 0;
		}
		set{
			if ( m_actionSelected == ID_VORTEX ){
				m_listActions[ID_VORTEX].Units = value;
				ActionSelected = ID_GO;
			}
		}
	}

	public List<string> DisplayedMessages{
		get{ return m_displayedMessages; }
	}

	/// <summary>
	/// This flag and the two map flags below are saved as 1 or 0 as soon as they are set.
	/// </summary>
	public bool Steam{
		get{ return m_steam; }
		set{
			m_steam = value;
			PlayerPrefs.SetInt( STEAM, m_steam ? 1 : 0 );
		}
	}

	public bool PressedMapRoom{
		get{ return m_pressedMapRoom; }
		set{
			m_pressedMapRoom = value;
			PlayerPrefs.SetInt( PRESS_MAP_ROOM, m_pressedMapRoom ? 1 : 0 );
		}
	}

	public bool PressedToGo{
		get{ return m_pressedToGo; }
		set{
			m_pressedToGo = value;
			PlayerPrefs.SetInt( PRESS_MAP_TO_GO, m_pressedToGo ? 1 : 0 );
		}
	}

	/// <summary>
	/// A one-way latch: only true is accepted and saved, and writing false does nothing.
	/// </summary>
	public bool ShowLoserMessage{
		get{ return m_showLoserMessage; }
		set{
			if ( value == true ){
				m_showLoserMessage = true;
				PlayerPrefs.SetInt( SHOW_LOSER_MESSAGE, 1 );
			}
		}
	}
	
	/// <summary>
	/// Loads the saved state and builds the action table. Keys that are not stored leave the field
	/// defaults in place.
	/// </summary>
	public void Init(){
		// When all levels are unlocked and the unlock counter is 0, every PlayerPrefs entry is
		// wiped first, so all the loads below fall back to defaults.
		if ( Global.UNLOCK_ALL_LEVELS && Global.CounterUnlockLevel == 0 )
			PlayerPrefs.DeleteAll();
		
		// For IAP, we tag you as a first time user.
		PlayerPrefs.SetString("FIRST_GAME", "true");
		
		// Each value is read only if its key exists. Without a key, the default stays, for example
		// level_0.txt or -1 for the upgrades.
		if ( PlayerPrefs.HasKey( CURRENT_LEVEL ) )		
			m_currentLevel = PlayerPrefs.GetString( CURRENT_LEVEL );
		
		if ( PlayerPrefs.HasKey( GOLD ) )
			m_gold = PlayerPrefs.GetInt( GOLD );
	
		if ( PlayerPrefs.HasKey( HOLE_JUMP_DISTANCE ) )
			m_holeJumpDistance = PlayerPrefs.GetInt( HOLE_JUMP_DISTANCE );
	
		if ( PlayerPrefs.HasKey( EAGLE_EYE ) )
			m_eagleEye = PlayerPrefs.GetInt( EAGLE_EYE );
	
		if ( PlayerPrefs.HasKey( SUPER_FORCE ) )
			m_superForce = PlayerPrefs.GetInt( SUPER_FORCE );
	
		if ( PlayerPrefs.HasKey( TELEPORT ) )
			m_teleport = PlayerPrefs.GetInt( TELEPORT ) == 1;
	
		if ( PlayerPrefs.HasKey( COMPLETED ) )
			m_completed = PlayerPrefs.GetInt( COMPLETED ) == 1;
		
		if ( PlayerPrefs.HasKey( STEAM ) )	
			m_steam = PlayerPrefs.GetInt( STEAM ) == 1;
		
		if ( PlayerPrefs.HasKey( PRESS_MAP_ROOM ) )
			m_pressedMapRoom = PlayerPrefs.GetInt( PRESS_MAP_ROOM ) == 1;
		
		if ( PlayerPrefs.HasKey( PRESS_MAP_TO_GO ) )
			m_pressedToGo = PlayerPrefs.GetInt( PRESS_MAP_TO_GO ) == 1;
		
		if ( PlayerPrefs.HasKey( SHOW_LOSER_MESSAGE ) )
			m_showLoserMessage = PlayerPrefs.GetInt( SHOW_LOSER_MESSAGE ) == 1;

		// The camera is restored only when both keys exist, so a half-saved pair is ignored.
		if ( PlayerPrefs.HasKey( ID_CAMERA_RADIUS ) && PlayerPrefs.HasKey( ID_CAMERA_HEIGHT ) ){
			WorldEngine.Instance.MyCamera.Radius = PlayerPrefs.GetFloat( ID_CAMERA_RADIUS );
			WorldEngine.Instance.MyCamera.Height = PlayerPrefs.GetFloat( ID_CAMERA_HEIGHT );
		} 
		
		// Appends the saved messages to the existing list without clearing it first.
		ReadMessagesDisplayed();
		
		// Init list of actions: go, jump, ...
		m_listActions = new GameDataSlot[ TOTAL_ACTIONS ];
		// Rebuilds the slots on every call; each slot gets its ID, count key, price, titles and
		// two numeric settings. GO differs from the rest in its fourth argument (0 instead of -1),
		// and the shop code treats Units == -1 as locked.
		m_listActions[ID_GO] = new GameDataSlot(ID_GO, NUMBER_GO, PRICE_GO, 0, STRING_GO, STRING_GO, -1);
		m_listActions[ID_JUMPS] = new GameDataSlot(ID_JUMPS, NUMBER_JUMPS, PRICE_JUMPS, -1, STRING_JUMPS, STRING_JUMPS, 5);
		m_listActions[ID_CRACKERS] = new GameDataSlot(ID_CRACKERS, NUMBER_CRACKERS, PRICE_CRACKERS, -1, STRING_CRACKERS, STRING_CRACKERS, 3);
		m_listActions[ID_GRANADES] = new GameDataSlot(ID_GRANADES, NUMBER_GRANADES, PRICE_GRANADES, -1, STRING_GRANADES, STRING_GRANADES, 3);
		m_listActions[ID_INVISIBILITY] = new GameDataSlot(ID_INVISIBILITY, NUMBER_INVISIBILITY, PRICE_INVISIBILITY, -1, "INVISIBLE", "INVISIBLE", 2);
		m_listActions[ID_SHURIKENS] = new GameDataSlot(ID_SHURIKENS, NUMBER_SHURIKENS, PRICE_SHURIKENS, -1, STRING_SHURIKENS, STRING_SHURIKENS, 2);
		m_listActions[ID_INVINCIBLE] = new GameDataSlot(ID_INVINCIBLE, NUMBER_INVINCIBLE, PRICE_INVINCIBLE, -1, STRING_INVINCIBLE, STRING_INVINCIBLE, 2);
		m_listActions[ID_VORTEX] = new GameDataSlot(ID_VORTEX, NUMBER_VORTEX, PRICE_VORTEX, -1, STRING_VORTEX, STRING_VORTEX, 2);

		// The current action is always reset to GO on load.
		m_actionSelected = ID_GO;
	}
	

	/// <summary>
	/// Removes the listeners from each panel button and its shop circle before dropping the
	/// references. LoadPowerPanel adds listeners again, and without this step they would stack up.
	/// </summary>
	private void ClearListHabilities(){
		// Always takes the head of the list until none remain; null entries are skipped but still
		// removed.
		if ( m_habilities.Count > 0 ) {
			do{
				Transform t = m_habilities[0];
				if ( t != null ) {
					Button b = t.GetComponent<Button>();
					if ( b != null ) {
						b.onClick.RemoveAllListeners();
					}
					Transform shop = t.Find("Button_Circle_Shop");
					if ( shop != null ) {
						shop.GetComponent<Button>().onClick.RemoveAllListeners();
					}
				}
				m_habilities.RemoveAt(0);
			} while (m_habilities.Count > 0 );
		}
		
		// The list is already empty when the loop ends; this line only repeats the clear.
		m_habilities.Clear();
		
		Debug.Log ("GAMEDATAMANAGER::ClearListHabilities::HABILITIES HAS BEEN RELEASED m_habilities.Count=" + m_habilities.Count);
	}
	
	/// <summary>
	/// Drops the references to the shop and panel UI and destroys the container object made by
	/// Instance.
	/// </summary>
	public void Destroy(){
		m_graphicSlots = null;
		ClearListHabilities();
		m_habilities = new List<Transform>();
		m_habilities = null;
		m_powerPanel = null;
		// Only a container created by Instance is destroyed here; _gameObject stays null when the
		// instance was found in the scene.
		UnityEngine.Object.Destroy(_gameObject);
		_gameObject = null;
	}
	
	/// <summary>
	/// Writes gold to PlayerPrefs, the step that shop purchases themselves skip.
	/// </summary>
	public void SaveGold(){
		PlayerPrefs.SetInt( GOLD, m_gold );
	}

	/// <summary>
	/// Writes every saved field, the camera, each slot's count and the shown messages. It requires
	/// Init to have built m_listActions.
	/// </summary>
	public void SavePlayerData(){
		// When all levels are unlocked, the stored level is forced back to the first one and the
		// current one is not saved.
		if ( Global.UNLOCK_ALL_LEVELS )
			PlayerPrefs.SetString( CURRENT_LEVEL, "level_0.txt" );
		else
			PlayerPrefs.SetString( CURRENT_LEVEL, m_currentLevel );
		
		// The loser message flag is not written here; its own setter already saved it.
		PlayerPrefs.SetInt( GOLD, m_gold );
		PlayerPrefs.SetInt( HOLE_JUMP_DISTANCE, m_holeJumpDistance );
		PlayerPrefs.SetInt( EAGLE_EYE, m_eagleEye );
		PlayerPrefs.SetInt( SUPER_FORCE, m_superForce );
		PlayerPrefs.SetInt( TELEPORT, m_teleport ? 1 : 0 );
		PlayerPrefs.SetInt( COMPLETED, m_completed ? 1 : 0 );
		PlayerPrefs.SetInt( STEAM, m_steam ? 1 : 0 );
		PlayerPrefs.SetInt( PRESS_MAP_ROOM, m_pressedMapRoom ? 1 : 0 );
		PlayerPrefs.SetInt( PRESS_MAP_TO_GO, m_pressedToGo ? 1 : 0 );

		// Reads the camera straight from WorldEngine, so the camera must exist when saving.
		PlayerPrefs.SetFloat( ID_CAMERA_RADIUS, WorldEngine.Instance.MyCamera.Radius );
		PlayerPrefs.SetFloat( ID_CAMERA_HEIGHT, WorldEngine.Instance.MyCamera.Height );
		
		// Each slot saves its own count under the key it was given in Init.
		for ( int i = 0; i < m_listActions.Length; ++i ){
			m_listActions[i].SaveData();
		}
		// Joins the message list into a single string.
		SaveMessagesDisplayed();
	}

	/// <summary>
	/// Default chest reward: 3 units.
	/// </summary>
	public void OpenChestData( string _value ){
		OpenChestData( _value, 3 );
	}
	
	/// <summary>
	/// Applies a chest reward by its string value; strings that match no case change nothing.
	/// </summary>
	public void OpenChestData( string _value, int _units ){
		// -1 stands for the default amount of 4. For example, ("JUMPS", -1) adds 4 jumps and
		// ("JUMPS", 2) adds 2.
		int units = (_units != -1) ? _units : 4;
		bool increaseGold = false;
		switch ( _value ){
		case STRING_JUMPS:
			m_listActions[ID_JUMPS].Units += units;
			break;
		case STRING_CRACKERS:
			m_listActions[ID_CRACKERS].Units += units;
			break;
		case STRING_GRANADES:
			m_listActions[ID_GRANADES].Units += units;
			break;
		case STRING_INVISIBILITY:
			m_listActions[ID_INVISIBILITY].Units += units;
			break;
		case STRING_SHURIKENS:
			m_listActions[ID_SHURIKENS].Units += units;
			break;
		case STRING_INVINCIBLE:
			m_listActions[ID_INVINCIBLE].Units += units;
			break;
		case STRING_VORTEX:
			m_listActions[ID_VORTEX].Units += units;
			break;
		// Gold chests always add 100, whatever the units argument.
		case STRING_GOLD:
			m_gold += 100;
			break;
		// This upgrade sets the distance to 1 and also adds jumps.
		case STRING_HOLE_JUMP_DISTANCE:
			m_holeJumpDistance = 1;
			m_listActions[ID_JUMPS].Units += units;
			break;
		case STRING_EAGLE_EYE:
			m_eagleEye = 1;
			break;
		case STRING_SUPER_FORCE:
			m_superForce = 1;
			break;
		case STRING_TELEPORT:
			m_teleport = true;
			break;
		case STRING_COMPLETED:
			m_completed = true;
			break;
		// STEAM and unknown values are accepted but change nothing.
		case STRING_STEAM:
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Requires InitCanvasShop to have set m_totalGold.
	/// </summary>
	public void RefreshGoldShop(){
		m_totalGold.GetComponent<Text>().text = "" + Gold;
	}

	#region CANVAS SHOP

	/// <summary>
	/// Binds the shop canvas by fixed child paths, wires each non-GO slot's buy button and then
	/// refreshes the labels. The canvas must have every path used here.
	/// </summary>
	public void InitCanvasShop( GameObject _canvas ){
		m_totalGold = _canvas.transform.Find("Shop_Screen/Total_Coins/Number_Total_Amount");
		m_totalGold.GetComponent<Text>().text = "" + Gold;
		// The premium gold button is given its purchase listener and then hidden.
		Button b = _canvas.transform.Find("Shop_Screen/Total_Coins/AddPremium").GetComponent<Button>();
		b.onClick.RemoveAllListeners();
		b.onClick.AddListener(() => {
			Debug.Log("InitCanvasShop::addCash::Add cash button pressed");
			SoundController.Instance.PlaySoundSelection();
			SmartIAP.Instance().Purchase("buy.gold.plus");
		});
		// Hidden here, so the listener above only runs if something else shows the button again.
		b.gameObject.SetActive(false);

		// The path order must follow ID order from JUMPS to VORTEX, since entry i - 1 is paired
		// with slot i.
		m_graphicSlots = new Transform[7];
		m_graphicSlots[0] = _canvas.transform.Find("Shop_Screen/Add_RopeWalk");
		m_graphicSlots[1] = _canvas.transform.Find("Shop_Screen/Add_Cracker");
		m_graphicSlots[2] = _canvas.transform.Find("Shop_Screen/Add_Bomb");
		m_graphicSlots[3] = _canvas.transform.Find("Shop_Screen/Add_Invisible");
		m_graphicSlots[4] = _canvas.transform.Find("Shop_Screen/Add_Shuriken");		
		m_graphicSlots[5] = _canvas.transform.Find("Shop_Screen/Add_Indestructible");		
		m_graphicSlots[6] = _canvas.transform.Find("Shop_Screen/Add_Vortex");		
		
		// Starts at 1 to skip GO, which cannot be bought.
		for ( int i = 1; i < m_listActions.Length; ++i ){
			IniSlotShop( m_listActions[i], m_graphicSlots[i-1] );
		}
		// Sets each label from the current gold, including the BUY or NO CASH state.
		RefreshShop();
	}

	/// <summary>
	/// Adds 1000 gold and saves it at once.
	/// </summary>
	public void AddPremium(){
		m_gold += 1000;
		PlayerPrefs.SetInt( GOLD, m_gold );
	}

	/// <summary>
	/// Sets the price label and, for an unlocked slot, the buy listener. A slot that is locked now
	/// gets no listener until this runs again after an unlock.
	/// </summary>
	public void IniSlotShop( GameDataSlot _slot, Transform _render ){
		Transform button = _render.Find("Button_Add");
		Button b = button.GetComponent<Button>();
		Text title = _render.Find("Button_Add/Number_Amount").GetComponent<Text>();
		Text TextBuy = _render.Find("Button_Add/Text_Buy").GetComponent<Text>();
		Text TextNoCash = _render.Find("Button_Add/Text_NoCash").GetComponent<Text>();
		Text TextUnits = _render.Find("Base_Power/Circle_Number/Units").GetComponent<Text>();
		title.text = "" + _slot.Price;
		// Units == -1 marks a locked slot, which gets neither a count nor a buy listener.
		if ( _slot.Units != -1 ){
			TextUnits.text = "" + _slot.Units;
			b.onClick.RemoveAllListeners();
			// The existing listeners are removed first, so calling InitCanvasShop again does not
			// make one click buy twice.
			b.onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				// A buy needs Gold >= Price. For example, 500 gold buys CRACKERS at 500 and leaves
				// 0.
				if ( Gold >= _slot.Price ){
					// A shop purchase adds the slot's NumberBought units, not one.
					_slot.Units += _slot.NumberBought;
					Gold -= _slot.Price;
					TextUnits.text = "" + _slot.Units;
					TextBuy.text = "BUY";
					TextNoCash.text = "";
					m_totalGold.GetComponent<Text>().text = "" + Gold;
					// Opens the power panel after a successful purchase so the new count is
					// visible.
					Instance.ShowPowerPanel();
					Debug.Log( "BUY ITEM(" + _slot.Id + ") WITH PRICE=" + _slot.Price );
				}
				else{
					TextBuy.text = "";
					TextNoCash.text = "NO CASH";
				}
				// Runs after either branch, so every slot's BUY or NO CASH label reflects the new
				// gold.
				RefreshShop();
			});
		}	
	}
	
	/// <summary>
	/// Sets the gold total and the slot labels from the current data; it requires InitCanvasShop to
	/// have run.
	/// </summary>
	public void RefreshShop(){
		m_totalGold.GetComponent<Text>().text = "" + Gold;
		for ( int i = 1; i < m_listActions.Length; ++i ){
			RefreshShopSlot( m_listActions[i], m_graphicSlots[i-1] );
		}
	}
	
	/// <summary>
	/// Looks up the slot's widgets by path on each call and sets them from Units, Price and Gold.
	/// </summary>
	public void RefreshShopSlot( GameDataSlot _slot, Transform _render ){
		Transform button = _render.Find("Button_Add");
		Button b = button.GetComponent<Button>();
		Text title = _render.Find("Button_Add/Number_Amount").GetComponent<Text>();
		Text TextBuy = _render.Find("Button_Add/Text_Buy").GetComponent<Text>();
		Text TextNoCash = _render.Find("Button_Add/Text_NoCash").GetComponent<Text>();
		Text TextCoins = _render.Find("Button_Add/Text_Coins").GetComponent<Text>();		
		Text TextUnits = _render.Find("Base_Power/Circle_Number/Units").GetComponent<Text>();
		Transform circleNumber = _render.Find("Base_Power/Circle_Number");
		
		title.text = "" + _slot.Price;
		// An unlocked slot shows its count and either BUY or NO CASH, depending on whether Gold >=
		// Price.
		if ( _slot.Units != -1 ){
			circleNumber.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
			TextUnits.text = "" + _slot.Units;
			TextCoins.text = "COINS";
			if ( Gold >= _slot.Price ) {
				TextBuy.text = "BUY";
				TextNoCash.text = "";
			}
			else {
				TextBuy.text = "";
				TextNoCash.text = "NO CASH";
			}
		}
		else{
			// A locked slot hides its number circle by setting alpha to 0 and blanks every label
			// except LOCKED.
			circleNumber.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
			TextUnits.text = "";
			TextBuy.text = "";
			TextNoCash.text = "LOCKED";
			title.text = "";
			TextCoins.text = "";
		}
	}
	#endregion

	#region MENU 1 CAMERA
	/*
	 * DRAW METHODS
	 */
	public void DrawShop(){
		// Immediate-mode shop layout with GO excluded. Example at 1000x800: seven rows of 80 px,
		// rows 666 px wide starting at x 167, and y = (800 - 560) / 2 = 120.
		int numberOfElements = m_listActions.Length - 1;
		int heightElement = Screen.height / 10;
		int widthComponent = 2 * Screen.width / 3;
		int x = ( Screen.width - widthComponent ) / 2;
		int y = ( Screen.height - numberOfElements * heightElement ) / 2;
		int halfWidth = widthComponent / 2;
		// The money box takes the first row, half width and centred: with the numbers above, x =
		// (1000 - 333) / 2 = 333.
		GUI.Box(new Rect((Screen.width - halfWidth) / 2, y, halfWidth, heightElement), "MONEY " + Gold);
		
		for ( int i = 1; i < m_listActions.Length; ++i )
		{
			// y is advanced before each call, so the first slot sits one row below the money box;
			// with the numbers above that is y 200, and the last slot is at 680.
			DrawSlotShop( x, y+=heightElement, widthComponent, heightElement, m_listActions[i] );
		}
	}

	/// <summary>
	/// Draws one row: the title box on the left half, and on the right half either a buy button, a
	/// no-money box or a locked box.
	/// </summary>
	public void DrawSlotShop( int _x, int _y, int _width, int _height, GameDataSlot _slot ){
		int x = _x;
		int y = _y;
		Rect textTitle = new Rect( x, y, _width / 2, _height );
		if ( _slot.Units != -1 )
			GUI.Box( textTitle, _slot.Units + " " + _slot.Title );						
		else
			GUI.Box( textTitle, _slot.Title );			
	
		// The action half starts at the middle of the row.
		x += _width / 2;
		Rect slot = new Rect( x, y, _width / 2, _height );
		if ( _slot.Units != -1 ){
			if ( Gold >= _slot.Price ){
				if ( GUI.Button( slot , "BUY " + _slot.Price ) ) 
				{
					// An immediate-mode purchase adds exactly one unit, unlike the canvas shop,
					// which adds NumberBought.
					_slot.Units++;
					Gold -= _slot.Price;
				}	
			}
			else{
				GUI.Box( slot, "NOT ENOUGH MONEY" );
			}
		}
		else{
			GUI.Box( slot, "LOCKED" );
		}
	}

	/// <summary>
	/// Draws the selector button in the top-right corner with its icon, count or timer, and the
	/// popup of slots when open. It must run inside OnGUI, since it uses GUI calls.
	/// </summary>
	public void DrawButtonActionSelector(Texture2D _base, Texture _baseTime, Texture2D[] _icons, Texture2D _iconLocked, Texture2D _iconSelection, int _widthButton, int _heightButton, int _separation ){
		int x = Screen.width - _widthButton - _separation;
		int y = _separation;
		m_rectButton = new Rect( x, y, _widthButton, _heightButton );
		// If the selected action has no units left, the selection quietly falls back to GO before
		// drawing.
		GameDataSlot slot = m_listActions[m_actionSelected];
		string title = slot.Title + " " + slot.Units;
		// This writes the field directly, so the interface is not told of the fallback.
		if ( slot.Units <= 0 ){
			m_actionSelected = ID_GO;
			slot = m_listActions[m_actionSelected];
			title = slot.Title;
		}
		
		// While the player's effect timer runs, the button is drawn as a plain texture and cannot
		// be clicked.
		if ( WorldEngine.Instance.MyGameBoard.MyPlayer.TimeForEffect > 0 ){
			GUI.DrawTexture( m_rectButton, _baseTime );
		}
		else{
			// A click counts only when WorldEngine allows actions; it toggles the popup of slots.
			if ( GUI.Button( m_rectButton, "" ) && WorldEngine.Instance.EnableActionsInterface() ){
				// Closing the popup also resets the selection to GO.
				if ( m_slots != null ){
					 m_actionSelected = ID_GO;
					m_slots.Destroy();
					m_slots = null;
				}
				else{
					// The popup opens 5 px below the button, as wide as it and four button heights
					// tall.
					m_slots = new Slots( x, y + _heightButton + 5, _widthButton, _heightButton, 4 * _heightButton, 0 );
				}
			}
		}
		// _icons is indexed by action ID, so it needs an entry for every ID that can be selected.
		GUI.DrawTexture(m_rectButton, _icons[ m_actionSelected ]);
		
		// Draw number of each action
		if ( WorldEngine.Instance.MyGameBoard.MyPlayer.TimeForEffect <= 0 ){
			// GO has no count, so it shows "*"; other actions show their remaining units.
			string text = ( m_actionSelected == ID_GO ) ? "*" : "" + Instance.ListActions[ m_actionSelected ].Units;
			FontsBitmaps.TexturedGUILabel(new Rect(m_rectButton.x + 0.05f * m_rectButton.width, m_rectButton.y + 0.68f * m_rectButton.height, 0.3f * m_rectButton.width, WorldEngine.Instance.HeightTextTiny ), text, WorldEngine.Instance.FontGeneral, WorldEngine.Instance.SizeTextTiny);
		}
		else{
			// The timer is cut to whole seconds, so 3.7 shows as "3".
			string seconds = (( int ) WorldEngine.Instance.MyGameBoard.MyPlayer.TimeForEffect ).ToString();
			FontsBitmaps.TexturedGUILabel(new Rect(m_rectButton.x + 0.7f * m_rectButton.width, m_rectButton.y + 0.75f * m_rectButton.height, 0.3f * m_rectButton.width, WorldEngine.Instance.HeightTextTiny ), seconds, WorldEngine.Instance.FontGeneral, WorldEngine.Instance.SizeTextTiny);
		}
		
		// if m_slots is not null then draw it
		if ( m_slots != null ){
			// The popup is drawn after the button so that it appears on top.
			m_slots.DrawSlots(_base, _icons, _iconLocked, _iconSelection, _separation);
		}
	}
	#endregion
	
	/// <summary>
	/// Hit-tests the selector button and the popup, if open, using the rects from the last draw.
	/// </summary>
	public bool Contains( Vector2 _position ){
		if ( m_rectButton.Contains(_position) )
			return true;							

		if ( m_slots != null && m_slots.Contains(_position) )
			return true;
		
		return false;		
	}
	
	/// <summary>
	/// Requires an open popup, since m_slots is used without a null check.
	/// </summary>
	public void DestroySlots(){
		m_slots.Destroy();
		m_slots = null;
	}
	
	/*
	 * POWER PANEL 
	 */
	
	public bool IsShowingPowerPanel{
		// True between ShowPowerPanel and the next HidePowerPanel.
		get{ return m_isShowingPowerPanel; }
	}
	
	/// <summary>
	/// Binds the power panel: it clears the old listeners, collects the seven ability buttons in ID
	/// order, wires them and leaves the panel hidden.
	/// </summary>
	public void LoadPowerPanel( Transform _powerPanel, Transform _panel ){
			Debug.Log ("GAMEDATAMANAGER::LoadPowerPanel::LOADING HABILITIES m_habilities.Count=" + m_habilities.Count);
		
			m_powerPanel = _powerPanel;
			ClearListHabilities();
			
			// The add order must match ID order from JUMPS to VORTEX, because each entry is later
			// read at ID - 1.
			m_habilities.Add( _panel.Find("Button_Power_Jump") );
			m_habilities.Add( _panel.Find("Button_Power_Cracker") );
			m_habilities.Add( _panel.Find("Button_Power_Bomb") );
			m_habilities.Add( _panel.Find("Button_Power_Invisible") );
			m_habilities.Add( _panel.Find("Button_Power_Shuriken") );
			m_habilities.Add( _panel.Find("Button_Power_Invincible") );
			m_habilities.Add( _panel.Find("Button_Power_Vortex") );
			Debug.Log("m_habilities[ID_JUMPS - 1] transform is null? " + (m_habilities[ID_JUMPS - 1] == null) );
			
			// Picking an ability goes through ActionSelected, so the panel hides itself after the
			// choice.
			m_habilities[ID_JUMPS - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_JUMPS ].Id;
			});
			m_habilities[ID_CRACKERS - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_CRACKERS ].Id;
			});		
			m_habilities[ID_GRANADES - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_GRANADES ].Id;
			});		
			m_habilities[ID_INVISIBILITY - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_INVISIBILITY ].Id;
			});		
			m_habilities[ID_SHURIKENS - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_SHURIKENS ].Id;
			});		
			m_habilities[ID_INVINCIBLE - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_INVINCIBLE ].Id;
			});		
			m_habilities[ID_VORTEX - 1].GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				Instance.ActionSelected = Instance.ListActions[ ID_VORTEX ].Id;
			});
			// Each ability's shop circle opens the shop through WorldEngine.
			m_habilities[ID_JUMPS - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});
			m_habilities[ID_CRACKERS - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});		
			m_habilities[ID_GRANADES - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});		
			m_habilities[ID_INVISIBILITY - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});		
			m_habilities[ID_SHURIKENS - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});		
			m_habilities[ID_INVINCIBLE - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});		
			m_habilities[ID_VORTEX - 1].Find("Button_Circle_Shop").GetComponent<Button>().onClick.AddListener(() => {
				SoundController.Instance.PlaySoundSelection();
				WorldEngine.Instance.ShowShop();
			});
			
			// The panel starts hidden, which also resets the showing flag.
			HidePowerPanel();
	}
	
	/// <summary>
	/// Shows the panel and styles each ability from its slot count: negative counts are locked,
	/// otherwise the count is shown.
	/// </summary>
	public void ShowPowerPanel(){
		// Requires LoadPowerPanel, since m_powerPanel and m_habilities come from it.
		m_powerPanel.gameObject.SetActive(true);
		for ( int i = 0; i < m_habilities.Count; ++i ){
			Transform t = m_habilities[i];
			// A negative count (-1 for locked) disables the button, blackens its icon and hides
			// its number and shop circle.
			if ( m_listActions[ i + 1 ].Units < 0 ){
				m_habilities[i].GetComponent<Button>().enabled = false;
				m_habilities[i].GetComponent<Button>().interactable = false;
				m_habilities[i].Find("Circle_Number").transform.gameObject.SetActive(false);
				m_habilities[i].Find("Circle_Number/Number").GetComponent<Text>().text = "";
				m_habilities[i].Find("Button_Circle_Shop").transform.gameObject.SetActive(false);
				m_habilities[i].Find("Icon").GetComponent<Image>().color = Color.black;
			}
			else{
				m_habilities[i].Find("Icon").GetComponent<Image>().color = Color.white;
				m_habilities[i].GetComponent<Button>().enabled = true;
				m_habilities[i].GetComponent<Button>().interactable = true;
				m_habilities[i].Find("Circle_Number").transform.gameObject.SetActive(true);
				m_habilities[i].Find("Circle_Number/Number").GetComponent<Text>().text = m_listActions[i+1].Units.ToString();
				// The shop circle appears only at 0 units. For example, a count of 0 shows it and
				// a count of 2 hides it.
				if ( m_listActions[i+1].Units == 0 ){
					m_habilities[i].Find("Button_Circle_Shop").transform.gameObject.SetActive(true);
				}
				else
				{
					m_habilities[i].Find("Button_Circle_Shop").transform.gameObject.SetActive(false);
				}
			}	
		}
		
		// Set only after every button is styled.
		m_isShowingPowerPanel = true;
	}
	
	/// <summary>
	/// Hides the panel and, when the interface exists, tells it to restore one of its buttons.
	/// </summary>
	public void HidePowerPanel(){
		m_powerPanel.gameObject.SetActive(false);
		m_isShowingPowerPanel = false;
		// The interface can be null while the game is starting, so the check is needed.
		if ( WorldEngine.Instance.MyInterface != null )
			WorldEngine.Instance.MyInterface.RecoverButtonYouTube();
	}

	
	//MESSAGES 
	public void AddNewMessage( string _text ){
		// Linear scan with exact string equality, so a text is stored only once.
		for ( int i = 0; i < m_displayedMessages.Count; ++i ){
			if ( m_displayedMessages[i].Equals(_text) )
				return;
		}
		m_displayedMessages.Add(_text);
	}
	
	/// <summary>
	/// Rebuilds the shown-message list from one '#'-separated string.
	/// </summary>
	private void ReadMessagesDisplayed(){
		if ( PlayerPrefs.HasKey( ID_DISPLAYED_MESSAGES ) ){
			string lastCheckPoints = PlayerPrefs.GetString( ID_DISPLAYED_MESSAGES );
			string[] listLastCheckPoints = lastCheckPoints.Split('#');
			for ( int i = 0; i < listLastCheckPoints.Length; ++i ){
				// Pieces of 2 characters or fewer are dropped. For example, "abc#de#" gives "abc"
				// only, since "de" and the trailing empty piece are too short. A message
				// containing '#' would come back as several pieces.
				if ( listLastCheckPoints[i].Length > 2 )
					m_displayedMessages.Add( listLastCheckPoints[i] );
			}
		}
	}
	
	/// <summary>
	/// Every message is followed by '#', so ["abc", "defg"] is stored as "abc#defg#".
	/// </summary>
	private void SaveMessagesDisplayed(){
		string text = "";
		for ( int i = 0; i < m_displayedMessages.Count; ++i ){
			text += m_displayedMessages[i] + "#";
		}
		PlayerPrefs.SetString( ID_DISPLAYED_MESSAGES, text );
	}
}
