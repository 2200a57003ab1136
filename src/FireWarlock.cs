/*
 * Fireball launched by ApplyGenericAction toward a far point, or after a chased actor. In
 * STATE_RUN, Logic moves it until it hits something or passes 20 grid cells from its origin.
 * OnTriggerEnter explodes it on the player, or on an enemy whose KillMe(false) succeeds, and
 * records that enemy through GameMapManager.AddTroll. Walls and objects end it at once.
 * STATE_EXPLODE hides the renderer and waits three seconds, and STATE_NULL destroys the object on
 * the next Logic pass.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fire item.
/// </summary>
public class FireWarlock : Generic, IUnit
{
	public const string TAG_FIRE = "FIRE";

	//Estados
	public const int STATE_IDLE = 0;
	public const int STATE_RUN = 1;
	public const int STATE_EXPLODE = 2;
	public const int STATE_NULL = -1;

	public FireWarlock()
	{
		
	}

	public override void Init(string _id,Vector3 _pos,Vector3 _size,float _speed, string _type, string _states, string _data)
	{
		base.Init(_id,_pos,_size,_speed,_type,_states,_data);

		Global.SetScale(Character,m_size.x,m_size.y,m_size.z);

		// As a kinematic trigger, the fireball is moved by code and reports contacts only through
		// OnTriggerEnter.
		Character.GetComponent<Rigidbody>().isKinematic = true;
		Character.GetComponent<Rigidbody>().useGravity = false;
		Character.GetComponent<BoxCollider>().isTrigger = true;

		
		ChangeState(STATE_IDLE);
	}

	public override void Destroy()
	{
		base.Destroy();
	}
	/// <summary>
	/// Applies the action item.
	/// Enemy firewarlock;	
	/// _list[0] = Target Position
	/// _list[1] = GameObject Origin. to ignore Collision with
	/// _list[2] = float factorspeed
	/// _list[3] = boolean is Alerted
	/// _list[4] = Personaje a perseguir
	/// </summary>
	/// <param name="_list">List.</param>
	public override void ApplyGenericAction(params object[] _list)
	{
		if(_list.Length == 0)
		{
			return;
		}
		//Target
		Vector3 auxTarget = (Vector3)_list[0];
		Vector3 vectorToTarget = auxTarget - Character.transform.position;
		vectorToTarget.Normalize();
		// Normalising and then scaling by 1000 sets the goal far beyond the aimed point, so the
		// shot keeps its heading after passing it. For example, a direction of (0.6,0,0.8) becomes
		// an offset of (600,0,800).
		vectorToTarget = 1000.0f*vectorToTarget;
		
		m_target = Character.transform.position + vectorToTarget;
		m_speedX = 200.0f*GameLevelManager.Instance.FactorScale;
		//Origin Collider: ignore this collider
		
		if(_list.Length > 1)
		{
			// _list[1] must be a GameObject with a collider; ignoring that collider keeps the shot
			// from hitting its own caster.
			Physics.IgnoreCollision(Character.GetComponent<Collider>(),((GameObject)_list[1]).GetComponent<Collider>());
		}
		if(_list.Length > 2)
		{
			// The speed factor is a percentage; the warlock passes its attack speed, 100 by default.
			m_speedX*= ((float)_list[2])/100.0f;
		}
		if(_list.Length > 4)
		{
			// A supplied Actor makes the shot homing: Logic aims at that actor's position every
			// frame.
			m_targetActor = (Actor)(_list[4]);
		}
		ChangeState(STATE_RUN);

	}
	private void OnTriggerEnter(Collider collision)
	{
			
		switch(collision.gameObject.tag)
		{
			case "ENEMY":
			{
				//Qué no le de al troll que mantiene este objeto.
				if(collision.gameObject.GetComponent<Enemy>().KillMe(false))
				{
					// The killed enemy's Id and Type are passed together with the fixed value 5.
					GameMapManager.Instance.AddTroll(collision.gameObject.GetComponent<Enemy>().Id,
						collision.gameObject.GetComponent<Enemy>().Type,
						5);
					WorldEngine.Instance.MyGameBoard.AddFxItem(FxItem.TYPE_FIREWARLOCK,collision.gameObject.transform.position);
					ChangeState(STATE_EXPLODE);
				}
			}
			break;
			case "PLAYER":
			{
				collision.gameObject.GetComponent<Player>().BurnMe();
				WorldEngine.Instance.MyGameBoard.AddFxItem(FxItem.TYPE_FIREWARLOCK,collision.gameObject.transform.position);
				ChangeState(STATE_EXPLODE);
			}
			break;
			case "WALL":
			case "OBJECT":
			case "OBJECTSTATIC":
			case "BLOCK":
			{
				ChangeState(STATE_NULL);
			}
			break;
		}
	}

	public override void Logic()
	{
		base.Logic();
		switch(m_state)
		{
			case STATE_IDLE:
			{
			}
			break;
			case STATE_RUN:
			{
				if(m_targetActor == null)
				{
					Global.MoveActorToTarget(this,m_target,m_speedX);
				}
				else
				{

					Global.MoveActorToTarget(this,m_targetActor.Character.transform.position,m_speedX);
				}
				
				// The range cap is 20 cells in world units: with CellWidthX 1.5 and FactorScale 1,
				// the shot may travel 30 units in XZ before it is dropped.
				if(Global.DistanceXZ(m_positionOrigin,Character.transform.position) > 20 *
					GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)
				{
					ChangeState(STATE_NULL);
				}
			}
			break;
			case STATE_EXPLODE:
			{
				if(m_iterator == 1)
				{		
					if(m_model)
					{
						m_model.GetComponent<Renderer>().enabled = false;
					}
					DestroyShadow();
				}
				
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum>3)
				{
					ChangeState(STATE_NULL);
				}
			}
			break;
			case STATE_NULL:
			{
				Destroy();
			}
			break;
		}
	}
}
