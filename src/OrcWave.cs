/*
 * Moves a wave in a straight line or toward a followed actor, hitting what it passes through. Init
 * makes the body a kinematic trigger and leaves it idle. ApplyGenericAction reads an optional
 * argument list, sets the target and speed and starts STATE_RUN. OnTriggerEnter throws enemies and
 * the player, pushes blocks and starts a 2 s countdown after touching an OutCollider. Logic moves
 * the wave and switches to STATE_NULL, which destroys it, once it passes the level width or the
 * countdown ends.
 */
using UnityEngine;
using System;
public class OrcWave:Generic,IUnit
{
	public const string TAG_FIRE="FIRE";

		public const int STATE_IDLE=0;
		public const int STATE_RUN=1;
		public const int STATE_EXPLODE=2;
		public const int STATE_NULL=-1;

	/// <summary>
	/// Push direction handed to blocks; -1 means derive it from the last frame's movement.
	/// </summary>
	private int m_directionPush=-1;
	private bool m_counterToDissappear;
	/// <summary>
	/// Position at the start of the current RUN frame, used to work out the direction a block is
	/// pushed.
	/// </summary>
	private Vector3 m_previousPosition;
	//IUnit
	public OrcWave ():base()
	{
	}

	public override void Init (string _id,Vector3 _pos,Vector3 _size,float _speed,string _type,string _states,string _data)
	{
		base.Init (_id,_pos,_size,_speed,_type,_states,_data);	
		Global.SetScale(Character,m_size.x,m_size.y,m_size.z);
		Character.GetComponent<Rigidbody>().isKinematic=true;
        Character.GetComponent<Rigidbody>().useGravity=false;
        Character.GetComponent<BoxCollider>().isTrigger=true;
		ChangeState(STATE_IDLE);
	}

	public override void Destroy()
	{
		base.Destroy ();
	}

	public override void ApplyGenericAction(params object[] _list)
	{	
		if(_list.Length==0) {return;  }
		Vector3 p=(Vector3)_list[0];
        Vector3 dir = p - Character.transform.position;
        dir.Normalize();
        // Extending the direction to 1000 units puts m_target far beyond the clicked point, so the
        // wave keeps going past it instead of stopping there.
        dir = 1000.0f * dir;
        m_target = Character.transform.position +dir;
        m_speedX = 100 * GameLevelManager.Instance.FactorScale;
        // Optional arguments by index: [1] a GameObject whose collider the wave ignores, [2] a
        // boxed float percentage of the speed (50 halves it), [3] a boxed int block push
        // direction, [4] an Actor to follow. Each must be boxed as exactly that type, or the cast
        // throws.
        if(_list.Length>1)
        {	
        	Physics.IgnoreCollision(Character.GetComponent<Collider>(), ((GameObject)_list[1]).GetComponent<Collider>()); 
        }
        if(_list.Length>2)
        {	
        	m_speedX*=(((float)_list[2])/100f);
        }

        if(_list.Length>3)
        {	
        	m_directionPush=((int)_list[3]);
        }

		if(_list.Length>4)
        {	m_targetActor=((Actor)_list[4]);
        }

		ChangeState(STATE_RUN);
	}

	void OnTriggerEnter(Collider collision)
	{
		switch(collision.gameObject.tag)
		{
			case "ENEMY":
				{
					// Enemies already thrown or falling are skipped, so they are not hit again.
					if(collision.gameObject.GetComponent<Enemy>().SuperState!=Enemy.SUPER_STATE_FREE && collision.gameObject.GetComponent<Enemy>().SuperState!=Enemy.SUPER_STATE_FALL)
					{
						GameMapManager.Instance.AddTroll(collision.gameObject.GetComponent<Enemy>().Id, collision.gameObject.GetComponent<Enemy>().Type, 6);
						SoundController.Instance.PlaySoundDeath(collision.gameObject.GetComponent<Enemy>().Type);
						collision.gameObject.GetComponent<Enemy>().FreeControl();
						// The blast origin takes the wave's X and Z but the enemy's own Y, so the
						// push is level.
						float x=Character.transform.position.x;
						float y=(collision.gameObject.GetComponent<Enemy>().Character.transform.position.y);
						float z=Character.transform.position.z;

						Debug.Log("Character.GetComponent<Rigidbody>().isKinematic="+collision.gameObject.GetComponent<Enemy>().Character.GetComponent<Rigidbody>().isKinematic);
        				Debug.Log("Character.GetComponent<Rigidbody>().useGravity="+collision.gameObject.GetComponent<Enemy>().Character.GetComponent<Rigidbody>().useGravity);
        				Debug.Log("Character.GetComponent<BoxCollider>().isTrigger="+collision.gameObject.GetComponent<Enemy>().Character.GetComponent<BoxCollider>().isTrigger);
						Global.ApplyExplosion(collision.gameObject, new Vector3(x,y,z), 20100f, 80f);
					}
				}
			break;
			case "PLAYER":
			// Invincible players, players already thrown and dead players are not hit.
			if(!WorldEngine.Instance.MyGameBoard.MyPlayer.Invincible && collision.gameObject.GetComponent<Player>().SuperState!=Player.SUPER_STATE_FREE && collision.gameObject.GetComponent<Player>().Life>0)
			{
				collision.gameObject.GetComponent<Player>().FreeControl();
				Global.ApplyExplosion(collision.gameObject, Character.transform.position, 15000f, 80f);
			}
			break;
			case "OutCollider":
				// Starts the countdown in Logic; the wave is removed once m_timeAcum passes 2 s.
				m_counterToDissappear=true;
			break;
			case "BLOCK":
				if(m_directionPush==-1)
				{
					int p=Global.GetDirection(m_previousPosition, Character.transform.position);
					collision.gameObject.GetComponent<Block>().MoveBlock(Character.transform.position, p, true);
				}
				else
				{
					collision.gameObject.GetComponent<Block>().MoveBlock(Character.transform.position, m_directionPush, true);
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
			break;

		case STATE_RUN:
			{
				// Saved before moving so that a BLOCK hit this frame can compare it with the new
				// position to get the push direction.
				m_previousPosition=Global.ClonePoint(Character.transform.position);
				if(m_targetActor==null)
				{
					Global.MoveActorToTarget(this, m_target, m_speedX);
				}
				else
				{
					Global.MoveActorToTarget(this, m_targetActor.Character.transform.position, m_speedX);
				}
				// Range limit is the level width in world units; for example Width 10 × CellWidthX
				// 2 × FactorScale 1 ends the run 20 units from m_positionOrigin.
				if(Global.DistanceXZ(m_positionOrigin, Character.transform.position) > GameLevelManager.Instance.Width*GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale)
				{
					ChangeState(STATE_NULL);					
				}

				if(m_counterToDissappear)
				{
					m_timeAcum+=UnityEngine.Time.deltaTime;
					if(m_timeAcum>2f)
					{
						ChangeState(STATE_NULL);
					}
				}
			}
			break;

		case STATE_EXPLODE:
			if(m_iterator==1)
			{
				if(m_model){m_model.GetComponent<Renderer>().enabled=false;}
				DestroyShadow();
			}
			break;

		case STATE_NULL:
			// Destroy is called on every Logic pass while the state stays STATE_NULL.
			Destroy();
			break;

		}
    }

}
