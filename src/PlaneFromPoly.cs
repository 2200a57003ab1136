using UnityEngine;

/// <summary>
/// Flat polygon drawn under an enemy (its vision area): the points of the fan and the material
/// to draw it with.
/// </summary>
public class PlaneFromPoly : MonoBehaviour
{
	private Vector3[] m_points;

	public void Init(Vector3[] _points, Material _material)
	{
		m_points = _points;
		GetComponent<Renderer>().material = _material;
	}

	// Places the plane at the polygon's origin, at its own height so two planes do not overlap.
	public void Logic(Vector3 _origin, float _y)
	{
		transform.position = new Vector3(_origin.x, _y, _origin.z);
	}
}
