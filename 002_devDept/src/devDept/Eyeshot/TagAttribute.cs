/*
 * TagAttribute is a data-free marker attribute, allowed at most once on a method, property, field,
 * parameter or delegate.
 */
using System;

namespace devDept.Eyeshot
{
	#pragma warning disable 1591

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false)]
	internal sealed class TagAttribute : Attribute
	{
		#region Constructors

		public TagAttribute() {}
		#endregion
	}

	#pragma warning restore 1591
}
