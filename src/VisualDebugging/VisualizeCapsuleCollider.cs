/*
 * Removes itself on Awake, also in edit mode; it needs a CapsuleCollider.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent( typeof( CapsuleCollider ) )]
	
	public sealed class VisualizeCapsuleCollider : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
