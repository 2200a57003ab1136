/*
 * Generic level object that transport can carry when its rigidbody is not kinematic. It can show a
 * shadow under itself and owns a base object that holds its collider, which is destroyed with it.
 * Logic runs the fall check and the shadow update on every pass, whatever the state.
 */
using UnityEngine;

public class Objecto : Actor, IUnit {

	public const string TAG_OBJECT 			= "OBJECT";
	public const string TAG_OBJECT_STATIC 	= "OBJECTSTATIC";
	
	public const int STATE_IDLE = 0;
	public const int STATE_RUN = 1;
	
	public const int STATE_NULL = -1;

	private GameObject m_baseThing; // The thing that has the collider. It's the parent of the (IUnit)objecto

	#region Properties
	private bool m_allowShadow;
	public bool AllowShadow{
		get{return m_allowShadow;}
		set{m_allowShadow = value;}
	}

	#endregion

	public Objecto(){
	}
	#region IUnit implementation

	// Override
	public override void Init(string _id, Vector3 _pos, Vector3 _size, 
	                          float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
		
		m_isAlignable = false;
		m_checkCollisionView = false;
		
		m_collidesWithEnvironment = false;

		// A kinematic or missing rigidbody leaves the object not transportable.
		if (Character.GetComponent<Rigidbody>()!=null && !Character.GetComponent<Rigidbody>().isKinematic){
			m_isTransportable = true;
		}

		ChangeState(STATE_IDLE);
	}

	public void InitBaseObject(GameObject _baseThing){
		m_baseThing = _baseThing;
	}
	
	// Override
	public override void Destroy(){
		if (m_baseThing!=null){
			Object.DestroyObject(m_baseThing);
			m_baseThing = null;
		}

		base.Destroy();
	}

	public override bool ApplyTransport(Vector3 _position, Vector3 _posmatrix, int _direction, float _factorSpeedTransport){
		// Rotation is reset before each transport is applied.
		Character.transform.rotation = Quaternion.identity;
		return base.ApplyTransport(_position, _posmatrix, _direction, _factorSpeedTransport);
	}

	public override void GoalTransportReached(){
		base.GoalTransportReached();
	}

	public void UpdateShadowObject(){
		if (m_allowShadow && m_character != null){
			// Shadow scale per cell, e.g. width 10 and scale 1 give 1.
			float cellScale = GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale/10;
			// Created on the first update and reused afterwards.
			if (m_shadow == null){
				m_shadow = (GameObject) Object.Instantiate(WorldEngine.Instance.shadowCharacter,
				                                                       new Vector3(), 
				                                                       Quaternion.identity
				                                                       );
				
				Global.SetScale(m_shadow, cellScale, 1, cellScale);
			}
			// Ground height is found between a point 100 units below and the object, and the
			// shadow is lifted one unit times FactorScale above it.
			Vector3 groundPoint = Global.GetCollisionPoint(m_character.transform.position+Vector3.down*100, m_character.transform.position);
			Vector3 shadowPositionCenter = new Vector3(m_character.transform.position.x,
			                                           groundPoint.y + 1f*GameLevelManager.Instance.FactorScale,
			                                           m_character.transform.position.z);
			Global.SetPosition(m_shadow.transform, shadowPositionCenter);
		}
	}

	#endregion

	#region Actor implementation
	public override void Logic() {
		base.Logic();

		int newState = m_state;
		switch(newState){
			case STATE_IDLE :
				if (m_iterator==1){
				}
				break;
		}

		DestroyByFall();
		UpdateShadowObject();
	}
	#endregion
}
