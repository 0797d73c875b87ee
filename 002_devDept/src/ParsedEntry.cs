/*
 * Turns two integer ids in its text into object references in stages. Resolve moves Kind from
 * Unparsed to Parsed by reading the ids from Body, then to Resolved once both ids are found in
 * Registry; only then is IsActive true. WriteTrace writes a target number paired with a Context
 * value.
 */
using System;
using System.Collections;

internal sealed class ParsedEntry : CachedNode
{
	private int targetId;

	private int contextId;

	internal CachedNode Target6;

	internal SlotEntry Context;

	internal ParsedEntry(int A_0, string A_1, string A_2, Hashtable A_3)
		: base(A_0, A_1, A_2, A_3)
	{
		targetId = -1;
		contextId = -1;
		Target6 = null;
		Context = null;
		// One Resolve step runs at once, so an Unparsed entry leaves here Parsed but inactive.
		Resolve();
	}

	public ParsedEntry(BodyItem A_0, SlotEntry A_1)
	{
		Target6 = A_0.wyv;
		Context = A_1;
	}

	internal sealed override void Resolve()
	{
		IsActive = false;
		switch (Kind)
		{
		case ParseState2.Unparsed:
		{
			string A_0 = Body;
			string A_2 = string.Empty;
			ArgumentText.SplitFirstField(ref A_0, ref A_2);
			A_2 = A_2.Trim();
			// The first character of the trimmed field is dropped, so "X12" gives 12; an empty
			// field makes Remove throw, and a non-number gives -1.
			A_2 = A_2.Remove(0, 1);
			if (int.TryParse(A_2, out var result))
			{
				targetId = result;
			}
			else
			{
				targetId = -1;
			}
			ArgumentText.SplitFirstField(ref A_0, ref A_2);
			A_2 = A_2.Trim();
			A_2 = A_2.Remove(0, 1);
			if (int.TryParse(A_2, out result))
			{
				contextId = result;
			}
			else
			{
				contextId = -1;
			}
			IsActive = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			Target6 = FindById(targetId, Registry);
			Context = FindById(contextId, Registry) as SlotEntry;
			// If either lookup fails, including a context that is not a SlotEntry, Kind stays
			// Parsed and a later call retries.
			if (Target6 != null && Context != null)
			{
				IsActive = true;
				Kind = ParseState2.Resolved;
			}
			break;
		case ParseState2.Resolved:
			IsActive = true;
			break;
		}
	}

	internal int WriteTrace()
	{
		int num = -1;
		if (Target6 is CharNode)
		{
			num = (Target6 as CharNode).nra();
		}
		else if (Target6 is ScaleRecord)
		{
			num = (Target6 as ScaleRecord).WriteReport();
		}
		else if (Target6 is TransformRecord)
		{
			num = (Target6 as TransformRecord).LogTransformCount();
		}
		else if (Target6 is QWordNode)
		{
			num = (Target6 as QWordNode).zrh();
		}
		else if (Target6 is KeyedNode)
		{
			num = (Target6 as KeyedNode).kxe();
		}
		else if (Target6 is NumberedNode)
		{
			num = (Target6 as NumberedNode).mvl();
		}
		else if (Target6 is RankedNode)
		{
			num = (Target6 as RankedNode).rom();
		}
		// Context must be set here; num stays -1 when Target6 is none of the listed types.
		int num2 = Context.ReportAndGetValue();
		string value = string.Empty;
		int result = GeometryExporter.WriteLabel(StringTable.plg(-908858082), ref value);
		string value2 = string.Format(StringTable.plg(-908878372), num, num2);
		value += value2;
		GeometryExporter.GetWriter().WriteLine(value);
		return result;
	}

	internal void SetCoordinates2(double[] A_0, string A_1)
	{
		IsInitialized = true;
		// A_0 needs at least three values, and only the first three are copied.
		Coordinates = new double[3];
		Coordinates[0] = A_0[0];
		Coordinates[1] = A_0[1];
		Coordinates[2] = A_0[2];
		Tag = A_1;
	}
}
