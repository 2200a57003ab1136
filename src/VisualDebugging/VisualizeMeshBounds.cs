/*
 * Removes itself on Awake, also in edit mode; it needs a Renderer.
 */
using UnityEngine;

namespace VisualDebugging
{
	[ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
	
	public sealed class VisualizeMeshBounds : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
