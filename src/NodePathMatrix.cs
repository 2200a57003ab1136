/*
 * Holds one search node's grid coordinates, initial direction, visited flag, cost and previous
 * cell; -1 marks unset, and Reset restores every default.
 */
using UnityEngine;

public class NodePathMatrix {

	public int m_x = -1; 
	public int m_y = -1;
	public int m_z = -1;

	public int m_directionInitial = -1;
	public int m_hasBeenVisited = -1;
	public float m_value = 10000000;
	public int m_previousCell = -1;

	public NodePathMatrix()
	{
		Reset ();
	}
	
	public void Reset(){
		m_x = -1; 
		m_y = -1;	
		m_z = -1;
		
		m_directionInitial = -1;
		m_hasBeenVisited = -1;
		m_value = 10000000;
		m_previousCell = -1;
	}
}
