/*
 * Holds a record together with a list of control points, each a key and offset, and a list of
 * short indices. It writes both lists to a stream in big-endian form. Point lookup by index clamps
 * indices past the end to the last control point.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class MetricsEntry : INamedNode, IStreamWriter
{
	private readonly GlyphTableRecord record;
	private readonly IReadOnlyList<KeyOffset> controlPoints;
	private readonly IReadOnlyList<short> indices;

	public MetricsEntry(GlyphTableRecord record, IReadOnlyList<KeyOffset> controlPoints, IReadOnlyList<short> indices)
	{
		this.record = record;
		this.controlPoints = controlPoints ?? throw new ArgumentNullException(ResourceStrings.GetString(984710219));
		this.indices = indices ?? throw new ArgumentNullException(ResourceStrings.GetString(984710268));
	}

	public string Name()
	{
		return ResourceStrings.GetString(984704768);
	}

	public GlyphTableRecord GetContent()
	{
		return record;
	}

	public IReadOnlyList<KeyOffset> GetControlPoints()
	{
		return controlPoints;
	}

	public IReadOnlyList<short> GetIndices()
	{
		return indices;
	}

	public ushort GetPointValue(int index)
	{
		// Negative indices throw, and large ones are clamped below. With 3 points, index 7 returns
		// the key of point 2. An empty list leaves no last point to fall back on.
		if (index < 0)
			throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984710257), ResourceStrings.GetString(984710250));

		if (index < GetControlPoints().Count)
			return GetControlPoints()[index].GetKey();
		return GetControlPoints()[GetControlPoints().Count - 1].GetKey();
	}

	public void Write(Stream stream)
	{
		// No counts are written, so a reader must know both list lengths. Each point takes 4 bytes
		// (uint16 key, then int16 offset) and each index 2, so 2 points and 3 indices give 14
		// bytes.
		for (int i = 0; i < GetControlPoints().Count; i++)
		{
			KeyOffset point = GetControlPoints()[i];
			StreamWriteExtensions.WriteUInt16BigEndian(stream, point.GetKey());
			StreamWriteExtensions.WriteInt16BigEndian(stream, point.GetOffset());
		}

		for (int i = 0; i < GetIndices().Count; i++)
		{
			short value = GetIndices()[i];
			StreamWriteExtensions.WriteInt16BigEndian(stream, value);
		}
	}
}
