/*
 * Removes itself on Awake, also in edit mode; it needs a BoxCollider2D.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent( typeof( BoxCollider2D ) )]
    
	public sealed class VisualizeBoxCollider2D : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
