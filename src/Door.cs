/*
 * Level exit door. Its own number comes from the digits after DOOR in its id, and its level data
 * names the level and door to arrive at. When the player's trigger enters a door other than the
 * one just arrived through, OpenDoor stores the destination and asks the world engine to load the
 * next level.
 */
using UnityEngine;

public class Door : Actor, IUnit {
	
	public const string TAG_DOOR			= "DOOR";
	
	public const int	ANIMATION_IDLE		= 0;
	public const int	ANIMATION_OPEN		= 1;

	public const int	STATE_IDLE			= 0;
	
	#region Properties
	private int m_currentDoor = -1;

	private string m_nextLevel = string.Empty;
	public string NextLevel{
		get{return m_nextLevel;}
		set{m_nextLevel = value;}
	}

	private int m_nextDoor = -1;
	public int NextDoor{
		get{return m_nextDoor;}
		set{m_nextDoor = value;}
	}


	private GameObject m_effect = null;
	public GameObject Effect{
		get{return m_effect;}
		set{m_effect = value;}
	}

	#endregion

	public Door(){
	}

	#region IUnit implementation

	// Override
	public override void Init(string _id, Vector3 _pos, Vector3 _size, 
	                          float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);

		// An id of "DOOR3" gives door 3.
		m_currentDoor = short.Parse(_id.Substring(_id.IndexOf(TAG_DOOR)+TAG_DOOR.Length));

		string[] pars = _data.Split(',');
		// Data "L2,DOOR5" gives next level L2 and next door 5; any other field count leaves no
		// destination.
		if (pars.Length==2){
			m_nextLevel = pars[0];
			m_nextDoor = short.Parse(pars[1].Substring(pars[1].IndexOf(TAG_DOOR)+TAG_DOOR.Length));
		}else{
			m_nextLevel = string.Empty;
			m_nextDoor = -1;
		}

		m_isAlignable = false;
		ChangeState(STATE_IDLE);
	}
	
	// Override
	public override void Destroy(){
		base.Destroy();
		
		if (m_effect!=null){
			Object.DestroyObject(m_effect);
			m_effect = null;
		}
		
	}

	// Override
	public override void ApplyGenericAction(params object[] _list){
		if (_list.Length>0){
			Debug.Log("Player::ApplyGenericAction::m_state(" + m_state + ")+_list[0]=" + _list[0]);
			// A "NO_MATERIAL" action tells the world engine to remove the material from the
			// player.
			if (_list[0].Equals("NO_MATERIAL")){
				WorldEngine.Instance.RemoveMaterialFromPlayer =  true;
			}
		}
	}

	private void OnTriggerEnter(Collider collision) {
		if (collision.gameObject.tag == "PLAYER") {
			Debug.Log("Player::OnTriggerEnter(ENTER)::DOOR");
				// The door the player arrived through does not open on this contact. Once the
				// player has moved, the arrival mark is cleared, so a later entry opens it.
				if (WorldEngine.Instance.MyGameBoard.MyPlayer.DoorEntered == m_currentDoor){
					if (WorldEngine.Instance.PlayerHasFirstMoved){
						WorldEngine.Instance.MyGameBoard.MyPlayer.DoorEntered = -1;
					}
				}else{
					OpenDoor();
				}
		}
	}

	
	private void OnTriggerExit(Collider collision) {
	}
	#endregion
	
	public void OpenDoor(){
		Debug.Log(string.Format("OPENNING DOOR LEVEL::m_nextLevel={0};m_nextDoor={1}", m_nextLevel, m_nextDoor));
		
		// A player with no life left cannot leave through a door.
		if (WorldEngine.Instance.MyGameBoard.MyPlayer.Life>0){
			if (m_effect!=null){
				m_effect.transform.Find("Model").GetComponent<ParticleSystem>().Play(); // Effect
			}
			
			// The destination values are stored before the load is requested.
			WorldEngine.Instance.FinalDoorEntry = m_currentDoor;
			Global.IndexNextLevel = m_nextLevel;
			Global.IndexNextDoor = m_nextDoor;
			WorldEngine.Instance.LoadNextLevel();
			
			WorldEngine.Instance.MyGameBoard.MyPlayer.TargetPosition = Global.ClonePoint(Character.transform.position);
		}

	}
	#region Actor implementation
	public override void Logic() {
		base.Logic();

		int newState = m_state;
		switch(newState){
		case STATE_IDLE :
			break;
		}
	}
	#endregion
}
