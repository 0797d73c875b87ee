/*
 * Block subtype that copies, clones, compares and serializes like its base, but turns into a
 * BlockExSurrogate when converted to a surrogate.
 */
using System;
using System.Runtime.Serialization;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;

[Serializable]
internal sealed class ExtendedBlock : Block, IKeyedCollectionDisposableItem<ExtendedBlock>, IKeyedCollectionItem<ExtendedBlock>, ICloneable, IEquatable<ExtendedBlock>, IDisposable
{
	internal ExtendedBlock(string name, Point3D basePoint) : base(name, basePoint)
	{
	}

	public ExtendedBlock(string name) : base(name)
	{
	}

	/// <summary>
	/// Copies by converting the other block, seen as a Block, to a BlockSurrogate and building from
	/// that.
	/// </summary>
	public ExtendedBlock(ExtendedBlock other) : base((BlockSurrogate)(Block)other)
	{
	}

	protected ExtendedBlock(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	public bool Equals(ExtendedBlock other)
	{
		return base.Equals(other);
	}

	public override object Clone()
	{
		// Uses the copy constructor, so clones keep the ExtendedBlock type.
		return new ExtendedBlock(this);
	}

	public override BlockSurrogate ConvertToSurrogate()
	{
		return new BlockExSurrogate(this);
	}
}
