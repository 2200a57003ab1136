using UnityEngine;
using System.Collections.Generic;

public class StateManager : MonoBehaviour
{
	protected int m_state;
	protected int m_lastState;
	protected int m_iterator;
	protected float m_timeAcum;
	protected List<string> m_states;
	//-------------------------------------------------------------------
	public StateManager () 
	{
		m_iterator = 0;
		// -1 means no state has been entered yet.
		m_state = -1;
	}
	//-------------------------------------------------------------------
	public int State
	{
		get{ return m_state; }
	}

	public string StateName
	{
		get{
			if (m_states == null || m_state < 0 || m_state >= m_states.Count) {
				return null;
			}
			return m_states[m_state];
		}
	}

	// Names are ',' separated like the other lists of the level data (a SET action's name is read
	// from a ',' split, so no name holds one); the first name is the initial state. An empty string
	// still gives one unnamed state, so Actor.InitActions always has a list for state 0.
	public void InitStates(string _states)
	{
		m_states = new List<string>(_states.Split(','));
		m_state = 0;
	}

	public virtual void ChangeState(int newState)
	{
		// Keeps the previous state and restarts the per-state counters.
		m_lastState = m_state;
		m_iterator = 0;
		m_state = newState;
		m_timeAcum = 0;
	}

	// An unknown name (or no names at all) is ignored.
	public virtual void ChangeState(string _newState)
	{
		int index = (m_states != null) ? m_states.IndexOf(_newState) : -1;
		if (index >= 0) {
			ChangeState(index);
		}
	}

	public virtual void Logic()
	{
		// Counts Logic calls since the last ChangeState, capped at 100.
		if (m_iterator < 100) {
			m_iterator++;
		}
	}

}
