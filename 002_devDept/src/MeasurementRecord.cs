/*
 * Parses a record holding a reference id, two offsets and a fixed flag, and resolves the id to a
 * MatrixRecord from the registry. WriteRecord writes the record back out as one line. Resolve
 * steps Kind from Unparsed to Parsed to Resolved, one step per call.
 */
using System.Collections;
using System.Globalization;
using devDept.Geometry;

internal sealed class MeasurementRecord : CachedNode
{
	private int referenceId;
	internal double OffsetX;
	internal double OffsetY;
	internal bool IsFixed;
	internal MatrixRecord Shape;

	internal MeasurementRecord(int id, string kind, string body, Hashtable registry) : base(id, kind, body, registry)
	{
		referenceId = -1;
		OffsetX = 0d;
		OffsetY = 0d;
		Shape = null;
		IsFixed = false;
		Resolve();
	}

	/// <summary>
	/// This constructor does not call Resolve and leaves referenceId at 0. WriteRecord needs only
	/// Shape to be set.
	/// </summary>
	internal MeasurementRecord(MatrixRecord shape, double offsetX, double offsetY, bool isFixed)
	{
		Shape = shape;
		OffsetX = offsetX;
		OffsetY = offsetY;
		IsFixed = isFixed;
	}

	internal override void Resolve()
	{
		IsActive = false;
		switch (Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
				string text = Body;
				int index = text.IndexOf(StringTable.Get(-908939393));
				// Removes characters from the front while any opening delimiter remains. This
				// strips everything up to and including the last one, so "a(b(c" becomes "c".
				while (index > -1)
				{
					text = text.Remove(0, 1);
					index = text.IndexOf(StringTable.Get(-908939393));
				}
				index = text.IndexOf(StringTable.Get(-908939401));
				// Removes every closing delimiter wherever it occurs.
				while (index > -1)
				{
					text = text.Remove(index, 1);
					index = text.IndexOf(StringTable.Get(-908939401));
				}
				string field = string.Empty;
				ArgumentText.SplitFirstField(ref text, ref field);
				field = field.Trim();
				// Skips the first character before parsing the id. A parse failure leaves
				// referenceId at -1.
				field = field.Remove(0, 1);
				int id;
				if (int.TryParse(field, out id))
				{
					referenceId = id;
				}
				else
				{
					referenceId = -1;
				}
				string xText = string.Empty;
				ArgumentText.SplitFirstField(ref text, ref xText);
				xText = xText.Trim();
				OffsetX = Utility.DoubleParse(xText);
				string yText = string.Empty;
				ArgumentText.SplitFirstField(ref text, ref yText);
				yText = yText.Trim();
				OffsetY = Utility.DoubleParse(yText);
				ArgumentText.SplitFirstField(ref text, ref field);
				field = field.Trim();
				// Only an exact match with this table string sets IsFixed; any other fourth field
				// gives false.
				IsFixed = field == StringTable.Get(-908953456);
				IsActive = false;
				Kind = ParseState2.Parsed;
				return;
			case ParseState2.Parsed:
				// If the lookup fails, Kind stays Parsed and a later Resolve tries again.
				Shape = FindById(referenceId, Registry) as MatrixRecord;
				if (Shape != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
					return;
				}
				break;
			case ParseState2.Resolved:
				IsActive = true;
				break;
		}
	}

	/// <summary>
	/// Writes the label prefix, then the record using the emitted shape id. Shape must be non-null.
	/// The method returns WriteLabel's value, not the shape id.
	/// </summary>
	internal int WriteRecord()
	{
		string fixedText;
		if (IsFixed)
		{
			fixedText = StringTable.Get(-908953456);
		}
		else
		{
			fixedText = StringTable.Get(-908953442);
		}
		string line = string.Empty;
		int result = GeometryExporter.WriteLabel(StringTable.Get(-908879188), ref line);
		int shapeId = Shape.Emit();
		// Offsets use the invariant culture, so the decimal separator does not depend on the
		// machine's locale.
		string record = string.Format(StringTable.Get(-908879222), shapeId,
			OffsetX.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat),
			OffsetY.ToString(StringTable.Get(-908942919), CultureInfo.InvariantCulture.NumberFormat),
			fixedText);
		line += record;
		GeometryExporter.GetWriter().WriteLine(line);
		return result;
	}
}
