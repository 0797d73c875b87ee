using System.Collections.Generic;

/// <summary>Parsed record referencing a spline.</summary>
internal sealed class SplineSegment : ParsedRecord
{
	internal Appearance Spline;
	private int referenceIndex;

	/// <summary>Constructor for a parsed spline segment.</summary>
	/// <param name="a">Record index.</param>
	/// <param name="b">Record kind text.</param>
	/// <param name="c">Record expression.</param>
	/// <param name="d">Records parsed so far.</param>
	/// <param name="e">Current position.</param>
	/// <param name="f">Whether to resolve references.</param>
	internal SplineSegment(int a, string b, string c, Dictionary<int, ParsedRecord> d, ref int e, bool f)
		: base(a, b, c, d, ref e, f)
	{
		referenceIndex = -1;
		ClearDirty(d, f);
	}

	/// <summary>Constructor for spline segment.</summary>
	public SplineSegment(double[] a, double[] b)
	{
		Spline = new Appearance(a, b, null);
	}

	/// <summary>Constructor for spline segment.</summary>
	public SplineSegment(double[] a, double[] b, double[] c)
	{
		Spline = new Appearance(a, b, c);
	}

	/// <summary>Advances the parsing state of the record.</summary>
	/// <param name="a">Records parsed so far.</param>
	/// <param name="b">Whether to resolve references.</param>
	internal override void ClearDirty(Dictionary<int, ParsedRecord> a, bool b)
	{
		IsDirty = false;
		// Each call advances one stage: Pending parses the reference number, Parsed resolves it to
		// a spline, Resolved only marks the record dirty.
		switch (Kind)
		{
			case ParseState.Pending:
				string text = Expression;
				int index = text.IndexOf(StringLookup.GetString(1159768709));
				while (index > -1)
				{
					// Strips one leading character for each remaining match of the marker, not the
					// marker itself.
					text = text.Remove(0, 1);
					index = text.IndexOf(StringLookup.GetString(1159768709));
				}
				index = text.IndexOf(StringLookup.GetString(1159768733));
				while (index > -1)
				{
					text = text.Remove(index, 1);
					index = text.IndexOf(StringLookup.GetString(1159768733));
				}
				string reference = string.Empty;
				TextScanner.yeq(ref text, ref reference);
				reference = reference.Trim();
				// Drops the first character of the reference token before parsing the number. An
				// empty token makes Remove throw.
				reference = reference.Remove(0, 1);
				if (int.TryParse(reference, out int parsed))
				{
					referenceIndex = parsed;
				}
				else
				{
					// -1 marks a reference that could not be parsed; resolution then finds
					// nothing.
					referenceIndex = -1;
				}
				IsDirty = false;
				Kind = ParseState.Parsed;
				return;
			case ParseState.Parsed:
				Spline = (object)FindByIndex(referenceIndex, a) as Appearance;
				if (Spline != null)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
					return;
				}
				// If the spline is not found, the record stays Parsed and clean, so a later call
				// can retry.
				break;
			case ParseState.Resolved:
				IsDirty = true;
				break;
			default:
				return;
		}
	}

	/// <summary>Writes a description of the segment to a drawing session.</summary>
	/// <param name="a">Session to write to.</param>
	/// <returns>Result reported by the session.</returns>
	internal int Describe(StepExporter a)
	{
		int result = 0;

		string text = string.Empty;
		// Requires Spline to be resolved; a null Spline throws here.
		int count = Spline.phk(a);
		string line = string.Format(StringLookup.GetString(1159832391), count);
		result = a.WriteEntity(StringLookup.GetString(1159832404), ref text);
		text += line;

		a.GetWriter().WriteLine(text);

		return result;
	}
}
