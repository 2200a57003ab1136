/*
 * Runs one game character as a Unity component on top of StateManager, adding a super state over
 * its named states. Init stores identity, position and size and parks the actor in
 * SUPER_STATE_STOP. InitActions, which needs the states from InitStates, builds one ActionGame
 * list per state and switches to SUPER_STATE_ACTIONS. Logic runs the state logic and then
 * SuperLogic, which plays the action timeline, walks to a target using straight-line checks and
 * grid A* waypoints, or follows queued transport pushes, and then redraws the vision cone.
 * SetTarget stores a recover point when leaving the timeline, and the base GoalReached, GoalCancel
 * and GoalTransportReached all return through RecoverActions.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System;
using Vectrosity;

/// <summary>
/// Init, ChangeSuperState, SetTarget, RecoverActions, GoalReached, GoalCancel, GoTarget(int),
/// RunActions, ApplyTransport and ChangeAnimation are virtual, so a derived actor can replace a
/// single step while SuperLogic keeps the order of dispatch. Most fields are protected and shared
/// with derived actors.
/// </summary>
public class Actor : StateManager
{
    /// <summary>
    /// Super-state codes are stored in m_superState and switched on by SuperLogic.
    /// SUPER_STATE_PAUSE (-1) matches none of SuperLogic's cases, so a paused actor does nothing
    /// there except redraw its vision.
    /// </summary>
    public const int SUPER_STATE_STOP = 99999;       
    public const int SUPER_STATE_TRANSPORT = 99998;
    public const int SUPER_STATE_ACTIONS = 99997;
    public const int SUPER_STATE_GO = 99996;
    public const int SUPER_STATE_RECOVER = 99995;
    public const int SUPER_STATE_REPATROL = 99994;
    /// <summary>
    /// RunActions enters this when a finished go action's end is blocked and A* finds no path to
    /// it. SuperLogic then checks the straight line to that end on every call and calls
    /// RecoverActions once it is free.
    /// </summary>
    public const int SUPER_STATE_NO_REACHEABLE_TARGET = 99993;
    // A plain walk (WorldEngine.RunActionGo passes -1) and the player's final stop.
    public const int SUPER_STATE_PAUSE = -1;

    // Chest rewards, as the chest data names them.
    public const string ACTION_JUMPS = GameDataManager.STRING_JUMPS;
    public const string ACTION_CRACKERS = GameDataManager.STRING_CRACKERS;
    public const string ACTION_GRANADES = GameDataManager.STRING_GRANADES;
    public const string ACTION_INVISIBILITY = GameDataManager.STRING_INVISIBILITY;
    public const string ACTION_SHURIKENS = GameDataManager.STRING_SHURIKENS;
    public const string ACTION_INVINCIBLE = GameDataManager.STRING_INVINCIBLE;
    public const string ACTION_GOLD = GameDataManager.STRING_GOLD;
    public const string ACTION_TELEPORT = GameDataManager.STRING_TELEPORT;

    public const float HEIGHT = 0.0f;

    public const bool DEBUG_PATHFINDING = false;

    //BEGIN TRANSPORT
    public const int SPEED_TRANSPORT = 100;
    /// <summary>
    /// -1 means no transport is moving the actor. While it holds a direction, ApplyTransportReal
    /// refuses to start a queued push, and SuperLogic in SUPER_STATE_TRANSPORT calls GoTransport.
    /// </summary>
    private int m_directionTransport = -1;
    /// <summary>
    /// Set by each ApplyTransport that gets past the direction check, even one later dropped as a
    /// duplicate. GoTransport multiplies it into SPEED_TRANSPORT.
    /// </summary>
    protected float m_factorSpeedTransport = 1.0f;
    /// <summary>
    /// This list and the two below act as one stack of pending pushes: entry i of each belongs to
    /// the same push. ApplyTransport appends to all three, and ApplyTransportReal pops the last
    /// entry of each. The matrix list is only used to reject a second push from the same cell.
    /// </summary>
    private List<Vector3> m_listPositionsTransport = new List<Vector3>();
    private List<Vector3> m_listPositionsMatrix = new List<Vector3>();
    private List<int> m_listDirectionsTransport = new List<int>();
    //END TRANSPORT

    public const float TIME_DELAY_TO_CONSIDER = 0.0565f;

    #region variables

    /// <summary>
    /// GoTarget multiplies this by Time.deltaTime and passes it to Global.LogicAlineation as the
    /// turning step for that frame.
    /// </summary>
    protected float m_rotationSpeed = 10.0f;
    protected Vector3 m_gravity = Vector3.zero;
    protected bool m_applyGravity = true;

    /// <summary>
    /// ChangeSuperState copies the old value here before overwriting m_superState.
    /// </summary>
    protected int m_superState;
    protected int m_superLastState;
    /// <summary>
    /// Holds the super state that was active when a transport began. RecoverActions returns to it
    /// from SUPER_STATE_TRANSPORT.
    /// </summary>
    protected int m_superRecoverState;
    /// <summary>
    /// Counts SuperLogic calls since the last ChangeSuperState and stops at 100. GoTarget(int)
    /// reads only the value 1, which marks the first call after a change.
    /// </summary>
    protected int m_superIterator;
    protected float m_superTimeAcum;

    protected GameObject m_character;
    protected GameObject m_model;

    /// <summary>
    /// Set by Init and the Position property. The movement and vision code read
    /// Character.transform.position instead.
    /// </summary>
    protected Vector3 m_position;
    protected Vector3 m_positionOrigin;
    /// <summary>
    /// BackUpLastPosition writes a snapshot of the transform position here, and RecoverLastPosition
    /// puts the transform back to it.
    /// </summary>
    protected Vector3 m_lastPosition;
    protected Vector3 m_size;

    protected string m_id;
    protected string m_type;

    /// <summary>
    /// Init sets it to 100 and DestroyByFall sets it to 0.
    /// </summary>
    protected int m_life;
    
    //DIRECTION
    protected float m_speedX;

    /// <summary>
    /// m_direction is zeroed in Init and exposed through Direction. m_previousDirection is not
    /// written anywhere above.
    /// </summary>
    protected Vector3 m_direction;
    protected Vector3 m_previousDirection;

    //BOOLEANS
    protected bool m_collidesWithEnvironment = true;
    protected bool m_isTiles = false;
    protected bool m_applyShortcuts = true;
    /// <summary>
    /// m_factorSpeedModifier (below) scales the Speed getter, so a factor of 0.5 halves every
    /// movement that reads Speed.
    /// </summary>
    protected bool m_isSpeedModifier = false;
    /// <summary>
    /// When true, RecoverActions and RunActions first check with ReachableTarget whether the point
    /// they would walk to can be reached. If it cannot, they stop the actor with animation 0 and
    /// SUPER_STATE_STOP.
    /// </summary>
    protected bool m_badShortCut = false;
    protected float m_factorSpeedModifier = 1.0f;
    protected bool m_isBurning = true;
    
    //ANIMATIONS
    protected List<string> m_animationStates = null;
    protected string m_nameObjectCollided;

    //CURRENT ACTIONS
    protected List<ActionGame>[] m_actions;
    /// <summary>
    /// Milliseconds accumulated per state, indexed like m_actions by m_state. InitActions sizes
    /// both arrays to m_states.Count, and ChangeActions zeroes the entry of the state it enters.
    /// </summary>
    protected int[] m_currentTimeAcum;

    /// <summary>
    /// Current position inside the active state's timeline: UpdateTime sets it to
    /// m_currentTimeAcum[m_state] modulo m_totalTimeAcum, and RunActions compares it to each
    /// action's window.
    /// </summary>
    protected int m_currentTimeAcumInstance;
    /// <summary>
    /// Sum of MyTime over the active list, so one timeline loop lasts this many milliseconds.
    /// ChangeActions and SpeedUpActions recompute it. When it is 0, UpdateTime holds the instance
    /// time at 0.
    /// </summary>
    protected int m_totalTimeAcum;

    /// <summary>
    /// The same list object as m_actions[m_state], not a copy. Removing consumed actions here also
    /// removes them from that state for later visits.
    /// </summary>
    protected List<ActionGame> m_currentListActions;

    /// <summary>
    /// The action whose window was last matched in RunActions. Switching to another action resets
    /// the alignment flags and m_iteratorAction.
    /// </summary>
    protected ActionGame m_currentAction;
    protected int m_iteratorAction;

    /// <summary>
    /// End point of the last completed position action, or the initial position before one
    /// completes. RunActions hands it with m_thereIsLastPos to ActionGame.Run as the start of the
    /// next movement.
    /// </summary>
    protected Vector3 m_lastPos = Vector3.zero; 
    protected bool m_thereIsLastPos = false;
    /// <summary>
    /// Makes UpdateTime seed m_lastPos from m_initialPosition only once, before any action has set
    /// it.
    /// </summary>
    protected bool m_lastPosInited = false;
    protected Vector3 m_initialPosition;

    //ANIMATION
    protected int m_animation;
    protected int m_previousAnimation;
    protected List<string> AnimationStates;

    /// <summary>
    /// Timeline time at which the interrupted go action's window ends. RecoverActions writes it
    /// back into the clocks after a repatrol walk, so the timeline resumes after that action.
    /// </summary>
    protected int m_timeTargetRepatrol;

    //DOOR
    protected bool m_isDoor = false;

    //GO TARGET 
    protected bool m_checkCollisionView = true;

    /// <summary>
    /// Forces GoTarget to run A* on its next call even when a path is already held. A search clears
    /// it again.
    /// </summary>
    protected bool m_recalculatePathfinding = false;

    /// <summary>
    /// UpdateTime adds one each time the instance time passes the end of the timeline.
    /// </summary>
    protected int m_completeActions = 0;   

    //WAYPOINTS
    protected List<Vector3> m_waypointsRecorded = new List<Vector3>();
    /// <summary>
    /// null means no path is held, and GoTarget then re-tests the straight line and may search. An
    /// empty list means the search found nothing or the path has been used up, and it blocks a new
    /// search unless m_recalculatePathfinding is set.
    /// </summary>
    protected List<Vector3> m_waypoints;
    /// <summary>
    /// Index into m_waypoints of the point being walked to. A search resets it to 0, and GoTarget
    /// advances it when the actor comes close.
    /// </summary>
    protected int m_currentWaypoint = 0;

    //RECOVER
    protected Vector3 m_positionRecover;
    /// <summary>
    /// Followed by GoTarget only while m_positionTarget is Vector3.zero. SetTarget(GameObject) sets
    /// it, and SetTarget(Vector3) and RecoverActions clear it.
    /// </summary>
    protected GameObject m_objectTarget;

    //VISIONS
    protected bool m_enableVision = false;

    //GO TARGET   TIME ALIGNED
    protected bool m_isAligned = false;
    /// <summary>
    /// The AngleView and ViewDistance setters set it to true when given a positive value, and
    /// nothing in this class sets it back to false. It gates vision drawing, and it makes GoTarget
    /// measure distance in XZ at a fixed height instead of in 3D.
    /// </summary>
    protected bool m_isAlignable = false;
    /// <summary>
    /// Angle in degrees. The Yaw setter turns the model by -m_yaw + m_yawAdditional.
    /// </summary>
    protected float m_yaw = 0.0f;
    protected float m_yawAdditional = 0.0f;

    //LINE RENDERERS
    protected float m_angleView = 35.0f;
    protected float m_viewDistance = 70.0f;
    /// <summary>
    /// Radius of the red inner band. UpdateVisionComplete draws red from the actor out to this
    /// radius and white from here to the view distance, so the two bands meet without overlapping.
    /// </summary>
    protected float m_detectionDistance = 70.0f;  
    protected float m_directionLeft = -1.0f;
    protected float m_speedMovement = 5.0f;
    protected float m_speedRotation = 0.05f;

    protected int m_lengthOfLineRenderer = 4;
    /// <summary>
    /// Angle in radians between two vision rays. InitVision sets it from m_angleView: 35 degrees
    /// gives 35 / 4500 ≈ 0.00778 rad, or 35 / 14500 for a wolf, which draws three times as many
    /// rays.
    /// </summary>
    private float m_thetaScale = 0.01f;
    protected Color m_colorStart = Color.yellow;
    protected Color m_colorEnd = Color.red;
    /// <summary>
    /// Green ring built by DrawCircle on a child object. m_lineRenderer and m_lineRendererOverlap
    /// below are the white and red vision fans built by InitVision.
    /// </summary>
    private LineRenderer m_circleVisionLine;
    protected LineRenderer m_lineRenderer;
    protected LineRenderer m_lineRendererOverlap;
    /// <summary>
    /// When false and no recalculation is forced, both GoTarget overloads skip the A* search and
    /// only use the straight-line result.
    /// </summary>
    protected bool m_checkPositionWithPathfindingX = true;
    /// <summary>
    /// Copy made by InitCollisionTypes. It is passed to every A* search and to each ActionGame.Run.
    /// </summary>
    protected int[] m_collisionTypes;
    protected int m_moveBlockInDirection = -1;
    /// <summary>
    /// When true, vision rays stop at the point returned by Global.GetCollisionPoint. When false,
    /// they run to their full length.
    /// </summary>
    protected bool m_enableCollisionVision = true;

    protected bool m_isAlerted = false;

    //ENEMY
    protected bool m_stayQuietInPlace = false;
    /// <summary>
    /// Used only when pathfinding checks are off: a blocked straight line is then treated as free,
    /// and the actor walks directly at the target.
    /// </summary>
    protected bool m_dontBotherIfthereIsAPathJustGo = false;
    /// <summary>
    /// When true, a target that turns out to be unreachable leaves the actor standing where it is
    /// instead of calling GoalCancel.
    /// </summary>
    protected bool m_stopIfTargetNotReachable = false;

    /// <summary>
    /// Vector3.zero is read as no position target, and GoTarget then follows m_objectTarget. A
    /// target at the exact world origin is therefore treated the same way.
    /// </summary>
    protected Vector3 m_positionTarget = Vector3.zero;
    protected Vector3 m_previousTargetAlerted = Vector3.zero;
    /// <summary>
    /// Yaw that Alerted eases towards, in the same Atan2(z, x) degrees as m_yaw.
    /// </summary>
    protected float m_yawTarget = -1.0f;

    /// <summary>
    /// RenderAreaCircle gives its VectorLine m_segments * 2 points, which is 60 with the default.
    /// </summary>
    protected int m_segments = 30;

    protected bool m_stayTemporally = false;

    protected GameObject m_shadow;
    
    /// <summary>
    /// Vertex count of both vision LineRenderers and the bound that SetLinePosition and
    /// RenderPortion check. It stays 0 until InitVision runs, so earlier render calls write no
    /// vertices.
    /// </summary>
    int m_sizeTotalPoints;
    float m_angleViewRadians;

    bool m_runConsumActions = false;
    bool m_cancelAllActions = false;

    #endregion //variables

    #region getset
    /// <summary>
    /// Returns the stored array itself, so changes to its elements reach later searches.
    /// </summary>
    public int[] CollisionTypes
    {
        get
        {
            return m_collisionTypes;
        }
        
    }

    public GameObject Character
    {
        get
        {
            return m_character;
        }
        set
        {
            m_character = value;
        }
    }    

    public Vector3 Position
    {
        get
        {
            return m_position;
        }
        set
        {
            m_position = value;
        }
    }    

    public Vector3 Size
    {
        get
        {
            return m_size;
        }
        set
        {
            m_size = value;
        }
    }  

    public bool EnableVision
    {
        get
        {
            return m_enableVision;
        }
        set
        {
            m_enableVision = value;
        }
    }

    /// <summary>
    /// The sign is flipped because Unity's Y rotation turns the other way from the Atan2(z, x)
    /// angles kept in Yaw. YawAdditional is added after the flip.
    /// </summary>
    public float Yaw
    {
        get
        {
            return m_yaw;
        }

        set
        {
            m_yaw = value;
            // A kinematic Rigidbody is turned with MoveRotation so physics interpolation follows
            // it. Without a Rigidbody, or with a non-kinematic one, the transform's euler angles
            // are written directly.
            if (m_character.GetComponent<Rigidbody>() != null && m_character.GetComponent<Rigidbody>().isKinematic)
            {
                Quaternion rot = Quaternion.Euler(new Vector3(0, -m_yaw + m_yawAdditional, 0)); 
                m_character.GetComponent<Rigidbody>().MoveRotation(rot);
            }
            else
            {
                m_character.transform.eulerAngles = new Vector3(0, -m_yaw + m_yawAdditional, 0);
            }
        }
    }

    public float YawAdditional
    {
        get
        {
            return m_yawAdditional;
        }

        set
        {
            m_yawAdditional = value;
        }
    }

    public string Id
    {
        get
        {
            return m_id;
        }
        set
        { 
            m_id = value;   
        }
    }

    public string Type
    {
        get
        {
            return m_type;
        }
        set
        {
            m_type = value;
        }
    }

    public int Life
    {
        get
        {
            return m_life;
        }
        set
        { 
            m_life = value;   
        }
    }

    /// <summary>
    /// The getter applies the modifier and the setter stores the raw value: setting 10 with
    /// FactorSpeedModifier 0.5 reads back as 5.
    /// </summary>
    public float Speed
    {
        get
        {
            return m_speedX * m_factorSpeedModifier;
        }
        set
        {
            m_speedX = value;
        }
    }

    
    public GameObject Model
    {
        get
        {
            return m_model;
        }
    }

    public Vector3 Direction
    {
        get
        {
            return m_direction;
        }

        set
        {
            m_direction = value;
        }
    }

    public float AngleView
    {
        get
        {
            return m_angleView;
        }

        // A positive angle makes the actor alignable, but zero or a negative value leaves
        // m_isAlignable as it was.
        set
        {
            m_angleView = value;
            if (m_angleView > 0)
            {
                m_isAlignable = true;
            }
        }
    }

    public float ViewDistance
    {
        get
        {
            return m_viewDistance;
        }

        set
        {
            m_viewDistance = value;
            if(m_viewDistance > 0)
            {
                m_isAlignable = true;
            }
        }
    }

    public float DetectionDistance
    {
        get
        {
            return m_detectionDistance;
        }

        set
        {
            m_detectionDistance = value;            
        }
    }

    public bool IsAligned
    {
        get
        {
            return m_isAligned;
        }
        set
        {
            m_isAligned = value;
        }
    }

    public float DirectionLeft
    {
        get
        {
            return m_directionLeft;
        }
        set
        {
            m_directionLeft = value;
        }
    }

    public bool IsAlignable
    {
        get
        {
            return m_isAlignable;
        }

        set
        {
            m_isAlignable = value;
        }
    }


    public bool ApplyGravity
    {
        get
        {
            return m_applyGravity;
        }
        set
        {
            m_applyGravity = value;
        }
    }

    public bool CheckCollisionView
    {
        get
        {
            return m_checkCollisionView;
        }

        set
        {
            m_checkCollisionView = value;
        }
    }

    public bool IsTiles
    {
        get
        {
            return m_isTiles;
        }

        set
        {
            m_isTiles = value;
        }
    }

    public bool IsAlerted
    {
        get
        {
            return m_isAlerted;
        }

        set
        {
            m_isAlerted = value;
        }
    }

    public List<Vector3> WaypointsRecorded
    {
        get
        {
            return m_waypointsRecorded;
        }
    }

    public bool ApplyShortcuts
    {
        get
        {
            return m_applyShortcuts;
        }
        set
        {
            m_applyShortcuts = value;
        }
    }

    /// <summary>
    /// Read-only here. Change it through ChangeSuperState, which also resets the per-state
    /// counters.
    /// </summary>
    public int SuperState
    {
        get
        {
            return m_superState;
        }
    }

    public bool IsSpeedModifier
    {
        get
        {
            return m_isSpeedModifier;
        }

        set
        {
            m_isSpeedModifier = value;
        }
    }

    public float FactorSpeedModifier
    {
        get
        {
            return m_factorSpeedModifier;
        }
        set
        {
            m_factorSpeedModifier = value;
        }
    }

    public bool IsBurning
    {
        get
        {
            return m_isBurning;
        }
        set
        {
            m_isBurning = value;
        }
    }

    public bool CollidesWithEnvironment
    {
        get
        {
            return m_collidesWithEnvironment;
        }

        set
        {
            m_collidesWithEnvironment = value;
        }
    }

    public bool RecalculatePathfinding
    {
        get
        {
            return m_recalculatePathfinding;
        }

        set
        {
            m_recalculatePathfinding = value;
        }
    }

    public int CompleteActions
    {
        get
        {
            return m_completeActions;
        }

        set
        {
            m_completeActions = value;
        }
    }

    public bool EnableSideToSide
    {
        get
        {
            return m_enableSideToSide;
        }
    }


    #endregion

    /// <summary>
    /// The object and its Character share one GameObject, both renamed to _id. Position and size
    /// are copied into separate vectors, and the actor ends in SUPER_STATE_STOP, so no actions run
    /// until InitActions switches to SUPER_STATE_ACTIONS.
    /// </summary>
    public virtual void Init(string _id, Vector3 _pos, Vector3 _size, float _speed, string _type, string _states, string _data)
    {
        Character = this.gameObject.gameObject;        
        Character.name = _id;
        gameObject.name = _id;

        m_id = _id;
        m_type = _type;
        // Must run before InitActions, because the number of states set here sizes m_actions and
        // m_currentTimeAcum.
        InitStates(_states);
        m_life = 100;
        m_speedX = _speed;
        m_position = new Vector3(_pos.x, _pos.y, _pos.z);
        m_positionOrigin = new Vector3(_pos.x, _pos.y, _pos.z);
        m_lastPosition = new Vector3(_pos.x, _pos.y, _pos.z);  
        m_size = new Vector3(_size.x, _size.y, _size.z);
       
        //ADJUST ONLY X,Z
        Global.SetPosition(Character.transform, m_position);
        
        m_initialPosition = new Vector3(m_position.x, m_position.y, m_position.z);

        m_direction = Vector3.zero;
        m_yaw = 0.0f;
        m_yawAdditional = 0.0f;        
        
        // The "Model" child is where ChangeAnimation looks for an Animator or Animation. The
        // "ShadowCharacter" child is what DestroyShadow removes.
        m_isDoor = _type == "DOOR";
        
        Transform transModel = Character.transform.Find("Model");
        if (transModel != null)
        {
            m_model = transModel.gameObject;            
        }

        Transform transShadow = Character.transform.Find("ShadowCharacter");
        if (transShadow != null)
        {
            m_shadow = transShadow.gameObject;
        }
        
        // Any id containing "WOLF" switches the vision code to denser rays, fainter red and more
        // polygon steps.
        if(m_id.IndexOf("WOLF") != -1)
        {
            m_isWolf = true;
        }    
           
        ChangeSuperState(SUPER_STATE_STOP);
    }

    public void BackUpLastPosition()
    {
        m_lastPosition.x = Character.transform.position.x;
        m_lastPosition.y = Character.transform.position.y;
        m_lastPosition.z = Character.transform.position.z;
    }

    public void RecoverLastPosition()
    {
        Character.transform.position = new Vector3(m_lastPosition.x, m_lastPosition.y, m_lastPosition.z);
    }

    /// <summary>
    /// Copies element by element, so later changes to the caller's array do not reach the
    /// pathfinding. A null argument fails at its Length.
    /// </summary>
    public void InitCollisionTypes(int[] _collisionTypes)
    {
        m_collisionTypes = new int[_collisionTypes.Length];

        for (int i = 0; i < m_collisionTypes.Length; i++)
        {
            m_collisionTypes[i] = _collisionTypes[i];
        }
    }

    public virtual void InitActions(XmlNodeList _actions)
    {
        InitActions(_actions, -1.0f);
    }
    /// <summary>
    /// Each XML node becomes an ActionGame. A TYPE_REFERENCE node is not stored. It names a state,
    /// by a name that must be in m_states, and the nodes that follow are appended to that state's
    /// list. Nodes before the first reference go to state 0. For DOOR and CHEST every action is
    /// marked Consume, so it runs once and is then removed.
    /// </summary>
    public void InitActions(XmlNodeList _actions, float _yFixed)
    {
        m_actions = new List<ActionGame>[m_states.Count];
        m_currentTimeAcum = new int[m_states.Count];        

        for (int i = 0; i < m_states.Count; i++)
        {
            m_actions[i] = new List<ActionGame>();
            m_currentTimeAcum[i] = 0;            
        }        

        string statestring = string.Empty;
        int index = 0;

        foreach (XmlNode node in _actions)
        {
            ActionGame action = new ActionGame(this, null);
            action.Init(this, node, _yFixed);

            if (action.Type == ActionGame.TYPE_REFERENCE)
            {
                statestring = action.Data;
                index = m_states.IndexOf(statestring);
            }
            else
            {
                m_actions[index].Add(action);
            }

            if(m_type == "DOOR" || m_type == "CHEST")
            {
                action.Consume = true;
            }   
        }

        // Re-entering the current state loads its new list and resets its clock before the
        // timeline starts.
        ChangeState(m_state);
        ChangeSuperState(SUPER_STATE_ACTIONS);
    }

    /// <summary>
    /// m_currentListActions is one of these lists, so it is emptied too.
    /// </summary>
    public void ClearActions()
    {
        
        for (int i = 0; i < m_actions.Length; i++)
        {
            m_actions[i].Clear();
        }        
    }

    /// <summary>
    /// Scales every action's MyTime in every state, truncating to int: 0.5 turns 1500 ms into 750,
    /// but turns 1 ms into 0, which RunActions then treats as an instant action. Only the active
    /// state's total is recomputed here.
    /// </summary>
    public void SpeedUpActions(float _percentage)
    {
        
        for (int i = 0; i < m_actions.Length; i++)
        {
            List<ActionGame> tempListActions = m_actions[i];

            for (int j = 0; j < tempListActions.Count; j++)
            {
                ActionGame action = tempListActions[j];
                action.MyTime = (int)(_percentage * action.MyTime);
            }
        }

        List<ActionGame> tempListActionsPP = m_actions[m_state];
        m_totalTimeAcum = 0;
        for (int i = 0; i < tempListActionsPP.Count; i++)
        {
            ActionGame action = tempListActionsPP[i];
            m_totalTimeAcum += action.MyTime;
        }
    }

    /// <summary>
    /// Tears down actions, vision drawings and markers, raises ObjectDestroyed (when anything
    /// listens: the camera is an Actor that nothing subscribes to), then destroys the object;
    /// listeners run before destruction.
    /// </summary>
    public virtual void Destroy()
    {
        DestroyShadow();

        // Each action gets its own Destroy before its list is emptied.
        if (m_actions != null)
        {
            for (int i = 0; i < m_actions.Length; i++)
            {
                List<ActionGame> tempListActions = m_actions[i];

                for (int j = 0; j < tempListActions.Count; j++)
                {
                    ActionGame action = tempListActions[j];
                    action.Destroy();
                }
                tempListActions.Clear();
                tempListActions = null;
            }
        }

        DestroyCircle();
        DestroyReduceVision();
        DestroyCompleteVision();

        if (m_shadowCracker != null)
        {
            UnityEngine.Object.DestroyObject(m_shadowCracker);
            m_shadowCracker = null;
        }
        if (m_shadowBomb != null)
        {
            UnityEngine.Object.DestroyObject(m_shadowBomb);
            m_shadowBomb = null;
        }        

        m_shadowReferenceItem = null;

        // Listeners get Character while it still exists, because DestroyObject is called after
        // them.
        if (ObjectDestroyed != null)
            ObjectDestroyed(Character);

        UnityEngine.Object.DestroyObject(Character);

    }

    public void SetScale(float x, float y, float z)
    {
        Character.transform.localScale = new Vector3(x, y, z);
    } 
    
    /// <summary>
    /// Raised once, from Destroy, with the Character object.
    /// </summary>
    public event DestroyFromListEventHandler ObjectDestroyed;

    #region VISION_DRAW
    /// <summary>
    /// Removes the two polygon planes that UpdateVisionReduced creates, so a later call to it
    /// builds fresh ones.
    /// </summary>
    public void DestroyReduceVision()
    {
        if (m_planeAreaVisionDetection != null)
        {
            UnityEngine.Object.DestroyObject(m_planeAreaVisionDetection);
            m_planeAreaVisionDetection = null;
        }

        if (m_planeAreaVisionAttack != null)
        {
            UnityEngine.Object.DestroyObject(m_planeAreaVisionAttack);
            m_planeAreaVisionAttack = null;
        }
    }
    /// <summary>
    /// Destroys the LineRenderer components and nulls both fields. The next UpdateVisionComplete
    /// rebuilds them, and in doing so adds a new child object for the red fan.
    /// </summary>
    public void DestroyCompleteVision()
    {
        if (m_lineRenderer != null)
        {
            UnityEngine.Object.DestroyObject(m_lineRenderer);
        }
        if (m_lineRendererOverlap != null)
        {
            UnityEngine.Object.DestroyObject(m_lineRendererOverlap);
        }

        m_lineRenderer = null;
        m_lineRendererOverlap = null;
    }

    /// <summary>
    /// Builds the two vision fans once, the first time it runs with the player alive. Both fans
    /// share m_thetaScale, m_angleViewRadians and m_sizeTotalPoints, which RenderPortionPlus
    /// depends on.
    /// </summary>
    private void InitVision()
    {
        // With the player dead nothing is built, and UpdateVisionComplete's null checks then skip
        // drawing.
        if (WorldEngine.Instance.MyGameBoard.MyPlayer.Life <= 0)
        {
            return;
        }
        if (m_lineRenderer == null)
        {
            // Example with m_angleView 35: the step is about 0.00778 rad, m_angleViewRadians is
            // about 0.611, there are (int)(0.611 / 0.00778) = 78 steps per half cone, times 4
            // gives 312 vertices, and the width is 0.00778 * 150 ≈ 1.17 before FactorScale.
            m_thetaScale = m_angleView / 4500f;
            if (m_isWolf)
            {
                m_thetaScale = m_angleView / 14500f;
            }
            //Size of view
            m_angleViewRadians = m_angleView * Mathf.PI / 180f;
            // Two vertices per ray across both halves of the cone give the factor 4. The render
            // loop makes about 158 rays, and its guard stops writing once 156 of them fill the 312
            // slots.
            m_sizeTotalPoints = (int)(m_angleViewRadians / m_thetaScale);
            m_sizeTotalPoints *= 4;
            float width = m_thetaScale * 150f;

            //VISION
            m_lineRenderer = Character.AddComponent<LineRenderer>();
            m_lineRenderer.material = WorldEngine.Instance.MaterialWhite;
            Color colorVision = new Color(1, 1, 1, 0.2f);
            // Only the alpha of the white fan changes with GameLevelManager's theme.
            switch (GameLevelManager.Instance.Theme)
            {
                case 0:
                    colorVision = new Color(1, 1, 1, 0.2f);
                break;
                case 3:
                    colorVision = new Color(1, 1, 1, 0.15f);
                    break;
                default:
                    colorVision = new Color(1, 1, 1, 0.08f);
                    break;
            }
            m_lineRenderer.SetColors(colorVision, colorVision);
            m_lineRenderer.SetWidth(width * GameLevelManager.Instance.FactorScale, width * GameLevelManager.Instance.FactorScale);
            m_lineRenderer.SetVertexCount(m_sizeTotalPoints);

            //RED VISION OVERLAP
            GameObject redLine = NGUITools.AddChild(Character, WorldEngine.Instance.objectNothing);
            // The red fan sits on a child object because a GameObject can hold only one renderer
            // component, and Character already holds the white fan.
            m_lineRendererOverlap = redLine.AddComponent<LineRenderer>();            
            m_lineRendererOverlap.material = WorldEngine.Instance.MaterialRed;
            Color colorOverlap;
            if(m_isWolf)
            {
                colorOverlap = new Color(1, 0, 0, 0.014f);
            }
            else
            {
                colorOverlap = new Color(1, 0, 0, 0.055f);
            }
            m_lineRendererOverlap.SetColors(colorOverlap, colorOverlap);
            m_lineRendererOverlap.SetWidth(width * GameLevelManager.Instance.FactorScale, width * GameLevelManager.Instance.FactorScale);
            m_lineRendererOverlap.SetVertexCount(m_sizeTotalPoints);
        }
        
    }
    /// <summary>
    /// Builds a single four-vertex renderer with a yellow-to-red gradient directly on this
    /// GameObject, creating a new additive material when it does.
    /// </summary>
    private void InitVisionOld()
    {
        if (m_lineRenderer == null)
        {
            m_lineRenderer = this.gameObject.AddComponent<LineRenderer>();
            m_lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
            m_lineRenderer.SetColors(m_colorStart, m_colorEnd);
            m_lineRenderer.SetWidth(10 * GameLevelManager.Instance.FactorScale, 10 * GameLevelManager.Instance.FactorScale);
            m_lineRenderer.SetVertexCount(4);
        }

    }

    /// <summary>
    /// Draws each ray as its own segment: for every angle step it writes the actor's position and
    /// then the ray's end, both at height _yPos. The sweep starts at Yaw + _angleView degrees and
    /// turns by m_thetaScale per ray over 2 * m_angleViewRadians. Its width therefore comes from
    /// the field set in InitVision, not from the parameter.
    /// </summary>
    public void RenderPortion(LineRenderer _line, int _yPos, float _viewDistance, float _angleView, int _layerMask)
    {                
        int iteratorPoint = 0;
        
        //ANGLE
        float angle = (Yaw + _angleView) * Mathf.Deg2Rad;
        // Until InitVision has run, m_thetaScale keeps its 0.01 default and m_sizeTotalPoints is
        // 0, so this loop iterates without writing any vertex.
        for (float i = 0; i < (m_angleViewRadians * 2f); i += m_thetaScale)
        {
            angle = angle - m_thetaScale;
            float x = _viewDistance * Mathf.Cos(angle);
            float y = _viewDistance * Mathf.Sin(angle);

            Vector3 posfinal = new Vector3(x, _yPos, y);

            if (iteratorPoint < (m_sizeTotalPoints - 1))
            {
                Vector3 start = Global.ClonePoint(Character.transform.position);
                start.y = _yPos;
                _line.SetPosition(iteratorPoint, start);

                Vector3 end = posfinal + Character.transform.position;
                end.y = _yPos;
                if (m_enableCollisionVision)
                {
                    // A zero result from Global.GetCollisionPoint means no hit, and the ray keeps
                    // its full length.
                    Vector3 temp = Global.GetCollisionPoint(end, Character.transform.position, new int[]{_layerMask});
                    if (!temp.Equals(Vector3.zero))
                    {
                        end = temp;
                    }
                }
                end.y = _yPos;
                _line.SetPosition(iteratorPoint + 1, end);

                iteratorPoint += 2;
            }
        }
        
    }

    /// <summary>
    /// Like RenderPortion, but each ray segment starts _viewInit units out instead of at the actor,
    /// so the rays fill a band between two radii. With _viewInit 0 it becomes a full fan.
    /// </summary>
    public void RenderPortionPlus(LineRenderer _line, float _yPos, float _viewDistance, float _angleView, float _viewInit, int _layerMask)
    {
        int iteratorPoint = 0;
       
        float angle = (Yaw + _angleView) * Mathf.Deg2Rad;
        for (float i = 0; i < (m_angleViewRadians * 2f); i += m_thetaScale)
        {
            angle = angle - m_thetaScale;
            float x = _viewDistance * Mathf.Cos(angle);
            float y = _viewDistance * Mathf.Sin(angle);

            // Inner and outer ends of each ray share the same angle, so every segment lies on a
            // radius.
            float xIni = _viewInit * Mathf.Cos(angle);
            float yIni = _viewInit * Mathf.Sin(angle);


            Vector3 posfinal = new Vector3(x, _yPos, y);
            Vector3 posInit = new Vector3(xIni, _yPos, yIni);

            if (iteratorPoint < (m_sizeTotalPoints - 1))
            {
              
                Vector3 startInit = Global.ClonePoint(Character.transform.position + posInit);
                //NORMAL BEHAVIOUR
                if (m_enableCollisionVision)
                {
                    // If a wall stands between the actor and the inner end, both vertices collapse
                    // onto that inner point, and the ray draws as a zero-length segment hidden
                    // behind the wall.
                    Vector3 hitStart = Global.GetCollisionPoint(startInit, Character.transform.position, new int[]{_layerMask});
                    if (!hitStart.Equals(Vector3.zero))
                    {

                        SetLinePosition(_line, iteratorPoint, startInit);
                        SetLinePosition(_line, iteratorPoint + 1, startInit);
                    }
                    else
                    {
                        startInit.y = _yPos;

                        SetLinePosition(_line, iteratorPoint, startInit);

                        Vector3 end = posfinal + Character.transform.position;
                        end.y = _yPos;                        
                        Vector3 hitEnd = Global.GetCollisionPoint(end, Character.transform.position, new int[]{_layerMask});
                        if (!hitEnd.Equals(Vector3.zero))
                        {
                            end = hitEnd;
                        }
                        end.y = _yPos;
                        SetLinePosition(_line, iteratorPoint + 1, end);
                    }
                }
                else   //ALL VIEW WITHOUT COLLISIONS
                {
                    startInit.y = _yPos;

                    SetLinePosition(_line, iteratorPoint, startInit);

                    Vector3 end = posfinal + Character.transform.position;
                    end.y = _yPos;
                    SetLinePosition(_line, iteratorPoint + 1, end);
                }
                iteratorPoint += 2;
            }
        }
    }

    /// <summary>
    /// Writes out-of-range indices nowhere, which keeps a ray count larger than the vertex count
    /// from throwing.
    /// </summary>
    public void SetLinePosition(LineRenderer _line, int _index, Vector3 _position)
    {        
        if (_index >= 0 && _index < m_sizeTotalPoints)
        {
            _line.SetPosition(_index, _position);
        }
    }


    /// <summary>
    /// Builds the fans if needed and then redraws both around the current Yaw. The red fan always
    /// uses m_detectionDistance as its outer radius, while _viewDistance only sets the white fan.
    /// </summary>
    public void UpdateVisionComplete(float _viewDistance, float _angleView, int _layerMask)
    {
        InitVision();

        if(m_lineRendererOverlap != null)
        {
            // 0 * FactorScale is always 0, so both fans are drawn at ground height.
            RenderPortionPlus(m_lineRendererOverlap, 0 * GameLevelManager.Instance.FactorScale, m_detectionDistance, _angleView, 0, _layerMask);            
        }

        if(m_lineRenderer != null)
        {
            RenderPortionPlus(m_lineRenderer, 0 * GameLevelManager.Instance.FactorScale, _viewDistance, _angleView, m_detectionDistance, _layerMask);   
        }
    }
    #endregion


    #region States

    //OVERRIDED METHODS
    public override void ChangeState(int newState)
    {
        // Unlike the string overload, this one reloads and resets the action list even when the
        // state does not change.
        base.ChangeState(newState);
        ChangeActions();
    }

    public override void ChangeState(string _newState)
    {
        // Entering the state already active is ignored, so its timeline is not restarted.
        if (StateName != _newState)
        {
            base.ChangeState(_newState);
            ChangeActions();
        }
    }
    #endregion


    #region SuperStates

    /// <summary>
    /// Every super-state change restarts the iterator and timer and clears alignment, so the first
    /// movement in the new super state aligns again.
    /// </summary>
    public virtual void ChangeSuperState(int _newSuperState)
    {
        m_superLastState = m_superState;
        m_superState = _newSuperState;
        m_superIterator = 0;
        m_superTimeAcum = 0.0f;
        m_isAligned = false;
        m_directionLeft = -1.0f;
    }

    #endregion

    #region CurrentActions   
    
    /// <summary>
    /// Points m_currentListActions at the new state's list, zeroes that state's clock and sums its
    /// durations. Actions of 1000, 0 and 2500 ms give a 3500 ms loop. Each action is then reset.
    /// </summary>
    private void ChangeActions()
    {
        if (m_actions != null)
        {
            // DestroyByFall calls ChangeState(-1). That lands here and returns, leaving the
            // previous list and clocks untouched.
            if (m_state < 0 || m_state >= m_actions.Length)
            {
                return;
            }
            m_currentListActions = m_actions[m_state];

            m_currentTimeAcumInstance = 0;            
            m_currentTimeAcum[m_state] = 0;

            m_totalTimeAcum = 0;
            for (int i = 0; i < m_currentListActions.Count; i++)
            {
                ActionGame action = m_currentListActions[i];
                m_totalTimeAcum += action.MyTime;
            }
            
            ResetActions();
        }

    }

    private void ResetActions()
    {
        for (int i = 0; i < m_currentListActions.Count; i++)
        {
            ActionGame action = m_currentListActions[i];
            action.Reset();
        }
    }

    /// <summary>
    /// Called when a timeline loop completes. Enemies reset every action here, since RunActions
    /// does not reset them as it moves on. Actions marked Consume are removed so they never run
    /// again in this state.
    /// </summary>
    private void ConsumeActions()
    {
        for (int i = 0; i < m_currentListActions.Count; i++)
        {
            ActionGame action = m_currentListActions[i];            
                        
            if (this.Character.tag == "ENEMY")
            {
                action.Reset();
            }
           
            if (action.Consume)
            {
                // After a removal the next action slides into slot i, so i is stepped back to
                // avoid skipping it.
                if (m_currentListActions.Remove(action))
                {                    
                    i--;
                    Debug.Log("Actor::RemoveActions::STATE(" + m_state + "),TYPE(" + action.GetActionName(action.Type) + "),TIME(" + action.MyTime + ") CONSUMED");                    
                }
            }
        }
    }

    //UPDATE THE TIME INSTANCE
    public void UpdateTime()
    {
        // Milliseconds truncated from the frame time: a 0.0166 s frame adds 16.
        int elapsed = (int)(Time.deltaTime * 1000);
        //ADD THE TIME
        m_currentTimeAcum[m_state] += elapsed;

        if (m_totalTimeAcum > 0)
        {
            // Complete when this frame's time carries the instance time to or past the loop end.
            // With a total of 3500, an instance time of 3490 and 16 elapsed, the loop completes
            // and the instance time wraps to 3506 % 3500 = 6.
            bool isComplete = m_currentTimeAcumInstance + elapsed >= m_totalTimeAcum;

            if(isComplete)
            {
                if (m_currentAction != null && m_currentAction.isPositionAction())
                {
                    Vector3 posfinal = m_currentAction.getFinalPosition(this);
                    m_lastPos = new Vector3(posfinal.x, posfinal.y, posfinal.z);
                    m_thereIsLastPos = true;
                }

                m_completeActions++;
                ConsumeActions();
            }
            else if(!m_thereIsLastPos && !m_lastPosInited)
            {
                // Before any loop completes, the first frame seeds m_lastPos with the position
                // from Init, so the first action starts from there.
                m_lastPosInited = true;
                m_thereIsLastPos = true;
                m_lastPos = new Vector3(m_initialPosition.x, m_initialPosition.y, m_initialPosition.z);
            }
         
            // The accumulated clock keeps growing across loops, and the modulo folds it back into
            // one loop.
            m_currentTimeAcumInstance = m_currentTimeAcum[m_state] % m_totalTimeAcum;
        }
        else
        {
            m_currentTimeAcumInstance = 0;
        }
    }

    #endregion //ACTIONS

    #region Recover
    /// <summary>
    /// Reads the Rigidbody's position, so the actor needs a Rigidbody when it leaves the timeline.
    /// </summary>
    public void BackUpRecoverPosition()
    {
        m_positionRecover = new Vector3(Character.GetComponent<Rigidbody>().position.x, Character.GetComponent<Rigidbody>().position.y, Character.GetComponent<Rigidbody>().position.z);        
    }

    #endregion //RECOVER

    #region GoTarget
    /// <summary>
    /// Clears any path and object target and then switches super state. A target of Vector3.zero
    /// with no object target makes the next GoTarget call GoalCancel.
    /// </summary>
    public virtual void SetTarget(Vector3 _target, int _superState)
    {
        m_waypoints = null;
        m_objectTarget = null;
        m_isAligned = false;
        m_directionLeft = -1.0f;

        // The recover point is stored only when leaving the timeline, so chained targets keep the
        // first patrol position to come back to.
        if (m_superState == SUPER_STATE_ACTIONS)
        {
            BackUpRecoverPosition();
        }

        m_positionTarget = new Vector3(_target.x, _target.y, _target.z);
        ChangeSuperState(_superState);
    }

    /// <summary>
    /// Leaving m_positionTarget at zero makes GoTarget follow the object's current position on
    /// every call.
    /// </summary>
    public void SetTarget(GameObject _target, int _superState)
    {
        m_waypoints = null;
        m_isAligned = false;
        m_directionLeft = -1.0f;

        if (m_superState == SUPER_STATE_ACTIONS)
        {
            BackUpRecoverPosition();
        }

        // Zeroing it is what tells GoTarget to read m_objectTarget instead.
        m_positionTarget = Vector3.zero;
        m_objectTarget = _target;        

        ChangeSuperState(_superState);
    }

    /// <summary>
    /// Decides what happens after a walk ends, depending on the super state that walk ran in. From
    /// the default branch a recovering actor walks back to the recover point. When GoalReached
    /// calls this again in SUPER_STATE_RECOVER, the actor resumes its timeline.
    /// </summary>
    public virtual void RecoverActions()
    {
        // With m_badShortCut set, an unreachable recover point stops the actor for good instead of
        // starting a walk back.
        if(m_badShortCut)
        { 
            if(!ReachableTarget(m_positionRecover))
            {
                ChangeAnimation(0, true);
                ChangeSuperState(SUPER_STATE_STOP);                
                return;
            }
        }

        m_waypoints = null;

        switch(m_superState)
        {
            case SUPER_STATE_RECOVER:
                // The threshold is one Speed unit in XZ, not scaled by frame time, so a Speed of 5
                // counts anything within 5 units as back in place.
                if (Global.DistanceXZ(Character.transform.position, m_positionRecover) < Speed)
                {
                    m_positionRecover = Vector3.zero;
                    ChangeSuperState(SUPER_STATE_ACTIONS);
                }
                else
                {
                    if (m_positionRecover != Vector3.zero)
                    {
                        m_positionTarget = new Vector3(m_positionRecover.x, m_positionRecover.y, m_positionRecover.z);
                    }
                    else
                    {
                        ChangeSuperState(SUPER_STATE_ACTIONS);
                    }
                }
                break;
            // Sets both clocks to the end of the go action's window, so the timeline continues
            // after that action. m_lastPos is set to where the walk ended, and the next action
            // moves from there.
            case SUPER_STATE_REPATROL:
                m_currentTimeAcum[m_state] = m_timeTargetRepatrol;
                m_currentTimeAcumInstance = m_timeTargetRepatrol;
                m_lastPos = new Vector3(Character.transform.position.x, Character.transform.position.y, Character.transform.position.z);

                ChangeSuperState(SUPER_STATE_ACTIONS);
                break;
            // Returns to the super state InitTransport saved before the transport began.
            case SUPER_STATE_TRANSPORT:
                ChangeSuperState(m_superRecoverState);
                break;
            // Covers GO, NO_REACHEABLE_TARGET and any other state. With no recover point, the
            // target becomes the current position, so the next GoTarget arrives at once and the
            // RECOVER branch above puts the actor back in SUPER_STATE_ACTIONS.
            default:
                m_objectTarget = null;
                if (m_positionRecover != Vector3.zero)
                {
                    m_positionTarget = new Vector3(m_positionRecover.x, m_positionRecover.y, m_positionRecover.z);
                }
                else
                {
                    m_positionTarget = Global.ClonePoint(Character.transform.position);
                }
                ChangeSuperState(SUPER_STATE_RECOVER);
                break;
        }
    }

    public virtual void GoalReached()
    {        
        RecoverActions();
    }

    public virtual void GoalCancel()
    {
        RecoverActions();
    }


    /// <summary>
    /// True at once for actors that ignore the environment, or when the straight line to the goal
    /// is free. Otherwise it asks A* for a path and reports whether any waypoints came back.
    /// </summary>
    public bool ReachableTarget(Vector3 _posGoal)
    {
        if (m_collidesWithEnvironment == false)
        {
            return true;
        }

        // Grid cell indices are positions divided by the scaled cell width and truncated towards
        // zero. With a cell width of 10 and scale 1, x = 25 gives cell 2 and x = -5 gives cell 0.
        int i1 = (int)((_posGoal.x) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
        int j1 = (int)((_posGoal.y) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
        int k1 = (int)((_posGoal.z) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));

        int i2 = (int)((Character.transform.position.x) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
        int j2 = (int)((Character.transform.position.y) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
        int k2 = (int)((Character.transform.position.z) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));

        if (!CheckFreePath(_posGoal))
        {
            List<Vector3> waypoints = new List<Vector3>();

            // SearchAStar takes cells in x, z, y order, current cell first and goal cell second.
            PathFindingMatrix.Instance.SearchAStar(i2, k2, j2, i1, k1, j1,  waypoints, true, m_collisionTypes);
            
            if (waypoints == null)
            {
                return false;
            }
            else if (waypoints.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return true;
    }

    #endregion //GOTARGET

    #region Vision
    /// <summary>
    /// Draws the fans only for actors made alignable by a positive view angle or distance.
    /// </summary>
    public void DisplayVision(int _layerMask)
    {
        if (m_isAlignable)
        {
            UpdateVision(m_viewDistance, m_angleView, _layerMask);
        }
    }

    /// <summary>
    /// SuperLogic calls this overload every time it runs outside transport, so the fans use layer 0
    /// for clipping and the green ring is redrawn each call.
    /// </summary>
    public void DisplayVision()
    {
        if (m_isAlignable)
        {
            UpdateVision(m_viewDistance, m_angleView, 0);
            DrawCircle();
        }
    }

    /// <summary>
    /// Draws a ring of radius view distance in the local XY plane using fixed 0.1 rad steps, 63
    /// vertices, on a child since the character already has the vision's LineRenderer.
    /// </summary>
    public void DrawCircle()
    {
        float accuracy = 0.1f;
        // (int)(2π / 0.1) = 62, plus 1 gives the 63 vertices of the ring.
        int size = (int)((2.0 * Math.PI) / accuracy) + 1;

        Debug.Log("SIZE OF CIRCLE="+size);

        if (m_circleVisionLine == null)
        {
            m_circleVisionLine = NGUITools.AddChild(Character, WorldEngine.Instance.objectNothing).AddComponent<LineRenderer>();
            m_circleVisionLine.material = new Material(Shader.Find("Particles/Additive"));
            m_circleVisionLine.SetColors(Color.green, Color.green);
            m_circleVisionLine.SetWidth(0.2f, 0.2f);
            m_circleVisionLine.SetVertexCount(size);
        }        

        int iterator = 0;
        // i takes the 63 values 0, 0.1 … 6.2, filling slots 0 to 62. The ring stops about 0.083
        // rad short of closing.
        for (float i = 0; i < 2.0 * Math.PI; i += 0.1f)
        {            
            float x = m_viewDistance * Mathf.Cos(i);
            float y = m_viewDistance * Mathf.Sin(i);

            Vector3 temp = new Vector3(x, y, 0);
            m_circleVisionLine.SetPosition(iterator, temp);
            iterator++;
        }
    }
    #endregion

    #region MovementUpdate
    /// <summary>
    /// The four straight-line checks below lift both ends to a height of 1 * FactorScale, so the
    /// ray is horizontal whatever the actor's and target's heights are.
    /// </summary>
    public bool CheckFreePathLayer(Vector3 _targetPos, int _layerMask)
    {
        return Global.CheckFreePath(new Vector3(_targetPos.x, 1.0f * GameLevelManager.Instance.FactorScale, _targetPos.z), new Vector3(Character.transform.position.x, 1.0f * GameLevelManager.Instance.FactorScale, Character.transform.position.z), new int[]{_layerMask});
    }

    /// <summary>
    /// Same ray as CheckFreePathLayer, but returns Global.CheckFreePathContent's string for it
    /// instead of a bool.
    /// </summary>
    public string CheckFreePathContent(Vector3 _targetPos, int _layerMask)
    {
        return Global.CheckFreePathContent(new Vector3(_targetPos.x, 1.0f * GameLevelManager.Instance.FactorScale, _targetPos.z), new Vector3(Character.transform.position.x, 1.0f * GameLevelManager.Instance.FactorScale, Character.transform.position.z), new int[]{_layerMask});
    }

    /// <summary>
    /// Uses WorldEngine's switch layer mask, the same one the pathfinding search in GoTarget
    /// passes.
    /// </summary>
    public bool CheckFreePath(Vector3 _targetPos)
    {
        return Global.CheckFreePath(new Vector3(_targetPos.x, 1.0f * GameLevelManager.Instance.FactorScale, _targetPos.z),new Vector3(Character.transform.position.x, 1.0f * GameLevelManager.Instance.FactorScale, Character.transform.position.z), new int[]{WorldEngine.Instance.LayerMaskSwitchNumber});
    }

    public bool CheckFreePath(Vector3 _targetPos, int _layerMask)
    {
        return Global.CheckFreePath(new Vector3(_targetPos.x, 1.0f * GameLevelManager.Instance.FactorScale, _targetPos.z), new Vector3(Character.transform.position.x, 1.0f * GameLevelManager.Instance.FactorScale, Character.transform.position.z), new int[]{_layerMask});
    }

    /// <summary>
    /// Called by SuperLogic in GO, RECOVER and REPATROL. Each call picks the goal, ends the walk if
    /// it is close enough, decides between walking straight and following A* waypoints, and moves
    /// one step through Global.LogicAlineation.
    /// </summary>
    public void GoTarget()
    {
        Vector3 posFinal;
       
        posFinal = new Vector3();

        // A position target takes priority. Only when it is zero does the object target count, and
        // with neither the walk is cancelled.
        if (m_positionTarget.Equals(Vector3.zero))
        {
            if (m_objectTarget != null)
            {
                // Alignable actors pin the goal to a height of 1 * FactorScale and measure XZ
                // distance, so height differences never block arrival.
                if (!IsAlignable)
                {
                    posFinal = new Vector3(m_objectTarget.transform.position.x, m_objectTarget.transform.position.y, m_objectTarget.transform.position.z);
                }
                else
                {
                    posFinal = new Vector3(m_objectTarget.transform.position.x, 1.0f * GameLevelManager.Instance.FactorScale, m_objectTarget.transform.position.z);
                }
            }
            else
            {
                GoalCancel();
            }
        }
        else
        {
            if (!IsAlignable)
            {
                posFinal = new Vector3(m_positionTarget.x, m_positionTarget.y, m_positionTarget.z);
            }
            else
            {
                posFinal = new Vector3(m_positionTarget.x, 1.0f * GameLevelManager.Instance.FactorScale, m_positionTarget.z);
            }            
        }

        float distance = 99999;

        if (!IsAlignable)
        {
            distance = Vector3.Distance(posFinal, Character.transform.position);
        }
        else
        {
            distance = Global.DistanceXZ(posFinal, Character.transform.position);
        }
           

        
        // A used-up path becomes an empty list rather than null. No new search then runs, and the
        // actor walks straight at the goal.
        if (m_waypoints != null && m_currentWaypoint >= m_waypoints.Count)
        {
            m_waypoints = new List<Vector3>();            
        }

        // Arrival radius is four frames of travel: Speed 5 at 0.02 s per frame reaches the goal
        // within 0.4 units.
        if (distance <= (4.0f * Speed * Time.deltaTime))
        {
            GoalReached();
            return;
        }


        
        {
            bool collidesinwaypoints = false;
            // A search is considered only when no path is held and the actor collides with the
            // environment, or when a recalculation is forced.
            if ((m_waypoints == null && m_collidesWithEnvironment) || m_recalculatePathfinding)
            {
                int i1 = (int)((posFinal.x) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int j1 = (int)((posFinal.y) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int k1 = (int)((posFinal.z) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));

                int i2 = (int)((Character.transform.position.x) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int j2 = (int)((Character.transform.position.y) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int k2 = (int)((Character.transform.position.z) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));

              

                // Being on a different vertical grid level counts as blocked even when the
                // horizontal line is clear.
                collidesinwaypoints = (!CheckFreePath(posFinal) || j1 != j2);

                // With pathfinding checks off and no forced recalculation, no search is made. A
                // blocked line either stays blocked or, with the just-go flag, is treated as free.
                if (m_checkPositionWithPathfindingX == false && m_recalculatePathfinding == false)
                {
                    if (m_dontBotherIfthereIsAPathJustGo == true)
                    {
                        collidesinwaypoints = false;
                    }                    
                }
                else
                {                    
                    // Searches with the shortcut setting and the switch layer, then starts the new
                    // path from its first waypoint with alignment cleared.
                    if (collidesinwaypoints || m_recalculatePathfinding)
                    {
                        m_waypoints = new List<Vector3>();
                        
                        PathFindingMatrix.Instance.SearchAStar(i2, k2, j2, i1, k1, j1, m_waypoints, true, m_collisionTypes, m_applyShortcuts, WorldEngine.Instance.LayerMaskSwitchNumber);

                        m_currentWaypoint = 0;
                        m_isAligned = false;
                        m_directionLeft = -1.0f;
                        
                        //OPTIMIZE TEMPORALLY
                        m_recalculatePathfinding = false;                        

                        // While recovering, an empty search result is treated as a free line, so
                        // the actor walks straight to the recover point instead of cancelling.
                        if (m_superState == SUPER_STATE_RECOVER)
                        {
                            if (m_waypoints == null)
                            {
                                collidesinwaypoints = false;
                            }
                            else if (m_waypoints.Count == 0)
                            {
                                collidesinwaypoints = false;
                            }
                        }
                    }
                    else
                    {
                        // A free line drops any path. Because m_waypoints is null again, the line
                        // is tested anew on every call while the actor walks straight.
                        m_waypoints = null;
                    }
                }
            }

           
            // Debug.DrawLine marks each remaining waypoint with a vertical blue line, visible only
            // in the editor's Scene view.
            if (m_waypoints != null)
            {
                for (int i = m_currentWaypoint; i < m_waypoints.Count; i++)
                {
                    Vector3 value = m_waypoints[i];
                    Debug.DrawLine(new Vector3(value.x, 1.0f * GameLevelManager.Instance.FactorScale, value.z), new Vector3(value.x, 20.0f * GameLevelManager.Instance.FactorScale, value.z), Color.blue);
                }

                if (m_waypoints.Count > 0)
                {
                    // Waypoints are reached with the same four-frame radius as the goal. Passing
                    // the last one calls GoalReached.
                    float distance2 = Global.DistanceXZ(m_waypoints[m_currentWaypoint], Character.transform.position);

                    if (distance2 <= (4.0f * Speed * Time.deltaTime))
                    {
                        m_currentWaypoint++;
                        if (m_currentWaypoint < m_waypoints.Count)
                        {
                            posFinal = new Vector3(m_waypoints[m_currentWaypoint].x, m_waypoints[m_currentWaypoint].y, m_waypoints[m_currentWaypoint].z);
                        }
                        else
                        {
                            GoalReached();
                        }
                        m_isAligned = false;
                        m_directionLeft = -1.0f;
                    }
                    else
                    {
                        posFinal = new Vector3(m_waypoints[m_currentWaypoint].x, m_waypoints[m_currentWaypoint].y, m_waypoints[m_currentWaypoint].z);
                    }
                    
                    //ONLY TEST TO PERFORMANCE
                    //DOUBLE CHECK COLLIDES CHECKINGS
                    if (!CheckFreePath(posFinal))
                    {                        
                        // The segment to the point being steered at is blocked. The path is
                        // dropped and the actor does not move this frame, and with m_waypoints
                        // null the next call searches again.
                        if (m_waypoints != null)
                        {
                            m_waypoints.Clear();
                            m_waypoints = null;
                        }
                        m_currentWaypoint = 0;
                        return;
                    }
                }
            }
            // Global.LogicAlineation receives the point with y and z swapped.
            if (!collidesinwaypoints)
            {
                Global.LogicAlineation(this, new Vector3(posFinal.x, posFinal.z, posFinal.y), Speed, m_rotationSpeed * Time.deltaTime, true);
            }
            else if (m_waypoints != null)
            {
                // Blocked with a path: follow it. Blocked with an empty or missing path: cancel,
                // or with m_stopIfTargetNotReachable stand still.
                if (m_waypoints.Count > 0)
                {
                    Global.LogicAlineation(this, new Vector3(posFinal.x, posFinal.z, posFinal.y), Speed, m_rotationSpeed * Time.deltaTime, true);
                }
                else if (!m_stopIfTargetNotReachable)
                {
                    GoalCancel();
                }
            }
            else if (!m_stopIfTargetNotReachable)
            {
                GoalCancel();
            }
        }

    }//END ACTOR PATHFINDING

    #endregion //MOVEMENT



    #region ActionsUpdateAndConsume    
    /// <summary>
    /// Turns on the side-to-side glance in Alerted. m_timeAcumAlerted and m_iteratorAlerted below
    /// are its timer and tick count.
    /// </summary>
    protected bool m_enableSideToSide = false;    
    protected float m_timeAcumAlerted;
    protected int m_iteratorAlerted;

    /// <summary>
    /// Only alerted actors with side-to-side enabled react. Each call eases Yaw towards a point
    /// near _target and changes that point once per second.
    /// </summary>
    public void Alerted(Vector3 _target)
    {
        if (m_isAlerted)
        {
            if (m_enableSideToSide)
            {
                if (m_previousTargetAlerted != _target)
                {
                    m_previousTargetAlerted = new Vector3(_target.x, _target.y, _target.z);
                    m_timeAcumAlerted = 0.0f;
                    // A new target restarts the one-second timer and aims straight at it, as an
                    // Atan2(z, x) angle in degrees.
                    m_yawTarget = (float)(Math.Atan2((_target.z - Character.transform.position.z), (_target.x - Character.transform.position.x)) * Mathf.Rad2Deg);
                }

                m_timeAcumAlerted += Time.deltaTime;

                if (m_timeAcumAlerted > 1.0f)
                {
                    m_timeAcumAlerted = 0.0f;
                    float yawTargetInit = (float)(Math.Atan2((_target.z - Character.transform.position.z), (_target.x - Character.transform.position.x)) * Mathf.Rad2Deg);
                    // Random.Range(0, 100) returns 0 to 99, so values 51 to 99 (49 of 100) glance
                    // 30 degrees one way and the rest glance 30 degrees the other way.
                    m_yawTarget = yawTargetInit + (UnityEngine.Random.Range(0, 100) > 50 ? -30 : 30);
                    m_iteratorAlerted++;
                }

                // Turning starts only after the first one-second tick has counted, and these
                // methods never reset that count.
                if (m_iteratorAlerted > 0)
                {
                    // Moves a fifth of the remaining angle per call: from 0 towards 30 the yaw
                    // goes 6, 10.8, 14.6 and so on. The difference is not wrapped, so -170 to 170
                    // turns the long way.
                    Yaw += (m_yawTarget - Yaw) / 5.0f;
                }
            }
        }
    }


    //LOGIC GO TARGET KEEPING IN MIND PATH FINDING AND OPTIMIZATIONS
    public virtual void GoTarget(int _layerMask)
    {

        // Same steps as GoTarget(), but line checks and the A* search use _layerMask and always
        // allow shortcuts. The first call after a super-state change also snaps the rotation
        // towards the goal. Arrival at the final goal needs a tighter radius of 1.2 frames of
        // travel.
        Vector3 posFinal;

        posFinal = new Vector3();

        if (m_positionTarget.Equals(Vector3.zero))
        {
            if (m_objectTarget != null)
            {
                if (!IsAlignable)
                {
                    posFinal = new Vector3(m_objectTarget.transform.position.x, m_objectTarget.transform.position.y, m_objectTarget.transform.position.z);
                }
                else
                {
                    posFinal = new Vector3(m_objectTarget.transform.position.x, 1.0f * GameLevelManager.Instance.FactorScale, m_objectTarget.transform.position.z);
                }
            }
            else
            {
                GoalCancel();
            }
        }
        else
        {
            if (!IsAlignable)
            {
                posFinal = new Vector3(m_positionTarget.x, m_positionTarget.y, m_positionTarget.z);
            }
            else
            {
                posFinal = new Vector3(m_positionTarget.x, 1.0f * GameLevelManager.Instance.FactorScale, m_positionTarget.z);
            }
        }




        //OPTIMIZATION INIT
        if(m_superIterator == 1)
        {
            // SuperLogic raises m_superIterator to 1 before it dispatches, so this runs on the
            // first call after a super-state change.
            Global.SetRotation(this, posFinal);
        }

        //LOGIC DISTANCES
        float distance = 99999;

        if (!IsAlignable)
        {
            distance = Vector3.Distance(posFinal, Character.transform.position);
        }
        else
        {
            distance = Global.DistanceXZ(posFinal, Character.transform.position);
        }



        if (m_waypoints != null && m_currentWaypoint >= m_waypoints.Count)
        {
            m_waypoints = new List<Vector3>();
        }



        // With Speed 5 and a 0.02 s frame, the goal counts as reached within 0.12 units, tighter
        // than the 0.4 used for waypoints.
        if (Math.Abs(distance) <= (1.2 * Speed * Time.deltaTime))
        {
            GoalReached();
            return;
        }

        //OPTIMIZATION END

        {
            bool collidesinwaypoints = false;
            if ((m_waypoints == null && m_collidesWithEnvironment) || m_recalculatePathfinding)
            {
                int i1 = (int)((posFinal.x) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int j1 = (int)((posFinal.y) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int k1 = (int)((posFinal.z) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));

                int i2 = (int)((Character.transform.position.x) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int j2 = (int)((Character.transform.position.y) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));
                int k2 = (int)((Character.transform.position.z) / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale));

                collidesinwaypoints = (!CheckFreePath(posFinal, _layerMask) || j1 != j2);

                if (m_checkPositionWithPathfindingX == false && m_recalculatePathfinding == false)
                {
                    if (m_dontBotherIfthereIsAPathJustGo == true)
                    {
                        collidesinwaypoints = false;
                    }
                }
                else
                {
                    if (collidesinwaypoints || m_recalculatePathfinding == true)
                    {
                        m_waypoints = new List<Vector3>();

                        // Unlike GoTarget(), shortcuts are always passed as true here, whatever
                        // m_applyShortcuts says.
                        PathFindingMatrix.Instance.SearchAStar(i2, k2, j2, i1, k1, j1, m_waypoints, true, m_collisionTypes, true, _layerMask);

                        m_currentWaypoint = 0;
                        m_isAligned = false;
                        m_directionLeft = -1.0f;

                        //OPTIMIZE TEMPORALLY
                        m_recalculatePathfinding = false;

                        if (m_superState == SUPER_STATE_RECOVER)
                        {
                            if (m_waypoints == null)
                            {
                                collidesinwaypoints = false;
                            }
                            else if (m_waypoints.Count == 0)
                            {
                                collidesinwaypoints = false;
                            }
                        }
                    }
                    else
                    {
                        m_waypoints = null;
                    }
                }
            }


            if (m_waypoints != null)
            {
                for (int i = m_currentWaypoint; i < m_waypoints.Count; i++)
                {
                    Vector3 value = m_waypoints[i];
                    Debug.DrawLine(new Vector3(value.x, 1.0f * GameLevelManager.Instance.FactorScale, value.z), new Vector3(value.x, 20.0f * GameLevelManager.Instance.FactorScale, value.z), Color.blue);
                }

                if (m_waypoints.Count > 0)
                {
                    float distance2 = Global.DistanceXZ(m_waypoints[m_currentWaypoint], Character.transform.position);

                    if (Math.Abs(distance2) <= (4.0f * Speed * Time.deltaTime))
                    {
                        m_currentWaypoint++;
                        if (m_currentWaypoint < m_waypoints.Count)
                        {
                            posFinal = new Vector3(m_waypoints[m_currentWaypoint].x, m_waypoints[m_currentWaypoint].y, m_waypoints[m_currentWaypoint].z);
                        }
                        else
                        {
                            GoalReached();
                        }
                        m_isAligned = false;
                        m_directionLeft = -1.0f;
                    }
                    else
                    {
                        posFinal = new Vector3(m_waypoints[m_currentWaypoint].x, m_waypoints[m_currentWaypoint].y, m_waypoints[m_currentWaypoint].z);
                    }

                    //ONLY TEST TO PERFORMANCE
                    //DOUBLE CHECK COLLIDES CHECKINGS
                    if (!CheckFreePath(posFinal, _layerMask))
                    {
                        if (m_waypoints != null)
                        {
                            m_waypoints.Clear();
                            m_waypoints = null;
                        }
                        m_currentWaypoint = 0;
                        return;
                    }
                }
            }
            if (!collidesinwaypoints)
            {
                Global.LogicAlineation(this, new Vector3(posFinal.x, posFinal.z, posFinal.y), Speed, m_rotationSpeed * Time.deltaTime, true);
            }
            else if (m_waypoints != null)
            {
                if (m_waypoints.Count > 0)
                {
                    Global.LogicAlineation(this, new Vector3(posFinal.x, posFinal.z, posFinal.y), Speed, m_rotationSpeed * Time.deltaTime, true);
                }
                else if (!m_stopIfTargetNotReachable)
                {
                    GoalCancel();
                }
            }
            else if (!m_stopIfTargetNotReachable)
            {
                GoalCancel();
            }
        }
    }//END ACTOR PATHFINDING

    //RUN
    public virtual void RunActions()
    {
        // Plays the active state's timeline. Actions are laid end to end, and timeIterator holds
        // the start time of the action being checked.
        if (m_currentListActions != null)
        {
            // UpdateTime advances the clock first, so the windows below are compared with this
            // frame's instance time.
            UpdateTime();            

            int timeIterator = 0;
            for (int i = 0; i < m_currentListActions.Count; i++)
            {
                ActionGame action = m_currentListActions[i];
                // An action runs when the instance time is inside its window, both ends included,
                // or on every call when it takes 0 ms. With durations 1000, 0 and 2000 at instance
                // 1500, the first window (0–1000) fails, the instant action runs, and the third
                // (1000–3000) runs too.
                if ((timeIterator <= m_currentTimeAcumInstance && m_currentTimeAcumInstance <= (timeIterator + action.MyTime)) || action.MyTime == 0)
                {
                    // Switching actions resets the previous one, except for enemies, whose actions
                    // are only reset when the timeline completes, and except for a timed action left
                    // for an instant one inside its window: it is reset once its window has passed.
                    if (action != m_currentAction)
                    {
                        if (m_currentAction != null)
                        {
                            if (this.Character.tag != "ENEMY" && (action.MyTime != 0 || m_currentAction.MyTime == 0))
                            {
                                m_currentAction.Reset();
                            }
                            m_iteratorAction = 0;
                        }
                        m_isAligned = false;
                        m_directionLeft = -1.0f;
                    }
                    m_currentAction = action;

                    //----------------------------
                    //RESULT -1 = COMPLETED       |
                    //RESULT  0 = NOT COMPLETED   |
                    //----------------------------
                    //CALCULATE THE TIME          |
                    int result = m_currentAction.Run(this, m_currentTimeAcumInstance - timeIterator, m_lastPos,m_thereIsLastPos, m_collisionTypes);
                    //IT IS COMPLETED             |
                    //CHECK IF STOP               |
                    //CHANGE TO REPATROL          |
                    //REPATROL CALL RECALL FUNC   |
                    //----------------------------
                    if (result != -1)
                    {
                        // An unfinished action stays current, and the scan goes on to later
                        // actions.
                        continue;
                    }

                    //AND CAN BE REPATROLED
                    if(m_badShortCut)
                    {
                        // With m_badShortCut set, a finished action that carries its own waypoints
                        // sends the actor walking to its Position if that can be reached, or stops
                        // it. The rest of the timeline is left for this call.
                        if(m_currentAction.Waypoints != null)
                        {
                            if (ReachableTarget(m_currentAction.Position))
                            {
                                SetTarget(m_currentAction.Position, SUPER_STATE_GO);
                            }
                            else
                            {
                                ChangeAnimation(0, true);
                                ChangeSuperState(SUPER_STATE_STOP);
                            }
                            return;
                        }                                
                    }
                    
                    // Counts finished runs of the current action. Switching to another action
                    // resets the count to 0.
                    m_iteratorAction++;


                    //CHECK IF THE TARGET CAN BE REACHED
                    if (m_currentAction.isGoAction() && m_collidesWithEnvironment)
                    {
                        // A finished go action without its own waypoints whose end point is
                        // blocked: if A* cannot reach it, the actor waits in
                        // SUPER_STATE_NO_REACHEABLE_TARGET. Otherwise it walks there in
                        // SUPER_STATE_REPATROL.
                        if (m_currentAction.Waypoints == null && !CheckFreePathLayer(m_currentAction.getFinalPosition(this), WorldEngine.Instance.LayerMaskSwitchNumber))
                        {
                            //CAN NOT BE REACHED
                            if (!ReachableTarget(m_currentAction.getFinalPosition(this)))
                            {                                        
                                ChangeSuperState(SUPER_STATE_NO_REACHEABLE_TARGET);
                            }
                            else
                            {
                                // Stores the end of this action's window, which RecoverActions
                                // restores as the clock after the walk.
                                m_timeTargetRepatrol = timeIterator + action.MyTime;
                                SetTarget(m_currentAction.getFinalPosition(this), SUPER_STATE_REPATROL);
                            }
                        }
                    }
                }
                else if (this.Character.tag != "ENEMY")
                {
                    // Non-enemy actions outside their window are reset every call, so each one
                    // starts fresh when its window comes round.
                    action.Reset();
                }

                //SET PREVIOS POSITION IF IS COMPLETED
                if(action.CheckCompleted(this, m_currentTimeAcumInstance, timeIterator))
                {                            
                    // A completed position action leaves its end point as the start for the next
                    // movement.
                    if(action.isPositionAction())
                    {                                
                        Vector3 posfinal = action.getFinalPosition(this);
                        m_lastPos = new Vector3(posfinal.x, posfinal.y, posfinal.z);
                        m_thereIsLastPos = true;                                
                    }
                }

                //FOR COMPLETED ACTIONS , IF IS NOT REPEATED, WE CAN REMOVE IT 
                if (action == m_currentAction)  //ONLY FOR THE CURRENT ACTION
                {
                    // Only the current action can be consumed here. After removing it, i steps
                    // back, but timeIterator still adds its MyTime below, so later actions keep
                    // their start times for this call.
                    if (action.CheckConsume(this, m_currentTimeAcumInstance, timeIterator))
                    {
                        if (m_currentListActions.Remove(action))
                        {
                            i--;
                        }
                    }
                }

                //BLOCK CURRENT TIME
                if (action.CheckBlock(this, m_currentTimeAcumInstance, timeIterator))
                {
                    // A blocking action stops the scan, so later actions neither run nor reset on
                    // this call.
                    break;
                }

                timeIterator += action.MyTime;
            }
        }

    }//END RUNTIME

    /// <summary>
    /// Runs every action at once with zero elapsed time, skipping CAMERA and MESSAGE, and removes
    /// consumed ones in place.
    /// </summary>
    public void RunActionsByRequest()
    {
        // Runs the actions outside the timeline clock: every action gets 0 elapsed ms and no last
        // position.
        if(m_currentListActions != null)
        {
            for (int i = 0; i < m_currentListActions.Count; i++)
            {
                ActionGame action = m_currentListActions[i];
                //DO NOT APPLY GENERIC ACTION AT THIS POINT
                if (action.Type != ActionGame.TYPE_CAMERA && action.Type != ActionGame.TYPE_MESSAGE)
                {
                    action.Run(this, 0, Vector3.zero, false, m_collisionTypes);
                 
                    if (action.Consume)
                    {
                        // After RemoveAt the following action moves into slot i, and i-- keeps it
                        // from being skipped.
                        m_currentListActions.RemoveAt(i);
                        Debug.Log("Actor::Logic:AN ACTION WAS CONSUMED::saction=" + action.GetActionName(action.Type));
                        //SUBSTration OF THE ARRAY
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes every MESSAGE action from the current list.
    /// </summary>
    public void RemoveMessagesDoor()
    {
        if (m_currentListActions != null)
        {
            for (int i = 0; i < m_currentListActions.Count; i++)
            {
                ActionGame action = m_currentListActions[i];
                if (action.Type == ActionGame.TYPE_MESSAGE)
                {
                    m_currentListActions.RemoveAt(i);
                    //SUBSTration OF THE ARRAY
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// Clears the list shared with m_actions[m_state], so the state has no actions when it is
    /// entered again.
    /// </summary>
    public void RemoveAllActions()
    {
        if (m_currentListActions != null)
        {
            m_currentListActions.Clear();
        }
    }

    #endregion

    #region SuperActionsUpdateAndConsume 
    /// <summary>
    /// Empty in this class, so calling it on a base actor has no effect.
    /// </summary>
    public virtual void ApplyGenericAction(params object[] _list)
    {
        // OVERRIDE WITH SPECIFIC BEHAVIOUR
    }
    #endregion 


    #region ANIMATION


    /// <summary>
    /// A looping request for the animation already playing is ignored. A non-looping request always
    /// restarts. m_animation is updated even when no animation list exists, so a later identical
    /// looping request is ignored.
    /// </summary>
    public virtual void ChangeAnimation(int _animation, bool _isLoop)
    {
        if (m_animation != _animation || _isLoop == false)
        {
            m_previousAnimation = m_animation;
            m_animation = _animation;

            // Plays only when AnimationStates (not m_animationStates) is set and holds the index.
            // The Model child is looked up again if Init did not find it.
            if (AnimationStates != null && AnimationStates.Count > 0 && _animation < AnimationStates.Count )
            {
                if (m_model == null)
                {
                    Transform transModel = Character.transform.Find("Model");
                    if (transModel != null)
                    {
                        m_model = transModel.gameObject;
                    }
                }

                if (m_model != null)
                {                    
                    Animator anim = m_model.GetComponent<Animator>();

                    if (anim != null)
                    {
                        String temp = AnimationStates[m_animation];
                        String[] anims = temp.Split(',');
                        
                        // With an Animator, each entry is "parameter,value": an entry "State,2"
                        // sets the integer parameter State to 2. The value must parse as an int.
                        anim.SetInteger(anims[0], int.Parse(anims[1]));
                    }
                    else
                    {
                        // Without an Animator, the entry is a legacy Animation clip name. Its wrap
                        // mode follows _isLoop, and playing it stops all other clips.
                        m_model.GetComponent<Animation>()[AnimationStates[m_animation]].wrapMode = (_isLoop == true) ? WrapMode.Loop : WrapMode.Once;                        
                        m_model.GetComponent<Animation>().Play(AnimationStates[m_animation], PlayMode.StopAll);
                    }
                }
            }
        }
    }

    /// <summary>
    /// With an Animator it always returns false. With a legacy Animation it returns true once
    /// nothing is playing. It needs m_model.
    /// </summary>
    public bool CheckAnimationFinished()
    {
        Animator anim = m_model.GetComponent<Animator>();
        if (anim != null)
        {
            return false;
        }
        else
        {
            return (!m_model.GetComponent<Animation>().isPlaying);
        }
    }

    #endregion //ANIMATION


    #region SUPER_LOGIC
    /// <summary>
    /// Dispatches one step of the current super state. STOP and PAUSE do nothing, and every state
    /// except TRANSPORT then redraws the vision.
    /// </summary>
    public virtual void SuperLogic()
    {
        // The cap keeps the counter from growing without end, and only its first steps are read.
        if (m_superIterator < 100)
        {
            m_superIterator++;
        }

        bool applyDisplay = true;
        switch (m_superState)
        {
            case SUPER_STATE_STOP:
                break;
            case SUPER_STATE_TRANSPORT:
                applyDisplay = false;
                // While a push is moving the actor it keeps moving. When none is, the newest
                // queued push starts, and an empty queue ends the transport.
                if (m_directionTransport != -1)
                {
                    GoTransport();
                }
                else if (ApplyTransportReal() == false)
                {
                    GoalTransportReached();
                }
                break;
            case SUPER_STATE_ACTIONS:
                RunActions();
                break;
            case SUPER_STATE_GO:
                GoTarget();
                break;            
            case SUPER_STATE_RECOVER:
                GoTarget();
                break;
            case SUPER_STATE_REPATROL:
                GoTarget();
                break;
            case SUPER_STATE_NO_REACHEABLE_TARGET:
                // Needs m_currentAction, set by the RunActions call that entered this state. Once
                // the straight line to its end is free, RecoverActions takes over.
                if (CheckFreePath(m_currentAction.getFinalPosition(this)))
                {
                    RecoverActions();
                }
                break;
        }

        if (applyDisplay)
        {
            DisplayVision();
        }
    }
    #endregion

    /// <summary>
    /// Clamps the frame time to TIME_DELAY_TO_CONSIDER, so a 0.1 s frame counts as 0.0565 s and a
    /// 0.02 s frame stays 0.02 s.
    /// </summary>
    protected float CalculateDeltaTime()
    {
        return Time.deltaTime > TIME_DELAY_TO_CONSIDER? TIME_DELAY_TO_CONSIDER : Time.deltaTime;
    }

    /// <summary>
    /// State logic runs before the super state, so a state change made there is already active when
    /// SuperLogic runs.
    /// </summary>
    public override void Logic()
    {
        base.Logic();
        SuperLogic();        
    }

    /// <summary>
    /// Empty hook in this class.
    /// </summary>
    public virtual void Burn()
    {

    }

    public void UpdateVision(float _viewDistance, float _angleView,int _layerMask)
    {
        UpdateVisionComplete(_viewDistance, _angleView, _layerMask);
    }


    #region Shadow
    /// <summary>
    /// Passes one eighth of the scaled cell, such as 1.25 for a cell width of 10 at scale 1, to
    /// UpdateShadow(float), whose body is empty.
    /// </summary>
    public void UpdateShadow()
    {
        UpdateShadow(GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale / 8.0f);
    }

    /// <summary>
    /// Removes the ShadowCharacter child found by Init. Destroy calls it first.
    /// </summary>
    public void DestroyShadow()
    {
        if (m_shadow != null)
        {
            GameObject.Destroy(m_shadow);
            m_shadow = null;
        }
    }

    public void UpdateShadow(float _size)
    {
        //No do shadows to be more realistic 
       
    }

    public void UpdateShadowBase(float _size)
    {
        //No do shadows to be more realistic  
    }
    #endregion



    #region Transport
    public int DirectionTransport
    {
        get
        {
            return m_directionTransport;
        }

        set
        {
            m_directionTransport = value;
        }
    }

    /// <summary>
    /// Stored and returned by IsTransportable. Nothing in this class reads it before a push.
    /// </summary>
    protected bool m_isTransportable;

    public virtual bool IsTransportable
    {
        get
        {
            return m_isTransportable;
        }
        set
        {
            m_isTransportable = value;
        }
    }

    /// <summary>
    /// Queues a push from a transport cell and starts it at once when no other push is moving the
    /// actor. Returns true only when movement started now. A duplicate, or a push queued behind a
    /// running one, returns false.
    /// </summary>
    public virtual bool ApplyTransport(Vector3 _position, Vector3 _posmatrix, int _direction, float _factorSpeedTransport)
    {       
        // -1 marks no direction and is rejected before anything is stored.
        if (_direction == -1)
        {
            return false;
        }

        m_factorSpeedTransport = _factorSpeedTransport;

        // The actor keeps its own height. Only x and z come from the transport position.
        Vector3 positionApply = new Vector3(_position.x, Character.transform.position.y, _position.z);
        Vector3 posmatrixApply = new Vector3(_posmatrix.x, _posmatrix.y, _posmatrix.z);
        int directionApply = _direction;
                
        // A cell counts as already queued only while its entry is still in the list. Once it has
        // been popped, the same cell can queue again.
        bool isAlreadyinList = false;
        for (int i = 0; i < m_listPositionsMatrix.Count; i++)
        {
            Vector3 listelem = m_listPositionsMatrix[i];
            float dis = Global.DistanceXZ(listelem, posmatrixApply);
            if (dis == 0)
            {
                isAlreadyinList = true;
            }
        }

        if (!isAlreadyinList)
        {            
            m_listPositionsTransport.Add(positionApply);
            m_listPositionsMatrix.Add(posmatrixApply);
            m_listDirectionsTransport.Add(directionApply);

            //if nothing is being applied lets apply composition
            if (ApplyTransportReal())
            {            
                return true;
            }            
        }

        return false;
    }

    /// <summary>
    /// Starts the newest queued push. Pushes from cells A then B, queued while moving, run B first.
    /// It returns false while a push is moving or when the queue is empty.
    /// </summary>
    public bool ApplyTransportReal()
    {
        if(m_directionTransport != -1)
        {            
            return false;
        }


        if (m_listPositionsTransport.Count == 0)
        {                        
            return false;
        }

        // The last entry is read before removal, and the three lists shrink together to stay
        // aligned.
        Vector3 newPosition = m_listPositionsTransport[m_listPositionsTransport.Count - 1];
        int newDirection = m_listDirectionsTransport[m_listDirectionsTransport.Count - 1];

        //START REMOVING LAST ELEMENT
        m_listPositionsTransport.RemoveAt(m_listPositionsTransport.Count - 1);
        m_listPositionsMatrix.RemoveAt(m_listPositionsMatrix.Count - 1);
        m_listDirectionsTransport.RemoveAt(m_listDirectionsTransport.Count - 1);
        //FINISH REMOVING LAST ELEMENT


        m_directionTransport = newDirection;
        // Setting the direction before InitTransport matters, because InitTransport reads it to
        // aim. The actor is then placed on the push's transport position.
        if (InitTransport())
        {      
            Global.SetPosition(Character.transform, newPosition);
        }
        else
        {
            m_directionTransport = -1;
            return false;   
        }

        return true;
    }

    
    /// <summary>
    /// Drops any pushes still queued and lets RecoverActions restore the super state saved before
    /// the transport.
    /// </summary>
    public virtual void GoalTransportReached()
    {
        m_listPositionsTransport.Clear();
        m_listPositionsMatrix.Clear();
        m_listDirectionsTransport.Clear();
        
        RecoverActions();
    }

    /// <summary>
    /// Aims the actor far along the push direction and enters SUPER_STATE_TRANSPORT. The recover
    /// point is cleared, so a later default recovery holds the actor where it stands.
    /// </summary>
    private bool InitTransport()
    {
        Vector2 position = new Vector2((int)(Character.transform.position.x / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale)), (int)(Character.transform.position.z / (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale)));


        Vector2 direction = new Vector2();

        // LEFT moves towards +x, RIGHT towards -x, UP towards -z and DOWN towards +z. Any other
        // value leaves a zero direction, and the target is then the current position.
        switch (m_directionTransport)
        {
            case Global.DIRECTION_LEFT:
                direction = new Vector2(1.0f, 0.0f);
                break;
            case Global.DIRECTION_RIGHT:
                direction = new Vector2(-1.0f, 0.0f);
                break;
            case Global.DIRECTION_UP:
                direction = new Vector2(0.0f, -1.0f);
                break;
            case Global.DIRECTION_DOWN:
                direction = new Vector2(0.0f, 1.0f);
                break;
        }


        Vector2 offset = new Vector2(0, 0);
        // The target lies 100 cells away: 1000 units with a cell width of 10 at scale 1.
        offset.x = 100.0f  * direction.x * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);
        offset.y = 100.0f  * direction.y * (GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale);

        m_positionTarget = new Vector3(Character.transform.position.x + offset.x, Character.transform.position.y, Character.transform.position.z + offset.y);
        
        // Only the first push of a chain saves the state, so chained pushes return to the state
        // from before the transport.
        if (m_superState != SUPER_STATE_TRANSPORT)
        {
            m_superRecoverState = m_superState;
        }

        ChangeSuperState(SUPER_STATE_TRANSPORT);
        m_positionRecover = Vector3.zero;
        return true;
    }   //END INIT TRANSPORT



    /// <summary>
    /// Moves at SPEED_TRANSPORT * factor * FactorScale, for example 100 * 1.5 * 0.5 = 75, towards
    /// the target with its height set to 0.
    /// </summary>
    public void GoTransport()
    {   
        float currentSpeed = SPEED_TRANSPORT * m_factorSpeedTransport * GameLevelManager.Instance.FactorScale;

        Vector3 posTarget = new Vector3(m_positionTarget.x, 0.0f, m_positionTarget.z);
        Global.MoveActorToTarget(this, posTarget, currentSpeed);
    }
    #endregion 

    #region ParabolicThrow   
    /// <summary>
    /// VelocityChange sets the velocity regardless of mass, so the body follows the arc computed
    /// for a 1.2 s flight.
    /// </summary>
    public void ParabolicThrow(Vector3 _position)
    {
        Vector3 speed = CalculateBestThrowSpeed(Character.transform.position, _position, 1.2f);
        Character.GetComponent<Rigidbody>().AddForce(speed, ForceMode.VelocityChange);
    }

    private Vector3 CalculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget)
    {
        // calculate vectors
        Vector3 toTarget = target - origin;
        Vector3 toTargetXZ = toTarget;
        toTargetXZ.y = 0;

        // calculate xz and y
        float y = toTarget.y;
        float xz = toTargetXZ.magnitude;

        // calculate starting speeds for xz and y. Physics forumulase deltaX = v0 * t + 1/2 * a * t * t
        // where a is "-gravity" but only on the y plane, and a is 0 in xz plane.
        // so xz = v0xz + 1/2 * 0 * t * t => v0xz = xz / t
        // and y = v0y * t + 1/2 * gravity * t * t => v0y * t = y - 1/2 * gravity * t * t => v0y = y / t + 1/2 * gravity * t
        float t = timeToTarget;
        // From (0,0,0) to (12,0,0) with t = 1.2 and g = 9.81: v0xz = 12 / 1.2 = 10 and v0y = 0 +
        // 0.5 * 9.81 * 1.2 ≈ 5.89. A target straight above gives a zero XZ direction and a purely
        // vertical throw.
        float v0y = y / t + 0.5f * Physics.gravity.magnitude * t;
        float v0xz = xz / t;

        // create result vector for calculated starting speeds
        Vector3 result = toTargetXZ.normalized;        // get direction of xz but with magnitude 1
        result *= v0xz;                                // set magnitude of xz to v0xz (starting speed in xz plane)
        result.y = v0y;                                // set magnitude of y to v0y

        return result;
    }
        #endregion


        #region Drawing
    /// <summary>
    /// Vectrosity line for the area circle. It is created on first use and removed by
    /// DestroyCircle.
    /// </summary>
    protected VectorLine m_circleLine;

    /// <summary>
    /// The line is deactivated before Vectrosity destroys it by reference, and the field is
    /// cleared, so the next RenderAreaCircle creates a new one.
    /// </summary>
    public void DestroyCircle()
    {
        if (m_circleLine != null)
        {
            m_circleLine.active = false;
            VectorLine.Destroy(ref m_circleLine);
            m_circleLine = null;            
        }
    }

    public void RenderAreaCircle(Vector3 _position, float _radius)
    {
        if (m_circleLine == null)
        {
            // Built once with m_segments * 2 points. Later calls only reshape it.
            m_circleLine = new VectorLine("Circle", new Vector3[m_segments * 2], WorldEngine.Instance.MaterialRed, 2.0f, LineType.Continuous);
        }
        // The circle lies flat in the XZ plane around _position because its normal is Vector3.up.
        m_circleLine.MakeCircle(_position, Vector3.up, _radius);
        m_circleLine.Draw3DAuto();

    }
    #endregion

    #region FallDeath
    /// <summary>
    /// Falls count from 20 cells below zero: with CellSize 10, any y under -200 kills the actor.
    /// This uses CellSize, unlike the CellWidthX * FactorScale of the grid code.
    /// </summary>
    public void DestroyByFall()
    {        
        if (Character.transform.position.y < -20f * GameLevelManager.Instance.CellSize)
        {            
            m_life = 0;
            // ChangeState(-1) stops at the bounds check in ChangeActions, so the old action list
            // stays while the effect spawns and Destroy runs.
            ChangeState(-1);
            UnityEngine.Object.Instantiate(WorldEngine.Instance.fxPortalDimensions, Character.transform.position, new Quaternion(1, 1, 1, 1));
            Destroy();
        }   
    }
    #endregion

    #region renderVision
    /// <summary>
    /// Set by Init from the id. It changes ray density, red alpha and polygon steps.
    /// </summary>
    private bool m_isWolf = false;
    /// <summary>
    /// Polygon planes from UpdateVisionReduced. DestroyReduceVision removes them.
    /// </summary>
    private GameObject m_planeAreaVisionDetection;
    private GameObject m_planeAreaVisionAttack;


    /// <summary>
    /// Markers from DrawAreaItem. m_shadowReferenceItem points at whichever one was used last.
    /// </summary>
    private GameObject m_shadowReferenceItem;
    private GameObject m_shadowCracker;
    private GameObject m_shadowBomb;
    #endregion

    /// <summary>
    /// Draws the vision as two filled polygons instead of line fans: the white one reaches the view
    /// distance at height 0.5, and the red one reaches the detection distance at height 1.0.
    /// </summary>
    public void UpdateVisionReduced(float _viewDistance, float _angleView, int _layerMask)
    {
        // Steps across the cone per polygon: 10 normally and 30 for a wolf.
        int checkRadiusInstances = 10;
        if(m_isWolf)
        {
            checkRadiusInstances = 30;
        }

        // Both planes are created together, so the first one being null stands for both.
        if (m_planeAreaVisionDetection == null)
        {            
            m_planeAreaVisionDetection = (GameObject)UnityEngine.Object.Instantiate(WorldEngine.Instance.PlaneAreaVision, Vector3.zero, new Quaternion(0, 0, 0, 0));
            m_planeAreaVisionAttack = (GameObject)UnityEngine.Object.Instantiate(WorldEngine.Instance.PlaneAreaVision, Vector3.zero, new Quaternion(0, 0, 0, 0));
        }


        DrawAreaVision(m_planeAreaVisionDetection, checkRadiusInstances, _viewDistance, _angleView, _layerMask, WorldEngine.Instance.MaterialWhiteAlpha, 0.5f);
        DrawAreaVision(m_planeAreaVisionAttack, checkRadiusInstances, m_detectionDistance, _angleView, _layerMask, WorldEngine.Instance.MaterialRedAlpha, 1.0f);   
    }

    /// <summary>
    /// Builds a fan polygon: the actor's point, one edge ray per side, the rays between them, and
    /// the actor's point again to close it. Each ray is clipped by GetFinalPositionVision.
    /// PlaneFromPoly then turns the points into a mesh.
    /// </summary>
    private void DrawAreaVision(GameObject _planeAreaVision, int _checkRadiusInstances, float _viewDistance, float _angleView, int _layerMask, Material _material, float _yIni)
    {
        // Fixed at false, so the SetLinePosition calls below never run and only the polygon is
        // produced.
        bool renderVisionLine = false;
        List<Vector3> listpositions = new List<Vector3>();
        int iteratorPosition = 0;

        //ADD POINT INITIAL CHARACTER
        Vector3 posStart1 = Global.ClonePoint(Character.transform.position);
        posStart1.y = 1.0f * GameLevelManager.Instance.FactorScale;
        listpositions.Add(posStart1);

        // Total sweep of the cone, twice the half angle.
        float angle = (2 * _angleView) * Mathf.Deg2Rad;

        //TRIGONOMETRY
        float angle1 = (Yaw + _angleView) * Mathf.Deg2Rad;
        // Rays use x = cos and z = sin of the angle, matching the Atan2(z, x) yaw convention.
        float x1 = _viewDistance * Mathf.Cos(angle1);
        float y1 = _viewDistance * Mathf.Sin(angle1);

        //RENDER VISION LINE
        if (renderVisionLine)
        {
            SetLinePosition(m_lineRenderer, iteratorPosition++, posStart1);
        }

        Vector3 posEnd1 = GetFinalPositionVision(posStart1, new Vector3(posStart1.x + x1, posStart1.y, posStart1.z + y1), _layerMask);

        //RENDER VISION LINE
        if (renderVisionLine)
        {
            SetLinePosition(m_lineRenderer, iteratorPosition++, posEnd1);
        }

        listpositions.Add(posEnd1);
        //RADIUS INCREMENTER
        float increment = angle / _checkRadiusInstances;//INCREMENTER VALUE PARAMETER            
        // Example with a 35 degree half angle and 10 steps: each step is 7 degrees, so the rays go
        // from Yaw + 35 down through Yaw + 28 … to Yaw - 35. The last step lands on the same angle
        // as the closing edge ray, so that point appears twice.
        for (int i = 0; i < _checkRadiusInstances; i++)
        {
            angle1 -= (increment);
            x1 = _viewDistance * Mathf.Cos(angle1);
            y1 = _viewDistance * Mathf.Sin(angle1);

            Vector3 posExtra = GetFinalPositionVision(posStart1, new Vector3(posStart1.x + x1, posStart1.y, posStart1.z + y1), _layerMask);

            //RENDER VISION LINE
            if (renderVisionLine)
            {
                SetLinePosition(m_lineRenderer, iteratorPosition++, posExtra);
            }

            listpositions.Add(posExtra);
        }

        // The explicit closing edge at Yaw minus the half angle.
        float angle2 = (Yaw - _angleView) * Mathf.Deg2Rad;
        x1 = _viewDistance * Mathf.Cos(angle2);
        y1 = _viewDistance * Mathf.Sin(angle2);

        Vector3 posEnd2 = GetFinalPositionVision(posStart1, new Vector3(posStart1.x + x1, posStart1.y, posStart1.z + y1), _layerMask);
        //RENDER VISION LINE
        if (renderVisionLine)
        {
            SetLinePosition(m_lineRenderer, iteratorPosition++, posEnd2);
        }

        // With 10 steps the list holds 14 points: start, first edge, 10 steps, closing edge,
        // start.
        listpositions.Add(posEnd2);



        //RENDER VISION LINE
        if (renderVisionLine)
        {
            SetLinePosition(m_lineRenderer, iteratorPosition, posStart1);
        }
        // Repeating the start point closes the outline back at the actor.
        listpositions.Add(posStart1);

        // PlaneFromPoly.Init receives the points and the material. Logic then receives the actor's
        // point and the band's height.
        _planeAreaVision.GetComponent<PlaneFromPoly>().Init(listpositions.ToArray(), _material);
        _planeAreaVision.GetComponent<PlaneFromPoly>().Logic(new Vector3(posStart1.x, posStart1.y, posStart1.z), _yIni);        
    }




    /// <summary>
    /// Returns the hit point between the two positions, or _posTarget when there is no hit or
    /// collision clipping is off.
    /// </summary>
    private Vector3 GetFinalPositionVision(Vector3 _posOrigin, Vector3 _posTarget, int _layerMask)
    {
        if (m_enableCollisionVision)
        {            
            Vector3 temp = Global.GetCollisionPoint(_posTarget, _posOrigin, new int[]{_layerMask});
            Vector3 end = Global.ClonePoint(_posTarget);
            // A zero vector is read as no hit, so a real hit exactly at the world origin is
            // ignored.
            if (!temp.Equals(Vector3.zero))
            {
                end.x = temp.x;
                end.y = temp.y;
                end.z = temp.z;
            }
            return end;
        }
        else
        {                        
            return _posTarget;
        }        
    }

    /// <summary>
    /// SKILL_CRACKERS uses the cracker marker and SKILL_GRANADE the bomb marker, each created once; other types reuse
    /// whichever marker was last chosen.
    /// </summary>
    public void DrawAreaItem(Vector3 _position, float _radius, int _type, bool _enable)
    {
        // Precondition: a type other than the two needs an earlier call with one of them, or there
        // is no marker to move.
        switch(_type)
        {
            case Skill.SKILL_CRACKERS:
                if (m_shadowCracker == null)
                {                    
                    m_shadowCracker = (GameObject)UnityEngine.Object.Instantiate(WorldEngine.Instance.ShadowCracker, Vector3.zero, new Quaternion(0, 0, 0, 0));
                }
                m_shadowReferenceItem = m_shadowCracker;
                break;
            case Skill.SKILL_GRANADE:
                if (m_shadowBomb == null)
                {                    
                    m_shadowBomb = (GameObject)UnityEngine.Object.Instantiate(WorldEngine.Instance.ShadowBomb, Vector3.zero, new Quaternion(0, 0, 0, 0));
                }
                m_shadowReferenceItem = m_shadowBomb;
                break;
        }

        // The marker is shown or hidden, set slightly above ground at 0.1, and scaled to 0.2 *
        // _radius in x and z. A radius of 15 gives a scale of 3.
        m_shadowReferenceItem.SetActive(_enable);
        m_shadowReferenceItem.transform.position = new Vector3(_position.x, 0.1f, _position.z);
        m_shadowReferenceItem.transform.localScale = new Vector3(0.2f * _radius, 1, 0.2f * _radius);
    }


    #region subState
    /// <summary>
    /// Sub-state fields written only by ChangeSubState in this class.
    /// </summary>
    protected int m_substate;
    protected int m_subiterator;
    protected float m_subTimeAcum;

    /// <summary>
    /// Switches sub-state and restarts its iterator and timer, the same pattern ChangeSuperState
    /// uses.
    /// </summary>
    public void ChangeSubState(int _newState)
    {
        m_substate = _newState;
        m_subiterator = 0;
        m_subTimeAcum = 0.0f;
    }
    #endregion
}
