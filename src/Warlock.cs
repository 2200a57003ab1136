/*
 * Ranged enemy that casts fireballs at the player. CheckForPlayer sends it into STATE_FOLLOW with
 * the player's position as m_goalTargetAttack. ChangeSuperState zeroes the sub-counter and timer
 * on every entry to that state. In STATE_FOLLOW, SuperLogic waits m_delayAttack milliseconds and
 * spawns the shot through AddItem, homing on the player when m_followAttack is set. It then cools
 * down for TOTAL_TIME_ATTACK seconds and recovers, while facing the player every frame and
 * recovering early once DetectPlayer fails.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Warlock.
/// </summary>
public class Warlock : Enemy, IUnit
{
	public const float TOTAL_TIME_ATTACK= 2.0f;

	public Warlock()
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
		AnimationStates.Add("stateID,1");
		AnimationStates.Add ("stateID,1");
		AnimationStates.Add("stateID,2");
		AnimationStates.Add ("stateID,3");	

		if(m_delayAttack==0.0f)
		{
			// A zero m_delayAttack left by the base Init becomes 400, which SuperLogic reads as
			// milliseconds: 400 / 1000 gives 0.4 s before the cast.
			m_delayAttack = 400;
		}

	}

	public override void Destroy()
	{
		base.Destroy();
	}
	public override void OnTriggerEnter(Collider collision)
	{
		base.OnTriggerEnter(collision);
		// Player contact here only forces STATE_FOLLOW, unless the warlock is already attacking,
		// dying or casting.
		if(m_superState != STATE_ATTACK 
			&& m_superState != STATE_DIE 
			&& collision.gameObject.tag=="PLAYER"
			&& m_superState != STATE_FOLLOW)// Si en collision con el jugador, si no se está eliminando el enemigo
		{
			ChangeSuperState(STATE_FOLLOW);
		}
	}
	private void OnTriggerExit(Collider collision)
	{
		if(collision.gameObject.tag=="CHEST")
		{
		}
	}



	protected override void CheckForPlayer(float _distance,bool _ignoreStateAttack)
	{

		if(m_superState == STATE_ATTACK 
			|| m_superState == STATE_FOLLOW
			|| m_superState == STATE_DIE)
		{
			if(!_ignoreStateAttack)
			{
				return;
			}
		}
		// When CheckKeepTracking returns true, nothing else in this check runs this frame.
		if(CheckKeepTracking(_distance))
		{
			return;
		}
		if(_distance > 0)
		{
			PlayDetectionSound();
			if(_distance < m_detectionDistance)
			{
				m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
				m_goalTargetAttack.y = Character.transform.position.y;
				SetTarget(m_goalTargetAttack,STATE_FOLLOW);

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
				CheckPlayerPositionByEnemy();
			}
		}		
	}

	public override void ChangeSuperState(int _newSuperState)
	{
		base.ChangeSuperState(_newSuperState);


		// Zeroing the counter and timer restarts the cast sequence; the increment at the top of
		// SuperLogic brings the counter to 1 on the next pass.
		if(m_superState == STATE_FOLLOW)
		{
			m_subiterator = 0;
			m_subTimeAcum = 0;
		}
	}
	public override void SuperLogic() 
	{
		base.SuperLogic();
		if(m_subiterator < 100)
			m_subiterator++;
		
		switch(m_superState)
		{
			case STATE_IDLE:
			{
			}
			break;
			case STATE_FOLLOW:
			{
				
				if(m_delayAttack==0)
				{
					
					// With no delay, the cast happens on the first pass only, because the counter
					// keeps rising past 1.
					if(m_subiterator == 1)
					{
						ChangeAnimation(STATE_ENEMY_HIT,false);

						if(m_followAttack == false)
						{
							// 100 is the item id of the warlock's fireball; m_speedAttack
							// reaches it as its speed factor, 100 giving the base speed.
							WorldEngine.Instance.MyGameBoard.AddItem(Character,
								100,
								Character.transform.position,
								m_goalTargetAttack,
								m_speedAttack);
						}
						else
						{

							WorldEngine.Instance.MyGameBoard.AddItem(Character,
								100,
								Character.transform.position,
								m_goalTargetAttack,
								m_speedAttack,-1,WorldEngine.Instance.MyGameBoard.MyPlayer);
						}
					}
					
					m_subTimeAcum+=Time.deltaTime;
					
					if(m_subTimeAcum>Warlock.TOTAL_TIME_ATTACK)
					{
						m_subTimeAcum = 0;
						RecoverActions();
					}
				}
				else
				{
					switch(m_subiterator)
					{
						case 1:
						{
							ChangeAnimation(STATE_ENEMY_HIT,false);

							m_subTimeAcum+=Time.deltaTime;
							
							float time=m_delayAttack / 1000.0f;
							if(m_subTimeAcum > time)
							{
								m_subTimeAcum = 0;
								// The fireball is cast only if the path to the player is free on
								// the hole layer. Either way, the counter then moves past 1 and
								// the default case runs the cool-down.
								if(CheckFreePathLayer(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position,
									WorldEngine.Instance.LayerMaskHoleNumber))
								{
									m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
									m_goalTargetAttack.y = Character.transform.position.y;
									if(m_followAttack == false)
									{
										WorldEngine.Instance.MyGameBoard.AddItem(Character,
											100,
											Character.transform.position,
											m_goalTargetAttack,
											m_speedAttack);
									}
									else
									{

										WorldEngine.Instance.MyGameBoard.AddItem(Character,
											100,
											Character.transform.position,
											m_goalTargetAttack,
											m_speedAttack,-1,WorldEngine.Instance.MyGameBoard.MyPlayer);
									}
								}
							}
							else
							{
								// Until the delay elapses, the counter is knocked back to 0, so
								// the next increment returns it to 1 and this case repeats. At 60
								// frames per second, a 0.4 s delay fires on about the 25th frame.
								m_subiterator = 0;

							}
							
						}
						break;
						default:
						{
							m_subTimeAcum+=Time.deltaTime;
							if(m_subTimeAcum>Warlock.TOTAL_TIME_ATTACK)
							{
								m_subTimeAcum = 0;
								RecoverActions();
							}
						}
						break;
					}
				}
				RotateToPlayer();
				// Losing sight ends the attack early. DetectPlayer is called with true so that the
				// attacking state does not block the check.
				if(DetectPlayer(true) == -1.0f)
				{
					RecoverActions();
				}
			}
			break;
			default:
			{
			}
			break;
		}
	}
}
