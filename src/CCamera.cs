using UnityEngine;

using System;

public class CCamera : Actor
{
	#region CONSTANTS

	// The different states the Camera can be in
	public const int STATE_LOAD = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_ROTATION = 2;
	public const int STATE_ZOOM_IN = 3;
	public const int STATE_ZOOM_OUT = 4;
	public const int STATE_CONTINUOUS_ROTATION = 5;
	public const int STATE_TRAVELLING = 6;

	// The differente modes that the camera can be
	public const int MODE_FIXED = 0;
	public const int MODE_FREE = 1;

	// The movement speed of the camera
	public const float SPEED_MOVE = 50.0f;

	// The rotation speed of the camera
	public const float SPEED_ROTATE = 1.2f;

	// The step of the mouse wheel
	public const float STEP_MOUSE_WHEEL = 40f;

	// The speed of rotation for the game over
	public const float SPEED_ROTATE_GAME_OVER = 0.2f;

	// The angle which the camera must rotate
	public const float ANGLE_ROTATION = 1.57f;

	// The limits for the zoom
	public const float LIMIT_RADIUS_BOTTOM = 70.0f;
	public const float LIMIT_RADIUS_TOP = 200.0f;

	// The ratio between the camera height and radius
	public const float FACTOR_HEIGHT_BY_RADIUS = 3;

	#endregion


	#region ATTRIBUTES

	// The camera
	private Camera m_camera;

	// The index of the camera rotation
	private int m_index_rotation = 1;

	// The current mode
	private int m_mode;

	// The current rotation goal
	private float m_rotation_goal;

	// The current rotation in radiants
	private float m_rotation = ANGLE_ROTATION;

	// The radius to follow the goal
	private float m_radius = 5.625f;

	// The height to follow the goal
	private float m_height = 16.875f;

	// The target to follow
	private Transform m_goal;

	// The position to follow, when the target is null
	private Vector3 m_goalReference;

	// The backup radius when entering in zoom out mode
	private float m_backupRadius = -1f;

	// Boolean to know if the zoom is finished
	// Could be for zoom in zoom out or reduce limit
	private bool m_isZoomFinished;

	// Indicates if the camera is at the closest 
	private bool m_bottomReached;

	// Indicates if the camera is at the furthest 
	private bool m_topReached;

	// The backup camera position
	private Vector3 m_backupCameraPosition = new Vector3(0.0f, 0.0f, 0.0f);

	// The current position to look at
	private Vector3 m_currentCameraTarget = new Vector3(0.0f, 0.0f, 0.0f);

	// Variable to store the time of the travelling camera
	private float m_timeCameraTravel;

	// The position to travel the camera
	private Vector3 m_positionTargetTravel;

	// The actor to travel the camera 
	private Actor m_actorTargetTravel;

	// The direction of the zoom
	private bool m_directionZoom = true;

	#endregion


	#region CONSTRUCTORS

	// Constructor
	public CCamera ()
	{
		ChangeState (STATE_IDLE);
	}

	#endregion


	#region GETTERS & SETTERS

	// The rotation index
	public int IndexRotation {
		// Counts quarter turns from 0 to 3 and wraps at both ends; it is kept apart from
		// m_rotation, which keeps growing past a full turn.
		get{ return(m_index_rotation); }
		set { m_index_rotation = value; }
	}
	
	// The current mode
	public int Mode {
		get {
			return(m_mode);
		}
		set { 
			m_mode = value;
			// Takes a snapshot of the goal's position, so MODE_FREE orbits the point where the
			// goal stood when the mode was set. m_goal must already be assigned, or this throws.
			m_goalReference = new Vector3 (m_goal.transform.position.x, m_goal.transform.position.y, m_goal.transform.position.z);
		}
	}

	// The camera
	public Camera MyCamera {
		get {
			return (m_camera);
		}
		set {
			m_camera = value;
			// The rect is given in normalized viewport units, so 1000 by 1000 is clamped by Unity
			// and the camera fills the whole screen.
			m_camera.rect = new Rect (0, 0, 1000, 1000);
		}
	}

	// The camera target
	public Transform Goal {
		get { return m_goal; }
		set { 
			m_goal = value;
			// Refreshes the frozen reference at the same time, so a later switch to MODE_FREE
			// starts from the new goal.
			m_goalReference = new Vector3 (m_goal.transform.position.x, m_goal.transform.position.y, m_goal.transform.position.z);
		}
	}

	// Indicates if the camera has finished the zoom in or zoom out
	// Could be use also if the limit has been reduce
	public bool IsZoomFinished {
		get { return m_isZoomFinished; }
		set { m_isZoomFinished = value; }
	}

	// Indicates whether the camera is at its furthest distance
	public bool TopReached {
		get { return m_topReached; }
	}

	// Indicates whether the camera is at its closest distance
	public bool BottomReached {
		get { return m_bottomReached; }
	}

	// The radius 
	public float Radius {
		get { return (m_radius); }
		set { m_radius = value; }
	}

	// The height
	public float Height {
		get { return (m_height); }
		set { m_height = value; }
	}

	#endregion


	#region FUNCTIONS

	// Method to init the radius
	public void InitRadius()
	{
		// The zoom limits scale with the level, so the radius starts at the closest allowed
		// distance. With a FactorScale of 1 the radius is 70 and the height is 210.
		m_radius = CCamera.LIMIT_RADIUS_BOTTOM*GameLevelManager.Instance.FactorScale;
		m_height = CCamera.FACTOR_HEIGHT_BY_RADIUS * m_radius;
	}

	// Method to start the camera
	public void Start ()
	{
	}

	// Method to unload
	public override void Destroy ()
	{
		m_goal = null;
		m_camera = null;

		base.Destroy ();
	}

	// Method to move by arrow keys the camera
	private void MoveByArrowKeys ()
	{
		if (Input.GetKey (KeyCode.DownArrow)) {
			m_camera.transform.Translate (0, 0, -(SPEED_MOVE * Time.deltaTime));
		}
		
		if (Input.GetKey (KeyCode.UpArrow)) {
			m_camera.transform.Translate (0, 0, +(SPEED_MOVE * Time.deltaTime));
		}
		
		if (Input.GetKey (KeyCode.LeftArrow)) {
			m_camera.transform.Rotate (0, (SPEED_MOVE * Time.deltaTime), 0);
		}
		
		if (Input.GetKey (KeyCode.RightArrow)) {
			m_camera.transform.Rotate (0, -(SPEED_MOVE * Time.deltaTime), 0);
		}
	}

	public void RotateCameraLeft ()
	{
		// A turn can only start from rest. This stops m_rotation_goal from being overwritten in
		// the middle of a rotation or a zoom.
		if (m_state != STATE_IDLE) {
			return;
		}

		// The goal is measured from the current angle, so rotations add up. After two left turns
		// m_rotation is about 1.57 - 3.14 = -1.57 rad.
		m_rotation_goal = m_rotation;
		m_rotation_goal -= ANGLE_ROTATION;

		m_index_rotation--;
		if (m_index_rotation < 0) {
			m_index_rotation = 3;
		}

		Debug.Log ("Camera angle=" + m_index_rotation);
		ChangeState (STATE_ROTATION);
		// The world is paused in its camera rotation state until RotateCameraToGoal finishes and
		// sends it to STATE_WAKE_UP.
		WorldEngine.Instance.ChangeState (WorldEngine.STATE_ROTATION_CAMERA);
	}
	
	public void RotateCameraRight ()
	{
		if (m_state != STATE_IDLE) {	
			return;
		}
		
		m_rotation_goal = m_rotation;
		m_rotation_goal += ANGLE_ROTATION;
		
		m_index_rotation++;
		if (m_index_rotation >= 4) {
			m_index_rotation = 0;
		}
		
		ChangeState (STATE_ROTATION);
		Debug.Log ("Camera angle=" + m_index_rotation);
		WorldEngine.Instance.ChangeState (WorldEngine.STATE_ROTATION_CAMERA);
	}
	
	// Method to zoom the world 
	public void ZoomWorld (float _gap, float _delta, float _step)
	{
		// We are on zoom out
		if (_delta < 0) {
			// Growth only stops once the radius has already reached the limit, so the last step
			// can overshoot it by up to one frame's increment.
			if (m_radius < LIMIT_RADIUS_TOP*GameLevelManager.Instance.FactorScale) {
				// The step is spread over time. With _step 10 at 60 fps, the radius grows by about
				// 0.028 per frame.
				m_radius += _step * Time.deltaTime / 6;
				m_height = FACTOR_HEIGHT_BY_RADIUS * m_radius;
			} else {
				m_topReached = true;
			}
			// Moving in one direction always clears the flag for the opposite limit. Zooming
			// depends on this to bounce between the two limits.
			m_bottomReached = false;
		}
		
		// We are on zoom in
		if (_delta > 0) {
			if (m_radius > LIMIT_RADIUS_BOTTOM*GameLevelManager.Instance.FactorScale) {
				m_radius -= _step * Time.deltaTime / 6;
				m_height = FACTOR_HEIGHT_BY_RADIUS * m_radius;
			} else {
				m_bottomReached=true;
			}
			m_topReached = false;
		}
	}
	
	// Method to call the user camera
	private void AskForCameraChange ()
	{
		// Only during game over does the scroll wheel rescale the map instead of moving the
		// camera. Scrolling down enlarges ScaleMap.
		if (WorldEngine.Instance.State == WorldEngine.STATE_GAME_OVER) {
		
			// Ask for a zoom in
			if (Input.GetAxis ("Mouse ScrollWheel") < 0) {
				GameMapManager.Instance.ScaleMap += SPEED_ROTATE_GAME_OVER * Time.deltaTime;
			}
			
			// Ask for a zoom out
			if (Input.GetAxis ("Mouse ScrollWheel") > 0) {
				GameMapManager.Instance.ScaleMap -= SPEED_ROTATE_GAME_OVER * Time.deltaTime;
			}
		}
	}

	// Method to rotation to the goal
	private void RotateCameraToGoal ()
	{
		// The step always moves toward the goal. Because it snaps inside 0.1 rad, a step of 1.2
		// rad/s needs a frame shorter than about 0.16 s to avoid swinging past the goal.
		if (m_rotation < m_rotation_goal) {
			m_rotation += SPEED_ROTATE * Time.deltaTime;
		} else {
			m_rotation -= SPEED_ROTATE * Time.deltaTime;
		}
		
		// Comparing absolute values assumes the angle and its goal have the same sign. A goal of
		// -0.01 is taken as reached from +0.01 as well.
		if (Math.Abs (Math.Abs (m_rotation) - Math.Abs (m_rotation_goal)) <= 0.1) {
			m_rotation = m_rotation_goal;

			// Restore initial state
			ChangeState (STATE_IDLE);
			WorldEngine.Instance.ChangeState (WorldEngine.STATE_WAKE_UP);
		}
	}

	// Method to rotation forever
	private void RotateForever ()
	{
		// There is no wrap, so the angle grows without limit. Cos and Sin keep the orbit correct
		// regardless.
		m_rotation += SPEED_ROTATE_GAME_OVER * Time.deltaTime;
	}

	// Method to set the camera 
	private void SetCamera ()
	{
		float px=0;
		float pz=0;

		switch (m_mode) {
		case MODE_FIXED:
				// Orbits on a circle in the XZ plane around the goal. The camera height is
				// absolute and is not added to the goal's y.
				px = m_goal.transform.position.x + m_radius * (float)Math.Cos (m_rotation);
				pz = m_goal.transform.position.z + m_radius * (float)Math.Sin (m_rotation);	
				m_currentCameraTarget.x = m_goal.transform.position.x;
				m_currentCameraTarget.z = m_goal.transform.position.z;
				Global.SetPosition(m_camera.transform, new Vector3 (px, m_height, pz));
				Global.LookAtTarget(m_camera.transform, m_goal.transform);
				break;
		
		case MODE_FREE:
				px = m_goalReference.x + m_radius * (float)Math.Cos(m_rotation);
				pz = m_goalReference.z + m_radius * (float)Math.Sin(m_rotation);		
				m_currentCameraTarget.x = m_goalReference.x;
				m_currentCameraTarget.z = m_goalReference.z;
				Global.SetPosition(m_camera.transform, new Vector3 (px, m_height, pz));
				Global.LookAtTarget(m_camera.transform, m_goalReference);
				break;
		}
	}

	// Method to execute the travelling camera
	private void SetTravellingCamera ()
	{
		// The camera target eases a tenth of the remaining distance each frame. A gap of 100
		// becomes 90, then 81, and so on. This depends on frame rate, not on time.
		float px;
		float pz;

		float gap = 10.0f;

		m_timeCameraTravel -= Time.deltaTime;
		// While the timer is positive the camera glides toward the travel target. Once it runs out
		// the camera glides back to the player.
		if (m_timeCameraTravel <= 0) {
			m_currentCameraTarget.x += (WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position.x - m_currentCameraTarget.x) / gap;
			m_currentCameraTarget.z += (WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position.z - m_currentCameraTarget.z) / gap;
			px = m_currentCameraTarget.x + m_radius * (float)Math.Cos(m_rotation);
			pz = m_currentCameraTarget.z + m_radius * (float)Math.Sin(m_rotation);
			Global.SetPosition(m_camera.transform, new Vector3 (px, m_height, pz));
			Global.LookAtTarget(m_camera.transform, m_currentCameraTarget);
			
			// Input is disabled again for two more seconds after the camera heads back, then it is
			// restored.
			if (m_timeCameraTravel <= -2) {
				WorldEngine.Instance.Interaction = true;
				ChangeState (STATE_IDLE);
			}
		} else if(m_actorTargetTravel != null) {
			m_currentCameraTarget.x += (m_actorTargetTravel.Character.transform.position.x - m_currentCameraTarget.x) / gap;
			m_currentCameraTarget.z += (m_actorTargetTravel.Character.transform.position.z - m_currentCameraTarget.z) / gap;
			px = m_currentCameraTarget.x + m_radius * (float)Math.Cos(m_rotation);
			pz = m_currentCameraTarget.z + m_radius * (float)Math.Sin(m_rotation);
			Global.SetPosition(m_camera.transform, new Vector3 (px, m_height, pz));
			Global.LookAtTarget(m_camera.transform, m_currentCameraTarget);	
		} else {
			m_currentCameraTarget.x += (m_positionTargetTravel.x - m_currentCameraTarget.x) / gap;
			m_currentCameraTarget.z += (m_positionTargetTravel.z - m_currentCameraTarget.z) / gap;
			px = m_currentCameraTarget.x + m_radius * (float)Math.Cos(m_rotation);
			pz = m_currentCameraTarget.z + m_radius * (float)Math.Sin(m_rotation);
			Global.SetPosition(m_camera.transform, new Vector3 (px, m_height, pz));
			Global.LookAtTarget(m_camera.transform, m_currentCameraTarget);	
		}
	}

	
	// Method to check if the mouse click on cell
	public GameObject CheckMouseCellCollision ()
	{
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		hit = new RaycastHit ();
		if (Physics.Raycast (ray, out hit, Mathf.Infinity)) {
			return hit.collider.gameObject;
		}
		return null;
	}

	// Method to enter the Zoom in mode
	public void GoZoomIn ()
	{
		m_isZoomFinished = false;
		// Stores the radius from before the zoom in, so GoZoomOut zooms back to that same
		// distance.
		m_backupRadius = m_radius;
		ChangeState (STATE_ZOOM_IN);
	}
	
	// Method to enter the Zoom out mode
	public void GoZoomOut ()
	{
		m_isZoomFinished = false;
		ChangeState (STATE_ZOOM_OUT);
	}
		
	// Method to zooming
	public void Zooming ()
	{
		// Swings between the zoom limits. Each limit flag reverses the direction once it is set.
		if (m_directionZoom) {
			ZoomWorld(0, -1.0f, 10);
			if (m_topReached) {
				m_directionZoom = false;
			}
		} else {
			ZoomWorld(0, 1.0f, 10);
			if (m_bottomReached) {
				m_directionZoom = true;
			}
		}
	}

	// Method to enter the continuous rotation mode
	public void GoContinuousRotation ()
	{
		ChangeState (STATE_CONTINUOUS_ROTATION);
	}

	// Method to enter the travelling camera mode
	public void SetTravellingCamera (float _timeCameraTravel, Vector3 _position)
	{
		// Asking again for the same point during its travel does nothing, so a second request does
		// not restart the timer.
		if (m_state == STATE_TRAVELLING && m_actorTargetTravel == null && m_positionTargetTravel.Equals (_position)) {
			return;
		}
		m_timeCameraTravel = _timeCameraTravel;
		m_actorTargetTravel = null;
		m_positionTargetTravel = Global.ClonePoint(_position); 

		m_backupCameraPosition = Global.ClonePoint(m_currentCameraTarget);

		ChangeState (STATE_TRAVELLING);

		WorldEngine.Instance.Interaction = false;
	}

	// Method to enter the travelling camera mode
	public void SetTravellingCamera (float _timeCameraTravel, Actor _actor)
	{
		// The same actor is ignored while the camera still travels to it. The position overload sets
		// the actor to null, which makes the two kinds of target exclusive.
		if (m_state == STATE_TRAVELLING && m_actorTargetTravel == _actor) {
			return;
		}
		m_timeCameraTravel = _timeCameraTravel;
		m_actorTargetTravel = _actor;
		// A zero point marks the actor form; the position check skips it while the actor is set.
		m_positionTargetTravel = Global.ClonePoint(Vector3.zero); 
		
		m_backupCameraPosition = Global.ClonePoint(m_currentCameraTarget);
		
		ChangeState (STATE_TRAVELLING);

		WorldEngine.Instance.Interaction = false;
	}

	// Method to update the camera
	public void UpdateFixedGoal ()
	{
		switch (m_state) {
	
		case STATE_IDLE:
			AskForCameraChange ();
			SetCamera ();
			break;

		case STATE_ROTATION:
			RotateCameraToGoal ();
			SetCamera ();
			break;
		
		// The zoom in state
		case STATE_ZOOM_IN:
			if (m_radius > LIMIT_RADIUS_BOTTOM*GameLevelManager.Instance.FactorScale) {
				m_isZoomFinished = false;
				// The speed scales with the level, like the limits. The radius can end up to one
				// frame's step below the bottom limit.
				m_radius -= 150f*GameLevelManager.Instance.FactorScale * Time.deltaTime;
				m_height = FACTOR_HEIGHT_BY_RADIUS * m_radius;			
			} else {
				m_isZoomFinished = true;
			}
			SetCamera ();
			break;

		// The zoom out state
		case STATE_ZOOM_OUT:
			// If GoZoomIn was never called, m_backupRadius is still -1, so the zoom out finishes
			// on its first frame.
			if (m_radius < m_backupRadius) {
				m_isZoomFinished = false;
				m_radius += 150f*GameLevelManager.Instance.FactorScale * Time.deltaTime;
				m_height = FACTOR_HEIGHT_BY_RADIUS * m_radius;			
			} else {
				m_isZoomFinished = true;
			}
			SetCamera ();
			break;

		// The zoom continous rotation state
		case STATE_CONTINUOUS_ROTATION:
			RotateForever();
			SetCamera ();
			break;

		// The travelling state
		case STATE_TRAVELLING:
			SetTravellingCamera ();
			break;
		}	
	}

	// Method to update the free camera
	public void UpdateFreeGoal ()
	{
		switch (m_state) {
			
			// The idle state
			case STATE_IDLE:
				AskForCameraChange ();
				SetCamera ();
				break;
			
			// The rotation state
			case STATE_ROTATION:
				RotateCameraToGoal ();
				SetCamera ();
				break;
			
			// The zoom in and zoom out states
			case STATE_ZOOM_IN:
			case STATE_ZOOM_OUT:
				// The radius changes as in MODE_FIXED, and SetCamera orbits the frozen reference.
				// Travelling has no case here, so the camera freezes in that state.
				UpdateFixedGoal ();
				break;
			
			// The zoom continous rotation state
			case STATE_CONTINUOUS_ROTATION:
				RotateForever ();
				SetCamera ();
				break;
			}
	}


	// Method to run
	public override void Logic ()
	{
		base.Logic();

		switch (m_mode) {
	
		case MODE_FIXED:
				UpdateFixedGoal ();
				break;
		
		case MODE_FREE:
				UpdateFreeGoal ();
				break;
		}
	}

	#endregion
}
