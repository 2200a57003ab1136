/*
 * Fire area that burns units passing through its trigger while active, and that can be switched
 * on, switched off or toggled.
 */
using UnityEngine;

public class FirePlatform : Actor, IUnit {

	public const string TAG_FIRE_THING	= "FIRE_THING";

	public const int 	STATE_IDLE		= 0;
	public const int 	STATE_RUN		= 1;

	#region Properties
	/// <summary>
	/// Starts active; ApplyGenericAction changes this flag together with the visible character and
	/// the ON/OFF state.
	/// </summary>
	private bool m_fireActive = true;

	#endregion

	public FirePlatform(){
	}

	#region IUnit implementation

	// Override
	public override void Init(string _id, Vector3 _pos, Vector3 _size, 
	                          float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
		
		m_isAlignable = false;
		m_checkCollisionView = false;

		m_collidesWithEnvironment = false;

		gameObject.GetComponent<Collider>().isTrigger 		= true;
		gameObject.GetComponent<Rigidbody>().isKinematic 	= true;
		gameObject.GetComponent<Rigidbody>().useGravity 	= false;

		// With exactly two level states, the platform starts in ON.
		if (m_states.Count==2){
			ChangeState("ON");
		}
	}
	
	// Override
	public override void Destroy(){
		base.Destroy();
	}

	private void OnTriggerEnter(Collider collision) {
		if (m_fireActive){
			IUnit wo = collision.gameObject.GetComponent<IUnit>();
			if (wo!=null){
				// Only units whose IsBurning is true are burned; blocks set it to false in their
				// Init.
				if (wo.IsBurning){
					wo.Burn();
				}
			}
		}else{
			IUnit wo = collision.gameObject.GetComponent<IUnit>();
			if (wo!=null){
				if (wo.IsBurning){
					Debug.Log("FirePlatform::OnTriggerEnter::DON'T BURN(" + collision.gameObject.tag + ")");
				}
			}
		}
	}
	
	private void OnTriggerExit(Collider collision) {
	}
	#endregion

	// Override
	public override void ApplyGenericAction(params object[] _list){
		// A first argument of "ON" switches the fire on, any other argument switches it off, and
		// no arguments toggles the current setting.
		if (_list.Length>0){
			if (_list[0].Equals("ON")){
				m_character.SetActive(true);
				m_fireActive = true;
				ChangeState("ON");
			}else{
				m_character.SetActive(false);
				m_fireActive = false;
				ChangeState("OFF");
			}
		}else{
			if (m_fireActive){
				m_character.SetActive(false);
				m_fireActive = false;
				ChangeState("OFF");
			}else{
				m_character.SetActive(true);
				m_fireActive = true;
				ChangeState("ON");
			}
		}
	}

	#region Actor implementation
	public override void Logic() {
		base.Logic();
	}
	#endregion
}
