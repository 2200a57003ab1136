/*
 * Removes itself on Awake, also in edit mode; it needs a SphereCollider.
 */
using UnityEngine;

namespace VisualDebugging
{
	[RequireComponent( typeof( SphereCollider ) )]
	[ExecuteInEditMode]
	
	public sealed class VisualizeSphereCollider : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
