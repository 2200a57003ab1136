/*
 * Runs a thrown grenade as a timed state machine driven by Logic each frame. Init leaves it in
 * STATE_LOAD. ApplyGenericAction takes the target point, sets the blast radius, hides the model
 * and moves to STATE_PREPARE. After Global.TIME_TO_ACTION_ITEM it reappears and is thrown in
 * STATE_RUN. Hitting floor or wall freezes it in STATE_PREPARING_EXPLOSION, and after 2 s it
 * enters STATE_EXPLODE, which kills enemies and pushes blocks, objects and decorations within
 * m_radius before the grenade destroys itself 3 s later.
 */
using UnityEngine;
using System.Collections.Generic;
public class Granade:Generic,IUnit
{
	public const string TAG_GRANADE="GRANADE";
	public const int UNITS_RANGE=3;

	public const float CORRECTION=0.7f;
	public const int RANGE_THROW=4;
	/// <summary>
	/// Blast radius on the XZ plane, set only in ApplyGenericAction; for example 3 cells ×
	/// CellWidthX 2 × FactorScale 1 gives 6 units.
	/// </summary>
	private float m_radius;

	public const int STATE_LOAD=0;
	public const int STATE_IDLE=1;
	public const int STATE_PREPARE=2;
	public const int STATE_RUN=3;
	private float m_timeAcumFlickering;

	private Vector3 m_targetItem;

	public const int STATE_PREPARING_EXPLOSION=4;
	public const int STATE_EXPLODE=5;
	public const int STATE_NULL=-1;

	//IUnit
	public Granade ():base()
	{
	}

	public override void Init (string _id,Vector3 _pos,Vector3 _size,float _speed,string _type,string _states,string _data)
	{
		base.Init (_id,_pos,_size,_speed,_type,_states,_data);
		Global.SetScale(Character,m_size.x,m_size.y,m_size.z);
		// Stops the grenade from colliding with the player's collider.
		Physics.IgnoreCollision(Character.GetComponent<Collider>(), WorldEngine.Instance.MyGameBoard.MyPlayer.Character.GetComponent<Collider>());
		this.ChangeState(STATE_LOAD);
	}

	public override void ApplyGenericAction(params object[] _list)
	{	
		if(_list.Length==0) {return;  }

		// _list[0] must hold a boxed Vector3, or the unboxing cast throws.
		m_targetItem=(Vector3)_list[0];
		m_radius=UNITS_RANGE*GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale;

		m_model.SetActive(false);
		this.ChangeState(STATE_PREPARE);
	}


	public override void Destroy()
	{
		base.Destroy ();		
	}

	void OnCollisionEnter(Collision col) 
	{
		if(m_state==STATE_RUN)
		{
			// Only FLOOR or WALL contacts during STATE_RUN start the fuse; other contacts and
			// other states are ignored.
			if(col.gameObject.tag=="FLOOR" || col.gameObject.tag=="WALL")
			{
				this.ChangeState(STATE_PREPARING_EXPLOSION);		
				// Making the body kinematic and its collider a trigger pins the grenade where it
				// landed, so it does not bounce during the fuse.
				Character.GetComponent<Rigidbody>().isKinematic=true;
				Character.GetComponent<Rigidbody>().useGravity=false;
				Character.GetComponent<BoxCollider>().isTrigger=true;
			}			
		}
    }

	void ApplyForceBlocks()
	{
		List<Block> list=WorldEngine.Instance.MyGameBoard.GetAllBlocks();
		for (var i = 0; i < list.Count; i++)
		{
			Block unit = list[i];
			// Distance ignores height, so a block counts as in range at any vertical offset.
			if(Global.DistanceXZ(Character.transform.position, unit.Character.transform.position) < m_radius)
			{
				unit.MoveBlock(Character.transform.position, true);
			}
		}
	}

	void ApplyExplosionObjects()
	{
		List<Objecto> list=WorldEngine.Instance.MyGameBoard.GetAllObjects();
		for (var i = 0; i < list.Count; i++)
		{
			Objecto unit = list[i];
			if(Global.DistanceXZ(Character.transform.position, unit.Character.transform.position) < m_radius)
			{
				// The falloff radius is twice the kill radius, so force still reaches objects near
				// the edge of m_radius.
				unit.Character.GetComponent<Rigidbody>().AddExplosionForce(2000, Character.transform.position, m_radius*2f);
			}
		}
	}

	void ApplyExplosionDecorations()
	{
		List<GameObject> list=WorldEngine.Instance.MyGameBoard.Decorations;
		for (var i = 0; i < list.Count; i++)
		{
			GameObject unit = list[i];
			if(Global.DistanceXZ(Character.transform.position, unit.transform.position) < m_radius)
			{
				Rigidbody rigidbody=unit.GetComponent<Rigidbody>();
				if(rigidbody!=null)
				{
					// Pushing from one CellSize below the grenade gives decorations an upward
					// component.
					unit.GetComponent<Rigidbody>().AddExplosionForce(4000, new Vector3(Character.transform.position.x, Character.transform.position.y-GameLevelManager.Instance.CellSize,Character.transform.position.z), GameLevelManager.Instance.CellSize*40);
				}
				
			}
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
					m_model.SetActive(true);
					ParabolicThrow(m_targetItem);
					this.ChangeState(STATE_RUN);
				}
			break;
			case STATE_RUN:
			break;
			case STATE_PREPARING_EXPLOSION:
				{
					
					m_timeAcum+=UnityEngine.Time.deltaTime;
					if(m_timeAcum>2f)
					{
						WorldEngine.Instance.MyGameBoard.AddFxItem(Skill.SKILL_GRANADE,Character.transform.position);
						this.ChangeState(STATE_EXPLODE);		
					}
					break;
				}
			case STATE_EXPLODE:
				// The kill, push and sound steps run only when m_iterator equals 1.
				if(m_iterator==1)
				{
					if(m_model){m_model.SetActive(false);}
					DestroyShadow();
					WorldEngine.Instance.MyGameBoard.KillEnemiesInRange(Character.transform.position, m_radius );
					ApplyForceBlocks();
					ApplyExplosionObjects();
					ApplyExplosionDecorations();
					SoundController.Instance.PlaySoundFXBomb();
				}
                m_timeAcum += UnityEngine.Time.deltaTime;
				if(m_timeAcum>3f)
				{
					ChangeState(STATE_NULL);
					Destroy();
				}
			break;

		}
		// Shadow updates and the fall check stop once the grenade is exploding or finished.
		if(m_state!=STATE_NULL && m_state!=STATE_EXPLODE)
		{
			UpdateShadowBase(Character.transform.localScale.x/10);
			DestroyByFall();
		}
    }

}
