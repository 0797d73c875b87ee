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
	public sealed class BlockEx : Block, IReadWriteDataEx, devDept.Graphics.IKeyedCollectionDisposableItem<BlockEx>
	{
		internal BlockEx( string name, Point3D basePoint ) : base(name, basePoint) { }

		public BlockEx(string name) : base(name) { }

		/// <summary>
		/// Passes false to the base copy constructor, whose meaning lies in Block.
		/// </summary>
		public BlockEx(BlockEx another) : base(another, false)
		{
			_exportMode = another._exportMode;
			IsResolved = another.IsResolved;
			XRefName = another.XRefName;
			_xRefPath = another._xRefPath;
			BlockSource = another.BlockSource;
		}

		internal Translators.WriteAutodesk.blockExportType _exportMode;

		/// <summary>
		/// How the block is written to a CAD file.
		/// </summary>
		public Translators.WriteAutodesk.blockExportType ExportMode
		{
			get { return _exportMode; }
			set { _exportMode = value; }
		}

		/// <summary>
		/// Name of the block in the externally referenced drawing it comes from; null for a block of
		/// the drawing itself.
		/// </summary>
		public string XRefName { get; internal set; }

		/// <summary>
		/// True when the external file of a referenced block was found on reading.
		/// </summary>
		public bool IsResolved { get; internal set; }

		public void SetXrefName(string name)
		{
			XRefName = name;
		}

		/// <summary>Path of the file of an external reference block, as the drawing names it.</summary>
		internal string _xRefPath;

		public string XRefPath
		{
			get { return _xRefPath; }
		}

		/// <summary>Whether the block was in the file, anonymous, or made by exploding an entity.</summary>
		public autodeskSourceType BlockSource { get; set; }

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
