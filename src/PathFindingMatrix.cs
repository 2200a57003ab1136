using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that owns the layered cell grid, the collider objects placed from it, and the A*
/// search over it.
/// </summary>
public class PathFindingMatrix : MonoBehaviour
{
	#region Singleton
	public static PathFindingMatrix Instance {
		get {
			// Looks for a scene instance first and only creates a container object when none
			// exists. Later calls reuse the cached one.
			if (!_instance) {
				_instance = FindObjectOfType(typeof(PathFindingMatrix)) as PathFindingMatrix;
				if (!_instance) {
					_gameObject = new GameObject();
					_gameObject.name = "PathFindingMatrixContainer";
					_instance = _gameObject.AddComponent(typeof(PathFindingMatrix)) as PathFindingMatrix;
				}
			}
			return _instance;
		}
	}
	private static PathFindingMatrix _instance;
	private static GameObject _gameObject;
	
	private List<GameObject> m_dotPaths = new List<GameObject>();
	
	public void ClearDotPaths()
	{
		foreach(GameObject g in m_dotPaths)
		{
			GameObject.Destroy(g);
		}
		m_dotPaths.Clear();
	}
	
	private void CreateDotPath(Vector3 _position)
	{
		GameObject dot = (GameObject) Instantiate(WorldEngine.Instance.dotPath, _position, new Quaternion(0f, 0f, 0f, 0f));
		// The marker height is the terrain height at the point plus 3, truncated to a whole
		// number, so markers sit just above the ground.
		int height = (int)(WorldEngine.Instance.GetHeightTerrain(_position) + 3);
		dot.transform.position = new Vector3(_position.x, height, _position.z);
		m_dotPaths.Add(dot);
	}
	#endregion Singleton
	
	/// <summary>
	/// Destroys the created container object first, then every created collider. Both lists are set
	/// to null afterwards, so the collider builders must run again before CreateCollider can add to
	/// them.
	/// </summary>
	public void Destroy()
	{
		Destroy(_gameObject);
		_gameObject = null;
		
		int count = 0;
		if (this.m_colliders != null)
		{
			while(m_colliders.Count > 0)
			{
				DestroyObject(m_colliders[0]);
				m_colliders.RemoveAt(0);
				count++;
			}
			m_colliders = null;
			Debug.Log("PathfindingMatrix::Destroy::Destroyed all colliders=" + count);
		}
		count = 0;
		if (this.m_floorColliders != null)
		{
			while(m_floorColliders.Count > 0)
			{
				DestroyObject(m_floorColliders[0]);
				m_floorColliders.RemoveAt(0);
				count++;
			}
			m_floorColliders = null;
			Debug.Log("PathfindingMatrix::Destroy::Destroyed all FLOOR colliders=" + count);
		}
	}
	
	// Debug settings
	public const bool	DEBUG_PATHFINDING	= false;
	public const bool	DEBUG_DOTPATHS		= false;
	public const bool	DEBUG_COLLISIONS	= true;
	
	// Constantes para la malla
	public const int	CELL_EMPTY						= 0;
	public const int	CELL_COLLISION					= 1;
	public const int	CELL_COLLISION_DYNAMIC			= 2;
	public const int	CELL_COLLISION_STATIC			= 3;
	public const int 	CELL_COLLISION_DOOR				= 4; // Portal de cierre
	public const int 	CELL_COLLISION_CHEST			= 5;
	public const int 	CELL_COLLISION_HOLE				= 6;
	public const int 	CELL_COLLISION_SPIKES			= 7;
	public const int 	CELL_COLLISION_BLOCK			= 8;
	public const int 	CELL_COLLISION_TRANSPORT		= 9;
	
	public const int	CELL_OUT						= -1;
	
	// Contenido de una celda de colision, segun el tag que entra en ella
	public enum CE_MatrixStates
	{
		PFMS_EMPTY			= CELL_EMPTY,
		PFMS_OBJECT			= CELL_COLLISION_DYNAMIC,
		PFMS_OBJECTSTATIC	= CELL_COLLISION_STATIC,
		PFMS_DOOR			= CELL_COLLISION_DOOR,
		PFMS_CHEST			= CELL_COLLISION_CHEST,
		PFMS_HOLE			= CELL_COLLISION_HOLE,
		PFMS_SPIKES			= CELL_COLLISION_SPIKES,
		PFMS_BLOCK			= CELL_COLLISION_BLOCK,
		PFMS_TRANSPORT		= CELL_COLLISION_TRANSPORT
	}
	
	// Contenido del suelo: 0 = sin suelo; una plataforma encima hace de suelo
	public enum CE_MatrixFloorStates
	{
		PFMST_EMPTY			= CELL_EMPTY,
		PFMST_PLATFORM		= CELL_COLLISION
	}
	
	private int m_cols;						// Number of cols
	private int m_rows;						// Number of rows
	private int m_layers; 					// Number of layers
	private int m_totalCells;				// Total number of cells
	private float m_cellWidth;				// Cell size
	private float m_cellHeight;				// Cell size
	private float m_cellLayer;				// Cell layer
	private float m_xIni;					// Matrix position
	private float m_yIni;					// Matrix position
	private float m_zIni;					// Matrix position
	private	int m_sizeMatrix;				// AI Matrix size
	private int m_numCellsGenerated;		// Cells generated
	
	// Estructura comun para todo el escenario
	private int[] m_floor;					// Floor info: - 1 = floor exist; 0 = no floor
	private int[][] m_cells; 				// Collider info empty:0 - collider:1
	
	// Estructura de IA
	private List<NodePathMatrix> m_matrixAI = null; // Matrix AI

	// Colisionadores
	private List<GameObject> m_colliders = null;
	private List<GameObject> m_floorColliders = null;

	private static Dictionary<string, int> dm;

	/// <summary>
	/// Direction codes are 100 up, 200 down, 1 left and 2 right. These same numbers are passed as
	/// dirInitial in the A* expansion.
	/// </summary>
	private int GetDirectionByPosition(int x_o, int y_o, int x_d, int y_d)
	{
		if(y_o > y_d) return 100; // Up
		else if(y_o < y_d) return 200; // Down
		else if(x_o < x_d) return 2; // Right 
		else if(x_o > x_d) return 1; // Left

		return -1;
	}
	
	/// <summary>
	/// The grid stores the world x axis in m_rows and the world z axis in m_cols, which is why x is
	/// tested against m_rows here.
	/// </summary>
	public bool CheckOutsideBoard(float _x, float _y, float _z)
	{
		// Calcular posicion en el grid
		float cellSize = GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale;
		// Example: with CellWidthX 10 and FactorScale 2 a cell is 20 units, so x = 45 lands in
		// column 2. Negative values between -20 and 0 truncate to 0 and count as inside.
		int posGridX = (int)((_x)/cellSize);
		int posGridZ = (int)((_z)/cellSize);
		
		if(posGridZ < 0)
		{
			return true;
		}
		else if(posGridX < 0)
		{
			return true;
		}
		else if(posGridX >= m_rows) // col = rows == xsize
		{
			return true;
		}
		else if(posGridZ >= m_cols) // rows = cols = zsize
		{
			return true;
		}
		return false;
	}
	
	public int GetCellContentByRealPosition(float _x, float _y, float _z)
	{
		// Calcular posicion en el grid
		float cellSize = GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale;
		int posGridX = (int)((_x)/cellSize);
		int posGridZ = (int)((_z)/cellSize);
		
		return GetCellContent(posGridX, posGridZ, 0);
	}

	// Get Content from specific cell
	public int GetCellContent(int x, int y, int z = 0)
	{
		if(y < 0)
		{
			return CELL_OUT;
		}
		else if(x < 0)
		{
			return CELL_OUT;
		}
		else if(z < 0)
		{
			return CELL_OUT;
		}
		else if(y >= m_cols) // col = rows == xsize
		{
			return CELL_OUT;
		}
		else if(x >= m_rows) // rows = cols = zsize
		{
			return CELL_OUT;
		}
		else if(z >= m_layers-1)
		{
			return CELL_OUT;
		}
		return m_cells[z][x*m_cols+y];
	}
	
	public bool OutOfBoundaries(int x, int y, int z = 0)
	{
		if(y < 0)
		{
			return true;
		}
		else if(x < 0)
		{
			return true;
		}
		else if(z < 0)
		{
			return true;
		}
		else if(y >= m_cols) // col = rows == xsize
		{
			return true;
		}
		else if(x >= m_rows) // rows = cols = zsize
		{
			return true;
		}
		else if(z >= m_layers-1)
		{
			return true;
		}
		return false;
	}
	
	
	// Get Floor Content from specific cell
	public int GetFloorContent(float x, float y)
	{
		int X = (int)((x) / m_cellWidth);
		int Y = (int)((y) / m_cellWidth);
		return GetFloorContent(X, Y);
	}
	// Get Floor Content from specific cell
	public int GetFloorContent(int x, int y)
	{
		if(y < 0)
		{
			return CELL_OUT;
		}
		else if(x < 0)
		{
			return CELL_OUT;
		}
		else if(y >= m_cols) // col = rows == xsize
		{
			return CELL_OUT;
		}
		else if(x >= m_rows) // rows = cols = zsize
		{
			return CELL_OUT;
		}
		return m_floor[x*m_cols+y];
	}
	
	// Get Distance between 2 cells
	private float GetDistance(int x_o, int y_o, int z_o, int x_d, int y_d, int z_d)
	{
		return	System.Math.Abs(x_o - x_d) + 
				System.Math.Abs(y_o - y_d) + 
				System.Math.Abs(z_o - z_d);
	}
	
	// Comprobringa que no sea una celda con contenido
	public bool CheckCollidedContent(int _x, int _y, int _z, int[] _colliders)
	{
		int cell_content = GetCellContent(_x, _y,_z);
		for(int i = 0; i < _colliders.Length; i++)
		{
			if(cell_content == _colliders[i])
			{ 
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the matching content value, or -1 when the cell holds none of the given types.
	/// </summary>
	public int CheckCollidedContentType(int _x, int _y, int _z, int[] _colliders)
	{		
		int cell_content = GetCellContent(_x, _y,_z);
		for(int i = 0; i < _colliders.Length; i++)
		{
			if(cell_content == _colliders[i])
			{ 
				return cell_content;
			}
		}
		return -1;
	}
	
	// Comprobringa que no sea una celda con contenido
	public bool CheckCollidedContent(int _content, int[] _colliders)
	{
		for(int i = 0; i < _colliders.Length; i++)
		{
			if(_content == _colliders[i])
			{ 
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Counts the parent links back to index 0 (the start node) or to -1. The result is at least 1,
	/// even when called on the start node.
	/// </summary>
	private int GetHops(int _current)
	{
		int current = _current;
		int hops = 0;
		
		do{
			current = m_matrixAI[current].m_previousCell;
			hops++;

		}while(current != 0 && current != CELL_OUT);
		
		return hops;
	}
	
	// Inicializaciones de la matriz
	public void InitAI(int cols, int rows, int layers, float cellWidth, float cellHeight, float cellLayer, float xIni, float yIni, float zIni, int[][][] initContent)
	{
		m_cols = rows;
		m_rows = cols;
		m_layers = layers;
		m_totalCells = m_cols*m_rows*m_layers;
		m_cellWidth = cellWidth*GameLevelManager.Instance.FactorScale;
		m_cellHeight = cellHeight*GameLevelManager.Instance.FactorScale;
		m_cellLayer = cellLayer;
		m_xIni = xIni;
		m_yIni = yIni;
		m_zIni = zIni;
		
		// Inicializar la floor de la matriz
		m_cells	= new int[m_layers-1][];
		for(int z = 1; z < m_layers; z++)
		{
			m_cells[z-1] = new int[m_totalCells];
			for(int i = 0; i < m_rows; i++)
			{
				for(int j = 0; j < m_cols; j++)
				{
				
					m_cells[z-1][i*m_cols+j] = 0;
				}
			}
		}
		for(int z = 1; z < m_layers; z++)
		{
			for(int i = 0; i < m_rows; i++)
			{
				for(int j = 0; j < m_cols; j++)
				{
					// The source rows are read bottom to top, so grid row i is source row
					// m_rows-1-i. Any non-zero value becomes CELL_COLLISION.
					int content = initContent[z][m_rows-i-1][j];
					m_cells[z-1][i*m_cols+j] = content!=0?CELL_COLLISION:CELL_EMPTY;
				}
			}
		}
		
		// Inicializar la floor 
		m_floor	= new int[m_totalCells];
		for(int i = 0; i < m_rows; i++)
		{
			for(int j = 0; j < m_cols; j++)
			{
				// Floor values are kept as given. A 0 means there is no floor, and that cell is
				// also marked as a hole in the first collision layer.
				int content = initContent[0][m_rows-i-1][j];
				m_floor[i*m_cols+j] = content;
				
				if(content == 0)
				{
					m_cells[0][i*m_cols+j] = CELL_COLLISION_HOLE;
				}
			}
		}
		
		// Inicializar la matriz de AI
		m_matrixAI = new List<NodePathMatrix>();
		for(int i = 0; i < m_totalCells; i++)
		{
			m_matrixAI.Add(new NodePathMatrix());
		}
	}
	
	/// <summary>
	/// Places an empty-cell collider for every walkable or object cell, then a ring of out-of-board
	/// colliders one cell outside the grid.
	/// </summary>
	public void CreateMatrixColliders()
	{
		m_colliders = new List<GameObject>();
		
		// Inicializar la floor
		for(int z = 1; z < m_layers; z++)
		{
			for(int i = 0; i < m_rows; i++)
			{
				for(int j = 0; j < m_cols; j++)
				{
					int content = m_cells[z-1][i*m_cols+j];
					
					if(content == CELL_EMPTY || content == CELL_COLLISION_DYNAMIC || content == CELL_COLLISION_STATIC || content == CELL_COLLISION_CHEST)
					{
						// The cell centre is index*width + width/2. For example, with width 20,
						// cell 3 is centred at 70.
						Vector3 posCollider = new Vector3(i*m_cellWidth+m_cellWidth/2.0f, m_cellWidth/2.0f , j*m_cellHeight+m_cellWidth/2.0f);
						GameObject _col = (GameObject)Instantiate(WorldEngine.Instance.emptyCollider, posCollider, new Quaternion(0,0,0,0));		

						// InitPos receives (row, col, layer index) so the collider can refer back
						// to its grid cell.
						_col.GetComponent<EmptyCollider>().InitPos(new Vector3(i, j, z-1));
						this.m_colliders.Add(_col);
						
						Global.SetScale(_col, (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
						(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
						(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f);
					}
				}
			}
		}
		
		// Inicializar la floor 
		for(int z = 1; z < m_layers+1; z++)
		{
			for(int i = -1; i < m_rows+1; i++)
			{
				for(int j = -1; j < m_cols+1; j++)
				{
					// Only cells with index -1 or index equal to the size pass this test, which
					// gives a one-cell frame around the board.
					if(i >= m_rows || j >= m_cols || i < 0 || j < 0)
					{
						Vector3 posCollider = new Vector3(i*m_cellWidth+m_cellWidth/2.0f, m_cellWidth/2.0f, j*m_cellHeight+m_cellWidth/2.0f);
						GameObject _col = (GameObject)Instantiate(WorldEngine.Instance.outCollider, posCollider, new Quaternion(0,0,0,0));		
						this.m_colliders.Add(_col);
						Global.SetScale(_col, (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
						(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
						(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f);
					}
				}
			}
		}
	}
	
	// Crear un coliisiomador dinamico para una posicion X y Z
	// Siempre es estatico y no lo añadimos a la matriz
	public void CreateCollider(float _x, float _z)
	{
		float cellSize = GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale;
		int posGridX = (int)((_x)/cellSize);
		int posGridZ = (int)((_z)/cellSize);
		
		Vector3 posCollider = new Vector3(posGridX*m_cellWidth+m_cellWidth/2.0f, m_cellWidth/2.0f, posGridZ*m_cellHeight+m_cellWidth/2.0f);
		GameObject _col = (GameObject)Instantiate(WorldEngine.Instance.emptyCollider, posCollider, new Quaternion(0,0,0,0));
		_col.GetComponent<EmptyCollider>().InitPos(new Vector3(posGridX, posGridZ, 0));
		this.m_colliders.Add(_col);
		
		Global.SetScale(_col, (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
		(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
		(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f);
		
		// Actualizamos la floor de CLASE Pathfinding para IA
		m_cells[0][posGridX*m_cols+posGridZ] = CELL_EMPTY;
	}
	
	// Inicializar colisionadores de suelo
	public void CreateFloorColliders()
	{
		m_floorColliders = new List<GameObject>();
		for(int i = 0; i < m_rows; i++)
		{
			for(int j = 0; j < m_cols; j++)
			{
				int content = m_floor[i*m_cols+j];
				
				if(content == CELL_EMPTY)
				{
					Vector3 posCollider = new Vector3(i*m_cellWidth+m_cellWidth/2.0f, -(m_cellWidth/2.0f) , j*m_cellHeight+m_cellWidth/2.0f);
					GameObject _floorCol = (GameObject)Instantiate(WorldEngine.Instance.floorCollider, posCollider, new Quaternion(0,0,0,0));
					_floorCol.GetComponent<EmptyCollider>().InitFloor(new Vector3(i, j, 0));
					this.m_floorColliders.Add(_floorCol);
					Global.SetScale(_floorCol, (GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
						(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f, 
						(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale) / 2.0f);
				}
			}
		}
	}
	
	// Actualiza la malla
	public void UpdateCollisionMatrixX2()
	{
		// Inicializar la matriz de colisiones layer == 0
		for(int z = 1; z < m_layers; z++)
		{
			for(int i = 0; i < m_rows; i++)
			{
				for(int j = 0; j < m_cols; j++)
				{
					int _content = m_cells[z-1][i*m_cols+j];
					
					Vector3 posCell = new Vector3((i*m_cellWidth -0.5f) + m_cellWidth/2.0f , m_cellWidth/2.0f, (j*m_cellHeight-0.5f)+m_cellWidth/2.0f );
					
					foreach(GameObject o in WorldEngine.Instance.MyGameBoard.MyObjects)
					{
						if(o.tag == "OBJECT")
						{
							if(o.GetComponent<Collider>().bounds.Contains(posCell))
							{
								m_cells[z-1][i*m_cols+j] = CELL_COLLISION_DYNAMIC;
							}
						}else if(o.tag == "DOOR")
						{
							if(o.GetComponent<Collider>().bounds.Contains(posCell))
							{
								m_cells[z-1][i*m_cols+j] = CELL_COLLISION_DOOR; 
							}
						}else if(o.tag == "CHEST")
						{
							if(o.GetComponent<Collider>().bounds.Contains(posCell))
							{
								m_cells[z-1][i*m_cols+j] = CELL_COLLISION_CHEST; 
							}
						}else if(o.tag == "TRANSPORT")
						{
							// Transport bounds are tested at the object's own height, because the
							// default test height of half a cell may fall outside its collider.
							Vector3 posTransport = new Vector3((i*m_cellWidth-0.5f) + m_cellWidth/2.0f , o.transform.position.y, (j*m_cellHeight-0.5f)+m_cellWidth/2.0f );
							if(o.GetComponent<Collider>().bounds.Contains(posTransport))
							{
								m_cells[z-1][i*m_cols+j] = CELL_COLLISION_TRANSPORT; 
							}
						}
					}
				}
			}
		}
	}
	
	// Update matrix floor
	public void UpdateCollisionMatrixFloor()
	{}
	
	// Actualiza una casilla de la malla
	public void SetContentCollisionCell(Vector3 _posMatrix, int _content)
	{
		// _posMatrix.z is used directly as the m_cells layer index, with x as the row and y as the
		// column.
		m_cells[(int)_posMatrix.z][(int)(_posMatrix.x*m_cols+_posMatrix.y)] = _content;
	}
	
	// Actualiza una casilla de la malla
	public void SetContentCollisionFloor(Vector3 _posMatrix, int _content)
	{
		m_floor[(int)(_posMatrix.x*m_cols+_posMatrix.y)] = _content;
	}

	// Render debug
	public void RenderDebug()
	{
		// These values and the counters below are computed but not used by the drawing.
		int altura 			= 40; //Asset mas alto X2
		float anchoCelda 	= 20f;
		
		int num_cols_no_empty = 0;
		int num_cols_empty = 0;
		
		// Inicializar la matriz de colisiones layer == 0
		for(int z = 1; z < m_layers; z++)
		{
			for(int i = 0; i < m_rows; i++)
			{
				for(int j = 0; j < m_cols; j++)
				{
					int content = m_cells[z-1][i*m_cols+j];
					
					if(content != CELL_EMPTY)
					{
						Debug.DrawLine(new Vector3((i*m_cellWidth-0.5f)+m_cellWidth/2.0f, 1*GameLevelManager.Instance.FactorScale, (j*m_cellHeight-0.5f)+m_cellWidth/2.0f), new Vector3((i*m_cellWidth+0.5f)+m_cellWidth/2.0f, 20*GameLevelManager.Instance.FactorScale, (j*m_cellHeight+0.5f)+m_cellWidth/2.0f), Color.red);
						num_cols_no_empty++;
					}
					else
					{
						num_cols_empty++;
					}
				}
			}
		}
	}
	
	// Render debug
	public void RenderDebugFloor()
	{
		// Inicializar la matriz de colisiones layer == 0
		for(int i = 0; i < m_rows; i++)
		{
			for(int j = 0; j < m_cols; j++)
			{
				int content = m_floor[i*m_cols+j];
				
				if(content == CELL_EMPTY)
				{
					Debug.DrawLine(new Vector3((i*m_cellWidth-0.5f)+m_cellWidth/2.0f, 1*GameLevelManager.Instance.FactorScale, (j*m_cellHeight-0.5f)+m_cellWidth/2.0f), new Vector3((i*m_cellWidth+0.5f)+m_cellWidth/2.0f, 20*GameLevelManager.Instance.FactorScale, (j*m_cellHeight+0.5f)+m_cellWidth/2.0f), Color.red);
				}
			}
		}
	}
	
	#region Properties
	public int Cols
	{
		get { return m_cols; }
		set { m_cols = value; }
	}
	
	public int Rows
	{
		get { return m_rows; }
		set { m_rows = value; }
	}
	
	public int Height
	{
		get { return m_layers; }
		set { m_layers = value; }
	}
	
	public int TotalCells
	{
		get { return m_totalCells; }
		set { m_totalCells = value; }
	}
	
	public float CellWidth
	{
		get { return m_cellWidth; }
		set { m_cellWidth = value; }
	}
	
	public float CellHeight
	{
		get { return m_cellHeight; }
		set { m_cellHeight = value; }
	}
	
	public float xIni
	{
		get { return m_xIni; }
		set { m_xIni = value; }
	}
	
	public float yIni
	{
		get { return m_yIni; }
		set { m_yIni = value; }
	}
	
	public float zIni
	{
		get { return m_zIni; }
		set { m_zIni = value; }
	}
	#endregion Properties
	
	// Busqueda de un camino optimo del origen al destino con A*
	public int SearchAStar(int x_ori, int y_ori, int z_ori, int x_des, int y_des, int z_des, List<Vector3> _waypoints, bool _oneLayer, int[] _colliders)
	{
		return SearchAStar( x_ori,  y_ori,  z_ori,  x_des,  y_des,  z_des,  _waypoints,  _oneLayer,  _colliders, true, -1);
	}
	
	/// <summary>
	/// Returns 0 when origin equals destination, -1 when either end is blocked or no route is
	/// found, and otherwise the number of floorless cells on the route. Waypoints are added to
	/// _waypoints in world coordinates.
	/// </summary>
	public int SearchAStar(int x_ori, int y_ori, int z_ori, int x_des, int y_des, int z_des, List<Vector3> _waypoints, bool _oneLayer, int[] _colliders, bool _applyShortcuts, int _mask)
	{
		// Inicializamos los buffers de desde/antecesor
		m_sizeMatrix 		= 0;
		m_numCellsGenerated	= 0;		
		
		// Comprobamos que no sea un punto de origen y un punto de destino
		if(x_ori == x_des && y_ori == y_des && z_ori == z_des)
		{
			return 0;
		}
		else if(CheckCollidedContent(x_ori, y_ori, z_ori, _colliders) || CheckCollidedContent(x_des, y_des, z_des, _colliders))
		{
			return -1;
		}
		
		// Reset de las celdas
		for(int i = 0; i < m_totalCells; i++)
		{
			m_matrixAI[i].m_x						= -1;
			m_matrixAI[i].m_y						= -1;
			m_matrixAI[i].m_z						= -1;
			m_matrixAI[i].m_directionInitial 	= -1;
			m_matrixAI[i].m_hasBeenVisited		= -1;
			m_matrixAI[i].m_value				= 10000f;
			m_matrixAI[i].m_previousCell			= -1;
		}
		
		// Generamos el nodo incial
		m_sizeMatrix 						= 0;
		m_matrixAI[m_sizeMatrix].m_x 			= x_ori;
		m_matrixAI[m_sizeMatrix].m_y 			= y_ori;
		m_matrixAI[m_sizeMatrix].m_z 			= z_ori;
		m_matrixAI[m_sizeMatrix].m_hasBeenVisited	= 1;
		m_matrixAI[m_sizeMatrix].m_directionInitial = -1;
		
		// Si es un punto exacto de destino 
		if(x_des == -1 && y_des == -1 && z_des == -1)
		{
			m_matrixAI[m_sizeMatrix].m_value	= 0f;
		}else{
			m_matrixAI[m_sizeMatrix].m_value	= GetDistance(x_ori, y_ori, z_ori, x_des, y_des, z_des);
		}
		
		m_matrixAI[m_sizeMatrix].m_previousCell	= -1;

		// Bucle para calcular en limite de 
		for(;;)
		{
			// Hay que reiniciar para cada sector
			m_numCellsGenerated = 0;
			
			// Pasada de bucle safe
			if(m_sizeMatrix > m_totalCells-5)
			{
				return -1; // No existe
			}
			
			// Elemento de menor coste
			float lowerEstimatedScore = 100000000f;
			int indexLower = -1;
			
			// Obtener valor de la expansin optima para optimizacion
			for(int i = 0; i <= m_sizeMatrix; i++)
			{
				if(m_matrixAI[i].m_hasBeenVisited == 1 && m_matrixAI[i].m_value <= lowerEstimatedScore)
				{
					indexLower = i;
					lowerEstimatedScore = m_matrixAI[i].m_value;
				}
			}
			
			// Si no hay oferta
			if(indexLower == -1)
			{
				// No exite path
				return -1;
			}
			
			// Set as current node
			int current = indexLower;
			
			// Si hemos llegado a nuesto objetivo, reconstruimos el camino
			if(m_matrixAI[indexLower].m_x == x_des && m_matrixAI[indexLower].m_y == y_des && m_matrixAI[indexLower].m_z == z_des)
			{
				// Unreachable with indexLower already checked above. The path is rebuilt from the
				// destination node back to the start.
				List<Vector3> local_waypoints = new List<Vector3>();
			
				if(indexLower == -1)
				{
					return 0; //Si no existe
				}
				
				int hops = 0;
				int iterator = indexLower;
				Vector3 node = new Vector3(-1,-1,-1);
				Vector3 tileOut = new Vector3(0,0,0);
		
				// Desde la ultima posicin revisamos hacia atrs
				do{				
					// Actualizamos los datos de la celda
					tileOut.x = m_matrixAI[iterator].m_x;
					tileOut.y = m_matrixAI[iterator].m_y;
					tileOut.z = m_matrixAI[iterator].m_z;
					
					node.x = tileOut.x;
					node.y = tileOut.y;
					node.z = tileOut.z;
					
					int floorContent = this.GetFloorContent((int)tileOut.x, (int)tileOut.y);
					// Counts floorless cells on the route. This count is what the method returns.
					if(floorContent == CELL_EMPTY)
					{
						hops++;
					}
				
					// Create a path node for this tile, insert at beginning of array
					local_waypoints.Insert(0, new Vector3(node.x*m_cellWidth+m_cellWidth/2.0f, 
					GameLevelManager.Instance.FactorScale, 
					node.y*m_cellHeight+m_cellWidth/2.0f));
					
					iterator = m_matrixAI[iterator].m_previousCell;
				}while(iterator != 0 && iterator != CELL_OUT);
				
				
				// Markers from an earlier search are removed before new ones are made.
				this.ClearDotPaths();

				if(!_applyShortcuts)
				{
					for(int i = 0; i < local_waypoints.Count; i++)
					{
						Vector3 waypoint = local_waypoints[i];
						_waypoints.Add(new Vector3(waypoint.x, waypoint.y, waypoint.z));
					}
				}else{
					// Eliminamos pasos intermedios que se pueden realizar en linea recta
					int num_reducciones = 0;
					Vector3 posRevision = new Vector3();
					// The destination, also for a route of one step, where no check sets it.
					Vector3 posAnterior = local_waypoints[local_waypoints.Count - 1];
					
					Vector3 posWaypoint = new Vector3();
					int indexAnterior = -1;
					Vector3 posToRevision = new Vector3();
					
					// Walks the route from the destination back toward the start. Each kept point
					// is inserted at the front of _waypoints, so the list ends up in
					// start-to-destination order.
					do{
						// num_reducciones counts from the end: 0 is the destination and Count-1 is
						// the cell next to the origin.
						posToRevision = local_waypoints[local_waypoints.Count - (num_reducciones+1)];
						
						// No tengo en cuenta el ultimo
						if(num_reducciones < local_waypoints.Count-1)
						{							
							// Si anterior != -1
							if(indexAnterior == -1)
							{
								posRevision.x = posToRevision.x;
								posRevision.y = posToRevision.y;
								posRevision.z = posToRevision.z;
								
								posAnterior.x = posToRevision.x;
								posAnterior.y = posToRevision.y;
								posAnterior.z = posToRevision.z;
								
								// Also the last visible point, so a blocked first check keeps the
								// anchor rather than a zero point.
								posWaypoint.x = posToRevision.x;
								posWaypoint.y = posToRevision.y;
								posWaypoint.z = posToRevision.z;
								
								indexAnterior = num_reducciones;
							}else{
								bool freePath = false;									// Base, _mask
								// -1 means no layer mask is passed to the line-of-sight test.
								if(_mask == -1)
								{
									freePath = Global.CheckFreePath(posRevision, posToRevision);
								}else{
									freePath = Global.CheckFreePath(posRevision, posToRevision, new int[] { _mask });
								}
								// When the straight line from the anchor is blocked, both the
								// anchor and the last visible point are kept, and that last
								// visible point becomes the new anchor.
								if(!freePath)
								{
									Vector3 previousFree = new Vector3(posRevision.x, posRevision.y, posRevision.z);
									this.CreateDotPath(previousFree);
									
									Vector3 currentFree = new Vector3(posWaypoint.x, posWaypoint.y, posWaypoint.z);
									this.CreateDotPath(currentFree);
									
									// Contains prevents the same point from being added twice when
									// anchors repeat.
									if(!_waypoints.Contains(previousFree))
									{
										_waypoints.Insert(0, previousFree);
									}
									if(!_waypoints.Contains(currentFree))
									{
										_waypoints.Insert(0, currentFree);
									}
									posRevision.x = posWaypoint.x;
									posRevision.y = posWaypoint.y;
									posRevision.z = posWaypoint.z;
								}
								
								// Guardamos el prximo para la comparativa
								posWaypoint.x = posToRevision.x;
								posWaypoint.y = posToRevision.y;
								posWaypoint.z = posToRevision.z;
							}
						}else{
							// Para que al menos haya un elemento (OJO con el punto inicial por si acaso el coche = que el punto d
							if(_waypoints.Count == 0)
							{
								this.CreateDotPath(posAnterior);
								_waypoints.Insert(0, posAnterior);
							}
							// The point nearest the origin is always added as the first waypoint.
							Vector3 firstFree = new Vector3(posToRevision.x, posToRevision.y, posToRevision.z);
							this.CreateDotPath(firstFree);
							_waypoints.Insert(0, firstFree);
						}
						
						num_reducciones++;
					}while(num_reducciones < local_waypoints.Count);
					
				}

				return hops;
			}
			
			// Quitamos la casilla como visitada
			m_matrixAI[indexLower].m_hasBeenVisited = 0;
				
			// Explorar culaquier direccin al rededor de la casilla preferencial
			ChildGeneration(current, indexLower, m_matrixAI[current].m_x	, m_matrixAI[current].m_y+1	, m_matrixAI[current].m_z,	x_des, y_des, z_des, 200, _oneLayer, _colliders);// arriba
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x	, m_matrixAI[current].m_y+1	, m_matrixAI[current].m_z-1, x_des, y_des, z_des, 200, _oneLayer, _colliders);// arriba layer+1
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x	, m_matrixAI[current].m_y+1	, m_matrixAI[current].m_z+1, x_des, y_des, z_des, 200, _oneLayer, _colliders);// arriba layer+1
			
			ChildGeneration(current, indexLower, m_matrixAI[current].m_x	, m_matrixAI[current].m_y-1	, m_matrixAI[current].m_z,	x_des, y_des, z_des, 100, _oneLayer, _colliders);// abajo
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x	, m_matrixAI[current].m_y-1	, m_matrixAI[current].m_z-1, x_des, y_des, z_des, 100, _oneLayer, _colliders);// abajo layer+1
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x	, m_matrixAI[current].m_y-1	, m_matrixAI[current].m_z+1, x_des, y_des, z_des, 100, _oneLayer, _colliders);// abajo layer+1
			
			ChildGeneration(current, indexLower, m_matrixAI[current].m_x-1	, m_matrixAI[current].m_y	, m_matrixAI[current].m_z,	x_des, y_des, z_des, 1, _oneLayer, _colliders);// izq
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x-1	, m_matrixAI[current].m_y	, m_matrixAI[current].m_z-1, x_des, y_des, z_des, 1, _oneLayer, _colliders);// izq layer+1
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x-1	, m_matrixAI[current].m_y	, m_matrixAI[current].m_z+1, x_des, y_des, z_des, 1, _oneLayer, _colliders);// izq layer+1
			
			ChildGeneration(current, indexLower, m_matrixAI[current].m_x+1	, m_matrixAI[current].m_y	, m_matrixAI[current].m_z,	x_des, y_des, z_des, 2, _oneLayer, _colliders);// dcha
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x+1	, m_matrixAI[current].m_y	, m_matrixAI[current].m_z-1, x_des, y_des, z_des, 2, _oneLayer, _colliders);// dcha layer+1
			if(!_oneLayer) ChildGeneration(current, indexLower, m_matrixAI[current].m_x+1	, m_matrixAI[current].m_y	, m_matrixAI[current].m_z+1, x_des, y_des, z_des, 2, _oneLayer, _colliders);// dcha layer+1
		}
	}
	
	/// Devuelve la posicion de un hijo si no esta ni visitado ni ocupado por contenido
	private int GetCorrectChild(int pos_x, int pos_y, int pos_z, int sizeMatrix, bool _oneLayer, int[] _colliders)
	{
		// Limite no se ha pasado		
		if(pos_x < 0 || pos_x >= m_rows)
		{
			return 0;
		}
		else if(pos_y < 0 || pos_y >= m_cols)
		{
			return 0;
		}
		else if(pos_z < 0 || pos_z >= m_layers-1)
		{
			return 0;
		}
		
		// Contenido de la celda
		int cell_content = this.GetCellContent(pos_x, pos_y, pos_z);
		int floorContent = this.GetFloorContent(pos_x, pos_y);
		
		// Comprobar si la casilla ya contiene algo
		if(!CheckCollidedContent(cell_content, _colliders))
		{
			// Visitar la cola
			for(int i = 0; i <= sizeMatrix; i++)
			{
				if(m_matrixAI[i].m_x == pos_x && m_matrixAI[i].m_y == pos_y && m_matrixAI[i].m_z == pos_z)
				{
					return 0;
				}
			}
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// i is the parent index and sbusq is the node being expanded; both callers pass the same
	/// value. Children inherit the first step direction taken from the start.
	/// </summary>
	private void ChildGeneration(int i, int sbusq, int x, int y, int z, int x_des, int y_des, int z_des, int dirInitial, bool _oneLayer, int[] _colliders)
	{
		int pos_x = x;
		int pos_y = y;
		int pos_z = z;
		int directionInitial = -1;				
		
		// Si pasa la correcicion de hijo
		if(GetCorrectChild(pos_x, pos_y, pos_z, m_sizeMatrix, _oneLayer, _colliders) == 1)
		{
			// Cogemos la direccion inicial o propagamos la nueva a los hijos
			if(m_matrixAI[sbusq].m_directionInitial == -1)
			{
				directionInitial = dirInitial;
			}else{
				directionInitial = m_matrixAI[sbusq].m_directionInitial;
			}
			
			// Insertamos el nodo
			m_sizeMatrix++;
			m_matrixAI[m_sizeMatrix].m_x					= pos_x;
			m_matrixAI[m_sizeMatrix].m_y					= pos_y;
			m_matrixAI[m_sizeMatrix].m_z					= pos_z;
			m_matrixAI[m_sizeMatrix].m_hasBeenVisited		= 1;
			m_matrixAI[m_sizeMatrix].m_directionInitial	= directionInitial;
					
			// Si es un punto exacto de destino 
			if(x_des == -1 && y_des == -1 && z_des == -1)
			{
				m_matrixAI[m_sizeMatrix].m_value	= 0f;
			}else{
				// A child's score is the hop count of its parent chain. No estimate of the
				// distance to the destination is added.
				m_matrixAI[m_sizeMatrix].m_value	= GetHops(i);
			}

			// Asignamos desde donde viene
			m_matrixAI[m_sizeMatrix].m_previousCell	= i;
			
			// Nueva celda expandida
			m_numCellsGenerated++;
		}

	}
}

// Estructura de datos de un nodo -> un nodo == una posicion en el grid
public class PathNodeFixed
{
	public int IndexWaypoint; // Posicion del nodo en el grid
	public int[] Waypoints; // Lista de nodos
	public int Examinado;
	public float Score; // valor asignado en funcion de la distancia
	public int Hops;
	
	public PathNodeFixed()
	{
		IndexWaypoint = -1;
		Waypoints = null;
		Examinado = -1;
		Score = 100000; // infinito
		Hops = 0;
	}
	
	/// <summary>
	/// Copies the given waypoint list and appends indexWaypoint, so each node holds the full path
	/// to itself. A null list starts a new path with just this index.
	/// </summary>
	public void Setup(int indexWaypoint, int[] waypoints, int examinado, float score, int hops)
	{
		IndexWaypoint = indexWaypoint;
		
		if(waypoints == null)
		{
			Waypoints = new int[1];
			Waypoints[0] = indexWaypoint;
		}else{
			Waypoints = new int[waypoints.Length+1];
			Array.Copy(waypoints, Waypoints, waypoints.Length);
			Waypoints[waypoints.Length] = indexWaypoint;
		}
		
		Examinado = examinado;
		Score = score;
		Hops = hops;
	}
	
	public void Reset()
	{
		IndexWaypoint = -1;
		Waypoints = null;
		Examinado = -1;
		Score = 100000; // infinito
		Hops = 0;
	}
}
