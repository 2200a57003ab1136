using UnityEngine;
using System.Globalization;

public class ChestData {

	public string ID;
	public Vector3 Position;
	/// <summary>
	/// Type and Units are stored and packed as they are. This class never checks them.
	/// </summary>
	public int Type; // decide shaders and name of type and text
	public int Units; // score that you receive when find a chest
	
	public long TimestampLastOpened; //Last Time that the player opened the chest
	public int HasBeenOpenedOnce;  // 0 means not open yet - more than 0 opened
	public int IsAvailable;

	public ChestData(string _id, Vector3 _position, int _type, int _units, long _timestampLastOpened, int _hasBeenOpenedOnce, int _isAvailable){
		this.ID = _id;
		this.Position = new Vector3(_position.x,_position.y,_position.z);
		this.Type = _type;
		this.Units = _units;
		this.TimestampLastOpened = _timestampLastOpened;
		this.HasBeenOpenedOnce = _hasBeenOpenedOnce;
		this.IsAvailable = _isAvailable;
	}

	public ChestData(string _data){
		this.UnPack(_data);
	}

	public void OpenChestData(){
		this.HasBeenOpenedOnce++;
		this.TimestampLastOpened = Global.GetTimestamp();
		Debug.Log("ChestData::OpenChestData::TimestampLastOpened=" + TimestampLastOpened);
		this.IsAvailable = 0;
	}

	public bool HasBeenOpened(){
		return this.HasBeenOpenedOnce > 0;
	}

	public bool ExistsChest(){
		return (this.IsAvailable == 1);
	}

	/// <summary>
	/// The order of fields must match the indexes in UnPack. An ID with a comma would break the
	/// count of 9; the floats are written with a '.' whatever the culture.
	/// </summary>
	public string Pack() {
		string sPack = this.ID+","+this.Position.x.ToString(CultureInfo.InvariantCulture)+","+this.Position.y.ToString(CultureInfo.InvariantCulture)+","+this.Position.z.ToString(CultureInfo.InvariantCulture)+","
			+this.Type+","+this.Units+","+this.TimestampLastOpened+","+this.HasBeenOpenedOnce+","+this.IsAvailable;
		return sPack;
	}

	// Method to Unpack data
	private void UnPack(string _data) {
		// Split data
		string[] itemDatas;
		itemDatas = _data.Split(',');
		// When the format is wrong, the error is logged and every field keeps its default,
		// including a null ID, with no exception raised.
		if (itemDatas.Length != 9) {
			Debug.LogError ("ChestData::UnPack::Error format data="+itemDatas.Length+" is not 9 items");
			return;
		}
		
		// Copy items
		this.ID = itemDatas [0];
		this.Position = new Vector3 ();
		this.Position.x = float.Parse(itemDatas [1], CultureInfo.InvariantCulture);
		this.Position.y = float.Parse(itemDatas [2], CultureInfo.InvariantCulture);
		this.Position.z = float.Parse(itemDatas [3], CultureInfo.InvariantCulture);
		this.Type = int.Parse(itemDatas [4]);
		this.Units = int.Parse(itemDatas [5]);
		this.TimestampLastOpened = long.Parse(itemDatas [6]); 
		this.HasBeenOpenedOnce = int.Parse(itemDatas [7]);
		this.IsAvailable = int.Parse(itemDatas [8]);
	}
	
	public void UpdateAvailable(){
		if(this.IsAvailable != 1){
			long totalTimeChest = Global.GetTimestamp() - this.TimestampLastOpened;
			// A chest becomes available again more than 3600 timestamp units after it was opened,
			// which is an hour if the units are seconds. Setting the timestamp to -1 marks that it
			// is not currently waiting.
			if(totalTimeChest > 3600){
				this.IsAvailable = 1;
				this.TimestampLastOpened = -1; 
			}
		}
	}

	public ChestData Copy()
	{
		ChestData result = new ChestData(this.ID, this.Position, this.Type, this.Units, this.TimestampLastOpened, this.HasBeenOpenedOnce, this.IsAvailable);
		return result;
	}
}
