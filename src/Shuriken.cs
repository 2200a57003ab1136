/*
 * Runs a thrown shuriken that flies level toward a target point and kills the first living enemy
 * it touches. ApplyGenericAction sets a far target at the shuriken's own height and parks it out
 * of sight during STATE_PREPARE. After Global.TIME_TO_ACTION_ITEM it moves back to its stored
 * origin and flies in STATE_RUN. An enemy hit leads to STATE_EXPLODE, where it is hidden for 0.5
 * s, while walls, objects and blocks send it straight to STATE_NULL, where Destroy runs.
 */
using UnityEngine;
using System;
public class Shuriken:Generic,IUnit
{
	public const string TAG_SHURIKEN="SHURIKEN";

	public const int STATE_IDLE=0;
	public const int STATE_PREPARE=1;
	public const int STATE_RUN=2;
	public const int STATE_EXPLODE=3;
	public const int STATE_NULL=-1;

	private float m_speedShuriken;
	/// <summary>
	/// Launch position saved before the shuriken is parked, restored when the throw starts.
	/// </summary>
	private Vector3 m_origenItem;

	//IUnit
	public Shuriken ():base()
	{
	}

	public override void Init (string _id,Vector3 _pos,Vector3 _size,float _speed,string _type,string _states,string _data)
	{
		base.Init (_id,_pos,_size,_speed,_type,_states,_data);
		Global.SetScale(Character,m_size.x,m_size.y,m_size.z);
		Physics.IgnoreCollision(Character.GetComponent<Collider>(), WorldEngine.Instance.MyGameBoard.MyPlayer.Character.GetComponent<Collider>());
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
         // Using the shuriken's own Y for the target keeps the flight horizontal whatever height
         // was clicked.
         Vector3 dir = new Vector3(p.x, Character.transform.position.y, p.z) - Character.transform.position;
         dir.Normalize();
         dir = 1000.0f * dir;
         m_origenItem=Global.ClonePoint(Character.transform.position);
        m_target = Character.transform.position +dir;
        m_speedShuriken = 1000 * GameLevelManager.Instance.FactorScale;
        // Parking 1000 units below the origin keeps it out of view and out of trigger contacts
        // until STATE_PREPARE ends.
        Character.transform.position=new Vector3(0,-1000,0);
		ChangeState(STATE_PREPARE);
	}

	void OnTriggerEnter(Collider collision)
	{
		switch(collision.gameObject.tag)
		{
		case "ENEMY":
			// Only enemies with Life above 0 are killed; a dead enemy does not stop the shuriken.
			if(collision.gameObject.GetComponent<Enemy>().Life>0)
			{
				collision.gameObject.GetComponent<Enemy>().KillMe(true);
				WorldEngine.Instance.MyGameBoard.AddFxItem(Skill.SKILL_SHURIKEN, collision.gameObject.transform.position);
				ChangeState(STATE_EXPLODE);
			}
			break;
		case "WALL":
		case "OBJECT":
		case "OBJECTSTATIC":
		case "BLOCK":
			ChangeState(STATE_NULL);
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

			case STATE_PREPARE:				
				m_timeAcum+=UnityEngine.Time.deltaTime;
				if(m_timeAcum>Global.TIME_TO_ACTION_ITEM)
				{	
					Character.transform.position=m_origenItem;
					ChangeState(STATE_RUN);
				}
			break;

			case STATE_RUN:
				Global.MoveActorToTarget(this, m_target, m_speedShuriken);

				// Same level-width range limit as OrcWave, measured on the XZ plane from
				// m_positionOrigin.
				if(Global.DistanceXZ(m_positionOrigin, Character.transform.position) > GameLevelManager.Instance.Width*GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale )
				{
					ChangeState(STATE_NULL);					
				}
			break;
			case STATE_EXPLODE:
				if(m_iterator==1)
				{
					// Only the renderer is turned off, so the object remains until Destroy in
					// STATE_NULL.
					if(m_model){m_model.GetComponent<Renderer>().enabled=false;}
					DestroyShadow();
				}
				m_timeAcum+=UnityEngine.Time.deltaTime;
				if(m_timeAcum>0.5f)
				{
					ChangeState(STATE_NULL);
				}
				break;
			case STATE_NULL:
			Destroy();
				break;

		}
		if(m_state!=STATE_NULL && m_state!=STATE_EXPLODE)
		{
          	UpdateShadowBase(Character.transform.localScale.x/10);		
		}
    }

}
