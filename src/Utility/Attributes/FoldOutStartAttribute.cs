using System;
using UnityEngine;

namespace Utility.Attributes
{
	/// <summary>
	/// Inspector only: opens a foldout group titled Title at this field. No effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class FoldOutStartAttribute : PropertyAttribute
	{
		public readonly string Title;
		public readonly int A; //layout values for the inspector drawer; callers pass (5) or (5, 0)
		public readonly int B;

		public FoldOutStartAttribute(string title, int a, int b = 0)
		{
			Title = title;
			A = a;
			B = b;
		}
	}
}
