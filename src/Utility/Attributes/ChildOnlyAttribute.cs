using System;
using UnityEngine;

namespace Utility.Attributes
{
	/// <summary>
	/// Inspector only: the referenced object must be a child of this one. No effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ChildOnlyAttribute : PropertyAttribute
	{
		public readonly bool Value;

		public ChildOnlyAttribute(bool value)
		{
			Value = value;
		}
	}
}
