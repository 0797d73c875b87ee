using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

/// <summary>
/// Circle record of the exchange file: a reference to a placement or a circle, plus a scalar kept
/// in Scale. Links to other records are resolved lazily through Process, which moves Kind from
/// Unparsed to Parsed to Linked.
/// </summary>
internal sealed class DimensionRecord : Element2
{
	internal double Scale;
	internal PlacementEntity Plane;
	internal Circle2 Circle;
	private int referenceId;

	/// <summary>
	/// Parsing constructor. The base call is given the record text and the id table, and Process
	/// runs once here to parse the text; linking happens in a later Process call once the
	/// referenced records exist.
	/// </summary>
	internal DimensionRecord(int a, string b, string c, Dictionary<int, Element2> d, ref int e, bool f)
		: base(a, b, c, d, ref e, f)
	{
		this.referenceId = -1;
		this.Scale = 0.0;
		this.Plane = null;
		this.Reset(d, f);
	}

	/// <summary>
	/// Builds the placement from two directions: the normal is the cross product yAxisDir x
	/// xAxisDir. For example, y=(0,1,0) and x=(1,0,0) give (0,0,-1), so the order of the arguments
	/// decides which way the normal points.
	/// </summary>
	public DimensionRecord(double[] origin, double radius, double[] yAxisDir, double[] xAxisDir)
	{
		double[] normal = new double[3];
		normal[0] = yAxisDir[1] * xAxisDir[2] - yAxisDir[2] * xAxisDir[1];
		normal[1] = yAxisDir[2] * xAxisDir[0] - yAxisDir[0] * xAxisDir[2];
		normal[2] = yAxisDir[0] * xAxisDir[1] - yAxisDir[1] * xAxisDir[0];
		// yAxisDir, not xAxisDir, is passed as the reference direction of the placement.
		this.Plane = new PlacementEntity(origin, normal, yAxisDir);
		this.Scale = radius;
	}

	public DimensionRecord(double[] center, double[] normal, double[] xDir, double radius)
	{
		this.Plane = new PlacementEntity(center, normal, xDir);
		this.Scale = radius;
	}

	/// <summary>
	/// Each call advances the state by at most one step. Visited is true only once the record is
	/// linked, so callers can repeat the call until the referenced record has been found.
	/// </summary>
	internal override void Reset(Dictionary<int, Element2> a, bool b)
	{
		this.Visited = false;
		ParseState2 state = this.Kind;
		switch (state)
		{
			case ParseState2.Unparsed:
				{
					string remaining = this.Text;
					// While this marker is found anywhere, one character is removed from the
					// front. The loop therefore strips leading characters until the marker is gone
					// entirely.
					int markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
					while (markerIndex > -1)
					{
						remaining = remaining.Remove(0, 1);
						markerIndex = remaining.IndexOf(StringResources.GetString(923163388));
					}
					// Every occurrence of this marker is removed, one character at a time,
					// wherever it appears.
					markerIndex = remaining.IndexOf(StringResources.GetString(923163380));
					while (markerIndex > -1)
					{
						remaining = remaining.Remove(markerIndex, 1);
						markerIndex = remaining.IndexOf(StringResources.GetString(923163380));
					}
					string referenceField = string.Empty;
					// The first top-level field is the reference. Its first character is dropped
					// before parsing the number; a value that does not parse leaves referenceId at
					// -1, which never links.
					StepValueHelper.SplitTopLevelComma(ref remaining, ref referenceField);
					referenceField = referenceField.Trim();
					// Remove throws on an empty field, because the field must have at least one
					// character to drop.
					referenceField = referenceField.Remove(0, 1);
					int parsedReference;
					if (int.TryParse(referenceField, out parsedReference))
					{
						this.referenceId = parsedReference;
					}
					else
					{
						this.referenceId = -1;
					}
					string scaleField = string.Empty;
					StepValueHelper.SplitTopLevelComma(ref remaining, ref scaleField);
					scaleField = scaleField.Trim();
					double parsedScale;
					// A missing or malformed second field gives Scale = 0 rather than failing the
					// whole record.
					if (Utility.DoubleTryParse(scaleField, out parsedScale))
					{
						this.Scale = parsedScale;
					}
					else
					{
						this.Scale = 0.0;
					}
					this.Visited = false;
					this.Kind = ParseState2.Parsed;
					break;
				}
			case ParseState2.Parsed:
				// The reference may point to either a placement or a circle, and the placement is
				// tried first. If neither is found, Kind stays Parsed so a later pass can retry
				// the link.
				this.Plane = (Element2.Find(this.referenceId, a) as PlacementEntity);
				if (this.Plane == null)
				{
					this.Circle = (Element2.Find(this.referenceId, a) as Circle2);
				}
				if (this.Plane != null || this.Circle != null)
				{
					this.Visited = true;
					this.Kind = ParseState2.Resolved;
					return;
				}
				break;
			case ParseState2.Resolved:
				this.Visited = true;
				return;
			default:
				return;
		}
	}

	/// <summary>
	/// Referenced entities are written before this record, so their ids exist when it cites them.
	/// If nothing is linked, the written reference is -1.
	/// </summary>
	internal int Report(StepExporter a)
	{
		double scaleValue = this.Scale;
		int referenceRecordId = -1;
		if (this.Plane != null)
		{
			referenceRecordId = this.Plane.WriteEntity(a);
		}
		else if (this.Circle != null)
		{
			referenceRecordId = this.Circle.WriteRecord(a);
		}
		string empty = string.Empty;
		int result = a.WriteEntity(StringResources.GetString(923145703), ref empty);
		string str = string.Format(StringResources.GetString(923145686), referenceRecordId, StepTranslator.ExtensionMethodsStep.ToStringStep(scaleValue));
		empty += str;
		a.GetWriter().WriteLine(empty);
		return result;
	}
}
