/*
 * Holds one scripted step for an actor, read from an XML node, and carries it out when the owner
 * calls Run each update. Init parses the id, position, type, duration in milliseconds, blocking
 * and consuming flags and a data string. CheckCompleted, CheckConsume and CheckBlock compare a
 * caller-supplied current time with an accumulated start time plus that duration. Run dispatches
 * on the type: one-shot types act when m_iterator is 1 and then set m_isCompleted, while types
 * such as IF, SET, KILL, GO, STAY and LOOK act on every call. GO moves the actor's rigidbody in a
 * straight line or along A* waypoints, and Reset clears the iterator, waypoints and completion
 * flag so a step can start over.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime;
public class ActionGame{
	
	/// <summary>
	/// Names are matched exactly against the XML type attribute, and GetType returns the array
	/// index, so this order must stay in step with the TYPE_ constants below; for example "GO" sits
	/// at index 5, which is TYPE_GO.
	/// </summary>
	public readonly string[] TYPE_ACTIONS={"++REFERENCE",
											"IF",
											"SET",
											"CLEAR_ACTIONS",
											"SET_POSITION",
											"GO",
											"STAY",
											"LOOK",
											"SLEEP",
											"KILL",
											"CAMERA",
											"DESTROY",
											"NUMBER",
											"MESSAGE",
											"RECALCULATE",
											"TRACK",
											"ACTION",
											 "BOXCOLLIDER",
											 "FEEDBACK"};
	//Types ACTIONS
	public const int TYPE_REFERENCE=0;
	public const int TYPE_IF=1;
	public const int TYPE_SET=2;
	public const int TYPE_CLEAR_ACTIONS=3;
	public const int TYPE_SET_POSITION=4;
	public const int TYPE_GO=5;
	public const int TYPE_STAY=6;
	public const int TYPE_LOOK=7;
	public const int TYPE_SLEEP=8;
	public const int TYPE_KILL=9;
	public const int TYPE_CAMERA=10;
	public const int TYPE_DESTROY=11;
	public const int TYPE_NUMBER=12;
	public const int TYPE_MESSAGE=13;
	public const int TYPE_RECALCULATE=14;
	public const int TYPE_TRACK=15;
	public const int TYPE_ACTION=16;
	public const int TYPE_BOXCOLLIDER=17;
	public const int TYPE_FEEDBACK=18;
	
	//ATTRIBUTES
	private string m_id;
	public Vector3 m_position;
	private int m_type;
	/// <summary>
	/// Duration in milliseconds, used by the timing checks, by GO's interpolation and by CAMERA's
	/// travel time; Init zeroes it for types that are not timed.
	/// </summary>
	private int m_time;
	/// <summary>
	/// True when the XML stop attribute is "BLOCK"; it is reported through Stop and CheckBlock.
	/// </summary>
	private bool m_stop;
	private bool m_consume;
	private string m_data;
	/// <summary>
	/// Counts Run calls up to a cap of 100; a value of 1 marks the first call after construction or
	/// Reset, which one-shot types use to act exactly once.
	/// </summary>
	private int m_iterator;
	/// <summary>
	/// Unit direction and length of the current GO leg: either the straight line to the target or
	/// the segment between two waypoints.
	/// </summary>
	private Vector3 m_directionNextWaypoint;
	private float m_totalDistanceWaypoint;
	/// <summary>
	/// Cached result of getFinalPosition; once m_isFinalPosition is true, the first overload
	/// returns this cache and the second returns its argument untouched.
	/// </summary>
	private Vector3 m_finalPosition;
	private bool m_isFinalPosition;
	/// <summary>
	/// Set by one-shot types after their first run; Run then returns -1 without acting until Reset.
	/// </summary>
	private bool m_isCompleted;
	//
	private List<IfCondition> m_conditions;
	/// <summary>
	/// Built by InitializeIf from m_data for IF steps and released in Destroy.
	/// </summary>
	private List<IfAction> m_actions;
	//
	private List<Vector3> m_waypoints;
	/// <summary>
	/// A* path for a GO whose direct path is obstructed, null while moving in a straight line;
	/// m_currentWaypoint indexes the end point of the current leg.
	/// </summary>
	private int m_currentWaypoint;
	/// <summary>
	/// m_timeAcumWaypoint is the start time of the current leg (leg index times leg duration);
	/// m_timeAcumFraction is the real time spent on the current leg, in milliseconds.
	/// </summary>
	private float m_timeAcumWaypoint;
	private float m_timeAcumFraction;
	/// <summary>
	/// Counted up per frame on a leg and handed to Global.LogicAlineation; it is reset to 0 on a
	/// new leg and set to 100 at the start of GO.
	/// </summary>
	private int m_iteratorWaypoint;
	private bool m_characterIsAligned;
	
	//CONSTRUCTOR
	public ActionGame(Actor _actor, XmlNode _actionXML){
		
		// A null node leaves every field at its default, and Init can still be called later with a
		// node.
		if(_actionXML != null)
			Init(_actor, _actionXML, -1);
	}
	
	public String GetActionName(int _index){
		
		return TYPE_ACTIONS[_index];
	}
	
	//GETTERS & SETTERS
	public string Id{
	
		get{
		
			return m_id;
		}
	}
	public Vector3 Position{
	
		get{
		
			return m_position;
		}
	}
	public int Type{
		
		get{
			
			return m_type;
		}
	}
	public int MyTime{
		
		get{
			
			return m_time;
		}
		set{
			
			m_time=value;
		}
	}
	public bool Stop{
	
		get{
	
			return m_stop;
		}
	}
	public bool Consume{
	
		get{
		
			return m_consume;
		}
		set{
			
			m_consume=value;
		}
	}
	public string Data{
	
		get{
		
			return m_data;
		}
	}
	public int Iterator{

		 get{

			return m_iterator;
		}
	}
	
	/// <summary>
	/// _yFixed replaces the height read from the z attribute unless it is -1, and the constructor
	/// passes -1. Each attribute is read through .Value, so a missing attribute makes the indexer
	/// return null and that read throw.
	/// </summary>
	public void Init(Actor _actor, XmlNode _actionXML, float _yFixed){
		
		m_id=_actionXML.Attributes["id"].Value;
		//Position
		float zValue=(int.Parse(_actionXML.Attributes["z"].Value))*GameLevelManager.Instance.FactorScale;
		if(_yFixed!=-1){
			zValue=_yFixed*GameLevelManager.Instance.FactorScale;
		}
		// The XML z becomes the vector's y (height) and the XML y becomes its z; for example x=3,
		// y=4, z=1 with FactorScale 2 gives (AdaptXCoordinate(6), 2, 8).
		m_position=new Vector3(GameLevelManager.Instance.AdaptXCoordinate((int.Parse(_actionXML.Attributes["x"].Value))*GameLevelManager.Instance.FactorScale),
					zValue,
					(int.Parse(_actionXML.Attributes["y"].Value))*GameLevelManager.Instance.FactorScale);
		//Type
		string typeName=_actionXML.Attributes["type"].Value;		
		// An unknown type name gives -1, which matches no case in Run, so such a step does nothing
		// there.
		m_type=this.GetType(_actionXML.Attributes["type"].Value);
		//Time
		m_time=int.Parse(_actionXML.Attributes["time"].Value);
		// Only these timed types keep the XML time; every other type gets 0, so its completion
		// window closes at the accumulated start time itself.
		if(typeName!="GO" && typeName!="STAY" &&typeName!="LOOK" && typeName!="CAMERA" && typeName!="TRACK" && typeName!="SLEEP" && typeName!="RECALCULATE" && typeName!="ACTION" ){
			
			m_time=0;
		}
		// SET always lasts 200 ms whatever the XML says, and Run applies it on every call it
		// receives.
		if(typeName=="SET"){
		
			m_time=200;
		}
		//save waypoints
		if(typeName=="GO" || typeName=="STAY" || typeName=="SET_POSITION"){
		
			// Position steps append their target to the actor's recorded waypoint list, so the
			// list grows each time Init runs for one of them.
			_actor.WaypointsRecorded.Add(new Vector3(m_position.x,m_position.y,m_position.z));
		}
		//Stop
		m_stop=_actionXML.Attributes["stop"].Value.Equals("BLOCK");
		//Consume
		m_consume=_actionXML.Attributes["consume"].Value.Equals("CONSUME");
		//Data
		m_data=_actionXML.Attributes["data"].Value;
		// Spaces are stripped from structured data so tokens compare exactly; MESSAGE and FEEDBACK
		// keep them because their fragments are passed on as text to the message and feedback
		// screens.
		if(m_type!=TYPE_MESSAGE && m_type!=TYPE_FEEDBACK)
			m_data=m_data.Replace(" ", string.Empty);
		//not let to calculate final position
		m_isFinalPosition=false;
	}
	
	
	/// <summary>
	/// Releases the IF condition and action lists; a later IF run would parse them again from
	/// m_data, because InitializeIf only skips parsing when the lists are not null.
	/// </summary>
	public void Destroy(){
		
		if(m_conditions!=null){
			for(int i=0; i<m_conditions.Count; i++){
				
				m_conditions[i].Destroy();
			}
			m_conditions.Clear();
			m_conditions=null;
		}
		if(m_actions!=null){
			
			for(int i=0; i<m_actions.Count; i++){
				
				m_actions[i].Destroy();
			}
			m_actions.Clear();
			m_actions=null;	
		}
	}
	
		
	//PRIVATE METHODS
	private void RunSet(Actor _actor, string _data){
		
		// Expects PROPERTY,ID,VALUE, e.g. "STATE,OWN,OPEN". A wrong count is logged and nothing is
		// set.
		string[] dataElements=_data.Split(',');
		//we need the next format
		//PROPERTY,ID,VALUE	
		if(dataElements.Length!=3){
			Debug.LogError("Action::RunSet::Error parameters. ACTOR("+_actor.Id+"), TYPE="+_actor.Type);
			return;
		}
		
		// Only the STATE property is handled, and any other first field is ignored. OWN targets
		// the running actor; any other id is looked up on the game board and skipped when it is
		// not found.
		switch(dataElements[0]){
			
			case "STATE": //change the state
				if(dataElements[1]=="OWN"){
					
					_actor.ChangeState(dataElements[2]);
				}else{
					
					Actor aux=WorldEngine.Instance.MyGameBoard.GetActor(dataElements[1]);
					if(aux!=null){
						
						aux.ChangeState(dataElements[2]);
					}
				}
				break;
		}
	}
	
	/// <summary>
	/// Linear, case-sensitive search of TYPE_ACTIONS that returns the matching index or -1.
	/// </summary>
	private int GetType(string _value){
		
		int retorno=-1;
		
		for(int i=0; i<TYPE_ACTIONS.Length; i++){
		
			if(_value.Equals(TYPE_ACTIONS[i])){
			
				return i;
			}
		}
		
		return retorno;
	}
	
	/// <summary>
	/// Prepares the step to run again from its first call; m_isFinalPosition is left as it is, so a
	/// cached target stays in place.
	/// </summary>
	public void Reset(){
		
		m_iterator=0;
		m_waypoints=null;
		m_isCompleted=false;
	}
	public bool isPositionAction(){
		
		return (m_type==TYPE_SET_POSITION || m_type==TYPE_GO || m_type==TYPE_STAY);
	}
	public bool isGoAction(){
		
		return (m_type==TYPE_GO);
	}
	public bool isQuietAction(){
		
		return (m_type==TYPE_STAY || m_type==TYPE_LOOK || m_type==TYPE_SLEEP);
	}
	
	/// <summary>
	/// Done once the current time reaches start plus duration, or earlier when a one-shot has
	/// already run; for example, start 1000 and MyTime 500 complete at 1500.
	/// </summary>
	public bool CheckCompleted(Actor _actor, int _currentTime, int _timeAcum){
		
		return (_currentTime>=(_timeAcum+MyTime) || m_isCompleted);
	}
	//
	public bool CheckConsume(Actor _actor, int _currentTime, int _timeAcum){
		
		// Consuming is reported only after the duration has elapsed, at the same moment
		// CheckCompleted turns true by time.
		if(_currentTime>=(_timeAcum+MyTime)){
		
			return m_consume;
		}
		return false;
	}
	
	public bool CheckBlock(Actor _actor, int _currentTime, int _timeAcum){

		// Blocking applies over the closed window from start to start plus duration; with MyTime 0
		// that is only the instant where _currentTime equals _timeAcum.
		if(_timeAcum <= _currentTime && _currentTime <= (_timeAcum+MyTime)){
	
			return m_stop;
		}
		return false;
	}
	
	/// <summary>
	/// Converts the stored corner position into the point the actor is placed at and caches it.
	/// Alignable actors are only lifted by half their height; others are offset by half their size
	/// on every axis, and tile actors also get half a cell on x and z while keeping y unchanged.
	/// </summary>
	public Vector3 getFinalPosition(Actor _actor){
		//if there is not any change
		if(_actor.IsAlignable){
			if(m_isFinalPosition){
			
				return m_finalPosition;
			}
			float finalX=m_position.x;
			float finalY=m_position.y+_actor.Size.y/2;
			float finalZ=m_position.z;
			
			m_finalPosition=new Vector3(finalX, finalY, finalZ);
			m_isFinalPosition=true;
			return m_finalPosition;
		}else{			
			if(m_isFinalPosition){
			
				return m_finalPosition;
			}
			float finalX=m_position.x+_actor.Size.x/2;
			float finalY=m_position.y+_actor.Size.y/2;
			float finalZ=m_position.z+_actor.Size.z/2;
			
			if(_actor.IsTiles){
				finalX=m_position.x+_actor.Size.x/2+GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale/2;
				finalY=m_position.y;
				finalZ=m_position.z+_actor.Size.z/2+GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale/2;
			}
			
			m_finalPosition=new Vector3(finalX, finalY, finalZ);
			m_isFinalPosition=true;
			return m_finalPosition;
		}
	}
	
	/// <summary>
	/// While the shared flag is clear, this offsets _reference by half the actor's size and caches
	/// it; once the flag is set, _reference comes back unchanged. GO clears the flag after changing
	/// leg, so the following call offsets the new end point.
	/// </summary>
	public Vector3 getFinalPosition(Actor _actor, Vector3 _reference){
		
		if(m_isFinalPosition){
			
			return _reference;
		}
		float finalX=_reference.x+_actor.Size.x/2;
		float finalY=_reference.y+_actor.Size.y/2;
		float finalZ=_reference.z+_actor.Size.z/2;
		
		m_finalPosition=new Vector3(finalX, finalY, finalZ);
		m_isFinalPosition=true;
		return m_finalPosition;
	}
	
	/// <summary>
	/// Undoes the x offset of getFinalPosition by subtracting the full width (plus half a cell for
	/// tiles), so the net result is the stored x minus half the width: x 10 and width 2 give 11
	/// from getFinalPosition, then 9 here.
	/// </summary>
	private float GetCorrectedPositionX(Actor _actor, float _x){
	
		if(_actor.IsTiles){
			return _x-_actor.Size.x-GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale/2;
		}
		return _x-_actor.Size.x;
	}
	
	/// <summary>
	/// Removes only the half cell for tiles, so z keeps the half-depth offset added by
	/// getFinalPosition; non-tile actors get z back unchanged.
	/// </summary>
	private float GetCorrectedPositionZ(Actor _actor, float _z){
	
		if(_actor.IsTiles){
			return _z-GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale/2;
		}
		return _z;
	}
	
	/// <summary>
	/// The setter ignores the value it is given and always clears the list.
	/// </summary>
	public List<Vector3> Waypoints{
	
		get{
		
			return m_waypoints;
		}
		set{
	
			m_waypoints=null;
		}
	}
	
	/************************************
	* IF CONTROLLER
	*/
	private void InitializeIf(Actor _actor){
		
		//skip if already initialize
		if(m_conditions!=null){
			return;
		}
		// Either list existing means parsing has already run, so an IF step parses its data only
		// once until Destroy clears both lists.
		if(m_actions!=null){
			return;
		}
		//conditions are chincked in this format
		//COORDINATES,69,97:RANGE:2 and STATE,OFF AND something
		//get string with the conditions
		string conditionsData=m_data.Substring(m_data.IndexOf("-CONDITIONS:")+12,
										(m_data.IndexOf("-ACTIONS:"))-
										(m_data.IndexOf("-CONDITIONS:")+12));
		//split the conditions data
		string[] newStringsConditions=conditionsData.Split(new char[]{'.'});
		//fill the conditions
		m_conditions=new List<IfCondition>();
		// Conditions are the text between "-CONDITIONS:" (12 characters) and "-ACTIONS:", split on
		// '.'; pieces of two characters or fewer, such as the empty piece after a trailing dot,
		// are dropped.
		for(int index=0; index<newStringsConditions.Length; index++){
			
			string condition=newStringsConditions[index];
			if(condition.Length>2){
				
				m_conditions.Add(new IfCondition(_actor, condition));
			}
		}
		//actions will be like this
		//el,WP,dist:18
		string actionData=m_data.Substring(m_data.IndexOf("-ACTIONS:")+9,
										(m_data.IndexOf("-END."))-
										(m_data.IndexOf("-ACTIONS:")+9));
		//split the actions data
		string[] newStringsActions=actionData.Split(new char[]{'.'});
		//fill the actions
		m_actions=new List<IfAction>();
		// Actions are the text between "-ACTIONS:" (9 characters) and "-END.", split the same way;
		// for example "true,SET,STATE,OWN,OPEN." yields one action and an empty piece that is
		// dropped.
		for(int index=0; index<newStringsActions.Length; index++){
			
			string action=newStringsActions[index];
			if(action.Length>2){
				
				m_actions.Add(new IfAction(_actor, action));
			}
		}
	}
	/// <summary>
	/// Folds the conditions left to right with no precedence: a condition whose AndOperator is true
	/// is combined with &amp;&amp;, any other with ||, and an OR in first place starts from false
	/// instead of true. Short-circuiting skips Check once the result is settled; for example true
	/// AND, false OR, false AND gives true, then true, then false. An empty list yields true.
	/// </summary>
	private bool CheckConditions(){
		
		//initial condition is true
		bool retorno=true;
		for(int index=0; index<m_conditions.Count; index++){
			
			if(m_conditions[index].AndOperator){
				
				retorno=retorno && m_conditions[index].Check();
			}else{
				
				if(index==0){
				
					retorno=false;
				}
				retorno=retorno || m_conditions[index].Check();
			}
		}
		return retorno;
	}
	
	/// <summary>
	/// Each action receives the condition result and acts only if its own expected result matches.
	/// Because || short-circuits, once one action reports a change the later actions are not run on
	/// this call.
	/// </summary>
	private bool RunActions(bool _result){
		
		bool retorno=false;
		for(int index=0; index<m_actions.Count; index++){
			
			retorno=retorno || m_actions[index].Run(_result);
		}
		
		return retorno;
	}
	
	//RUNNER, PUBLIC METHOD
	public bool RunOnce(){
		
		// TRACK is the only type that reports true here.
		return (Type==TYPE_TRACK);
	}
	
	//RETURN TIME (-1 FOR CONTINUE; ELSE, CURRENT TIME) _collision[0]=x,_collision[1]=z,_collision[2]=y;
	public int Run(Actor _actor, int _time, Vector3 _pos, bool _thereIsLastPosition, int[] _collisions){
	
		
		// Returns 100 only when an IF step ran an action, and -1 in every other case. GO treats
		// _time as milliseconds since the step began, on the same scale as m_time.
		Vector3 start=new Vector3();
		Vector3 end=new Vector3();

		if(m_isCompleted){
		
			return -1;
		}
		//increment every cicle to identify the first time to undertand as a first one
		if(m_iterator<100)
			m_iterator++;
		
		switch(m_type){
			
			case TYPE_REFERENCE:
				//do nothing
				return -1;
				
			// Marks the level as having transport on every call and never completes.
			case TYPE_BOXCOLLIDER:
				WorldEngine.Instance.ThereIsTransportInLevel=true;
				return -1;
			
			// Rebuilds the game board's pathfinding once, on the first call.
			case TYPE_RECALCULATE:
				if(m_iterator==1){
					
					m_isCompleted=true;
					WorldEngine.Instance.MyGameBoard.RecalculatePathfinding();
				}
				return -1;
			
			case TYPE_ACTION:
				if(m_iterator==1){
					
					m_isCompleted=true;
					// Data is TARGET,ARGUMENT. CHALLENGES removes one of two chests and sets the
					// boss life from the challenge state: 8 units when all challenges are done, 4
					// otherwise. OWN means the running actor, and any other target is an actor id.
					string[] fragmentos=m_data.Split(new char[]{','});
					Actor a=null;
					if(fragmentos[0].Equals("CHALLENGES")){
						
						if(GameMapManager.Instance.AllGameChallengesDone()){
							
							WorldEngine.Instance.MyGameBoard.GetActor("CHEST0").Destroy();
							WorldEngine.Instance.BossLifeUnits=8;
						}else{
							
							WorldEngine.Instance.MyGameBoard.GetActor("CHEST1").Destroy();
							WorldEngine.Instance.BossLifeUnits=4;
						}
						
					}else{
						if(fragmentos[0].Equals("OWN"))
							a=_actor;
						else
							a=WorldEngine.Instance.MyGameBoard.GetActor(fragmentos[0]);
						
						if(a!=null){
							
							// An actor that does not implement IUnit is skipped.
							IUnit aux=a as IUnit;
							if(aux!=null){
								aux.ApplyGenericAction(new object[]{fragmentos[1]});
							}
						}
					}
				}
				return -1;
			
			case TYPE_TRACK:
						
				if(m_iterator==1){
					
					// The actor with id BOSS0 plays the boss attack sound when its track begins.
					if(_actor.Id=="BOSS0"){
		
						SoundController.Instance.PlaySoundFXAttackBoss();
					}
					
					m_isCompleted=true;
					// Data is OBJECT:<actor id>, which aims at that actor's current transform
					// position, or POSITION:x,y,z; any other shape leaves the actor untouched
					// while the step still completes.
					string[] fragmentos=m_data.Split(new char[]{':'});
					Vector3 aux=new Vector3(0,0,0);
					if(fragmentos.Length==2){
						
						switch(fragmentos[0]){
						
							case "OBJECT":								
								string gameObject=fragmentos[1];
								Actor track=WorldEngine.Instance.MyGameBoard.GetActor(gameObject);
								if(track!=null){
									
									_actor.SetTarget(track.Character.transform.position, 1);
								}
								break;
							case "POSITION":
								string[] coordinates=fragmentos[1].Split(new char[]{','});
								aux.x=int.Parse(coordinates[0]);
								aux.y=int.Parse(coordinates[1]);
								aux.z=int.Parse(coordinates[2]);
								// The second argument differs between object tracking (1) and
								// position tracking (SUPER_STATE_GO); positions are taken raw, without
								// FactorScale.
								_actor.SetTarget(aux, Actor.SUPER_STATE_GO);
								break;
						}
					}
				}
				return -1;

			case TYPE_NUMBER:
				
				if(m_iterator==1){
					
					m_isCompleted=true;
					// Data is <number>:OBJECT:<actor id> or <number>:POSITION:x,y,z; for example
					// 5:POSITION:3,0,4 adds the number 5 at unscaled (3,0,4).
					string[] fragmentos=m_data.Split(new char[]{':'});
					Vector3 aux=new Vector3(0,0,0);
					if(fragmentos.Length==3){
						int number=int.Parse(fragmentos[0]);
						switch(fragmentos[1]){
						
							case "OBJECT":								
								string gameObject=fragmentos[2];
								Actor numberActor=WorldEngine.Instance.MyGameBoard.GetActor(gameObject);
								if(numberActor!=null){
									
									WorldEngine.Instance.MyGameBoard.AddNumber(number, numberActor.Character.transform.position);
								}
								break;
							case "POSITION":
								string[] coordinates=fragmentos[2].Split(new char[]{','});
								aux.x=int.Parse(coordinates[0]);
								aux.y=int.Parse(coordinates[1]);
								aux.z=int.Parse(coordinates[2]);
								WorldEngine.Instance.MyGameBoard.AddNumber(number, aux);
								break;
						}
					}
				}
				return -1;
			
			case TYPE_MESSAGE:
				
				if(m_iterator==1){
					
					m_isCompleted=true;
					// For DOOR actors the text is stored as the current level's message and
					// logged, and the screen is shown only if the level's message was empty before
					// this call. Other actors skip the storing and show the screen whenever the
					// data has three fields, int:text:float, such as 2:Hello:1.5.
					string[] fragments=m_data.Split(new char[]{':'});
					bool result=true;
					bool enableFunction=true;
					if(_actor.Type=="DOOR"){
						
						if(GameMapManager.Instance.CurrentMapLevel.Message.Length>0){
						
							result=false;
						}
					}else{
					
						enableFunction=false;
					}
					if(enableFunction){
						
						GameMapManager.Instance.CurrentMapLevel.Message=m_data;
						GameDataManager.Instance.AddNewMessage(m_data);
					}
					if(result && fragments.Length==3){
						
						WorldEngine.Instance.CreateMessageScreen(int.Parse(fragments[0]), fragments[1], float.Parse(fragments[2]), true);
					}
				}
				return -1;
				
			case TYPE_FEEDBACK:
				
				if(m_iterator==1){
					
					m_isCompleted=true;
					// The screen appears at most once while GameDataManager.Steam is false, and
					// then the flag is set; the text is the second colon-separated field, so the
					// data needs at least one colon.
					string[] fragmentos=m_data.Split(new char[]{':'});
					if(!GameDataManager.Instance.Steam){
						WorldEngine.Instance.CreateFeedbackScreen(fragmentos[1]);
						GameDataManager.Instance.Steam=true;
					}

				}
				return -1;
		
			
			case TYPE_CAMERA:
				
				if(m_iterator==1){
					
					m_isCompleted=true;
					// m_time is in milliseconds, so 1500 gives a 1.5 second camera travel, either
					// to an actor (OBJECT:<id>) or to raw coordinates (POSITION:x,y,z).
					string[] fragmentos=m_data.Split(new char[]{':'});
					Vector3 aux=new Vector3(0,0,0);
					if(fragmentos.Length==2){
						
						switch(fragmentos[0]){
						
							case "OBJECT":								
								string gameObject=fragmentos[1];
								Actor camera=WorldEngine.Instance.MyGameBoard.GetActor(gameObject);
								if(camera!=null){
								
									WorldEngine.Instance.MyCamera.SetTravellingCamera(m_time/1000f, camera);
								}
								break;
							case "POSITION":
								string[] coordinates=fragmentos[1].Split(new char[]{','});
								aux.x=int.Parse(coordinates[0]);
								aux.y=int.Parse(coordinates[1]);
								aux.z=int.Parse(coordinates[2]);
								WorldEngine.Instance.MyCamera.SetTravellingCamera(m_time/1000f, aux);
								break;
						}
					}
				}
				return -1;
				
			case TYPE_DESTROY:
				
				if(m_iterator==1){
					
					m_isCompleted=true;
					// Data is the wall's x and z as integers, for example 4,7.
					string[] fragmentos=m_data.Split(',');
					int wallX=int.Parse(fragmentos[0]);
					int wallZ=int.Parse(fragmentos[1]);
					WorldEngine.Instance.MyGameBoard.DestroySolidWall(wallX, wallZ);
				}
				return -1;
				
			case TYPE_IF:
				//Update if on every update
				//we need to find out conditions and all the actions
				InitializeIf(_actor);
				// IF is never marked completed, so it is re-evaluated on every call and returns
				// 100 whenever at least one action reported a change.
				if(RunActions(CheckConditions()))
				{
					return 100;
				}
				return -1;
			
			case TYPE_SET:
				//VARIABLE , VALUE
				RunSet(_actor, m_data);
				return -1;
				
			case TYPE_KILL:
				
				// Runs on every call and is never marked completed. An enemy has its immunity
				// counter zeroed before KillMe(true), any other actor is destroyed, and an unknown
				// id does nothing.
				Actor actor=WorldEngine.Instance.MyGameBoard.GetActor(m_data);
				if(actor!=null){
					
					if(actor is Enemy){
						Enemy aux=(Enemy)actor;
						aux.InmunityCounter=0;
						aux.KillMe(true);
					}else{
						actor.Destroy();
					}
				
				}
				return -1;
				
			// Does nothing inside Run.
			case TYPE_CLEAR_ACTIONS:
				return -1;
				
			// Alignable actors are placed at the cached final point; others get the corrected
			// point, so x 10 with width 2 lands at 9.
			case TYPE_SET_POSITION:

				//first we need to take care with the height
				if(_actor.IsAlignable){
					Global.SetPosition(_actor.Character.transform, getFinalPosition(_actor));
				}else{
					Vector3 aux=getFinalPosition(_actor);
					Global.SetPosition(_actor.Character.transform, new Vector3(GetCorrectedPositionX(_actor, aux.x), aux.y, GetCorrectedPositionZ(_actor, aux.z)));
				}
				return -1;
			
			case TYPE_GO:
				
				// GO needs a previous position to start from; without one it does nothing and
				// returns -1.
				if(!_thereIsLastPosition){
					
					return -1;
				}
				Vector3 referenceGo=getFinalPosition(_actor);
				// On the first call this measures the straight leg to the target; alignable actors
				// ignore height, so they move in the XZ plane.
				if(m_iterator==1){
					
					//first we need to know direction to go
					if(_actor.IsAlignable){
						m_directionNextWaypoint=new Vector3(referenceGo.x-_pos.x, 0, referenceGo.z-_pos.z);
					}else{
						m_directionNextWaypoint=new Vector3(referenceGo.x-_pos.x, referenceGo.y-_pos.y, referenceGo.z-_pos.z);
					}
					//get distance
					m_totalDistanceWaypoint=m_directionNextWaypoint.magnitude;
					//first time we need to normalize
					m_directionNextWaypoint.Normalize();
					//reset to force the aligning in ActionGo
					m_iteratorWaypoint=100;
					// When the actor checks line of sight and the direct path is obstructed, both
					// points are converted to grid cells by truncating division by the cell size
					// (cell size 2 and x 5.5 give column 2), and an A* path replaces the straight
					// line.
					if(_actor.CheckCollisionView==true && !Global.CheckFreePath(referenceGo, _pos, new int[]{WorldEngine.Instance.LayerMaskSwitchNumber})){
						//we need to calculate waypoints
						int aX=(int)(referenceGo.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
						int aY=(int)(referenceGo.y/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
						int aZ=(int)(referenceGo.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
						int bX=(int)(_pos.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
						int bY=(int)(_pos.y/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
						int bZ=(int)(_pos.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
						
						m_waypoints= new List<Vector3>();
						// convert to row - col
						PathFindingMatrix.Instance.SearchAStar(bX, bZ, bY, aX, aZ, aY, m_waypoints, true, _collisions,false, -1);
						m_currentWaypoint=0;
						m_timeAcumWaypoint=0;
						m_timeAcumFraction=0;
						m_isFinalPosition=false;
						m_iteratorWaypoint=0;
					}
				}
				if(m_waypoints!=null){
					//we neeed to check ending
					if(m_currentWaypoint>=m_waypoints.Count){
						
						m_waypoints=null;
						return -1;
					}
				}
				
				//check if it works by waypoints
				if(m_waypoints!=null){
					
					m_iteratorWaypoint++;
					if(m_currentWaypoint==0)
						start=_pos;
					else
						start=m_waypoints[m_currentWaypoint-1];
					end=m_waypoints[m_currentWaypoint];
					end=getFinalPosition(_actor, end);
					// Each leg gets an equal share of m_time, so 3000 ms over 6 waypoints gives
					// 500 ms legs. Real frame time is added in milliseconds, and when a leg's
					// share is used up the next leg starts, except on the last leg, which keeps
					// its index.
					float fraccion=((float)m_time)/m_waypoints.Count;
					m_timeAcumFraction+=Time.deltaTime*1000;
					if(m_timeAcumFraction>=fraccion){
					
						if(m_currentWaypoint<m_waypoints.Count-1){

							m_currentWaypoint++;
							m_iteratorWaypoint=0;
						}
						// The leg's start time is recomputed from its index rather than summed,
						// and the alignment state is cleared so it starts over for the new leg.
						m_timeAcumWaypoint=m_currentWaypoint*fraccion;
						m_timeAcumFraction=0;
						if(m_currentWaypoint==0)
							start=_pos;
						else
							start=m_waypoints[m_currentWaypoint-1];
						start=getFinalPosition(_actor, start);
						end=m_waypoints[m_currentWaypoint];
						end=getFinalPosition(_actor, end);
						_actor.IsAligned=false;
						_actor.DirectionLeft=-1;
						m_isFinalPosition=false;
						m_characterIsAligned=false;
					}
					//recalculate direction of the next waypoint
					
					if(_actor.IsAlignable){
						// Both branches drop the height, so waypoint legs always move in the XZ
						// plane; the direction is recomputed every frame from the leg's endpoints.
						m_directionNextWaypoint=new Vector3(end.x-start.x, 0, end.z-start.z);
					}else{
						m_directionNextWaypoint=new Vector3(end.x-start.x, 0, end.z-start.z);
					}
					m_totalDistanceWaypoint=m_directionNextWaypoint.magnitude;
					m_directionNextWaypoint.Normalize();
					// Draws a green vertical marker at each remaining waypoint, visible in Unity's
					// Scene view.
					for(int p=m_currentWaypoint; p<m_waypoints.Count ;p++){
					
						Vector3 aux=m_waypoints[p];
						Debug.DrawLine(new Vector3(aux.x, (1)*GameLevelManager.Instance.FactorScale, aux.z), new Vector3(aux.x, 20*GameLevelManager.Instance.FactorScale, aux.z), Color.green);
					}
				}
				
				// Distance grows in proportion to time within the current leg: a 500 ms leg of
				// length 4 starting at 1000 ms gives 1.6 at _time 1200. Straight movement uses the
				// whole duration, so _time 750 of 1500 over 6 units gives 3.
				float distanceToGo=0;
				if(m_waypoints!=null)
					distanceToGo=(_time-m_timeAcumWaypoint)*(m_totalDistanceWaypoint)/(((float)m_time)/m_waypoints.Count);
				else{
				
					start=new Vector3(_pos.x, _pos.y, _pos.z);
					end=new Vector3(referenceGo.x, referenceGo.y, referenceGo.z);
					distanceToGo=(_time)*(m_totalDistanceWaypoint)/(m_time);
				}
				Vector3 destination;
				Vector3 destinationNormal;
				// Alignable actors keep their current height and move from the raw start; others
				// start from the corrected point, which undoes the offset from getFinalPosition.
				if(_actor.IsAlignable){

					destination=new Vector3(m_directionNextWaypoint.x*distanceToGo, 0, m_directionNextWaypoint.z*distanceToGo);
					destinationNormal=new Vector3(start.x, _actor.Character.transform.position.y, start.z)+destination;
				}else{

				
					destination=new Vector3(m_directionNextWaypoint.x*distanceToGo, m_directionNextWaypoint.y*distanceToGo, m_directionNextWaypoint.z*distanceToGo);
					destinationNormal=new Vector3(GetCorrectedPositionX(_actor, start.x), start.y, GetCorrectedPositionZ(_actor, start.z))+destination;
				}
				_actor.Character.GetComponent<Rigidbody>().MovePosition(destinationNormal);
				if(_actor.IsAlignable){
			
					// Alignment is requested only while the actor is farther than a tenth of a
					// cell from the leg's end on the XZ plane; end is passed with its y and z
					// swapped.
					if(Global.DistanceXZ(end, _actor.Character.transform.position)>GameLevelManager.Instance.CellSize/10f)
						Global.LogicAlineation(_actor, new Vector3(end.x, end.z, end.y), 0, 10*Time.deltaTime, false, m_iteratorWaypoint);
				}
				return -1;
				
			// Same placement as SET_POSITION, repeated on every call.
			case TYPE_STAY:
				
				//first we need to take care with the height
				if(_actor.IsAlignable){
					Global.SetPosition(_actor.Character.transform, getFinalPosition(_actor));
				}else{
					Vector3 aux=getFinalPosition(_actor);
					Global.SetPosition(_actor.Character.transform, new Vector3(GetCorrectedPositionX(_actor, aux.x), aux.y, GetCorrectedPositionZ(_actor, aux.z)));
				}
				return -1;
				
			case (TYPE_LOOK):
				// Turns toward the step's position on every call at a rate scaled by frame time;
				// swapping y and z hands back the XML y as the second component and the height as
				// the third.
				Global.LookAtAlineation(_actor, new Vector3(m_position.x, m_position.z, m_position.y), 10*Time.deltaTime);
				return -1;
				
			case (TYPE_SLEEP):
				
				// Does nothing in Run; only its duration matters, through the timing checks.
				return -1;
				
		}
		return -1;
	}
	
} //end of class
