/*
 * Removes itself on Awake, also in edit mode; it needs a CharacterController.
 */
using UnityEngine;

namespace VisualDebugging
{
    [ExecuteInEditMode]
    [RequireComponent( typeof( CharacterController ) )]
	
	public sealed class VisualizeCharacterController : MonoBehaviour
	{
		private void Awake()
		{
			Destroy(this);
		}
	}
}
