/*
 * Represents a placement made of a location point, an axis and a reference direction, built either
 * from arrays or from record text whose first three comma-separated fields are entity ids. Reset
 * advances one ParseState2 step per call: Unparsed extracts the ids, Parsed looks them up and
 * fills defaults, and Resolved only marks Visited. WriteEntity emits the point line, two direction
 * lines and then the placement line that refers to them, and returns the placement's id.
 */
using System.Collections.Generic;

internal sealed class PlacementEntity : Element2
{
	public CartesianPointData Location;

	public Vector3Record Axis;

	public Vector3Record RefDirection;

	private int locationId;

	private int axisId;

	private int refDirectionId;

	internal PlacementEntity(int id, string name, string text, Dictionary<int, Element2> entities, ref int position, bool resolve)
		: base(id, name, text, entities, ref position, resolve)
	{
		// The ids stay -1 until Reset parses the text.
		locationId = -1;
		axisId = -1;
		refDirectionId = -1;
		Reset(entities, resolve);
	}

	/// <summary>
	/// Builds a placement directly from arrays. Passing refDirection as null leaves RefDirection
	/// unset, and WriteEntity then writes a default direction that is not parallel to the axis.
	/// </summary>
	internal PlacementEntity(double[] location, double[] axis, double[] refDirection)
	{
		Location = new CartesianPointData(location);
		Axis = new Vector3Record(axis);
		if (refDirection != null)
		{
			RefDirection = new Vector3Record(refDirection);
		}
	}

	internal override void Reset(Dictionary<int, Element2> entities, bool resolve)
	{
		Visited = false;
		switch (Kind)
		{
		default:
			return;
		case ParseState2.Unparsed:
		{
			string text = Text;
			// Drops leading characters until the first marker no longer occurs, then deletes one
			// character at each occurrence of the second, before the three id fields are split
			// off.
			int index = text.IndexOf(StringResources.GetString(923163388));
			while (index > -1)
			{
				text = text.Remove(0, 1);
				index = text.IndexOf(StringResources.GetString(923163388));
			}
			index = text.IndexOf(StringResources.GetString(923163380));
			while (index > -1)
			{
				text = text.Remove(index, 1);
				index = text.IndexOf(StringResources.GetString(923163380));
			}
			string token = string.Empty;
			StepValueHelper.SplitTopLevelComma(ref text, ref token);
			token = token.Trim();
			// Each field is trimmed and its first character dropped before parsing, so " #12"
			// gives 12, and a field that does not parse yields -1.
			token = token.Remove(0, 1);
			if (int.TryParse(token, out var result))
			{
				locationId = result;
			}
			else
			{
				locationId = -1;
			}
			StepValueHelper.SplitTopLevelComma(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			if (int.TryParse(token, out result))
			{
				axisId = result;
			}
			else
			{
				axisId = -1;
			}
			StepValueHelper.SplitTopLevelComma(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			if (int.TryParse(token, out result))
			{
				refDirectionId = result;
			}
			else
			{
				refDirectionId = -1;
			}
			Visited = false;
			Kind = ParseState2.Parsed;
			break;
		}
		case ParseState2.Parsed:
			// The 'as' casts turn a missing id or an entity of another type into null.
			Location = Element2.Find(locationId, entities) as CartesianPointData;
			Axis = Element2.Find(axisId, entities) as Vector3Record;
			RefDirection = Element2.Find(refDirectionId, entities) as Vector3Record;
			// A missing axis or reference direction is replaced with the default direction. Resolution
			// therefore waits only on Location being found.
			if (Axis == null)
			{
				Axis = new Vector3Record(new double[3] { 0.0, 0.0, 1.0 });
			}
			if (RefDirection == null)
			{
				RefDirection = new Vector3Record(DefaultRefDirection(Axis.components));
			}
			if (Location != null && Axis != null && RefDirection != null)
			{
				Visited = true;
				Kind = ParseState2.Resolved;
			}
			break;
		case ParseState2.Resolved:
			Visited = true;
			break;
		}
	}

	/// <summary>
	/// The point and both directions are written first, so their ids exist before this line refers
	/// to them. A null RefDirection is written as a default direction not parallel to the axis.
	/// </summary>
	internal int WriteEntity(StepExporter exporter)
	{
		// Location and Axis must be set; the array constructor always sets both.
		double[] point = Location.GetPoint();
		double[] axis = Axis.components;
		int locationRef = CartesianPointData.Write(point, exporter);
		int axisRef = 0;
		WriteDirection(axis, ref axisRef, exporter);
		int refDirectionRef = 0;
		double[] refDirection = DefaultRefDirection(axis);
		if (RefDirection != null)
		{
			refDirection = RefDirection.components;
		}
		WriteDirection(refDirection, ref refDirectionRef, exporter);
		string line = string.Empty;
		int id = exporter.WriteEntity(StringResources.GetString(923146101), ref line);
		// References are written in the order location, axis, reference direction, the same order
		// Reset reads them back.
		List<int> references = new List<int>();
		references.Add(locationRef);
		references.Add(axisRef);
		references.Add(refDirectionRef);
		string list = string.Empty;
		StepValueHelper.AppendEntityReferences(references, ref list);
		// Drops the first and last characters of the list built by AppendEntityReferences, so the
		// line gets only the prefixed ids and the separators between them.
		list = list.Remove(0, 1);
		list = list.Remove(list.Length - 1, 1);
		line += list;
		line += StringResources.GetString(923167892);
		exporter.GetWriter().WriteLine(line);
		return id;
	}

	/// <summary>
	/// Returns (0,1,0) when y and z are both zero and (1,0,0) otherwise; for example, axis (0,0,1)
	/// gives (1,0,0), and axis (-2,0,0) or (0,0,0) gives (0,1,0). Needs at least three components.
	/// </summary>
	private static double[] DefaultRefDirection(double[] axis)
	{
		if (axis[1] == 0.0 && axis[2] == 0.0)
		{
			return new double[3] { 0.0, 1.0, 0.0 };
		}
		return new double[3] { 1.0, 0.0, 0.0 };
	}

	/// <summary>
	/// Takes the next id from the exporter, hands it back through id, and writes one line formatted
	/// with that id and the three components in step number text; values needs at least three
	/// entries.
	/// </summary>
	private void WriteDirection(double[] values, ref int id, StepExporter exporter)
	{
		double x = values[0];
		double y = values[1];
		double z = values[2];
		id = exporter.NextId();
		string line = string.Format(StringResources.GetString(923146206), id, StepTranslator.ExtensionMethodsStep.ToStringStep(x), StepTranslator.ExtensionMethodsStep.ToStringStep(y), StepTranslator.ExtensionMethodsStep.ToStringStep(z));
		exporter.GetWriter().WriteLine(line);
	}
}
