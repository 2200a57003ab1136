/*
 * Adds attack behaviour to the base enemy's per-tick logic: while in the attack super state it
 * keeps turning toward the player and re-runs detection, passing true for both ignore flags.
 */
using UnityEngine;

public class GenericEnemy : Enemy, IUnit {

	public GenericEnemy(){
	}

	public override void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data){
		base.Init (_id, _pos, _size, _speed, _type, _states, _data);
	}

	public override void Destroy(){
		base.Destroy ();
	}

	public override void SuperLogic ()
	{
		base.SuperLogic ();
		
		if( m_subiterator < 100 ) m_subiterator++;
		
		switch (m_superState) {
		case 0:
			break;
		case SUPER_STATE_CHECK:
			break;
		case SUPER_STATE_ATTACK:
			RotateToPlayer();
			CheckForPlayer(DetectPlayer(true),true);
			break;
		} // switch state
	}
}
