/*
 * Runs a vortex that travels level toward a target point and turns walls it passes into solid
 * walls, knocking them with a small blast. ApplyGenericAction points it 300 units along the aimed
 * direction and parks it out of sight during STATE_PREPARE. After Global.TIME_TO_ACTION_ITEM it
 * returns to its origin and moves in STATE_RUN until it passes the level width, then STATE_NULL
 * destroys it. Walls do not stop it, so it can affect several walls in one pass.
 */
using UnityEngine;
using System;
public class Vortex:Generic,IUnit
{
	public const string TAG_VORTEX="VORTEX";

		public const int STATE_IDLE=0;
		public const int STATE_PREPARE=1;
		public const int STATE_RUN=2;
		public const int STATE_EXPLODE=3;
		public const int STATE_NULL=-1;

	/// <summary>
	/// Set to 300 × FactorScale per throw, slower than the shuriken's 1000.
	/// </summary>
	private float m_speedVortex;
	private Vector3 m_origenItem;

	//IUnit
	public Vortex ():base()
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
         Vector3 dir = new Vector3(p.x, Character.transform.position.y, p.z) - Character.transform.position;
         dir.Normalize();
         // With a 300-unit target distance and movement capped by the level-width check, it
         // usually stops through the range limit rather than at the target.
         dir = 300.0f * dir;
         m_origenItem=Global.ClonePoint(Character.transform.position);
        m_target = Character.transform.position +dir;
        m_speedVortex = 300 * GameLevelManager.Instance.FactorScale;
        // Kept far below the level so it cannot trigger anything before STATE_PREPARE ends.
        Character.transform.position=new Vector3(0,-1000,0);
		ChangeState(STATE_PREPARE);
	}

	void OnTriggerEnter(Collider collision)
	{
		switch(collision.gameObject.tag)
		{
		case "WALL":
			//Solidify it
			WorldEngine.Instance.MyGameBoard.ConvertSolidWall(collision.gameObject);
			// Expects the wall to have a Rigidbody; the blast centre sits at the wall's X and Z at
			// height 0, with a radius of 4 cells.
			collision.gameObject.GetComponent<Rigidbody>().AddExplosionForce(600, new Vector3(collision.gameObject.transform.position.x, 0, collision.gameObject.transform.position.z), 4 * GameLevelManager.Instance.CellSize);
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
				Global.MoveActorToTarget(this, m_target, m_speedVortex);
				if(Global.DistanceXZ(m_positionOrigin, Character.transform.position) > GameLevelManager.Instance.Width*GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale )
				{
					ChangeState(STATE_NULL);					
				}
			break;

			case STATE_EXPLODE:
				if(m_iterator==1)
				{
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
    }
}
