/*
 * Enemy that starts out alerted and, once it detects the player, chases them and kills them on
 * contact. DetectPlayer checks a view cone and rejects an invisible or unmoved player, a view
 * through a door and an unreachable position. CheckForPlayer turns a positive distance into a
 * chase, a recover or a search, each with a speed multiplier that GoalCancel and GoalReached reset
 * to 1. SuperLogic steps the follow sub-states: INIT starts the run animation, FOLLOW re-targets
 * the player every frame, and HIT plays the attack for three seconds before recovering.
 */
using UnityEngine;
using System.Collections.Generic;

public class Skeleton : Enemy, IUnit
{
	public const int SUBSTATE_LOAD = 0;
	public const int SUBSTATE_INIT = 1;
	public const int SUBSTATE_FOLLOW = 2;
	public const int SUBSTATE_HIT = 3;
	public const int SUBSTATE_NULL = -1;


	/// <summary>
	/// Guards the one-time alerted setup in STATE_LOAD, so SetRandomAlertedTarget runs on the first
	/// pass only.
	/// </summary>
	private bool m_firstExecution = true;

	public Skeleton()
	{

	}

	public override void Init(string _id,Vector3 _pos,Vector3 _size,float _speed, string _type, string _states, string _data)
	{
		base.Init(_id,_pos,_size,_speed,_type,_states,_data);
		
		m_enableCollisionVision = false;

		m_isAlerted = true;

		if(AnimationStates!=null)
		{
			// Any list left by the base Init is cleared and replaced, and the five entries below
			// are kept in this order.
			AnimationStates.Clear(); AnimationStates= null;
		}
		AnimationStates = new List<string>();
		
		AnimationStates.Add("stateID,0");
		AnimationStates.Add("stateID,1");
		AnimationStates.Add ("stateID,1");
		AnimationStates.Add("stateID,2");
		AnimationStates.Add ("stateID,3");	

		ChangeSubState(Skeleton.SUBSTATE_LOAD);
	}

	public override void Destroy()
	{
		base.Destroy();
	}
	public override void OnTriggerEnter(Collider collision)
	{
		base.OnTriggerEnter(collision);

		if(collision.gameObject.tag=="OutCollider")
		{
			FallMe();
		}

		// Player contact counts only while the skeleton is neither attacking nor dying.
		if(m_superState != STATE_ATTACK
			&& m_superState != STATE_DIE
			&& collision.gameObject.tag=="PLAYER")// Si en collision con el jugador, si no se está eliminando el enemigo
		{
			Debug.Log("Skeleton::PLAYER COLLIDED::END GAME!!!");
			if(WorldEngine.Instance.MyGameBoard.MyPlayer.Life>0)
			{
				// m_endAnyOtherAction blocks detection and tracking until the HIT sub-state clears
				// it three seconds later.
				m_endAnyOtherAction = true;
				WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
			}

			if(m_superState != STATE_FOLLOW)
			{
				// Follow must be entered before HIT is set. Entering follow from another state
				// resets the sub-state to INIT, which would overwrite HIT if the order were
				// reversed.
				ChangeSuperState(STATE_FOLLOW);
			}

			ChangeSubState(Skeleton.SUBSTATE_HIT);
		}
	}
	private void OnTriggerExit(Collider collision)
	{
		if(collision.gameObject.tag=="CHEST")
		{
		}
	}
		
	public override void ChangeSuperState(int _newSuperState)
	{
		// The reset to INIT happens only on a fresh entry to follow, so re-entering while already
		// following keeps the current sub-state.
		if(_newSuperState == Enemy.STATE_FOLLOW && m_superState != Enemy.STATE_FOLLOW)
		{
			ChangeSubState(Skeleton.SUBSTATE_INIT);
		}
		base.ChangeSuperState(_newSuperState);
	}

	/// <summary>
	/// Returns the cone distance to the player, or -1 when any check fails. The global detected
	/// flag is set only when every check passes, and a failed reachability test also falls through
	/// to -1.
	/// </summary>
	protected override float DetectPlayer(bool _ignoreStateAttack)
	{
		if(m_superState == STATE_ATTACK || m_superState == STATE_DIE)
		{
			if(!_ignoreStateAttack)
			{
				return -1;
			}
		}

		if(m_disableDetection)
		{
			return -1;
		}

		if(m_endAnyOtherAction)
		{
			return -1;
		}

		// Esto ocurra cuando el boss se muere y se elimina el personaje jugador.
		if(WorldEngine.Instance.MyGameBoard.MyPlayer!= null)
		{
			if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().Invisibility)
			{
				return -1;
			}
			float distance = Global.IsInsideCone(this,WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,m_viewDistance,m_angleView);
			string tag = Global.GetTagCollisionPath(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,Character.transform.position,new int[]{WorldEngine.Instance.LayerMaskHoleNumber});

			if(distance < m_viewDistance && tag != "DOOR" && WorldEngine.Instance.MyGameBoard.MyPlayer.HasMoved) 
			{

				if(ReachableTarget(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position))
				{
					WorldEngine.Instance.HasPlayerBeenDetected = true;
					return distance;
				}
			}
			else
			{
				return -1;
			}
		}
		return -1;
	}

	protected override void CheckForPlayer(float _distance,bool _ignoreStateAttack)
	{

		if(m_superState == STATE_ATTACK || m_superState == STATE_DIE)
		{
			if(!_ignoreStateAttack)
			{
				return;
			}
		}
		
		CheckKeepTracking(_distance);

		if(m_endAnyOtherAction)
		{
			return;
		}

		// A positive distance means DetectPlayer succeeded; -1 skips everything below.
		if(_distance > 0)
		{
			PlayDetectionSound();

			if(_distance < m_detectionDistance)
			{
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform)
				{
					// When the player is on a platform, the skeleton stores its own position as
					// m_positionRecover and switches to STATE_RECOVER instead of chasing.
					m_positionRecover = new Vector3(Character.transform.position.x,
						Character.transform.position.y,
						Character.transform.position.z);

					ChangeSuperState(STATE_RECOVER);
				}
				else
				{	
					m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
					m_goalTargetAttack.y = Character.transform.position.y;
					if(m_dontBotherIfthereIsAPathJustGo)
					{
						// Direct chases run at 1.5× speed, and the search fallback below uses
						// 2.0×.
						m_factorSpeedModifier = 1.5f;
						SetTarget(m_goalTargetAttack,STATE_FOLLOW);//HACK

					}
					else if(CheckFreePathLayer(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,
							WorldEngine.Instance.LayerMaskSwitchNumber))
					{
						m_factorSpeedModifier = 1.5f;
						SetTarget(m_goalTargetAttack,STATE_FOLLOW); //HACK
					}
					else
					{
						m_factorSpeedModifier = 2.0f;
						CheckPlayerPositionByEnemy();
					}
				}
			}			
			else if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform || m_stayQuietInPlace)
			{
				m_positionRecover = new Vector3(Character.transform.position.x,
					Character.transform.position.y,
					Character.transform.position.z);
				
				ChangeSuperState(STATE_RECOVER);				
			}
			else
			{	
				m_factorSpeedModifier = 2.0f;
				CheckPlayerPositionByEnemy();
			}	
		}		
	}
	public override void GoalCancel()
	{
	
		base.GoalCancel();
		m_factorSpeedModifier = 1; // HACK
	}
	public override void GoalReached()
	{
		base.GoalReached();
		m_factorSpeedModifier = 1; // HACK
	}
	public override void RecoverActions()
	{
		Debug.Log("Enemy::RecoverActions:RECOVER ACTIONS");
		base.RecoverActions();

		m_suspiciousSoundPosition = Vector3.zero;
		ChangeAnimation(STATE_ENEMY_IDLE,true);
	}
	public override void SuperLogic() 
	{
		base.SuperLogic();
		if(m_subiterator < 100)
			m_subiterator++;
		
		switch(m_superState)
		{
			case STATE_LOAD:
			{
				if(m_firstExecution)
				{
					m_firstExecution = false;
	
					m_isAlerted = true;
					SetRandomAlertedTarget();
				}
			}
			break;
			case STATE_IDLE:
			{
			}
			break;
			case STATE_FOLLOW:
			{
				switch(m_substate)
				{
					case Skeleton.SUBSTATE_INIT:
					{
						ChangeAnimation(STATE_ENEMY_RUN,true);
						ChangeSubState(Skeleton.SUBSTATE_FOLLOW);
					}
					break;
					case Skeleton.SUBSTATE_FOLLOW:
					{
						// The player's position is copied every frame, so GoTarget chases where
						// the player is now rather than where they were first seen.
						m_positionTarget = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
						GoTarget();
					}
					break;
					case Skeleton.SUBSTATE_HIT:
					{
						RotateToPlayer();
						ChangeAnimation(STATE_ENEMY_HIT,true);
						m_subTimeAcum += Time.deltaTime;
						// After three seconds in HIT, the action block is lifted and
						// RecoverActions returns the skeleton to its normal behaviour.
						if(m_subTimeAcum>3.0f)
						{
							m_endAnyOtherAction = false;
							ChangeSubState(Skeleton.SUBSTATE_NULL);
							RecoverActions();
						}
					}
					break;

				}
			}
			break;
		}



	}


}
