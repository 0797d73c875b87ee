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
			return range.__n15e8e3f6e98139a553d32905().__n8bbc3091782c5f1fd5cae413();
		}
		SystemHeader header = GetSystemHeader();
		if (header != null)
		{
			return header.__n15e8e3f6e98139a553d32905().__n8bbc3091782c5f1fd5cae413();
		}
		return null;
	}

	public IList<double> GetSecondValues()
	{
		MeshRange range = GetMeshRange();
		if (range != null)
		{
			return range.__nc509f0b74921cf021f0e523c().__n74dba1892ffda80c3b721bc4();
		}
		SystemHeader header = GetSystemHeader();
		if (header != null)
		{
			return header.__nc509f0b74921cf021f0e523c().__n74dba1892ffda80c3b721bc4();
		}
		return null;
	}

	public IList<double> GetThirdValues()
	{
		MeshRange range = GetMeshRange();
		if (range != null)
		{
			return range.__n55c18c686caacc13100cf901().__n9036275096275e97cc375f70();
		}
		SystemHeader header = GetSystemHeader();
		if (header != null)
		{
			// Unlike the first two accessors, the header path here checks the intermediate leaf
			// for null.
			BodyLeaf leaf = header.__n55c18c686caacc13100cf901();
			if (leaf != null)
			{
				return leaf.__n9036275096275e97cc375f70();
			}
		}
		return null;
	}

	private MeshRange GetMeshRange()
	{
		MeshSet meshSet = packet.__n66aa1241c104f20204effcef();
		if (meshSet == null)
		{
			return null;
		}
		MeshRange range = meshSet.__n8d6bdcde669917ddd1ec5d86();
		if (range != null)
		{
			return range;
		}
		// Falls back to a nested set's range when the top level has none. That nested set is not
		// checked for null.
		return meshSet.__n58c7fd6d8f8797802d8302aa().__n8d6bdcde669917ddd1ec5d86();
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
		return new MeshBuffersV2(GeometryLookup.guf(parameters), Packet.ReadPacket(parameters, first, second, third));
	}
}
