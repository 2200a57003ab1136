/*
 * Describes a door by its id and position, and names the level and door it leads to. Pack turns it
 * into one comma-separated line of six fields, and the string constructor reads that line back
 * through UnPack.
 */
using UnityEngine;
using System.Globalization;

public class DoorData{

	public int Id;
	public Vector3 Position;
	public string NextLevel;
	public int NextDoor;
	
	public DoorData(int _id, Vector3 _position, string _nextLevel, int _nextDoor){
		this.Id = _id;
		this.Position = new Vector3(_position.x,_position.y,_position.z);
		this.NextLevel = _nextLevel;
		this.NextDoor = _nextDoor;
	}

	public DoorData(string _data){
		this.UnPack(_data);
	}
	
	/// <summary>
	/// The field order must match the indexes read in UnPack. Floats use the invariant culture, so
	/// the decimal separator is a period. For example, door 3 at (1.5, 0, 2) leading to level L,
	/// door 1, gives "3,1.5,0,2,L,1".
	/// </summary>
	public string Pack() {
		string sPack = this.Id+","+this.Position.x.ToString(CultureInfo.InvariantCulture)+","+this.Position.y.ToString(CultureInfo.InvariantCulture)+","+this.Position.z.ToString(CultureInfo.InvariantCulture)+","
			+this.NextLevel+","+this.NextDoor;
		return sPack;
	}

	// Method to Unpack data
	private void UnPack(string _data) {
		// Split data
		string[] itemDatas;
		itemDatas = _data.Split(',');
		// On a wrong field count the error is logged and nothing is assigned, so Id stays 0,
		// Position stays zero and NextLevel stays null.
		if (itemDatas.Length != 6) {
			Debug.LogError ("DoorData::UnPack::Error format data="+itemDatas.Length+" is not 6 items");
			return;
		}
		
		// Copy items
		this.Id = int.Parse (itemDatas [0]);
		this.Position = new Vector3 ();
		this.Position.x = float.Parse(itemDatas [1], CultureInfo.InvariantCulture);
		this.Position.y = float.Parse(itemDatas [2], CultureInfo.InvariantCulture);
		this.Position.z = float.Parse(itemDatas [3], CultureInfo.InvariantCulture);
		this.NextLevel = itemDatas[4];
		this.NextDoor = int.Parse(itemDatas [5]);
	}

	public DoorData Copy()
	{
		DoorData result = new DoorData(this.Id, this.Position, this.NextLevel, this.NextDoor);
		return result;
	}
}
