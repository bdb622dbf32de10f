using System;
using UnityEngine;

namespace Utility.Attributes
{
	/// <summary>
	/// Inspector only: the referenced object must be on this object's root. No effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class RootOnlyAttribute : PropertyAttribute
	{
		public readonly bool Value;

		public RootOnlyAttribute(bool value)
		{
			Value = value;
		}
	}
}
