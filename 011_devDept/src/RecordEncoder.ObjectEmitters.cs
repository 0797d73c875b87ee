/*
 * Serializes several kinds of object records into a WriteContext, one public static method per
 * kind, all sharing the same signature and int result. Each method creates a fresh scratch
 * WriteContext, keeps binWriter as the target and runs a preamble call with the record and file
 * name. It then takes one member of context.Entries and writes its fields in a fixed order through
 * BlockEncoder. Which fields appear depends on version checks against binWriter and on
 * FeatureFlags, so the emitted layout differs by format version. Most methods call
 * ReportIfDiagnostic near the end, and some write forward record references after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;

internal sealed partial class RecordEncoder {
	/// <summary>
	/// Writes the Span slot of the record as two triples, Start then End, between the shared
	/// preamble and the diagnostic report, and always returns 0.
	/// </summary>
	public static int EmitHeader2(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		SpanRecord span;
		WriteContext scratch, target;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.ProcessWithPreamble(binWriter, scratch, target, context, filename);

		span = context.Entries.Key.Slots.Span;

		BlockEncoder.WriteTriple(binWriter, span.Start, 10);
		BlockEncoder.WriteTriple(binWriter, span.End, 10);

		BlockEncoder.ReportIfDiagnostic(binWriter, scratch, target, context, fontFile, 0);

		return (0);
	}
	public static int EmitCommonFields(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		StrokeStyle stroke;
		uint index;
		WriteContext scratch, target;
		int status = 0;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.ProcessWithPreamble(binWriter, scratch, target, context, filename);

		// Every later write in this method comes from this one Curves slot; nothing else in
		// context is read after the preamble.
		stroke = context.Entries.Key.Slots.Curves;

		FeatureFlags.Check();
		BlockEncoder.WriteCharAlt(binWriter, stroke.Glyph, StringResources.GetString(923160805), 0);
		FeatureFlags.Check();
		BlockEncoder.WriteUInt16Alt(binWriter, stroke.Rows, StringResources.GetString(922894110), 73);
		BlockEncoder.WriteUInt16Alt(binWriter, stroke.Columns, StringResources.GetString(922894110), 72);
		FeatureFlags.Check();

		// Flags is written as a plain value and then also used as the element count for Points, so
		// Points must hold at least Flags entries or the indexer will throw.
		BlockEncoder.WriteUInt32Alt(binWriter, stroke.Flags, StringResources.GetString(922894101), 76);
		if (stroke.Flags > 0) {
			for (index = 0; index < (stroke.Flags); index++) {
				BlockEncoder.WriteEnvelope(binWriter, stroke.Points[(int) index], 10);
			}
		}

		BlockEncoder.WriteEnvelope(binWriter, stroke.Start, 0);
		BlockEncoder.WriteEnvelope(binWriter, stroke.Control, 210);
		BlockEncoder.WriteEnvelope(binWriter, stroke.End, 211);
		BlockEncoder.WriteEnvelope(binWriter, stroke.Pivot, 212);

		// Apex and Radius are each gated on their own version window, so a given release may emit
		// one, both or neither of them before the always-written Angle and Width.
		if (CodeTables.IsWithinRange(FormatVersion.Release14, FormatVersion.Release2007, binWriter)) {
			BlockEncoder.WriteEnvelope(binWriter, stroke.Apex, 0);
		}
		if (CodeTables.IsWithinRange(FormatVersion.Release13, FormatVersion.Release14, binWriter)) {
			BlockEncoder.WriteDoubleAlt(binWriter, stroke.Radius, StringResources.GetString(922894092), 0);
		}
		BlockEncoder.WriteDoubleAlt(binWriter, stroke.Angle, StringResources.GetString(922894092), 0);
		BlockEncoder.WriteDoubleAlt(binWriter, stroke.Width, StringResources.GetString(922894092), 0);

		BlockEncoder.WriteCharAlt(binWriter, stroke.Cap, StringResources.GetString(923160805), 0);
		BlockEncoder.WriteCharAlt(binWriter, stroke.Join, StringResources.GetString(923160805), 0);
		BlockEncoder.WriteUInt16Alt(binWriter, stroke.Miter, StringResources.GetString(922894110), 0);

		// Hue and Shade are written inside this window and again under the Release2000 check
		// below, so their position in the stream depends on which checks pass for binWriter.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, binWriter)) {
			BlockEncoder.WriteCharAlt(binWriter, stroke.Hue, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteCharAlt(binWriter, stroke.Shade, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteDoubleAlt(binWriter, stroke.Limit, StringResources.GetString(922894092), 0);
			BlockEncoder.WriteCharAlt(binWriter, stroke.Dash, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteCharAlt(binWriter, stroke.Gap, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteDoubleAlt(binWriter, stroke.Phase, StringResources.GetString(922894092), 0);
			BlockEncoder.WriteDoubleAlt(binWriter, stroke.Cycle, StringResources.GetString(922894092), 77);
		}

		if (FeatureFlags.Extended) {
			BlockEncoder.WriteCharAlt(binWriter, stroke.Tint, StringResources.GetString(923160805), 75);
		}

		if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, binWriter)) {
			BlockEncoder.WriteCharAlt(binWriter, stroke.Hue, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteCharAlt(binWriter, stroke.Shade, StringResources.GetString(923160805), 0);
		}

		BlockEncoder.ReportIfDiagnostic(binWriter, scratch, target, context, fontFile, status);

		// Primary and Secondary are written after the diagnostic report; Primary only from
		// Release13, Secondary for every version.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release13, binWriter)) {
			BlockEncoder.WriteRecordForward(binWriter, stroke.Primary, StringResources.GetString(922925484), 2, 340);
		}

		BlockEncoder.WriteRecordForward(binWriter, stroke.Secondary, StringResources.GetString(922925484), 5, 0);

		return (0);
	}
	/// <summary>
	/// Writes the Font slot, choosing between a glyph-list layout and a point-list layout by the
	/// low bit of MinorVersion, and may rewrite FileSize, MajorVersion, MinorVersion, Scale, Offset
	/// or glyph W values along the way.
	/// </summary>
	public static int EmitDataSection(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		FontFile2 font;
		int glyphIndex;
		uint pointIndex;

		WriteContext scratch, target;
		int status = 0;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.ProcessWithPreamble(binWriter, scratch, target, context, filename);

		font = context.Entries.Key.Slots.Font;

		// MinorVersion goes out before any of the adjustments below, so those adjustments change
		// only which branch is taken further down, not the value already written.
		BlockEncoder.WriteUInt32Alt(binWriter, font.MinorVersion, StringResources.GetString(922894101), 0);
		// With Recompute set, MinorVersion 1 forces FileSize to 8 and MinorVersion 2 forces it to
		// 9; other values leave FileSize as it was.
		if (CodeTables.IsAtOrBelow(FormatVersion.Release2013, binWriter)) {
			if (FeatureFlags.Recompute) {
				if (font.MinorVersion == 1) {
					font.FileSize = 8u;
				} else if (font.MinorVersion == 2) {
					font.FileSize = 9u;
				}
			}
		}
		// At Release2013 both this block and the one above can run, so a FileSize recomputed there
		// is the one written here.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2013, binWriter)) {
			BlockEncoder.WriteUInt32Alt(binWriter, font.FileSize, StringResources.GetString(922894101), 0);
			BlockEncoder.WriteUInt32Alt(binWriter, font.TableCount, StringResources.GetString(922894101), 0);
			// An odd FileSize sets MinorVersion to 2; a TableCount of 15 then overrides that with
			// 1. For example, FileSize 9 with TableCount 3 gives MinorVersion 2, which is even, so
			// the point-list branch below is taken.
			if ((font.FileSize & 1u) != 0u) {
				font.MinorVersion = 2;
			}
			if (font.TableCount == 15u) {
				font.MinorVersion = 1;
			}
		}

		FeatureFlags.Check();
		BlockEncoder.WriteUInt32Alt(binWriter, font.Reserved, StringResources.GetString(922894101), 71);
		if ((font.MinorVersion & 1) != 0) {
			BlockEncoder.WriteCharAlt(binWriter, font.Style, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteCharAlt(binWriter, font.Kind, StringResources.GetString(923160805), 0);
			BlockEncoder.WriteCharAlt(binWriter, font.Mode, StringResources.GetString(923160805), 0);

			BlockEncoder.WriteDoubleAlt(binWriter, font.Scale, StringResources.GetString(922894092), 0);
			BlockEncoder.WriteDoubleAlt(binWriter, font.Offset, StringResources.GetString(922894092), 0);
			BlockEncoder.WriteUInt32Alt(binWriter, font.Checksum, StringResources.GetString(922894101), 72);
			BlockEncoder.WriteUInt32Alt(binWriter, font.Revision, StringResources.GetString(922894101), 73);
			BlockEncoder.WriteCharAlt(binWriter, font.Code, StringResources.GetString(922894101), 0);

			FeatureFlags.Check();
			if (FeatureFlags.Recompute) {
				// Because + binds tighter than << in C#, this evaluates as (8 + Kind + Mode) << (1
				// + Style) << (2 + Code) << 4, truncated to ushort; with all four fields 0 that is
				// 8 << 1 << 2 << 4 = 1024.
				font.MajorVersion = (ushort) (8 + font.Kind + font.Mode << 1 + font.Style << 2 + font.Code << 4);
			}

			// Weights is boxed into an object array and written with Checksum as the element
			// count, the same Checksum value written just above.
			BlockEncoder.WriteObjectArray(binWriter, System.Linq.Enumerable.ToArray<object>(System.Linq.Enumerable.Cast<object>((System.Collections.IEnumerable) font.Weights)), StringResources.GetString(922894092), (int) font.Checksum, 40);

			// Revision, written above, is the number of glyphs emitted, so Glyphs must have at
			// least that many entries.
			for (glyphIndex = 0; glyphIndex < font.Revision; glyphIndex++) {
				Vector33 point = new Vector33();
				point.X = font.Glyphs[glyphIndex].X;
				point.Y = font.Glyphs[glyphIndex].Y;
				point.Z = font.Glyphs[glyphIndex].Z;
				BlockEncoder.WriteTriple(binWriter, point, 10);
				// When Code is 0 no W value is written for the glyph, and its stored W is reset to
				// 0 instead.
				if (font.Code == 0) {
					font.Glyphs[glyphIndex].W = 0d;
				} else {
					BlockEncoder.WriteDoubleAlt(binWriter, font.Glyphs[glyphIndex].W, StringResources.GetString(922894092), 41);
				}
			}
		} else {
			if (FeatureFlags.Recompute) {
				// The mask clears bits 0 and 2 of FileSize before the shift, and the result is
				// truncated to ushort; for FileSize 9 this is 9 & ~5 = 8, 8 << 7 = 1024, plus 40
				// gives 1064.
				font.MajorVersion = (ushort) (40 + (ushort) ((font.FileSize & 0xFFFFFFFFFFFFFFFAUL) << 7));
				font.Scale = 1e-07;
				font.Offset = 1e-07;
			}

			FeatureFlags.Check();
			BlockEncoder.WriteDoubleAlt(binWriter, font.Timestamp, StringResources.GetString(922894092), 44);
			BlockEncoder.WriteTriple(binWriter, font.Origin, 12);
			BlockEncoder.WriteTriple(binWriter, font.Limit, 13);
			// Alignment is both written and used as the count of Points envelopes that follow it.
			BlockEncoder.WriteUInt32Alt(binWriter, font.Alignment, StringResources.GetString(922894101), 0);
			for (pointIndex = 0; pointIndex < (font.Alignment); pointIndex++) {
				BlockEncoder.WriteEnvelope(binWriter, font.Points[(int) pointIndex], 11);
			}
		}

		BlockEncoder.ReportIfDiagnostic(binWriter, scratch, target, context, fontFile, status);
		return (0);
	}
	/// <summary>
	/// Reads Section15 from Entries.Value.Table rather than from Entries.Key.Slots, opens with
	/// OpenSession instead of the preamble call, and does not call ReportIfDiagnostic.
	/// </summary>
	public static int EmitEntrySection(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		LinkSegment link;
		WriteContext scratch, target;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.OpenSession(binWriter, scratch, target, context, filename);

		link = context.Entries.Value.Table.Section15;

		// State is passed by ref so Prepare can update it inside link before any field is written.
		FeatureFlags.Prepare(context, binWriter, scratch, fontFile, ref link.State);
		// Below Release13 the link is three Int16 values; from Release13 it is a Mode byte plus
		// two forward references, with EnsureDiagnostics called between them.
		if (CodeTables.IsBelowLimit(FormatVersion.Release13, binWriter)) {
			BlockEncoder.WriteInt16(binWriter, link.Weight, StringResources.GetString(922893993), 0);
			BlockEncoder.WriteInt16(binWriter, link.Cost, StringResources.GetString(922893993), 0);
			BlockEncoder.WriteInt16(binWriter, link.Flags, StringResources.GetString(922893993), 0);
		} else {
			BlockEncoder.WriteCharAlt(binWriter, link.Mode, StringResources.GetString(923160805), 290);
			BlockEncoder.EnsureDiagnostics(binWriter, scratch, target, context, fontFile);
			BlockEncoder.WriteRecordForward(binWriter, link.Start, StringResources.GetString(922964294), 4, 338);
			BlockEncoder.WriteRecordForward(binWriter, link.End, StringResources.GetString(922964279), 5, 340);
		}
		return (0);
	}
	/// <summary>
	/// Writes the Slopes slot; the only method here that can return a value other than 0.
	/// </summary>
	public static int EmitControlFields(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		int status = 0;
		WriteContext scratch, target;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.ProcessWithPreamble(binWriter, scratch, target, context, filename);

		OrderRecord order;
		order = context.Entries.Key.Slots.Slopes;

		BlockEncoder.WriteTriple(binWriter, order.Placed, 10);
		BlockEncoder.WriteTriple(binWriter, order.Shipped, 210);
		BlockEncoder.WriteTriple(binWriter, order.Delivered, 11);
		if (!FeatureFlags.Check()) {
			BlockEncoder.WriteDoubleAlt(binWriter, order.Tax, StringResources.GetString(922894092), 41);
			if (CodeTables.IsAtOrAbove(FormatVersion.Release2007, binWriter)) {
				BlockEncoder.WriteDoubleAlt(binWriter, order.Discount, StringResources.GetString(922894092), 46);
			}
			BlockEncoder.WriteDoubleAlt(binWriter, order.Freight, StringResources.GetString(922894092), 40);
		}
		BlockEncoder.WriteUInt16Alt(binWriter, order.LineCount, StringResources.GetString(922894110), 71);
		BlockEncoder.WriteUInt16Alt(binWriter, order.PackCount, StringResources.GetString(922894110), 72);
		BlockEncoder.WriteDoubleAlt(binWriter, order.Subtotal, StringResources.GetString(922894110), 0);
		BlockEncoder.WriteDoubleAlt(binWriter, order.Total, StringResources.GetString(922894110), 0);

		BlockEncoder.WriteStringTo(binWriter, order.Memo, target, 1);
		BlockEncoder.WriteEntityRef(scratch, order.Courier, StringResources.GetString(922938051), 5, 7);

		if (CodeTables.IsAtOrAbove(FormatVersion.Release2000, binWriter)) {
			BlockEncoder.WriteUInt16Alt(binWriter, order.Sequence, StringResources.GetString(922894110), 73);
			BlockEncoder.WriteDoubleAlt(binWriter, order.Margin, StringResources.GetString(922894092), 44);
			BlockEncoder.WriteCharAlt(binWriter, order.Grade, StringResources.GetString(923160805), 0);
		}

		// Batch is written first and then tested as a bit set to decide whether Lot, History and
		// Serial follow.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, binWriter)) {
			BlockEncoder.WriteUInt32Alt(binWriter, order.Batch, StringResources.GetString(922894101), 90);
			ulong batch = order.Batch;
			int mask;
			// The bit tested depends on binWriter.Release: above 29 it is 16, otherwise 1, so the
			// same Batch value can select different layouts per release.
			if ((int) binWriter.Release > 29) {
				mask = 16;
			} else {
				mask = 1;
			}
			if (((long) batch & mask) != 0L) {
				BlockEncoder.WriteUInt32Alt(binWriter, order.Lot, StringResources.GetString(922894101), 45);
				BlockEncoder.WriteHeader(binWriter, target, order.History, 63);
				BlockEncoder.WriteUInt32Alt(binWriter, order.Serial, StringResources.GetString(922894101), 441);
			}
		}

		if (CodeTables.IsAtOrAbove(FormatVersion.Version2018, binWriter)) {
			BlockEncoder.WriteCharAlt(binWriter, order.Tier, StringResources.GetString(923160805), 0);
			// A Tier of 0 ends the Version2018 section after the Tier byte itself.
			if (order.Tier != 0) {
				FeatureFlags.Check();
				BlockEncoder.WriteUInt16Alt(binWriter, order.Version, StringResources.GetString(922894110), 0);
				// A nonzero result from ValidateVersion resets Version to 0 and returns 64 at
				// once, so the remaining fields and the closing ReportIfDiagnostic call are not
				// reached.
				if (FeatureFlags.ValidateVersion(order.Version, 10) != 0) {
					order.Version = 0;
					return (64);
				}
				BlockEncoder.WriteCharAlt(binWriter, order.Priority, StringResources.GetString(923160805), 70);
				BlockEncoder.WriteRecordForward(binWriter, order.Sender, StringResources.GetString(922926054), 5, 0);
				BlockEncoder.WriteUInt32Alt(binWriter, order.Pallets, StringResources.GetString(922894101), 0);
				// Delivered and Placed are written a second time here, in reverse order and with
				// the same tags as before.
				if (!FeatureFlags.Check()) {
					BlockEncoder.WriteTriple(binWriter, order.Delivered, 11);
					BlockEncoder.WriteTriple(binWriter, order.Placed, 10);
				}
				BlockEncoder.WriteDoubleAlt(binWriter, order.Tax, StringResources.GetString(922894092), 40);
				BlockEncoder.WriteDoubleAlt(binWriter, order.Discount, StringResources.GetString(922894092), 41);
				if (!FeatureFlags.Check()) {
					BlockEncoder.WriteDoubleAlt(binWriter, order.Subtotal, StringResources.GetString(922894092), 43);
					BlockEncoder.WriteDoubleAlt(binWriter, order.Total, StringResources.GetString(922894092), 42);
				}
				BlockEncoder.WriteUInt16Alt(binWriter, order.Cartons, StringResources.GetString(922894110), 71);
				// Cartons 1 clears ItemCount and writes Items in its place; any other nonzero
				// count writes ItemCount, which also bounds the Readings array below.
				if (order.Cartons != 0) {
					if (order.Cartons == 1) {
						order.ItemCount = 0u;
						BlockEncoder.WriteUInt32Alt(binWriter, order.Items, StringResources.GetString(922894101), 72);
					} else {
						BlockEncoder.WriteUInt32Alt(binWriter, order.ItemCount, StringResources.GetString(922894101), 72);
					}
					BlockEncoder.WriteDoubleAlt(binWriter, order.Length, StringResources.GetString(922894092), 44);
					BlockEncoder.WriteDoubleAlt(binWriter, order.Total, StringResources.GetString(922894092), 45);
					BlockEncoder.WriteCharAlt(binWriter, order.Category, StringResources.GetString(923160805), 73);
					BlockEncoder.WriteCharAlt(binWriter, order.Class, StringResources.GetString(923160805), 74);
					// The Readings array is written only when all four conditions hold, with
					// ItemCount as its length; e.g. Category 0, Cartons 2, ItemCount 3 and
					// non-null Readings write three elements.
					if ((order.Category == 0) && (order.Cartons == 2) && (order.Readings != null) && (order.ItemCount != 0u)) {
						BlockEncoder.WriteObjectArray(binWriter, System.Linq.Enumerable.ToArray<object>(System.Linq.Enumerable.Cast<object>((System.Collections.IEnumerable) order.Readings)), StringResources.GetString(922894092), (int) order.ItemCount, 46);
					}
				}
			}
		}

		BlockEncoder.ReportIfDiagnostic(binWriter, scratch, target, context, fontFile, status);
		return (0);
	}
	/// <summary>
	/// Writes the Pair slot: two chars, an optional Count, then references that depend on version.
	/// </summary>
	public static int EmitFooter(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		int status = 0;

		WriteContext scratch, target;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.ProcessWithPreamble(binWriter, scratch, target, context, filename);

		CharPair pair;
		pair = context.Entries.Key.Slots.Pair;

		// When Check returns false the Marker field is set to 1 but never written in this method.
		if (!FeatureFlags.Check()) {
			pair.Marker = '\u0001';
		}
		BlockEncoder.WriteChar(binWriter, pair.FirstChar, StringResources.GetString(922894083), 75);
		BlockEncoder.WriteChar(binWriter, pair.SecondChar, StringResources.GetString(922894083), 0);
		// Count is written from Release2004 on, and the Items array after the report uses Count as
		// its length, so both sides of the stream agree on the element count.
		if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, binWriter)) {
			BlockEncoder.WriteUInt32Alt(binWriter, pair.Count, StringResources.GetString(922894101), 0);
		}

		BlockEncoder.ReportIfDiagnostic(binWriter, scratch, target, context, fontFile, status);
		if (FeatureFlags.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, binWriter)) {
			BlockEncoder.WriteRecordForward(binWriter, pair.Primary, StringResources.GetString(922913101), 4, 0);
			BlockEncoder.WriteRecordForward(binWriter, pair.Secondary, StringResources.GetString(922913082), 4, 0);
		}
		if (FeatureFlags.IsFrom(FormatVersion.Release2004, binWriter)) {
			BlockEncoder.WriteRecordArrayForward(binWriter, pair.Items, (int) pair.Count, 3, 0);
		}
		// Trailer is written for every version, after any Primary, Secondary or Items references.
		BlockEncoder.WriteRecordForward(binWriter, pair.Trailer, StringResources.GetString(922913064), 0, 0);

		return (0);
	}
	/// <summary>
	/// Writes the Omicron slot as a Keyframe; almost all of its fields sit behind the Release13
	/// check, so older releases emit only the diagnostic report.
	/// </summary>
	public static int EmitTrailer2(string filename, ObjectRecord context, WriteContext binWriter, FontFile fontFile, ObjectType objectType) {
		int status = 0;

		WriteContext scratch, target;

		scratch = new WriteContext();
		target = binWriter;
		BlockEncoder.ProcessWithPreamble(binWriter, scratch, target, context, filename);

		Keyframe keyframe;
		keyframe = context.Entries.Key.Slots.Omicron;

		if (CodeTables.IsAtOrAbove(FormatVersion.Release13, binWriter)) {
			// Marker is written only when Check returns true; otherwise it is set to 1 and not
			// written.
			if (FeatureFlags.Check()) {
				BlockEncoder.WriteCharAlt(binWriter, keyframe.Marker, StringResources.GetString(923160805), 66);
			} else {
				keyframe.Marker = '\u0001';
			}
			BlockEncoder.WriteShortField(binWriter, keyframe.SecondCode, StringResources.GetString(922894110), 70);
			BlockEncoder.WriteShortField(binWriter, keyframe.FirstCode, StringResources.GetString(922894110), 75);
			// Compact mode drops Time, Value, Tag and Weight from the stream, changing the layout
			// between FirstCode and the Control normal.
			if (!FeatureFlags.Compact) {
				BlockEncoder.WriteDoubleAlt(binWriter, keyframe.Time, StringResources.GetString(922894092), 40);
				BlockEncoder.WriteDoubleAlt(binWriter, keyframe.Value, StringResources.GetString(922894092), 41);
				BlockEncoder.LogObjectWithLevel(binWriter, (object) keyframe.Tag, StringResources.GetString(922927592), 39);
				BlockEncoder.WriteDoubleAlt(binWriter, keyframe.Weight, StringResources.GetString(922894092), 0);
			}

			FeatureFlags.Check();
			// Control is written as a normal through PrimitiveReader.WriteNormal, not as a triple
			// like the other vectors in this file.
			PrimitiveReader.WriteNormal(binWriter, keyframe.Control.X, keyframe.Control.Y, keyframe.Control.Z);
			if (CodeTables.IsAtOrAbove(FormatVersion.Release2004, binWriter)) {
				BlockEncoder.WriteUInt32Alt(binWriter, keyframe.Count, StringResources.GetString(922894101), 0);
			}
		}

		BlockEncoder.ReportIfDiagnostic(binWriter, scratch, target, context, fontFile, status);
		if (FeatureFlags.IsBetween(FormatVersion.Release13, FormatVersion.Release2000, binWriter)) {
			BlockEncoder.WriteRecordForward(binWriter, keyframe.Primary, StringResources.GetString(922913101), 4, 0);
			BlockEncoder.WriteRecordForward(binWriter, keyframe.Secondary, StringResources.GetString(922913082), 4, 0);
		}
		// Items uses the Count written above as its length, under the same Release2004 threshold.
		if (CodeTables.IsAtOrAboveCopy(FormatVersion.Release2004, binWriter)) {
			BlockEncoder.WriteRecordArrayForward(binWriter, keyframe.Items, (int) keyframe.Count, 3, 0);
		}
		if (CodeTables.IsAtOrAboveCopy(FormatVersion.Release13, binWriter)) {
			BlockEncoder.WriteRecordForward(binWriter, keyframe.Trailer, StringResources.GetString(922913064), 3, 0);
		}
		return (0);
	}
}
