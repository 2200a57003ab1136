/*
 * Holds a link between two waypoint ids at a point on the ground plane. It is built either from an
 * XML node or from plain values, and Copy gives a separate instance.
 */
using UnityEngine;
using System.Xml;

public class Conexion {

	// Attributes
	public int Id;
	public Vector3 Position;
	public int WaypointA;
	public int WaypointB;

	// Constructor
	public Conexion (XmlNode conexionXML) {
		Id = int.Parse (conexionXML.Attributes["id"].Value);
		// The XML x and y become world x and z, so the point lies at height zero. Both are read as
		// integers.
		Position = new Vector3(int.Parse (conexionXML.Attributes["x"].Value), 0.0f, int.Parse (conexionXML.Attributes["y"].Value));
		WaypointA = int.Parse (conexionXML.Attributes["wayA"].Value);
		WaypointB = int.Parse (conexionXML.Attributes["wayB"].Value);
	}

	public Conexion(int id, Vector3 position, int waypointA, int waypointB)
	{
		this.Id = id;
		this.Position = new Vector3 (position.x, position.y, position.z);
		this.WaypointA = waypointA;
		this.WaypointB = waypointB;
	}
	
	public Conexion Copy()
	{
		Conexion result = new Conexion(this.Id, this.Position, this.WaypointA, this.WaypointB);
		return result;
	}
}
