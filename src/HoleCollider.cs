/*
 * Enabled reads false while a PLATFORM-tagged collider overlaps this trigger and true again once
 * it leaves; it starts true.
 */
using UnityEngine;

public class HoleCollider : MonoBehaviour {

	private bool m_enabled = true;
	

	public bool Enabled
	{
		get
		{
			return m_enabled;
		}
	}
	

	void OnTriggerEnter(Collider col) {
		if(col.gameObject.tag == "PLATFORM"){
			m_enabled = false;
		}
	}

	void OnTriggerExit(Collider col) {
		if(col.gameObject.tag == "PLATFORM"){
			m_enabled = true;
		}
	}
}
