/*
 * Caches its transform, Rigidbody and SphereCollider on Start and, when the collider has a physic
 * material, gives it random friction and bounciness.
 */
using System;
using UnityEngine;

namespace VisualDebugging
{
	[RequireComponent( typeof( SphereCollider ) )]
	[RequireComponent( typeof( Rigidbody ) )]
	public sealed class SphereScript : MonoBehaviour
	{
		Transform myTran;
		Rigidbody myBody;
		SphereCollider myColl;
		
		private Vector3 Pos { get { return myTran.position; } }
		private Quaternion Rot { get { return myTran.rotation; } }
		
		private void Start()
		{
			myTran = transform;
			myBody = this.GetComponent<Rigidbody>();
			// The direct cast throws if the first Collider returned is not a SphereCollider.
			myColl = (SphereCollider) this.GetComponent<Collider>();
			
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
