/*
 * Pooled explosion effect: Awake deactivates it, and each time it is enabled it plays its particle
 * system at a random point on the ground square and pushes nearby bodies. Update deactivates it
 * again once the particles stop, ready for the next enable.
 */
using System;
using UnityEngine;

namespace VisualDebugging
{
	public sealed class ExplosionScript : MonoBehaviour
	{
		private Collider[] explodedObjects;
		
		public float explosionForce = 10f;
		public float explosionRadius = 4f;
		
		Vector3 exploPos = new Vector3();
		
		private void OnEnable()
		{
			GetComponent<ParticleSystem>().Play();
			
			// x and z are each drawn from -24.5 to 24.5, the same square the spawner fills; y
			// stays 0.
			exploPos.Set( UnityEngine.Random.Range(-24.5f,24.5f), 0, UnityEngine.Random.Range(-24.5f,24.5f) );
			
			transform.position = exploPos;
			
			explodedObjects = Physics.OverlapSphere(exploPos, explosionRadius);
			
			Rigidbody RigidObject = null;
			
			foreach( Collider tmpCollider in explodedObjects )
			{
				RigidObject = tmpCollider.GetComponent<Rigidbody>();
				
				if( RigidObject != null )
				{
					// Colliders without a Rigidbody are skipped; the 0.5 upwards modifier lifts
					// pushed objects.
					RigidObject.AddExplosionForce( explosionForce, exploPos, explosionRadius, 0.5f, ForceMode.Impulse );
				}
			}
		}
		
		private void Awake()
		{
			gameObject.SetActive(false);
		}
		
		private void Update()
		{
			if( !GetComponent<ParticleSystem>().isPlaying )
			{
				gameObject.SetActive(false);
			}
		}
	}
}
