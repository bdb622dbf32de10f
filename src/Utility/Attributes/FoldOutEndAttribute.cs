using System;
using UnityEngine;

namespace Utility.Attributes
{
	/// <summary>
	/// Inspector only: closes the open foldout group after this field. No effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FoldOutEndAttribute : PropertyAttribute
	{
	}
}
