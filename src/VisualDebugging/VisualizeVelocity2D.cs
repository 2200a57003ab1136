/*
 * Removes itself on Awake in play mode; it needs a Rigidbody2D.
 */
using UnityEngine;

namespace VisualDebugging
{
    [RequireComponent( typeof( Rigidbody2D ) )]
    
	public sealed class VisualizeVelocity2D : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
