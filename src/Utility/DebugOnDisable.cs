/*
 * Logs a message whenever this object's component is disabled.
 */
using UnityEngine;

namespace Utility
{
	public class DebugOnDisable : MonoBehaviour
	{
		void OnDisable()
		{
			Debug.Log("Disabled");
		}
	}
}
