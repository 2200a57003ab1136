/*
 * Removes itself on Awake, also in edit mode; it needs a Camera.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]

	public sealed class VisualizeCameraFrustum : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
