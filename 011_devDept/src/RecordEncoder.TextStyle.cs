/*
 * Serializes several table and entity records field by field into a WriteContext, and reads two
 * record kinds back from one. Each method copies the context and passes both the copy and the
 * original to a setup call (mlw, mlt, qtc or qtb). It then takes one typed sub-record out of the
 * ObjectRecord and emits or reads its fields in a fixed order. It finishes with mly, mlv, qsx or a
 * plain result. Format-version checks on the context and the FeatureFlags and FlagSwitches values
 * decide which fields appear. Several counts are written just before the list whose length they
 * give, so each count must match its list.
 */
using System;
using System.Drawing;

internal sealed partial class RecordEncoder
{
	/// <summary>
	/// Writes the sub-record at record.Entries.Key.Slots.Paths. Stride, Flags, Generation, Span and
	/// Mark are each emitted first and then reused as the length of the list written right after
	/// them, so each one must match its list or the emitted length and the data disagree.
	/// </summary>
	public static int WriteFileHeader(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		int result = 0;
		// The copy is a new WriteContext built from context, while original is the same object as
		// context; mlw gets both, along with the record, name and type.
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlw(context, record, name, objectType, copy, original);
		MeshData mesh = record.Entries.Key.Slots.Paths;
		Emitter.mme(StringResources.GetString(922923814), context);
		Emitter.mog(StringResources.GetString(922923795), mesh.dje_zU2XHM6UTWN6KA72_ejd, context, 71);
		Emitter.mok(StringResources.GetString(922923782), mesh.Shade, context, 72);
		Emitter.moh(StringResources.GetString(922923762), mesh.Stride, context, 91);
		// Stride, emitted just above, is passed again here as the entry count for this list.
		Emitter.mrh(StringResources.GetString(922923738), mesh.dje_zY99EN7F9WD2PLEG8WSFCX3RQWJHA_ejd, mesh.Stride, context, 10);
		Emitter.moh(StringResources.GetString(922923718), mesh.Flags, context, 92);
		Emitter.mrh(StringResources.GetString(923258963), mesh.Anchors, mesh.Flags, context, 10);
		Emitter.moh(StringResources.GetString(922923701), mesh.Generation, context, 93);
		// Generation is cast to int and used as the number of Indices to write, pairing with the
		// value emitted on the line before.
		Emitter.mqr(context, mesh.Indices, StringResources.GetString(922923685), (int)mesh.Generation, 90);
		Emitter.moh(StringResources.GetString(922923673), mesh.Span, context, 94);
		// The mon/mop pair around the bones appears only when Span is nonzero; with Span 0 nothing
		// beyond the Span value itself is written. For Span 2 the sequence is mon, then moq, two
		// mrf calls and mor for Bones[0], the same for Bones[1], then mop. Bones must hold at
		// least Span entries.
		if (mesh.Span > 0u)
		{
			Emitter.mon(StringResources.GetString(922942895), mesh.Span, context);
			for (int i = 0; i < (long)((ulong)mesh.Span); i++)
			{
				Emitter.moq(context);
				Emitter.mrf(StringResources.GetString(922923657), mesh.Bones[i].qhs, context, 9);
				Emitter.mrf(StringResources.GetString(922923643), mesh.Bones[i].qht, context, 9);
				Emitter.mor(context);
			}
			Emitter.mop(StringResources.GetString(922942895), context);
		}
		Emitter.moh(StringResources.GetString(922923631), mesh.Mark, context, 95);
		// Mark works like Generation above: it is emitted first and then cast to int as the number
		// of Weights.
		Emitter.mqr(context, mesh.Weights, StringResources.GetString(922923614), (int)mesh.Mark, 140);
		Emitter.mok(StringResources.GetString(922913946), mesh.Depth, context, 0);
		Emitter.mok(StringResources.GetString(922913929), mesh.Phase, context, 0);
		// result is never changed from 0 in this method, so mly always receives 0.
		return Emitter.mly(result);
	}

	/// <summary>
	/// Writes the node at record.Entries.Key.Slots.Profiles, guarded by the same over-10 Id check
	/// used by the Value.Table writers below.
	/// </summary>
	public static int WriteTableEntry(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		int result = 0;
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlw(context, record, name, objectType, copy, original);
		LayoutNode node = record.Entries.Key.Slots.Profiles;
		Emitter.mme(StringResources.GetString(922939406), context);
		Emitter.moh(StringResources.GetString(922891860), node.Id, context, 90);
		// The Id is emitted before the check. An Id above 10, for example 11, leaves that single
		// field in the output and returns 64 without reaching mly.
		if (node.Id > 10u)
		{
			return 64;
		}
		Emitter.mnh(context, node.dje_zETNMAGHS_ejd, StringResources.GetString(922924278), 10);
		Emitter.mnh(context, node.Right, StringResources.GetString(922923601), 11);
		Emitter.mnh(context, node.Top, StringResources.GetString(922923590), 12);
		Emitter.mnl(context, node.Bounds, StringResources.GetString(922893222), 13);
		Emitter.mna(context, node.dje_zZENXAY76HES89UAQ2K34D_ejd, StringResources.GetString(922923579), 5, 340);
		Emitter.mog(StringResources.GetString(922923564), node.Tag, context, 70);
		Emitter.mok(StringResources.GetString(922923544), node.Mode, context, 280);
		Emitter.moe(StringResources.GetString(922918752), node.Shape, context, 281);
		Emitter.moe(StringResources.GetString(922918735), node.Style, context, 282);
		Emitter.moe(StringResources.GetString(922923529), node.Marker, context, 283);
		Emitter.mna(context, node.Focus, StringResources.GetString(922923518), 3, 360);
		// Symbol is written only when the context's format is Release2010 or later. The fields
		// before and after it do not depend on the version.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
		{
			Emitter.mok(StringResources.GetString(922923496), node.Symbol, context, 0);
		}
		Emitter.mog(StringResources.GetString(922923480), node.Weight, context, 71);
		// When Weight is 1, Timestamp is set to 2 on the node itself and not emitted; otherwise
		// the stored Timestamp is emitted. Either way mrb then takes Timestamp as the Segments
		// count, so a Weight of 1 means a count of 2 regardless of what the node held.
		if (node.Weight == 1)
		{
			node.Timestamp = 2u;
		}
		else
		{
			Emitter.moh(StringResources.GetString(922923455), node.Timestamp, context, 91);
		}
		Emitter.mrb(context, StringResources.GetString(922923434), node.Segments, node.Timestamp, 14);
		if (FeatureFlags.ugf())
		{
			ServiceResolver.IsAtLeast(FormatVersion.Release2010, context);
		}
		return Emitter.mly(result);
	}

	/// <summary>
	/// This method and the next two take their data from record.Entries.Value.Table rather than
	/// Entries.Key.Slots. They use mlt for setup and return mlv with no result variable.
	/// </summary>
	public static int WriteObjectControl(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlt(context, record, name, objectType, copy, original);
		LabeledRecord labeled = record.Entries.Value.Table.Section59;
		Emitter.mme(StringResources.GetString(922939473), context);
		Emitter.moh(StringResources.GetString(922891860), labeled.Id, context, 90);
		// Same rule as WriteTableEntry: the Id is written first, and an Id over 10 returns 64 with
		// nothing else emitted.
		if (labeled.Id > 10u)
		{
			return 64;
		}
		// The label, name, flag, tag and last point are written only when ugf returns false.
		// Otherwise the output ends after the Id.
		if (!FeatureFlags.ugf())
		{
			Emitter.mnl(context, labeled.Label, StringResources.GetString(922923417), 10);
			Emitter.mnr(StringResources.GetString(922923400), labeled.Name, context, 1);
			Emitter.mok(StringResources.GetString(922923384), labeled.Flag, context, 280);
			Emitter.moe(StringResources.GetString(922923368), labeled.Tag, context, 281);
			Emitter.mnl(context, labeled.dje_z5RQP2ERSU7T6UTA_ejd, StringResources.GetString(922924250), 11);
		}
		return Emitter.mlv();
	}

	/// <summary>
	/// Section60's Value is the only field this method writes. A Value above 10 returns 64 after it
	/// has been emitted.
	/// </summary>
	public static int WriteSimpleObject(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlt(context, record, name, objectType, copy, original);
		CounterNode counter = record.Entries.Value.Table.Section60;
		Emitter.mme(StringResources.GetString(922939438), context);
		Emitter.moh(StringResources.GetString(922891860), counter.Value, context, 90);
		if (counter.Value > 10u)
		{
			return 64;
		}
		FeatureFlags.ugf();
		return Emitter.mlv();
	}

	/// <summary>
	/// Writes Section72's Version with the same over-10 cutoff, then three fields passed with 70,
	/// 71 and 72.
	/// </summary>
	public static int WriteStyleFlags(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlt(context, record, name, objectType, copy, original);
		VersionBlock block = record.Entries.Value.Table.Section72;
		Emitter.mme(StringResources.GetString(922923353), context);
		Emitter.moh(StringResources.GetString(922891860), block.Version, context, 90);
		if (block.Version > 10u)
		{
			return 64;
		}
		Emitter.mog(StringResources.GetString(922923327), block.dje_zNCN4QBWKZ626SKZ_ejd, context, 70);
		Emitter.mog(StringResources.GetString(922923309), block.dje_zDSVHXVVBHRYBB42_ejd, context, 71);
		Emitter.mog(StringResources.GetString(922923289), block.dje_zKNLCZ63V_ejd, context, 72);
		return Emitter.mlv();
	}

	/// <summary>
	/// Writes the entry at record.Entries.Key.Slots.Spans in layers keyed to the format version.
	/// The base view fields come first, then a Release2000 view and snap block, then Release2007
	/// lighting. Handle references follow, and their position depends on the release.
	/// </summary>
	public static int WriteTextStyle(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		int result = 0;
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlw(context, record, name, objectType, copy, original);
		ShipmentRecord entry = record.Entries.Key.Slots.Spans;
		Emitter.mme(StringResources.GetString(922923277), context);
		// Before Release13, Center, Width and Height go through mne and mpp, and the field passed
		// with 68 is written only here. From Release13 on, the same three go through mnf and mpr
		// and that field is left out.
		if (ServiceResolver.IsBefore(FormatVersion.Release13, context))
		{
			Emitter.mne(context, entry.Center, StringResources.GetString(923214571), 10);
			Emitter.mpp(context, StringResources.GetString(923149032), entry.Width, 40);
			Emitter.mpp(context, StringResources.GetString(923149020), entry.Height, 41);
			Emitter.moc(StringResources.GetString(922923258), entry.dje_zBM2Z9RVMJ6BYSL2_ejd, context, 68);
		}
		else
		{
			Emitter.mnf(context, entry.Center, StringResources.GetString(923214571), 10);
			Emitter.mpr(context, StringResources.GetString(923149032), entry.Width, 40);
			Emitter.mpr(context, StringResources.GetString(923149020), entry.Height, 41);
		}
		FeatureFlags.ugf();
		// The view, clip and snap block needs Release2000 or later and ugf returning false. If ugf
		// is true these fields are absent even on newer formats.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context) && !FeatureFlags.ugf())
		{
			Emitter.mnf(context, entry.ViewTarget, StringResources.GetString(922935592), 17);
			Emitter.mnf(context, entry.ViewDirection, StringResources.GetString(922935574), 16);
			Emitter.mpr(context, StringResources.GetString(922923245), entry.TwistAngle, 51);
			Emitter.mpr(context, StringResources.GetString(922935640), entry.ViewHeight, 45);
			Emitter.mpr(context, StringResources.GetString(922935543), entry.LensLength, 42);
			Emitter.mpr(context, StringResources.GetString(922935525), entry.FrontClip, 43);
			Emitter.mpr(context, StringResources.GetString(922935506), entry.BackClip, 44);
			// When this char-map value is 26, SnapAngle and SnapBase are left out and only ViewCenter is
			// written between the scale fields and SnapSpacing.
			if (fontFile.CharMap.dje_zH6CXBR87J6ZKBPA_ejd != 26)
			{
				Emitter.mpr(context, StringResources.GetString(922935296), entry.SnapAngle, 50);
				Emitter.mnl(context, entry.ViewCenter, StringResources.GetString(922935606), 12);
				Emitter.mnl(context, entry.SnapBase, StringResources.GetString(922918898), 13);
			}
			else
			{
				Emitter.mnl(context, entry.ViewCenter, StringResources.GetString(922935606), 12);
			}
			Emitter.mnl(context, entry.SnapSpacing, StringResources.GetString(922918883), 14);
			Emitter.mnl(context, entry.GridSpacing, StringResources.GetString(922935360), 15);
			Emitter.mog(StringResources.GetString(922935422), entry.CircleZoom, context, 72);
			// GridMajor is added to the block only from Release2007.
			if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
			{
				Emitter.mog(StringResources.GetString(922918630), entry.GridMajor, context, 61);
			}
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			// This count is written before the frozen-layer handles and is reused as the number of
			// FrozenLayers to emit, so it must match the FrozenLayers list.
			Emitter.moh(StringResources.GetString(922923227), entry.dje_z6DLD77ANPAPHYUP345GEUZYC2QLA_ejd, context, 0);
			Emitter.moh(StringResources.GetString(922923203), entry.StatusFlags, context, 90);
			Emitter.mnr(StringResources.GetString(922923185), entry.PlotStyleSheet, context, 1);
			Emitter.moe(StringResources.GetString(922918851), entry.RenderMode, context, 281);
			// StatusFlags, PlotStyleSheet and RenderMode above are written on any Release2000+
			// context, but the UCS points, Elevation, OrthographicType and ShadePlotMode are
			// skipped whenever ugf returns true.
			if (!FeatureFlags.ugf())
			{
				Emitter.mok(StringResources.GetString(922918720), entry.dje_zRPLK46A8ZNWCA7H7MPAXX_ejd, context, 74);
				Emitter.mok(StringResources.GetString(922918700), entry.UcsPerViewport, context, 71);
				Emitter.mnf(context, entry.UcsOrigin, StringResources.GetString(922918688), 110);
				Emitter.mnf(context, entry.dje_zU7HU8PLH26HMAP2_ejd, StringResources.GetString(922918675), 111);
				Emitter.mnf(context, entry.dje_z4XHAR4W233S4G6Z_ejd, StringResources.GetString(922918661), 112);
				Emitter.mpr(context, StringResources.GetString(922936395), entry.Elevation, 146);
				Emitter.mog(StringResources.GetString(922936375), entry.OrthographicType, context, 79);
				// ShadePlotMode additionally requires Release2004 or later.
				if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
				{
					Emitter.mog(StringResources.GetString(922923167), entry.ShadePlotMode, context, 170);
				}
			}
		}
		FeatureFlags.ugf();
		// The lighting fields need Release2007 or later and do not depend on ugf.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			Emitter.mok(StringResources.GetString(922918806), entry.DefaultLighting, context, 292);
			Emitter.moe(StringResources.GetString(922923146), entry.DefaultLightingType, context, 282);
			Emitter.mpr(context, StringResources.GetString(922918752), entry.Brightness, 141);
			Emitter.mpr(context, StringResources.GetString(922918735), entry.Contrast, 142);
			Emitter.mrm(context, StringResources.GetString(922942753), entry.AmbientColor, 63);
		}
		// ViewportEntityHeader goes before the frozen layers for Release13 through Release14 and after
		// them from Release2000 on, so each release sees it exactly once in its own place.
		if (ServiceResolver.IsBetween(FormatVersion.Release13, FormatVersion.Release14, context))
		{
			Emitter.mna(context, entry.ViewportEntityHeader, StringResources.GetString(922923118), 5, 0);
		}
		// Both Release2000 checks take different branches: the first writes children with handle
		// code 5 and the second, for Release2004 on, with code 4; each is followed by ClipBoundary.
		if (ServiceResolver.IsAbove(FormatVersion.Release2000, context))
		{
			Emitter.mmd(entry.FrozenLayers, StringResources.GetString(922923092), context, (int)entry.dje_z6DLD77ANPAPHYUP345GEUZYC2QLA_ejd, 5, 0);
			Emitter.mna(context, entry.ClipBoundary, StringResources.GetString(922923072), 5, 340);
		}
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2004, context))
		{
			Emitter.mmd(entry.FrozenLayers, StringResources.GetString(922923092), context, (int)entry.dje_z6DLD77ANPAPHYUP345GEUZYC2QLA_ejd, 4, 0);
			Emitter.mna(context, entry.ClipBoundary, StringResources.GetString(922923072), 5, 340);
		}
		if (ServiceResolver.IsAbove(FormatVersion.Release2000, context))
		{
			Emitter.mna(context, entry.ViewportEntityHeader, StringResources.GetString(922923118), 5, 0);
		}
		// NamedUcs and BaseUcs come after the frozen-layer and ViewportEntityHeader handles for
		// Release2000 and later.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			Emitter.mna(context, entry.NamedUcs, StringResources.GetString(922936254), 5, 345);
			Emitter.mna(context, entry.BaseUcs, StringResources.GetString(922936269), 5, 346);
		}
		// The last four handles need Release2007. Background and ShadePlot pass 4 and Sun passes 3
		// where VisualStyle passes 5.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
		{
			Emitter.mna(context, entry.Background, StringResources.GetString(922918823), 4, 332);
			Emitter.mna(context, entry.VisualStyle, StringResources.GetString(922938332), 5, 0);
			Emitter.mna(context, entry.ShadePlot, StringResources.GetString(922923052), 4, 333);
			Emitter.mna(context, entry.Sun, StringResources.GetString(922918833), 3, 361);
		}
		// As in the other Key.Slots writers, result stays 0 up to here.
		return Emitter.mly(result);
	}

	/// <summary>
	/// Fills the text-style entity at record.Entries.Key.Slots.dje_z6DMJ5DVV98S93FQ_ejd through ref
	/// parameters, following the field order WriteTextStyleEntity uses. Before Release13 only the
	/// setup and the final qsx run, so the entity keeps its prior values.
	/// </summary>
	public static int ReadTextStyle(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		int result = 0;
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		// qtc receives original by ref, so the context later handed to qsx may differ from the one
		// passed in.
		ServiceResolver.qtc(context, record, name, objectType, copy, ref original);
		dje_zPBLM3XAK8VEQ87SEBB54U4WG2VXWVMCS4W_ejd style = record.Entries.Key.Slots.dje_z6DMJ5DVV98S93FQ_ejd;
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
		{
			ServiceResolver.ReadPoint3DChecked(ref style.Reference, 10, context);
			ServiceResolver.ReadRangedDouble(ref style.dje_zUABT8SZK_ejd, 40, context);
			ServiceResolver.ReadDoubleWrapper(ref style.Mid, 50, context);
			ServiceResolver.ReadRangedDouble(ref style.Spread, 41, context);
			ServiceResolver.ReadRangedDouble(ref style.High, 51, context);
			// With OptionOne set, Anchor is read here through the copy with 2 as the last
			// argument. The qsk call at the end of the block reads Anchor again with 0.
			if (FlagSwitches.OptionOne)
			{
				ServiceResolver.qsk(copy, 5, fontFile, record, ref style.Anchor, 2);
			}
			ServiceResolver.ReadDoubleWrapper(ref style.Floor, 39, context);
			// With OptionOne set, the style record is resolved instead of reading Slot. It is
			// found through Anchor's Ticks when Anchor exists. Otherwise the style control reached
			// through fontFile.VerticalData is used, and its juv array is indexed by the current
			// Slot value.
			if (FlagSwitches.OptionOne)
			{
				ObjectRecord styleRecord;
				if (style.Anchor != null)
				{
					styleRecord = ObjectFactory.nan(fontFile, style.Anchor.Ticks);
				}
				else
				{
					Frame2 controlFrame = fontFile.VerticalData.dje_zJQP8V9G7FDDL5D9CEBN5F_ejd;
					ObjectRecord controlRecord = (controlFrame != null) ? ObjectFactory.nan(fontFile, controlFrame.Ticks) : null;
					SealedMarker control = (controlRecord != null && controlRecord.Kind == ObjectType.DWG_TYPE_STYLE_CONTROL) ? controlRecord.Entries.Value.Table.dje_zZ7CBVYK2ABH4RFQ_ejd : null;
					// Slot must be strictly below juu. For example, Slot 3 with juu 3 yields no
					// frame and so no record, and SkipNameLength is not called. A missing control
					// frame, a record of another kind or a null juv end the same way.
					Frame2 entryFrame = (control != null && control.otj.juv != null && style.Slot < control.otj.juu) ? control.otj.juv[(int)style.Slot] : null;
					styleRecord = ((entryFrame != null) ? ObjectFactory.nan(fontFile, entryFrame.Ticks) : null);
				}
				// Only a resolved record of kind DWG_TYPE_STYLE has its name passed to
				// SkipNameLength with 2u and 0.
				if (styleRecord != null && styleRecord.Kind == ObjectType.DWG_TYPE_STYLE)
				{
					ServiceResolver.SkipNameLength(styleRecord.Entries.Value.Table.Section06.tqo.oxp, 2u, 0);
				}
			}
			else
			{
				// Without OptionOne the Slot index is read directly from the context instead.
				ServiceResolver.ReadUShortField(context, ref style.Slot, 0);
			}
			ServiceResolver.ReadPoint3DChecked(ref style.Scale, 210, context);
			// ReadVersion13Data runs after Scale and before the closing Anchor read.
			ServiceResolver.ReadVersion13Data(context, record);
			ServiceResolver.qsk(copy, 5, fontFile, record, ref style.Anchor, 0);
		}
		return ServiceResolver.qsx(context, copy, original, record, result);
	}

	/// <summary>
	/// Writes the entity that ReadTextStyle reads, and only for Release13 or later. Anchor is
	/// emitted early with 7 only when ugf is true, and always again after Scale with 0.
	/// </summary>
	public static int WriteTextStyleEntity(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		int result = 0;
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		Emitter.mlw(context, record, name, objectType, copy, original);
		dje_zPBLM3XAK8VEQ87SEBB54U4WG2VXWVMCS4W_ejd style = record.Entries.Key.Slots.dje_z6DMJ5DVV98S93FQ_ejd;
		Emitter.mme(StringResources.GetString(922923036), context);
		if (ServiceResolver.IsAtLeast(FormatVersion.Release13, context))
		{
			Emitter.mnf(context, style.Reference, StringResources.GetString(922926886), 10);
			Emitter.mpr(context, StringResources.GetString(922938009), style.dje_zUABT8SZK_ejd, 40);
			Emitter.mpr(context, StringResources.GetString(922937997), style.Mid, 50);
			Emitter.mpr(context, StringResources.GetString(922938265), style.Spread, 41);
			Emitter.mpr(context, StringResources.GetString(922938246), style.High, 51);
			if (FeatureFlags.ugf())
			{
				Emitter.mna(context, style.Anchor, StringResources.GetString(922938051), 5, 7);
			}
			Emitter.mpr(context, StringResources.GetString(922939257), style.Floor, 39);
			// The style record is resolved by the same Anchor-then-Slot lookup as in
			// ReadTextStyle. Only a DWG_TYPE_STYLE record is passed to mnb; a null or other-kind
			// result writes nothing here.
			if (FlagSwitches.OptionOne)
			{
				ObjectRecord styleRecord;
				if (style.Anchor != null)
				{
					styleRecord = ObjectFactory.nan(fontFile, style.Anchor.Ticks);
				}
				else
				{
					Frame2 controlFrame = fontFile.VerticalData.dje_zJQP8V9G7FDDL5D9CEBN5F_ejd;
					ObjectRecord controlRecord = (controlFrame != null) ? ObjectFactory.nan(fontFile, controlFrame.Ticks) : null;
					SealedMarker control = (controlRecord != null && controlRecord.Kind == ObjectType.DWG_TYPE_STYLE_CONTROL) ? controlRecord.Entries.Value.Table.dje_zZ7CBVYK2ABH4RFQ_ejd : null;
					Frame2 entryFrame = (control != null && control.otj.juv != null && style.Slot < control.otj.juu) ? control.otj.juv[(int)style.Slot] : null;
					styleRecord = ((entryFrame != null) ? ObjectFactory.nan(fontFile, entryFrame.Ticks) : null);
				}
				if (styleRecord != null && styleRecord.Kind == ObjectType.DWG_TYPE_STYLE)
				{
					Emitter.mnb(styleRecord.Entries.Value.Table.Section06.tqo.oxp, context);
				}
			}
			else
			{
				// Without OptionOne the raw Slot value is emitted instead of the resolved style.
				Emitter.mog(StringResources.GetString(922923020), style.Slot, context, 0);
			}
			Emitter.mnf(context, style.Scale, StringResources.GetString(922939241), 210);
			Emitter.mna(context, style.Anchor, StringResources.GetString(922938051), 5, 0);
		}
		return Emitter.mly(result);
	}

	/// <summary>
	/// Fills Section22 of record.Entries.Value.Table with Text, two ushort fields and then Size,
	/// which sets how many Pixels are read.
	/// </summary>
	public static int ReadDimensionStyle(string name, ObjectRecord record, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		int result = 0;
		WriteContext copy = new WriteContext(context);
		WriteContext original = context;
		ServiceResolver.qtb(context, record, name, objectType, copy, ref original);
		TextureSlot texture = record.Entries.Value.Table.Section22;
		ServiceResolver.qrv(context, ref texture.Text, record, original, 300);
		ServiceResolver.ReadUShortField(context, ref texture.dje_zXR5STANP_ejd, 70);
		ServiceResolver.ReadUShortField(context, ref texture.Height, 71);
		ServiceResolver.ReadUIntValue(context, ref texture.Size, 0);
		// When uhl returns nonzero for Size and 10000, the method returns -1 before qsg runs and
		// before Pixels is read. Text and the other fields already read keep their new values.
		if (FeatureFlags.uhl(texture.Size, 10000) != 0)
		{
			return -1;
		}
		ServiceResolver.qsg(context, record);
		// Size is cast to int as the Pixels count, and the uhl check above is the only test on it
		// here.
		ServiceResolver.qst(copy, ref texture.Pixels, (int)texture.Size, 5, fontFile, record);
		return result;
	}
}
