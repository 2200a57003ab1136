/*
 * A trigger zone that sets the speed factor of units passing through it. Init reads a comma list
 * of modes from the data string into m_modifiers and selects the first one. While the zone is in
 * STATE_RUN, OnTriggerEnter writes 0.5, 1 or 2 into the entering unit's FactorSpeedModifier
 * according to the current mode, and OnTriggerExit puts it back to 1. ApplyGenericAction, which
 * Switch calls on the actors named in its data, moves to the next mode in a loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpeedModifier : Actor, IUnit
{
    public const string TAG_SPEED = "SPEED";

    public const int STATE_OFF = 0;
    public const int STATE_ON = 1;

    public const string TYPE_MODIFIER_DOWN = "DOWN";
    public const string TYPE_MODIFIER_NORMAL = "NORMAL";
    public const string TYPE_MODIFIER_UP = "UP";

    public const int STATE_IDLE = 0;

    public const int STATE_RUN = 1;

    /// <summary>
    /// -1 means no mode is selected. Init sets it to 0, because string.Split always returns at
    /// least one element, so the list is never empty after Init.
    /// </summary>
    private int m_currentModifier = -1;
    private List<string> m_modifiers;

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

        // The collider must be a trigger so that OnTriggerEnter and OnTriggerExit fire instead of
        // a physical contact. The kinematic body without gravity keeps the zone in place.
        this.gameObject.GetComponent<Collider>().isTrigger = true;

        this.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        this.gameObject.GetComponent<Rigidbody>().useGravity = false;

        // Example: data "DOWN,UP" gives the modes [DOWN, UP]. Entries are stored exactly as
        // written, so an entry such as " UP" with a space matches no case later and leaves the
        // unit's factor unchanged.
        string[] _modifs = _data.Split(',');
        m_modifiers = new List<string>();

        for (int i = 0; i < _modifs.Length; i++)
        {
            string _m = _modifs[i];
            m_modifiers.Add(_m);
        }

        if (m_modifiers.Count > 0)
        {
            m_currentModifier = 0;
        }

        //INITIAL STATE (RUN)
        ChangeState(STATE_RUN);
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    /// <summary>
    /// Units are affected only while the zone is running, and only if they report IsSpeedModifier.
    /// </summary>
    private void OnTriggerEnter(Collider collision)
    {
        if (m_state != STATE_RUN)
        {
            return;
        }

        IUnit _unit = collision.gameObject.GetComponent<IUnit>();

        if (_unit != null && _unit.IsSpeedModifier)
        {
            switch (m_modifiers[m_currentModifier])
            {
                case TYPE_MODIFIER_DOWN:
                    _unit.FactorSpeedModifier = 0.5f;
                    break;

                case TYPE_MODIFIER_UP:
                    _unit.FactorSpeedModifier = 2f;
                    break;

                case TYPE_MODIFIER_NORMAL:
                    _unit.FactorSpeedModifier = 1f;
                    break;
            }
        }
    }

    /// <summary>
    /// Leaving the zone always restores the neutral factor 1, whichever mode was applied on entry.
    /// </summary>
    private void OnTriggerExit(Collider collision)
    {
        if (m_state != STATE_RUN)
        {
            return;
        }

        IUnit _unit = collision.gameObject.GetComponent<IUnit>();

        if (_unit != null && _unit.IsSpeedModifier)
        {
            _unit.FactorSpeedModifier = 1f;
        }
    }

    /// <summary>
    /// Cycles through the modes. With [DOWN, NORMAL, UP] and index 2, (2+1) % 3 gives 0, which is
    /// DOWN again. Units already inside keep their old factor until they enter again.
    /// </summary>
    public override void ApplyGenericAction(params System.Object[] _list)
    {
        m_currentModifier++;
        m_currentModifier = m_currentModifier % m_modifiers.Count;
    }

    private void ChangeAnimation()
    {
        if (m_currentModifier == -1)
        {
            return;
        }

        switch (m_modifiers[m_currentModifier])
        {
            case TYPE_MODIFIER_DOWN:
                break;

            case TYPE_MODIFIER_UP:
                break;

            case TYPE_MODIFIER_NORMAL:
                break;
        }
    }

    /// <summary>
	/// Logic of the entity.
	/// </summary>
	public override void Logic()
    {
        // STATE_ON has the same value 1 as STATE_RUN, so this branch runs in the state set by
        // Init. The mode animation is refreshed when m_iterator equals 1.
        base.Logic();

        switch(m_state)
        {
            case STATE_OFF:
                break;

            case STATE_ON:
                if (m_iterator == 1)
                {
                    ChangeAnimation();
                }
                break;
        }
    }
}
