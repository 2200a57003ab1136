/*
 * Enemy that chases the player directly, with collision against the environment switched off.
 * DetectPlayer feeds CheckForPlayer, which sets an attack target when the player is close and a
 * detection target otherwise. A fresh entry into attack starts at SUBSTATE_INIT, and SuperLogic
 * then moves to FOLLOW, which re-aims at the player's position every tick. Touching the player
 * kills them, freezes detection through m_endAnyOtherAction and switches to SUBSTATE_HIT. After
 * three seconds that substate lifts the freeze and calls RecoverActions.
 */
using UnityEngine;

public class Ghost : Enemy, IUnit {
	
	// ACCIONS
	public const int SUBSTATE_LOAD = 0;			// Carregar-se
	public const int SUBSTATE_INIT = 1;			// Estat per començar una acció
	public const int SUBSTATE_FOLLOW = 2;		// Seguir el jugador
	public const int SUBSTATE_HIT = 3;			// Hit
	public const int SUBSTATE_NULL = -1;		// Sense acció
	
	public Ghost(){
	}
	
	public override void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
		// These run after base Init, so they override whatever the base set for environment
		// collision, view checks, burning, crashing and transport.
		CollidesWithEnvironment = false;
		CheckCollisionView = false;
		IsBurning = false;
		m_isCrashable = false;
		m_isTransportable = false;
		// The inherited list is discarded and rebuilt, so the animation table holds exactly these
		// five entries.
		if(AnimationStates != null){
			AnimationStates.Clear();
			AnimationStates = null;
		}
		AnimationStates = new System.Collections.Generic.List<string>();
		AnimationStates.Add("stateID,0");
		AnimationStates.Add("stateID,1");
		AnimationStates.Add("stateID,1");
		AnimationStates.Add("stateID,2");
		AnimationStates.Add("stateID,3");
		ChangeSubState (SUBSTATE_LOAD);
	}
	
	public override void Destroy(){
		base.Destroy ();
	}

	public override void OnTriggerEnter(Collider collision){
		if(collision.gameObject.tag == "SPIKES" ){
		}
		
		// Contact is ignored while the ghost is damaged or only smashable. The freeze flag is set
		// before KillMe, so DetectPlayer and CheckForPlayer stop reacting until the hit sequence
		// clears it.
		if( m_superState != StateDamage && m_superState != StateOnlySmash ){
			if( collision.gameObject.tag == "PLAYER" ){
				Debug.Log("Ghost::PLAYER COLLIDED::END GAME!!!");
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.Life > 0) {
					m_endAnyOtherAction = true;
					WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
				}
				if(m_superState != StateAttack)
					ChangeSuperState(StateAttack);
				// This must come after ChangeSuperState, because a fresh entry into attack sets
				// SUBSTATE_INIT; this call replaces it with the hit sequence.
				ChangeSubState(SUBSTATE_HIT);
			}
		}
	}
	
	void OnTriggerExit( Collider collision ){
		if(collision.gameObject.tag == "CHEST" ){
		}
	}
	
	/// <summary>
	/// Returns the cone distance to the player, or -1 when detection is blocked. The damage/smash
	/// guard is bypassed when _ignoreStateAttack is true. While attacking or detecting, any
	/// positive distance counts. Otherwise the hole layer must also be clear, and a pass sets the
	/// global detected flag.
	/// </summary>
	protected override float DetectPlayer(bool _ignoreStateAttack){
		if( m_superState == StateDamage || m_superState == StateOnlySmash ){
			if(!_ignoreStateAttack)
				return -1f;
		}
		
		if(m_disableDetection)
			return -1f;
		
		if(m_endAnyOtherAction)
			return -1f;
		
		if(WorldEngine.Instance.MyGameBoard.MyPlayer != null){
			// An invisible player is never detected.
			if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().Invisibility){
				return -1;
			}
			float distToPlayer = Global.IsInsideCone(this, WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position, m_viewDistance, m_angleView) ;
			if(distToPlayer > 0f){
				if(m_superState == StateAttack || m_superState == StateDetection)
					return distToPlayer;
				if( CheckFreePathLayer( WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position, WorldEngine.Instance.LayerMaskHoleNumber ) ){
					WorldEngine.Instance.HasPlayerBeenDetected = true;
					return distToPlayer;
				} else {
					return -1;
				}
			} else {
				return -1;
			}
		}
		return -1;
	}
	
	protected override void CheckForPlayer(float _distance, bool _ignoreStateAttack){
		
		if( m_superState == StateDamage || m_superState == StateOnlySmash ){
			if(!_ignoreStateAttack)
				return;
		}
		
		if(m_endAnyOtherAction)
			return;
		
		// A positive distance below m_detectionDistance means attack, and a larger one means
		// detection. A non-positive distance only matters while following in attack.
		if( _distance > 0f ){
			PlayDetectionSound();
			if( _distance < m_detectionDistance ){
				m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
				// Flattening y keeps the attack goal at the ghost's own height.
				m_goalTargetAttack.y =  Character.transform.position.y;
				// DIRECTE
				SetTarget(m_goalTargetAttack,StateAttack);
			}
			else {
				SetTarget(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,StateDetection);
			}
		}
		else if ( m_superState == StateAttack && m_substate == SUBSTATE_FOLLOW ){
			// IF I AM IN STATE ATTACKING AND MY PLAYER DISAPPEARS
			// I STOP TO ATTACK AND GO BACK TO PLAYER POSITION
			SetTarget(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,StateDetection);
		}
	}
	
	public override void ChangeSuperState( int _newSuperState ){
		
		// SUBSTATE_INIT is set only on a fresh entry, before the base switch. Repeating
		// StateAttack while already attacking keeps FOLLOW or HIT.
		if(_newSuperState == StateAttack && m_superState != StateAttack){
			ChangeSubState(SUBSTATE_INIT);
		}
		base.ChangeSuperState(_newSuperState);
		
	}
	
	public override void SuperLogic (){
		base.SuperLogic ();
		
		if( m_subiterator < 100 ) m_subiterator++;
		
		switch (m_superState) {
		
		case StateDetection:
			break;
		case StateAttack:
			switch(m_substate){
				
			case SUBSTATE_LOAD:
				break;
				
			// INIT lasts one tick: it starts the charge animation and moves straight to FOLLOW.
			case SUBSTATE_INIT:
				ChangeAnimation(AnimationStateCharge,true);
				ChangeSubState(SUBSTATE_FOLLOW);
				break;
				
			case SUBSTATE_FOLLOW:
				// The target is refreshed every tick, so the ghost homes in on a moving player
				// instead of heading to a fixed point.
				m_positionTarget = Global.ClonePoint( WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
				GoTarget();
				break;
				
			case SUBSTATE_HIT:
				RotateToPlayer();
				ChangeAnimation(AnimationStateHit,true);
				// Frame time accumulates; once past 3 seconds, the contact freeze is lifted, the
				// substate becomes SUBSTATE_NULL, and RecoverActions hands control back.
				m_subTimeAcum += Time.deltaTime;
				if( m_subTimeAcum > 3f ){
					m_endAnyOtherAction = false;
					ChangeSubState(SUBSTATE_NULL);
					RecoverActions();
				}
				break;
			}
			break;
		default:
			break;
		}
	}
}
