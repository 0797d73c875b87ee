/*
 * Writes the fields of nine record kinds (hatch, face, lighting, mesh, texture, material, link,
 * trace and event data) through the shared Emitter, each method choosing fields by format version
 * and by global feature switches. Every method follows the same sequence: copy the context, call
 * Emitter.Begin, take its record from a slot under record.Entries.Key.Slots, write a subclass
 * marker, emit fields in a fixed order, and return Emitter.Finish(result). Arrays are bracketed by
 * BeginArray/EndArray, with BeginItem/EndItem around each element, so the opens and closes must
 * stay balanced. The hatch writer is the only one that can stop early: it returns 64 when a count
 * exceeds 10000 or an edge opcode is unknown.
 */
using System;

internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Writes a hatch record: chunk data, scale, bounds and header bytes, then each boundary path
	/// as either an edge list or a polyline, then pattern lines, the optional pixel size and the
	/// trailing 2D points. The result is the OR of SerializeChunkData results passed through
	/// Emitter.Finish, or 64 directly when a count exceeds 10000 or an edge opcode is not 1 to 4.
	/// </summary>
	public static int WriteHatchData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		HatchRecord hatch;
		int pathIndex, edgeIndex, lineIndex;
		int result = 0;
		int pointIndex, vertexIndex;
		// snapshot is a separate WriteContext built from context, while current is the same object
		// as context; Emitter.Begin receives both, along with the record, name and object type.
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		hatch = record.Entries.Key.Slots.Hatch;
		Emitter.WriteSubclass(StringResources.GetString(922939633), context);

		// SerializeChunkData runs only when OptionOne is off and the target is at least
		// Release2004. The next block adds a call under OptionFive with TargetVersion 25 or
		// higher, and both results are ORed into result.
		if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			result |= SerializeChunkData(context, hatch);
		}
		if (FlagSwitches.OptionFive && (int)context.TargetVersion >= 25)
		{
			result |= SerializeChunkData(context, hatch);
		}
		// Scale and Author are emitted only outside text mode, while the bounds and the three
		// header values below are always written.
		if (!FeatureFlags.IsTextMode())
		{
			Emitter.WriteDouble(context, StringResources.GetString(922938951), hatch.Scale, 30);
		}
		Emitter.WritePoint(context, hatch.Bounds, StringResources.GetString(922939241), 210);
		// When reading, the bounds are normalized after WritePoint has handled them, so later code
		// sees the normalized vector.
		if (FeatureFlags.IsReading)
		{
			PrimitiveReader.Normalize(hatch.Bounds);
		}
		if (!FeatureFlags.IsTextMode())
		{
			Emitter.WriteString(StringResources.GetString(923145239), hatch.Author, context, 2);
		}
		Emitter.WriteByte(StringResources.GetString(922924751), hatch.Locale, context, 70);
		Emitter.WriteByte(StringResources.GetString(922924731), hatch.Associative, context, 71);
		// hatch.Flags is written here and then used as the number of boundary paths. A value of 0
		// skips the whole path array.
		Emitter.WriteInt32(StringResources.GetString(922924710), hatch.Flags, context, 91);

		if (hatch.Flags > 0u)
		{
			Emitter.BeginArray(StringResources.GetString(922942967), hatch.Flags, context);
			for (pathIndex = 0; pathIndex < hatch.Flags; pathIndex++)
			{
				Emitter.BeginItem(context);
				Emitter.WriteUInt32(StringResources.GetString(922894074), hatch.Layers[pathIndex].Flags, context, 92);

				// Bit value 2 of a path's Flags chooses the layout. When it is clear, the path is
				// an edge list. When it is set, the else branch writes it as a polyline. For
				// example, Flags 6 takes the polyline branch.
				if ((hatch.Layers[pathIndex].Flags & 2u) == 0u)
				{
					Emitter.WriteUInt32(StringResources.GetString(922924694), hatch.Layers[pathIndex].VertexCount, context, 93);
					// The count has already been emitted when this limit is checked. A count of
					// 10001 sets the field to 0 and returns 64 at once, skipping Emitter.Finish
					// and the remaining paths.
					if (hatch.Layers[pathIndex].VertexCount > 10000u)
					{
						hatch.Layers[pathIndex].VertexCount = 0u;
						return 64;
					}
					if (hatch.Layers[pathIndex].VertexCount > 0u)
					{
						Emitter.BeginArray(StringResources.GetString(922942955), hatch.Layers[pathIndex].VertexCount, context);
						for (edgeIndex = 0; edgeIndex < hatch.Layers[pathIndex].VertexCount; edgeIndex++)
						{
							Emitter.BeginItem(context);
							// The opcode is written first, under 72, and then picks which
							// parameters follow. Values 1 to 4 are handled, and any other value
							// aborts the hatch.
							Emitter.WriteChar(StringResources.GetString(922913134), hatch.Layers[pathIndex].Commands[edgeIndex].Opcode, context, 72);

							switch (hatch.Layers[pathIndex].Commands[edgeIndex].Opcode)
							{
								// Opcode 1 writes two 2D points, ParamA and ParamB.
								case '\u0001':
									Emitter.WritePoint2D(context, StringResources.GetString(922924670), hatch.Layers[pathIndex].Commands[edgeIndex].ParamA, 10);
									Emitter.WritePoint2D(context, StringResources.GetString(922924649), hatch.Layers[pathIndex].Commands[edgeIndex].ParamB, 11);
									break;
								// Opcode 2 writes a centre point (ParamC), Radius, StartAngle,
								// EndAngle and the CounterClockwise flag.
								case '\u0002':
									Emitter.WritePoint2D(context, StringResources.GetString(923214571), hatch.Layers[pathIndex].Commands[edgeIndex].ParamC, 10);
									Emitter.WriteReal(StringResources.GetString(922924627), hatch.Layers[pathIndex].Commands[edgeIndex].Radius, context, 40);
									Emitter.WriteReal(StringResources.GetString(922937908), hatch.Layers[pathIndex].Commands[edgeIndex].StartAngle, context, 50);
									Emitter.WriteReal(StringResources.GetString(922937890), hatch.Layers[pathIndex].Commands[edgeIndex].EndAngle, context, 51);
									Emitter.WriteFlag(StringResources.GetString(922924614), hatch.Layers[pathIndex].Commands[edgeIndex].CounterClockwise, context, 73);
									break;
								// Opcode 3 shares ParamC, the angles and the flag with opcode 2,
								// but writes MajorAxis and AxisRatio instead of a radius.
								case '\u0003':
									Emitter.WritePoint2D(context, StringResources.GetString(923214571), hatch.Layers[pathIndex].Commands[edgeIndex].ParamC, 10);
									Emitter.WritePoint2D(context, StringResources.GetString(922924601), hatch.Layers[pathIndex].Commands[edgeIndex].MajorAxis, 11);
									Emitter.WriteReal(StringResources.GetString(922924586), hatch.Layers[pathIndex].Commands[edgeIndex].AxisRatio, context, 40);
									Emitter.WriteReal(StringResources.GetString(922937908), hatch.Layers[pathIndex].Commands[edgeIndex].StartAngle, context, 50);
									Emitter.WriteReal(StringResources.GetString(922937890), hatch.Layers[pathIndex].Commands[edgeIndex].EndAngle, context, 51);
									Emitter.WriteFlag(StringResources.GetString(922924614), hatch.Layers[pathIndex].Commands[edgeIndex].CounterClockwise, context, 73);
									break;
								// Opcode 4 writes all its header fields, including both counts,
								// before checking either count against the limit.
								case '\u0004':
									Emitter.WriteUInt32(StringResources.GetString(922912572), hatch.Layers[pathIndex].Commands[edgeIndex].Degree, context, 94);
									Emitter.WriteFlag(StringResources.GetString(922924562), hatch.Layers[pathIndex].Commands[edgeIndex].Rational, context, 73);
									Emitter.WriteFlag(StringResources.GetString(922924544), hatch.Layers[pathIndex].Commands[edgeIndex].Periodic, context, 74);
									Emitter.WriteUInt32(StringResources.GetString(922912484), hatch.Layers[pathIndex].Commands[edgeIndex].KnotCount, context, 95);
									Emitter.WriteUInt32(StringResources.GetString(922924526), hatch.Layers[pathIndex].Commands[edgeIndex].ControlPointCount, context, 96);

									// An oversized knot count is zeroed, and the two CloseItem
									// calls close the open edge item and path item before
									// returning 64.
									if (hatch.Layers[pathIndex].Commands[edgeIndex].KnotCount > 10000u)
									{
										hatch.Layers[pathIndex].Commands[edgeIndex].KnotCount = 0u;
										Emitter.CloseItem(context);
										Emitter.CloseItem(context);
										return 64;
									}
									// Writes exactly KnotCount doubles from Knots, so Knots must
									// hold at least that many values.
									Emitter.WriteDoubles(context, hatch.Layers[pathIndex].Commands[edgeIndex].Knots, StringResources.GetString(922912434), (int)hatch.Layers[pathIndex].Commands[edgeIndex].KnotCount, 40);

									// The control-point limit is checked only after the knots have
									// been written, so a failure here still leaves the knots in
									// the output.
									if (hatch.Layers[pathIndex].Commands[edgeIndex].ControlPointCount > 10000u)
									{
										hatch.Layers[pathIndex].Commands[edgeIndex].ControlPointCount = 0u;
										Emitter.CloseItem(context);
										Emitter.CloseItem(context);
										return 64;
									}
									if (hatch.Layers[pathIndex].Commands[edgeIndex].ControlPointCount > 0u)
									{
										Emitter.BeginArray(StringResources.GetString(922924501), hatch.Layers[pathIndex].Commands[edgeIndex].ControlPointCount, context);
										for (pointIndex = 0; pointIndex < hatch.Layers[pathIndex].Commands[edgeIndex].ControlPointCount; pointIndex++)
										{
											Emitter.BeginItem(context);
											// Each control point is a 2D point. A weight
											// (EntryValue) follows only when Rational is non-zero,
											// so the width of each item depends on that flag.
											Emitter.WritePoint2D(context, StringResources.GetString(922913015), hatch.Layers[pathIndex].Commands[edgeIndex].Entries[pointIndex].EntryName, 10);
											if (hatch.Layers[pathIndex].Commands[edgeIndex].Rational != 0)
											{
												Emitter.WriteReal(StringResources.GetString(922924480), hatch.Layers[pathIndex].Commands[edgeIndex].Entries[pointIndex].EntryValue, context, 40);
											}
											Emitter.EndItem(context);
										}
										Emitter.EndArray(StringResources.GetString(922924501), context);
									}
									// Fit points are written only when Entries is null and the
									// target is Release2013 or later. FitPointCount is emitted
									// under 97 and then gives the number of points taken from
									// FitPoints.
									if (hatch.Layers[pathIndex].Commands[edgeIndex].Entries == null && ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
									{
										Emitter.WriteUInt32(StringResources.GetString(922924467), hatch.Layers[pathIndex].Commands[edgeIndex].FitPointCount, context, 97);
										Emitter.WritePoints2D(context, StringResources.GetString(922924450), hatch.Layers[pathIndex].Commands[edgeIndex].FitPoints, hatch.Layers[pathIndex].Commands[edgeIndex].FitPointCount, 11);
									}
									break;
								default:
									// An unknown opcode is replaced by '\0'. The edge item and
									// path item are closed, and 64 is returned without
									// Emitter.Finish.
									hatch.Layers[pathIndex].Commands[edgeIndex].Opcode = '\0';
									Emitter.CloseItem(context);
									Emitter.CloseItem(context);
									return 64;
							}
							Emitter.EndItem(context);
						}
						Emitter.EndArray(StringResources.GetString(922942955), context);
					}
				}
				else
				{
					// The polyline form writes HasBulge under 72 and IsClosed under 73. These are
					// the same codes the edge form uses for opcode and flag values.
					Emitter.WriteFlag(StringResources.GetString(922924437), hatch.Layers[pathIndex].HasBulge, context, 72);
					Emitter.WriteFlag(StringResources.GetString(923210863), hatch.Layers[pathIndex].IsClosed, context, 73);
					Emitter.WriteUInt32(StringResources.GetString(922924694), hatch.Layers[pathIndex].VertexCount, context, 93);
					if (hatch.Layers[pathIndex].VertexCount > 0u)
					{
						Emitter.BeginArray(StringResources.GetString(922942944), hatch.Layers[pathIndex].VertexCount, context);
						for (vertexIndex = 0; vertexIndex < hatch.Layers[pathIndex].VertexCount; vertexIndex++)
						{
							Emitter.BeginItem(context);
							Emitter.WritePoint2D(context, StringResources.GetString(922913015), hatch.Layers[pathIndex].Vertices[vertexIndex].Point, 10);
							// Each vertex item holds a 2D point, plus a bulge under 42 only when
							// HasBulge is non-zero. HasBulge is tested once per vertex, but its
							// value is the same for the whole path.
							if (hatch.Layers[pathIndex].HasBulge != 0)
							{
								Emitter.WriteReal(StringResources.GetString(922912985), hatch.Layers[pathIndex].Vertices[vertexIndex].Bulge, context, 42);
							}
							Emitter.EndItem(context);
						}
						Emitter.EndArray(StringResources.GetString(922942944), context);
					}
				}

				// Label2 is written here and then used as the number of handles WriteHandles emits
				// from the path's Tag.
				Emitter.WriteUInt32(StringResources.GetString(922924416), hatch.Layers[pathIndex].Label2, context, 97);
				if (FeatureFlags.IsReading)
				{
					// When reading, hatch.Tag becomes 1 once any path has bit value 4 set, and it
					// stays 1 for later paths. For example, path Flags 0, 4, 0 leave Tag at 1
					// after the second path.
					hatch.Tag = (hatch.Tag != 0 || (hatch.Layers[pathIndex].Flags & 4u) != 0u) ? '\u0001' : '\0';
				}
				Emitter.WriteHandles(context, StringResources.GetString(922924389), hatch.Layers[pathIndex].Tag, hatch.Layers[pathIndex].Label2, 4, 330);
				Emitter.EndItem(context);
			}
			Emitter.EndArray(StringResources.GetString(922942967), context);
		}

		// Width and Height are written on every path through the method, before the pattern block.
		Emitter.WriteInt16(StringResources.GetString(922938051), hatch.Width, context, 75);
		Emitter.WriteInt16(StringResources.GetString(922924366), hatch.Height, context, 76);

		// Pattern-line data is written only when Locale, emitted earlier under 70, is zero. In
		// that case Dpi serves as the number of marker lines.
		if (hatch.Locale == 0)
		{
			Emitter.WriteDouble(context, StringResources.GetString(922924347), hatch.Left, 52);
			Emitter.WriteDouble(context, StringResources.GetString(922924335), hatch.Top, 41);
			Emitter.WriteByte(StringResources.GetString(922924315), hatch.Separator, context, 77);
			Emitter.WriteInt16(StringResources.GetString(922924297), hatch.Dpi, context, 78);
			if (hatch.Dpi > 0)
			{
				Emitter.BeginArray(StringResources.GetString(922942923), hatch.Dpi, context);
				for (lineIndex = 0; lineIndex < hatch.Dpi; lineIndex++)
				{
					Emitter.BeginItem(context);
					// Each pattern line writes its Angle, BasePoint and LineOffset, then DashCount
					// dashes. Dashes must hold at least DashCount values.
					Emitter.WriteReal(StringResources.GetString(922924347), hatch.Markers[lineIndex].Angle, context, 53);
					Emitter.WriteCoordinates(context, hatch.Markers[lineIndex].BasePoint, StringResources.GetString(922924278), 0);
					Emitter.WriteCoordinates(context, hatch.Markers[lineIndex].LineOffset, StringResources.GetString(922893235), 0);
					Emitter.WriteDoubles(context, hatch.Markers[lineIndex].Dashes, StringResources.GetString(922943019), (int)hatch.Markers[lineIndex].DashCount, 49);
					Emitter.EndItem(context);
				}
				Emitter.EndArray(StringResources.GetString(922942923), context);
			}
		}

		if (FeatureFlags.WritesMarkers)
		{
			Emitter.WriteByte(StringResources.GetString(922924268), hatch.Tag, context, 0);
		}
		// PixelSize is written only when Tag is non-zero. Tag may have been raised by the path
		// loop, so on a read this test depends on the bit-4 path flags.
		if (hatch.Tag != 0)
		{
			Emitter.WriteDouble(context, StringResources.GetString(922924250), hatch.PixelSize, 47);
		}
		// Version is written under 98 and then used as the number of 2D points taken from
		// Segments.
		Emitter.WriteInt32(StringResources.GetString(922924233), hatch.Version, context, 98);
		Emitter.WritePoints2D(context, StringResources.GetString(922924217), hatch.Segments, hatch.Version, 10);

		if (FlagSwitches.OptionOne)
		{
			ServiceResolver.IsAtLeast(FormatVersion.Release2004, context);
		}
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Writes a face record as four corner points plus flags. For Release13 and Release14 these are
	/// plain points. From Release2000 on, a Glyph byte comes first, the first corner may go out
	/// flattened, the other three corners are written as relative points, and Flags follows only
	/// when Glyph is zero.
	/// </summary>
	public static int WriteFaceData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		FaceRecord face = record.Entries.Key.Slots.Face;
		Emitter.WriteSubclass(StringResources.GetString(922924205), context);

		// The two version blocks are independent, so a target can fall into the first, the second,
		// or neither.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
		{
			Emitter.WritePoint(context, face.Anchor, StringResources.GetString(922924190), 10);
			Emitter.WritePoint(context, face.Pivot, StringResources.GetString(922924176), 11);
			Emitter.WritePoint(context, face.Offset, StringResources.GetString(922924162), 12);
			Emitter.WritePoint(context, face.Scale, StringResources.GetString(922924148), 13);
			Emitter.WriteInt16(StringResources.GetString(922924134), face.Flags, context, 70);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			Emitter.WriteByte(StringResources.GetString(922924116), face.Glyph, context, 0);
			if (FeatureFlags.HasExtendedData)
			{
				if (FeatureFlags.WritesMarkers)
				{
					Emitter.WriteByte(StringResources.GetString(922913378), face.Shortcut, context, 0);
				}
				// Under extended data, the first corner goes out without its Z value. The reading
				// branch below sets Z from Shortcut: 0 when Shortcut is non-zero, read under code 30 otherwise.
				Emitter.WriteFlatPoint(context, face.Anchor, StringResources.GetString(922924190), 10);
			}
			if (FeatureFlags.IsReading)
			{
				// The read path takes Shortcut first because its value decides whether Anchor.Z is
				// read or set to zero.
				ServiceResolver.ReadCharCode(context, ref face.Shortcut, 0);
				ServiceResolver.ReadBoundedDouble(record, context, ref face.Anchor.X, 10);
				ServiceResolver.ReadBoundedDouble(record, context, ref face.Anchor.Y, 20);
				if (face.Shortcut != 0)
				{
					face.Anchor.Z = 0d;
				}
				else
				{
					ServiceResolver.ReadBoundedDouble(record, context, ref face.Anchor.Z, 30);
				}
			}
			Emitter.WriteRelativePoint(context, face.Pivot, StringResources.GetString(922924176), 11);
			Emitter.WriteRelativePoint(context, face.Offset, StringResources.GetString(922924162), 12);
			Emitter.WriteRelativePoint(context, face.Scale, StringResources.GetString(922924148), 13);
			// Flags is omitted when Glyph is non-zero, so a reader must know Glyph before it
			// expects code 70.
			if (face.Glyph == 0)
			{
				Emitter.WriteInt16(StringResources.GetString(922924134), face.Flags, context, 70);
			}
		}
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Writes a record with two 16-bit values and handle references. Release13 to Release2000
	/// targets get two single handles, Release2004 and later get a counted handle array, and every
	/// target ends with an owner handle.
	/// </summary>
	public static int WriteLightingData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		PointTriple point = record.Entries.Key.Slots.Filters;
		Emitter.WriteSubclass(StringResources.GetString(922924097), context);

		if (!FeatureFlags.IsTextMode())
		{
			// Outside text mode, Marker is set to 1 on the record before anything else is written.
			point.Marker = '\u0001';
		}
		Emitter.WriteInt16(StringResources.GetString(922924074), point.Y, context, 71);
		Emitter.WriteInt16(StringResources.GetString(922924059), point.Z, context, 72);
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			// HandleCount is written for Release2004 and later, and the array below uses the same
			// value as its length. The handle array must therefore hold at least HandleCount
			// entries.
			Emitter.WriteInt32(StringResources.GetString(922937778), point.HandleCount, context, 0);
		}
		if (FeatureFlags.InVersionRange(FormatVersion.Release13, FormatVersion.Release2000, context))
		{
			Emitter.WriteHandle(context, point.FirstHandle, StringResources.GetString(922913101), 4, 0);
			Emitter.WriteHandle(context, point.SecondHandle, StringResources.GetString(922913082), 4, 0);
		}
		if (FeatureFlags.FromVersion(FormatVersion.Release2004, context))
		{
			Emitter.WriteHandleArray(point.Handles, StringResources.GetString(923258963), context, (int)point.HandleCount, 4, 0);
		}
		// The owner handle is passed 3, where the other handles in this method are passed 4.
		Emitter.WriteHandle(context, point.OwnerHandle, StringResources.GetString(922913064), 3, 0);
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Writes a record made of two subclass markers, a code taken from holder.Tag and one point.
	/// </summary>
	public static int WriteMeshData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		ReferenceHolder holder = record.Entries.Key.Slots.Nu;
		Emitter.WriteSubclass(StringResources.GetString(922913051), context);
		Emitter.WriteSubclass(StringResources.GetString(922924044), context);
		Emitter.WriteCode(StringResources.GetString(922894074), holder.Tag, context, 0);
		Emitter.WritePoint(context, holder.Anchor, StringResources.GetString(922913015), 10);
		FeatureFlags.IsTextMode();
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Writes a texture record's selection and four channel values, or nothing beyond the subclass
	/// marker when OptionOne is on. EnableFirstFlags chooses between a generic object list and four
	/// fixed 16-bit fields.
	/// </summary>
	public static int WriteTextureData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		ColorPalette palette = record.Entries.Key.Slots.Xi;
		Emitter.WriteSubclass(StringResources.GetString(922924015), context);

		if (!FlagSwitches.OptionOne)
		{
			if (FlagSwitches.EnableFirstFlags)
			{
				Emitter.WriteCode(StringResources.GetString(922894074), palette.Selected, context, 0);
				object[] channels = null;
				if (palette.Channels != null)
				{
					// WriteObjects takes an object array, so each ushort channel is boxed. A null
					// Channels array stays null and is passed through as null.
					channels = Array.ConvertAll<ushort, object>(palette.Channels, value => value);
				}
				Emitter.WriteObjects(context, channels, StringResources.GetString(922923994), 4, 0);
			}
			else
			{
				// This branch sets Selected to 0x80 and reads Channels[0] through Channels[3].
				// Channels must therefore be non-null with at least four elements, or indexing
				// throws.
				palette.Selected = '\u0080';
				Emitter.WriteInt16(StringResources.GetString(922923980), palette.Channels[0], context, 71);
				Emitter.WriteInt16(StringResources.GetString(922923963), palette.Channels[1], context, 71);
				Emitter.WriteInt16(StringResources.GetString(922923946), palette.Channels[2], context, 71);
				Emitter.WriteInt16(StringResources.GetString(922923929), palette.Channels[3], context, 71);
			}
		}
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Writes six 16-bit colour fields, then the same version-dependent handle layout as the
	/// lighting writer: a count for Release2004 and later, two single handles for Release13 to
	/// Release2000, a counted array for Release2004 and later, and a final owner handle.
	/// </summary>
	public static int WriteMaterialData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		ColorMap colorMap = record.Entries.Key.Slots.Colors;
		Emitter.WriteSubclass(StringResources.GetString(922923912), context);
		FeatureFlags.IsTextMode();
		// Red is written under 0, Green under 75, and the remaining fields under 71 through 74, so
		// the field order differs from the order of the codes.
		Emitter.WriteInt16(StringResources.GetString(922894074), colorMap.Red, context, 0);
		Emitter.WriteInt16(StringResources.GetString(922913134), colorMap.Green, context, 75);
		Emitter.WriteInt16(StringResources.GetString(922923890), colorMap.Blue, context, 71);
		Emitter.WriteInt16(StringResources.GetString(922923876), colorMap.Alpha, context, 72);
		Emitter.WriteInt16(StringResources.GetString(922923862), colorMap.Hue, context, 73);
		Emitter.WriteInt16(StringResources.GetString(922923846), colorMap.Saturation, context, 74);
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			Emitter.WriteInt32(StringResources.GetString(922937778), colorMap.HandleCount, context, 0);
		}
		// This range test uses ServiceResolver.IsBetween, while the lighting writer uses
		// FeatureFlags.InVersionRange for the same Release13 to Release2000 bounds.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context))
		{
			Emitter.WriteHandle(context, colorMap.FirstHandle, StringResources.GetString(922913101), 4, 0);
			Emitter.WriteHandle(context, colorMap.SecondHandle, StringResources.GetString(922913082), 4, 0);
		}
		if (FeatureFlags.FromVersion(FormatVersion.Release2004, context))
		{
			// The handle array length comes from HandleCount, which was written just above for the
			// same versions.
			Emitter.WriteHandleArray(colorMap.Handles, StringResources.GetString(923258963), context, (int)colorMap.HandleCount, 4, 0);
		}
		Emitter.WriteHandle(context, colorMap.OwnerHandle, StringResources.GetString(922913064), 3, 0);
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Emits the same layout as WriteMeshData, with link.Letter as the code and link.Position as
	/// the point.
	/// </summary>
	public static int WriteLinkData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		Link link = record.Entries.Key.Slots.Mu;
		Emitter.WriteSubclass(StringResources.GetString(922913051), context);
		Emitter.WriteSubclass(StringResources.GetString(922924044), context);
		Emitter.WriteCode(StringResources.GetString(922894074), link.Letter, context, 0);
		Emitter.WritePoint(context, link.Position, StringResources.GetString(922913015), 10);
		FeatureFlags.IsTextMode();
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Writes four 3D points together with a position vector and a mass. The targets split at
	/// Release13: targets up to Release13 write the points first and then add the position and mass
	/// only when bits 1 and 2 of the record key are set. Later targets always write thickness and
	/// mass first, then the points and an extrusion.
	/// </summary>
	public static int WriteTraceData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		TraceRecord trace = record.Entries.Key.Slots.Trace;
		Emitter.WriteSubclass(StringResources.GetString(922923830), context);

		if (ServiceResolver.IsAtMost(FormatVersion.Release13, context))
		{
			Emitter.WritePoint3D(context, trace.Head, StringResources.GetString(922924190), 10);
			Emitter.WritePoint3D(context, trace.Tail, StringResources.GetString(922924176), 11);
			Emitter.WritePoint3D(context, trace.Bend, StringResources.GetString(922924162), 12);
			Emitter.WritePoint3D(context, trace.Twist, StringResources.GetString(922924148), 13);
			// TestBit on the record key gates each optional field separately, so either field can
			// appear without the other.
			if (FeatureFlags.TestBit(record.Entries.Key, 1) != 0)
			{
				Emitter.WriteNormal(context, trace.Position, StringResources.GetString(922939241), 210);
			}
			if (FeatureFlags.TestBit(record.Entries.Key, 2) != 0)
			{
				Emitter.WriteOptionalDouble(context, StringResources.GetString(922938951), trace.Mass, 38);
			}
		}
		else
		{
			// For newer targets, thickness and mass come before the points, so the field order
			// differs from the older layout as well as the set of fields.
			FeatureFlags.WriteThickness(StringResources.GetString(922939257), trace.Weight, context, 39);
			Emitter.WriteDouble(context, StringResources.GetString(922938951), trace.Mass, 38);
			Emitter.WritePoint3D(context, trace.Head, StringResources.GetString(922924190), 10);
			Emitter.WritePoint3D(context, trace.Tail, StringResources.GetString(922924176), 11);
			Emitter.WritePoint3D(context, trace.Bend, StringResources.GetString(922924162), 12);
			Emitter.WritePoint3D(context, trace.Twist, StringResources.GetString(922924148), 13);
			Emitter.WriteExtrusion(StringResources.GetString(922939241), trace.Position, context, 210);
		}
		return Emitter.Finish(result);
	}

	/// <summary>
	/// Emits the same layout as WriteTraceData, reading Head, Tail, Bend, Twist, Position, Mass and
	/// Weight from the Bone slot instead of the trace record.
	/// </summary>
	public static int WriteEventData(string name, ObjectRecord record, WriteContext context, FontFile font, ObjectType objectType)
	{
		int result = 0;
		WriteContext snapshot = new WriteContext(context);
		WriteContext current = context;
		Emitter.Begin(context, record, name, objectType, snapshot, current);
		Bone bone = record.Entries.Key.Slots.Steps;
		Emitter.WriteSubclass(StringResources.GetString(922923830), context);

		// As in the trace writer, TestBit on the record key decides whether Position and Mass
		// appear for Release13 and earlier targets.
		if (ServiceResolver.IsAtMost(FormatVersion.Release13, context))
		{
			Emitter.WritePoint3D(context, bone.Head, StringResources.GetString(922924190), 10);
			Emitter.WritePoint3D(context, bone.Tail, StringResources.GetString(922924176), 11);
			Emitter.WritePoint3D(context, bone.Bend, StringResources.GetString(922924162), 12);
			Emitter.WritePoint3D(context, bone.Twist, StringResources.GetString(922924148), 13);
			if (FeatureFlags.TestBit(record.Entries.Key, 1) != 0)
			{
				Emitter.WriteNormal(context, bone.Position, StringResources.GetString(922939241), 210);
			}
			if (FeatureFlags.TestBit(record.Entries.Key, 2) != 0)
			{
				Emitter.WriteOptionalDouble(context, StringResources.GetString(922938951), bone.Mass, 38);
			}
		}
		else
		{
			// From the version after Release13 on, Weight and Mass lead the record, and the
			// position is written as an extrusion rather than as a normal.
			FeatureFlags.WriteThickness(StringResources.GetString(922939257), bone.Weight, context, 39);
			Emitter.WriteDouble(context, StringResources.GetString(922938951), bone.Mass, 38);
			Emitter.WritePoint3D(context, bone.Head, StringResources.GetString(922924190), 10);
			Emitter.WritePoint3D(context, bone.Tail, StringResources.GetString(922924176), 11);
			Emitter.WritePoint3D(context, bone.Bend, StringResources.GetString(922924162), 12);
			Emitter.WritePoint3D(context, bone.Twist, StringResources.GetString(922924148), 13);
			Emitter.WriteExtrusion(StringResources.GetString(922939241), bone.Position, context, 210);
		}
		return Emitter.Finish(result);
	}
}
