/*
 * Caches its transform, Rigidbody and BoxCollider on Start and, when the collider has a physic
 * material, gives it random friction and bounciness.
 */
using System;
using UnityEngine;

namespace VisualDebugging
{
	[RequireComponent( typeof( BoxCollider ) )]
	[RequireComponent( typeof( Rigidbody ) )]
	public class CubeScript : MonoBehaviour
	{
		Transform myTran;
		Rigidbody myBody;
		BoxCollider myColl;
		
		private Vector3 Pos { get { return myTran.position; } }
		private Quaternion Rot { get { return myTran.rotation; } }
	
		private void Start()
		{
			myTran = transform;
			myBody = this.GetComponent<Rigidbody>();
			myColl = this.GetComponent<Collider>() as BoxCollider;
			
			// Random.value lies between 0 and 1, so both properties land in that range.
			if( myColl.material != null )
			{
				myColl.material.dynamicFriction = UnityEngine.Random.value;
				myColl.material.bounciness = UnityEngine.Random.value;
			}
		}
		
		private void Update()
		{
			
		}
	}
}
