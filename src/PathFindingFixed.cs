using UnityEngine;
using System.Collections.Generic;

public class PathFindingFixed : MonoBehaviour {
	public const int MAX_SIZE = 100;
	
	private static PathFindingFixed _instance;
	
	private PathNodeFixed[] m_matrix;
	
	public static PathFindingFixed Instance{
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof(PathFindingFixed)) as PathFindingFixed;
				if (!_instance) {
					GameObject pathFindingManager = new GameObject();
					pathFindingManager.name = "PathFindingContainer";
					_instance = pathFindingManager.AddComponent(typeof(PathFindingFixed)) as PathFindingFixed;
				}
			}
			return _instance;
		}
	}
	
	/*******************************************************************************************
	/*  Metodo para conocer si el nodo esta en la lista
	/*******************************************************************************************/
	private int TestSonOk (int indexWaypoint, int matrixSize) {

		// descartamos todo aquello que sea un nodo que no valga
		Waypoint wp = GameLevelManager.Instance.GetWaypointByIndex(indexWaypoint);
		if (wp == null) return 0;

		// Vemos si el waypoint que estamos examinando ya lo hemos incluido en el path
		// en caso afirmativo el nodo ya no es valido
		for (int i = 0; i <= matrixSize; ++i) {
            if (m_matrix[i].IndexWaypoint == indexWaypoint)
				return 0;
		}

		return 1;
	}
	/*******************************************************************************************
	/*  Calcula los waypoints hasta el objetivo
	/*******************************************************************************************/
	public int[] CalculateWaypointsToGoal(int indexWaypointOrigin, int indexWaypointDestination)
	{
		// Nodes are allocated once, for at least MAX_SIZE or as many as the level has waypoints,
		// and reset on later calls; a waypoint takes one node at most.
		if(m_matrix == null || m_matrix.Length < GameLevelManager.Instance.Waypoints.Count){
			m_matrix = new PathNodeFixed[System.Math.Max(MAX_SIZE, GameLevelManager.Instance.Waypoints.Count)];
			for (int i = 0; i < m_matrix.Length; ++i)
				m_matrix[i] = new PathNodeFixed();
		}else{
			for (int i = 0; i < m_matrix.Length; ++i)
				m_matrix[i].Reset();
		}
		
		int minIndex = 0;
		int index;
		// realizamos el primer paso, que consiste en poner el nodo donde estamos
		// en la lista de "encarados"
		int matrixSize = 0;
		// Slot 0 holds the origin, open, with zero hops.
		m_matrix[matrixSize].Setup(indexWaypointOrigin, null, 1, -1, 0);		

		while (true) {
			// buscamos el mejor candidato 
			minIndex = -1;
			PathNodeFixed current;
			float minCostWay = 100000;
			for (index = 0; index <= matrixSize; ++index) {
                // Picks the open node with the lowest Score; a Score of 100000 or more is never
                // chosen.
                if (m_matrix[index].Examinado == 1 && minCostWay > m_matrix[index].Score) {
					minCostWay = m_matrix[index].Score;
					minIndex = index;
				}
			}
			// si ya no hay nodos, salida
			if (minIndex == -1)
				return null;
			
			// cogemos nuestro mejor candidato
			current = m_matrix[minIndex];
			
			// comprobamos si es el punto final, si es asi retornamos
            if (current.IndexWaypoint == indexWaypointDestination)
				return current.Waypoints;
			
			// Closes the node so the selection loop skips it from now on.
			current.Examinado = 0;
			
			// en caso que no es el punto final, buscamos los vecinos y los metemos en la lista
			// de nodos "encarados"
			List<Conexion> arrayConections = GameLevelManager.Instance.GetAllConexions(current.IndexWaypoint);
			
			foreach(Conexion _conec in arrayConections)
			{
				int indexWaypointSon = -1;
		
				if(_conec.WaypointA == current.IndexWaypoint){
					indexWaypointSon = _conec.WaypointB;
				}else{
					indexWaypointSon = _conec.WaypointA;
				}
                if (TestSonOk(indexWaypointSon,matrixSize) == 1){
					Waypoint wpSon = GameLevelManager.Instance.GetWaypointByIndex(indexWaypointSon);
					Waypoint wpFinal = GameLevelManager.Instance.GetWaypointByIndex(indexWaypointDestination);
					// The straight distance from the neighbour to the destination is passed as the
					// new node's cost.
					float distanciaHastaFinal = wpSon.Distance(wpFinal.Position);
						
					// Each new neighbour takes the next slot.
					matrixSize++;
					m_matrix[matrixSize].Setup(indexWaypointSon, current.Waypoints, 1, distanciaHastaFinal, current.Hops + 1);
                }
			}
		}//while
	}//CalculateWaypointsToGoal
}
