/*
 * Gives a neutral base for thrown or launched items: its Init passes a speed of 0 to Actor
 * whatever _speed says, so subclasses set their own speed fields later. Its IUnit members are
 * explicit implementations that forward each call to the same-named members inherited from Actor.
 */
using UnityEngine;
public class Generic:Actor,IUnit
{
	/* TIPOS GENERICOS */
	public const string TAG_GENERIC="GENERIC";
	public const int ANIMATION_IDLE=0;
	public const int ANIMATION_OPEN=1;
	// Area marker of a lit cracker (Actor.DrawAreaItem type).
	public const int TYPE_SUBITEM_FIRE=Skill.SKILL_CRACKERS;

	protected Actor m_targetActor;

	protected Vector3 m_target;


	public Generic ()
	{
	}

	/// <summary>
	/// Optional actor to follow; OrcWave reads it each frame and, when it is set, steers toward
	/// that actor instead of m_target.
	/// </summary>
	public Actor TargetActor
	{
		get{ return m_targetActor;}
		set{ m_targetActor=value;}
	}

	//IUnit
	public override void Init (string _id,Vector3 _pos,Vector3 _size,float _speed,string _type,string _states,string _data)	
	{
		// The fourth argument is 0, not _speed, so a subclass speed passed here never reaches
		// Actor.
		base.Init (_id,_pos,_size,0,_type,_states,_data);			
	}

	/// <summary>
	/// Does nothing here; subclasses override it and read the target point from _list[0].
	/// </summary>
	public override void ApplyGenericAction(params object[] _list)
	{	

	}

	public override void Destroy()
	{
		base.Destroy ();
	}

	public override void Logic()	
    {
    	base.Logic();
	}

	#region IUnit implementation

	GameObject IUnit.Character {
		get {
			return Character;
		}
		set {
			Character = value;
		}
	}

	int IUnit.DirectionTransport {
		get {
			return DirectionTransport;
		}
		set {
			DirectionTransport = value;
		}
	}
	bool IUnit.IsSpeedModifier {
		get {
			return IsSpeedModifier;
		}
		set {
			IsSpeedModifier = value;
		}
	}
	bool IUnit.IsBurning {
		get {
			return IsBurning;
		}
		set {
			IsBurning = value;
		}
	}
	float IUnit.FactorSpeedModifier {
		get
		{ 
			return FactorSpeedModifier; 
		}
		set 
		{ 
			FactorSpeedModifier = value; 
		}
	}

	event DestroyFromListEventHandler IUnit.ObjectDestroyed {
		add {
			ObjectDestroyed+=value;
		}
		remove {
			ObjectDestroyed-=value;
		}
	}

	#endregion

}
