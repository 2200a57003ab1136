/*
 * Melee enemy that detects the player by plain distance rather than a view cone, and kills them on
 * contact. DetectPlayer returns the XZ distance when the player is visible, within m_viewDistance,
 * unblocked on the hole layer and reachable, and -1 otherwise. CheckForPlayer turns that distance
 * into a chase at normal speed, a recover, or a slower search. SuperLogic steps the follow
 * sub-states from INIT to FOLLOW, which re-targets the player every frame, or to HIT, which runs
 * three seconds of attack animation. RecoverActions keeps searching instead of recovering while it
 * tracks a player seen once.
 */
using UnityEngine;
using System.Collections.Generic;

public class Wolf : Enemy, IUnit
{
	public const int SUBSTATE_LOAD = 0;
	public const int SUBSTATE_INIT = 1;
	public const int SUBSTATE_FOLLOW = 2;
	public const int SUBSTATE_HIT = 3;
	public const int SUBSTATE_NULL = -1;

	public Wolf()
	{
		
	}
	
	public override void Init(string _id,Vector3 _pos,Vector3 _size,float _speed, string _type, string _states, string _data)
	{
		base.Init(_id,_pos,_size,_speed,_type,_states,_data);
		
		if(AnimationStates!=null)
		{
			AnimationStates.Clear(); AnimationStates= null;
		}
		AnimationStates = new List<string>();
		
		AnimationStates.Add("stateID,0");
		AnimationStates.Add ("stateID,1");
		AnimationStates.Add("stateID,2");
		AnimationStates.Add ("stateID,3");
		// These five animation entries replace any list from the base Init and are kept in this
		// order.
		AnimationStates.Add("stateID,4");

		ChangeSubState(Wolf.SUBSTATE_LOAD);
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
		if(m_superState != STATE_ATTACK
			&& m_superState != STATE_DIE
			&& collision.gameObject.tag=="PLAYER")// Si en collision con el jugador, si no se está eliminando el enemigo
		{
			Debug.Log("Wolf::PLAYER COLLIDED::END GAME!!!");
			if(WorldEngine.Instance.MyGameBoard.MyPlayer.Life > 0)
			{
				// Set before KillMe, this flag stops detection and tracking until HIT clears it.
				m_endAnyOtherAction = true;
				WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
			}
			if(m_superState != STATE_FOLLOW)
			{
				// Entering follow resets the sub-state to INIT, so HIT has to be set afterwards to
				// stick.
				ChangeSuperState(STATE_FOLLOW);

			}

			ChangeSubState(Wolf.SUBSTATE_HIT);
		}
	}
	private void OnTriggerExit(Collider collision)
	{
		if(collision.gameObject.tag=="CHEST")
		{

		}
	}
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

			// Only horizontal distance counts and there is no view angle, so a player behind the
			// wolf is detected as easily as one in front.
			float distance = Global.DistanceXZ(Character.transform.position,WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
			if(distance < m_viewDistance)// Si el player está al alcance
			{
				if(CheckFreePathLayer(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,
					WorldEngine.Instance.LayerMaskHoleNumber))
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

		// A true result from CheckKeepTracking ends this check for the frame before any other
		// branch runs.
		if(CheckKeepTracking(_distance))
		{
			return;
		}
		if(m_endAnyOtherAction)
		{
			return;
		}
		if(_distance > 0)
		{
			PlayDetectionSound();
			if(_distance < m_detectionDistance)
			{
				if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform)
				{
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
						m_factorSpeedModifier = 1.0f;
						SetTarget(m_goalTargetAttack,STATE_FOLLOW);
					}
					else if(CheckFreePathLayer(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,
						WorldEngine.Instance.LayerMaskSwitchNumber))
					{
						m_factorSpeedModifier = 1.0f;
						// If neither the override flag nor a free path on the switch layer holds,
						// the wolf takes no action this frame.
						SetTarget(m_goalTargetAttack,STATE_FOLLOW);
					}
				}
			}			
			else if(WorldEngine.Instance.MyGameBoard.MyPlayer.GetComponent<Player>().CollidingPlatform ||
				m_stayQuietInPlace)
			{
				m_positionRecover = new Vector3(Character.transform.position.x,
					Character.transform.position.y,
					Character.transform.position.z);
				
				ChangeSuperState(STATE_RECOVER);

			}
			else
			{	
				// The search pace is 0.6×, slower than the 1.0× direct chase.
				m_factorSpeedModifier = 0.6f;
				CheckPlayerPositionByEnemy();
			}		
		}	
		else
		{
			// With no detection, the speed multiplier returns to normal.
			m_factorSpeedModifier = 1;
		}
	}

	public override void ChangeSuperState(int _newSuperState)
	{
		if(_newSuperState == Enemy.STATE_FOLLOW && m_superState != Enemy.STATE_FOLLOW)
		{
			ChangeSubState(Wolf.SUBSTATE_INIT);
		}
		base.ChangeSuperState(_newSuperState);
	}

	public override void RecoverActions()
	{
		// Once the player has been seen and tracking is on, recovery is replaced by another
		// CheckPlayerPositionByEnemy search.
		if(m_hasBeenDetectedOnce && m_keepTracking)
		{
			Debug.Log("Enemy::RecoverActions:KEEP LOOKING FOR PLAYER");
			CheckPlayerPositionByEnemy();
		}
		else
		{
			base.RecoverActions();
		}
	}
	public override void SuperLogic() 
	{
		base.SuperLogic();

		// The counter stops at 100, so it cannot overflow however long a state lasts.
		if(m_subiterator < 100)
			m_subiterator++;
				
		switch(m_superState)
		{
			case STATE_IDLE:
			{
			}
			break;
			case STATE_FOLLOW://Sigue al personaje.
			{
				switch(m_substate)
				{
					case Wolf.SUBSTATE_INIT:
					{
						ChangeAnimation(STATE_ENEMY_RUN,true);
						ChangeSubState(Wolf.SUBSTATE_FOLLOW);

					}
					break;
					case Wolf.SUBSTATE_FOLLOW:
					{
						m_positionTarget = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
						GoTarget();
	
					}
					break;
					case Wolf.SUBSTATE_HIT:
					{
						RotateToPlayer();
						ChangeAnimation(STATE_ENEMY_HIT,true);
						m_subTimeAcum += Time.deltaTime;
						// After three seconds of the hit animation, the action block is lifted and
						// RecoverActions decides whether to search again or recover.
						if(m_subTimeAcum>3.0f)
						{
							m_endAnyOtherAction = false;
							ChangeSubState(Wolf.SUBSTATE_NULL);
							RecoverActions();
						}
					}
					break;
					
				}

			}
			break;
			case STATE_SUFER_ATTACK:
			{
			}
			break;
		}
	}

}
