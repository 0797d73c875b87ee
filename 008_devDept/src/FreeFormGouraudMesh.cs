/*
 * Holds the data of a free-form Gouraud shading. The base is built with
 * ShadingType.FreeFormGouraud and the dictionary taken from dictionarySource, while rows, columns,
 * components, the point array and the range sources are kept here and returned by accessors. The
 * arrays are handed out as stored, so callers share them with this object.
 */
#region

using System;
using System.Runtime.CompilerServices;

#endregion

internal sealed class FreeFormGouraudMesh : CompositeMapping
{
	private readonly Int32 rowCount;
	private readonly Int32 columnCount;
	private readonly Int32 componentCount;
	private readonly Double[] coordinates;
	private readonly RangeSourceBase[] functions;

	public FreeFormGouraudMesh(Boolean insideSelection, ByteSequenceValue dictionarySource, ChannelMapperBase channelMapper, PdfRectangle? boundingBox, Double[] decode, Int32 rows, Int32 columns, Int32 components, Double[] points, RangeSourceBase[] rangeSources)
		: base(ShadingType.FreeFormGouraud, insideSelection, dictionarySource.GetDictionary(), channelMapper, boundingBox, decode)
	{
		rowCount = rows;
		columnCount = columns;
		componentCount = components;
		coordinates = points;
		functions = rangeSources;
	}

	public Int32 RowCount()
	{
		return rowCount;
	}

	public Int32 ColumnCount()
	{
		return columnCount;
	}

	public Int32 ComponentCount()
	{
		return componentCount;
	}

	public Double[] Coordinates()
	{
		return coordinates;
	}

	[SpecialName]
	public override RangeSourceBase[] GetFunctions()
	{
		return functions;
	}
}
