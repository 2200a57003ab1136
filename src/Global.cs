/*
 * Holds game-wide constants, static state shared between scenes, and static Unity helpers for
 * movement, steering, raycast checks, grid pathfinding queries, a circle overlay and time
 * formatting. Most movement helpers read the Input axes and scale by the frame time, so each call
 * moves by one frame's worth. The steering methods (LogicAlineation, LogicAlineationPure,
 * LookAtAlineation) take a goal laid out as (x, world z, height). They find which side of the
 * facing line the goal lies on with AskDirectionPoint, turn the actor's Yaw (in degrees) by a
 * step, and may then move it through its Rigidbody or CharacterController. CheckIsTherePathfinding
 * maps world positions to cells through GameLevelManager.Instance and asks
 * PathFindingMatrix.Instance for a route.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;
using System;

public class Global
{
	public const string BASE_NAME = "STEALHEz";
	
	public static bool UNLOCK_ALL_LEVELS = false;
	
	public const string FIRST_GAME = "FIRST_GAME";

	public static bool SHOW_LOGO_ZENRIVIK = true;

	public const bool OPTIMAL_MODE = true;

	public const bool ENABLE_YOUTUBE_BY_EXTERNAL = true;

    public const bool NEWGROUNDS = true;

    public const string VERSION = "1.05";
    


    public const bool ENABLE_HELP_RETARDS = false;

    public static bool AskToGoToMenusPlay = false;
	
	public static bool IsReplay { get { return m_isReplay; } set { m_isReplay = value; } }

	/// <summary>
	/// Static fields like these keep their values across scene loads for the whole run, because
	/// they belong to the class rather than to a scene object, and any script can change them
	/// through the public setters.
	/// </summary>
	private static string m_level = "level_0.txt";
	public static string Level { get { return m_level; } set { m_level = value; } }

	private static bool m_isReplay = false;
	
	private static int m_timesFailedLevel = 0;
	public static int TimesFailedLevel { get { return m_timesFailedLevel; } set { m_timesFailedLevel = value; } }

	public const bool DEBUG_MODE = false;
	
	public const float MY_GRAVITY = -50.0f;
	
	public const bool MODE_CAMERA_FREE = false;
	
	public const int DEFAULT_HEIGHT = 740;
	public const float TIME_TO_ACTION_ITEM = 0.3f;
	
	public const bool UNLOCK_FOR_REAL = false;

	public const int TOTAL_NUMBER_OF_LEVELS = 65;
	
	//RECOVER TREASURES FROM GHOSTS (1 HOUR) 3600
	public const int TIME_RECOVER_TREASURES = 3600;

	// Constantes de etiquetas

	public const string CAMERA_TAG = "MainCamera";
	/// <summary>
	/// These must equal tags defined in the Unity project, because a GameObject's tag, such as the
	/// one GetTagCollisionPath returns, can only hold a defined tag.
	/// </summary>
	public const string PLAYER_TAG = "PLAYER";
	public const string ENEMY_TAG = "ENEMY";
	
	public const string COLLIDER_TAG = "MyCollider";
	public const string OUTCOLLIDER_TAG = "OutCollider";
	
	public const string WALL_TAG = "WALL";
	public const string FLOOR_TAG = "FLOOR";
	
	public const string HOLE_TAG = "HoleCollider";
	
	public const string CHILDREN_OF_GROUP = "ChildrenOfGroup";
	
	public const int COLLIDER_LAYER = 99999;
	
	// Game name
	public const string GAME_ENGINE = "Engine";

	public const float SCALE_CHARS = 6.0f;
	
	// Direction posible (relative matrix)
	public const int DIRECTION_LEFT = 1;
	public const int DIRECTION_RIGHT = 2;
	/// <summary>
	/// Horizontal codes (1, 2) and vertical codes (100, 200) use separate values, and NONE is -1,
	/// so one int can carry either axis. GetDirection, MoveDirection and IsChangeDirection all
	/// switch on these exact values.
	/// </summary>
	public const int DIRECTION_UP = 100;
	public const int DIRECTION_DOWN = 200;
	public const int DIRECTION_NONE = -1;
	// The push directions of a block: GetDirection(block, pusher) gives the pusher's side along x
	// (the board's x is mirrored) and the push along z, so LEFT and RIGHT swap the values.
	public const int LEFT = DIRECTION_RIGHT;
	public const int RIGHT = DIRECTION_LEFT;
	public const int UP = DIRECTION_UP;
	public const int DOWN = DIRECTION_DOWN;
	
	// Configuracions audio
	public const string KEY_SOUND = "KEY_SOUND";
	public const float VOLUME_GAME_MELODY = 0.4f;

	// Configuracions pantalla completa
	public const string KEY_FULLSCREEN = "KEY_FULLSCREEN";
	
	//Level Info
	private static bool m_sound = true;
	public static bool Sound { get { return m_sound; } set { m_sound = value; } }

	private static bool m_fullscreen = true;
	public static bool Fullscreen { get { return m_fullscreen; } set { m_fullscreen = value; } }
	
	private static string m_indexNextLevel = "level_0.xml";
	public static string IndexNextLevel { get { return m_indexNextLevel; } set { m_indexNextLevel = value; } }

	private static int m_indexNextDoor = -1;
	/// <summary>
	/// The setter copies the old value into m_indexBackupDoor before overwriting it, so
	/// IndexBackupDoor holds the value from before the latest set. Example: setting 3 then 5 leaves
	/// IndexNextDoor 5 and IndexBackupDoor 3, and setting 5 again makes both 5.
	/// </summary>
	public static int IndexNextDoor { get { return m_indexNextDoor; } set { m_indexBackupDoor = m_indexNextDoor; m_indexNextDoor = value; } }
	
	private static int m_indexBackupDoor = -1;
	public static int IndexBackupDoor {  get { return m_indexBackupDoor; } }

	private static bool m_firstPlay = true;
	public static bool FirstPlay { get { return m_firstPlay; } set { m_firstPlay = value; } }

	private static int m_counterUnlockLevel = 0;
	public static int CounterUnlockLevel { get { return m_counterUnlockLevel; } set { m_counterUnlockLevel = value; } }

	/**************************************************
	 * Public functions
	 **************************************************/
	
	// Funcion que devuelve la direccion de origen - destino.
	public static int GetDirection(Vector3 origin, Vector3 goal){
		// Picks the axis with the larger gap in the x-z plane and ignores y. A tie goes to the z
		// branch. Example: origin (0,0,0) and goal (3,0,1) give an x gap of 3 against a z gap of
		// 1, and origin.x - goal.x = -3, so the result is DIRECTION_LEFT. Equal positions give
		// DIRECTION_NONE.
		if (Mathf.Abs(origin.x - goal.x) > Mathf.Abs(origin.z - goal.z)){
			if (origin.x - goal.x < 0){
				return DIRECTION_LEFT;
			} else if (origin.x - goal.x > 0) {
				return DIRECTION_RIGHT;
			}
		} else {
			if (origin.z - goal.z > 0){
				return DIRECTION_UP;
			} else if (origin.z - goal.z < 0) {
				return DIRECTION_DOWN;
			}
		}
		return DIRECTION_NONE;
	}
	
	public static int GetDirection(Vector2 origin, Vector2 goal){
		// Tests x before y without comparing magnitudes, so any x difference wins and y decides
		// only when x is exactly equal. The x signs are the reverse of the Vector3 overload:
		// origin.x greater than goal.x gives DIRECTION_LEFT here.
		if (origin.x - goal.x > 0){
			return DIRECTION_LEFT;
		} else if (origin.x - goal.x < 0) {
			return DIRECTION_RIGHT;
		} if (origin.y - goal.y < 0){
			return DIRECTION_UP;
		} else if (origin.y - goal.y > 0) {
			return DIRECTION_DOWN;
		}
		return DIRECTION_NONE;
	}
	
	// Funcion que comprueba si una direccion ha cambiado de posicion
	public static bool IsChangeDirection(int currentDirection, int previousDirection){
		// True only for a turn between the horizontal and vertical axes. A reversal on the same
		// axis, such as LEFT to RIGHT, or any pair involving NONE, gives false.
		if (currentDirection == DIRECTION_LEFT || 
		    currentDirection == DIRECTION_RIGHT){
			if (previousDirection == DIRECTION_UP ||
			    previousDirection == DIRECTION_DOWN){
				return true;
			}
		}
		if (currentDirection == DIRECTION_UP || 
		    currentDirection == DIRECTION_DOWN){
			if (previousDirection == DIRECTION_LEFT ||
			    previousDirection == DIRECTION_RIGHT){
				return true;				
			}
		}
		return false;
	}
	
	// Funcion que devuelve una nueva posicion basandose en una orientacion
	public static Vector3 MoveDirection(Vector3 pos, int direction, int inc){
		// Steps inc whole units along x or z of a copy of pos. An unknown code, including NONE,
		// returns the copy unchanged. Example: (1,0,1) with DIRECTION_UP and inc 2 gives (1,0,3).
		Vector3 result = new Vector3(pos.x, pos.y, pos.z);
		switch (direction) {
			case DIRECTION_LEFT:
			 result.x -= inc;
			 break;
			case DIRECTION_RIGHT:
			 result.x += inc;
			 break;
			case DIRECTION_UP:
			 result.z += inc;
			 break;
			case DIRECTION_DOWN:
			 result.z -= inc;
			 break;
		}
		return result;
	}
	
	// Función que transladea un personaje
	public static void MoveTransform(Transform target, Vector3 _move){
		// Translate works in the target's local space by default, so _move is measured along the
		// object's own axes.
		target.Translate(_move);
	}
	
	public static Vector3 NextPosition(Transform target, float speed, float additionalYaw){
		// The yaw is negated because the Actor rotation helpers store eulerAngles.y as -Yaw. The
		// result lies one unit away in x-z, where angle 0 points to +x and positive angles turn
		// toward +z, plus additionalYaw in radians. Example: eulerAngles.y 90 gives -π/2, which
		// puts the point at position + (0,0,-1).
		float fYawRadians = -target.eulerAngles.y*Mathf.Deg2Rad;
		fYawRadians+=additionalYaw;
		return new Vector3(target.position.x+1f*Mathf.Cos(fYawRadians), target.position.y, target.position.z+1f*Mathf.Sin(fYawRadians));
	}
	
	public static void SetPosition(Transform target, Vector3 newPosition){
		target.transform.position = newPosition;
	}
	
	public static void SetRotation(Transform target, float _angleX, float _angleY, float _angleZ){
		target.transform.eulerAngles = new Vector3(_angleX, _angleY, _angleZ);
	}
	
	public static void SetRotation(Actor _target, Vector3 newPosition){
		// Yaw is the bearing in degrees in the x-z plane, atan2(dz, dx), with 0 toward +x. It is
		// negated into eulerAngles.y because a positive Unity y rotation turns clockwise seen from
		// above, while atan2 turns counterclockwise. Example: character at the origin and point
		// (0,0,1) give Yaw 90 and eulerAngles.y -90.
		_target.Yaw = (Mathf.Atan2((newPosition.z - _target.Character.transform.position.z), (newPosition.x - _target.Character.transform.position.x))*Mathf.Rad2Deg);
		_target.Character.transform.eulerAngles = new Vector3(0, -_target.Yaw, 0);
	}

	public static void SetScale(GameObject obj, Vector3 _size){ SetScale(obj, _size.x, _size.y, _size.z); }
	public static void SetScale(GameObject obj, float x, float y, float z){
		obj.transform.localScale = new Vector3(x, y, z);
		// After scaling, a BoxCollider's center is reset to zero so the box sits on the pivot. Its
		// size is left alone and scales with the transform.
		if (obj.GetComponent<BoxCollider>() != null){
			BoxCollider myBox = (BoxCollider)obj.GetComponent<Collider>();
			myBox.center = Vector3.zero;
		}
	}
	public static void SetScale(Transform _obj, float x, float y, float z){ _obj.localScale = new Vector3(x, y, z); }

	// Funcion que mueve un objeto 
	public static void Move(Transform target, Vector3 shift){
		// shift is treated as units per second. Multiplying each component by smoothDeltaTime
		// turns it into this frame's step. Example: shift (0,0,5) at 0.02 s moves 0.1 along z.
		target.transform.position = new Vector3(target.transform.position.x + shift.x*Time.smoothDeltaTime, 
			                                    target.transform.position.y + shift.y*Time.smoothDeltaTime,
			                                    target.transform.position.z + shift.z*Time.smoothDeltaTime);
	}
	
	public static void MoveAroundOriented(Transform target, float speedMovement, float speedRotation){
		// Both axes use speedMovement. Translate works in local space, so Vertical moves along the
		// object's forward and Horizontal moves it sideways: the object strafes instead of
		// turning.
		float translation = speedMovement * Time.smoothDeltaTime * Input.GetAxis("Vertical");
		float rotation = speedMovement * Time.smoothDeltaTime * Input.GetAxis("Horizontal");
		target.transform.Translate(Vector3.forward * translation);
        target.transform.Translate(Vector3.right * rotation);
	}
	
	public static void MoveAroundKeys(Transform target, float speedMovement){
		float translation = speedMovement * Input.GetAxis("Vertical");
		float rotation = speedMovement * Input.GetAxis("Horizontal");
		Vector3 newPos = new Vector3(target.position.x, target.position.y, target.position.z);
		// Uses world axes, with Horizontal on x and Vertical on z, whatever the object's rotation.
		newPos.x += rotation * Time.smoothDeltaTime;
		newPos.z += translation * Time.smoothDeltaTime;
		target.transform.position = newPos;
	}
	
	public static void MoveWithVelocity(GameObject target, float speedMovement){
		
		float translation = speedMovement * Input.GetAxis("Vertical");
		float rotation = speedMovement * Input.GetAxis("Horizontal");
		Vector3 newPos = new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.z);
		newPos.x += rotation * Time.smoothDeltaTime;
		newPos.z += translation * Time.smoothDeltaTime;
		
		// Dividing the displacement by the same smoothDeltaTime gives back speedMovement times the
		// axis value, which is set directly as the velocity. Example: speed 4 with full Vertical
		// gives velocity z 4. The Rigidbody's own y velocity is kept, so falling and jumping carry
		// on.
		Vector3 velocity = (newPos - target.transform.position) / Time.smoothDeltaTime;
		target.GetComponent<Rigidbody>().velocity = new Vector3(velocity.x, target.GetComponent<Rigidbody>().velocity.y, velocity.z);
	}
	
	public static void SimpleMoveWithCharacterController(GameObject target, float speedMovement){
		CharacterController controller = target.GetComponent<CharacterController>();
		// Turns 3 degrees per call at full Horizontal input. SimpleMove takes a speed per second
		// along the new forward, ignores its y, and applies gravity itself.
		target.transform.Rotate(0, Input.GetAxis("Horizontal")*3, 0);
		Vector3 forward = target.transform.TransformDirection(Vector3.forward);
		float curSpeed = speedMovement * Input.GetAxis("Vertical");
        controller.SimpleMove(forward * curSpeed);		
	}
	
	public static void SimpleJump(GameObject target, float jumpImpulse){
		// Uses the default ForceMode.Force in local space, so one call pushes with jumpImpulse for
		// a single physics step rather than as an instant impulse.
		target.GetComponent<Rigidbody>().AddRelativeForce(Vector3.up*jumpImpulse);
	}
	
	public static void MoveWithCharacterController(Actor target, int orientation, float speedMovement, Vector3 gravity){
		CharacterController controller = target.Character.GetComponent<CharacterController>();
		Vector3 forward = new Vector3(0, 0, 0);
		// orientation rotates the input by quarter turns. 3 and any other value use plain (H, 0,
		// V). 0 gives (-V, 0, H), a quarter turn counterclockwise seen from above. 1 is a half
		// turn and 2 is three quarters. Example: full Vertical with orientation 0 gives (-1, 0,
		// 0).
		switch (orientation){
		case 0:
			forward = new Vector3(-Input.GetAxis("Vertical"), 0,  Input.GetAxis("Horizontal"));
			break;
		case 1:
			forward = new Vector3(-Input.GetAxis("Horizontal"), 0, -Input.GetAxis("Vertical"));
			break;
		case 2:
			forward = new Vector3( Input.GetAxis("Vertical"),   0,-Input.GetAxis("Horizontal"));
			break;
		case 3:
			forward = new Vector3( Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			break;
		default:
			forward = new Vector3( Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			break;
		}
		// TransformDirection maps the input into the frame of target.transform. Gravity is added
		// after the speed scaling, so it is also a per-second value, and the whole vector is
		// multiplied by deltaTime for Move. Gravity is not accumulated, so falls happen at a
		// constant speed.
		Vector3 moveDirec = target.transform.TransformDirection(forward);
		forward = new Vector3(moveDirec.x, moveDirec.y, moveDirec.z);
		forward *= speedMovement;
		forward += gravity;
		controller.Move(forward * Time.deltaTime);
		// Facing and Direction change only while there is input, so an idle actor keeps its last
		// heading.
		if( moveDirec != Vector3.zero ){
			if( target.Model != null ){
				target.Model.transform.rotation = Quaternion.LookRotation( new Vector3(moveDirec.x, 0, moveDirec.z) );				
			}
			target.Direction = new Vector3(moveDirec.x, 0, moveDirec.z);
		}
	}
	
	public static Vector3 MoveWithCharacterRigidBody(Actor target, int orientation, float speedMovement, Vector3 gravity){
		
		Vector3 forward = new Vector3(0, 0, 0);
		switch (orientation){
		case 0:
			forward = new Vector3(-Input.GetAxis("Vertical"), 0,  Input.GetAxis("Horizontal"));
			break;
		case 1:
			forward = new Vector3(-Input.GetAxis("Horizontal"), 0, -Input.GetAxis("Vertical"));
			break;
		case 2:
			forward = new Vector3( Input.GetAxis("Vertical"),   0,-Input.GetAxis("Horizontal"));
			break;
		case 3:
			forward = new Vector3( Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			break;
		default:
			forward = new Vector3( Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			break;
		}
		// Unlike the CharacterController variant, this skips TransformDirection, so the input
		// stays in world axes. The actor moves only when there is input, so gravity is not applied
		// while idle. The raw input vector is returned so callers can tell whether it moved.
		Vector3 moveDirec = new Vector3(forward.x, forward.y, forward.z);
		forward = new Vector3(moveDirec.x, moveDirec.y, moveDirec.z);
		forward *= speedMovement;
		forward += gravity;
		if (moveDirec != Vector3.zero){
			target.Character.GetComponent<Rigidbody>().MovePosition(target.Character.GetComponent<Rigidbody>().position + 
				                                                    forward * 
				                                                    Time.deltaTime);
			if( target.Model != null ){
				target.Model.transform.rotation = Quaternion.LookRotation( new Vector3(moveDirec.x, 0, moveDirec.z) );				
			}
			target.Direction = new Vector3(moveDirec.x, 0, moveDirec.z);
		}
		return moveDirec;
	}
	
	public static bool CheckJumpWithCharacterController(GameObject target){
		CharacterController controller = target.GetComponent<CharacterController>();
		// GetKeyDown is true only in the frame Space is first pressed, and the controller must
		// also be grounded in that frame.
		if( controller.isGrounded && Input.GetKeyDown(KeyCode.Space) ){
			return true;
		}
		return false;
	}
	
	public static bool IsGroundedCharacterController(GameObject target){
		return target.GetComponent<CharacterController>().isGrounded;
	}
	
	public static void LookAtMouse(Transform target, int orientation){
		Vector3 screenPos;
        // Maps the screen onto the x-z plane: mouse x becomes x and mouse y becomes z, measured
        // from the screen centre with height flattened. Example: on an 800x600 screen, a mouse at
        // (400, 500) gives (0, 0, 200), so the target faces +z.
        screenPos.x = Screen.width * 0.5f;
        screenPos.y = 0; // Whatever height we want our mouse pointer to be.  Could be zero if you want it to be on the ground.
        screenPos.z = Screen.height * 0.5f;
        Vector3 mousePos;
        mousePos = Input.mousePosition;
        mousePos.z = mousePos.y;
        mousePos.y = 0;
        Vector3 rotPos;
        rotPos = mousePos - screenPos;
		target.transform.rotation = Quaternion.LookRotation(rotPos);
	}
	
	public static void LookAtTarget(Transform origin, Transform target){
		Vector3 aPoint = target.transform.position - origin.transform.position;
		origin.transform.rotation = Quaternion.LookRotation(aPoint);
	}
	
	public static void LookAtTarget(Transform origin, Vector3 target){
		Vector3 aPoint = target - origin.transform.position;
		origin.transform.rotation = Quaternion.LookRotation(aPoint);
	}
	
	public static void RotateTo(Transform origin, Transform target, bool xDisable, bool yDisabled, bool zDisabled, float time){
        Vector3 aPoint = target.transform.position - origin.transform.position;
		// Disabled axes are zeroed before the look rotation; zeroing y keeps the turn horizontal.
		// Slerp clamps time to 0..1, so 1 snaps to the target and 0.1 turns a tenth of the
		// remaining angle per call.
		if (xDisable)
			aPoint.x = 0;
		if ( yDisabled )
			aPoint.y = 0;
		if ( zDisabled )
			aPoint.z = 0;
		origin.transform.rotation = Quaternion.Slerp(origin.transform.rotation, 
			                                         Quaternion.LookRotation(aPoint),
			                                         time);
	}
	
	public static void RotateEuler(Transform origin, float x, float y, float z){
		origin.rotation = Quaternion.Euler( x, y, z );
	}
	
	/// <summary>
	/// Signed distance of a point from the vertical plane through pos that contains the facing
	/// direction yaw (radians). The sign tells which side of the facing line objective lies on;
	/// callers turn toward that side.
	/// </summary>
	public static float AskDirectionPoint(Vector2 pos, float yaw, Vector2 objective){
		// pos1 is the actor, pos2 is one unit ahead along yaw, and pos3 is one unit above. The
		// plane through these three points is vertical and contains the facing line.
		Vector3 pos1 = new Vector3(pos.x, 0, pos.y);
		Vector3 pos2 = new Vector3(pos.x + Mathf.Cos(yaw), 0, pos.y + Mathf.Sin(yaw));
		Vector3 pos3 = new Vector3(pos.x, 1, pos.y);
		// Debug.DrawLine shows a red facing line and a blue vertical line for one frame, in the
		// editor only.
		Debug.DrawLine(new Vector3(pos.x, 1, pos.y), new Vector3(pos2.x, 1, pos2.z), Color.red);
		Debug.DrawLine(new Vector3(pos.x, 1, pos.y), new Vector3(pos3.x, 2, pos3.z), Color.blue);
		
		Vector3 dist1 = new Vector3(0, 0, 0);
		Vector3 dist2 = new Vector3(0, 0, 0);
		Vector3 normal = new Vector3(0, 0, 0);
		
		dist1 = pos2 - pos1;
		dist2 = pos3 - pos1;
					
		// The cross product of (cos, 0, sin) and (0, 1, 0) is (-sin, 0, cos), which already has
		// length one, so the normalization changes it only by rounding. The result is -sin·(ox-px)
		// + cos·(oz-pz). Example: yaw 0, pos (0,0) and objective (0,2) give 2; a positive value
		// means the counterclockwise side seen from above.
		normal.x = (dist1.y*dist2.z)-(dist1.z*dist2.y);
		normal.y = (dist1.z*dist2.x)-(dist1.x*dist2.z);
		normal.z = (dist1.x*dist2.y)-(dist1.y*dist2.x);
					
		float c = normal.magnitude;
		if (c==0){
			normal.x=0;
			normal.y=0;
			normal.z=0;	
		}else{
			normal.x = normal.x/c;
			normal.y = normal.y/c;
			normal.z = normal.z/c;
		}
					
	    float rad = - (normal.x * pos1.x + normal.y * pos1.y + normal.z * pos1.z);

		// objective.y is treated as world z, matching the (x, z) layout of pos1.
		return (objective.x * normal.x + objective.y * normal.z + rad);
	}
	
	public static float GetDistancePlanePoint(Vector2 pos, float yaw, Vector2 objective){
		Vector3 pos1 = new Vector3(pos.x, 0, pos.y);
		// Same as AskDirectionPoint but with the facing turned 90 degrees, so the absolute result
		// is the distance of objective ahead of or behind pos along the facing.
		Vector3 pos2 = new Vector3(pos.x + Mathf.Cos(yaw + (Mathf.PI*0.5f)), 0, pos.y + Mathf.Sin(yaw + (Mathf.PI*0.5f)));
		Vector3 pos3 = new Vector3(pos.x, 1, pos.y);
					
		Vector3 dist1 = new Vector3(0, 0, 0);
		Vector3 dist2 = new Vector3(0, 0, 0);
		Vector3 normal = new Vector3(0, 0, 0);
					
		dist1 = pos2 - pos1;
		dist2 = pos3 - pos1;
					
		normal.x = (dist1.y*dist2.z)-(dist1.z*dist2.y);
		normal.y = (dist1.z*dist2.x)-(dist1.x*dist2.z);
		normal.z = (dist1.x*dist2.y)-(dist1.y*dist2.x);
					
		float c = normal.magnitude;
		if (c==0){
			normal.x=0;
			normal.y=0;
			normal.z=0;	
		}else{
			normal.x = normal.x/c;
			normal.y = normal.y/c;
			normal.z = normal.z/c;
		}
					
	    float rad = - (normal.x * pos1.x + normal.y * pos1.y + normal.z * pos1.z);
		// With the facing turned a quarter, yaw 0 gives normal (-1, 0, 0), so the result is |ox -
		// px|. Example: pos (0,0) and objective (3,5) give 3.
		return Mathf.Abs(objective.x * normal.x + objective.y * normal.z + rad);
	}

	/// <summary>
	/// Forwards to the full overload with _iterator set to 100.
	/// </summary>
	public static void LogicAlineation(Actor target, Vector3 goal, float speedMovement, float speedRotation, bool _ignoreAlineation){ LogicAlineation(target, goal, speedMovement, speedRotation, _ignoreAlineation, 100); }
	public static void LogicAlineation(Actor target, Vector3 goal, float speedMovement, float speedRotation, bool _ignoreAlineation, int _iterator){
		// Comprobamos si es alineable
		if (target.IsAlignable == false) return;
		// Si está alineado y no queremos ignorar...
		if (target.IsAligned && _ignoreAlineation == false) return;

		// Calculamos el yaw
		float yaw = 0f;
		// Yaw is stored in degrees. In alerted side-to-side mode the heading is aimed straight at
		// the goal on every call. Otherwise the actor turns gradually from its stored Yaw. goal.y
		// holds world z here.
		if( !target.IsAlerted || !target.EnableSideToSide ){ yaw = target.Yaw*Mathf.Deg2Rad; }
		else{ yaw = (float)Math.Atan2((goal.y - target.Character.transform.position.z), (double)(goal.x - target.Character.transform.position.x)); }
		
		// originPoint and goal share the layout (x, world z, height), so their x and y are ground
		// coordinates. aPoint.z is therefore the height difference to the goal, which decides
		// below whether gravity is added.
		Vector3 originPoint = new Vector3(target.Character.transform.position.x, target.Character.transform.position.z, target.Character.transform.position.y);
		Vector3 aPoint = new Vector3(goal.x, goal.y, goal.z) - new Vector3(target.Character.transform.position.x, target.Character.transform.position.z, target.Character.transform.position.y);
		aPoint.Normalize();
		
		Vector2 pos2 = new Vector2(Mathf.Cos( yaw ), Mathf.Sin( yaw ));
		Vector2 vect = new Vector2(goal.x - originPoint.x, goal.y - originPoint.y);
		float c = vect.magnitude;
		if (c==0){
			vect.x=0;
			vect.y=0;	
		}else{
			vect.x = vect.x/c;
			vect.y = vect.y/c;
		}
		// val is the cosine between the facing and the direction to the goal: 1 is straight ahead,
		// -1 is behind. Above 0.95, within about 18 degrees, the step shrinks to 1 - val radians,
		// so turning slows near alignment. Example: val 0.99 gives a step of 0.01 rad instead of
		// speedRotation. A goal at the actor's own position gives val 0 and a full step.
		float val = pos2.x*vect.x + pos2.y*vect.y;
		
		float factorRotVal = speedRotation;
		if (val > 0.95){
			factorRotVal = 1 - val;
		}
		
		// originPoint and goal convert implicitly to Vector2 by keeping x and y, which are the
		// ground coordinates in this layout.
		float distPoint = AskDirectionPoint(originPoint, yaw, goal);
		
		if( !target.IsAlerted || !target.EnableSideToSide ){
			// Si esta suficientemente alineado, se detiene la actor
			if (Mathf.Abs(distPoint) == 0f){
				float y_alpha = (float)(Math.Atan2((goal.y - target.Character.transform.position.z), (double)(goal.x - target.Character.transform.position.x))*Mathf.Rad2Deg);
				if ((y_alpha + Mathf.PI) != yaw){
					target.IsAligned = true;
					target.Yaw = y_alpha;
				}
			}
		}
		
		float alpha = yaw;
		// A positive side raises the yaw, turning counterclockwise toward the goal. Zero falls
		// into the else branch and turns clockwise.
		if (distPoint > 0){
			alpha += factorRotVal;
		} else {
			alpha -= factorRotVal;
		}
	
		Vector2 pos3 = new Vector2(Mathf.Cos(alpha), Mathf.Sin(alpha));
		pos3 = pos3.normalized;
		alpha *= Mathf.Rad2Deg;			
		
		// A speed of 0 or -1 only turns the actor. Otherwise the actor moves along the new heading
		// alpha rather than straight at the goal, so its path curves while it turns. Its position
		// is backed up first.
		if (speedMovement != -1 && speedMovement != 0) { 
			target.BackUpLastPosition();
			CharacterController controller = target.Character.GetComponent<CharacterController>();
			if (controller == null){
				// The Rigidbody path keeps y, so the actor moves on the ground plane and no
				// gravity is added.
				target.Character.GetComponent<Rigidbody>().MovePosition(new Vector3(target.Character.GetComponent<Rigidbody>().position.x + pos3.x * speedMovement * Time.deltaTime,
				                                                             target.Character.GetComponent<Rigidbody>().position.y,
				                                                             target.Character.GetComponent<Rigidbody>().position.z + pos3.y * speedMovement * Time.deltaTime));
			} else {
				// When ApplyGravity is set, gravity is added only if the goal's height exactly
				// equals the actor's (aPoint.z is 0). Adding Physics.gravity·deltaTime as a
				// displacement each call makes the actor fall at a constant |gravity| units per
				// second.
				Vector3 moveDirec = new Vector3(pos3.x*speedMovement*Time.deltaTime, 0, pos3.y*speedMovement*Time.deltaTime)
                                                + (aPoint.z != 0? Vector3.zero : (target.ApplyGravity? (Physics.gravity*Time.deltaTime) : Vector3.zero));
				controller.Move(moveDirec);
			}
		}
		
		// DirectionLeft keeps the signed side. Yaw is written in degrees unless the actor is
		// aligned. In alerted mode, Alerted receives the goal reordered back to world (x, y, z).
		target.DirectionLeft = distPoint;
		if( !target.IsAlerted || !target.EnableSideToSide ){
			if (target.IsAligned == false){ target.Yaw = alpha; }
		} else {
			target.Alerted(new Vector3(goal.x, goal.z, goal.y));
		}
	}
	
	public static void LogicAlineationPure(Actor target, Vector3 goal, float speedMovement, float speedRotation){
		// Here the yaw is always the bearing to the goal, so val is about 1 whenever the goal
		// differs from the position. The step then becomes about 0 and the heading snaps to the
		// bearing on each call, with no IsAlignable or IsAligned checks. If the goal is at the
		// actor's position, atan2 gives 0, val is 0, and alpha becomes -speedRotation.
		float yaw = (float)Math.Atan2((goal.y - target.Character.transform.position.z), (double)(goal.x - target.Character.transform.position.x));
		
		Vector3 originPoint = new Vector3(target.Character.transform.position.x, target.Character.transform.position.z, target.Character.transform.position.y);
		Vector3 aPoint = new Vector3(goal.x, goal.y, goal.z) - new Vector3(target.Character.transform.position.x, target.Character.transform.position.z, target.Character.transform.position.y);
		aPoint.Normalize();
		
		Vector2 pos2 = new Vector2(Mathf.Cos( yaw ), Mathf.Sin( yaw ));
		Vector2 vect = new Vector2(goal.x - originPoint.x, goal.y - originPoint.y);
		float c = vect.magnitude;
		if (c==0){
			vect.x=0;
			vect.y=0;	
		}else{
			vect.x = vect.x/c;
			vect.y = vect.y/c;
		}
		float val = pos2.x*vect.x + pos2.y*vect.y;
		
		float factorRotVal = speedRotation;
		if (val > 0.95){
			factorRotVal = 1 - val;
		}

		float distPoint = AskDirectionPoint(originPoint, yaw, goal);

		float alpha = yaw;
		if (distPoint > 0){
			alpha += factorRotVal;
		} else {
			alpha -= factorRotVal;
		}
	
		Vector2 pos3 = new Vector2(Mathf.Cos(alpha), Mathf.Sin(alpha));
		pos3 = pos3.normalized;
		alpha *= Mathf.Rad2Deg;			
		
		if (speedMovement != -1 && speedMovement != 0) { 
			target.BackUpLastPosition();
			CharacterController controller = target.Character.GetComponent<CharacterController>();
			if (controller == null){
				target.Character.GetComponent<Rigidbody>().MovePosition(new Vector3(target.Character.GetComponent<Rigidbody>().position.x + pos3.x * speedMovement * Time.deltaTime,
				                                                             target.Character.GetComponent<Rigidbody>().position.y,
				                                                             target.Character.GetComponent<Rigidbody>().position.z + pos3.y * speedMovement * Time.deltaTime));
			} else {
				Vector3 moveDirec = new Vector3(pos3.x*speedMovement*Time.deltaTime, 0, pos3.y*speedMovement*Time.deltaTime)
                                                + (aPoint.z != 0? Vector3.zero : (target.ApplyGravity? (Physics.gravity*Time.deltaTime) : Vector3.zero));
				controller.Move(moveDirec);
			}
		}
		// DirectionLeft and Yaw (in degrees) are written on every call.
		target.DirectionLeft = distPoint;
		target.Yaw = alpha;
	}
	
	public static void MoveActorToTarget(Actor _origin, Actor _target, float _speedMovement){
		MoveActorToTarget(_origin, _target.transform.position, _speedMovement);
	}
	
	public static void MoveActorToTarget(Actor target, Vector3 _goal, float _speedMovement){
		// Moves along the full 3D direction, height included, at _speedMovement per second, with
		// no gravity and no turning. Once at the goal, Normalize leaves a zero vector and nothing
		// moves. The Actor overload targets _target.transform.position.
		Vector3 aPoint = new Vector3(_goal.x, _goal.y, _goal.z) - new Vector3(target.Character.transform.position.x, target.Character.transform.position.y, target.Character.transform.position.z);
		aPoint.Normalize();
		CharacterController controller = target.Character.GetComponent<CharacterController>();
		if (controller == null){
			target.Character.GetComponent<Rigidbody>().MovePosition(new Vector3(target.Character.GetComponent<Rigidbody>().position.x + aPoint.x * _speedMovement * Time.deltaTime,
			                                                             target.Character.GetComponent<Rigidbody>().position.y + aPoint.y * _speedMovement * Time.deltaTime,
			                                                             target.Character.GetComponent<Rigidbody>().position.z + aPoint.z * _speedMovement * Time.deltaTime));
		} else {
			Vector3 moveDirec = new Vector3(aPoint.x*_speedMovement*Time.deltaTime, aPoint.y*_speedMovement*Time.deltaTime, aPoint.z*_speedMovement*Time.deltaTime);
			controller.Move(moveDirec);
		}
	}
	
	public static void MoveObjectToTarget(GameObject target, Vector3 _goal, float _speedMovement){
		// Needs a CharacterController or a Rigidbody; the Rigidbody is looked up only when there
		// is no controller. The motion is the same 3D straight-line step as MoveActorToTarget.
		Vector3 aPoint = new Vector3(_goal.x, _goal.y, _goal.z) - new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.z);
		aPoint.Normalize();
		CharacterController controller = target.GetComponent<CharacterController>();
		if (controller == null){
			target.GetComponent<Rigidbody>().MovePosition(new Vector3(target.GetComponent<Rigidbody>().position.x + aPoint.x * _speedMovement * Time.deltaTime,
			                                                             target.GetComponent<Rigidbody>().position.y + aPoint.y * _speedMovement * Time.deltaTime,
			                                                             target.GetComponent<Rigidbody>().position.z + aPoint.z * _speedMovement * Time.deltaTime));
		} else {
			Vector3 moveDirec = new Vector3(aPoint.x*_speedMovement*Time.deltaTime, aPoint.y*_speedMovement*Time.deltaTime, aPoint.z*_speedMovement*Time.deltaTime);
			controller.Move(moveDirec);
		}
	}
	
	public static void LookAtAlineation(Actor target, Vector3 goal, float speedRotation){
		// Calculamos el yaw
		float yaw = target.Yaw*Mathf.Deg2Rad;
		Vector3 originPoint = new Vector3(target.Character.transform.position.x, target.Character.transform.position.z, target.Character.transform.position.y);
		Vector3 aPoint = new Vector3(goal.x, goal.y, goal.z) - new Vector3(target.Character.transform.position.x, target.Character.transform.position.z, target.Character.transform.position.y);
		aPoint.Normalize();
		
		Vector2 pos2 = new Vector2(Mathf.Cos( yaw ), Mathf.Sin( yaw ));
		Vector2 vect = new Vector2(goal.x - originPoint.x, goal.y - originPoint.y);
		float c = vect.magnitude;
		if (c==0){
			vect.x=0;
			vect.y=0;	
		}else{
			vect.x = vect.x/c;
			vect.y = vect.y/c;
		}
		float val = pos2.x*vect.x + pos2.y*vect.y;
		
		float factorRotVal = speedRotation;
		if (val > 0.95){
			factorRotVal = 1 - val;
		}
		
		float distPoint = AskDirectionPoint(originPoint, yaw, goal);
		
		float alpha = yaw;
		if (distPoint > 0){
			alpha += factorRotVal;
		} else {
			alpha -= factorRotVal;
		}
		
		Vector2 pos3 = new Vector2(Mathf.Cos(alpha), Mathf.Sin(alpha));
		pos3 = pos3.normalized;
		alpha *= Mathf.Rad2Deg;
		
		target.Yaw = alpha;
	}
	
	public static void RotateTo(Actor target, Vector3 goal){
		// Unlike the alignment methods, this reads the goal in world layout (it uses goal.z). It
		// snaps Yaw to the bearing in degrees and does not touch any transform.
		target.Yaw = (float)(Math.Atan2((goal.z - target.Character.transform.position.z), (double)(goal.x - target.Character.transform.position.x))*Mathf.Rad2Deg);
	}
	
	public static void RotateTo(GameObject _target, Vector3 _origin, Vector3 _goal){
		float yaw = Mathf.Atan2((_goal.z - _origin.z), (_goal.x - _origin.x))*Mathf.Rad2Deg;
		// Applies the bearing negated, as SetRotation(Actor) does. Example: origin (0,0,0) and
		// goal (1,0,1) give yaw 45 and eulerAngles.y -45.
		_target.transform.eulerAngles = new Vector3(0, -yaw, 0);
	}
	
	public static float IsInsideCone(Actor target, Vector3 objective, float rangeDetection, float angleDetection){
		// Returns the ground-plane distance when the objective is strictly within rangeDetection
		// and strictly within angleDetection of the facing, and -1 otherwise; angleDetection is a
		// half-angle. Example: 45 gives a threshold of about 0.707, and an objective 30 degrees
		// off has a cosine of 0.866, so the range is returned. An objective at the actor's own
		// position gives val 0, so it counts only when angleDetection exceeds 90.
		float range = Vector3.Distance(new Vector3(target.Character.transform.position.x, 0, target.Character.transform.position.z), new Vector3(objective.x, 0, objective.z));
		if (range < rangeDetection){
			float yaw = target.Yaw*Mathf.Deg2Rad;
			Vector2 originPoint = new Vector2(target.Character.transform.position.x, target.Character.transform.position.z);
			Vector2 pos2 = new Vector2(Mathf.Cos( yaw ), Mathf.Sin( yaw ));
			Vector2 vect = new Vector2(objective.x - originPoint.x, objective.z - originPoint.y);
			float c = vect.magnitude;
			if (c==0){
				vect.x=0;
				vect.y=0;	
			}else{
				vect.x = vect.x/c;
				vect.y = vect.y/c;
			}
			
			float val = pos2.x*vect.x + pos2.y*vect.y;
			float radAngleDetection = Mathf.Cos(angleDetection*Mathf.Deg2Rad);
			if (val>radAngleDetection){
				return range;
			} else {
				return -1;
			}
		}
		return -1;
	}
	
	public static float DistanceXZ(Vector3 _goalPosition, Vector3 _originPosition){
		float xDist = Mathf.Abs(_goalPosition.x - _originPosition.x);
		float zDist = Mathf.Abs(_goalPosition.z - _originPosition.z);
		// Distance on the ground plane; y is ignored.
		return Mathf.Sqrt(xDist*xDist + zDist*zDist);
	}
	
	// Funcion que comprueba si no hay objetos que interrumpen el rumbo
	public static bool CheckFreePath(Vector3 _goalPosition, Vector3 _originPosition, params int[] _masks){
		Vector3 aPoint = new Vector3(_goalPosition.x - _originPosition.x, _goalPosition.y - _originPosition.y, _goalPosition.z - _originPosition.z);
		float dist = aPoint.magnitude;
		aPoint.Normalize();
		Ray myRay = new Ray();
        myRay.direction = aPoint;
		RaycastHit myHit = new RaycastHit();
		// The mask starts with every bit set except bit 2. Each passed mask is ANDed in, so the
		// ray hits only layers whose bit is set in every given mask, and never bit 2. With no
		// masks, every layer except bit 2 is hit.
		int myMask = -5;
		for (int i=0; i<_masks.Length; i++){
			myMask = myMask & _masks[i];
		}
        if (Physics.Raycast(_originPosition, aPoint, out myHit, Mathf.Infinity, myMask))
		{
			// The ray has no length limit; only a hit strictly closer than the goal blocks. A
			// collider that encloses the goal point is hit at its surface, which is nearer than
			// the goal, so it counts as blocking. Colliders that contain the origin are not hit by
			// the ray.
			if (Vector3.Distance(myHit.point, _originPosition) < dist){
            	return false;	
			}
        }
		return true;
	}
	
	// Funcion que retorna el tag del objeto que ha entrado en el rumbo
	public static string GetTagCollisionPath(Vector3 _goalPosition, Vector3 _originPosition, params int[] _masks){
		// Runs the same cast and returns the tag of the first blocker closer than the goal, or an
		// empty string when the path is clear.
		Vector3 aPoint = new Vector3(_goalPosition.x - _originPosition.x, _goalPosition.y - _originPosition.y, _goalPosition.z - _originPosition.z);
		float dist = aPoint.magnitude;
		aPoint.Normalize();
		Ray myRay = new Ray();
        myRay.direction = aPoint;
		RaycastHit myHit = new RaycastHit();
		int myMask = -5;
		for (int i=0; i<_masks.Length; i++){
			myMask = myMask & _masks[i];
		}
        if (Physics.Raycast(_originPosition, aPoint, out myHit, Mathf.Infinity, myMask))
		{
			if (Vector3.Distance(myHit.point, _originPosition) < dist){
            	return myHit.collider.gameObject.tag;	
			}
        }
		return string.Empty;
	}
	
	public static string CheckFreePathContent(Vector3 _goalPosition, Vector3 _originPosition, params int[] _masks){
		// Same cast and result as GetTagCollisionPath: the blocker's tag, or an empty string.
		Vector3 aPoint = new Vector3(_goalPosition.x - _originPosition.x, _goalPosition.y - _originPosition.y, _goalPosition.z - _originPosition.z);
		float dist = aPoint.magnitude;
		aPoint.Normalize();
		Ray myRay = new Ray();
        myRay.direction = aPoint;
		RaycastHit myHit = new RaycastHit();
		int myMask = -5;
		for (int i=0; i<_masks.Length; i++){
			myMask = myMask & _masks[i];
		}
        if (Physics.Raycast(_originPosition, aPoint, out myHit, Mathf.Infinity, myMask))
		{
			if (Vector3.Distance(myHit.point, _originPosition) < dist){
            	return myHit.collider.gameObject.tag;	
			}
        }
		return string.Empty;
	}
	
	public static bool CheckFreePath(Vector3 _goalPosition, Vector3 _originPosition){
		Vector3 aPoint = new Vector3(_goalPosition.x - _originPosition.x, _goalPosition.y - _originPosition.y, _goalPosition.z - _originPosition.z);
		float dist = aPoint.magnitude;
		aPoint.Normalize();
		Ray myRay = new Ray();
        myRay.direction = aPoint;
		RaycastHit myHit = new RaycastHit();
        // Uses Unity's default raycast layers with unlimited distance, then applies the same
        // closer-than-goal test.
        if (Physics.Raycast(_originPosition, aPoint, out myHit))
		{
			if (Vector3.Distance(myHit.point, _originPosition) < dist){
            	return false;	
			}
        }
		return true;
	}
	
	/// <summary>
	/// Returns the first hit point closer than the goal, or Vector3.zero when the path is clear.
	/// </summary>
	public static Vector3 GetCollisionPoint(Vector3 _goalPosition, Vector3 _originPosition, params int[] _masks){
		Vector3 aPoint = new Vector3(_goalPosition.x - _originPosition.x, _goalPosition.y - _originPosition.y, _goalPosition.z - _originPosition.z);
		float dist = aPoint.magnitude;
		aPoint.Normalize();
		Ray myRay = new Ray();
        myRay.direction = aPoint;
		RaycastHit myHit = new RaycastHit();
		int myMask = -5;
		for (int i=0; i<_masks.Length; i++){
			myMask = myMask & _masks[i];
		}
        if (Physics.Raycast(_originPosition, aPoint, out myHit, Mathf.Infinity, myMask))
		{
			if (Vector3.Distance(myHit.point, _originPosition) < dist){
            	return myHit.point;	
			}
        }
		return Vector3.zero;
	}
	
	/// <summary>
	/// Same as the masked overload, using the default raycast layers.
	/// </summary>
	public static Vector3 GetCollisionPoint(Vector3 _goalPosition, Vector3 _originPosition){
		Vector3 aPoint = new Vector3(_goalPosition.x - _originPosition.x, _goalPosition.y - _originPosition.y, _goalPosition.z - _originPosition.z);
		float dist = aPoint.magnitude;
		aPoint.Normalize();
		Ray myRay = new Ray();
        myRay.direction = aPoint;
		RaycastHit myHit = new RaycastHit();
        if (Physics.Raycast(_originPosition, aPoint, out myHit))
		{
			if (Vector3.Distance(myHit.point, _originPosition) < dist){
            	return myHit.point;	
			}
        }
		return Vector3.zero;
	}
	
	public static Vector3 ClonePoint(Vector3 _pos){ return new Vector3(_pos.x, _pos.y, _pos.z); }
	/// <summary>
	/// Copies x and y into x and y with z set to 0; there is no swap into the x-z plane.
	/// </summary>
	public static Vector3 ClonePoint(Vector2 _pos){ return new Vector3(_pos.x, _pos.y); }

    /**********************************************
    *  GUI FUNCTIONS
    **********************************************/
    
    public static Rect DrawScaled(Rect _rect, Texture2D _texture){
		// Fits the texture to the rect's height, keeps its aspect ratio, centres it horizontally
		// and returns the rect it drew. Example: rect (10, 0, 300, 100) and a 100x50 texture give
		// width 200 at x = 10 + 50 = 60. GUI.DrawTexture only works inside OnGUI.
		int width_scaled = (int)((_rect.height * _texture.width)/_texture.height);
		Rect output = new Rect(_rect.x + (_rect.width - width_scaled)/2, _rect.y, width_scaled, _rect.height);
		GUI.DrawTexture(output, _texture);
		return output;
    }
    
    /*******************************************
     * PATHFINDING
     * *****************************************/
    
    // Funcion que comprueba si existe algun camino posible
   	public static bool CheckIsTherePathfinding(Vector3 _origin, Vector3 _target, int[] _collisionTypes){
		// Obtenemos indices de matriz para el destino
		int finalPosXMatrix = (int)(_target.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		int finalPosYMatrix = (int)(_target.y/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		int finalPosZMatrix = (int)(_target.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		
		// Obtenemos indices de la matriz para el origen
		int instancePosXMatrix = (int)(_origin.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		int instancePosYMatrix = (int)(_origin.y/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		int instancePosZMatrix = (int)(_origin.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		
		// The matrix takes indices as (x, z, y). A destination outside the grid returns false
		// without searching.
		if (PathFindingMatrix.Instance.GetCellContent(finalPosXMatrix, finalPosZMatrix, finalPosYMatrix) == PathFindingMatrix.CELL_OUT){
			return false;
		} else {
			List<Vector3> myPath = new List<Vector3>();
			// SearchAStar fills myPath. Any entry counts as success, and the path itself is then
			// discarded.
			PathFindingMatrix.Instance.SearchAStar(instancePosXMatrix, instancePosZMatrix, instancePosYMatrix, 
		                                      finalPosXMatrix, finalPosZMatrix, finalPosYMatrix, myPath, true, _collisionTypes);
			if (myPath.Count > 0){
				return true;
			} else {
				return false;
			}
		}		
	}

    // Funciones para dibujar areas de alarma, de detección, etc.
    public static void DestroyCircle(){
    	// Hides the line before destroying it; DestroyAreaCircle skips that step. Both clear the
    	// field, so the next RenderAreaCircle builds a new line.
    	if (m_circleLine != null){
			m_circleLine.active = false;
			VectorLine.Destroy(ref m_circleLine);
			m_circleLine = null;
		}
 	}
 	
 	/// <summary>
 	/// A single line is shared across the game. It is created on first use with m_segments·2 points
 	/// (60) at width 2, using the first call's material. Later calls only move and resize it and
 	/// ignore their _material until the line is destroyed.
 	/// </summary>
 	protected static VectorLine m_circleLine = null;
	protected static int m_segments = 30;
	public static void RenderAreaCircle(Vector3 _position, float _radius, Material _material){
		if (m_circleLine == null){
			m_circleLine = new VectorLine("Circle", new Vector3[m_segments*2], _material, 2f, LineType.Continuous);
		}
		// MakeCircle refits the points around _position in the plane whose normal is up, the
		// ground plane. Draw3DAuto keeps redrawing the line each frame.
		m_circleLine.MakeCircle(_position, Vector3.up, _radius);
		m_circleLine.Draw3DAuto();
	}
	
	// Destruye el circulo de alarma en la posicion concreta
	public static void DestroyAreaCircle(){
		if (m_circleLine != null){
			VectorLine.Destroy(ref m_circleLine);
			m_circleLine = null;
		}
	}
	
	public static void ApplyExplosion(GameObject _target, Vector3 _position, float _force, float _radius){
		// The target must have a Rigidbody. The force falls off with distance inside _radius.
		_target.GetComponent<Rigidbody>().AddExplosionForce(_force, _position, _radius);
	}

	public static int GetTimestamp(){
		// Seconds elapsed since the fixed UTC instant epochStart, truncated to int.
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
    	return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
	}

	public static string GetFormattedTime(long _timestamp){
		int totalTime = (int)_timestamp;
		// Whole minutes: total seconds / 60 with integer division, so
		// Floor does nothing. Example: 3725 s gives 62.
		int totalMinutes = (int)Math.Floor((double)(totalTime/60));
		int totalHours = (int)Math.Floor((double)(totalMinutes/60));
		// Continuing the example: 62/60 gives 1 hour, 3725 - 3720 leaves 5 seconds, and 62 - 60
		// leaves 2 minutes, so the result is "01:02:05". Hours do not wrap, so 90000 s gives
		// "25:00:00".
		int normalizedSeconds = totalTime - totalMinutes*60;
		int normalizedMinutes = totalMinutes - totalHours*60;

		string sSeconds;
		// Each part gets a leading zero below 10, so it always shows at least two digits.
		if (normalizedSeconds < 10){
			sSeconds = "0"+ normalizedSeconds;
		} else {
			sSeconds = string.Empty + normalizedSeconds;
		}

		string sMinutes;
		if (normalizedMinutes < 10){
			sMinutes = "0"+ normalizedMinutes;
		} else {
			sMinutes = string.Empty + normalizedMinutes;
		}

		string sHours;
		if (totalHours < 10){
			sHours = "0" + totalHours;
		} else {
			sHours = string.Empty + totalHours;
		}

		return sHours +":"+ sMinutes +":"+ sSeconds;
	}
}
