/*
 * Writes one record to a WriteContext as a fixed sequence of typed values tagged with integers,
 * reading fields from document.Entries.Key.Slots.Vectors. Output opens with a preamble and closes
 * with a diagnostic report, both using a fresh auxiliary context. Between them come per-side data
 * with nested counted lists of cells, blocks and shapes, then the element's own fields. Several
 * fields are written only when the context's format is at or above Release2010, and one only from
 * Release2013, so output length depends on the target version.
 */
using System;

internal sealed partial class RecordEncoder
{
	public static void WriteDocument(string name, ObjectRecord document, WriteContext context, FontFile font, ObjectType type)
	{
		// Passed only to the final diagnostic report.
		const int version = 0;

		// Auxiliary context handed, alongside the main one, to the preamble, the block header and
		// the diagnostic report.
		WriteContext d2dExtendedEntity = new WriteContext();

		BlockEncoder.ProcessWithPreamble(context, d2dExtendedEntity, context, document, name);

		ConfigBlock3 entity = document.Entries.Key.Slots.Vectors;

		// On formats older than Release2010 this value is omitted, so the same record writes fewer
		// values.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
		{
			BlockEncoder.WriteUInt16Alt(context, entity.Index, StringResources.GetString(922894110), 270);
			FeatureFlags.CheckLimit(entity.Index, 10);
		}

		// The block header is written exactly once: before the sides when OptionOne is set, after
		// them otherwise.
		if (FlagSwitches.OptionOne)
			BlockEncoder.WriteBlockHeader(context, d2dExtendedEntity, context, document, font, entity.Options);

		// Each list is written as a count followed by that many items, and after writing, the
		// count is passed to CheckLimit with 5000.
		BlockEncoder.WriteUInt32Alt(context, entity.Options.SideCount, StringResources.GetString(922894101), 0);
		FeatureFlags.CheckLimit(entity.Options.SideCount, 5000);
		_ = FeatureFlags.Status;
		for (var item1 = 0; item1 < entity.Options.SideCount; item1++)
		{
			BlockEncoder.WriteCharAlt(context, entity.Options.Sides[item1].StartFlag, StringResources.GetString(923160805), 290);
			BlockEncoder.WriteCharAlt(context, entity.Options.Sides[item1].EndFlag, StringResources.GetString(923160805), 291);

			// A side's start or end point is written only when its flag is non-zero; the flags
			// themselves are always written.
			if (entity.Options.Sides[item1].StartFlag != 0)
				BlockEncoder.WriteTriple(context, entity.Options.Sides[item1].StartPoint, 10);

			if (entity.Options.Sides[item1].EndFlag != 0)
				BlockEncoder.WriteTriple(context, entity.Options.Sides[item1].EndPoint, 11);

			BlockEncoder.WriteUInt32Alt(context, entity.Options.Sides[item1].CellCount, StringResources.GetString(922894101), 0);
			FeatureFlags.CheckLimit(entity.Options.Sides[item1].CellCount, 5000);
			for (var item2 = 0; item2 < entity.Options.Sides[item1].CellCount; item2++)
			{
				var data = entity.Options.Sides[item1].Cells[item2];
				BlockEncoder.WriteTriple(context, data.First, 11);
				BlockEncoder.WriteTriple(context, data.Second, 12);
			}

			BlockEncoder.WriteUInt32Alt(context, entity.Options.Sides[item1].HoleKind, StringResources.GetString(922894101), 90);
			BlockEncoder.WriteDoubleAlt(context, entity.Options.Sides[item1].HoleSize, StringResources.GetString(922894092), 40);

			BlockEncoder.WriteUInt32Alt(context, entity.Options.Sides[item1].BlockCount, StringResources.GetString(922894101), 0);
			FeatureFlags.CheckLimit(entity.Options.Sides[item1].BlockCount, 5000);
			// Each block writes its entries, then Revision point pairs taken from Shapes, then
			// ShapeCount.
			for (var item2 = 0; item2 < entity.Options.Sides[item1].BlockCount; item2++)
			{
				var data = entity.Options.Sides[item1].Blocks[item2];

				BlockEncoder.WriteUInt32Alt(context, data.ItemCount, StringResources.GetString(922894101), 0);
				BlockEncoder.WriteEntityArray(context, data.Entries, data.ItemCount, document, 10);

				BlockEncoder.WriteUInt32Alt(context, data.Revision, StringResources.GetString(922894101), 0);
				FeatureFlags.CheckLimit(data.Revision, 5000);
				for (var item3 = 0; item3 < data.Revision; item3++)
				{
					var data2 = data.Shapes[item3];
					BlockEncoder.WriteTriple(context, data2.First, 11);
					BlockEncoder.WriteTriple(context, data2.Second, 12);
				}

				BlockEncoder.WriteUInt32Alt(context, data.ShapeCount, StringResources.GetString(922894101), 91);
				// From Release2010 each block also writes mode, settings, two forward references,
				// index, scale and length.
				if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
				{
					BlockEncoder.WriteInt16(context, data.Mode, StringResources.GetString(922893993), 170);
					BlockEncoder.WriteHeader(context, context, data.Settings, 92);

					BlockEncoder.WriteRecordForward(context, data.Origin, StringResources.GetString(922928151), 5, 340);
					BlockEncoder.WriteGenericValue(context, data.Index, StringResources.GetString(922894101), 171);
					BlockEncoder.WriteDoubleAlt(context, data.Scale, StringResources.GetString(922894092), 40);
					BlockEncoder.WriteRecordForward(context, data.Target, StringResources.GetString(922963465), 5, 341);

					BlockEncoder.WriteUInt32Alt(context, data.Length, StringResources.GetString(922894101), 93);
				}
			}

			if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
				BlockEncoder.WriteUInt16Alt(context, entity.Options.Sides[item1].LineKind, StringResources.GetString(922894110), 271);
		}

		if (FlagSwitches.OptionOne == false)
			BlockEncoder.WriteBlockHeader(context, d2dExtendedEntity, context, document, font, entity.Options);

		if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
		{
			BlockEncoder.WriteUInt16Alt(context, entity.Options.LastIndex, StringResources.GetString(922894110), 273);
			BlockEncoder.WriteUInt16Alt(context, entity.Options.HiddenCount, StringResources.GetString(922894110), 272);
		}

		// Element-wide fields follow the sides in a fixed order; reordering these calls changes
		// the written stream.
		BlockEncoder.WriteRecordForward(context, entity.Pivot, StringResources.GetString(922963465), 5, 342);

		BlockEncoder.WriteRealValue(context, entity.Radius, StringResources.GetString(922894092), 42);
		BlockEncoder.WriteUInt16Alt(context, entity.Order, StringResources.GetString(922894110), 172);
		BlockEncoder.WriteRecordForward(context, entity.Base, StringResources.GetString(922935862), 5, 343);
		BlockEncoder.WriteUInt16Alt(context, entity.Slot, StringResources.GetString(922894110), 173);
		BlockEncoder.WriteUInt16Alt(context, entity.Lane, StringResources.GetString(922894110), 95);
		BlockEncoder.WriteUInt16Alt(context, entity.Track, StringResources.GetString(922894110), 174);
		BlockEncoder.WriteUInt16Alt(context, entity.Level, StringResources.GetString(922894110), 175);
		BlockEncoder.WriteHeader(context, context, entity.Secondary, 92);
		BlockEncoder.WriteCharAlt(context, entity.SideFlag, StringResources.GetString(923160805), 292);

		BlockEncoder.WriteEntityRef(context, entity.Parent, StringResources.GetString(922963446), 5, 344);
		BlockEncoder.WriteHeader(context, context, entity.Tertiary, 93);
		BlockEncoder.WriteTriple(context, entity.Measure, 10);
		BlockEncoder.WriteDoubleAlt(context, entity.Threshold, StringResources.GetString(922894092), 43);
		BlockEncoder.WriteUInt16Alt(context, entity.Stride, StringResources.GetString(922894110), 176);
		BlockEncoder.WriteCharAlt(context, entity.TopFlag, StringResources.GetString(923160805), 293);

		// Release2010 adds three more WriteUInt16Alt fields here, and Release2013 one more
		// character field after them.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2010, context))
		{
			BlockEncoder.WriteUInt16Alt(context, entity.Offset, StringResources.GetString(922894110), 271);
			BlockEncoder.WriteUInt16Alt(context, entity.Margin, StringResources.GetString(922894110), 273);
			BlockEncoder.WriteUInt16Alt(context, entity.Pad, StringResources.GetString(922894110), 272);
		}

		if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, context))
			BlockEncoder.WriteCharAlt(context, entity.Hint, StringResources.GetString(923160805), 295);

		// Closes the record with the auxiliary context and version 0.
		BlockEncoder.ReportIfDiagnostic(context, d2dExtendedEntity, context, document, font, version);
	}
}
