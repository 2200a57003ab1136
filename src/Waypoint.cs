/*
 * Builds a waypoint from an XML node's integer attributes, keeping raw map x/y and a level-centred
 * world position, and measures Manhattan distance in either space.
 */
using System.Xml;
using UnityEngine;

public class Waypoint 
{
    public int Id;
    public Vector2 Original;
    public Vector3 Position;

    public int Radius;

    public Waypoint(XmlNode waypointXML)
    {
        Id = int.Parse(waypointXML.Attributes["id"].Value);

        Original = new Vector2(int.Parse(waypointXML.Attributes["x"].Value), int.Parse(waypointXML.Attributes["y"].Value));

        // Axes swap: XML y minus half Height becomes world x, and XML x minus half Width becomes
        // z, so x=60 with Width 100 gives z=10.
        Position = new Vector3(int.Parse(waypointXML.Attributes["y"].Value) - GameLevelManager.Instance.Height / 2, 0, int.Parse(waypointXML.Attributes["x"].Value) - GameLevelManager.Instance.Width / 2);
        
        Radius = int.Parse(waypointXML.Attributes["radius"].Value);
    }

    public float Distance(Vector3 position)
    {
        // Height is ignored; only the x and z gaps are summed.
        return Mathf.Abs(Position.x - position.x) + Mathf.Abs(Position.z - position.z);
    }
    public float Distance(Vector2 position)
    {
        return Mathf.Abs(Original.x - position.x) + Mathf.Abs(Original.y - position.y);
    }
}
