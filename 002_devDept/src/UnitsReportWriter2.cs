/// <summary>
/// Writes unit definition lines through GeometryExporter's shared writer. Every line starts with
/// GeometryExporter.WriteLabel, which fills the line passed by ref and returns the id of the new
/// entity. Later lines cite earlier ids through string.Format, so the lines must be written in the
/// order shown. WriteUnitHeader emits the chain of angle, solid-angle, length and uncertainty
/// entities and a final context entity, and returns the context id. The other methods call it
/// first, then write one line that cites a list of ids, or a single id, together with that context
/// id.
/// </summary>
internal sealed class UnitsReportWriter2
{
	public UnitsReportWriter2()
    {
    }

	/// <summary>
	/// When register is false, the id of the written line is returned. When true, a further
	/// WriteLabel call supplies a new id, which is added to registry as a key mapping to the
	/// written id and is returned instead; Hashtable.Add throws ArgumentException if that key is
	/// already present.
	/// </summary>
	internal static int WriteUnitsAndRegister(System.Collections.Generic.IList<int> ids, System.Collections.Hashtable registry, bool register, devDept.Geometry.linearUnitsType linearUnits, devDept.Geometry.angularUnitsType angularUnits)
	{
		string line;
		int contextId = -1;
		contextId = WriteUnitHeader(linearUnits, angularUnits);
		string label = string.Empty;
		line = string.Empty;
		string contextPart;
		string sequence = string.Empty;
		// The id list is rendered once into sequence and appended twice, before and after the
		// WriteLabel call that takes the line by ref.
		ArgumentText.AppendIntSequence(ids, ref sequence);
		line = line + sequence + StringTable.Get(-908930337);
		contextPart = StringTable.Get(-908949856) + System.Convert.ToString(contextId);
		line += contextPart;
		line += StringTable.Get(-908979082);
		System.IO.StreamWriter writer = GeometryExporter.GetWriter();
		label = StringTable.Get(-908881198);
		int id = GeometryExporter.WriteLabel(label, ref line);
		line += sequence;
		line += StringTable.Get(-908930337);
		contextPart = StringTable.Get(-908949856) + System.Convert.ToString(contextId);
		line += contextPart;
		line += StringTable.Get(-908979082);
		writer.WriteLine(line);
		if (register)
		{
			int registeredId = GeometryExporter.WriteLabel(label, ref line);
			registry.Add(registeredId, id);
			return registeredId;
		}

		return id;
	}

	/// <summary>
	/// Cites a single item id, placed between two table strings, instead of a list of ids.
	/// </summary>
	internal static int WriteUnitsCode(int itemId, devDept.Geometry.linearUnitsType linearUnits, devDept.Geometry.angularUnitsType angularUnits)
	{
		int contextId = WriteUnitHeader(linearUnits, angularUnits);
		string line = string.Empty;
		System.IO.StreamWriter writer = GeometryExporter.GetWriter();
		int id = GeometryExporter.WriteLabel(StringTable.Get(-908881615), ref line);
		string itemPart = StringTable.Get(-908949856) + System.Convert.ToString(itemId) + StringTable.Get(-908939401);
		line = line + itemPart + StringTable.Get(-908930337);
		string contextPart = StringTable.Get(-908949856) + System.Convert.ToString(contextId);
		line += contextPart;
		line += StringTable.Get(-908979082);
		writer.WriteLine(line);
		return id;
	}

	internal static int WriteUnitsCode(System.Collections.Generic.List<int> ids, devDept.Geometry.linearUnitsType linearUnits, devDept.Geometry.angularUnitsType angularUnits)
	{
		int contextId = -1;
		contextId = WriteUnitHeader(linearUnits, angularUnits);
		string line = string.Empty;
		string sequence = string.Empty;
		ArgumentText.AppendIntSequence(ids, ref sequence);
		System.IO.StreamWriter writer = GeometryExporter.GetWriter();
		int id = GeometryExporter.WriteLabel(StringTable.Get(-908881658), ref line);
		line = line + sequence + StringTable.Get(-908930337);
		string contextPart = StringTable.Get(-908949856) + System.Convert.ToString(contextId);
		line += contextPart;
		line += StringTable.Get(-908979082);
		writer.WriteLine(line);
		return id;
	}

	/// <summary>
	/// Unlike the other writers, this one hands the context id back through contextId so the caller
	/// can cite it. It renders the ids with AppendPrefixedInts rather than AppendIntSequence, and
	/// calls WriteLabel before the sequence is built.
	/// </summary>
	internal static int WriteUnitsWithReference(System.Collections.Generic.List<int> ids, ref int contextId, devDept.Geometry.linearUnitsType linearUnits, devDept.Geometry.angularUnitsType angularUnits)
	{
		contextId = WriteUnitHeader(linearUnits, angularUnits);
		string label = StringTable.Get(-908881574);
		string line = string.Empty;
		int id = GeometryExporter.WriteLabel(label, ref line);
		string sequence = string.Empty;
		ArgumentText.AppendPrefixedInts(ids, ref sequence);
		line = line + sequence + StringTable.Get(-908930337);
		string contextPart = StringTable.Get(-908949856) + System.Convert.ToString(contextId);
		line += contextPart;
		line += StringTable.Get(-908979082);
		GeometryExporter.GetWriter().WriteLine(line);
		return id;
	}

	/// <summary>
	/// Only Millimeters takes the fixed path below; any other unit is delegated to the two-argument
	/// overload with DecimalDegrees. Returns 0 without writing anything when GeometryExporter has
	/// no writer.
	/// </summary>
	internal static int WriteUnitHeader(devDept.Geometry.linearUnitsType linearUnits)
	{
		System.IO.StreamWriter writer = GeometryExporter.GetWriter();
		if (writer == null)
		{
			return 0;
		}

		if (linearUnits != devDept.Geometry.linearUnitsType.Millimeters)
		{
			return WriteUnitHeader(linearUnits, devDept.Geometry.angularUnitsType.DecimalDegrees);
		}

		// Writes eight lines in this order: angle unit; exponent; measure citing the angle unit;
		// conversion citing measure and exponent; solid angle; length unit; uncertainty citing the
		// length unit; and context citing uncertainty, conversion, solid angle and length unit.
		string format;
		string angleLine = string.Empty;
		int angleUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908881494), ref angleLine);
		writer.WriteLine(angleLine);
		string exponentLine = string.Empty;
		int exponentId = GeometryExporter.WriteLabel(StringTable.Get(-908881426), ref exponentLine);
		writer.WriteLine(exponentLine);
		string measureLine = string.Empty;
		int measureId = GeometryExporter.WriteLabel(StringTable.Get(-908881872), ref measureLine);
		format = string.Format(StringTable.Get(-908881907), angleUnitId);
		measureLine += format;
		writer.WriteLine(measureLine);
		string conversionLine = string.Empty;
		int conversionId = GeometryExporter.WriteLabel(StringTable.Get(-908881831), ref conversionLine);
		format = string.Format(StringTable.Get(-908881729), measureId, exponentId);
		conversionLine += format;
		writer.WriteLine(conversionLine);
		string solidAngleLine = string.Empty;
		int solidAngleId = GeometryExporter.WriteLabel(StringTable.Get(-908881792), ref solidAngleLine);
		writer.WriteLine(solidAngleLine);
		string lengthLine = string.Empty;
		int lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908881721), ref lengthLine);
		writer.WriteLine(lengthLine);
		string uncertaintyLine = string.Empty;
		int uncertaintyId = GeometryExporter.WriteLabel(StringTable.Get(-908880117), ref uncertaintyLine);
		format = string.Format(StringTable.Get(-908880032), lengthUnitId);
		uncertaintyLine += format;
		writer.WriteLine(uncertaintyLine);
		string contextLine = string.Empty;
		int contextId = GeometryExporter.WriteLabel(StringTable.Get(-908879980), ref contextLine);
		format = string.Format(StringTable.Get(-908879931), new object[]
		{
			uncertaintyId,
			conversionId,
			solidAngleId,
			lengthUnitId
		});
		contextLine += format;
		writer.WriteLine(contextLine);
		return contextId;
	}

	/// <summary>
	/// The context line cites the uncertainty, length unit, solid angle and angle unit ids, in that
	/// order. With Feet and DecimalDegrees it writes eleven lines: solid angle a, angle b, exponent
	/// c, measure d citing b, conversion e citing d and c (angle unit becomes e), base length f,
	/// exponent g, measure h citing f, conversion i citing h and g (length unit becomes i),
	/// uncertainty j citing i, and context k citing j, i, a and e; k is returned.
	/// </summary>
	internal static int WriteUnitHeader(devDept.Geometry.linearUnitsType linearUnits, devDept.Geometry.angularUnitsType angularUnits)
	{
		System.IO.StreamWriter writer = GeometryExporter.GetWriter();
		if (writer == null)
		{
			return 0;
		}

		string format = string.Empty;
		int lengthUnitId = 0;
		string conversionLine = string.Empty;
		string solidAngleLine = string.Empty;
		int solidAngleId = GeometryExporter.WriteLabel(StringTable.Get(-908881792), ref solidAngleLine);
		writer.WriteLine(solidAngleLine);
		string angleLine = string.Empty;
		int angleUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908881494), ref angleLine);
		writer.WriteLine(angleLine);
		// Only DecimalDegrees adds a measure and a conversion on top of the plain angle unit.
		// angleUnitId is then replaced by the conversion id, so the context cites the converted
		// unit; other angular units leave the plain angle unit in place.
		if (angularUnits == devDept.Geometry.angularUnitsType.DecimalDegrees)
		{
			string exponentLine = string.Empty;
			int exponentId = GeometryExporter.WriteLabel(StringTable.Get(-908881426), ref exponentLine);
			writer.WriteLine(exponentLine);
			string measureLine = string.Empty;
			int measureId = GeometryExporter.WriteLabel(StringTable.Get(-908881872), ref measureLine);
			format = string.Format(StringTable.Get(-908881907), angleUnitId);
			measureLine += format;
			writer.WriteLine(measureLine);
			string angleConversionLine = string.Empty;
			angleUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908881831), ref angleConversionLine);
			format = string.Format(StringTable.Get(-908881729), measureId, exponentId);
			angleConversionLine += format;
			writer.WriteLine(angleConversionLine);
		}

		string unitLine = string.Empty;
		switch (linearUnits)
		{
		// Each of the four metric units needs one line, and they differ only in the label string.
		case devDept.Geometry.linearUnitsType.Millimeters:
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908881721), ref unitLine);
			writer.WriteLine(unitLine);
			break;
		case devDept.Geometry.linearUnitsType.Centimeters:
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908880288), ref unitLine);
			writer.WriteLine(unitLine);
			break;
		case devDept.Geometry.linearUnitsType.Meters:
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908880220), ref unitLine);
			writer.WriteLine(unitLine);
			break;
		case devDept.Geometry.linearUnitsType.Kilometers:
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908880142), ref unitLine);
			writer.WriteLine(unitLine);
			break;
		// Inches, Feet and Miles first write a base unit with the same label as Meters, then a
		// measure citing it and a conversion citing measure and exponent. lengthUnitId is
		// reassigned to the conversion id, so uncertainty and context cite the converted unit. The
		// three cases differ in their format strings, and Inches uses a different exponent label
		// from Feet and Miles.
		case devDept.Geometry.linearUnitsType.Inches:
		{
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908880220), ref unitLine);
			writer.WriteLine(unitLine);
			string exponentLine = string.Empty;
			int exponentId = GeometryExporter.WriteLabel(StringTable.Get(-908880587), ref exponentLine);
			writer.WriteLine(exponentLine);
			// conversionLine is shared across cases but is still empty here, because only one case
			// runs per call.
			int measureId = GeometryExporter.WriteLabel(StringTable.Get(-908880513), ref conversionLine);
			format = string.Format(StringTable.Get(-908880545), lengthUnitId);
			conversionLine += format;
			writer.WriteLine(conversionLine);
			string conversionUnitLine = string.Empty;
			int conversionId = GeometryExporter.WriteLabel(StringTable.Get(-908881831), ref conversionUnitLine);
			format = string.Format(StringTable.Get(-908880469), measureId, exponentId);
			conversionUnitLine += format;
			lengthUnitId = conversionId;
			writer.WriteLine(conversionUnitLine);
			break;
		}

		case devDept.Geometry.linearUnitsType.Feet:
		{
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908880220), ref unitLine);
			writer.WriteLine(unitLine);
			string exponentLine = string.Empty;
			int exponentId = GeometryExporter.WriteLabel(StringTable.Get(-908881426), ref exponentLine);
			writer.WriteLine(exponentLine);
			int measureId = GeometryExporter.WriteLabel(StringTable.Get(-908880513), ref conversionLine);
			format = string.Format(StringTable.Get(-908880393), lengthUnitId);
			conversionLine += format;
			writer.WriteLine(conversionLine);
			string conversionUnitLine = string.Empty;
			int conversionId = GeometryExporter.WriteLabel(StringTable.Get(-908881831), ref conversionUnitLine);
			format = string.Format(StringTable.Get(-908880429), measureId, exponentId);
			conversionUnitLine += format;
			lengthUnitId = conversionId;
			writer.WriteLine(conversionUnitLine);
			break;
		}

		case devDept.Geometry.linearUnitsType.Miles:
		{
			lengthUnitId = GeometryExporter.WriteLabel(StringTable.Get(-908880220), ref unitLine);
			writer.WriteLine(unitLine);
			string exponentLine = string.Empty;
			int exponentId = GeometryExporter.WriteLabel(StringTable.Get(-908881426), ref exponentLine);
			writer.WriteLine(exponentLine);
			int measureId = GeometryExporter.WriteLabel(StringTable.Get(-908880513), ref conversionLine);
			format = string.Format(StringTable.Get(-908880865), lengthUnitId);
			conversionLine += format;
			writer.WriteLine(conversionLine);
			string conversionUnitLine = string.Empty;
			int conversionId = GeometryExporter.WriteLabel(StringTable.Get(-908881831), ref conversionUnitLine);
			format = string.Format(StringTable.Get(-908880780), measureId, exponentId);
			conversionUnitLine += format;
			lengthUnitId = conversionId;
			writer.WriteLine(conversionUnitLine);
			break;
		}

		// Any other linearUnitsType throws System.Exception with the enum name at the end of the
		// message; the angle lines already written stay in the output.
		default:
			throw new System.Exception(StringTable.Get(-908880831) + linearUnits.ToString());
		}

		// The uncertainty and context lines use different format and label strings from the
		// one-argument overload.
		string uncertaintyLine = string.Empty;
		int uncertaintyId = GeometryExporter.WriteLabel(StringTable.Get(-908880117), ref uncertaintyLine);
		format = string.Format(StringTable.Get(-908880739), lengthUnitId);
		uncertaintyLine += format;
		writer.WriteLine(uncertaintyLine);
		string contextLine = string.Empty;
		int contextId = GeometryExporter.WriteLabel(StringTable.Get(-908880674), ref contextLine);
		format = string.Format(StringTable.Get(-908858610), new object[]
		{
			uncertaintyId,
			lengthUnitId,
			solidAngleId,
			angleUnitId
		});
		contextLine += format;
		writer.WriteLine(contextLine);
		return contextId;
	}
}
