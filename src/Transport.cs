/*
 * A conveyor tile that moves transportable units in one of a cycle of directions. Init parses the
 * direction list and an optional speed factor from the data string, and collects the model
 * transforms to rotate. InitPositions then converts the grid cells the conveyor covers into world
 * positions. When a unit touches it, by collision or by trigger, the nearest covered cell and the
 * current direction are passed to the unit's ApplyTransport, and leaving clears the unit's
 * direction. ApplyGenericAction steps to the next direction and rotates the models to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Transport : Actor, IUnit
{
    public const string TAG_TRANSPORT = "TRANSPORT";

    public const int STATE_IDLE = 1;

    public const string TYPE_DIRECTION_QUIET = "QUIET";
    public const string TYPE_DIRECTION_LEFT = "LEFT";
    public const string TYPE_DIRECTION_RIGHT = "RIGHT";
    public const string TYPE_DIRECTION_UP = "UP";
    public const string TYPE_DIRECTION_DOWN = "DOWN";

    /// <summary>
    /// Direction codes from Global, in the order given in the data. Unknown names are dropped.
    /// </summary>
    private List<int> m_directions;

    /// <summary>
    /// Index into m_directions. It stays -1 while the list is empty, which disables both transport
    /// and rotation.
    /// </summary>
    private int m_currentDirection = -1;

    /// <summary>
    /// Model transforms rotated to show the direction: one for each numbered group child, plus the
    /// conveyor's own model.
    /// </summary>
    private List<Transform> m_units = new List<Transform>();

    //VALORES UTILIZADOS CUANDO EL TRANSPORTE ES UN CARRUSEL(RETORNA A UN ORIGEN Y NUEVAMENTE), SE UTILIZAN LOS VALORES
    //COMO COORDENADAS PARA COMPARAR LOS PUNTOS A LOS QUE DEBE ALCANZAR, SI NO EXISTEN ESTOS PUNTO SE TOMA LA POSICION
    //DONDE SE ENCUENTRA EL TRANSPORTE
    private Vector3 m_cornerLeft;

    /// <summary>
    /// Parallel lists filled by InitPositions. Index i holds the world centre of one covered cell
    /// and its grid coordinates, and EnterCollideWithSomething reads both at the same index.
    /// </summary>
    private List<Vector3> m_positionsReal;
    private List<Vector3> m_positionsTransport;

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

        // The neutral factor 1 applies unless a SPEED segment overrides it.
        m_factorSpeedModifier = 1f;

        // Example: "LEFT,UP.SPEED,150" gives the directions [LEFT, UP] from the first segment and
        // a factor of 150/100 = 1.5 from the second.
        string _dataWithoutSpaces = _data.Replace(" ", string.Empty);

        string[] _actions = _dataWithoutSpaces.Split('.');

        for (int i = 0; i < _actions.Length; i++)
        {
            if (i == 0)
            {
                string[] _directions = _actions[0].Split(',');
                m_directions = new List<int>();

                for (int j = 0; j < _directions.Length; j++)
                {
                    string _direction = _directions[j];
                    int _dir = GetDirectionFromString(_direction);

                    if (_dir != Global.DIRECTION_NONE)
                    {
                        m_directions.Add(_dir);
                    }
                }

                if (m_directions.Count > 0)
                {
                    m_currentDirection = 0;
                }
            }
            else
            {
                string[] _parameters = _actions[i].Split(',');

                switch (_parameters[0])
                {
                    case "SPEED":
                        // The value is an integer percentage, so "SPEED,50" gives 0.5.
                        m_factorSpeedModifier = int.Parse(_parameters[1])/100f;
                        Debug.Log("FACTOR SPEED TRANSPORT=" + m_factorSpeedModifier);
                        break;
                }
            }
        }
        
        int _counter = 0;

        Transform _unitTransform = null;

        // Children are searched as ChildrenOfGroup0, ChildrenOfGroup1 and so on, and the search
        // stops at the first missing index, so a gap in the numbering hides every later group. A
        // group without a "Model" child is skipped but does not stop the search.
        do
        {
            _unitTransform = this.Character.transform.Find("ChildrenOfGroup" + _counter);

            if (_unitTransform != null)
            {
                Transform _modelTransform = _unitTransform.transform.Find("Model");
                if (_modelTransform != null)
                {
                    m_units.Add(_modelTransform);
                }
            }

            _counter++;
        }
        while (_unitTransform != null);

        if(m_units != null)
        {
            // The conveyor's own Model is added after the group models.
            _unitTransform = this.Character.transform.Find("Model");
            if (_unitTransform != null)
            {
                m_units.Add(_unitTransform);
            }
        }

        //INITIAL STATE
        ChangeState(STATE_IDLE);
    }

    /// <summary>
    /// Must run before any unit touches the conveyor, because the touch handler reads
    /// m_positionsReal. Example with cell width 2 (CellWidthX times FactorScale), corner (3,1) and
    /// offset (1,0): the grid position is (4,0,1), world z is 1*2 + 1 = 3, and x is
    /// AdaptXCoordinate(4*2 + 1) = AdaptXCoordinate(9). Half a cell is added to reach the cell
    /// centre, and world y keeps the conveyor's height.
    /// </summary>
    public void InitPositions(Vector2 _cornerLeft, List<Vector2> _positions)
    {
        m_cornerLeft = new Vector3(_cornerLeft.x, 0, _cornerLeft.y);
        m_positionsTransport = new List<Vector3>();
        m_positionsReal = new List<Vector3>();

        float _cellWidth = GameLevelManager.Instance.CellWidthX * GameLevelManager.Instance.FactorScale;

        for (int i = 0; i < _positions.Count; i++)
        {
            Vector2 _vector = _positions[i];

            m_positionsTransport.Add(new Vector3(_vector.x + _cornerLeft.x, 0f, _vector.y + _cornerLeft.y));

            //X Y SON INVERTIDAS
            Vector3 _positionReal = new Vector3(GameLevelManager.Instance.AdaptXCoordinate((_vector.x + _cornerLeft.x) * _cellWidth + _cellWidth / 2f), 
                this.Character.transform.position.y, (_vector.y + _cornerLeft.y) * _cellWidth + _cellWidth / 2f);
            m_positionsReal.Add(_positionReal);
        }
    }

    private int GetDirectionFromString(string _direction)
    {
        switch (_direction)
        {
            case TYPE_DIRECTION_LEFT:
                return Global.DIRECTION_LEFT;

            case TYPE_DIRECTION_RIGHT:
                return Global.DIRECTION_RIGHT;

            case TYPE_DIRECTION_UP:
                return Global.DIRECTION_UP;

            case TYPE_DIRECTION_DOWN:
                return Global.DIRECTION_DOWN;

            default:
                return Global.DIRECTION_NONE;
        }
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    private void OnCollisionEnter(Collision col)
    {
        this.EnterCollideWithSomething(col.other.gameObject);
    }

    private void OnCollisionExit(Collision col)
    {
        this.ExitCollideWithSomething(col.other.gameObject);
    }

    private void OnTriggerEnter(Collider collision)
    {
        this.EnterCollideWithSomething(collision.gameObject);
    }

    private void OnTriggerExit(Collider collision)
    {
        ExitCollideWithSomething(collision.gameObject);
    }

    private void EnterCollideWithSomething(GameObject objectCollided)
    {
        if (m_state != STATE_IDLE)
        {
            return;
        }

        // Each covered cell is compared in the XZ plane only, and the closest one is the cell
        // passed to ApplyTransport.
        IUnit _unit = objectCollided.GetComponent<IUnit>();

        if (_unit != null && _unit.IsTransportable)
        {
            //BUSCANDO COORDENADA MAS CERCANA AL PUNTO DE DESTINO
            float _shortDistance = 10000000;
            int _indexVector = -1;
            for (int i = 0; i < m_positionsReal.Count; i++)
            {
                Vector3 _vectorReal = m_positionsReal[i];

                float _currentDistance = Global.DistanceXZ(_vectorReal, _unit.Character.transform.position);
                if (_currentDistance < _shortDistance)
                {
                    _shortDistance = _currentDistance;
                    _indexVector = i;
                }
            }

            // No transport is applied when no valid direction was parsed.
            if (m_currentDirection != -1)
            {
                //PASA COMO PARAMETROS EL MODIFICADOR DE VELOCIDAD
                _unit.ApplyTransport(m_positionsReal[_indexVector], m_positionsTransport[_indexVector], m_directions[m_currentDirection], m_factorSpeedModifier);
            }
        }
    }

    private void ExitCollideWithSomething(GameObject objectCollided)
    {
        if (m_state != STATE_IDLE)
        {
            return;
        }

        IUnit _unit = objectCollided.GetComponent<IUnit>();

        if (_unit != null && _unit.IsTransportable)
        {
            // Setting -1 clears the unit's transport direction when it leaves the conveyor.
            _unit.DirectionTransport = -1;
        }
    }

    public override void ApplyGenericAction(params System.Object[] _list)
    {
        // With no valid direction the conveyor stays still.
        if (m_directions.Count == 0)
        {
            return;
        }
        // Example with [LEFT, UP]: index 1 becomes (1+1) % 2 = 0, which is LEFT again, and the
        // models are rotated at once. Units already on the conveyor keep the direction they were
        // given on entry.
        m_currentDirection++;
        m_currentDirection = m_currentDirection %  m_directions.Count;

        ChangeDirectionAnimation();
    }

    private void ChangeDirectionAnimation()
    {
        if (m_currentDirection == -1)
        {
            return;
        }

        float _angleFinal = 0f;

        // Yaw angles per direction are LEFT 0, UP 90, RIGHT 180 and DOWN 270 degrees. A code that
        // matches none of these leaves 0.
        switch (m_directions[m_currentDirection])
        {
            case Global.DIRECTION_LEFT:
                _angleFinal = 0f;
                break;

            case Global.DIRECTION_RIGHT:
                _angleFinal = 180;
                break;

            case Global.DIRECTION_UP:
                _angleFinal = 90;
                break;

            case Global.DIRECTION_DOWN:
                _angleFinal = 270;
                break;
        }

        for (int i = 0; i < m_units.Count; i++)
        {
            Transform _unitChild = m_units[i];

            if (_unitChild != null)
            {
                Global.RotateEuler(_unitChild, 0f, _angleFinal, 0f);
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
        base.Logic();

        switch(m_state)
        {
            case STATE_IDLE:
                // Init does not rotate the models, so they are turned to the initial direction
                // here when m_iterator equals 1.
                if (m_iterator == 1)
                {
                    ChangeDirectionAnimation();
                }
                break;
        }
    }
}
