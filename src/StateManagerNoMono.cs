/*
 * Tracks an integer state for classes that are not MonoBehaviours, starting at -1.
 */
using UnityEngine;

public class StateManagerNoMono  
{
	protected int m_state;
	protected int m_lastState;
	protected int m_iterator;
	protected int m_timeAcum;
	//-------------------------------------------------------------------
	public StateManagerNoMono () 
	{
		m_iterator = 0;
		m_state = -1;
	}
	//-------------------------------------------------------------------
	public int State
	{
		get{ return m_state; }
		set{ m_state = value; }
	}
	
	public void ChangeState(int newState)
	{
		m_lastState = m_state;
		m_iterator = 0;
		m_state = newState;
		m_timeAcum = 0;
	}

	public virtual void Update()
	{
		// Counts Update calls since the last ChangeState, stopping at 100.
		if (m_iterator < 100) {
			m_iterator++;
		}
	}

}
