/*
 * Enemy that charges at the player in a straight line. CheckForPlayer chooses between attacking,
 * heading toward the player and waiting. ChangeSuperState then enters attack at SUBSTATE_LOAD when
 * m_delayAttack is nonzero, or at INIT otherwise. SuperLogic steps LOAD (wait, then lock the
 * goal), INIT (extend the goal, raise speed), CHARGE and HIT (back off, wait four seconds, then
 * RecoverActions). During CHARGE, OnTriggerEnter breaks walls, pushes objects and kills other
 * enemies, and a wall switches it to HIT. m_fxMinotaurHit holds at most one hit effect at a time.
 */
using UnityEngine;

public class Minotaur : Enemy, IUnit {
	
	// ACCIONS
	public const int SUBSTATE_LOAD = 0;			// Carregar-se
	public const int SUBSTATE_INIT = 1;			// Estat per començar una acció
	public const int SUBSTATE_CHARGE = 2;		// Carregar endavant
	public const int SUBSTATE_HIT = 3;			// Hit
	public const int SUBSTATE_NULL = -1;		// Sense acció
	
	Vector3 m_previousPositionAttack;
	GameObject m_fxMinotaurHit;
	
	public Minotaur(){
	}
	
	public override void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
		
		// Attack targets are set without requiring a free path. SuperLogic also uses this flag to
		// toggle m_checkPositionWithPathfindingX per state.
		m_dontBotherIfthereIsAPathJustGo = true;
		
		m_stopIfTargetNotReachable = true;
		
		ApplyProperties(_data);
		if(AnimationStates != null){
			AnimationStates.Clear();
			AnimationStates = null;
		}
		AnimationStates = new System.Collections.Generic.List<string>();
		AnimationStates.Add("stateID,0");
		AnimationStates.Add("stateID,1");
		AnimationStates.Add("stateID,2");
		AnimationStates.Add("stateID,3");
		AnimationStates.Add("stateID,4");
		ChangeSubState (SUBSTATE_LOAD);
	}
	
	public override void Destroy(){
		base.Destroy ();
		// The hit effect belongs to this enemy and is destroyed with it.
		if(m_fxMinotaurHit != null){
			GameObject.DestroyObject(m_fxMinotaurHit);
			m_fxMinotaurHit = null;
		}
	}

	void HitFX ( Vector3 _position ){
		// Only one effect exists at a time: the previous one is destroyed before a new copy of the
		// shared prefab is spawned at the contact point.
		if(m_fxMinotaurHit != null){
			GameObject.DestroyObject(m_fxMinotaurHit);
			m_fxMinotaurHit = null;
		}
		m_fxMinotaurHit = (GameObject) GameObject.Instantiate(WorldEngine.Instance.fxMinotaurHit,_position,new Quaternion(0,0,0,0));
	}

	public override void OnTriggerEnter(Collider collision){
		base.OnTriggerEnter(collision);
		
		// Charge collisions only. A wall triggers HIT and is removed from the board. A physics
		// object gets an explosion force of 6000 with a radius of four cells. An OutCollider makes
		// the minotaur fall. Another enemy is recorded through AddTroll and killed.
		if( m_substate == SUBSTATE_CHARGE ){
			if( collision.gameObject.tag == "WALL" ){
				HitFX(collision.gameObject.transform.position);
				SoundController.Instance.PlaySoundBreakRock();
				ChangeSubState(SUBSTATE_HIT);
				WorldEngine.Instance.MyGameBoard.DestroySolidWall(collision.gameObject);
			}
			if( collision.gameObject.tag == "OBJECT" ){
				collision.gameObject.GetComponent<Rigidbody>().AddExplosionForce(6000f, Character.transform.position, 4*GameLevelManager.Instance.CellSize );
				HitFX(collision.gameObject.transform.position);
			}
		
			if( collision.gameObject.tag == "OutCollider" ){
				FallMe();
			}
			if( collision.gameObject.tag == "ENEMY" ){
				GameMapManager.Instance.AddTroll( collision.gameObject.GetComponent<Enemy>().Id, collision.gameObject.GetComponent<Enemy>().Type, 4 );
				collision.gameObject.GetComponent<Enemy>().KillMe( false );
				HitFX(collision.gameObject.transform.position);
			}
		}
		
		if( m_superState != StateDamage && m_superState != StateOnlySmash ){
			if( collision.gameObject.tag == "PLAYER" ){
				Debug.Log("Minotaour::PLAYER COLLIDED::END GAME!!!");
				// COLISION ENEMY - PLAYER
				if(!WorldEngine.Instance.MyGameBoard.MyPlayer.Invincible && WorldEngine.Instance.MyGameBoard.MyPlayer.Life > 0) {
					WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
					WorldEngine.Instance.MyGameBoard.MyPlayer.DestroyShadow();
					if(collision.gameObject.GetComponent<CapsuleCollider>() != null){
						collision.gameObject.GetComponent<CapsuleCollider>().enabled = false;
						collision.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1f, 0.4f);
						collision.gameObject.GetComponent<BoxCollider>().isTrigger = false;
					}
					collision.gameObject.GetComponent<Rigidbody>().AddExplosionForce(16000f, Character.transform.position, 4f*GameLevelManager.Instance.CellSize );
					// HIT is set after ChangeSuperState, which would otherwise leave LOAD or INIT.
					// Both are skipped when already attacking, so a contact during a charge keeps
					// the current substate.
					if(m_superState != StateAttack){
						ChangeSuperState(StateAttack);
						ChangeSubState(SUBSTATE_HIT);
					}
				}
				// The effect plays on any player contact outside the damage and smash states, even
				// when no kill happened.
				HitFX(collision.gameObject.transform.position);
			}
		}
		
	}
	
	void OnTriggerExit( Collider collision ){
		if(collision.gameObject.tag == "CHEST" ){
		}
	}
	
	public override void ChangeSuperState( int _newSuperState ){
		base.ChangeSuperState(_newSuperState);
		
		// This runs after the base switch and on every call that leaves the state as attack,
		// including repeats. With no delay the charge starts at INIT; otherwise LOAD waits first.
		if(m_superState == StateAttack){
			if(m_delayAttack == 0){
				ChangeSubState(SUBSTATE_INIT);
			} else {
				ChangeSubState(SUBSTATE_LOAD);
			}
		}
		
	}
	
	protected override void CheckForPlayer(float _distance, bool _ignoreStateAttack){
		
		// Here the damage state does not block evaluation; attack and only-smash do, unless
		// _ignoreStateAttack is set.
		if( m_superState == StateAttack || m_superState == StateOnlySmash ){
			if(!_ignoreStateAttack)
				return;
		}
		
		CheckKeepTracking(_distance);
		
		// SET TARGET TO ATTACK TO PLAYER
		if( _distance > 0f ){
			PlayDetectionSound();
			if( _distance < m_detectionDistance ){
			
				// A player on a platform makes the minotaur store its own position in
				// m_positionRecover and wait instead of charging.
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform){
					m_positionRecover = new Vector3(Character.transform.position.x, Character.transform.position.y, Character.transform.position.z);
					ChangeSuperState(StateWait);
				}else{
					m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
					m_goalTargetAttack.y =  Character.transform.position.y;
				
					// Init sets this flag, so the free-path check on the switch layer is normally
					// skipped.
					if(m_dontBotherIfthereIsAPathJustGo){
						SetTarget(m_goalTargetAttack, StateAttack);
					} else if(CheckFreePathLayer(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,WorldEngine.Instance.LayerMaskSwitchNumber)){
						
						SetTarget(m_goalTargetAttack, StateAttack);
					}
				}			
			}
			else {
				// Out of attack range, a platform-bound player or m_stayQuietInPlace puts it into
				// waiting at its current spot; otherwise it moves toward the player in detection.
				if( 
					(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform)
					|| m_stayQuietInPlace 
				) {
					m_positionRecover = new Vector3(Character.transform.position.x, Character.transform.position.y, Character.transform.position.z);
					ChangeSuperState(StateWait);
				} else {
					SetTarget(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position, StateDetection);
				}
			}
		}
	}
	
	public override void SuperLogic (){
		base.SuperLogic ();
		
		// The counter stops at 100; only the value 1 is tested below.
		if( m_subiterator < 100 ) m_subiterator++;
		
		switch (m_superState) {
		
		case StateDetection:
			// Pathfinding position checks are off while detecting and on in attack and in every
			// other state.
			if(m_dontBotherIfthereIsAPathJustGo){
				m_checkPositionWithPathfindingX = false;
			}
			break;
		case StateAttack:
			if(m_dontBotherIfthereIsAPathJustGo){
				m_checkPositionWithPathfindingX = true;
			}
		
			switch(m_substate){
				
			case SUBSTATE_LOAD:
				// LOAD waits m_delayAttack milliseconds. For example, 500 needs 0.5 s of
				// accumulated frame time before the player's position is locked as the goal.
				m_subTimeAcum += Time.deltaTime;
			
				float _totalLoadAttack = m_delayAttack/1000f;
				
				if(m_subTimeAcum > _totalLoadAttack){
					m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
					m_goalTargetAttack.y =  Character.transform.position.y;
					ChangeSubState(SUBSTATE_INIT);
				}
				break;
				
			case SUBSTATE_INIT:
				ChangeAnimation(AnimationStateRun,true);
				
				// The goal is pushed along the same line: with m_extraMove 150 and the player 4
				// units away on XZ, the new goal lies 6 units from the minotaur. The 1.7 speed
				// factor lasts until HIT finishes.
				float _extraDistance = (m_extraMove /100f)*Global.DistanceXZ( m_goalTargetAttack, Character.transform.position );
				Vector3 _dir = (m_goalTargetAttack - Character.transform.position);
				_dir.Normalize();
				m_goalTargetAttack = Character.transform.position + _extraDistance * _dir;
				
				m_factorSpeedModifier = 1.7f;
				ChangeSubState(SUBSTATE_CHARGE);
				break;
				
			case SUBSTATE_CHARGE:
				
				// The animation restarts only when m_subiterator is 1, its first counted tick in
				// this substate.
				if( m_subiterator == 1 ){
					ChangeAnimation(AnimationStateRun,true);
				}
				
				// STORE PLAYER TO FOLLOW PLAYER
				m_previousPositionAttack = Global.ClonePoint(
					WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position
					);
				
				// LogicAlineation receives the target with y and z swapped. With m_followAttack it
				// steers toward the player's current position, but arrival is still measured
				// against m_goalTargetAttack.
				if(!m_followAttack)
					Global.LogicAlineation(	this, new Vector3(m_goalTargetAttack.x , m_goalTargetAttack.z , m_goalTargetAttack.y ), Speed,  20f*Time.deltaTime  , true);
				else
					Global.LogicAlineation(	this, new Vector3(m_previousPositionAttack.x , m_previousPositionAttack.z , m_previousPositionAttack.y ), Speed,  20f*Time.deltaTime  , true);
				
				// Arrival means within two frames of travel on XZ; for example, a speed of 5 at
				// 0.02 s per frame gives 0.2 units.
				if ( Global.DistanceXZ(m_goalTargetAttack, Character.transform.position) < 2*Speed*Time.deltaTime ){
					ChangeSubState(SUBSTATE_HIT);
				}
				
				// Reaching a hole cell in the pathfinding grid makes the minotaur fall mid-charge.
				if(PathFindingMatrix.Instance.GetCellContentByRealPosition(Character.transform.position.x,Character.transform.position.y,Character.transform.position.z) == PathFindingMatrix.CELL_COLLISION_HOLE) {
					FallMe();
				}
				
				break;
				
			case SUBSTATE_HIT:
				if( m_subiterator == 1 ){
					
					// On the first HIT tick it steps back a third of a cell, away from the goal.
					// After 4 s the speed factor returns to 1 and RecoverActions resumes normal
					// behaviour.
					Vector3 _dirRetired = m_goalTargetAttack - Character.transform.position;
					_dirRetired.Normalize();
					Vector3 _pointOutRetired = Character.transform.position - (GameLevelManager.Instance.CellSize/3f)*_dirRetired;
					Global.SetPosition(Character.transform, _pointOutRetired);
					
					ChangeAnimation(AnimationStateHit,true);
				}
				m_subTimeAcum += Time.deltaTime;
				if( m_subTimeAcum > 4f ){
					m_factorSpeedModifier = 1f;
					ChangeSubState(SUBSTATE_NULL);
					RecoverActions();
				}
				break;
			}
			break;
		default:
			if(m_dontBotherIfthereIsAPathJustGo){
				m_checkPositionWithPathfindingX = true;
			}
			break;
		}
	}
}
