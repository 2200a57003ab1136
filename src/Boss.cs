/*
 * Turns a generic Enemy into a boss that hunts the player and ends the game on contact. Its life
 * is sized from the world's boss life units. Init rebuilds its animation state list and starts it
 * in SUBSTATE_LOAD. Touching the player kills the player if still alive, forces the game-over
 * super state and jumps to SUBSTATE_HIT. In that super state, SuperLogic runs INIT, which starts
 * walking, then FOLLOW, which chases the player's current position, while HIT plays one chosen
 * attack for about three seconds and then recovers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class Boss : Enemy, IUnit{

    
    #region CONSTANTS

    /// <summary>
    /// Sub-state values read by the game-over branch of SuperLogic. SUBSTATE_NULL matches no case
    /// there, so the boss idles in that branch until another state is set.
    /// </summary>
    public const int SUBSTATE_LOAD = 0;
    public const int SUBSTATE_INIT = 1;    
    public const int SUBSTATE_FOLLOW = 2;

    public const int SUBSTATE_HIT = 3;    

    public const int SUBSTATE_NULL = -1;
    #endregion
	
    #region DECLARATION

    private int m_totalUnitsLife;//el benefactor tiene 10 unidades de vida, si su vida supera esta cantidad entonces seran n unidades de vida
    


    private bool m_firstExecution = true;
    /// <summary>
    /// Makes SuperLogic re-read the boss life units once, on its first pass in SUPER_STATE_ACTIONS,
    /// so a value changed after Init is still applied.
    /// </summary>
    private bool m_firstSetUp = true;
    /// <summary>
    /// A value of -1 means no finishing attack has been picked yet; it is reset to -1 when the hit
    /// ends.
    /// </summary>
    private int m_finalAnimationChoosen = -1;
    
    

    #endregion

    #region SETUP
    public int TotalUnitsLife{ get{ return m_totalUnitsLife;}set{m_totalUnitsLife = value;}}
	public override void Init(string _id, Vector3 _pos ,Vector3 _size, float _speed,
                              string _type, string _states, string _data)
    {
		base.Init(_id, _pos ,_size, _speed, _type, _states, _data);
        m_totalUnitsLife = WorldEngine.Instance.BossLifeUnits;
        // Each life unit is worth 10 life points, so 3 units give 30.
        m_life = m_totalUnitsLife * 10;
        m_rotationSpeed = 30f;


        // A zero delay is treated as unset and gets the default of 400.
        if (m_delayAttack == 0)
        {
            m_delayAttack = 400;
        }

        // Any earlier list is dropped, so calling Init again does not pile up duplicate entries.
        if (AnimationStates != null)
        {
            AnimationStates.Clear();
            AnimationStates = null;
        }
        AnimationStates = new List<string>();
        AnimationStates.Add("stateID,0");
        AnimationStates.Add("stateID,1");
        AnimationStates.Add("stateID,2");
        AnimationStates.Add("stateID,4");
        AnimationStates.Add("stateID,3");
        AnimationStates.Add("stateID,6");
        AnimationStates.Add("stateID,5");

        ChangeSubState(SUBSTATE_LOAD);
        
        
		
	}
    
	public override void Destroy () {
		base.Destroy ();
        
    }

	#endregion

	#region COLLISION

    public override void OnTriggerEnter(Collider collision)
    {

        base.OnTriggerEnter(collision);

        if(collision.gameObject.tag == "OutCollider")
        {
            FallMe();
        }



        // Contact is ignored while the boss is crazy or has just been hit.
        if (m_superState != SUPERSTATE_CRAZY && m_superState != SUPERSTATE_GOTHITED && collision.gameObject.tag == "PLAYER")
        {


            Debug.Log("Skeleton::PLAYER COLLIDED::END GAME!!!");
            
            // The life check keeps a second touch from killing a player who is already dead.
            // m_endAnyOtherAction stays true until the hit sequence finishes.
            if (WorldEngine.Instance.MyGameBoard.MyPlayer.Life > 0)
            {                
                m_endAnyOtherAction = true;
                WorldEngine.Instance.MyGameBoard.MyPlayer.KillMe();
            }
            

           

            if (m_superState != SUPERSTATE_GAME_OVER)
            {
                
                ChangeSuperState(SUPERSTATE_GAME_OVER);
              
            }

          
            
            // This must come after ChangeSuperState, which sets SUBSTATE_INIT on entering game
            // over; HIT replaces it.
            ChangeSubState(SUBSTATE_HIT);
            
            
        }
        
    }

    void OnTriggerExit(Collider collision)
    {
        if (collision.gameObject.tag == "CHEST")
        {


        }
    }
    #endregion

    #region LOGIC




    public override void ChangeSuperState(int _newSuperState)
    {


        // The check runs before the base call, so m_superState still holds the old value and INIT
        // is set only on a real transition.
        if(_newSuperState == SUPERSTATE_GAME_OVER && m_superState != SUPERSTATE_GAME_OVER)
        {
            ChangeSubState(SUBSTATE_INIT);
        }

        base.ChangeSuperState(_newSuperState);
        

    }

    protected override void CheckForPlayer(float _distance,bool _ignoreStateAttack)
    {

        // In these states the check stops early unless the caller passes _ignoreStateAttack.
        if(m_superState == SUPERSTATE_CRAZY || m_superState == SUPERSTATE_GAME_OVER || m_superState == SUPERSTATE_GOTHITED || m_superState == SUPERSTATE_DEAD)
        {
            if (!_ignoreStateAttack)
            {
                return;
            }
        }

        if (CheckKeepTracking(_distance))
        {            
            return;
        }

        // A zero or negative distance does nothing, not even the detection sound.
        if (_distance > 0)
        {
            PlayDetectionSound();            

            if (_distance < m_detectionDistance)
            {                
                // The target is the player's position at the boss's own height, so the chase stays
                // on a flat plane.
                m_goalTargetAttack = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);
                m_goalTargetAttack.y = Character.transform.position.y;
                SetTarget(m_goalTargetAttack, Enemy.SUPERSTATE_GAME_OVER);                
            }
            else
            {
                CheckPlayerPositionByEnemy();                
            }
        }

    }


    public override void GoalCancel()
    {
        base.GoalCancel();
        // The speed modifier goes back to 1 whether the goal was reached or cancelled.
        m_factorSpeedModifier = 1f;
    }

    public override void GoalReached()
    {
        base.GoalReached();
        m_factorSpeedModifier = 1f;
    }
    
    public override void RecoverActions()
    {
        Debug.Log("Enemy::RecoverActions:RECOVER ACTIONS");
        base.RecoverActions();
        
        m_suspiciousSoundPosition = Vector3.zero;
        ChangeAnimation(ANIMATION_IDLE, true);
    }

    public override void SuperLogic()
    {
        base.SuperLogic();

        // The counter stops at 100 rather than growing without limit.
        if (m_subiterator < 100)             
            m_subiterator ++;        

        switch (m_superState)
        {
            case SUPER_STATE_ACTIONS:
                if (m_firstSetUp)
                {
                    m_firstSetUp = false;
                    m_totalUnitsLife = WorldEngine.Instance.BossLifeUnits;
                    m_life = m_totalUnitsLife * 10;
                }
                break;
            case SUPER_STATE_CHECK:
                
                break;                

            case Enemy.SUPERSTATE_GAME_OVER:

                switch (m_substate)
                {
                    case SUBSTATE_INIT:
                        ChangeAnimation(ANIMATION_WALK, true);
                        ChangeSubState(SUBSTATE_FOLLOW);
                        break;
                        
                    case SUBSTATE_FOLLOW:

                        
                        // The target is refreshed on every call, so the boss keeps up with a
                        // moving player.
                        m_positionTarget = Global.ClonePoint(WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position);

                        GoTarget();
                        break;


                    case SUBSTATE_HIT:                        
                        RotateToPlayer();
                        if (m_finalAnimationChoosen == -1)
                        {
                            // The finishing animation is picked once, either attack with even odds, and
                            // kept for the rest of the hit.
                            m_finalAnimationChoosen = UnityEngine.Random.Range(0, 100) < 50 ? ANIMATION_ATTACK : ANIMATION_ATTACK_2;
                        }                        
                        
                        ChangeAnimation(m_finalAnimationChoosen, true);
                        m_subTimeAcum += Time.deltaTime;
                        // m_subTimeAcum sums frame times; once it passes 3 seconds, the boss
                        // clears its lock and its chosen attack and recovers.
                        if (m_subTimeAcum > 3)
                        {
                            m_endAnyOtherAction = false;
                            m_finalAnimationChoosen = -1;
                            ChangeSubState(SUBSTATE_NULL);
							RecoverActions ();
                        }
                        break;
                }
                break;
        }
    }
    #endregion
}
