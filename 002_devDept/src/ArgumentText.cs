/*
 * Builds and takes apart comma-separated, parenthesized argument text. The Append methods write
 * lists of numbers in forms such as (1,2.5) or ('3','7'). The Split, Take and Read methods take
 * source by ref, cut one field, prefix or token off its front, and leave the rest in source for
 * the next call. MapTypeName renames a type through a fixed table of names and records in a
 * per-thread flag whether it did. Callers read that flag with GetThreadFlag and drop it with
 * ClearThreadFlag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

internal static class ArgumentText
{
	private static Dictionary<int, bool> threadFlags = new Dictionary<int, bool>();

	/// <summary>
	/// Filled once during type initialization; BuildTypeNameMap assigns this field itself and
	/// returns that same table, so both assignments refer to one Hashtable.
	/// </summary>
	private static Hashtable typeNameMap = BuildTypeNameMap();

	/// <summary>
	/// Appends the values inside parentheses, separated by commas without spaces: [1.5, 2] gives
	/// "(1.5,2)" and an empty list gives "()". The invariant culture keeps '.' as the decimal
	/// point, so a comma can only be a separator. The custom format prints up to 18 decimals with
	/// no exponent and no trailing zeros.
	/// </summary>
	internal static void AppendDoubles(List<double> values, ref string text)
	{
		text += "(";
		for (int i = 0; i < values.Count; i++)
		{
			string part = string.Empty;
			if (values.Count == 1 || i == values.Count - 1)
			{
				part = values[i].ToString("0.##################", CultureInfo.InvariantCulture.NumberFormat);
			}
			else
			{
				part = string.Format("{0},", values[i].ToString("0.##################", CultureInfo.InvariantCulture.NumberFormat));
			}
			text += part;
		}
		text += ")";
	}

	/// <summary>
	/// Same layout as AppendDoubles for integers: [4, -1] appends "(4,-1)".
	/// </summary>
	internal static void AppendInts(List<int> values, ref string text)
	{
		text += "(";
		for (int i = 0; i < values.Count; i++)
		{
			string part = string.Empty;
			if (values.Count == 1 || i == values.Count - 1)
			{
				part = values[i].ToString();
			}
			else
			{
				part = string.Format("{0},", values[i]);
			}
			text += part;
		}
		text += ")";
	}

	/// <summary>
	/// Like AppendInts, but wraps each value in single quotes: [3, 7] appends "('3','7')".
	/// </summary>
	internal static void AppendIntSequence(IList<int> values, ref string text)
	{
		text += "(";
		for (int i = 0; i < values.Count; i++)
		{
			string part = string.Empty;
			if (values.Count == 1 || i == values.Count - 1)
			{
				part = string.Format("'{0}'", values[i]);
			}
			else
			{
				part = string.Format("'{0}',", values[i]);
			}
			text += part;
		}
		text += ")";
	}

	internal static void AppendNestedLists(List<List<int>> values, ref string text)
	{
		StringBuilder stringBuilder = new StringBuilder("(");
		for (int i = 0; i < values.Count; i++)
		{
			for (int j = 0; j < values[i].Count; j++)
			{
				string part = string.Empty;
				part = ((j != 0) ? ((j != values[i].Count - 1) ? string.Format("'{0}',", values[i][j]) : string.Format("'{0}'", values[i][j])) : string.Format("(['{0}',", values[i][j]));
				stringBuilder.Append(part);
				if (j == values[i].Count - 1 && i != values.Count - 1)
				{
					stringBuilder.Append(',');
				}
			}
		}
		stringBuilder.Append(')');
		text = stringBuilder.ToString();
	}

	internal static void AppendPrefixedInts(List<int> values, ref string text)
	{
		text = "(";
		for (int i = 0; i < values.Count; i++)
		{
			string part = string.Empty;
			if (values.Count == 1 || i == values.Count - 1)
			{
				part = "(" + Convert.ToString(values[i]);
			}
			else
			{
				part = "(" + Convert.ToString(values[i]) + ",";
			}
			text += part;
		}
		text += ")";
	}

	/// <summary>
	/// Cuts the first comma-separated field off source into field and treats commas between single
	/// quotes as data: "'a,b',c" gives field "'a,b'" and source "c". If no splitting comma is
	/// found, the whole remainder becomes the field and source becomes empty. An empty source
	/// leaves both unchanged.
	/// </summary>
	internal static void SplitFirstField(ref string source, ref string field)
	{
		int start = 0;
		bool inQuotes = false;
		for (int i = 0; i < source.Length; i++)
		{
			// Each apostrophe flips the quoted state, so a doubled apostrophe inside a value flips
			// it twice and leaves the state as it was.
			if (source[i] == '\'')
			{
				inQuotes = !inQuotes;
			}
			// The last character is handled before the comma test, so it always stays in field.
			if (i == source.Length - 1)
			{
				field = source.Substring(start);
				source = string.Empty;
				break;
			}
			if (source[i] != ',' || inQuotes)
			{
				continue;
			}
			// start is always 0, so i is both the split position and the field length.
			field = source.Substring(start, i);
			source = source.Substring(i + 1, source.Length - 1 - i);
			break;
		}
	}

	/// <summary>
	/// Splits source at its first apostrophe and drops that apostrophe: "ab'cd" gives prefix "ab"
	/// and source "cd". With no apostrophe, all of source goes to prefix and source becomes empty.
	/// </summary>
	internal static void TakeQuotedPrefix(ref string source, ref string prefix)
	{
		int index = source.IndexOf('\'');
		if (index > -1)
		{
			prefix = source.Substring(0, index);
			source = source.Remove(0, index + 1);
		}
		else
		{
			prefix = source;
			source = string.Empty;
		}
	}

	/// <summary>
	/// Appends one value from the front of source to token, so callers pass an empty token; a null
	/// or empty source changes nothing. The first character is skipped whatever it is, spaces
	/// directly after an apostrophe are skipped, and an apostrophe followed by a comma ends the
	/// value. Example: "'abc', 5" gives token "abc" and leaves ", 5" in source.
	/// </summary>
	internal static void ReadToken(ref string source, ref string token)
	{
		if (source != null && source.Length > 0)
		{
			source = source.Trim();
			int consumed;
			int position;
			char previous = '\0';
			consumed = 0;
			string text = source;
			for (position = 0; position < text.Length; position++)
			{
				char c = text[position];
				// consumed counts every character later removed from source, including the skipped
				// first one and skipped spaces, but not the comma that ends the value.
				if (consumed == 0)
				{
					consumed++;
					continue;
				}
				if (previous == '\'' && c == ' ')
				{
					consumed++;
					continue;
				}
				if (previous == '\'' && c == ',')
				{
					// Drops the closing apostrophe that the previous step appended.
					token = token.Remove(token.Length - 1);
					break;
				}
				token = string.Concat(token, c.ToString());
				previous = c;
				consumed++;
			}
			// A token of just two apostrophes means an empty value. In any other token each space
			// becomes two apostrophes, and a single Replace pass already removes every space.
			if (token.Trim() == "''")
			{
				token = string.Empty;
			}
			else
			{
				while (token.Contains(" "))
				{
					token = token.Replace(" ", "''");
				}
			}
			// Because the ending comma was not counted, it stays at the front of source for
			// ReadNamedToken to strip.
			source = source.Remove(0, consumed);
			source = source.TrimStart();
			token = token.Trim();
		}
	}

	/// <summary>
	/// Reads one value and removes the comma after it. A leading '$' yields an empty token and is
	/// dropped; otherwise ReadToken does the reading. Source must be non-empty and still hold a
	/// comma. Example: ", 5" left by ReadToken becomes " 5".
	/// </summary>
	internal static void ReadNamedToken(ref string source, ref string token)
	{
		if (source[0] == '$')
		{
			token = string.Empty;
			source = source.Remove(0, 1);
		}
		else
		{
			ReadToken(ref source, ref token);
		}
		source = source.Trim();
		int index = source.IndexOf(",");
		source = source.Remove(index, 1);
	}

	/// <summary>
	/// Returns what lies between the first '(' and the last ')': "F(a,(b))" gives "a,(b)". Without
	/// a '(' the text is kept from its start; a ')' must be present.
	/// </summary>
	internal static string ExtractParenthesized(string text)
	{
		int index = text.IndexOf('(');
		text = text.Remove(0, index + 1);
		int count = text.LastIndexOf(')');
		text = text.Remove(count);
		return text;
	}

	/// <summary>
	/// Same split as TakeQuotedPrefix, but at the first '(': "F(x)" gives prefix "F" and source
	/// "x)".
	/// </summary>
	internal static void SplitAtOpenParen(ref string source, ref string prefix)
	{
		int index = source.IndexOf('(');
		if (index > -1)
		{
			prefix = source.Substring(0, index);
			source = source.Remove(0, index + 1);
		}
		else
		{
			prefix = source;
			source = string.Empty;
		}
	}

	/// <summary>
	/// Same split at the first ')': "x),y" gives prefix "x" and source ",y".
	/// </summary>
	internal static void SplitAtCloseParen(ref string source, ref string prefix)
	{
		int index = source.IndexOf(')');
		if (index > -1)
		{
			prefix = source.Substring(0, index);
			source = source.Remove(0, index + 1);
		}
		else
		{
			prefix = source;
			source = string.Empty;
		}
	}

	/// <summary>
	/// Access to the shared Dictionary is locked, so calls made at once from several threads are safe.
	/// </summary>
	internal static void SetThreadFlag(bool value)
	{
		// The key is the caller's own managed thread id, so only the calling thread's entry is
		// ever written.
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		lock (threadFlags)
		{
		if (threadFlags.ContainsKey(managedThreadId))
		{
			threadFlags[managedThreadId] = value;
		}
		else
		{
			threadFlags.Add(managedThreadId, value);
		}
		}
	}

	/// <summary>
	/// Returns false both when the calling thread stored false and when it has no entry, for
	/// example before any rename or after ClearThreadFlag.
	/// </summary>
	internal static bool GetThreadFlag()
	{
		bool value;
		lock (threadFlags)
		{
		if (threadFlags.TryGetValue(Thread.CurrentThread.ManagedThreadId, out value))
		{
			return value;
		}
		}
		return false;
	}

	/// <summary>
	/// Removes the calling thread's entry so the dictionary does not keep one for every thread that
	/// ever mapped a name; later reads on this thread return false.
	/// </summary>
	internal static void ClearThreadFlag()
	{
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		lock (threadFlags)
		{
		if (threadFlags.ContainsKey(managedThreadId))
		{
			threadFlags.Remove(managedThreadId);
		}
		}
	}

	/// <summary>
	/// Keys must stay unique, because Hashtable.Add throws on a duplicate and that would make type
	/// initialization fail on first use. Values may repeat, since several keys map to SimpleValue
	/// or DocumentSelect, and some entries map a name to itself.
	/// </summary>
	private static Hashtable BuildTypeNameMap()
	{
		typeNameMap = new Hashtable();
		typeNameMap.Add("IfcAbsorbedDoseMeasure", "DoseEquivalentMeasure");
		typeNameMap.Add("IfcAccelerationMeasure", "AccelerationMeasure");
		typeNameMap.Add("IfcAmountOfSubstanceMeasure", "AmountOfSubstanceMeasure");
		typeNameMap.Add("IfcAngularVelocityMeasure", "AngularVelocityMeasure");
		typeNameMap.Add("IfcAreaMeasure", "AreaMeasure");
		typeNameMap.Add("IfcBinary", "BinaryMeasure");
		typeNameMap.Add("IfcBoolean", "BooleanMeasure");
		typeNameMap.Add("IfcBoxAlignment", "BoxAlignment");
		typeNameMap.Add("IfcClassification", "DocumentSelect");
		typeNameMap.Add("IfcClassificationReference", "DocumentSelect");
		typeNameMap.Add("IfcComplexNumber", "IfcNumericMeasureSelect");
		typeNameMap.Add("IfcCompoundPlaneAngleMeasure", "CompoundPlaneAngleMeasure");
		typeNameMap.Add("IfcContextDependentMeasure", "ContextDependentMeasure");
		typeNameMap.Add("IfcCountMeasure", "CountMeasure");
		typeNameMap.Add("IfcCurvatureMeasure", "CurvatureMeasure");
		typeNameMap.Add("IfcDate", "DateTimeSelect");
		typeNameMap.Add("IfcDateTime", "DateTimeSelect");
		typeNameMap.Add("IfcDerivedMeasureValue", "ValueSelect");
		typeNameMap.Add("IfcDescriptiveMeasure", "IfcDescriptiveMeasure");
		typeNameMap.Add("IfcDocumentInformationRelationship", "RelationshipResourceAttributeTarget");
		typeNameMap.Add("IfcDocumentReference", "DocumentSelect");
		typeNameMap.Add("IfcDoseEquivalentMeasure", "DoseEquivalentMeasure");
		typeNameMap.Add("IfcDuration", "DateTimeSelect");
		typeNameMap.Add("IfcDynamicViscosityMeasure", "DynamicViscosityMeasure");
		typeNameMap.Add("IfcElectricCapacitanceMeasure", "ElectricCapacitanceMeasure");
		typeNameMap.Add("IfcElectricChargeMeasure", "ElectricChargeMeasure");
		typeNameMap.Add("IfcElectricConductanceMeasure", "IfcElectricConductanceMeasure");
		typeNameMap.Add("IfcElectricCurrentMeasure", "ElectricCurrentMeasure");
		typeNameMap.Add("IfcElectricResistanceMeasure", "ElectricResistanceMeasure");
		typeNameMap.Add("IfcElectricVoltageMeasure", "ElectricVoltageMeasure");
		typeNameMap.Add("IfcEnergyMeasure", "EnergyMeasure");
		typeNameMap.Add("IfcExternalReference", "DocumentSelect");
		typeNameMap.Add("IfcForceMeasure", "ForceMeasure");
		typeNameMap.Add("IfcFrequencyMeasure", "FrequencyMeasure");
		typeNameMap.Add("IfcHeatFluxDensityMeasure", "HeatFluxDensityMeasure");
		typeNameMap.Add("IfcHeatingValueMeasure", "HeatingValueMeasure");
		typeNameMap.Add("IfcIdentifier", "SimpleValue");
		typeNameMap.Add("IfcIlluminanceMeasure", "IlluminanceMeasure");
		typeNameMap.Add("IfcInductanceMeasure", "InductanceMeasure");
		typeNameMap.Add("IfcInteger", "IntegerCountRateMeasure");
		typeNameMap.Add("IfcIntegerCountRateMeasure", "IntegerCountRateMeasure");
		typeNameMap.Add("IfcIonConcentrationMeasure", "IonConcentrationMeasure");
		typeNameMap.Add("IfcIsothermalMoistureCapacityMeasure", "IsothermalMoistureCapacityMeasure");
		typeNameMap.Add("IfcKinematicViscosityMeasure", "KinematicViscosityMeasure");
		typeNameMap.Add("IfcLabel", "SimpleValue");
		typeNameMap.Add("IfcLanguageId", "SimpleValue");
		typeNameMap.Add("IfcLengthMeasure", "LengthMeasure");
		typeNameMap.Add("IfcLibraryInformation", "LibraryInformationOrReference");
		typeNameMap.Add("IfcLibraryReference", "LibraryInformationOrReference");
		typeNameMap.Add("IfcLightDistributionDataSourceSelect", "DocumentSelect");
		typeNameMap.Add("IfcLinearForceMeasure", "LinearForceMeasure");
		typeNameMap.Add("IfcLinearMomentMeasure", "LinearMomentMeasure");
		typeNameMap.Add("IfcLinearStiffnessMeasure", "LinearStiffnessMeasure");
		typeNameMap.Add("IfcLinearVelocityMeasure", "LinearVelocityMeasure");
		typeNameMap.Add("IfcLogical", "IfcLogical");
		typeNameMap.Add("IfcLuminousFluxMeasure", "LuminousFluxMeasure");
		typeNameMap.Add("IfcLuminousIntensityDistributionMeasure", "LuminousIntensityDistributionMeasure");
		typeNameMap.Add("IfcLuminousIntensityMeasure", "LuminousIntensityMeasure");
		typeNameMap.Add("IfcMagneticFluxDensityMeasure", "MagneticFluxDensityMeasure");
		typeNameMap.Add("IfcMagneticFluxMeasure", "MagneticFluxMeasure");
		typeNameMap.Add("IfcMassDensityMeasure", "MassDensityMeasure");
		typeNameMap.Add("IfcMassFlowRateMeasure", "MassFlowRateMeasure");
		typeNameMap.Add("IfcMassMeasure", "MassMeasure");
		typeNameMap.Add("IfcMassPerLengthMeasure", "MassPerLengthMeasure");
		typeNameMap.Add("IfcModulusOfElasticityMeasure", "ModulusOfElasticityMeasure");
		typeNameMap.Add("IfcModulusOfLinearSubgradeReactionMeasure", "ModulusOfLinearSubgradeReactionMeasure");
		typeNameMap.Add("IfcModulusOfRotationalSubgradeReactionMeasure", "ModulusOfRotationalSubgradeReactionMeasure");
		typeNameMap.Add("IfcModulusOfSubgradeReactionMeasure", "ModulusOfSubgradeReactionMeasure");
		typeNameMap.Add("IfcMoistureDiffusivityMeasure", "MoistureDiffusivityMeasure");
		typeNameMap.Add("IfcMolecularWeightMeasure", "IfcMolecularWeightMeasure");
		typeNameMap.Add("IfcMomentOfInertiaMeasure", "IfcMomentOfInertiaMeasure");
		typeNameMap.Add("IfcMonetaryMeasure", "MonetaryMeasure");
		typeNameMap.Add("IfcMonetaryValue", "IfcMonetaryValue");
		typeNameMap.Add("IfcMonthInYearNumber", "MonthInYearNumber");
		typeNameMap.Add("IfcNonNegativeLengthMeasure", "NonNegativeLengthMeasure");
		typeNameMap.Add("IfcNormalisedRatioMeasure", "IfcNormalisedRatioMeasure");
		typeNameMap.Add("IfcNumber", "HNumericMeasureSelect");
		typeNameMap.Add("IfcNumericMeasure", "HNumericMeasureSelect");
		typeNameMap.Add("IfcObjectReferenceSelect", "TableOrRRelationship");
		typeNameMap.Add("IfcParameterValue", "NumericMeasure");
		typeNameMap.Add("IfcPHMeasure", "PHMeasure");
		typeNameMap.Add("IfcPlanarForceMeasure", "PlanarForceMeasure");
		typeNameMap.Add("IfcPlaneAngleMeasure", "MaxPlaneAngleMeasure");
		typeNameMap.Add("IfcPositiveInteger", "SpecularHighlightSelect");
		typeNameMap.Add("IfcPositiveLengthMeasure", "PositiveLengthMeasure");
		typeNameMap.Add("IfcPositivePlaneAngleMeasure", "PositivePlaneAngleMeasure");
		typeNameMap.Add("IfcPowerMeasure", "PowerMeasure");
		typeNameMap.Add("IfcPresentableText", "SimpleValue");
		typeNameMap.Add("IfcPressureMeasure", "PressureMeasure");
		typeNameMap.Add("IfcPropertySetDefinitionSet", "PropertySetDefinitionSelect");
		typeNameMap.Add("IfcRadioActivityMeasure", "RadioActivityMeasure");
		typeNameMap.Add("IfcRatioMeasure", "RatioMeasure");
		typeNameMap.Add("IfcReal", "SpecularExponent");
		typeNameMap.Add("IfcRotationalFrequencyMeasure", "RotationalFrequencyMeasure");
		typeNameMap.Add("IfcRotationalMassMeasure", "RotationalMassMeasure");
		typeNameMap.Add("IfcRotationalStiffnessMeasure", "RotationalStiffnessMeasure");
		typeNameMap.Add("IfcSecondInMinuteNumber", "SecondInMinuteNumber");
		typeNameMap.Add("IfcSectionalAreaIntegralMeasure", "SectionalAreaIntegralMeasure");
		typeNameMap.Add("IfcSectionModulusMeasure", "SectionModulusMeasure");
		typeNameMap.Add("IfcShearModulusMeasure", "ShearModulusMeasure");
		typeNameMap.Add("IfcSolidAngleMeasure", "SolidAngleMeasure");
		typeNameMap.Add("IfcSoundPowerLevelMeasure", "SoundPowerLevelMeasure");
		typeNameMap.Add("IfcSoundPowerMeasure", "SoundPowerMeasure");
		typeNameMap.Add("IfcSoundPressureLevelMeasure", "SoundPressureLevelMeasure");
		typeNameMap.Add("IfcSoundPressureMeasure", "SoundPressureMeasure");
		typeNameMap.Add("IfcSpecificHeatCapacityMeasure", "SpecificHeatCapacityMeasure");
		typeNameMap.Add("IfcSpecularRoughness", "SpecularExponent");
		typeNameMap.Add("IfcTemperatureGradientMeasure", "TemperatureGradientMeasure");
		typeNameMap.Add("IfcTemperatureRateOfChangeMeasure", "TemperatureRateOfChangeMeasure");
		typeNameMap.Add("IfcText", "SimpleValue");
		typeNameMap.Add("IfcTextAlignment", "SimpleValue");
		typeNameMap.Add("IfcTextDecoration", "SimpleValue");
		typeNameMap.Add("IfcTextFontName", "SimpleValue");
		typeNameMap.Add("IfcTextFontSelect", "IfcTextFontSelect");
		typeNameMap.Add("IfcTextFontStyle", "IfcTextFontStyle");
		typeNameMap.Add("IfcTextFontVariant", "SimpleValue");
		typeNameMap.Add("IfcTextFontWeight", "SimpleValue");
		typeNameMap.Add("IfcTextTransformation", "SimpleValue");
		typeNameMap.Add("IfcThermalAdmittanceMeasure", "ThermalAdmittanceMeasure");
		typeNameMap.Add("IfcThermalConductivityMeasure", "ThermalConductivityMeasure");
		typeNameMap.Add("IfcThermalExpansionCoefficientMeasure", "ThermalExpansionCoefficientMeasure");
		typeNameMap.Add("IfcThermalResistanceMeasure", "ThermalResistanceMeasure");
		typeNameMap.Add("IfcThermalTransmittanceMeasure", "ThermalTransmittanceMeasure");
		typeNameMap.Add("IfcThermodynamicTemperatureMeasure", "ThermodynamicTemperatureMeasure");
		typeNameMap.Add("IfcTimeMeasure", "TimeMeasure");
		typeNameMap.Add("IfcTorqueMeasure", "TorqueMeasure");
		typeNameMap.Add("IfcTranslationalStiffnessSelect", "TranslationalStiffnessSelect");
		typeNameMap.Add("IfcUnit", "UnitMeasureSelect");
		typeNameMap.Add("IfcVaporPermeabilityMeasure", "VaporPermeabilityMeasure");
		typeNameMap.Add("IfcVolumeMeasure", "VolumeMeasure");
		typeNameMap.Add("IfcWarpingConstantMeasure", "SectionalAreaIntegralMeasure");
		typeNameMap.Add("IfcWarpingMomentMeasure", "WarpingMomentMeasure");
		typeNameMap.Add("IfcWorkTimeSelect", "DateTimeSelect");
		return typeNameMap;
	}

	/// <summary>
	/// Matching is case-sensitive. A name that is already one of the values is left alone and the
	/// flag is set to false. A key that is not also a value is replaced and the flag is set to
	/// true. Any other name is left unchanged and the flag keeps its earlier value. Example:
	/// "IfcLabel" becomes "SimpleValue" with true, "SimpleValue" stays with false, and
	/// "IfcLogical", which maps to itself, stays with false.
	/// </summary>
	public static void MapTypeName(ref string typeName)
	{
		if (!typeNameMap.ContainsValue(typeName))
		{
			if (typeNameMap.ContainsKey(typeName))
			{
				typeName = typeNameMap[typeName].ToString();
				SetThreadFlag(true);
			}
		}
		else
		{
			SetThreadFlag(false);
		}
	}
}
