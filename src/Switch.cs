/*
 * A pressure switch that counts what stands on it and, when pressed, triggers a generic action on
 * every actor named in its data. Init parses flags and target names from the data string and shows
 * the released animation. OnTriggerEnter increments m_collideObjects for each qualifying tag and
 * turns the switch on. OnTriggerExit decrements the count and turns resetting switches off again.
 * ChangeAnimationSwitch maps the state to the animator's pressed flag through AnimationStates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Switch : Actor,IUnit
{
    public const int STATE_OFF = 0;
    public const int STATE_ON = 1;

    public const int ANIMATION_OFF = 0;
    public const int ANIMATION_ON = 1;

    public const string TAG_SWITCH = "SWITCH";

    /// <summary>
    /// Number of qualifying colliders currently counted on the plate. It is decremented only when
    /// RESET is set.
    /// </summary>
    private int m_collideObjects;

    private bool m_reset;

    private List<string> m_nameObjectAction;
     
    private GameObject m_texturer;

    private bool m_ignoreActors;
    private bool m_ignoreEnemies;

    private bool m_fixBlock = false;

    private bool m_forceReset = false;

    /// <summary>
    /// With MULTIPLE, each further entry while the switch is on turns it off and fires the targets
    /// again.
    /// </summary>
    private bool m_multiple = false;
     
    public Switch()
    {
        
    }

    public bool FixBlock
    {
        get { return m_fixBlock; }
    }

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
        m_isBurning = false;

        m_nameObjectAction = new List<string>();

        // Example: "RESET.ACTION,Door1.ACTION,Door2" becomes the segments "RESET", "ACTION,Door1"
        // and "ACTION,Door2". This sets m_reset and targets Door1 and Door2. Spaces are removed
        // first, so "ACTION, Door1" still matches.
        string _dataWithoutSpaces = _data.Replace(" ", string.Empty);

        string[] _actions = _dataWithoutSpaces.Split('.');

        for (int i = 0; i < _actions.Length; i++)
        {
            string[] _parameters = _actions[i].Split(',');

            // Split always returns at least one element, so the first token of every segment is
            // checked against the flag names. Unknown tokens are ignored.
            if (_parameters.Length > 0)
            {
                switch (_parameters[0])
                {
                    case "RESET":
                        m_reset = true;
                        break;

                    case "FORCERESET":
                        m_forceReset = true;
                        break;

                    case "IGNOREACTORS":
                        m_ignoreActors = true;
                        break;

                    case "IGNOREENEMIES":
                        m_ignoreEnemies = true;
                        break;

                    case "FIXER":
                        m_fixBlock = true;
                        break;
                    case "MULTIPLE":
                        m_multiple = true;
                        break;
                }
            }

            // Only "ACTION" uses a second token. Any tokens after the name are ignored.
            if (_parameters.Length > 1)
            {
                switch (_parameters[0])
                {
                    case "ACTION":
                        m_nameObjectAction.Add(_parameters[1]);
                        break;
                }
            }
        }

        // The animator sits on an optional "Texturer" child. Without it the switch still works but
        // shows no animation.
        Transform _texturerTransform = this.Character.transform.Find("Texturer");

        if (_texturerTransform != null)
        {
            m_texturer = _texturerTransform.gameObject;
        }

        AnimationStates = new List<string>();
        AnimationStates.Add("pressed,true");  //ANIMATION OFF  0
        AnimationStates.Add("pressed,false");  //ANIMATION ON  1

        // -1 matches no animation index, so the equality check does not skip the next
        // ChangeAnimationSwitch call, and that call sets the animator's initial value.
        m_animation = -1;

        ChangeAnimationSwitch(ANIMATION_OFF);
    }

    //**********************
    //ANIMATION METHODS
    //**********************
	/// <summary>
	/// Changes the animation switch.
	/// </summary>
	/// <param name='_newAnimation'>
	/// New animation.
	/// </param>
	private void ChangeAnimationSwitch(int _newAnimation)
    {
        // Animations are applied only on a change. The chosen entry, such as "pressed,true", is
        // split into the animator parameter name and the boolean to set.
        if (m_animation != _newAnimation)
        {
            m_animation = _newAnimation;

            Animator _animator = (m_texturer != null) ? m_texturer.GetComponent<Animator>() : null;

            if (_animator != null)
            {
                string _animationValue = AnimationStates[m_animation];
                string[] _values = _animationValue.Split(',');
                _animator.SetBool(_values[0], Boolean.Parse(_values[1]));
            }
        }
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    private void OnTriggerEnter(Collider collision)
    {
        // IGNOREACTORS excludes both players and enemies, while IGNOREENEMIES excludes only
        // enemies. Objects and blocks always count.
        if (!m_ignoreActors)
        {
            if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_PLAYER)
            {
                m_collideObjects++;
            }

            if (!m_ignoreEnemies && collision.gameObject.tag == NameActorsClass.NAME_CLASS_ENEMY)
            {
                m_collideObjects++;
            }
        }

        if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_OBJECT)
        {
            m_collideObjects++;
        }

        if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_BLOCK)
        {
            m_collideObjects++;

            // A FIXER switch pins the entering block at the switch's own position.
            if (m_fixBlock)
            {
                collision.gameObject.GetComponent<Block>().FixBlock(this.Character.transform.position);

                // AL actualizar el punto fijo entonces se recalcula el pathfinder.
                WorldEngine.Instance.MyGameBoard.RecalculatePathfinding();
            }
        }

        // Every entry while the count is positive is evaluated. If the switch is off, it turns on
        // and fires each target once. If it is on, it turns off and fires again only with
        // MULTIPLE, so a second object arriving on a normal switch does nothing.
        if (m_collideObjects > 0)
        {
            if (m_state == STATE_OFF)
            {
                SoundController.Instance.PlaySoundSwitch();

                ChangeState(STATE_ON);

                ChangeAnimationSwitch(ANIMATION_ON);

                for (int i = 0; i < m_nameObjectAction.Count; i++)
                {
                    // Targets are looked up by name on the board at each press. Their
                    // ApplyGenericAction advances them, for example a conveyor's direction or a
                    // speed zone's mode.
                    IUnit _unit = WorldEngine.Instance.MyGameBoard.GetActor(m_nameObjectAction[i]) as IUnit;

                    _unit.ApplyGenericAction();
                }
            }
            else if (m_multiple)
            {
                SoundController.Instance.PlaySoundSwitch();

                ChangeState(STATE_OFF);

                ChangeAnimationSwitch(ANIMATION_OFF);

                for (int i = 0; i < m_nameObjectAction.Count; i++)
                {
                    IUnit _unit = WorldEngine.Instance.MyGameBoard.GetActor(m_nameObjectAction[i]) as IUnit;

                    _unit.ApplyGenericAction();
                }
            }
        }
    }

    private void OnTriggerExit(Collider collision)
    {
        // A switch without RESET stays on once pressed and never decrements its count.
        if (!m_reset)
        {
            return;
        }

        if (!m_ignoreActors)
        {
            if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_PLAYER)
            {
                m_collideObjects--;
            }

            if (!m_ignoreEnemies && collision.gameObject.tag == NameActorsClass.NAME_CLASS_ENEMY)
            {
                m_collideObjects--;
            }
        }

        if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_OBJECT)
        {
            m_collideObjects--;
        }

        if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_BLOCK)
        {
            m_collideObjects--;
        }

        // FORCERESET turns the switch off on any exit, even when other objects are still on it:
        // with two boxes on the plate, the first one leaving releases it. Turning off does not
        // call the targets' actions.
        if (m_collideObjects <= 0 || m_forceReset)
        {
            if (m_state == STATE_ON)
            {
                SoundController.Instance.PlaySoundSwitch();

                // A count below zero is raised to zero so that extra exits cannot leave it negative
                // for the next press; FORCERESET keeps what still stands on the switch.
                m_collideObjects = Math.Max(m_collideObjects, 0);

                ChangeState(STATE_OFF);

                ChangeAnimationSwitch(ANIMATION_OFF);
            }
        }
    }

    //**********************
    //MAIN METHODS
    //**********************
	/// <summary>
	/// Logic of the entity.
	/// </summary>
	public override void Logic()
    {
        // Neither state has any per-frame work; all switching happens in the trigger handlers.
        base.Logic();

        switch(m_state)
        {
            case STATE_OFF:
                break;

            case STATE_ON:
                break;
        }
    }
}
