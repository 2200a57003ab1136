/*
 * Ranged enemy: when attacking, it asks the game board to add an item that travels from its
 * position toward m_goalTargetAttack. It then waits TOTAL_TIME_ATTACK seconds before
 * RecoverActions. CheckForPlayer locks the goal and enters attack when the player is close.
 * Farther away, it waits when the player is on a platform or it is told to stay, and otherwise
 * calls CheckPlayerPositionByEnemy. ChangeSuperState clears the tick counter and timer on a fresh
 * attack, and SuperLogic relies on that to add the item once per attack. Attacking ends as soon as
 * detection loses the player.
 */
using UnityEngine;

public class Orc : Enemy, IUnit {
	
	public const float TOTAL_TIME_ATTACK = 3f;
	
	public Orc(){
	}
	
	public override void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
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
		// A zero delay read from the data is replaced by 200 ms, so the delayed branch of
		// SuperLogic is used unless the value changes later.
		if( m_delayAttack == 0 ){
			m_delayAttack = 200;
		}
	}
	
	public override void Destroy(){
		base.Destroy ();
	}

	public override void OnTriggerEnter(Collider collision){
		base.OnTriggerEnter (collision);
		
		// Contact kills a living player and enters attack if not already attacking; that entry
		// resets the tick counter through ChangeSuperState.
		if( m_superState != StateDamage && m_superState != StateOnlySmash ){
			if( collision.gameObject.tag == "PLAYER" ){
				Debug.Log("Warlock::PLAYER COLLIDED::END GAME!!!");
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.Life > 0) {
					WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
					if(m_superState != StateAttack)
					ChangeSuperState(StateAttack);
				}
			}
		}
	}
	
	void OnTriggerExit( Collider collision ){
		if(collision.gameObject.tag == "CHEST" ){
		}
	}
	
	protected override void CheckForPlayer(float _distance, bool _ignoreStateAttack){
		// Damage, attack and only-smash all stop re-evaluation unless _ignoreStateAttack is set.
		if( m_superState == StateDamage || m_superState == StateAttack || m_superState == StateOnlySmash ){
			if(!_ignoreStateAttack)
				return;
		}
		
		CheckKeepTracking(_distance);
		
		// SET TARGET TO ATTACK TO PLAYER
		if( _distance > 0f ){
			PlayDetectionSound();
			if( _distance < m_detectionDistance ){
				m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
				m_goalTargetAttack.y =  Character.transform.position.y;
				// DIRECTE
				SetTarget(m_goalTargetAttack,StateAttack);
			}
			else {
				// Out of attack range: the orc stores its position and waits when the player is on
				// a platform or m_stayQuietInPlace is set.
				if( 
					(
						WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform
					) 
					|| 
					this.m_stayQuietInPlace
				) {
					m_positionRecover = new Vector3(Character.transform.position.x, Character.transform.position.y, Character.transform.position.z);
					ChangeSuperState(StateWait);
				} else { 
					CheckPlayerPositionByEnemy();
				}
			}
		}
	}
	
	public override void ChangeSuperState( int _newSuperState ){
		// PREPARATE FOR ANIMATION ATTACK
		if(_newSuperState == StateAttack && m_superState != StateAttack ){
			m_subiterator = 0;
			m_subTimeAcum = 0;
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
			// Without a delay, the item is added on the first attack tick, aimed at the goal
			// stored by CheckForPlayer. The player is passed as the last argument only when
			// m_followAttack is set.
			if( m_delayAttack == 0 ){
				if( m_subiterator == 1 ){
					ChangeAnimation(AnimationStateShield, false);
					if(!m_followAttack){
						WorldEngine.Instance.MyGameBoard.AddItem(Character,101, Character.transform.position, m_goalTargetAttack, m_speedAttack, m_moveBlockInDirection, null);
					}else{
						WorldEngine.Instance.MyGameBoard.AddItem(Character,101, Character.transform.position, m_goalTargetAttack, m_speedAttack, m_moveBlockInDirection, WorldEngine.Instance.MyGameBoard.MyPlayer);
					}
				}
				m_subTimeAcum += Time.deltaTime;
				if( m_subTimeAcum > TOTAL_TIME_ATTACK ){
					m_subTimeAcum = 0;
					RecoverActions();
				}
			} else {
				// With a delay, resetting the counter to 0 holds it at 1 until m_delayAttack ms
				// have accumulated; 200 ms takes about 12 frames at 60 fps. The goal is then
				// re-locked to the player, the item is added once, and later ticks fall to
				// default.
				switch(m_subiterator){
				case 1:
					ChangeAnimation(AnimationStateShield,false);
					m_subTimeAcum += Time.deltaTime;
					float _totalLoadAttack = m_delayAttack/1000f;
					if(m_subTimeAcum > _totalLoadAttack){
						m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
						m_goalTargetAttack.y =  Character.transform.position.y;
						if(!m_followAttack){
							WorldEngine.Instance.MyGameBoard.AddItem(Character,101, Character.transform.position, m_goalTargetAttack, m_speedAttack, m_moveBlockInDirection, null);
						}else{
							WorldEngine.Instance.MyGameBoard.AddItem(Character,101, Character.transform.position, m_goalTargetAttack, m_speedAttack, m_moveBlockInDirection, WorldEngine.Instance.MyGameBoard.MyPlayer);
						}
					} else {
						m_subiterator = 0;
					}
					break;
				default:
					// The timer is not cleared at launch, so the 3 s includes the loading delay.
					m_subTimeAcum += Time.deltaTime;
					if( m_subTimeAcum > TOTAL_TIME_ATTACK ){
						m_subTimeAcum = 0;
						RecoverActions();
					}
					break;
				}
			}
			// Every attack tick turns toward the player and abandons the attack as soon as
			// detection returns -1.
			RotateToPlayer();
			if(DetectPlayer(true) == -1)
				RecoverActions();
			break;
		default:
			break;
		}
	}
}
