/*
 * Holds one level's map data (size, theme, message, completion count, doors, chests and goals) and
 * turns it to and from a single string, with fields split by '#' and item lists split by '%'.
 * CreateMapLevel reads that string from PlayerPrefs and passes it through UnPack. Render is called
 * on each GUI pass. It refreshes chest availability, then draws the theme tile, the doors, the
 * goal stars and a chest or clock icon. Door positions are mapped from world coordinates to map
 * pixels with the same formula in Render and in the three GetDoorPosition methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapLevel
{
	/// <summary>
	/// Prefix of the PlayerPrefs key; CreateMapLevel appends the level Id to it.
	/// </summary>
	public const string LEVEL_KEY = "STEALHEzLevel";
	/// <summary>
	/// Id and Message are written raw between these separators, so they must not contain '#' or
	/// UnPack will read later fields from the wrong slots.
	/// </summary>
	public const string TAG_SEPARATOR = "#";
	public const string TAG_SUB_SEPARATOR = "%";
	
	//Variables
	public string Id;
	public int Width; 
	public int Height;
	public int Theme;
	public string Message;
	
	public List<DoorData> Doors;
	public List<ChestData> Chests;
	public List<GoalData> Goals;
	
	public int CompletedLevel;
	
	/// <summary>
	/// Incremented by each Render call until it reaches 100, then held there.
	/// </summary>
	int m_internalIterator;
	
	/// <summary>
	/// Expects exactly the layout that Pack produces; a missing field or a non-numeric count throws
	/// from indexing or int.Parse.
	/// </summary>
	public MapLevel(string _data)
	{	
		UnPack(_data);		
	}
	
	/// <summary>
	/// Stores the Copy() of each passed element rather than the element itself; a null list
	/// argument throws.
	/// </summary>
	public MapLevel(string _id, int _width, int _height, int _theme, string _message, List<DoorData> _doors, List<ChestData> _chests, List<GoalData> _goals)
	{
		Id = _id;
		Width = _width;
		Height = _height;
		Theme = _theme;
		Message = _message;
		
		CompletedLevel = 0;
		
		Doors = new List<DoorData>();
		for (int i = 0; i < _doors.Count; i++)
		{
			Doors.Add(_doors[i].Copy());
		}
		
		Chests = new List<ChestData>();
		for (int i = 0; i < _chests.Count; i++)
		{
			Chests.Add(_chests[i].Copy());
		}
		
		Goals = new List<GoalData>();
		for (int i = 0; i < _goals.Count; i++)
		{
			Goals.Add(_goals[i].Copy());
		}
	}
	
	/// <summary>
	/// Returns null when nothing is saved under the prefix plus this id.
	/// </summary>
	public static MapLevel CreateMapLevel(string _id)
	{
		if (PlayerPrefs.HasKey(LEVEL_KEY + _id))
		{
			return new MapLevel(PlayerPrefs.GetString(LEVEL_KEY + _id));
		}
	
		return null;
	}
	
	/// <summary>
	/// Produces nine '#' fields: Id, Width, Height, Theme, Message, CompletedLevel, then doors,
	/// chests and goals. For example, Id "L1", 10x8, theme 2, message "Hi", completed 1, no doors,
	/// chests or goals gives "L1#10#8#2#Hi#1#0%#0%#0%".
	/// </summary>
	public string Pack()
	{
		string _data = string.Empty;
		
		_data += (Id + TAG_SEPARATOR);
		_data += (Width + TAG_SEPARATOR);
		_data += (Height + TAG_SEPARATOR);
		_data += (Theme + TAG_SEPARATOR);
		_data += (Message + TAG_SEPARATOR);
		_data += (CompletedLevel + TAG_SEPARATOR);
		
		// The count goes first so UnPack knows how many '%' items follow; an empty list leaves
		// just "0%".
		string _doors = Doors.Count + TAG_SUB_SEPARATOR;
		for (int i = 0; i < Doors.Count; i++)
		{
			_doors += Doors[i].Pack();
			if(i != (Doors.Count - 1))
			{
				_doors += TAG_SUB_SEPARATOR;
			}
		}
		
		_data += (_doors + TAG_SEPARATOR);
		
		string _chests = Chests.Count + TAG_SUB_SEPARATOR;
		for (int i = 0; i < Chests.Count; i++)
		{
			_chests += Chests[i].Pack();
			if(i != (Chests.Count - 1))
			{
				_chests += TAG_SUB_SEPARATOR;
			}
		}
		
		_data += (_chests + TAG_SEPARATOR);
		
		string _goals = Goals.Count + TAG_SUB_SEPARATOR;
		for (int i = 0; i < Goals.Count; i++)
		{
			_goals += Goals[i].Pack();
			if(i != (Goals.Count - 1))
			{
				_goals += TAG_SUB_SEPARATOR;
			}
		}
		
		// The goals field is last and gets no trailing '#', so splitting yields exactly nine
		// values.
		_data += _goals;
		
		return _data;
	}
	
	void UnPack(string _data)
	{
		string[] _values = _data.Split(TAG_SEPARATOR[0]);
		
		Id = _values[0];
		Width = int.Parse(_values[1]);
		Height = int.Parse(_values[2]);
		Theme = int.Parse(_values[3]);
		Message = _values[4];
		CompletedLevel = int.Parse(_values[5]);
		
		// Element 0 is the count and the items sit at 1..count; "0%" splits into ["0", ""], so the
		// loop does not run.
		string[] _doors = _values[6].Split(TAG_SUB_SEPARATOR[0]);
		int _numberDoors = int.Parse(_doors[0]);
		Doors = new List<DoorData>();
		for (int i = 0; i < _numberDoors; i++)
		{
			Doors.Add(new DoorData(_doors[(i + 1)]));
		}
		
		string[] _chests = _values[7].Split(TAG_SUB_SEPARATOR[0]);
		int _numberChests = int.Parse(_chests[0]);
		Chests = new List<ChestData>();
		for (int i = 0; i < _numberChests; i++)
		{
			Chests.Add(new ChestData(_chests[(i + 1)]));
		}
		
		string[] _goals = _values[8].Split(TAG_SUB_SEPARATOR[0]);
		int _numberGoals = int.Parse(_goals[0]);
		Goals = new List<GoalData>();
		for (int i = 0; i < _numberGoals; i++)
		{
			Goals.Add(new GoalData(_goals[(i + 1)]));
		}
	}
	
	/// <summary>
	/// Linear search by door Id that returns the first match, or null if no door has that Id.
	/// </summary>
	DoorData GetDoor(int _id)
	{
		for (int i = 0; i < Doors.Count; i++)
		{
			if(Doors[i].Id == _id)
			{
				return Doors[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// _door is a list index, not a door Id; an out-of-range index returns Vector2.zero. Example:
	/// Width 10, CellSizeProportional 4, FactorScale 1 gives a world width of 40. Scale 5 gives a
	/// cell of 20 and a map width of 200. A door at x=20 maps to 20*200/40+10=110, and the returned
	/// x is center.x+200-110 = center.x+90, so x is mirrored.
	/// </summary>
	public Vector2 GetDoorPosition(int _door, float _scale, Vector2 _center)
	{
		if(_door < 0 || _door >= Doors.Count)
		{
			return Vector2.zero;
		}
		
		Vector3 _doorPosition = Doors[_door].Position;
		float _sizeMapX = Width * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		float _sizeMapZ = Height * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		
		Vector3 _size = GetSize(_scale);
		int _nX = (int)(_doorPosition.x * _size.x / _sizeMapX + _size.z/2);
		int _nZ = (int)(_doorPosition.z * _size.y / _sizeMapZ - _size.z/2);
		
		return new Vector2(_center.x + _size.x - _nX, _center.y + _nZ);
	}
	
	/// <summary>
	/// Same mapping as the overload above, but the result is relative to the map's top-left corner
	/// instead of offset by a center.
	/// </summary>
	public Vector2 GetDoorPosition(int _door, float _scale)
	{
		if(_door < 0 || _door >= Doors.Count)
		{
			return Vector2.zero;
		}
		
		Vector3 _doorPosition = Doors[_door].Position;
		float _sizeMapX = Width * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		float _sizeMapZ = Height * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		
		Vector3 _size = GetSize(_scale);
		int _nX = (int)(_doorPosition.x * _size.x / _sizeMapX + _size.z/2);
		int _nZ = (int)(_doorPosition.z * _size.y / _sizeMapZ - _size.z/2);
		
		return new Vector2(_size.x - _nX, _nZ);
	}
	
	public Vector2 GetDoorPositionByID(int _door, float _scale)
	{
		DoorData _doorData = GetDoor(_door);
		
		// GetDoor looks doors up by their Id, so only an Id with no door returns zero.
		if(_doorData == null)
		{
			return Vector2.zero;
		}
		Vector3 _doorPosition = _doorData.Position;
		float _sizeMapX = Width * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		float _sizeMapZ = Height * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		
		Vector3 _size = GetSize(_scale);
		int _nX = (int)(_doorPosition.x * _size.x / _sizeMapX + _size.z/2);
		int _nZ = (int)(_doorPosition.z * _size.y / _sizeMapZ - _size.z/2);
		
		return new Vector2(_size.x - _nX, _nZ);
	}
	
	/// <summary>
	/// The cell size is truncated to an int before multiplying: 4*5.5 gives 22, so the map is
	/// Width*22 by Height*22, and z carries the cell size itself.
	/// </summary>
	public Vector3 GetSize(float _scale)
	{
		int _cellSize = (int)(GameLevelManager.Instance.CellSizeProportional * _scale);
		return new Vector3(Width * _cellSize, Height * _cellSize, _cellSize);
	}
	
	/// <summary>
	/// Opens every chest with a matching ID, not just the first one.
	/// </summary>
	public void OpenChest(string _id)
	{
		for (int i = 0; i < Chests.Count; i++)
		{
			ChestData _chest = Chests[i];
			if(_chest.ID == _id)
			{
				_chest.OpenChestData();
			}
		}
	}
	
	/// <summary>
	/// Only the first chest with a matching ID is asked; false when no chest matches.
	/// </summary>
	public bool HasBeenOpened(string _id)
	{
		for (int i = 0; i < Chests.Count; i++)
		{
			ChestData _chest = Chests[i];
			if(_chest.ID == _id)
			{
				return _chest.HasBeenOpened();
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Only the first matching chest answers; false when none matches.
	/// </summary>
	public bool ExistsChest(string _id)
	{
		for (int i = 0; i < Chests.Count; i++)
		{
			ChestData _chest = Chests[i];
			if(_chest.ID == _id)
			{
				return _chest.ExistsChest();
			}
		}
		
		return false;
	}
	
	public void UpdateChestsAvailables()
	{
		for (int i = 0; i < Chests.Count; i++)
		{
			ChestData _chest = Chests[i];
			_chest.UpdateAvailable();
		}
	}
	
	/// <summary>
	/// Returns the Copy() of each goal whose CheckGoal returns true for this call; the list is
	/// empty when none does.
	/// </summary>
	public List<GoalData> CheckGoals(bool _doorReached)
	{
		List<GoalData> _doneGoals = new List<GoalData>();
		
		for (int i = 0; i < Goals.Count; i++)
		{
			GoalData _goal = Goals[i];
			if(_goal.CheckGoal(_doorReached))
			{
				_doneGoals.Add(_goal.Copy());
			}
		}
		
		return _doneGoals;
	}
	
	public List<GoalData> GetGoals()
	{
		List<GoalData> _goals = new List<GoalData>();
		
		for (int i = 0; i < Goals.Count; i++)
		{
			GoalData _goal = Goals[i];
			if(_goal.DisplayableGoal())
			{
				_goals.Add(_goal.Copy());
			}
		}
		
		return _goals;
	}
	
	/// <summary>
	/// Returns true for an empty Goals list.
	/// </summary>
	public bool AllGoalsDone()
	{
		bool _allDone = true;
		
		for (int i = 0; i < Goals.Count; i++)
		{
			GoalData _goal = Goals[i];
			if(!_goal.Done)
			{
				_allDone = false;
			}
		}
		
		return _allDone;
	}
	
	/// <summary>
	/// Only the first TROLLS goal receives the troll; false when the level has no such goal.
	/// </summary>
	public bool AddTroll(string _id, int _type)
	{
		for (int i = 0; i < Goals.Count; i++)
		{
			GoalData _goal = Goals[i];
			if(_goal.Type == GoalData.TROLLS)
			{
				return _goal.AddTroll(_id, _type);
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns a Copy() of the first TROLLS goal, or null when none exists.
	/// </summary>
	public GoalData GetTrolls()
	{
		for (int i = 0; i < Goals.Count; i++)
		{
			GoalData _goal = Goals[i];
			if(_goal.Type == GoalData.TROLLS)
			{
				return _goal.Copy();
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses IMGUI calls, so it must run during an OnGUI pass; the map rectangle starts at _center
	/// as its top-left corner.
	/// </summary>
	public void Render(Vector2 _center, float _scale, bool _playerIsInLevel)
	{	
		if(m_internalIterator < 100)
		{
			m_internalIterator++;
		}
		
		float _sizeMapX = Width * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		float _sizeMapZ = Height * (GameLevelManager.Instance.CellSizeProportional * GameLevelManager.Instance.FactorScale);
		
		Vector3 _size = GetSize(_scale);
		int _nX, _nZ;
		int _positionX = (int)(_center.x);
		int _positionY = (int)(_center.y);
		
		Rect _rectBorder = new Rect(_positionX, _positionY, _size.x, _size.y);
		Rect _rectIconBorder = new Rect(_positionX, _positionY, _size.x, _size.y);
		// Themes 0 to 3 pick a background; any other value draws none, but the button below still
		// works.
		switch(Theme)
		{
			case 0:
				GUI.DrawTexture(_rectIconBorder, WorldEngine.Instance.MapLevelDesert);
				break;
			case 1:
				GUI.DrawTexture(_rectIconBorder, WorldEngine.Instance.MapLevelForest);
				break;
			case 2:
				GUI.DrawTexture(_rectIconBorder, WorldEngine.Instance.MapLevelCave);
				break;
			case 3:
				GUI.DrawTexture(_rectIconBorder, WorldEngine.Instance.MapLevelTemple);
				break;
		}
		
		//Current level
		if(_playerIsInLevel)
		{
			GUI.DrawTexture(_rectIconBorder, WorldEngine.Instance.MapBackgroundLevelPlayer);
		}
		// An invisible button covers the whole tile; the click sound plays either way, but the
		// level changes only while MovedMap is false.
		if(GUI.Button(_rectIconBorder, string.Empty))
		{
			Debug.Log("MapLevel::Render::PRESSED BUTTON LEVEL="+Id);
			SoundController.Instance.PlaySoundSelection();
			if (!GameMapManager.Instance.MovedMap)
			{
				WorldEngine.Instance.ChangeToChallenges(Id);
			}
		}

		for (int i = 0; i < Doors.Count; i++)
		{
			DoorData _door = Doors[i];
			
			_nX = (int)(_door.Position.x * _size.x / _sizeMapX + _size.z/2);
			_nZ = (int)(_door.Position.z * _size.y / _sizeMapZ - _size.z/2);
			
			Rect _rectDoor = new Rect(_positionX + _size.x - _nX, _positionY + _nZ, 1 * _size.z, 1 * _size.z);
						
			// The door with Id 0 gets the challenge sprite; all other doors get the normal one.
			if(_door.Id == 0)
			{
				GUI.DrawTexture(_rectDoor, WorldEngine.Instance.MapDoorSpriteChallenge);
			}
			else
			{
				GUI.DrawTexture(_rectDoor, WorldEngine.Instance.MapDoorSpriteNormal);
			}
		}
		// Availability is refreshed first so that the IsAvailable checks below see current values.
		UpdateChestsAvailables();
		bool _showChest = false;
		long _timeRemaining = -1;
		for (int i = 0; i < Chests.Count; i++)
		{
			ChestData _chest = Chests[i];
			if(_chest.IsAvailable == 1)
			{
				_showChest = true;
			}
			else
			{
				// 3600 minus the time since that chest was last opened; a positive value means it
				// is still waiting. Each unavailable chest overwrites the value, so the last one
				// in the list decides.
				_timeRemaining = 3600 - (Global.GetTimestamp() - _chest.TimestampLastOpened);
			}
		}
		
		if(GameMapManager.Instance.ScaleMap >= 0.3f && _timeRemaining > 0)
		{
			int _widthTime = (int)(2*_size.x/3);
			int _heightTime = 60;
			Rect _rectTime = new Rect(_positionX + (_size.x - _widthTime)/2 , _positionY, _widthTime, _heightTime);
		}
		// A ScaleMap of 0.4 gives a factor of 1, so icons scale relative to that zoom.
		float _scaleMap = GameMapManager.Instance.ScaleMap/0.4f;
		//Draw goals
		int _sizeGoal = Screen.width / 60;
		_sizeGoal = (int)(_sizeGoal * _scaleMap);
		// Centers the row of stars: a width of 200 with 3 goals of size 20 starts 70 pixels in.
		int _positionXGoal = (int)(_rectBorder.x + (_rectBorder.width - (Goals.Count*_sizeGoal))/2);
		int _positionYGoal;
		// When a chest is shown, the stars move below the middle to leave room for it above;
		// otherwise they are centered vertically.
		if(_showChest)
		{
			_positionYGoal = (int)(_rectBorder.y + (_rectBorder.height/2 + _sizeGoal));
		}
		else
		{
			_positionYGoal = (int)(_rectBorder.y + (_rectBorder.height - _sizeGoal) / 2);
		}
		for (int i = 0; i < Goals.Count; i++)
		{
			GoalData _goal = Goals[i];
			Rect _rectGoal = new Rect(_positionXGoal, _positionYGoal, _sizeGoal, _sizeGoal);
			GUI.DrawTexture(_rectGoal, (_goal.Done)?WorldEngine.Instance.StarCompleteChallenge:WorldEngine.Instance.StarShadowChallenge);
			_positionXGoal += _sizeGoal; //Separates the star
		}
		
		//Draw chest
		if(_showChest || _timeRemaining > 0)
		{
			int _sizeChest = Screen.width / 30;
			_sizeChest = (int)(_sizeChest * _scaleMap);
			int _positionXChest = (int)(_rectBorder.x + (_rectBorder.width - _sizeChest)/2);
			int _positionYChest = _positionYGoal;
			// The chest or clock sits 1.1 of its own size above the star row and is centered
			// horizontally.
			_positionYChest = (int)(_positionYChest - (1.1f*_sizeChest));
			
			Rect _rectChest = new Rect(_positionXChest, _positionYChest, _sizeChest, _sizeChest);
			if(_showChest)
			{
				GUI.DrawTexture(_rectChest, WorldEngine.Instance.MapChestSprite);
			}
			else if(_timeRemaining > 0)
			{
				GUI.DrawTexture(_rectChest, WorldEngine.Instance.MapClockSprite);
			}
		}
	}
}
