/*
 * Removes itself on Awake, also in edit mode; it needs a CircleCollider2D.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent( typeof( CircleCollider2D ) )]
	
	public sealed class VisualizeCircleCollider : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
