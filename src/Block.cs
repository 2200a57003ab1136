/*
 * Pushable block that shares the player's plane and moves in whole grid cells. While idle, a
 * player touch calls MoveBlock, which picks a direction from the block's cell and the player's
 * cell, sets a target one cell away or far across the board, and enters STATE_GO. Logic then
 * slides the block and its separate movement collider toward that target. CheckCollision handles
 * trigger events by state: it stops the block on obstacles, hits crashable enemies, or starts a
 * fall over holes and board edges. Transport by other actors goes through ApplyTransport and
 * GoalTransportReached, and once STATE_FALLING is reached no further state change is accepted.
 */
using UnityEngine;

/// <summary>
/// Block.
/// Es el clase que representa a bloques que pueden moverse y están en el mismo plano y dimensiones
/// que el player.
/// </summary>
public class Block : Actor, IUnit {

	public const string TAG_BLOCK = "BLOCK";
	
	/// <summary>
	/// States driven by Logic and CheckCollision; STATE_FALLING is final because ChangeState drops
	/// every request once it is set.
	/// </summary>
	public const int 	STATE_IDLE						= 0;
	public const int 	STATE_GO						= 1;
	public const int 	STATE_PROCESS_OF_FALLING		= 2;
	public const int 	STATE_FALLING					= 3;
	public const int	STATE_TRANSPORT					= 4;
	public const int 	STATE_NULL						= -1;

	/// <summary>
	/// True when the block's level data is "ONE"; a push then moves it a single cell instead of
	/// sliding until something stops it.
	/// </summary>
	private bool m_oneMovement;

	/// <summary>
	/// Point the block moves toward in STATE_GO and STATE_PROCESS_OF_FALLING; MoveBlock sets it,
	/// and hole handling sets it to the current position.
	/// </summary>
	private Vector3 m_targetBlock;
	/// <summary>
	/// Holds a grid cell or a snapped world position, depending on the caller; in idle, Logic turns
	/// it into the cell's world corner plus half the size and pins the block there.
	/// </summary>
	private Vector3 m_posMatrixReal;

	/// <summary>
	/// Separate box collider, 0.8 of the block's size, added to the game board in Init and moved
	/// with the block while pushed or transported; it is released when a fall starts or on Destroy.
	/// </summary>
	private GameObject m_colliderMovement;

	/// <summary>
	/// Trigger enters minus exits counted while in STATE_TRANSPORT, reset to zero when a transport
	/// begins.
	/// </summary>
	private int m_collisionsWithHole;

	#region Properties
	public bool OneMovement{
		get{return m_oneMovement;}
	}

	/// <summary>
	/// A falling block reports itself as not transportable, whatever m_isTransportable holds.
	/// </summary>
	public override bool IsTransportable{
		get{
			if (m_state == STATE_FALLING){
				return false;
			}
			return m_isTransportable;
		}
		set{m_isTransportable = value;}
	}

	#endregion

	public Block(){
		m_oneMovement = false;
		ChangeState(STATE_NULL);
	}

	#region IUnit implementation

	// Override
	public override void Init(string _id, Vector3 _pos, Vector3 _size, 
	                          float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);

		m_isAlignable = false;
		m_checkCollisionView = false;

		m_collidesWithEnvironment = false;

		m_isBurning = false;

		// Horizontal speed scaled by the level factor, e.g. 100 at FactorScale 1.
		m_speedX = 100 * GameLevelManager.Instance.FactorScale;

		// Kinematic trigger without gravity: only code moves the block, and its contacts reach
		// CheckCollision through the trigger callbacks. Every fall path switches these three
		// settings back so physics can drop it.
		gameObject.GetComponent<Collider>().isTrigger 		= true;
		gameObject.GetComponent<Rigidbody>().isKinematic 	= true;
		gameObject.GetComponent<Rigidbody>().useGravity 	= false;

		m_isTransportable = true;
		m_isSpeedModifier = true;

		m_oneMovement = _data.Equals("ONE");

		m_colliderMovement = WorldEngine.Instance.MyGameBoard.AddEmptyBoxCollider(Character.transform.position, 0.8f*m_size);

		ChangeState(STATE_IDLE);
	}

	// Override
	public override void Destroy(){
		// The movement collider is a separate object, so it is removed before the base teardown.
		DestroyColliderMovement();

		base.Destroy();
	}

	public bool MoveBlock(Vector3 _posPlayer, bool _isOrcWave){
		return MoveBlock(_posPlayer, -1, _isOrcWave);
	}

	/// <summary>
	/// Returns false without moving when super force is zero or less and the push is not an orc
	/// wave, or when the neighbouring cell blocks it. Otherwise it sets the target, enters STATE_GO
	/// and returns true. A _direction of -1 means the direction is derived from _posPlayer.
	/// </summary>
	public bool MoveBlock(Vector3 _posPlayer, int _direction, bool _isOrcWave){
		if (GameDataManager.Instance.SuperForce<=0 && !_isOrcWave){
			return false;
		}
		// Cell of the block itself, since Character is the block: world x and z divided by cell
		// width times scale, then truncated. With width 10 and scale 1, x 23.7 gives cell 2.
		Vector2 playerPosMatrix = new Vector2(
			(int)(Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)), 
			(int)(Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));

		int direction = _direction;
		if (direction==-1){
			Vector2 posMatrixTarget = new Vector2(
				(int)(_posPlayer.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)), 
				(int)(_posPlayer.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));
			direction = Global.GetDirection(playerPosMatrix, posMatrixTarget);
		}

		// Grid step for each direction; UP lowers the z cell and DOWN raises it. Any other value
		// leaves a zero step, so the target equals the current position.
		Vector2 directionBlock = new Vector2();
		switch (direction){
			case Global.RIGHT 	: directionBlock = new Vector2(1, 0); break;
			case Global.LEFT 	: directionBlock = new Vector2(-1, 0); break;
			case Global.UP 		: directionBlock = new Vector2(0, -1); break;
			case Global.DOWN 	: directionBlock = new Vector2(0, 1); break;
		}

		// Check walls
		Vector2 posMatrixNextToPlayer = playerPosMatrix + 1*directionBlock;
		int valueCheck = PathFindingMatrix.Instance.GetCellContent((int)posMatrixNextToPlayer.x, (int)posMatrixNextToPlayer.y, 0);
		// The push is refused only when that cell holds something other than empty, hole or
		// transport and also lies inside the board. Cells outside the boundaries never block, so a
		// block can be pushed off the edge.
		if (valueCheck!=PathFindingMatrix.CELL_EMPTY && valueCheck!=PathFindingMatrix.CELL_COLLISION_HOLE && valueCheck!=PathFindingMatrix.CELL_COLLISION_TRANSPORT &&
			!PathFindingMatrix.Instance.OutOfBoundaries((int)posMatrixNextToPlayer.x, (int)posMatrixNextToPlayer.y, 0)){
			return  false;
		}

		Vector2 distanceTarget = new Vector2(0, 0);
		// One cell for ONE blocks, e.g. 10 units at width 10 and scale 1. Otherwise 100 cells
		// (1000 units), so the block keeps sliding until an obstacle stops it or it leaves the
		// board.
		if (m_oneMovement){
			distanceTarget.x = directionBlock.x*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
			distanceTarget.y = directionBlock.y*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
		}else{
			distanceTarget.x = directionBlock.x*100*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
			distanceTarget.y = directionBlock.y*100*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
		}
		m_targetBlock = new Vector3(Character.transform.position.x + distanceTarget.x,
		                            Character.transform.position.y,
		                            Character.transform.position.z + distanceTarget.y);
		SetTarget(m_targetBlock, SUPER_STATE_STOP);

		ChangeState(STATE_GO);

		return true;
	}




	/// <summary>
	/// Called in STATE_GO on arrival or on hitting an obstacle. It rewrites the position from its
	/// cell-scaled coordinates and returns to STATE_IDLE, where Logic snaps the block onto its
	/// cell.
	/// </summary>
	private void FixBlock(){
		Vector3 posOut = new Vector3(Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale), 0,
		                             Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		Vector3 pos = new Vector3(posOut.x*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale), Character.transform.position.y,
		                          posOut.z*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		Global.SetPosition(Character.transform, pos);
		
		ChangeState(STATE_IDLE);
	}

	/// <summary>
	/// Variant for callers that supply the position; unlike the private one, it also moves the
	/// movement collider to the same spot.
	/// </summary>
	public void FixBlock(Vector3 _pos){
		Vector3 posOut = new Vector3(_pos.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale), 0,
		                             _pos.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		Vector3 pos = new Vector3(posOut.x*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale), Character.transform.position.y,
		                          posOut.z*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		Global.SetPosition(Character.transform, pos);
		if (m_colliderMovement!=null){
			Global.SetPosition(m_colliderMovement.transform, pos);
		}
		
		ChangeState(STATE_IDLE);
	}



	/// <summary>
	/// Nulls the field, so repeated calls from the fall states and Destroy do nothing after the
	/// first.
	/// </summary>
	private void DestroyColliderMovement(){
		if (m_colliderMovement!=null){
			Object.DestroyObject(m_colliderMovement);
			m_colliderMovement = null;
		}
	}

	private void OnTriggerEnter(Collider collision) {
		CheckCollision(collision.gameObject, collision.gameObject.tag, true);
	}

	private void OnTriggerExit(Collider collision) {
		CheckCollision(collision.gameObject, collision.gameObject.tag, false);
	}

	private void OnCollisionEnter(Collision col) {
	}

	/// <summary>
	/// Reacts to a trigger contact according to the block's state and the other object's tag;
	/// states other than TRANSPORT, IDLE and GO ignore contacts.
	/// </summary>
	private void CheckCollision(GameObject _collidedObject, string _name, bool _isEnter){
		switch(m_state){
			case STATE_TRANSPORT :
				if (_isEnter){
					m_collisionsWithHole++;
				}else{
					m_collisionsWithHole--;
				}

				switch(_name) {
					case "HoleCollider"		:
						// During transport, a hole or the out collider switches straight to
						// physics, without the 0.2 s delay used elsewhere.
						gameObject.GetComponent<Collider>().isTrigger 		= false;
						gameObject.GetComponent<Rigidbody>().isKinematic 	= false;
						gameObject.GetComponent<Rigidbody>().useGravity 	= true;
						ChangeState(STATE_FALLING);
						break;

					case "OutCollider"		:
						gameObject.GetComponent<Collider>().isTrigger 		= false;
						gameObject.GetComponent<Rigidbody>().isKinematic 	= false;
						gameObject.GetComponent<Rigidbody>().useGravity 	= true;
						ChangeState(STATE_FALLING);
						break;
				}

				break;

			case STATE_IDLE :
				switch(_name) {
					case "ENEMY" :
						break;

					case "PLAYER" : 
						// Clears the player's block-collision state before trying the push; the
						// push animation plays only when MoveBlock accepts the push.
						WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CancelBlockCollision();
						if (MoveBlock(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, false)){
							WorldEngine.Instance.MyGameBoard.MyPlayer.ActivatePushAnimation();
						}
						break;
						
					case "HoleCollider" :
						// An idle block has no push target: it waits over the hole.
						m_targetBlock = Character.transform.position;
						ChangeState(STATE_PROCESS_OF_FALLING);
						break;

					case "OutCollider"		:
						gameObject.GetComponent<Collider>().isTrigger 		= false;
						gameObject.GetComponent<Rigidbody>().isKinematic 	= false;
						gameObject.GetComponent<Rigidbody>().useGravity 	= true;
						ChangeState(STATE_FALLING);
						break;
				}
				break;

			case STATE_GO :
				switch(_name) {
					case "PLAYER" :
						// OK, no pasa nada.
						break;
						
					// Any obstacle tag stops a moving block where it is; opened chests count here
					// because they are retagged OBJECTSTATIC.
					case "WALL" :
					case "CHEST" :
					case "SPIKES" :
					case TAG_BLOCK :
					case "OBJECT" :
					case Objecto.TAG_OBJECT_STATIC :
						FixBlock();
						break;
						
					case "HoleCollider" :
						// Keeps the push target, so the block goes on moving toward it during the
						// delay before falling.
						ChangeState(STATE_PROCESS_OF_FALLING);
						break;

					case "OutCollider"		:
						gameObject.GetComponent<Collider>().isTrigger 		= false;
						gameObject.GetComponent<Rigidbody>().isKinematic 	= false;
						gameObject.GetComponent<Rigidbody>().useGravity 	= true;
						ChangeState(STATE_FALLING);
						break;

					case "ENEMY" :
						// Only crashable enemies are hit, and they receive the block's position.
						if (_collidedObject.GetComponent<Enemy>().IsCrashable){
							_collidedObject.GetComponent<Enemy>().ApplyCollisionBlock(Character.transform.position);
						}
						break;
				}
				break;
		}
		
	}

	/// <summary>
	/// Once falling, every later state request is dropped, so the hole, transport and idle handlers
	/// cannot pull the block back out of the fall.
	/// </summary>
	public override void ChangeState(int newState){
		if (m_state!=STATE_FALLING){
			base.ChangeState(newState);
		}
	}

	#region Transport
	public override bool ApplyTransport(Vector3 _position, Vector3 _posmatrix, int _direction, float _factorSpeedTransport){
		// Entering transport from a non-falling state resets the hole contact count. Repeated
		// calls while already transporting or falling keep the state and only forward to the base.
		if (m_state!=STATE_TRANSPORT && m_state!=STATE_FALLING && m_state!=STATE_PROCESS_OF_FALLING){
			m_collisionsWithHole = 0;

			ChangeState(STATE_TRANSPORT);
		}

		return base.ApplyTransport(_position, _posmatrix, _direction, _factorSpeedTransport);
	}
	/// <summary>
	/// At the end of a transport, the block's cell decides the outcome: a hole cell starts the
	/// delayed fall at the current position, a fall already set by a trigger turns physics on, and
	/// anything else returns to idle. The super state is stopped in every case.
	/// </summary>
	public override void GoalTransportReached(){
		base.GoalTransportReached();

		// Pocision calculada en la matriz
		m_posMatrixReal = new Vector3((int) (Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)),
		                              Character.transform.position.y, 
		                              (int) (Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));

		int valueCheck = PathFindingMatrix.Instance.GetCellContent((int)m_posMatrixReal.x, (int)m_posMatrixReal.z, 0);

		if (valueCheck==PathFindingMatrix.CELL_COLLISION_HOLE || m_state==STATE_FALLING){
			if (valueCheck==PathFindingMatrix.CELL_COLLISION_HOLE){
				m_targetBlock = Character.transform.position;
				ChangeState(STATE_PROCESS_OF_FALLING);
			}else{
				gameObject.GetComponent<Collider>().isTrigger 		= false;
				gameObject.GetComponent<Rigidbody>().isKinematic 	= false;
				gameObject.GetComponent<Rigidbody>().useGravity 	= true;
				ChangeState(STATE_FALLING);
			}
			
		}else{
			ChangeState(STATE_IDLE);
		}
		
		ChangeSuperState(SUPER_STATE_STOP);
	}
	#endregion
	#endregion

	#region Actor implementation
	public override void Logic() {
		base.Logic();
		switch(m_state){
			case STATE_TRANSPORT :
				// Only the movement collider is moved here, toward the block's current position.
				Global.MoveObjectToTarget(m_colliderMovement, Character.transform.position, Speed);
				break;
			case STATE_IDLE :
				// Pocision calculada en la matriz
				if (m_iterator==1){
					m_posMatrixReal = new Vector3((int) (Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)),
					                              Character.transform.position.y, 
					                              (int) (Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));
					m_posMatrixReal.x = m_posMatrixReal.x*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
					m_posMatrixReal.z = m_posMatrixReal.z*(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale);
					m_posMatrixReal.x += Size.x/2;
					m_posMatrixReal.z += Size.z/2;
				}
	
				// On later idle passes the block is put back on that spot whenever it differs.
				if (m_posMatrixReal != Character.transform.position && m_iterator>0){
					Global.SetPosition(Character.transform, m_posMatrixReal);
				}
				break;
			case STATE_GO :
				Global.MoveActorToTarget(this, new Vector3(m_targetBlock.x, m_targetBlock.y, m_targetBlock.z), Speed);
				Global.MoveObjectToTarget(m_colliderMovement, new Vector3(m_targetBlock.x, m_targetBlock.y, m_targetBlock.z), Speed);

				// Arrival test: the block is closer in XZ than one frame's travel, so it stops
				// instead of overshooting.
				if (Global.DistanceXZ(Character.transform.position, m_targetBlock)<Speed*Time.deltaTime){
					FixBlock();
				}
				DestroyByFall();

				// Out
				m_posMatrixReal = new Vector3((int) (Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)),
				                              Character.transform.position.y, 
				                              (int) (Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)));
				// Leaving the board while sliding starts the fall; the STATE_FALLING branch
				// enables physics on its first pass.
				if (PathFindingMatrix.Instance.OutOfBoundaries((int)m_posMatrixReal.x, (int)m_posMatrixReal.z, 0)){
					ChangeState(STATE_FALLING);
				}

				break;

			case STATE_PROCESS_OF_FALLING :
				if (m_iterator==1){
					// The movement collider is dropped when the delayed fall starts.
					DestroyColliderMovement();
				}
				Global.MoveActorToTarget(this, new Vector3(m_targetBlock.x, m_targetBlock.y, m_targetBlock.z), Speed);
				m_timeAcum+=Time.deltaTime;
				// The block keeps moving toward its target for about 0.2 s after touching a hole, then
				// falls.
				if (m_timeAcum>0.2f){
					ChangeState(STATE_FALLING);
				}
				break;

			case STATE_FALLING :
				// First pass of the fall: the collider is released and the block is handed to
				// gravity; DestroyByFall runs on every pass.
				if (m_iterator==1){
					DestroyColliderMovement();
					gameObject.GetComponent<Collider>().isTrigger 		= false;
					gameObject.GetComponent<Rigidbody>().isKinematic 	= false;
					gameObject.GetComponent<Rigidbody>().useGravity 	= true;
				}
				DestroyByFall();
				break;
		}
	}

	#endregion
}
