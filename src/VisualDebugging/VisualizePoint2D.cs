/*
 * Removes itself from its object on Awake, also in edit mode.
 */
using UnityEngine;

namespace VisualDebugging
{
	[ExecuteInEditMode]
	
	public sealed class VisualizePoint2D : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
