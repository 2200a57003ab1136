/*
 * Mirrors trigger overlaps into the shared PathFindingMatrix singleton for one grid position.
 * InitPos or InitFloor chooses the mode. A cell collider records which tagged object entered, such
 * as an object, door, chest, spikes, hole, block or transport. A floor collider records only
 * PLATFORM tags. When a recognised tag leaves, the cell or floor entry is set back to empty.
 */
using UnityEngine;

public class EmptyCollider : MonoBehaviour {

	/// <summary>
	/// Coordinates handed unchanged to every PathFindingMatrix write this collider makes.
	/// </summary>
	public Vector3 m_posMatrix;
	public bool m_floor = false;

	public void InitPos(Vector3 _posMatrix){
		m_floor = false;
		m_posMatrix = _posMatrix;
	}
	public void InitFloor (Vector3 _posMatrix){
		m_floor = true;
		m_posMatrix = _posMatrix;
	}

	void OnTriggerEnter(Collider col) {
		if(!m_floor){
			switch(col.gameObject.tag){
			case "OBJECT":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_OBJECT);
				break;
			case "OBJECTSTATIC":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_OBJECTSTATIC);
				break;
			case "DOOR":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_DOOR);
				break;
			case "CHEST":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_CHEST);
				break;
			case "SPIKES":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_SPIKES);
				break;
			case "HoleCollider":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_HOLE);
				break;
			case "BLOCK":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_BLOCK);
				break;
			case "TRANSPORT":
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_TRANSPORT);
				break;
			// Any other tag leaves the cell unchanged.
			default:
				break;
			}
		}else{
			switch(col.gameObject.tag){
			case "PLATFORM":
				PathFindingMatrix.Instance.SetContentCollisionFloor(m_posMatrix,(int)PathFindingMatrix.CE_MatrixFloorStates.PFMST_PLATFORM);
				break;
			default:
				break;
			}
		}

	}

	/// <summary>
	/// The entry is cleared regardless of what else still overlaps, so with two tagged objects in
	/// one cell, the first to leave sets it to empty.
	/// </summary>
	void OnTriggerExit(Collider col) {
		if(!m_floor){
			if(col.gameObject.tag == "OBJECT"
			   || col.gameObject.tag == "OBJECTSTATIC" 
			   || col.gameObject.tag == "DOOR"
			   || col.gameObject.tag == "CHEST"
			   || col.gameObject.tag == "SPIKES"
			   || col.gameObject.tag == "HoleCollider"
			   || col.gameObject.tag == "BLOCK"
			   || col.gameObject.tag == "TRANSPORT"
			   ){
				PathFindingMatrix.Instance.SetContentCollisionCell(m_posMatrix,(int)PathFindingMatrix.CE_MatrixStates.PFMS_EMPTY);
			}
		}else{
			// Floor mode reacts only to PLATFORM, matching the single floor case on enter.
			if(col.gameObject.tag == "PLATFORM" ){
				PathFindingMatrix.Instance.SetContentCollisionFloor(m_posMatrix,(int)PathFindingMatrix.CE_MatrixFloorStates.PFMST_EMPTY);
			}
		}
		
	}
}
