/*
 * Treasure chest that sits on the grid as a kinematic trigger. Init reads its type and treasure
 * amount from the level data and builds two animator entries of the form parameter,value.
 * OpenChest marks it opened, blocks its cell in the path-finding matrix, retags it as a static
 * object so pushed blocks stop against it, and shows the open animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Chest : Actor, IUnit {

	public const int	STATE_OFF						= 0;
	public const int	STATE_ON						= 1;

	public const int 	ANIMATION_OFF					= 0;
	public const int 	ANIMATION_ON					= 1;

	public const string GOLD_CHEST						= "GOLD";
	public const string ACTOR_SUBTYPE_TELEPORT			= GameDataManager.STRING_TELEPORT;
	public const string TAG_CHEST						= "CHEST";

	#region Properties
	private bool m_chestOpened;
	public bool ChestOpened{
		get{return m_chestOpened;}
		set{m_chestOpened = value;}
	}

	private string m_typeChest = GOLD_CHEST;
	public string TypeChest{get{return m_typeChest;}}

	/// <summary>
	/// Stays -1 when the level data gives no amount.
	/// </summary>
	private int m_treasureUnits = -1;
	public int TreasureUnits{get{return m_treasureUnits;}}
	#endregion

	public Chest(){
	}

	#region IUnit implementation

	// Override
	public override void Init(string _id, Vector3 _pos, Vector3 _size, 
	                          float _speed, string _type, string _states, string _data){
		base.Init(_id, _pos, _size, _speed, _type, _states, _data);
		
		m_isAlignable = false;
		m_checkCollisionView = false;

		Character.GetComponent<Collider>().isTrigger 		= true;
		Character.GetComponent<Rigidbody>().isKinematic 	= true;

		// Type and treasure units
		if (_data.Length>0){
			string[] pars = _data.Split(',');
			m_typeChest = pars[0];
			if (pars.Length>1){
				m_treasureUnits = int.Parse(pars[1]);
			}
		}

		AnimationStates = new List<string>();
		AnimationStates.Add("touched,false");
		AnimationStates.Add("touched,true");
		// Animation
		m_animation = -1;
		ChangeAnimationChest(ANIMATION_OFF);
		
		// First state
		ChangeState(STATE_OFF);
	}

	private void ChangeAnimationChest(int _newAnimation){
		if (m_animation!=_newAnimation){
			m_animation = _newAnimation;
			
			Animator animator = m_model.GetComponent<Animator>();
			if (animator!=null){
				// The entry "touched,true" sets the Animator bool touched to true; nothing is set
				// when the model has no Animator.
				string animation = AnimationStates[m_animation];
				string[] pars = animation.Split(',');
				animator.SetBool(pars[0], bool.Parse(pars[1]));
			}
		}
	}

	// Override
	public override void Destroy(){
		base.Destroy();
	}

	#endregion
	public void OpenChest(bool _isRealOpen){
		m_chestOpened = true;

		if (_isRealOpen){
			// Only a real open counts toward the opened-chest total.
			WorldEngine.Instance.OpenedNumberChests++;
		}

		// Opening this
		int xPosMatrix = (int) (Character.transform.position.x/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		int yPosMatrix = (int) (Character.transform.position.y/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		int zPosMatrix = (int) (Character.transform.position.z/(GameLevelManager.Instance.CellWidthX*GameLevelManager.Instance.FactorScale));
		// Matrix coordinates are ordered x, z, height, as in Block's GetCellContent calls.
		Vector3 posMatrix = new Vector3(xPosMatrix, zPosMatrix, yPosMatrix);
		Debug.Log("Chest::OpenChest::posMatrix=" + posMatrix.ToString());
		PathFindingMatrix.Instance.SetContentCollisionCell(posMatrix, PathFindingMatrix.CELL_COLLISION);

		gameObject.tag = Objecto.TAG_OBJECT_STATIC;
		gameObject.layer = LayerMask.NameToLayer("Default");
		
		// Both branches show the open animation; only the state differs, ON for a real open and
		// OFF otherwise.
		if (_isRealOpen){
			// change animation
			ChangeAnimationChest(ANIMATION_ON);
			ChangeState(Chest.STATE_ON);
		}else{
			// change animation
			ChangeAnimationChest(ANIMATION_ON);
			ChangeState(Chest.STATE_OFF);
		}
	}

	#region Actor implementation
	public override void Logic() {
		base.Logic();

		switch(m_state){
		case STATE_ON :
	
			break;
			
		case STATE_OFF :
			
			break;
		}
	}
	#endregion
}
