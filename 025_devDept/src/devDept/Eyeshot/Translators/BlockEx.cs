using System;
using devDept.Serialization;
using System.Runtime.Serialization;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Kept so that older saved files holding this type can still be read; new code uses Block.
	/// </summary>
	[Serializable]
	[Obsolete("Deprecated in favor of Block.")]
	internal sealed class BlockEx : Block, IReadWriteDataEx
	{
		internal BlockEx( string name, Point3D basePoint ) : base(name, basePoint) { }

		public BlockEx(string name) : base(name) { }

		/// <summary>
		/// Passes false to the base copy constructor, whose meaning lies in Block.
		/// </summary>
		public BlockEx(BlockEx another) : base(another, false) { }

		#region Serialization

		protected BlockEx(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Comparison is left entirely to the base Block.
		/// </summary>
		public bool Equals(BlockEx other) {
			return base.Equals(other);
		}

		public override object Clone()
		{
			return new BlockEx(this);
		}

		/// <inheritdoc />
		public override BlockSurrogate ConvertToSurrogate()
		{
			return new BlockExSurrogate(this);
		}

        #endregion // Serialization
    }
}
