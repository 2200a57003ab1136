/*
 * Runs the character whose death or fall ends the level (GameLoseX, GameLoseFall), as an Actor
 * whose SuperLogic, called repeatedly, switches on a super state: idle, walking, jumping a hole,
 * opening a chest, dying, moving freely, being pulled by a vortex, playing an item animation, or
 * being carried. SetTarget, the collision and trigger callbacks and the Activate/Free methods move
 * it between states through ChangeSuperState, which keeps DIE and BURN final except for a switch
 * to PAUSE. Walking goes through GoTarget, which either heads straight for the target or fills an
 * A* waypoint list from PathFindingMatrix and steps through it. A jump reuses that list in
 * GoTargetJump with gravity off and a drawn line, and power-ups share one countdown in
 * UpdateEffect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using Vectrosity;

public class Player : Actor, IUnit {

	public const float FACTOR_UPDATE_CHECKPOINT = 2f;
	/// <summary>
	/// A waypoint counts as reached within 2.5 frames of movement: with m_speedX 120 (FactorScale
	/// 1) and a 0.02 s frame, that is 2.5*120*0.02 = 6 units.
	/// </summary>
	public const float FACTOR_UPDATE_WAYPOINT = 2.5f;

    public const string TAG_PLAYER = "PLAYER";

	/// <summary>
	/// Values 1–8 are Player-only super states; SuperLogic also handles the inherited Actor states
	/// GO, PAUSE and TRANSPORT alongside them.
	/// </summary>
	public const int SUPER_STATE_IDLE = 1;
	public const int SUPER_STATE_JUMP = 2;
	public const int SUPER_STATE_CHEST = 3;
	public const int SUPER_STATE_DIE = 4;
	public const int SUPER_STATE_BURN = 5;
	public const int SUPER_STATE_FREE = 6;
	public const int SUPER_STATE_VORTEX = 7;
	public const int SUPER_STATE_ITEM = 8;
	// Carried by a conveyor: its case runs Actor's transport logic.
	public const int SUPER_STATE_JUMP_DESTROY = Actor.SUPER_STATE_TRANSPORT;
	
	/// <summary>
	/// Animation ids passed to ChangeAnimation; SuperLogic chooses them per super state.
	/// </summary>
	public const int ANIMATION_IDLE = 0;
	public const int ANIMATION_WALK = 1;
	public const int ANIMATION_RUN = 2;
	public const int ANIMATION_TREASURE = 3;
	public const int ANIMATION_ATTACK = 4;
	public const int ANIMATION_JUMP = 5;
	public const int ANIMATION_DIE = 6;
	public const int ANIMATION_PUSH = 7;
	public const int ANIMATION_DOOR = 8;
	public const int ANIMATION_FALL = 9;
	
	public const int STATE_IDLE = 0;
	public const int STATE_RUN = 1;
	public const int STATE_WAIT = 2;
	public const int STATE_LOOK = 3;
	public const int STATE_FOLLOW = 4;
	public const int STATE_JUMP = 5;
	public const int STATE_DIE = 6;

	protected bool m_touchingChest;
	/// <summary>
	/// A counter rather than a flag, so overlapping several platforms at once still reads as
	/// touching until every one has been exited.
	/// </summary>
	protected int m_collidingPlatform;
	protected GameObject m_chestTouched;
	protected Chest m_chestSelected;
	protected bool m_isOnFloor = true;
	/// <summary>
	/// Replaced in Init by -10 cell sizes; SuperLogic ends the game by falling once the character
	/// drops below it.
	/// </summary>
	protected float m_limitFall = -20;
	protected Rigidbody m_rigidBody;
	/// <summary>
	/// Used only by the VORTEX state as the point the character is pulled toward; zero means no
	/// pull.
	/// </summary>
	protected Vector3 m_targetPosition = Vector3.zero;
	/// <summary>
	/// Set by SetTarget for a jumping move; GO switches to JUMP over a hole only while it is true,
	/// and GoalReached clears it and spends one jump.
	/// </summary>
	protected bool m_applyJump;
	protected int m_doorEntered = -1;
	protected bool m_hasMoved;
	protected GameObject m_chestItem;
	/// <summary>
	/// How long the ITEM state lasts before SuperLogic returns to IDLE; set to 1 s by the attack
	/// and 0.5 s by the push.
	/// </summary>
	protected float m_timeAnimationItem = 1f;
	protected VectorLine m_cable;
	protected int m_jumpsHoles;
	protected int[] m_colTypesNoHoleConsidered;
	protected bool m_invisibility;
	protected bool m_invincible;
	/// <summary>
	/// One countdown shared by both powers; when it runs out, invisibility and invincibility both
	/// end together.
	/// </summary>
	protected float m_timeForEffect;
	protected float m_timeFlickerEffect;
	protected GameObject m_effectParticles;

	public Vector3 TargetPosition {
		get {
			return this.m_targetPosition;
		}
		set {
			this.m_targetPosition = value;
		}
	}

	public int JumpsHoles {
		get {
			return this.m_jumpsHoles;
		}
		set {
			this.m_jumpsHoles = value;
		}
	}

	public int DoorEntered {
		get {
			return this.m_doorEntered;
		}
		set {
			this.m_doorEntered = value;
		}
	}

	public int[] CollisionTypesNoHoleConsidered {
		get {
			return this.m_colTypesNoHoleConsidered;
		}
	}

	/// <summary>
	/// True while at least one PLATFORM collision has been entered and not yet exited.
	/// </summary>
	public bool CollidingPlatform {
		get {
			return (this.m_collidingPlatform != 0);
		}
	}

	public bool Invisibility {
		get {
			return this.m_invisibility;
		}
		set {
			this.m_invisibility = value;
		}
	}

	public bool Invincible {
		get {
			return this.m_invincible;
		}
		set {
			this.m_invincible = value;
		}
	}

	public bool HasMoved {
		get {
			return this.m_hasMoved;
		}
		set {
			this.m_hasMoved = value;
		}
	}

	public override void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data) {
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
		
		// Scales the character object to the size handed to base.Init.
		Global.SetScale(this.Character, this.m_size);

		// CONFIGURING COLLISIONS TYPES CAN---------------
		int[] collisionTypes = new int[4];
		// Cell types handed to InitCollisionTypes; the normal A* search in GoTarget passes
		// m_collisionTypes.
		collisionTypes[0] = MapDefines.CELL_FLOOR_LEVEL_1;
		collisionTypes[1] = MapDefines.CELL_MATERIAL_WOOD;
		collisionTypes[2] = MapDefines.CELL_PLATFORM;
		collisionTypes[3] = MapDefines.CELL_PLATFORM_LEVEL_1;
		base.InitCollisionTypes(collisionTypes);

		// Same list without CELL_PLATFORM; GoTarget gives this one to the A* search when the move
		// is a jump.
		this.m_colTypesNoHoleConsidered=new int[3];
		this.m_colTypesNoHoleConsidered[0] = MapDefines.CELL_FLOOR_LEVEL_1;
		this.m_colTypesNoHoleConsidered[1] = MapDefines.CELL_MATERIAL_WOOD;
		this.m_colTypesNoHoleConsidered[2] = MapDefines.CELL_PLATFORM_LEVEL_1;

		//-------------------------------------------

		this.AnimationStates = new List<string>();
		// One "stateID,N" entry per animation slot; the third slot points at the walk animation,
		// not ANIMATION_RUN.
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_IDLE);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_WALK);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_WALK);//RUN
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_PUSH);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_ATTACK);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_RUN);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_JUMP);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_TREASURE);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_DIE);
		this.AnimationStates.Add("stateID,"+Player.ANIMATION_DOOR);

		// Horizontal speed scales with the level: FactorScale 0.5 gives 60 units per second.
		this.m_speedX=120*GameLevelManager.Instance.FactorScale;

		this.m_isAlignable=true;

		this.m_rigidBody=this.Character.GetComponent<Rigidbody>();
		// With a CellSize of 3 the fall limit is y = -30.
		this.m_limitFall=-10f * GameLevelManager.Instance.CellSize;

		this.m_isTransportable=true;

		this.m_isSpeedModifier=true;
		
		this.m_checkPositionWithPathfindingX = true;

		this.m_life=100;

		//Animation
		ChangeAnimation(Player.ANIMATION_IDLE,true);

		// When WorldEngine asks for it, clears the physic material of the box collider, or of the
		// capsule collider if there is no box.
		if(WorldEngine.Instance.RemoveMaterialFromPlayer){

			Debug.Log("Player::Init::REMOVING MATERIAL FROM PLAYER");

			if(this.Character.GetComponent<BoxCollider>()!=null){
				this.Character.GetComponent<BoxCollider>().material=null;
			} else if(this.Character.GetComponent<CapsuleCollider>()!=null){
				this.Character.GetComponent<CapsuleCollider>().material=null;
			}
		}

		// state machine
		this.ChangeSuperState(Player.SUPER_STATE_IDLE);

	}

	/// <summary>
	/// Releases the spawned chest reward, the power-up particles and the jump line before Actor's
	/// own teardown.
	/// </summary>
	public override void Destroy() {
		this.m_chestTouched=null;
		this.m_chestSelected=null;

		if(m_chestItem!=null){
			UnityEngine.Object.DestroyObject(m_chestItem);
			m_chestItem=null;
		}

		if(m_effectParticles!=null){
			UnityEngine.Object.DestroyObject(m_effectParticles);
			m_effectParticles=null;
		}

		this.DestroyCable();
		base.Destroy();
	}

	/// <summary>
	/// Can be called any number of times; once m_cable is null it does nothing.
	/// </summary>
	public void DestroyCable(){
		if(this.m_cable!=null){
			this.m_cable.active=false;
			VectorLine.Destroy(ref this.m_cable);
			m_cable=null;
		}
	}

	void OnCollisionEnter(Collision col) {
		
		// Reaching a platform ends a pending call-platform action, putting the selected action
		// back to normal.
		if(col.other.gameObject.tag=="PLATFORM"){
			Debug.Log("Player::OnTriggerEnter::COLLIDING WITH PLATFORM");

			this.m_collidingPlatform++;
			
			if(GameDataManager.Instance.ActionSelected==GameDataManager.ACTION_SELECTED_CALL_PLATFORM){
				GameDataManager.Instance.ActionSelected=GameDataManager.ACTION_SELECTED_NORMAL;
			}

		}
	}

	void OnCollisionExit(Collision col) {
		if(col.other.gameObject.tag=="PLATFORM"){
			Debug.Log("Player::OnTriggerExit::EXIT FROM PLATFORM");
			// Pairs with the increment in OnCollisionEnter to keep the count of platforms touched.
			this.m_collidingPlatform--;
		}
	}

	void OnTriggerEnter(Collider collision) {
	
		// Touching a chest always stops the current walk, whether or not the chest can be opened.
		if(collision.gameObject.tag=="CHEST"){

			//stop movement and do nothing if you move again
			this.GoalCancel();

			this.m_touchingChest=true;

			this.m_chestTouched=collision.gameObject;

			this.m_chestSelected=this.m_chestTouched.GetComponent<Chest>();

			// No Chest component or an already opened chest leaves the player idle; only a closed
			// chest starts the CHEST state.
			if(this.m_chestSelected==null){
				this.m_touchingChest=false;
			} else if(this.m_chestSelected.ChestOpened){
				this.m_touchingChest=false;
				this.m_chestSelected=null;
			} else {
				ChangeSuperState(Player.SUPER_STATE_CHEST);
			}

		}

	}

	void OnTriggerExit(Collider collision) {

		if(collision.gameObject.tag=="CHEST"){
			
			// Leaving the trigger forgets the chest, so SuperLogic's CHEST case has nothing to
			// open any more.
			this.m_touchingChest=false;
			
			this.m_chestTouched=null;
			this.m_chestSelected=null;
		}

	}

	/// <summary>
	/// Exit from the CHEST state, which never ends on its own: removes the reward object shown
	/// above the player and goes idle.
	/// </summary>
	public void RecoverFromChest(){
		if(m_chestItem!=null){
			UnityEngine.Object.DestroyObject(m_chestItem);
			m_chestItem=null;
		}
		ChangeSuperState(Player.SUPER_STATE_IDLE);
	}

	/// <summary>
	/// Returns false only when the target cell holds a mobile block whose next cell along the push
	/// direction is inside the map and is not normal floor, platform or iron; any other target
	/// returns true.
	/// </summary>
	private bool CanMoveBlock(Vector2 _posMatrixBlock){

		//check if has blocks and check if free(no blocks)
		int cellContent=PathFindingMatrix.Instance.GetCellContent((int)_posMatrixBlock.x,(int)_posMatrixBlock.y);
		if(cellContent!=MapDefines.CELL_MOBILE_BLOCK){
			return true;
		}

		// World x/z map to cells by truncating division by CellWidthX*FactorScale: with a product
		// of 2, x 5.3 and z 7.9 give cell (2, 3).
		Vector2 matrixPlayer=new Vector2((int)(this.Character.transform.position.x / (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)), (int)(this.Character.transform.position.z / (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));

		//get the direction
		int direction=Global.GetDirection(_posMatrixBlock,matrixPlayer);

		Vector2 directionVector=new Vector2();

		// A direction outside the four cases leaves the vector at zero, so the neighbour is the
		// block cell itself, which is a mobile block and fails the check unless it is out of
		// bounds.
		switch(direction){
		case MapDefines.DIRECTION_RIGHT:
			directionVector=new Vector2(1,0);
			break;

		case MapDefines.DIRECTION_LEFT:
			directionVector=new Vector2(-1,0);

			break;

		case MapDefines.DIRECTION_UP:
			directionVector=new Vector2(0,-1);
			break;

		case MapDefines.DIRECTION_DOWN:
			directionVector=new Vector2(0,1);
			break;

		}//END SWITCH

		// The cell one step beyond the block, where the push would move it.
		Vector2 neighborCell=_posMatrixBlock+(1*directionVector);

		//check if has blocks and check if free(no blocks)
		int cellContentNeighbor=PathFindingMatrix.Instance.GetCellContent((int)neighborCell.x,(int)neighborCell.y);

		//check walls
		if (cellContentNeighbor != MapDefines.CELL_NORMAL && cellContentNeighbor != MapDefines.CELL_PLATFORM && cellContentNeighbor != MapDefines.CELL_MATERIAL_IRON && !PathFindingMatrix.Instance.OutOfBoundaries((int)neighborCell.x,(int)neighborCell.y)){
			return false;
		}

		return true;

	}

	/// <summary>
	/// Ignored while dying, burning or moving freely; otherwise drops any old path and object
	/// target and starts a GO walk toward the new point.
	/// </summary>
	public override void SetTarget(Vector3 _target, int _superState) {
		if(this.m_superState==Player.SUPER_STATE_DIE || this.m_superState==Player.SUPER_STATE_BURN || this.m_superState==Player.SUPER_STATE_FREE){
			return;
		}

		Vector2 targetCell=new Vector2((int)(_target.x / (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)), (int)(_target.z / (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));

		if(!CanMoveBlock(targetCell)){
			return;
		}

		// Clearing the waypoints makes GoTarget decide afresh between a direct walk and an A*
		// search.
		this.m_waypoints=null;
		this.m_objectTarget=null;
		this.m_isAligned=false;
		this.m_directionLeft=-1f;
		this.m_positionTarget=new Vector3(_target.x, _target.y, _target.z);

		//check if player can execute jump
		if(_superState==0 || _superState==Actor.SUPER_STATE_PAUSE){
			m_applyJump=false;
		} else {
			m_applyJump=true;
		}

		this.ChangeSuperState(Actor.SUPER_STATE_GO);
	}

	/// <summary>
	/// Called each GO pass: picks the point to reach, finishes when it is within two frames of
	/// movement, otherwise walks straight or along an A* path and hands the next point to
	/// Global.LogicAlineation.
	/// </summary>
	public override void GoTarget(int _layerMask) {

		Vector3 position = new Vector3();

		// A zero m_positionTarget means "follow m_objectTarget"; the height is fixed at
		// 1*FactorScale either way.
		if(this.m_positionTarget.Equals(Vector3.zero)) {

			if(this.m_objectTarget!=null) {
				position = new Vector3(this.m_objectTarget.transform.position.x, 1f * GameLevelManager.Instance.FactorScale, this.m_objectTarget.transform.position.z);
			} else {
				this.GoalCancel();
			}
		} else {
			position = new Vector3(this.m_positionTarget.x, 1f * GameLevelManager.Instance.FactorScale, this.m_positionTarget.z);
		}

		// Faces the target only on the first pass in the state.
		if(m_superIterator==1){
			Global.SetRotation(this, position);
		}

		float distance = Global.DistanceXZ(position,this.Character.transform.position);

		// An exhausted path becomes an empty list rather than null, so no new search runs and the
		// walk goes straight at the target.
		if((this.m_waypoints != null) && (this.m_currentWaypoint >= this.m_waypoints.Count)){
			this.m_waypoints = new List<Vector3>();
		}

		// Finish radius is two frames of movement: speed 120 at 0.02 s gives 4.8 units.
		if(distance <= (2f * this.m_speedX * Time.deltaTime)) {
			this.GoalReachedSet(position);
			return;
		}

		//CHECK METHOD OF MOVING (DIRECTED OR SEARCHING PATH)
		if(this.m_waypoints == null) {

			//GET POINTS OF DESTINY
			int ax = (int)(position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
			// ay comes from the fixed target height and by from the character's height, so
			// standing on another level forces a search.
			int ay = (int)(position.y/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));//Z
			int az = (int)(position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));//Z
			int bx = (int)(this.Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
			
			int by = (int)(this.Character.transform.position.y / (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
			int bz = (int)(this.Character.transform.position.z / (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));

			// A blocked straight line or a level change triggers an A* search; otherwise the list
			// stays null and the walk is direct.
			if(!CheckFreePath(position, _layerMask) || ay!=by) {//change level
		
				this.m_waypoints = new List<Vector3>();

				// Start and goal are given as x, z, level; the search fills m_waypoints in place
				// and is told to avoid spikes unless WorldEngine allows them.
				if(this.m_applyJump){
					//IF JUMP IS ACTIVE DONT CONSIDER HOLES 
					PathFindingMatrix.Instance.SearchAStar(bx, bz, by, ax, az, ay, this.m_waypoints, true, m_colTypesNoHoleConsidered, !WorldEngine.Instance.SpikesInTheWay,_layerMask);
				} else {
					PathFindingMatrix.Instance.SearchAStar(bx, bz, by, ax, az, ay, this.m_waypoints, true, m_collisionTypes, !WorldEngine.Instance.SpikesInTheWay,_layerMask);
				}

				// A new path starts at its first point with alignment reset.
				this.m_currentWaypoint = 0;

				this.m_isAligned = false;
				this.m_directionLeft = -1f;

				// An empty result leaves the list empty, which again means walking directly at the
				// target.
				if(this.m_waypoints.Count>0){
					Global.SetRotation(this,this.m_waypoints[m_currentWaypoint]);
				}

			} else {
				this.m_waypoints = null;
			}
		} 
		
		if(this.m_waypoints != null) {

			//Debug
			for (int i = m_currentWaypoint; i < this.m_waypoints.Count; i++){
				Vector3 wp = this.m_waypoints[i];
				Debug.DrawLine(new Vector3(wp.x, 1f * GameLevelManager.Instance.FactorScale, wp.z), new Vector3(wp.x, 20f*GameLevelManager.Instance.FactorScale, wp.z), Color.blue);
			}

			//check if check point or go goal
			if(this.m_waypoints.Count>0){
				float distanceCheckPoint = Global.DistanceXZ(this.m_waypoints[this.m_currentWaypoint], this.Character.transform.position);

				// Within reach of the current waypoint, advance; past the last one the goal is
				// reached at that waypoint.
				if(distanceCheckPoint <= FACTOR_UPDATE_WAYPOINT * this.m_speedX * Time.deltaTime) {
					
					this.m_currentWaypoint++;

					if(this.m_currentWaypoint < this.m_waypoints.Count) {
						position = new Vector3(this.m_waypoints[this.m_currentWaypoint].x, this.m_waypoints[this.m_currentWaypoint].y, this.m_waypoints[this.m_currentWaypoint].z);
					} 
					else { 
						this.GoalReachedSet(this.m_waypoints[this.m_currentWaypoint-1]);
					}
					this.m_isAligned = false;
					this.m_directionLeft = -1f;
				} else {
					position = new Vector3(this.m_waypoints[this.m_currentWaypoint].x, this.m_waypoints[this.m_currentWaypoint].y, this.m_waypoints[this.m_currentWaypoint].z);
				}
			}
		}

		Global.LogicAlineation(this, new Vector3(position.x, position.z, position.y), this.Speed, 10f * Time.deltaTime, true);//RELATIVE TO Y
	}

	/// <summary>
	/// Jump movement: same target choice and waypoint stepping as GoTarget, but never searches, and
	/// uses Speed with CalculateDeltaTime, so the 0.5 speed modifier set in the JUMP state applies.
	/// </summary>
	public void GoTargetJump(int _layerMask) {
		
		Vector3 position = new Vector3();
		
		if(this.m_positionTarget.Equals(Vector3.zero)) {
			if (this.m_objectTarget!=null) {
				position=new Vector3(this.m_objectTarget.transform.position.x,1f * GameLevelManager.Instance.FactorScale, this.m_objectTarget.transform.position.z);
			} else {
				this.GoalCancel();
			}
		} else {
			position=new Vector3(this.m_positionTarget.x,1f * GameLevelManager.Instance.FactorScale, this.m_positionTarget.z);
		}
		
		if(m_superIterator==1){
			Global.SetRotation(this, position);
		}
		
		float distance = Global.DistanceXZ(position,this.Character.transform.position);
		
		if((this.m_waypoints != null) && (this.m_currentWaypoint >= this.m_waypoints.Count)){
			this.m_waypoints = new List<Vector3>();
		}
		
		if(distance <= (2f * this.Speed * this.CalculateDeltaTime())) {
			this.GoalReachedSet(position);
			return;
		}
			
		// Follows the waypoints GoTarget found before the jump began; with none, the jump heads
		// straight for the target.
		if((this.m_waypoints != null) && this.m_waypoints.Count>0) {
			
			//check if check point or go goal
			
			float distanceCheckPoint = Global.DistanceXZ(this.m_waypoints[this.m_currentWaypoint], this.Character.transform.position);
			
			if(distanceCheckPoint <= FACTOR_UPDATE_WAYPOINT * Speed * CalculateDeltaTime()) {
				
				this.m_currentWaypoint++;
				
				if(this.m_currentWaypoint < this.m_waypoints.Count) {
					position = new Vector3(this.m_waypoints[this.m_currentWaypoint].x, this.m_waypoints[this.m_currentWaypoint].y, this.m_waypoints[this.m_currentWaypoint].z);
				} else { 
					this.GoalReachedSet(this.m_waypoints[this.m_currentWaypoint-1]);
				}
				this.m_isAligned = false;
				this.m_directionLeft = -1f;
			} else {
				position = new Vector3(this.m_waypoints[this.m_currentWaypoint].x, this.m_waypoints[this.m_currentWaypoint].y, this.m_waypoints[this.m_currentWaypoint].z);
			}
		}
		
		Global.LogicAlineation(this, new Vector3(position.x, position.z, position.y), this.Speed, 10f * Time.deltaTime, true);//RELATIVE TO Y
	}

	/// <summary>
	/// Only when not yet carried, drops whatever the player was doing to idle before Actor applies
	/// the transport.
	/// </summary>
	public override bool ApplyTransport(Vector3 _position, Vector3 _posmatrix, int _direction, float _factorSpeedTransport) {
		//Only do once the change of action
		if(m_superState!=Player.SUPER_STATE_TRANSPORT){
			this.ChangeSuperState(Player.SUPER_STATE_IDLE);
			ChangeAnimation(Player.ANIMATION_IDLE,true);
		}
		return base.ApplyTransport(_position,_posmatrix,_direction,_factorSpeedTransport);
	}
	
	/// <summary>
	/// The position is not used; any reached point counts as reaching the goal.
	/// </summary>
	public void GoalReachedSet(Vector3 _position) {
		this.GoalReached();
	}

	public override void GoalReached() {
		// Clears the door marker on the board's player, which WorldEngine holds as MyPlayer.
		WorldEngine.Instance.MyGameBoard.MyPlayer.DoorEntered=-1;

		if(this.m_applyJump){
			this.m_applyJump=false;
			// A finished jump costs one of the jumps kept in GameDataManager.
			GameDataManager.Instance.NumberOfJumps--;
		}
		this.ChangeSuperState(Player.SUPER_STATE_IDLE);
	}

	public override void GoalCancel() {
		this.ChangeSuperState(Player.SUPER_STATE_IDLE);
	}

	/// <summary>
	/// Stops the walk and puts the character back at the position Actor last recorded.
	/// </summary>
	public void CancelBlockCollision(){
		this.GoalCancel();
		this.RecoverLastPosition();
	}

	/// <summary>
	/// Kills only when not invincible and still alive; setting life to 0 makes repeat calls do
	/// nothing.
	/// </summary>
	public void BurnMe(){
		if(this.m_invincible==false && this.m_life>0){
			this.m_life=0;
			this.ChangeSuperState(Player.SUPER_STATE_DIE);
		}
	}

	public void KillMe(){
		if(this.m_invincible==false && this.m_life>0){
			this.m_life=0;
			this.ChangeSuperState(Player.SUPER_STATE_DIE);
		}
	}

	/// <summary>
	/// PAUSE is always accepted; any other change is refused once the player is dying or burning,
	/// so those states can only end by pausing.
	/// </summary>
	public override void ChangeSuperState(int _newSuperState){
		if(_newSuperState==SUPER_STATE_PAUSE){
			base.ChangeSuperState(_newSuperState);
		} else {
			if(m_superState==Player.SUPER_STATE_DIE || m_superState==Player.SUPER_STATE_BURN){
				return;
			}
			base.ChangeSuperState(_newSuperState);
		}
	}

	/// <summary>
	/// Checks invincibility itself, then goes through BurnMe, which checks it again along with
	/// life.
	/// </summary>
	public override void Burn(){
		if(!m_invincible){
			Debug.Log("Player::Burn::PLAYER BURN BY THE SHIT");
			this.BurnMe();
		}
	}

	public float TimeForEffect {
		get {
			return this.m_timeForEffect;
		}
	}

	/// <summary>
	/// Starts a 12 s power: any old particles are removed first, then the flag is set and new
	/// particles are spawned, scaled to the cell size and placed on the player.
	/// </summary>
	public void StartEffect(int _typeEffect){

		if(this.m_effectParticles!=null){
			UnityEngine.Object.DestroyObject(this.m_effectParticles);
			m_effectParticles=null;
		}

		// positions x and z are the same the GameLevelManager.Instance.CellSize
		float sizeParticleWidth=GameLevelManager.Instance.CellSize*2f;

		// An unknown effect type sets nothing and starts no timer, but the old particles are still
		// gone.
		switch(_typeEffect){
			case MapDefines.POWER_INVISIBILITY:
				m_invisibility=true;
				m_timeForEffect=12f;
				this.m_effectParticles=(GameObject)UnityEngine.Object.Instantiate(WorldEngine.Instance.EffectPlayerInvisible, new Vector3(0,0,0), new Quaternion(0,0,0,0));
				Global.SetScale(m_effectParticles,new Vector3(sizeParticleWidth,1,sizeParticleWidth));

				break;

			case MapDefines.POWER_INVINCIBILITY:
				m_invincible=true;
				m_timeForEffect=12f;
				this.m_effectParticles=(GameObject)UnityEngine.Object.Instantiate(WorldEngine.Instance.EffectPlayerInvincible, new Vector3(0,0,0), new Quaternion(0,0,0,0));
				
				//for the injection method, effect per size(sizeParticleWidth) more effect, so i decide the size is 1 form original size
				sizeParticleWidth=GameLevelManager.Instance.CellSize*1f;
				Global.SetScale(m_effectParticles,new Vector3(sizeParticleWidth,sizeParticleWidth,sizeParticleWidth));
				break;
		}

		// The interface timer gets the whole seconds left, 12 here.
		if(m_effectParticles!=null){
			Global.SetPosition(this.m_effectParticles.transform,this.Character.transform.position);
			WorldEngine.Instance.MyInterface.ActivateTimerPower((int)m_timeForEffect);
		}
	}

	/// <summary>
	/// Runs from SuperLogic every pass; does nothing while the countdown is at or below zero.
	/// </summary>
	public void UpdateEffect(){

		if(m_timeForEffect>0){
			m_timeForEffect-=Time.deltaTime;
			// Casting truncates, so 11.7 s left shows as 11.
			WorldEngine.Instance.MyInterface.ActivateTimerPower((int)this.m_timeForEffect);

			// Expiry clears both power flags regardless of which was started and resets the
			// selected action to normal.
			if(m_timeForEffect<=0){
				m_invisibility=false;
				m_invincible=false;
				GameDataManager.Instance.ActionSelected=GameDataManager.ACTION_SELECTED_NORMAL;

				if(this.m_effectParticles!=null){
					UnityEngine.Object.DestroyObject(this.m_effectParticles);
					m_effectParticles=null;
				}
				
			} else {
				if(this.m_effectParticles!=null){
					Global.SetPosition(this.m_effectParticles.transform,this.Character.transform.position);
				}

				//Flick the effect
				if(m_timeForEffect<3f){
					this.m_timeFlickerEffect+=Time.deltaTime;
					if(this.m_timeFlickerEffect>0.3){
						m_timeFlickerEffect=0;
						if(this.m_effectParticles.activeSelf){
							this.m_effectParticles.SetActive(false);
						} else {
							this.m_effectParticles.SetActive(true);
						}
					}

				}

			}

		}

	}

	/// <summary>
	/// Lets the rigidbody spin freely; the FREE state freezes rotation again after 0.9 s and goes
	/// idle.
	/// </summary>
	public void FreeControl(){
		this.Character.GetComponent<Rigidbody>().freezeRotation=false;
		this.ChangeSuperState(Player.SUPER_STATE_FREE);
	}

	/// <summary>
	/// Enters the vortex state; SuperLogic then plays the door animation and pulls toward
	/// m_targetPosition.
	/// </summary>
	public void ChangeSuperStateVortex(){
		this.ChangeSuperState(Player.SUPER_STATE_VORTEX);
		this.ChangeAnimation(Player.ANIMATION_IDLE,false);
	}

	/// <summary>
	/// Turns toward the point and plays the attack for 1 s in the ITEM state.
	/// </summary>
	public void ActivateAttackAnimation(Vector3 _position){
		Global.RotateTo(this,_position);
		ChangeSuperState(Player.SUPER_STATE_ITEM);
		ChangeAnimation(Player.ANIMATION_ATTACK,false);
		m_timeAnimationItem=1f;
	}

	public void ActivatePushAnimation(){
		ChangeSuperState(Player.SUPER_STATE_ITEM);
		ChangeAnimation(Player.ANIMATION_PUSH,false);
		m_timeAnimationItem=0.5f;
	}

	/// <summary>
	/// The per-call state machine: handles the current super state, then updates power effects, the
	/// fall animation, the fall-out check and the shadow.
	/// </summary>
	public override void SuperLogic() {
		// The counter caps at 100; the shown code only checks whether it is 1, the first pass
		// after a state starts.
		if(m_superIterator<100){
			m_superIterator++;
		}

		switch (this.m_superState) {
		case Player.SUPER_STATE_ITEM:
			this.m_superTimeAcum += Time.deltaTime;
			// Returns to idle once the item animation time set by the Activate methods has passed.
			if(this.m_superTimeAcum > this.m_timeAnimationItem) {
				this.ChangeSuperState(Player.SUPER_STATE_IDLE);
			}
			break;
		case Player.SUPER_STATE_VORTEX:
			ChangeAnimation(Player.ANIMATION_DOOR,false);
			if (!m_targetPosition.Equals(Vector3.zero)){
				// Each pass moves a tenth of the remaining offset: 10 units away gives steps of 1,
				// then 0.9, and so on, until a step's squared length is at most 0.001.
				Vector3 distance=(m_targetPosition-this.Character.transform.position)/10f;
				if(distance.sqrMagnitude>0.001){
					this.Character.transform.position+=distance;
				}
			}
			break;

		case Player.SUPER_STATE_JUMP_DESTROY:
			base.SuperLogic();
			break;

		case Player.SUPER_STATE_IDLE:// OR ATTACK FINISHED
			ChangeAnimation(Player.ANIMATION_IDLE,true);
			break;

			// comienza a caminar hacia el target
		case Player.SUPER_STATE_GO:

			m_hasMoved=true;
			this.GoTarget(WorldEngine.Instance.LayerMaskPlayer);
			if(m_animation!=Player.ANIMATION_WALK){
				ChangeAnimation(Player.ANIMATION_WALK,true);
			}

			// Jump moves walk until the floor under the character reads CELL_NORMAL, then switch
			// to JUMP with gravity off.
			if(this.m_applyJump){

				//If the floor has a hole proceed to jump
				if(PathFindingMatrix.Instance.GetFloorContent(this.Character.transform.position.x,this.Character.transform.position.z)== MapDefines.CELL_NORMAL){
					this.Character.GetComponent<Rigidbody>().useGravity=false;
					this.ChangeSuperState(Player.SUPER_STATE_JUMP);
				}

			}
			break;

		case Player.SUPER_STATE_JUMP:
			// The line is built once per jump, flat at height 0, from the take-off point to the
			// landing point.
			if(m_superIterator==1){
				Vector3[] line=new Vector3[2];

				// initial and final position at nivel 0
				line[0]=new Vector3(this.Character.transform.position.x,0f,this.Character.transform.position.z);
				// The jump line runs to the waypoint after the current one, or to the target when
				// the walk is direct or on its last waypoint.
				Vector3 landing=(m_waypoints!=null && m_currentWaypoint+1<m_waypoints.Count) ? m_waypoints[m_currentWaypoint+1] : m_positionTarget;
				line[1]=new Vector3(landing.x,0f,landing.z);

				this.m_cable = new VectorLine("MyCable", line, WorldEngine.Instance.MaterialWhite, 5, LineType.Continuous);
			}

			// Gravity stays off for every pass of the jump, and the line is redrawn each time.
			this.Character.GetComponent<Rigidbody>().useGravity=false;
			this.m_cable.Draw3D();

			this.m_factorSpeedModifier=0.5f;

			this.GoTargetJump(WorldEngine.Instance.LayerMaskPlayer);

			ChangeAnimation(Player.ANIMATION_JUMP,false);

			//End of the jump
			if(PathFindingMatrix.Instance.GetFloorContent(this.Character.transform.position.x,this.Character.transform.position.z)!=MapDefines.CELL_NORMAL){
				this.Character.GetComponent<Rigidbody>().useGravity=true;
				this.ChangeSuperState(Player.SUPER_STATE_GO);
				this.m_factorSpeedModifier=1f;

				//Destroy cable
				DestroyCable();
			}
			break;

			// toca cofre y se abre mostrando el premio
		case Player.SUPER_STATE_CHEST:

			// Does its work only while a closed chest is selected; opening it makes later passes
			// just play the animation.
			ChangeAnimation(Player.ANIMATION_TREASURE,false);

			//start opening chest
			if(this.m_chestSelected != null) {
				if(!this.m_chestSelected.ChestOpened) {
					SoundController.Instance.PlaySoundTreasureGold();
					this.m_chestSelected.OpenChest(true);
					//Change actionbutton
					WorldEngine.Instance.ChangeStateTreasure();

					//Get type from world
					string typeTreasure=this.m_chestSelected.TypeChest;


					//Check teleport only one time, if not teleport
					if(!GameMapManager.Instance.HasBeenOpened(this.m_chestSelected.Id) && !(m_chestSelected.TypeChest == Chest.ACTOR_SUBTYPE_TELEPORT && GameDataManager.Instance.Teleport==true)) {
						GameDataManager.Instance.OpenChestData(this.m_chestSelected.TypeChest, this.m_chestSelected.TreasureUnits);
					}
					//if is teleport change by GOLD
					else {
						//create gold treausure
						typeTreasure=Item.ACTOR_SUBTYPE_GOLD;
						
						GameDataManager.Instance.OpenChestData(Item.ACTOR_SUBTYPE_GOLD);
					}
					
					//Open normal chest
					GameMapManager.Instance.OpenChest(this.m_chestSelected.Id);
					
					//Add a treausure when open
					Vector3 positionReward=Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position);
					positionReward.y += WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.localScale.y*1.3f;
					this.m_chestItem=WorldEngine.Instance.MyGameBoard.AddItemOpenChest(typeTreasure,positionReward);

				}
			}

			break;
		case Player.SUPER_STATE_DIE:

			// On the first dying pass, hides the interface, plays the groan and shows the blood
			// effect.
			if(m_superIterator==1){
				
				WorldEngine.Instance.MyInterface.gameObject.SetActive(false);

				SoundController.Instance.PlaySoundFXGroan();
				WorldEngine.Instance.BloodEffect.GetComponent<BloodEffect>().Show();
				WorldEngine.Instance.BloodEffect.SetActive(true);
			}

			ChangeAnimation(Player.ANIMATION_DIE,false);

			//---
			this.m_superTimeAcum += Time.deltaTime;

			// After 3 s of dying the level is lost and the player pauses, which ChangeSuperState
			// allows out of DIE.
			if(m_superTimeAcum > 3f){

				//Destroy shadow
				this.DestroyShadow();
				
				//mark WorldEngine TO DIE
				WorldEngine.Instance.GameLoseX();

				//mark to destroy
				this.ChangeSuperState(Actor.SUPER_STATE_PAUSE);
			}

			break;
		case Player.SUPER_STATE_BURN:

			if(m_animation!=Player.ANIMATION_DIE){
				ChangeAnimation(Player.ANIMATION_DIE,false);
			}

			// Ends the game once m_superTimeAcum passes 4, as DIE does after 3 s.
			if(m_superTimeAcum > 4f){
				
				//mark WorldEngine TO DIE
				WorldEngine.Instance.GameLoseX();

				//mark to destroy
				this.ChangeSuperState(Actor.SUPER_STATE_PAUSE);
			}
			
			break;
		
			//STATUS FREE (NO LOGIC)
		case Player.SUPER_STATE_FREE:
			// Free physics lasts 0.9 s before control and frozen rotation return.
			m_superTimeAcum += Time.deltaTime;
			
			if (m_superTimeAcum > 0.9) {
				this.Character.GetComponent<Rigidbody>().freezeRotation=true;
				this.ChangeSuperState(Player.SUPER_STATE_IDLE);
			}

			break;
		}

		//Update effect
		UpdateEffect();

		// falling animation
		if(Character.transform.position.y < -0.1f*GameLevelManager.Instance.FactorScale){
			ChangeAnimation(Player.ANIMATION_FALL,false);
		}

		//FREE FALL
		if(this.Character.transform.position.y < this.m_limitFall) {

			// The portal effect is skipped if already paused, so it is not spawned again on later
			// passes.
			if(m_superState!=Actor.SUPER_STATE_PAUSE){
				UnityEngine.Object.Instantiate(WorldEngine.Instance.fxPortalDimensions, Character.transform.position, new Quaternion(1,1,1,1));
			}

			//mark to dont update GO
			this.Character.SetActive(false);

			// PAUSE is accepted even from DIE or BURN, so a fall always stops the state machine
			// before the fall loss is reported.
			this.ChangeSuperState(Actor.SUPER_STATE_PAUSE);

			WorldEngine.Instance.GameLoseFall();


		} else {
			UpdateShadow();
		}
	}

	/// <summary>
	/// The IUnit members forward to the Actor members of the same name.
	/// </summary>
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
