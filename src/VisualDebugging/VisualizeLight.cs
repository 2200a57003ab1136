/*
 * Removes itself on Awake, also in edit mode; it needs a Light.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Light))]
    
	public sealed class VisualizeLight : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
