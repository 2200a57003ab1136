/*
 * Fills a square grid on the ground with copies of objectPF during Awake, spacing them by the
 * selected CubeNum value.
 */
using UnityEngine;

namespace VisualDebugging
{
	public sealed class ObjectSpawner : MonoBehaviour
	{
		public GameObject objectPF;
		
		public enum CubeNum
		{
			Max		= 1,
			High	= 2,
			Medium	= 3,
			low		= 4
		}
		public CubeNum totalSpawn = CubeNum.High;
		
		private void Awake()
		{
			GameObject tmpGo = null;
			
			Vector3 vPos = new Vector3();
			
			// Both axes run from -24.5 to below 25.5: Max gives 50 x 50 = 2500 copies, High 25 x
			// 25 = 625.
			for( float ix = -24.5f; ix < 25.5f; ix += (int) totalSpawn )
			{
				for( float iz = -24.5f; iz < 25.5f; iz += (int) totalSpawn )
				{
					vPos.Set(ix, 0, iz);
					
					tmpGo = (GameObject) Instantiate(objectPF, vPos, Quaternion.identity);
				}
			}
			
			tmpGo.SetActive(true);
		}
	}
}
