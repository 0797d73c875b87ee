/*
 * Handles a font-metrics record and two related record entry points by passing fields of a
 * FontMetrics or ChunkTable, one at a time and usually with a numeric code, to ServiceResolver and
 * PrimitiveReader helpers in a fixed order. Each public method first builds a start context from
 * the incoming one and runs qtb, which may replace current through ref; unless a check returns 64
 * early, the result is whatever qsw returns. WriteRecord picks its field sequence by format
 * version. One layout is chosen by IsBefore(Release2010), and an interleaved one by
 * IsAtLeast(Release2010), where most values are followed by a ReadUShortField call with code 176.
 * A further block follows for Release2013 and later. ReadRecordEntries handles a table's capacity
 * and then fills its Chunks array element by element.
 */
using System;

internal sealed partial class RecordEncoder
{
	/// <summary>
	/// The field sequence is fixed, so inserting, removing or reordering a call changes which
	/// numeric code and position each field is paired with. Returns 64 when the Ratio or Anchor
	/// check fails; otherwise it returns the qsw result.
	/// </summary>
	public static int WriteRecord(string name, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		// start is built from context before qtb runs and is later handed to qsw. current starts
		// as context, qtb may replace it through ref, and every later qsh and qrv call receives
		// current.
		WriteContext start = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.qtb(context, source, name, objectType, start, ref current);
		FontMetrics metrics = source.Entries.Value.Table.Section79;
		FeatureFlags.uho(context, source);
		// Defaults are seeded only for releases the IsAtMost check selects and only when ufx is set, so
		// any field the active branch below does not handle keeps these values instead of stale
		// ones.
		if (ServiceResolver.IsAtMost(FormatVersion.Release2007, context) && FeatureFlags.ufx)
		{
			metrics.Ratio = 1d;
			metrics.Threshold = 1d;
			metrics.Extra = 1u;
			metrics.Total = 3u;
			metrics.Budget = 6u;
			metrics.Delta = 2;
			metrics.Frame = 1u;
			// The one-valued symbol and unit fields are seeded only when the IsAtLeast check for
			// Release2010 also holds, the condition that selects the interleaved layout below.
			if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
			{
				metrics.Symbol = '\u0001';
				metrics.Ceiling = 1;
				metrics.Stride = 1;
				metrics.Pad = 1;
				metrics.Cost = 1;
				metrics.Quota = 1;
				metrics.Gain = 1;
				metrics.Loss = 1;
				metrics.Serial = 1;
			}
		}
		// This qrv call uses the final argument 2; the Caption call in the Release2013 block uses
		// 1 with the same source and current.
		ServiceResolver.qrv(context, ref metrics.dje_zPLCKWLE2_ejd, source, current, 2);
		ServiceResolver.ReadUIntValue(context, ref metrics.dje_z2ZZEFLVEB9Q7N8A_ejd, 70);
		// Older layout: values follow one another with no interleaved 176-coded calls. Bias is
		// passed twice, once under ugf() with code 90 and then unconditionally with code 0, and
		// the code-0 call always comes last.
		if (ServiceResolver.IsBefore(FormatVersion.Release2010, context))
		{
			ServiceResolver.ReadUIntValue(context, ref metrics.Ascent, 71);
			ServiceResolver.ReadUIntValue(context, ref metrics.dje_z3QYPNVLEUARU842RK5HCQGMN9FATV3XECZ_ejd, 72);
			ServiceResolver.ReadUIntValue(context, ref metrics.Style, 73);
			if (FeatureFlags.ugf())
			{
				ServiceResolver.ReadUIntValue(context, ref metrics.Bias, 90);
			}
			ServiceResolver.ReadRangedDouble(ref metrics.Scale, 40, context);
			ServiceResolver.ReadRangedDouble(ref metrics.Spacing, 41, context);
			FeatureFlags.ugf();
			ServiceResolver.qsh(context, current, metrics.FirstSlot, 63);
			ServiceResolver.ReadUIntValue(context, ref metrics.Bias, 0);
			ServiceResolver.ReadUIntValue(context, ref metrics.Index, 74);
			ServiceResolver.ReadUIntValue(context, ref metrics.Origin, 91);
			ServiceResolver.qsh(context, current, metrics.SecondSlot, 64);
			ServiceResolver.qsh(context, current, metrics.ThirdSlot, 65);
			ServiceResolver.ReadUIntValue(context, ref metrics.Span, 75);
			FeatureFlags.ugf();
			ServiceResolver.ReadRangedDouble(ref metrics.Ratio, 42, context);
			// Ratio must lie within -360 to 360 inclusive. A value of 360 passes, while 360.5
			// resets Ratio to 0 and returns 64 at once, so no later field is handled and qsg and
			// qsw do not run.
			if (metrics.Ratio < -360d || metrics.Ratio > 360d)
			{
				metrics.Ratio = 0d;
				return 64;
			}
			ServiceResolver.ReadUIntValue(context, ref metrics.Shift, 92);
			ServiceResolver.qsh(context, current, metrics.FourthSlot, 66);
			ServiceResolver.ReadRangedDouble(ref metrics.Threshold, 43, context);
			// Extra, Budget and Total are assigned directly from rma return values here, so the 1,
			// 6 and 3 seeded into them above are replaced in this branch.
			metrics.Extra = PrimitiveReader.rma(context);
			metrics.Budget = PrimitiveReader.rma(context);
			ServiceResolver.ReadUShortValue(context, ref metrics.Delta, 78);
			ServiceResolver.qsh(context, current, metrics.FifthSlot, 67);
			metrics.Total = PrimitiveReader.rma(context);
			metrics.Mark = PrimitiveReader.rll(context);
			metrics.Anchor = PrimitiveReader.rma(context);
			// When uhl returns nonzero for Anchor against 5000, Anchor is cleared and the method
			// returns 64 before the remaining fields, qsg and qsw.
			if (FeatureFlags.uhl(metrics.Anchor, 5000) != 0)
			{
				metrics.Anchor = 0u;
				return 64;
			}
			ServiceResolver.ReadCharCode(context, ref metrics.dje_zA334UE5L4GAUKE5YQF785_ejd, 290);
			metrics.dje_zZS4RWW6XWNMA3ATJ9PWDE_ejd = PrimitiveReader.rma(context);
			metrics.Hint = PrimitiveReader.rma(context);
			ServiceResolver.ReadUIntValue(context, ref metrics.Frame, 93);
			ServiceResolver.ReadIntValue(ref metrics.Rotation, 44, context);
			// In this layout Angle goes through qrq together with the Rotation value just handled.
			// The newer layout instead sets Rotation from Angle by a cast.
			if (FeatureFlags.ufx)
			{
				ServiceResolver.qrq(ref metrics.Angle, metrics.Rotation);
			}
			ServiceResolver.ReadUIntValue(context, ref metrics.Salt, 173);
			FeatureFlags.ugf();
			if (ServiceResolver.IsAtLeast(FormatVersion.Release2007, context))
			{
				ServiceResolver.ReadRangedDouble(ref metrics.Radius, 45, context);
			}
			ServiceResolver.ReadCharCode(context, ref metrics.Symbol, 0);
		}
		// Interleaved layout: after almost every value, a ReadUShortField call with code 176
		// handles a companion field. Moving one call without its partner shifts every later
		// pairing.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2010, context))
		{
			// Height is seeded with 2 only when it is still 0 and ufy is set, just before it is
			// passed by ref with code 177. A nonzero Height reaches that call as it was.
			if (metrics.Height == 0)
			{
				FeatureFlags.ugf();
				if (FeatureFlags.ufy)
				{
					metrics.Height = 2;
				}
			}
			ServiceResolver.ReadUShortField(context, ref metrics.Height, 177);
			ServiceResolver.ReadCharCode(context, ref metrics.Symbol, 291);
			// Ascent and Descent are handled when ugq() returns false or the version is exactly
			// Release2010. A later version where ugq() returns true skips both.
			if (!FeatureFlags.ugq() || context.vwl == FormatVersion.Release2010)
			{
				ServiceResolver.ReadUIntValue(context, ref metrics.Ascent, 71);
				ServiceResolver.ReadUShortField(context, ref metrics.Descent, 176);
			}
			ServiceResolver.ReadUIntValue(context, ref metrics.dje_z3QYPNVLEUARU842RK5HCQGMN9FATV3XECZ_ejd, 72);
			ServiceResolver.ReadUShortField(context, ref metrics.Weight, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Style, 73);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zEMTE347S7P6QLKQ24QM4TLCHAX7A_ejd, 176);
			// Here Bias is assigned from rma, unlike the older layout, which passes it by ref
			// twice.
			metrics.Bias = PrimitiveReader.rma(context);
			ServiceResolver.ReadUShortField(context, ref metrics.Flags, 0);
			ServiceResolver.ReadRangedDouble(ref metrics.Scale, 40, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Kerning, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Spacing, 41, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Tracking, 176);
			ServiceResolver.qsh(context, current, metrics.FirstSlot, 63);
			ServiceResolver.ReadUShortField(context, ref metrics.Mask, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Index, 74);
			ServiceResolver.ReadUShortField(context, ref metrics.Priority, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Origin, 91);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zWYREDUC9ZZGYS5V5HLXUF_ejd, 176);
			ServiceResolver.qsh(context, current, metrics.SecondSlot, 64);
			ServiceResolver.ReadUShortField(context, ref metrics.Count, 176);
			ServiceResolver.qsh(context, current, metrics.ThirdSlot, 65);
			ServiceResolver.ReadUShortField(context, ref metrics.Phase, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Span, 75);
			ServiceResolver.ReadUShortField(context, ref metrics.Rank, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Hint, 175);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zBSGH7BFWY77S2279FABUAF6YZ3U59DG5T8J3NLAA925LWEA_ejd, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Ratio, 42, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Ceiling, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Shift, 92);
			ServiceResolver.ReadUShortField(context, ref metrics.Bits, 176);
			ServiceResolver.qsh(context, current, metrics.FourthSlot, 66);
			ServiceResolver.ReadUShortField(context, ref metrics.Stride, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Threshold, 43, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Pad, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Extra, 76);
			ServiceResolver.ReadUShortField(context, ref metrics.Cost, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Budget, 77);
			ServiceResolver.ReadUShortField(context, ref metrics.Quota, 176);
			ServiceResolver.ReadUShortValue(context, ref metrics.Delta, 78);
			ServiceResolver.ReadUShortField(context, ref metrics.Gain, 176);
			ServiceResolver.qsh(context, current, metrics.FifthSlot, 67);
			ServiceResolver.ReadUShortField(context, ref metrics.Loss, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Total, 79);
			ServiceResolver.ReadUShortField(context, ref metrics.Serial, 176);
			ServiceResolver.ReadUShortValue(context, ref metrics.Mark, 170);
			ServiceResolver.ReadUShortField(context, ref metrics.Tier, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Anchor, 171);
			// This is the same Anchor check as in the older layout; an early return here also
			// skips the Release2013 block.
			if (FeatureFlags.uhl(metrics.Anchor, 5000) != 0)
			{
				metrics.Anchor = 0u;
				return 64;
			}
			ServiceResolver.ReadUShortField(context, ref metrics.Margin, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.dje_zA334UE5L4GAUKE5YQF785_ejd, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Suffix, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Frame, 93);
			ServiceResolver.ReadUShortField(context, ref metrics.Lane, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Angle, 44, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Turn, 176);
			// Rotation is taken from Angle only when ufx is set and Angle lies in [-2147483647,
			// 2147483647), which keeps the int cast in range. The cast truncates toward zero, so
			// 12.9 gives 12 and -12.9 gives -12; outside the range, Rotation keeps its earlier
			// value.
			if (FeatureFlags.ufx && metrics.Angle >= -2147483647.0 && metrics.Angle < 2147483647.0)
			{
				metrics.Rotation = (int)metrics.Angle;
			}
			ServiceResolver.ReadUIntValue(context, ref metrics.Salt, 173);
			ServiceResolver.ReadUShortField(context, ref metrics.Cell, 176);
		}
		// Release2013 and later add another run of value and 176-coded pairs. Slot is set to 58
		// beforehand only when ufx is set.
		if (ServiceResolver.IsAtLeast(FormatVersion.Release2013, context))
		{
			FeatureFlags.ugf();
			if (FeatureFlags.ufx)
			{
				metrics.Slot = 58;
			}
			ServiceResolver.ReadCharCode(context, ref metrics.Sign, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Step, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Tick, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Beat, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Token, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Cursor, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Marker, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Pivot, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Edge, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Corner, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Axis, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Bend, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Joint, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Knot, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Wedge, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Vertex, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Facet, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Plane, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Sum, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Quarter, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Gamma, 40, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Stage2, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Alpha, 40, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Beta, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Omega, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.Nudge, 176);
			ServiceResolver.qsh(context, current, metrics.SixthSlot, 62);
			ServiceResolver.ReadUShortField(context, ref metrics.Skew, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Rate, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Jitter, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Pitch, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.Yaw, 176);
			ServiceResolver.qsh(context, current, metrics.SeventhSlot, 62);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zS8RWCTPP5DSMGP88TNAL4_ejd, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Flag, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zEYSH427FMWD4QHJPJLA5S_ejd, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Tally, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.Hold, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Reserve, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.Bolt, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Ridge, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.Furrow, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Glint, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zCERG8VAQGKBHY2N4AE47W_ejd, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Hue, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.Tint, 176);
			ServiceResolver.qsh(context, current, metrics.EighthSlot, 62);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zWL5CPXA7GD5HG3YZ6DYDE_ejd, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Sheen, 40, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Matte, 176);
			ServiceResolver.ReadUIntValue(context, ref metrics.Luster, 90);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_zP8RVEXXMEGPHT6GM8TMQ6BUZAE6Q_ejd, 176);
			ServiceResolver.qrv(context, ref metrics.Caption, source, current, 1);
			ServiceResolver.ReadUShortField(context, ref metrics.Lead, 176);
			ServiceResolver.ReadCharCode(context, ref metrics.Trail, 290);
			ServiceResolver.ReadUShortField(context, ref metrics.Tail, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Reach, 40, context);
			ServiceResolver.ReadUShortField(context, ref metrics.Crest, 176);
			ServiceResolver.ReadRangedDouble(ref metrics.Trough, 40, context);
			ServiceResolver.ReadUShortField(context, ref metrics.dje_z2DKSJ96Q4UACLA4Q3J4FQ_ejd, 176);
		}
		// qsg runs only when no check above returned early, and the method's result is then
		// whatever qsw returns.
		ServiceResolver.qsg(context, source);
		return ServiceResolver.qsw(context, start, context, source, 0);
	}

	/// <summary>
	/// Performs the same opening as WriteRecord, qtb then uho, and goes straight to qsw without
	/// handling any FontMetrics field.
	/// </summary>
	public static int WriteRecordSimple(string name, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		WriteContext start = new WriteContext(context);
		WriteContext current = context;
		ServiceResolver.qtb(context, source, name, objectType, start, ref current);
		FeatureFlags.uho(context, source);
		return ServiceResolver.qsw(context, start, context, source, 0);
	}

	/// <summary>
	/// Handles the table's Priority, Capacity and Stats, then runs qsg. When ufx is set, it fills
	/// Chunks one element at a time while rlj(start) stays below source.Offset. If uhl rejects
	/// Limit against 10000, it returns 64; qsg has already run by then, but qst, the final resize
	/// and qsw do not.
	/// </summary>
	public static int ReadRecordEntries(string name, ObjectRecord source, WriteContext context, FontFile fontFile, ObjectType objectType)
	{
		ChunkTable table;
		int count;
		WriteContext start = new WriteContext(context);
		long position;
		WriteContext current = context;
		ServiceResolver.qtb(context, source, name, objectType, start, ref current);
		table = source.Entries.Value.Table.dje_zPLM966C3W5NSMMZ_ejd;
		// Priority with code 280 is handled here under ugf() and again after Capacity under
		// !OptionOne, both only from Release2000 on. When both conditions hold, it is handled
		// twice.
		if (FeatureFlags.ugf() && ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			ServiceResolver.ReadUShortField(context, ref table.Priority, 280);
		}
		if (FeatureFlags.ufy)
		{
			// The rlj position is saved before Capacity is handled. If Capacity changes, say from
			// 3 to 5, rmi receives that saved position and the Capacity and Stats pair runs once
			// more. An unchanged value, 5 and 5, skips the repeat, and the repeat happens at most
			// once even if Capacity changes again.
			position = PrimitiveReader.rlj(context);
			uint previousCapacity = table.Capacity;
			ServiceResolver.ReadUIntValue(context, ref table.Capacity, 0);
			ServiceResolver.ResolveObjectReference(context, table, ref table.Stats, table.Capacity);
			if (previousCapacity != table.Capacity)
			{
				PrimitiveReader.rmi(context, position);
				ServiceResolver.ReadUIntValue(context, ref table.Capacity, 0);
				ServiceResolver.ResolveObjectReference(context, table, ref table.Stats, table.Capacity);
			}
		}
		else
		{
			ServiceResolver.ReadUIntValue(context, ref table.Capacity, 0);
			ServiceResolver.ResolveObjectReference(context, table, ref table.Stats, table.Capacity);
		}
		if (!FlagSwitches.OptionOne && ServiceResolver.IsAtLeast(FormatVersion.Release2000, context))
		{
			ServiceResolver.ReadUShortField(context, ref table.Priority, 280);
		}
		ServiceResolver.qsg(context, source);
		count = 0;
		// Without ufx, nothing is added to Chunks here, and Limit keeps whatever value the table
		// already held.
		if (FeatureFlags.ufx)
		{
			count = 0;
			// Each pass grows Chunks by exactly one slot: a new one-element array on the first
			// pass, then Array.Resize to count + 1, which copies the existing entries over.
			while (PrimitiveReader.rlj(start) < source.Offset)
			{
				if (count != 0)
				{
					Array.Resize<Frame2>(ref table.Chunks, count + 1);
				}
				else
				{
					table.Chunks = new Frame2[1];
				}
				ServiceResolver.ReadRecordElement(ServiceResolver.qrk, source, start, fontFile, ref table.Chunks[count], count, 0);
				// A null element ends the loop without being counted and leaves a trailing null
				// slot. For example, two elements followed by a null give Chunks length 3 and
				// Limit 2, and the resize below trims the array to 2 when OptionOne is off.
				if (table.Chunks[count] == null)
				{
					break;
				}
				count++;
			}
			table.Limit = (uint)count;
		}
		if (FeatureFlags.uhl(table.Limit, 10000) != 0)
		{
			table.Limit = 0u;
			return 64;
		}
		_ = FlagSwitches.OptionFive;
		if (!FlagSwitches.EnableSecondFlags)
		{
			// Runs before the resize, so qst may still see the trailing null slot left by the
			// loop.
			ServiceResolver.qst(start, ref table.Chunks, (int)table.Limit, 4, fontFile, source);
		}
		// When OptionOne is off and the array exists, it is resized to Limit slots, which keeps
		// the entries handled above.
		if (!FlagSwitches.OptionOne && table.Chunks != null)
		{
			// Array.Resize also grows the array: if Limit exceeds the current length, the new
			// slots are null. With Limit 0, the array becomes empty rather than null.
			Array.Resize<Frame2>(ref table.Chunks, (int)table.Limit);
		}
		return ServiceResolver.qsw(context, start, context, source, 0);
	}
}
