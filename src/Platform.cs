using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Fixed level piece with a solid kinematic body that ignores gravity and the grid alignment and
/// environment checks.
/// </summary>
public class Platform : Actor, IUnit
{
    public const string TAG_PLATFORM = "PLATFORM";

    public const int STATE_IDLE = 0;

    public const int STATE_RUN = 1;
     

    private bool m_overridePosition;

    /// <summary>
	/// Inits the entity.
	/// </summary>
	/// <param name='_pos'>
	/// Position.
	/// </param>
	/// <param name='_size'>
	/// Size.
	/// </param>
	/// <param name='_speed'>
	/// Speed.
	/// </param>
	/// <param name='_type'>
	/// Type enemy.
	/// </param>
	/// <param name='_states'>
	/// States.
	/// </param>
	public override void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data)
    {
        base.Init(_id, _pos, _size, _speed, _type, _states, _data);
        m_isAlignable = false;
        m_checkCollisionView = false;
        m_collidesWithEnvironment = false;
        
        this.gameObject.GetComponent<Collider>().isTrigger = false;

        this.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        this.gameObject.GetComponent<Rigidbody>().useGravity = false;

        // The exact text "OVERRIDE" in the data keeps the action positions as given; any other
        // value shifts them.
        m_overridePosition = _data.Equals("OVERRIDE");

        //INITIAL STATE
        ChangeState(STATE_IDLE);
    }

    public override void InitActions(XmlNodeList _actions)
    {
        if (!m_overridePosition)
        {
            // Without the override, actions are loaded with an offset of minus one cell width on
            // X.
            InitActions(_actions, -GameLevelManager.Instance.CellWidthX);
        }
        else
        {
            base.InitActions(_actions);
        }
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    //**********************
    //MAIN METHODS
    //**********************
	/// <summary>
	/// Logic of the entity.
	/// </summary>
	public override void Logic()
    {
        base.Logic();

        switch(m_state)
        {
            case STATE_IDLE:
                if (m_iterator == 1)
                {
                }
                break;
        }
    }
}
