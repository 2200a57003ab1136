/*
 * Drives a thrown firecracker through a timed state machine. ApplyGenericAction takes a landing
 * point and sets the blast radius, and Logic launches the throw after a delay. OnCollisionEnter
 * then pins the cracker where it lands on the floor, or discards it on a wall. Once landed it
 * waits two seconds, spawns an explosion effect, and for three seconds draws a flickering fire
 * area while alerting enemies inside the radius, then destroys itself. Init must run first to size
 * the character and set the starting state.
 */
using UnityEngine;

public class Cracker : Generic, IUnit
{
	public const string TAG_CRACK = "CRACKER";
	/// <summary>
	/// Blast radius in grid cells, converted to world units in ApplyGenericAction: for example, 5 ×
	/// CellWidthX 2 × FactorScale 1 gives an m_radius of 10.
	/// </summary>
	public const float UNITS_RANGE = 5f;
	public const float CORRECTION = 1.0f;

	//Distancia máxima, si el personaje tiene 5 es equivalente a una unidad, si es mayor tiene una distancia mayor.
	public const float RANGE_THROW = 5.0f;
	//Estados
	public const int STATE_LOAD = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_PREPARE = 2;
	public const int STATE_RUN = 3;
	public const int STATE_PREPARING_EXPLOSION = 4;
	public const int STATE_EXPLODE = 5;
	public const int STATE_NULL = -1;

	private float m_radius;

	private float m_timeAcumFlickering;

	private Vector3 m_positionExplosion;

	private Vector3 m_targetItem;

	private Material m_redDegradado;
	/// <summary>
	/// Flipped every 0.3 s during the explosion and passed to DrawAreaItem, which makes the fire
	/// area flicker.
	/// </summary>
	private bool m_activeCircleOfShit=true;

	public Cracker()
	{
		
	}
	public override void Init(string _id,Vector3 _pos,Vector3 _size,float _speed, string _type, string _states, string _data)
	{
		// Speed is forced to 0 whatever _speed holds; the cracker's motion comes from
		// ParabolicThrow instead.
		base.Init(_id,_pos,_size,0,_type, _states, _data);

		Global.SetScale(Character,m_size.x,m_size.y,m_size.z);
		//Personaje no choque con esta piedra
		Physics.IgnoreCollision(Character.GetComponent<Collider>(),
			WorldEngine.Instance.MyGameBoard.MyPlayer.Character.GetComponent<Collider>());
	
		ChangeState(STATE_LOAD);
	}
	public override void ApplyGenericAction(params object[] _list)
	{
		if(_list.Length == 0)
		{
			return;
		}
		// The first argument must be a boxed Vector3, or the unboxing cast throws.
		m_targetItem = (Vector3)_list[0];
		m_radius = UNITS_RANGE * GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale;

		m_model.SetActive(false);
		ChangeState(STATE_PREPARE);
	}
	public override void Destroy()
	{
		base.Destroy();
	}

	private void OnCollisionEnter(Collision col)
	{
		//Colisión con el piso o la pared.
		if(m_state == STATE_RUN)
		{	
			if(col.gameObject.tag == "FLOOR")
			{
				ChangeState(STATE_PREPARING_EXPLOSION);

				// A kinematic body with a trigger collider stays where it landed, and it raises no
				// further OnCollisionEnter calls.
				Character.GetComponent<Rigidbody>().isKinematic = true;
				Character.GetComponent<Rigidbody>().useGravity = false;
				Character.GetComponent<BoxCollider>().isTrigger = true;

			}
			if(col.gameObject.tag == "WALL")
			{
				// A wall hit discards the cracker without exploding. The state is set to
				// STATE_NULL first so the shadow and fall checks at the end of Logic are skipped
				// afterwards.
				ChangeState(STATE_NULL);
				Destroy();
			}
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
		case STATE_PREPARE:
			{
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum>Global.TIME_TO_ACTION_ITEM)
				{	
					m_model.SetActive(true);
					ParabolicThrow(m_targetItem);
					ChangeState(STATE_RUN);
				}
			}
			break;
		case STATE_RUN:
			{
			}
			break;
		case STATE_PREPARING_EXPLOSION:
			{
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum>2)
				{		
					WorldEngine.Instance.MyGameBoard.AddFxItem(FxItem.TYPE_EXPLOSION,Character.transform.position);
					// The blast centre is fixed here so the enemy sound check keeps using the
					// landing point.
					m_positionExplosion = Global.ClonePoint(Character.transform.position);
					ChangeState(STATE_EXPLODE);
				}
			}
			break;
		case STATE_EXPLODE:
			{
				if(m_iterator == 1)
				{		
					if(m_model)
					{
						m_model.SetActive(false);
					}

					DestroyShadow();

					SoundController.Instance.PlaySoundFXCrackers();
					m_redDegradado = WorldEngine.Instance.MaterialRedAlphaDegradado;

				}
				DrawAreaItem(Character.transform.position,m_radius,Generic.TYPE_SUBITEM_FIRE,m_activeCircleOfShit);
				
				m_timeAcumFlickering += Time.deltaTime;
				if(m_timeAcumFlickering>0.3)
				{
					m_activeCircleOfShit = !m_activeCircleOfShit;
					m_timeAcumFlickering = 0;
				}
				//Checking enemies distance
				WorldEngine.Instance.MyGameBoard.CheckSuspiciousSoundEnemy(m_positionExplosion,m_radius);
			
				m_timeAcum += Time.deltaTime;
				if(m_timeAcum>3)
				{
					ChangeState(STATE_NULL);
					Destroy();
				}
			}
			break;
		}
		
		// The shadow is destroyed on the first explosion pass, so the shadow update runs only in
		// the earlier, live states.
		if(m_state!= STATE_NULL && m_state!=STATE_EXPLODE)
		{
			UpdateShadowBase(Character.transform.localScale.x/10f);
			DestroyByFall();
		}

	}
}
