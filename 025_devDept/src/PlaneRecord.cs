/*
 * A parsed record holding a basis reference and a distance, either read from an expression or
 * built from an origin and two axes. ClearDirty advances it through stages: a Pending record trims
 * its expression and reads an index and a distance, becoming Parsed; a Parsed record looks that
 * index up among the records and becomes Resolved once an Appearance is found. WriteRecord writes
 * the basis first so that its id can go into the entity line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed class PlaneRecord : ParsedRecord
{
	public Appearance basis;
	public double Distance;
	string _name;
	int _basisIndex;

	internal PlaneRecord(int id, string type, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(id, type, expression, records, ref position, flag)
	{
		Comment = null;
		basis = null;
		_basisIndex = -1;
		Distance = 0d;
		ClearDirty(records, flag);
	}

	internal PlaneRecord(double[] origin, double[] xAxis, double[] yAxis, double distance)
	{
		// The normal is the cross product of the two axes; for example, xAxis (1,0,0) and yAxis
		// (0,1,0) give (0,0,1).
		double[] normal = new double[3];
		normal[0] = xAxis[1] * yAxis[2] - xAxis[2] * yAxis[1];
		normal[1] = xAxis[2] * yAxis[0] - xAxis[0] * yAxis[2];
		normal[2] = xAxis[0] * yAxis[1] - xAxis[1] * yAxis[0];
		basis = new Appearance(origin, normal, xAxis);
		Distance = distance;
	}

	public string GetName()
	{
		return _name;
	}

	public void SetName(string name)
	{
		_name = name;
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		IsDirty = false;
		switch (Kind)
		{
			default:
				return;
			case ParseState.Pending:
				string text = Expression;
				int index = text.IndexOf(StringLookup.GetString(1159768709));
				// Removes one character from the front per pass until the searched text no longer
				// appears, so everything up to and including its last occurrence is dropped.
				while (index > -1)
				{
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
				TextScanner.NextToken(ref text, ref reference);
				reference = reference.Trim();
				// Drops the token's first character before parsing; if the rest is not an integer,
				// the index becomes -1.
				reference = reference.Remove(0, 1);
				int basisIndex;
				if (int.TryParse(reference, out basisIndex))
					_basisIndex = basisIndex;
				else
					_basisIndex = -1;
				string distance = string.Empty;
				TextScanner.NextToken(ref text, ref distance);
				distance = distance.Trim();
				Distance = devDept.Geometry.Utility.DoubleParse(distance);
				IsDirty = false;
				Kind = ParseState.Parsed;
				return;
			case ParseState.Parsed:
				// When no Appearance is found, the record stays Parsed with IsDirty false, so a
				// later call can retry the lookup.
				basis = FindByIndex(_basisIndex, records) as Appearance;
				if (basis != null)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
					return;
				}
				break;
			case ParseState.Resolved:
				IsDirty = true;
				break;
		}
	}

	internal int WriteRecord(StepExporter session)
	{
		int basisId = basis.Write(session);
		string line = string.Empty;
		int id = session.WriteEntity(StringLookup.GetString(1159832372), ref line);
		string values = string.Format(StringLookup.GetString(1159833442), basisId, Distance.ToString(StringLookup.GetString(1159767494), CultureInfo.InvariantCulture.NumberFormat));
		line += values;
		session.GetWriter().WriteLine(line);
		return id;
	}
}
