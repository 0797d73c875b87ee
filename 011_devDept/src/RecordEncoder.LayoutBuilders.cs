internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Each builder in this class uses the same frame. output is a new WriteContext built from
	/// context, and current starts as context and may be replaced by BeginObject through its ref.
	/// The fields are then moved one after another on the same context, so their order is part of
	/// the layout. ReadVersion13Data runs after the fields, and the int from EndObject (given
	/// output, current and a final 0) is returned. This builder moves the Gains light's colour,
	/// intensity, direction and reach, with no version or flag branching.
	/// </summary>
	public static int BuildBasicLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		Light light = record.Entries.Key.Slots.Gains;

		// Color
		ServiceResolver.ReadRangedDouble(ref light.Red, 10, context);
		ServiceResolver.ReadRangedDouble(ref light.Green, 20, context);
		ServiceResolver.ReadRangedDouble(ref light.Blue, 30, context);

		ServiceResolver.ReadDoubleValue(context, ref light.Intensity, 39);
		ServiceResolver.ReadPoint3DBits(context, ref light.Direction, 210);
		ServiceResolver.ReadRangedDouble(ref light.Reach, 50, context);

		ServiceResolver.ReadVersion13Data(context, record);
		return ServiceResolver.EndObject(context, output, current, record, 0);
	}

	/// <summary>
	/// Moves the Tau trajectory in one of two layouts chosen by version. Before Release13, origin
	/// and duration are always present, and Target and Origin.Z appear only when flag bits 1 and 2
	/// of the key test nonzero. From Release13 on, origin, duration, speed and target are all moved
	/// unconditionally. Speed has no place in the older layout.
	/// </summary>
	public static int BuildConditionalLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		Trajectory trajectory = record.Entries.Key.Slots.Tau;

		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadPointLegacy(ref trajectory.Origin, context, 10);
			ServiceResolver.ReadBoundedDouble(record, context, ref trajectory.Duration, 40);

			// Optional fields
			if (FeatureFlags.TestFlag(record.Entries.Key, 1) != 0)
				ServiceResolver.ReadNormalLegacy(ref trajectory.Target, context, 210);

			// Origin.Z gets its own read under bit 2, apart from the origin point read at the top
			// of this branch.
			if (FeatureFlags.TestFlag(record.Entries.Key, 2) != 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref trajectory.Origin.Z, 38);
		}
		else
		{
			// From Release13 on, every field is present, so no flag bits are tested.
			ServiceResolver.ReadPoint3DChecked(ref trajectory.Origin, 10, context);
			ServiceResolver.ReadRangedDouble(ref trajectory.Duration, 40, context);
			ServiceResolver.ReadDoubleValue(context, ref trajectory.Speed, 39);
			ServiceResolver.ReadPoint3DBits(context, ref trajectory.Target, 210);
		}

		ServiceResolver.ReadVersion13Data(context, record);
		return ServiceResolver.EndObject(context, output, current, record, 0);
	}

	/// <summary>
	/// Uses the same version split as the conditional layout, here for the Rho offset data. Before
	/// Release13, Origin, OffsetX, ScaleX and ScaleY are always moved, while Normal and Origin.Z
	/// depend on flag bits 1 and 2. From Release13 on, OffsetY and Normal are moved unconditionally
	/// between OffsetX and the two scales.
	/// </summary>
	public static int BuildExtendedLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		OffsetData offset = record.Entries.Key.Slots.Rho;

		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadPointLegacy(ref offset.Origin, context, 10);
			ServiceResolver.ReadBoundedDouble(record, context, ref offset.OffsetX, 40);
			ServiceResolver.ReadBoundedDouble(record, context, ref offset.ScaleX, 50);
			ServiceResolver.ReadBoundedDouble(record, context, ref offset.ScaleY, 51);

			// Optional fields
			if (FeatureFlags.TestFlag(record.Entries.Key, 1) != 0)
				ServiceResolver.ReadNormalLegacy(ref offset.Normal, context, 210);

			if (FeatureFlags.TestFlag(record.Entries.Key, 2) != 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref offset.Origin.Z, 38);
		}
		else
		{
			ServiceResolver.ReadPoint3DChecked(ref offset.Origin, 10, context);
			ServiceResolver.ReadRangedDouble(ref offset.OffsetX, 40, context);
			ServiceResolver.ReadDoubleValue(context, ref offset.OffsetY, 39);
			ServiceResolver.ReadPoint3DBits(context, ref offset.Normal, 210);
			ServiceResolver.ReadRangedDouble(ref offset.ScaleX, 50, context);
			ServiceResolver.ReadRangedDouble(ref offset.ScaleY, 51, context);
		}

		ServiceResolver.ReadVersion13Data(context, record);
		return ServiceResolver.EndObject(context, output, current, record, 0);
	}

	/// <summary>
	/// Moves only the axis start and end points as checked 3D points, with no version or flag
	/// branching.
	/// </summary>
	public static int BuildAxisLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		ServiceResolver.ReadPoint3DChecked(ref record.Entries.Key.Slots.Axis.Start, 10, context);
		ServiceResolver.ReadPoint3DChecked(ref record.Entries.Key.Slots.Axis.End, 11, context);

		ServiceResolver.ReadVersion13Data(context, record);
		return ServiceResolver.EndObject(context, output, current, record, 0);
	}

	/// <summary>
	/// Moves the grid origin, corner and normal as checked 3D points, then spacing and the two
	/// scales, with no version branching.
	/// </summary>
	public static int BuildGridLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		ServiceResolver.ReadPoint3DChecked(ref record.Entries.Key.Slots.Grid.Origin, 10, context);
		ServiceResolver.ReadPoint3DChecked(ref record.Entries.Key.Slots.Grid.Corner, 11, context);
		ServiceResolver.ReadPoint3DChecked(ref record.Entries.Key.Slots.Grid.Normal, 210, context);
		ServiceResolver.ReadRangedDouble(ref record.Entries.Key.Slots.Grid.Spacing, 40, context);
		ServiceResolver.ReadRangedDouble(ref record.Entries.Key.Slots.Grid.ScaleX, 41, context);
		ServiceResolver.ReadRangedDouble(ref record.Entries.Key.Slots.Grid.ScaleY, 42, context);

		ServiceResolver.ReadVersion13Data(context, record);
		return ServiceResolver.EndObject(context, output, current, record, 0);
	}

	/// <summary>
	/// Moves the Beta glyph data in layouts chosen by version. Before Release13, most fields depend
	/// on flag bits of the key. Between Release13 and Release14, every field is moved in a fixed
	/// order. Since Release2000, a bit mask held in Letter skips fields. The Hash reference can be
	/// moved twice: once at the start when hashing is enabled, and once after ReadVersion13Data for
	/// Release13 and later.
	/// </summary>
	public static int BuildFullLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		GlyphInfo glyph = record.Entries.Key.Slots.Beta;

		// This runs before any version branch, so Hash precedes all geometry when it is enabled.
		if (FeatureFlags.IsHashEnabled())
			ServiceResolver.ReadReference(output, 5, fontFile, record, ref glyph.Hash, 7);

		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadPointLegacy(ref glyph.Outline, context, 10);
			ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Midline, 40);
			ServiceResolver.ReadTextValue(ref glyph.Name, 1, context);

			// Optional fields
			if (FeatureFlags.TestFlag(record.Entries.Key, 1) != 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Baseline, 50);

			if (FeatureFlags.TestFlag(record.Entries.Key, 2) != 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Xheight, 41);

			if (FeatureFlags.TestFlag(record.Entries.Key, 4) != 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Descender, 51);

			// Bit 8 carries a raw char for ExtendedFlags. The reading side stores it on the key,
			// and the writing side sends the stored value back cast to char. ResetState runs after
			// either side.
			if (FeatureFlags.TestFlag(record.Entries.Key, 8) != 0)
			{
				if (FeatureFlags.IsReading)
					record.Entries.Key.ExtendedFlags = PrimitiveReader.ReadRawChar(context);

				if (FeatureFlags.IsWriting)
					PrimitiveReader.WriteRawChar(context, (char)record.Entries.Key.ExtendedFlags);

				FeatureFlags.ResetState();
			}

			// Index, Weight and Flags each go through ReadNamedShort with the same resource
			// string, each under its own flag bit.
			if (FeatureFlags.TestFlag(record.Entries.Key, 16) != 0)
				ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref glyph.Index, 71);

			if (FeatureFlags.TestFlag(record.Entries.Key, 32) != 0)
				ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref glyph.Weight, 72);

			if (FeatureFlags.TestFlag(record.Entries.Key, 64) != 0)
				ServiceResolver.ReadPointLegacy(ref glyph.Pen, context, 11);

			if (FeatureFlags.TestFlag(record.Entries.Key, 256) != 0)
				ServiceResolver.ReadNamedShort(context, StringResources.GetString(922894083), ref glyph.Flags, 73);
		}

		// No flag bits are tested in this range. All thirteen fields are moved unconditionally in
		// the order shown.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
		{
			ServiceResolver.ReadRangedDouble(ref glyph.Advance, 30, context);
			ServiceResolver.ReadPointLegacy(ref glyph.Outline, context, 10);
			ServiceResolver.ReadPointLegacy(ref glyph.Pen, context, 11);
			ServiceResolver.ReadPoint3DChecked(ref glyph.Origin, 210, context);
			ServiceResolver.ReadRangedDouble(ref glyph.Ascender, 39, context);
			ServiceResolver.ReadRangedDouble(ref glyph.Descender, 51, context);
			ServiceResolver.ReadRangedDouble(ref glyph.Baseline, 50, context);
			ServiceResolver.ReadRangedDouble(ref glyph.Midline, 40, context);
			ServiceResolver.ReadRangedDouble(ref glyph.Xheight, 41, context);
			ServiceResolver.ReadTextValue(ref glyph.Name, 1, context);
			ServiceResolver.ReadUShortField(context, ref glyph.Index, 71);
			ServiceResolver.ReadUShortField(context, ref glyph.Weight, 72);
			ServiceResolver.ReadUShortField(context, ref glyph.Flags, 73);
		}

		if (FeatureFlags.IsSince(FormatVersion.Release2000, context))
		{
			// Each set bit marks a field holding its default value
			ServiceResolver.ReadCharValue(context, ref glyph.Letter, 0);
			// Example: with defaults of 5, bits 1 and 4 are set, so Advance and Descender are not
			// touched here. Pen, Baseline, Xheight, Index, Weight and Flags are still moved
			// because their bits are clear.
			char defaults = glyph.Letter;

			if ((defaults & 1) == 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Advance, 30);

			// Outline is always moved before Pen because Pen's read takes Outline's X and Y.
			ServiceResolver.ReadPointLegacy(ref glyph.Outline, context, 10);

			if ((defaults & 2) == 0)
				ServiceResolver.ReadPoint2DBits(ref glyph.Pen, glyph.Outline.X, glyph.Outline.Y, context, 11);

			ServiceResolver.ReadPoint3DBits(context, ref glyph.Origin, 210);
			ServiceResolver.ReadDoubleValue(context, ref glyph.Ascender, 39);

			if ((defaults & 4) == 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Descender, 51);

			if ((defaults & 8) == 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Baseline, 50);

			ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Midline, 40);

			if ((defaults & 16) == 0)
				ServiceResolver.ReadBoundedDouble(record, context, ref glyph.Xheight, 41);

			// Unlike the older branches, Name uses the versioned text call here, which also
			// receives record and current.
			ServiceResolver.ReadTextVersioned(context, ref glyph.Name, record, current, 1);

			if ((defaults & 32) == 0)
				ServiceResolver.ReadUShortField(context, ref glyph.Index, 71);

			if ((defaults & 64) == 0)
				ServiceResolver.ReadUShortField(context, ref glyph.Weight, 72);

			if ((defaults & 128) == 0)
				ServiceResolver.ReadUShortField(context, ref glyph.Flags, 74);
		}

		ServiceResolver.ReadVersion13Data(context, record);

		// ShouldClearHash can null Hash before the second reference move. When OptionOne is set,
		// that move is skipped, so a cleared Hash stays null.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
		{
			if (FeatureFlags.ShouldClearHash())
				glyph.Hash = null;

			if (!FlagSwitches.OptionOne)
				ServiceResolver.ReadReference(output, 5, fontFile, record, ref glyph.Hash, 7);
		}

		return ServiceResolver.EndObject(context, output, current, record, 0);
	}

	/// <summary>
	/// Moves the Theta layout block: marker, anchor, scale factors, scale, offset, a child count,
	/// and the Left, Right, Top, Children and Bottom references. Marker decides whether the child
	/// count and the Right, Top, Children and Bottom references are present at all, so it is
	/// settled before any of them. Left is moved in every version.
	/// </summary>
	public static int BuildScaleLayout(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext output = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.BeginObject(context, record, name, objectType, output, ref current);

		LayoutBlock layout = record.Entries.Key.Slots.Theta;

		// The early marker move happens only when OptionOne is set and Marker is already nonzero.
		if (FlagSwitches.OptionOne && layout.Marker != 0)
			ServiceResolver.ReadCharCode(context, ref layout.Marker, 66);

		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
			ServiceResolver.ReadPointLegacy(ref layout.Anchor, context, 10);
		else
			ServiceResolver.ReadPoint3DWrapper(ref layout.Anchor, 10, context);

		// Between Release13 and Release14 the factors are a plain point. From Release2000 they use
		// the symbol-encoded form below.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
			ServiceResolver.ReadPoint3D(ref layout.ScaleFactors, 41, context);

		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			// With IsLegacyScale, the factors go through as a full point only when they are not
			// all 1.0.
			if (FeatureFlags.IsLegacyScale)
			{
				if (layout.ScaleFactors.X != 1.0 || layout.ScaleFactors.Y != 1.0 || layout.ScaleFactors.Z != 1.0)
					ServiceResolver.ReadPoint3D(ref layout.ScaleFactors, 41, context);
			}

			// The reader rebuilds the factors from Symbol. A value of 3 means all three are 1.0. A
			// value of 1 means X is 1.0 and Y and Z are bit doubles defaulting to 1.0. A value of
			// 2 means one value is read into X and copied to Y and Z. Any other value reads X,
			// then Y and Z with X as their default.
			if (FeatureFlags.IsReading)
			{
				// Symbol tells how the scale factors were stored
				ServiceResolver.ReadCharFlag(context, ref layout.Symbol, 0);
				if (layout.Symbol == 3)
				{
					layout.ScaleFactors.X = 1.0;
					layout.ScaleFactors.Y = 1.0;
					layout.ScaleFactors.Z = 1.0;
				}
				else if (layout.Symbol == 1)
				{
					layout.ScaleFactors.X = 1.0;
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Y, 1.0, context, 42);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Z, 1.0, context, 43);
				}
				else if (layout.Symbol == 2)
				{
					ServiceResolver.ReadBoundedDouble(record, context, ref layout.ScaleFactors.X, 41);
					layout.ScaleFactors.Y = layout.ScaleFactors.X;
					layout.ScaleFactors.Z = layout.ScaleFactors.X;
				}
				else
				{
					ServiceResolver.ReadBoundedDouble(record, context, ref layout.ScaleFactors.X, 41);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Y, layout.ScaleFactors.X, context, 42);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Z, layout.ScaleFactors.X, context, 43);
				}
			}

			if (FeatureFlags.IsWriting)
			{
				// The writer tests all-1.0 first, because (1,1,1) would also pass the all-equal
				// test. (2,2,2) gives Symbol 2 and sends only X. (1,3,4) gives Symbol 1, and the X
				// passed as the default for Y and Z is 1.0, matching the reader's default for that
				// symbol. (2,3,4) gives Symbol 0.
				if (layout.ScaleFactors.X == 1.0 && layout.ScaleFactors.Y == 1.0 && layout.ScaleFactors.Z == 1.0)
				{
					layout.Symbol = '\u0003';
					ServiceResolver.ReadCharFlag(context, ref layout.Symbol, 0);
				}
				else if (layout.ScaleFactors.X == layout.ScaleFactors.Y && layout.ScaleFactors.X == layout.ScaleFactors.Z)
				{
					layout.Symbol = '\u0002';
					ServiceResolver.ReadCharFlag(context, ref layout.Symbol, 0);
					ServiceResolver.ReadBoundedDouble(record, context, ref layout.ScaleFactors.X, 41);
				}
				else if (layout.ScaleFactors.X == 1.0)
				{
					layout.Symbol = '\u0001';
					ServiceResolver.ReadCharFlag(context, ref layout.Symbol, 0);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Y, layout.ScaleFactors.X, context, 42);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Z, layout.ScaleFactors.X, context, 43);
				}
				else
				{
					layout.Symbol = '\u0000';
					ServiceResolver.ReadCharFlag(context, ref layout.Symbol, 0);
					ServiceResolver.ReadBoundedDouble(record, context, ref layout.ScaleFactors.X, 41);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Y, layout.ScaleFactors.X, context, 42);
					ServiceResolver.ReadBitDouble(ref layout.ScaleFactors.Z, layout.ScaleFactors.X, context, 43);
				}
			}
		}

		// Before Release13 only Scale is present. Later files add Offset and a second Marker move
		// under 0.
		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadBoundedDouble(record, context, ref layout.Scale, 50);
		}
		else
		{
			ServiceResolver.ReadRangedDouble(ref layout.Scale, 50, context);
			ServiceResolver.ReadPoint3DWrapper(ref layout.Offset, 210, context);
			ServiceResolver.ReadCharCode(context, ref layout.Marker, 0);
		}

		// ChildCount is moved before the references because it sizes the Children list below.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context) && layout.Marker != 0)
			ServiceResolver.ReadUIntValue(context, ref layout.ChildCount, 0);

		ServiceResolver.ReadVersion13Data(context, record);

		// References
		ServiceResolver.ReadReference(output, 5, fontFile, record, ref layout.Left, 0);

		// Right and Top exist only between Release13 and Release2000, and only when Marker is
		// nonzero.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, context) && layout.Marker != 0)
		{
			ServiceResolver.ReadReference(output, 4, fontFile, record, ref layout.Right, 0);
			ServiceResolver.ReadReference(output, 4, fontFile, record, ref layout.Top, 0);
		}

		if (FeatureFlags.IsSince(FormatVersion.Release2004, context) && layout.Marker != 0)
			ServiceResolver.ReadReferences(output, ref layout.Children, (int)layout.ChildCount, 4, fontFile, record);

		// Bottom depends on Marker alone, with no version test.
		if (layout.Marker != 0)
			ServiceResolver.ReadReference(output, 3, fontFile, record, ref layout.Bottom, 0);

		return ServiceResolver.EndObject(context, output, current, record, 0);
	}
}
