/*
 * Removes itself on Awake in play mode; it needs a Rigidbody.
 */
using UnityEngine;

namespace VisualDebugging
{
    [RequireComponent( typeof( Rigidbody ) )]
	
	public sealed class VisualizeVelocity3D : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
