/*
 * Shared waits for coroutines: a realtime delay and cached yield instructions that can be reused
 * without new allocations.
 */
using System.Collections;
using UnityEngine;

namespace Utility
{
	public static class Wait
	{
		/// <summary>
		/// Uses realtimeSinceStartup, so the wait ignores Time.timeScale; it yields each frame
		/// until the delay passes, and a delay of zero or less ends at once.
		/// </summary>
		public static IEnumerator ForRealtime(float delay) { while (true) { var pauseEndTime = Time.realtimeSinceStartup + delay; while (Time.realtimeSinceStartup < pauseEndTime) { yield return null; } break; } }
		public static readonly WaitForSeconds PointOneSecond = new WaitForSeconds(0.1f);
		public static readonly WaitForSeconds OneSecond = new WaitForSeconds(1);
		public static readonly WaitForEndOfFrame EOFFrame = new WaitForEndOfFrame();
		public static readonly WaitForSeconds OneAndHalfSecond = new WaitForSeconds(1.5f);
		public static readonly WaitForSeconds HalfSecond = new WaitForSeconds(0.5f);
	}
}
