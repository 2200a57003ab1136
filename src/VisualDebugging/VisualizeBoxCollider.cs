/*
 * Removes itself on Awake, also in edit mode; it needs a BoxCollider.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent( typeof( BoxCollider ) )]
    
	public sealed class VisualizeBoxCollider : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
