using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

internal sealed class MeshBuffersV2
{
	private readonly Packet packet;

	public MeshBuffersV2(GeometryLookup lookup, Packet packet)
	{
		this.packet = packet;
	}

	/// <summary>
	/// Index lists come only from the sparse system. When a mesh range is present this throws, so
	/// callers must check which form the packet holds.
	/// </summary>
	public IList<IList<int>> GetIndexLists()
	{
		if (GetMeshRange() != null)
		{
			throw new Exception(StringResources.GetString(923152650));
		}
		SparseSystem system = GetSparseSystem();
		if (system != null)
		{
			return system.Assemble();
		}
		return null;
	}

	public IList<double> GetFirstValues()
	{
		MeshRange range = GetMeshRange();
		if (range != null)
		{
			return range.GetDataBlock().GetValues();
		}
		SystemHeader header = GetSystemHeader();
		if (header != null)
		{
			return header.GetShapeData().GetValues();
		}
		return null;
	}

	public IList<double> GetSecondValues()
	{
		MeshRange range = GetMeshRange();
		if (range != null)
		{
			return range.GetSecondaryBlock().GetCoordinates();
		}
		SystemHeader header = GetSystemHeader();
		if (header != null)
		{
			return header.GetStyleData().GetCoordinates();
		}
		return null;
	}

	public IList<double> GetThirdValues()
	{
		MeshRange range = GetMeshRange();
		if (range != null)
		{
			return range.GetBodyLeaf().GetValues();
		}
		SystemHeader header = GetSystemHeader();
		if (header != null)
		{
			// Unlike the first two accessors, the header path here checks the intermediate leaf
			// for null.
			BodyLeaf leaf = header.GetBodyLeaf();
			if (leaf != null)
			{
				return leaf.GetValues();
			}
		}
		return null;
	}

	private MeshRange GetMeshRange()
	{
		MeshSet meshSet = packet.GetMeshSet();
		if (meshSet == null)
		{
			return null;
		}
		MeshRange range = meshSet.GetPrimary();
		if (range != null)
		{
			return range;
		}
		// Falls back to a nested set's range when the top level has none. That nested set is not
		// checked for null.
		return meshSet.GetSecondary().GetBaseData();
	}

	private SparseSystem GetSparseSystem()
	{
		PartDataReader reader = packet.GetTrailer();
		if (reader == null)
		{
			return null;
		}
		return reader.GetData();
	}

	private SystemHeader GetSystemHeader()
	{
		SparseSystem system = GetSparseSystem();
		if (system == null)
		{
			return null;
		}
		return system.GetHeader();
	}

	public static MeshBuffersV2 Create(ParameterBlock parameters, bool first, bool second, bool third)
	{
		return new MeshBuffersV2(GeometryLookup.Create(parameters), Packet.ReadPacket(parameters, first, second, third));
	}
}
