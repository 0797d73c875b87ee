/*
 * Holds a reference from one element to a target element and to a list of further elements. The
 * references are filled either directly or by parsing the element's text in stages. Reset advances
 * one stage per call: text is parsed into element numbers, the numbers are looked up in the shared
 * dictionary, and afterwards the element is only marked visited. EmitResult writes the listed
 * elements and the target through their own writers, then writes this entity's line citing the
 * returned pointers.
 */
using System.Collections.Generic;

internal sealed class LazyReference : Element2
{
	/// <summary>
	/// Element number of the target: -1 until parsed, and 0 if its text is not an integer.
	/// </summary>
	internal int SourceIndex;
	internal Element2 Target;
	/// <summary>
	/// Numbers parsed from text, with -1 for any item that is not an integer; Targets holds their
	/// looked-up elements in the same order.
	/// </summary>
	internal List<int> TargetIndices;
	internal List<Element2> Targets;

	/// <summary>
	/// Starts with nothing resolved, then calls Reset once, which moves an unparsed element only to
	/// the Parsed stage; another call is needed for the lookup.
	/// </summary>
	internal LazyReference(int n, string layerName, Dictionary<int, Element2> standByEntities, ref int nextFreeN, bool nullSafe)
		: base(n, StringResources.GetString(923169928), layerName, standByEntities, ref nextFreeN, nullSafe)
	{
		this.SourceIndex = -1;
		this.Target = null;
		this.TargetIndices = null;
		this.Targets = null;
		Reset(standByEntities, nullSafe);
	}

	/// <summary>
	/// Builds the reference directly: the target comes from the entry, and the list is copied into
	/// a new list, so later changes to tempNormal do not affect it.
	/// </summary>
	public LazyReference(GeometryEntry ifcFixedReferenceSweptAreaSolid, List<Element2> tempNormal)
	{
		this.Target = ifcFixedReferenceSweptAreaSolid.Target;
		this.Targets = new List<Element2>();
		foreach (Element2 item in tempNormal)
		{
			this.Targets.Add(item);
		}
	}

	/// <summary>
	/// Each call handles only the current stage and then breaks, so going from Unparsed to Resolved
	/// takes at least two calls.
	/// </summary>
	internal override void Reset(Dictionary<int, Element2> standByEntities, bool nullSafe)
	{
		this.Visited = false;
		switch (this.Kind)
		{
			case ParseState2.Unparsed:
				{
					#region Kind=Unparsed
					string entity = this.Text;
					string parameterText = string.Empty;
					// The split leaves the source reference in parameterText; its first character
					// is dropped before it is parsed as a number.
					StepValueHelper.SplitTopLevelComma(ref entity, ref parameterText);
					parameterText = parameterText.Trim();
					parameterText = parameterText.Remove(0, 1);
					int parameterI;
					int.TryParse(parameterText, out parameterI);
					this.SourceIndex = parameterI;
					// The list of further references lies between these two markers; both must be
					// present, with the first before the second, or Substring throws.
					int ini = entity.IndexOf(StringResources.GetString(923163388));
					int fin = entity.IndexOf(StringResources.GetString(923163380));
					this.TargetIndices = new List<int>();
					string parameterNormal = entity.Substring(ini + 1, fin - ini - 1);
					string parameter = string.Empty;
					int normalRefI = -1;
					while (parameterNormal.Length > 0)
					{
						StepValueHelper.SplitTopLevelComma(ref parameterNormal, ref parameter);
						parameter = parameter.Trim();
						parameter = parameter.Remove(0, 1);
						int i;
						if (int.TryParse(parameter, out normalRefI))
							i = normalRefI;
						else
							i = -1;
						this.TargetIndices.Add(i);
					}
					this.Visited = false;
					this.Kind = ParseState2.Parsed;
					break;
					#endregion
				}
			case ParseState2.Parsed:
				{
					#region Kind=Parsed
					// Each lookup result is added even when null, which keeps positions aligned
					// with TargetIndices.
					this.Target = Element2.Find(this.SourceIndex, standByEntities);

					this.Targets = new List<Element2>();
					for (int i = 0; i < this.TargetIndices.Count; i++)
					{
						int normalN = TargetIndices[i];
						Element2 normalStruct = Element2.Find(normalN, standByEntities);
						this.Targets.Add(normalStruct);
						// The stage changes inside the loop, so it becomes Resolved only when the
						// target was found and at least one further index exists; otherwise it
						// stays Parsed and a later Reset retries.
						if (this.Target != null && this.Targets != null)
						{
							this.Visited = true;
							this.Kind = ParseState2.Resolved;
						}
					}
					break;
					#endregion
				}
			case ParseState2.Resolved:
				{
					#region Kind=Resolved
					this.Visited = true;
					break;
					#endregion
				}
			default:
				{
					break;
				}
		}
	}

	/// <summary>
	/// Referenced elements are written before this one, so their pointers exist when this line
	/// cites them. targetPointer stays -1 when the target is null or of no listed type; only the
	/// first matching type is written.
	/// </summary>
	internal int EmitResult(StepExporter saver)
	{
		int targetPointer = -1;
		string line = string.Empty;
		string references = string.Empty;
		txHelperFunction(ref references, saver);

		if (this.Target is SpectralSeries)
			targetPointer = (this.Target as SpectralSeries).WriteEntry(saver);
		else if (this.Target is CurveRecord)
			targetPointer = (this.Target as CurveRecord).WriteRecord(saver);
		else if (this.Target is EntityLoop)
			targetPointer = (this.Target as EntityLoop).WriteEntry(saver);
		else if (this.Target is DimensionRecord)
			targetPointer = (this.Target as DimensionRecord).Report(saver);
		else if (this.Target is FunctionCell)
			targetPointer = (this.Target as FunctionCell).Export(saver, false);
		else if (this.Target is DirectionEntity)
			targetPointer = (this.Target as DirectionEntity).WriteEntry(saver);
		else if (this.Target is GeometryRecord)
			targetPointer = (this.Target as GeometryRecord).WriteRecord(saver);
		else if (this.Target is FaceEntity)
			targetPointer = (this.Target as FaceEntity).WriteEntry(saver);
		else if (this.Target is ArrayCell)
			targetPointer = (this.Target as ArrayCell).WriteDimension(saver);
		else if (this.Target is ReportingLink)
			targetPointer = (this.Target as ReportingLink).WriteCountReport(saver);

		// WriteEntity returns this entity's pointer and takes line by reference; the formatted
		// parameters are appended to it before it is written.
		int entityPointer = saver.WriteEntity(StringResources.GetString(923142398), ref line);
		string parameters = string.Format(StringResources.GetString(923146285), targetPointer, references);
		line += parameters;
		saver.GetWriter().WriteLine(line);
		return entityPointer;
	}

	/// <summary>
	/// Requires Targets to be set, either by the second constructor or by Reset reaching the Parsed
	/// stage. The collected pointers become a reference list appended to completenewString.
	/// </summary>
	private void txHelperFunction(ref string completenewString, StepExporter saver)
	{
		List<int> internalPointer = new List<int>();
		int counter = this.Targets.Count;

		int i = 0;
		for (i = 0; i < counter; i++)
		{

			Element2 ifcobject = this.Targets[i];

			// These checks are not chained, so an element matching several listed types is written
			// once per match and adds a pointer each time; a null entry or an unlisted type adds
			// nothing.
			if (ifcobject is SpectralSeries)
			{
				int curve2dpointer = (ifcobject as SpectralSeries).WriteEntry(saver);
				internalPointer.Add(curve2dpointer);
			}

			if (ifcobject is WeightedGroupRecord)
			{
				int placementpointer = (ifcobject as WeightedGroupRecord).WriteRecord(saver);
				internalPointer.Add(placementpointer);
			}

			if (ifcobject is CurveRecord)
			{
				int curvebounded1specifiedpointer = (ifcobject as CurveRecord).WriteRecord(saver);
				internalPointer.Add(curvebounded1specifiedpointer);
			}

			if (ifcobject is StepParsedEntity)
			{
				int curvebounded2specifiedpointer = (ifcobject as StepParsedEntity).WriteValue(saver);
				internalPointer.Add(curvebounded2specifiedpointer);
			}

			if (ifcobject is SectionReference)
			{
				int boundedcurvepointer = (ifcobject as SectionReference).PrintValue(saver);
				internalPointer.Add(boundedcurvepointer);
			}

			if (ifcobject is PatchData)
			{
				int cartesianpointpointer = (ifcobject as PatchData).WriteSurface(saver);
				internalPointer.Add(cartesianpointpointer);
			}

			if (ifcobject is BeamElement)
			{
				int linepointer = (ifcobject as BeamElement).WriteEntity(saver);
				internalPointer.Add(linepointer);
			}

			if (ifcobject is PointLoad)
			{
				int directionPointer = (ifcobject as PointLoad).EvaluateAndLog(saver);
				internalPointer.Add(directionPointer);
			}

			if (ifcobject is IndexedTermBinding)
			{
				int axis2placement3dPointer = (ifcobject as IndexedTermBinding).ResolveAndReport(saver);
				internalPointer.Add(axis2placement3dPointer);
			}

			if (ifcobject is DimensionRecord)
			{
				int axisplacementPointer = (ifcobject as DimensionRecord).Report(saver);
				internalPointer.Add(axisplacementPointer);
			}

			if (ifcobject is ArrayCell)
			{
				int directrixPointer = (ifcobject as ArrayCell).WriteDimension(saver);
				internalPointer.Add(directrixPointer);
			}

			if (ifcobject is DirectionEntity)
			{
				int profiledef2DPointer = (ifcobject as DirectionEntity).WriteEntry(saver);
				internalPointer.Add(profiledef2DPointer);
			}

			if (ifcobject is GeometryRecord)
			{
				int rectangleprofilepointer = (ifcobject as GeometryRecord).WriteRecord(saver);
				internalPointer.Add(rectangleprofilepointer);
			}

			if (ifcobject is FaceEntity)
			{
				int circlepointer = (ifcobject as FaceEntity).WriteEntry(saver);
				internalPointer.Add(circlepointer);
			}

			if (ifcobject is FunctionCell)
			{
				int circleprofilepointer = (ifcobject as FunctionCell).Export(saver, false);
				internalPointer.Add(circleprofilepointer);
			}

			if (ifcobject is PercentCell)
			{
				int parameterizedprofileDef2dpointer = (ifcobject as PercentCell).WriteStep(saver);
				internalPointer.Add(parameterizedprofileDef2dpointer);
			}

			if (ifcobject is ParsedCurveElement)
			{
				int idpointer = (ifcobject as ParsedCurveElement).WriteDescription(saver);
				internalPointer.Add(idpointer);
			}

			if (ifcobject is ReportingLink)
			{
				int profile2dpointer = (ifcobject as ReportingLink).WriteCountReport(saver);
				internalPointer.Add(profile2dpointer);
			}
		}
		string normalstring = string.Empty;
		StepValueHelper.AppendEntityReferences(internalPointer, ref normalstring);
		completenewString += normalstring;
	}
}
