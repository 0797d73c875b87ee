/*
 * A Transformation subclass built by passing 1 to the base constructor, with a constructor for
 * deserialization.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace devDept.Geometry
{
	[Serializable]
	[Obsolete("Use Transformation.CreateIdentity() instead.")]
	public class Identity : Transformation
	{
		[DebuggerStepThrough]
		public Identity() : base(1)
		{
		}

		protected Identity(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
