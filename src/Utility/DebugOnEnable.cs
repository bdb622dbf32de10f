/*
 * Logs a message whenever this object's component is enabled.
 */
using UnityEngine;

namespace Utility
{
	public class DebugOnEnable : MonoBehaviour
	{
		void OnEnable()
		{
			Debug.Log("Enabled");
		}
	}
}
