/*
 * A hazard that kills the player when the player's collider enters its trigger, by calling KillMe
 * on the board's player. It can own a separate base object, attached through InitBaseSpikes, and
 * destroys that object together with itself.
 */
using System;
using UnityEngine;

public class Spikes : Actor, IUnit
{
    public const string TAG_SPIKES = "SPIKES";

    public const int STATE_IDLE = 0;

    public const int STATE_NULL = -1;
     

    private GameObject m_baseThing;

    private bool m_isActive = true;

    public bool IsActive
    {
        get { return m_isActive; }
        set { m_isActive = value; }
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

        //INITIAL STATE
        ChangeState(STATE_IDLE);
    }

    /// <summary>
    /// Keeps the companion object so that Destroy can remove it. If this is never called, Destroy
    /// removes nothing extra.
    /// </summary>
    public void InitBaseSpikes(GameObject _baseThing)
    {
        m_baseThing = _baseThing;
    }

    /// <summary>
    /// The base object is destroyed first and its reference cleared, so a second call to Destroy
    /// skips it.
    /// </summary>
    public override void Destroy()
    {
        if (m_baseThing != null)
        {
            UnityEngine.Object.DestroyObject(m_baseThing);
            m_baseThing = null;
        }

        base.Destroy();
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Only objects tagged as the player count here. The kill goes to the board's player, not
        // to the colliding object itself.
        if (collision.gameObject.tag == NameActorsClass.NAME_CLASS_PLAYER)
        {
            Debug.Log("Player::OnTriggerEnter(ENTER)::" + TAG_SPIKES);

            WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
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
