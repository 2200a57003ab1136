using System.Collections.Generic;
using UnityEngine;
#if !UNITY_WEBPLAYER
#endif
using System;

public class Enemy : Actor, IUnit
{
	public const string TAG_ENEMY = "ENEMY";

	/***************************************
	* VALORES QUE SE DEFINEN POR GAME BOARD

	*/
	public const string TYPE_ENEMY = "ENEMY";
	public const string TYPE_MINOTAUR="MINOTAUR";
	public const string TYPE_WARLOCK="WARLOCK";
	public const string TYPE_ORC="ORC";
	public const string TYPE_GHOST="GHOST";
	public const string TYPE_SKELETON="SKELETON";
	public const string TYPE_WOLF="WOLF";
	public const string TYPE_BOSS="BOSS";
	/*****************************************/



	/*
	 * INSTANCE VARIABLE PROPERTIES
	 */

	protected List<string> m_nameDeathEnemies = new List<string>();
	protected float m_speedAttack = 100;
	protected bool m_isCrashable = true;
	protected int m_wanderTimes = -1;
	protected bool m_ignoreDeaths = true;
	protected int m_extraMove=150;

	protected Vector3 m_checkPosition = Vector3.zero;

	/****************************+
	 * Super States
	 */
	public const int SUPER_STATE_CHECK = 1;
	public const int SUPER_STATE_ATTACK = 2;
	public const int SUPER_STATE_DIE = 3;
	public const int SUPER_STATE_WANDER = 4;
	public const int SUPER_STATE_LOOK = 5;
	public const int SUPER_STATE_ALERT = 6;
	public const int SUPER_STATE_FALL = 7;
	public const int SUPER_STATE_FREE = 8;
	public const int SUPER_STATE_DAMAGE = 9;
	public const int SUPER_STATE_GAMEOVER = 10;

	/****************************
 * Animation States
 */
	public const int ANIMATION_IDLE = 0;
	public const int ANIMATION_WALK = 1;
	public const int ANIMATION_RUN = 2;
	public const int ANIMATION_ATTACK = 3;
	public const int ANIMATION_DIE = 4;
	public const int ANIMATION_DAMAGE = 5;
	public const int ANIMATION_ATTACK_2=6;

	/****************************
 * States of the kinds (Skeleton, Wolf, Warlock), as super state values
 */
	public const int STATE_LOAD = Actor.SUPER_STATE_ACTIONS;	// first frames on its actions
	public const int STATE_IDLE = SUPER_STATE_CHECK;
	public const int STATE_FOLLOW = SUPER_STATE_ATTACK;		// the chase (Warlock: the cast)
	public const int STATE_ATTACK = SUPER_STATE_GAMEOVER;	// the player is already dead
	public const int STATE_DIE = SUPER_STATE_DIE;
	public const int STATE_RECOVER = SUPER_STATE_LOOK;		// waits in place, then recovers
	public const int STATE_SUFER_ATTACK = SUPER_STATE_DAMAGE;

	/****************************
 * States of the kinds (Ghost, Minotaur, Orc)
 */
	public const int StateDetection = SUPER_STATE_CHECK;
	public const int StateAttack = SUPER_STATE_ATTACK;
	public const int StateDamage = SUPER_STATE_DAMAGE;
	public const int StateOnlySmash = SUPER_STATE_FREE;		// thrown by a wave: it only smashes
	public const int StateWait = SUPER_STATE_LOOK;

	/****************************
 * States of the Boss
 */
	public const int SUPERSTATE_CRAZY = SUPER_STATE_FREE;
	public const int SUPERSTATE_GOTHITED = SUPER_STATE_DAMAGE;
	public const int SUPERSTATE_GAME_OVER = SUPER_STATE_ATTACK;	// the chase that ends the game
	public const int SUPERSTATE_DEAD = SUPER_STATE_DIE;

	/****************************
 * Animation indexes of the kinds' AnimationStates
 */
	public const int STATE_ENEMY_IDLE = ANIMATION_IDLE;
	public const int STATE_ENEMY_RUN = ANIMATION_RUN;
	public const int STATE_ENEMY_HIT = ANIMATION_ATTACK;
	public const int AnimationStateRun = ANIMATION_RUN;
	public const int AnimationStateCharge = ANIMATION_RUN;
	public const int AnimationStateHit = ANIMATION_ATTACK;
	public const int AnimationStateShield = ANIMATION_ATTACK;




	protected int[] m_collisionTypesWithTransport;

	public int[] CollisionTypesWithTransport {
		get {
			return m_collisionTypesWithTransport;
		}
	}


	public bool IsCrashable {
		get {
			return m_isCrashable;
		}
	}

	override public void Init (string _id, Vector3 _pos,Vector3 _size, float _speed, string _type,string _states, string _data)
	{
		base.Init (_id,_pos,_size,_speed,_type,_states,_data);
		int[] collisionTypes = new int[8];
		collisionTypes[0] = 1;
		collisionTypes[1] = 3;
		collisionTypes[2] = 2;
		collisionTypes[3] = 4;
		collisionTypes[4] = 5;
		collisionTypes[5] = 6;
		collisionTypes[6] = 7;
		collisionTypes[7] = 8;
		InitCollisionTypes (collisionTypes);
		m_collisionTypesWithTransport = new int[9];

		m_collisionTypesWithTransport [0] = 1;
		m_collisionTypesWithTransport [1] = 3;
		m_collisionTypesWithTransport [2] = 2;
		m_collisionTypesWithTransport [3] = 4;
		m_collisionTypesWithTransport [4] = 5;
		m_collisionTypesWithTransport [5] = 6;
		m_collisionTypesWithTransport [6] = 7;
		m_collisionTypesWithTransport [7] = 8;
		m_collisionTypesWithTransport [8] = 9;
		m_isTransportable = true;
		m_life = 10;


		ApplyProperties (_data);
		//AnimationStates

		AnimationStates = new List<string> ();
		AnimationStates.Add ("Idle");
		AnimationStates.Add ("Walk");
		AnimationStates.Add ("Run");
		AnimationStates.Add ("Attack01-1");
		AnimationStates.Add ("Dead01");
		AnimationStates.Add ("Dead02");


		m_inmunityCounter = 2;
	}

	public void ApplyProperties(string _data) {
		string data = _data.Replace (" ", string.Empty);
		string [] properties = data.Split (new char [1] { '.' });
		for (int i = 0; i < properties.Length; i++) {
			String[] identifier = properties [i].Split (new char [1] { ',' });
			if (identifier.Length > 1) {
				switch (identifier [0]) {
				case "PROPERTY":
					switch (identifier [1]) {
					case "QUIET":
						m_stayQuietInPlace = true;
						break;
					case "WANDER":
						m_stayQuietInPlace=false;
						break;
					}
					break;
					case "FOLLOW_ATTACK":
					m_followAttack=bool.Parse(identifier [1]);
					break;
					case "KEEP_TRACKING":
					m_keepTracking = bool.Parse(identifier [1]);
					break;
					
				case "DELAY":
					m_delayAttack = int.Parse(identifier [1]);
					break;
				case "ATTACKSPEED":
					m_speedAttack = int.Parse(identifier [1]);
					break;
				case "MOVESPEED":
					m_factorSpeedModifier = int.Parse(identifier [1])/100f;
					break;
				case "IGNOREHOLES":
					m_dontBotherIfthereIsAPathJustGo = bool.Parse(identifier[1]);
					break;
				case "STOPWHENNOTREACHEABLE":
					m_stopIfTargetNotReachable = bool.Parse(identifier[1]);
					break;
				case "BAD_SHORCUT":
					m_badShortCut = bool.Parse(identifier[1]);
					if(m_badShortCut){
						m_applyShortcuts=false;
						m_rotationSpeed=20;
					}
					break;
				case "WANDER_TIMES":
					m_wanderTimes = int.Parse(identifier[1]);
					break;
				case "IGNOREDEATHS":
					m_ignoreDeaths = bool.Parse(identifier[1]);
					break;
				case "EXTRAMOVE":
					m_extraMove= int.Parse(identifier[1]);
					break;
				case "IGNORECRACKES":
					m_ignoreCrackers = bool.Parse(identifier[1]);
					break;
				case "BLOCK":
					switch (identifier [1]) {
					case "UP":
						m_moveBlockInDirection = Global.DIRECTION_UP;
						break;
					case "DOWN":
						m_moveBlockInDirection = Global.DIRECTION_DOWN;
						break;
					case "LEFT":
						m_moveBlockInDirection = Global.DIRECTION_LEFT;
						break;
					case "RIGHT":
						m_moveBlockInDirection = Global.DIRECTION_RIGHT;
						break;
					}
					break;
				}
			}
		}
	}
	override public void Destroy() {
		base.Destroy ();
		DestroyAlertedObject ();
	}
	public void ApplyDamage(int damage){
		m_life -= damage;
	}
	#region SuperLogicFunctions

	protected Vector3 m_randomPositionToLook;
	protected int m_timesLookRandom;
	protected bool m_disableDetection;



	void CheckPositionPlayer(){
		m_checkPosition.x = WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position.x;
		m_checkPosition.y = WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position.y;
		m_checkPosition.z = WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position.z;
	}
	protected virtual float DetectPlayer(bool _ignoreStateAttack){
		if (m_superState == SUPER_STATE_DIE || m_superState == SUPER_STATE_ATTACK || m_superState == SUPER_STATE_FALL || m_superState == SUPER_STATE_DAMAGE) {
			if(!_ignoreStateAttack){
				return -1;
			}
		}
		if(m_disableDetection){
			return -1;
		}

		if(WorldEngine.Instance.MyGameBoard.MyPlayer != null){
			if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().Invisibility){
				return -1;
			}
			float distance = Global.IsInsideCone(this,WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,m_viewDistance,m_angleView);
			if(distance>0){
				//Check if the enemy has free way to player simulating vision
				if(CheckFreePathLayer(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,WorldEngine.Instance.LayerMaskHoleNumber)){
					WorldEngine.Instance.HasPlayerBeenDetected = true;
					return distance;
				}else{
					return -1;
				}
			}else{
				return -1;
			}
		}else{
			return -1;
		}
	}
	protected void PlayDetectionSound(){
		if(!m_playedDetection){
			m_playedDetection = true;
			m_timeAcumToPlaySound =0.5f;
			m_timeShowAlert = 1;
			SoundController.Instance.PlaySoundAlerted();

		}
	}
	protected float m_delayAttack=0;
	protected bool m_keepTracking = false;
	protected bool m_hasBeenDetectedOnce;

	protected bool m_followAttack=false;
	protected bool m_endAnyOtherAction = false;
	protected bool m_ignoreCrackers = false;
	protected bool m_playedDetection;

	private void DetectEnemyDeath() {
		if (m_superState == SUPER_STATE_DIE || m_superState == SUPER_STATE_ATTACK || m_superState==SUPER_STATE_FALL) {
			return;
		}
		if(!m_ignoreDeaths&&!m_stayQuietInPlace){
			if(!m_isAlerted){
				Enemy enemy = WorldEngine.Instance.MyGameBoard.GetEnemyDeathInRange(Character.transform.position,ViewDistance);
				if(enemy!=null && m_nameDeathEnemies.IndexOf(enemy.Id)==-1){
					if(CheckFreePathLayer(enemy.Character.transform.position,WorldEngine.Instance.LayerMaskHoleNumber)){
						float distanceEnemy = Global.IsInsideCone(this,enemy.Character.transform.position,m_viewDistance,m_angleView);
						if(distanceEnemy!=-1){
							SetTarget (enemy.Character.transform.position, SUPER_STATE_CHECK);
							m_nameDeathEnemies.Add (enemy.Id);
						}
					}


				}
			}
		}
	}
	protected bool CheckKeepTracking(float _distance) {
		if (_distance > 0) {
			m_hasBeenDetectedOnce = true;
		}
		return false;
		
	}
	//_distance = -1 if enemy doesn't have the player near
	protected Vector3 m_goalTargetAttack;//this Vector3 is for setting target, and keep tracking not changing it self
	protected virtual void CheckForPlayer(float _distance,bool _ignoreStateAttack) {
		if (m_superState == SUPER_STATE_DIE || m_superState == SUPER_STATE_ATTACK || m_superState == SUPER_STATE_FALL || m_superState == SUPER_STATE_DAMAGE) {
			if(!_ignoreStateAttack){
				return;
			}
		}
		if (CheckKeepTracking(_distance)) {
			return;
		}
		if (_distance > 0) {
			PlayDetectionSound();
			if(_distance<m_detectionDistance){
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform){
					m_positionRecover = new Vector3(Character.transform.position.x,Character.transform.position.y,Character.transform.position.z);
					ChangeSuperState (SUPER_STATE_LOOK);
				}else{
					m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
					m_goalTargetAttack.y = Character.transform.position.y;
					SetTarget(m_goalTargetAttack,SUPER_STATE_ATTACK);
				}


			}else{
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform||m_stayQuietInPlace){
					m_positionRecover = new Vector3(Character.transform.position.x,Character.transform.position.y,Character.transform.position.z);
					ChangeSuperState(SUPER_STATE_LOOK);
				}else{
					CheckPlayerPositionByEnemy();
				}
			}
		}
	}
	public void SetRandomAlertedTarget() {

		Vector3 targetPosition = WorldEngine.Instance.MyGameBoard.GetRandomAvailablePosition(Character.transform.position,m_collisionTypes);
		if(targetPosition!=Vector3.zero)
		{
			SetTarget(targetPosition,SUPER_STATE_CHECK);
		}else{
			//The enemy can't rech any part where he can go so he will stay firm
		}

	}

	public bool IsEnemyDeath() {
		return m_superState == SUPER_STATE_DIE;
	}

	public virtual bool KillMe(bool _withWeapon){

		if(m_superState==SUPER_STATE_DIE||m_superState==SUPER_STATE_FALL||m_superState==SUPER_STATE_DAMAGE){
			return false;
		}
		if(m_inmunityCounter>0){
			return false;
		}

		m_requestToKillMe = true;
		m_withWeapon = _withWeapon;
		return true;
	}
	bool m_requestToKillMe = false;
	bool m_withWeapon = false;
	bool m_backUpIsKinematic = false;
	bool m_backUpUseGravity = false;
	bool m_backUpIsTrigger = false;
	void RunKillMe(){
		if (!m_requestToKillMe) {
			return;
		}
		m_requestToKillMe=false;
		m_life -= 10;
		m_inmunityCounter=4;
		if (m_life > 0) {
			SoundController.Instance.PlaySoundDeath (m_type);
			ChangeSuperState (SUPER_STATE_DAMAGE);
			SpeedUpActions (0.9f);
			m_speedX = 1.05f*m_speedX;

		} else {
			if(m_superState!=SUPER_STATE_FREE){
				SoundController.Instance.PlaySoundDeath (m_type);
			}
			
			if(m_withWeapon){
				WorldEngine.Instance.EnemiesKilledWeapon++;
			}else{
				WorldEngine.Instance.EnemiesKilledWithoutWeapon++;
			}
			
			DestroyCompleteVision ();
			m_life = 0;
			ChangeSuperState (SUPER_STATE_DIE);
			ChangeAnimation (ANIMATION_DIE, false);
			Light lightCharacter = Character.GetComponent<Light> ();
			if (lightCharacter != null) {
				lightCharacter.enabled = false;
			}
			DestroyShadow ();
			DestroyAlertedObject ();
		}
	}
	public void FallMe(){
		if(m_superState==SUPER_STATE_FALL)return;
		if (m_superState != SUPER_STATE_FREE) {
			if(m_life>0){
				GameMapManager.Instance.AddTroll (Id, Type, 0);
			}
		}
		if (m_superState != SUPER_STATE_FREE) {
			SoundController.Instance.PlaySoundDeath (m_type);
		}




		WorldEngine.Instance.EnemiesKilledWithoutWeapon++;
		DestroyShadow ();
		DestroyAlertedObject ();
		DestroyCompleteVision ();
		m_life = 0;
		ChangeSuperState (SUPER_STATE_FALL);
		if(m_animation!= ANIMATION_IDLE){
			ChangeAnimation (ANIMATION_IDLE, false);
		}

		Light lightCharacter = Character.GetComponent<Light> ();
		if (lightCharacter != null) {
			lightCharacter.enabled = false;
		}
		Character.GetComponent<Rigidbody>().velocity = Character.GetComponent<Rigidbody>().velocity/5f;
		Character.GetComponent<Collider>().isTrigger = false;
		Character.GetComponent<Rigidbody>().isKinematic = false;
		Character.GetComponent<Rigidbody>().useGravity = true;
	}

	public void LookAtPlayer() {
		RotateToPlayer ();
		ChangeSuperState (SUPER_STATE_ATTACK);
	}
	
	protected void RotateToPlayer() {
		Global.RotateTo (this, WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);

	}
	#endregion
	#region UserSuperLogicFunctions
	override public void GoalCancel() {
		if (!m_isAlerted) {
			RecoverActions();
		} else {
			SetRandomAlertedTarget(); 
		}
	}
	
	override public void GoalReached() {
		if (!m_isAlerted) {
			switch (m_superState) {
			case SUPER_STATE_CHECK:
				m_timesLookRandom = 0;
				ChangeSuperState(SUPER_STATE_WANDER);
				break;
			default:
				RecoverActions();
				break;
			}
		} else {
			switch (m_superState) {
			case SUPER_STATE_CHECK:
				m_timesLookRandom = 0;
				ChangeSuperState(SUPER_STATE_WANDER);
				break;
			default:
				SetRandomAlertedTarget();
				break;
			}
			
		}
		
	}
	//When a enemy not alerted collide against walls it dies
	public void ApplyCollisionBlock(Vector3 _origin){
		if(m_life>0){
			GameMapManager.Instance.AddTroll(Id,Type,2);
			
		}
		
		KillMe(false);	
	}
	public override bool ApplyTransport(Vector3 _position, Vector3 _posmatrix,int _direction,float _factorSpeedTransport) {

		if(base.ApplyTransport(_position,_posmatrix, _direction,_factorSpeedTransport)){
			m_disableDetection = true;
			ChangeAnimation (Enemy.ANIMATION_IDLE, true);
			return true;
		}else{
			return false;
		}
	}
	public override void GoalTransportReached(){
		m_disableDetection = false;
		base.GoalTransportReached ();
		Vector3 toMatrix  = new Vector3((int)(Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)),Character.transform.position.y,(int)(Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));
		toMatrix.x = toMatrix.x*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
		toMatrix.z = toMatrix.z*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
		toMatrix.x+=Size.x/2;
		toMatrix.z+=Size.z/2;
		Global.SetPosition(Character.transform,toMatrix);

		m_applyShortcuts = false;
		InitCollisionTypes (m_collisionTypesWithTransport);
		for (int j=0; j<WaypointsRecorded.Count;j++) {
			if(Global.CheckIsTherePathfinding(Character.transform.position, WaypointsRecorded[j],m_collisionTypesWithTransport)){
				m_positionRecover = new Vector3(WaypointsRecorded[j].x,WaypointsRecorded[j].y,WaypointsRecorded[j].z);
				SetTarget (WaypointsRecorded[j],GameUtils.SUPER_STATE_RECOVER);
				return ;
				
			}
		}
		InitCollisionTypes (m_collisionTypesWithTransport);
		Vector3 targetPosition = WorldEngine.Instance.MyGameBoard.GetRandomAvailablePosition(Character.transform.position,m_collisionTypesWithTransport);
		if(targetPosition!=Vector3.zero)
		{
			SetTarget(targetPosition,SUPER_STATE_CHECK);
		}
	}
	
	
	public void RecoverPatrolIfAvailable()
	{
		m_applyShortcuts = true;
		InitCollisionTypes (m_collisionTypes);
		for (int j=0; j<WaypointsRecorded.Count;j++) {
			if(Global.CheckIsTherePathfinding(Character.transform.position, WaypointsRecorded[j],m_collisionTypes)){
				m_positionRecover = new Vector3(WaypointsRecorded[j].x,WaypointsRecorded[j].y,WaypointsRecorded[j].z);
				
				m_isAlerted = false;
				
				RecoverActions();
				
				return ;
				
			}
		}
		InitCollisionTypes (m_collisionTypes);
		Vector3 targetPosition = WorldEngine.Instance.MyGameBoard.GetRandomAvailablePosition(Character.transform.position,m_collisionTypes);
		if(targetPosition!=Vector3.zero)
		{
			m_isAlerted=true;
			SetTarget(targetPosition,SUPER_STATE_CHECK);
		}
	}
	#endregion


	protected Vector3 m_suspiciousSoundPosition=Vector3.zero;
	public void CheckSuspiciousSound(Vector3 _position){
		if (m_superState == SUPER_STATE_DIE ) {
			return;
		}
		if (m_superState == SUPER_STATE_FALL ) {
			return;
		}
		if (m_ignoreCrackers) {
			return;
		}
		Vector3 target = new Vector3(_position.x,Character.transform.position.y,_position.z);
		if(m_suspiciousSoundPosition.Equals(target)==false){
			m_suspiciousSoundPosition = Global.ClonePoint(target);
			SetTarget(m_suspiciousSoundPosition,SUPER_STATE_CHECK);
		}
		
	}
	public override void RecoverActions(){
		base.RecoverActions();
		m_suspiciousSoundPosition = Vector3.zero;
		m_stayTemporally = false;
		ChangeAnimation(Enemy.ANIMATION_IDLE,true);
	}


	public void FreeControl()
	{
		m_backUpIsKinematic = Character.GetComponent<Rigidbody> ().isKinematic;
		m_backUpUseGravity = Character.GetComponent<Rigidbody> ().useGravity;
		m_backUpIsTrigger = Character.GetComponent<BoxCollider> ().isTrigger;
		Character.GetComponent<Rigidbody> ().isKinematic = false;
		Character.GetComponent<Rigidbody> ().useGravity = true;
		Character.GetComponent<BoxCollider> ().isTrigger = false;
		SetTarget (Character.transform.position, SUPER_STATE_FREE);
		BackUpRecoverPosition ();
	}
	public float InmunityCounter {
		get {
			return m_inmunityCounter;
		}
		set {
			m_inmunityCounter = value;
		}
	}
	public virtual void OnTriggerEnter(Collider collision) { 
		if (m_superState!=SUPER_STATE_FALL) {
			if(collision.gameObject.tag=="OutCollider"){
				FallMe();
			}
			if(collision.gameObject.tag=="SPIKES" && m_inmunityCounter<=0){
				GameMapManager.Instance.AddTroll (Id, Type, 1);
				KillMe (false);
			}
		}
	}
	public override void Burn(){
		GameMapManager.Instance.AddTroll (Id, Type, 3);
		KillMe (false);

	}


	private float m_timeAcumToPlaySound = 0;
	public float m_inmunityCounter=0;

	float m_timeShowAlert = 0;
	GameObject m_alertedSymbol;
	public void UpdateAlertSymbol() {

		if (m_timeShowAlert > 0) {
			m_timeShowAlert -= Time.deltaTime;
			if(m_timeShowAlert<=0){
				DestroyAlertedObject();
			}else{
				if(m_character!=null){
					if(m_alertedSymbol==null){
						float scale = GameLevelManager.Instance.CellSize/10f;
						m_alertedSymbol = (GameObject)GameObject.Instantiate(WorldEngine.Instance.AlertedSymbol, new Vector3(), new Quaternion (0f,0f,0f,0f));
						Global.SetScale(m_alertedSymbol, scale,scale,scale);

						
					}
					switch(WorldEngine.Instance.MyCamera.IndexRotation) {
					case 0:
						Global.SetRotation (m_alertedSymbol.transform, 0, 90, 0);
						break;
					case 1:
						Global.SetRotation (m_alertedSymbol.transform, 0, 0, 0);
						break;
					case 2:
						Global.SetRotation (m_alertedSymbol.transform, 0, 270, 0);
						break;
					case 3:
						Global.SetRotation (m_alertedSymbol.transform, 0, 180, 0);
						break;
					}
					
					Vector3 position = new Vector3(m_character.transform.position.x, m_character.transform.position.y+1.3f*m_character.transform.localScale.y, m_character.transform.position.z);
					Global.SetPosition(m_alertedSymbol.transform, position);
					
				}
			}
		}
	}
	public void DestroyAlertedObject() {
		if (m_alertedSymbol != null) {
			GameObject.DestroyObject (m_alertedSymbol);
			m_alertedSymbol = null;
		}
	}
	#region StateMachine
	public void ActionOnGameOver() {
		if (m_superState != SUPER_STATE_DIE) {
			RotateToPlayer();
		}
		DestroyCompleteVision ();
		DestroyReduceVision ();
		ChangeSuperState (SUPER_STATE_GAMEOVER);
	}
	
	
	public void CheckPlayerPositionByEnemy() {
		if (!m_stayTemporally) {
			if (ReachableTarget (WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position)) {
				SetTarget (WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position, SUPER_STATE_CHECK);
			} else {
				m_stayTemporally=true;
				m_positionRecover = new Vector3(Character.transform.position.x,Character.transform.position.y,Character.transform.position.z);
				ChangeSuperState(SUPER_STATE_LOOK);
			}
		}
	}
	#endregion

	#region basicEnemyStates

	#endregion

	#region SuperLogic
	override public void SuperLogic() {
		//Dont put anything above this line
		RunKillMe ();
		float distance=DetectPlayer (false);

		m_superIterator = (m_superIterator >= 100) ? m_superIterator : ++m_superIterator;

		//INMUNITY COUNTER
		if(m_inmunityCounter>0){
			m_inmunityCounter -= Time.deltaTime;
		}


		
		if (m_superIterator == 1) {
			String state = "NOTHING";
			switch (m_superState) {
			case SUPER_STATE_CHECK:
				state = "SUPER_STATE_CHECK";
				break;
			case SUPER_STATE_ATTACK:
				state = "SUPER_STATE_ATTACK";
				break;
			case SUPER_STATE_DIE:
				state = "SUPER_STATE_DIE";
				break;
			case SUPER_STATE_WANDER:
				state = "SUPER_STATE_WANDER";
				break;
			case SUPER_STATE_LOOK:
				state = "SUPER_STATE_LOOK";
				break;
			case SUPER_STATE_ALERT:
				state = "SUPER_STATE_ALERT";
				break;
			case SUPER_STATE_FALL:
				state = "SUPER_STATE_FALL";
				break;
			case SUPER_STATE_FREE:
				state = "SUPER_STATE_FREE";
				break;
			case SUPER_STATE_DAMAGE:
				state = "SUPER_STATE_DAMAGE";
				break;
			case GameUtils.SUPER_STATE_STOP:
				state = "SUPER_STATE_STOP";
				break;
			case GameUtils.SUPER_STATE_TRANSPORT:
				state = "SUPER_STATE_TRANSPORT";
				break;
			case GameUtils.SUPER_STATE_ACTIONS:
				state = "SUPER_STATE_ACTIONS";
				break;
			case GameUtils.SUPER_STATE_GO:
				state = "SUPER_STATE_GO";
				break;
			case GameUtils.SUPER_STATE_RECOVER:
				state = "SUPER_STATE_RECOVER";
				break;
			case GameUtils.SUPER_STATE_REPATROL:
				state = "SUPER_STATE_REPATROL";
				break;
			case GameUtils.SUPER_STATE_NO_REACHEABLE_TARGET:
				state = "SUPER_STATE_NO_REACHEABLE_TARGET";
				break;
			}
		}
		switch (m_superState) {
		case GameUtils.SUPER_STATE_TRANSPORT:
			base.SuperLogic();
			break;
		case GameUtils.SUPER_STATE_ACTIONS:
			if(m_timeAcumToPlaySound>0){
				m_timeAcumToPlaySound-= Time.deltaTime;
				if(m_timeAcumToPlaySound<=0){
					m_playedDetection=false;
				}
			}
			RunActions();
			if(m_currentAction!=null)
			{
				if(m_currentAction.isGoAction()){
					if(m_animation!=Enemy.ANIMATION_WALK && Global.DistanceXZ(Character.transform.position,m_currentAction.m_position)>GameLevelManager.Instance.CellSize/10f){
						ChangeAnimation(Enemy.ANIMATION_WALK,true);
					}
				}else{
					
					if(m_animation!=Enemy.ANIMATION_IDLE){
						
						ChangeAnimation(Enemy.ANIMATION_IDLE,true);
					}
				}
			}
			break;
		case GameUtils.SUPER_STATE_REPATROL:
			
			ChangeAnimation(Enemy.ANIMATION_WALK,true);
			GoTarget();
			break;
		case GameUtils.SUPER_STATE_NO_REACHEABLE_TARGET:
			if(m_superIterator==1){
				m_randomPositionToLook = new Vector3(Character.transform.position.x+ UnityEngine.Random.Range(-100,100),Character.transform.position.y,Character.transform.position.z+ UnityEngine.Random.Range(-100,100));
			}
			if(CheckFreePath(m_currentAction.getFinalPosition(this))){
				RecoverActions();
			}else{
				m_superTimeAcum+=Time.deltaTime;
				if(m_superTimeAcum>1){
					m_superTimeAcum=0;
					if(Global.CheckIsTherePathfinding(Character.transform.position,m_currentAction.getFinalPosition(this),m_collisionTypes)){
						RecoverActions();
						return ;
					}
					m_randomPositionToLook = new Vector3(Character.transform.position.x+ UnityEngine.Random.Range(-100,100),Character.transform.position.y,Character.transform.position.z+ UnityEngine.Random.Range(-100,100));
				}
			}
			Global.LogicAlineation(this,m_randomPositionToLook,0f,10*Time.deltaTime,true);
			
			if(m_animation!=Enemy.ANIMATION_IDLE){
				ChangeAnimation(Enemy.ANIMATION_IDLE,true);
			}
			break;
		case GameUtils.SUPER_STATE_GO:
			ChangeAnimation(Enemy.ANIMATION_RUN,true);
			GoTarget();
			break;
		case GameUtils.SUPER_STATE_RECOVER:
			ChangeAnimation(Enemy.ANIMATION_RUN,true);
			GoTarget();
			break;

		case SUPER_STATE_CHECK:
			ChangeAnimation(Enemy.ANIMATION_RUN,true);
			GoTarget ();
			break;

		case SUPER_STATE_ATTACK:

			break;

		case SUPER_STATE_WANDER:
			if(m_superIterator==1){
				m_playedDetection=false;
				Vector3 rotatePos = new Vector3(100,0,100);


				m_randomPositionToLook = new Vector3(Character.transform.position.x+ UnityEngine.Random.Range(-100,100),Character.transform.position.y,Character.transform.position.z+ UnityEngine.Random.Range(-100,100));
				if(m_hasBeenDetectedOnce&m_keepTracking){
					CheckPlayerPositionByEnemy();
					return ;
				}
				
				
			}
			ChangeAnimation(Enemy.ANIMATION_IDLE,true);
			Global.LookAtAlineation(this,m_randomPositionToLook,10*Time.deltaTime);
			m_superTimeAcum+=(int)(Time.deltaTime*1000);
			if(m_superTimeAcum>2000){
				
				m_timesLookRandom++;
				if(m_timesLookRandom<3||(m_wanderTimes!=-1&&m_timesLookRandom<m_wanderTimes)){
					
					ChangeSuperState(SUPER_STATE_WANDER);
				}else{
					ChangeAnimation(Enemy.ANIMATION_RUN,true);
					if(m_isAlerted){
						SetRandomAlertedTarget();
					}else{
						RecoverActions();
					}
				}
				m_suspiciousSoundPosition=Vector3.zero;
				
			}
			break;
		case SUPER_STATE_LOOK:

			ChangeAnimation(Enemy.ANIMATION_IDLE,true);
			Global.RotateTo(this,WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
			if(DetectPlayer(true)== -1){
				RecoverActions();
			}
			break;
		case SUPER_STATE_DIE:

			switch (m_superIterator) {
			case 1:
				DestroyReduceVision ();
				m_life = 0;

				break;
			case 2:
				m_superTimeAcum+=Time.deltaTime;
				if(m_superTimeAcum>3f){
					Character.GetComponent<Collider>().isTrigger = true;
					Character.GetComponent<Rigidbody>().isKinematic = true;
				}else{
					m_superIterator=1;
				}
				break;
			}


			break;

		case SUPER_STATE_DAMAGE:
			if(m_superIterator==1){
				ChangeAnimation(Enemy.ANIMATION_DAMAGE,false);

				if(m_lineRenderer!=null){
					GameObject.DestroyObject (m_lineRenderer);
				}				
				if(m_lineRendererOverlap!=null){
					GameObject.DestroyObject (m_lineRendererOverlap);
				}
			}
			m_superTimeAcum+=Time.deltaTime;
			if(m_superTimeAcum>4){
				RecoverActions();
			}
			break;
		case SUPER_STATE_FALL:
			if(m_superIterator==1){
				DestroyReduceVision ();
			}
			DestroyByFall();
		

			break;
		case SUPER_STATE_FREE:
			if(m_superIterator==1){
				if(m_lineRenderer!=null){
					GameObject.DestroyObject (m_lineRenderer);
				}				
				if(m_lineRendererOverlap!=null){
					GameObject.DestroyObject (m_lineRendererOverlap);
				}
			}
			m_superTimeAcum+=Time.deltaTime;
			UpdateShadow();
			if(m_superTimeAcum>2.5){
				Character.GetComponent<Rigidbody> ().isKinematic = m_backUpIsKinematic;
				Character.GetComponent<Rigidbody> ().useGravity = m_backUpUseGravity;
				Character.GetComponent<BoxCollider> ().isTrigger = m_backUpIsTrigger;


				if(Character.transform.position.y>-10*GameLevelManager.Instance.CellSize){
					m_life = 0;
					
					ChangeSuperState (SUPER_STATE_DIE);
					ChangeAnimation(ANIMATION_DIE,false);
				}else{
					FallMe();
				}

			}
			break;
		case SUPER_STATE_GAMEOVER:
			break;
		}
		if (m_superState != SUPER_STATE_DIE && m_superState != SUPER_STATE_FALL && m_superState != SUPER_STATE_FREE && m_superState != SUPER_STATE_DAMAGE&&m_superState!=SUPER_STATE_GAMEOVER) {
			CheckForPlayer(distance,false);
			DetectEnemyDeath();
			DisplayVision(WorldEngine.Instance.LayerMaskHoleNumber);

			UpdateShadow();
			UpdateAlertSymbol();
		}
		
		
	}
	#endregion
	GameObject IUnit.Character { 
		get { 
			return Character;
		} 
		set { 
			Character = value;
		} 
	}


	int IUnit.DirectionTransport { 
		get { 
			return DirectionTransport;
		} 
		set { 
			DirectionTransport = value;
		} 
	}
	bool IUnit.IsSpeedModifier { 
		get { 
			return IsSpeedModifier;
		} 
		set { 
			IsSpeedModifier = value;
		} 
	}
	bool IUnit.IsBurning { 
		get { 
			return IsBurning;
		} 
		set { 
			IsBurning = value;
		} 
	}
	float IUnit.FactorSpeedModifier { 
		get { 
			return FactorSpeedModifier;
		} 
		set { 
			FactorSpeedModifier = value;
		} 
	}
	event DestroyFromListEventHandler IUnit.ObjectDestroyed { 
		add { 
			ObjectDestroyed += value;
		} 
		remove { 
			ObjectDestroyed -= value;
		} 
	}
}
