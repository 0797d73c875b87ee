/*
 * Parses a SURFACE_CURVE record that names one target element and a list of child elements, links
 * those ids to elements, and writes the record back out. ResolveState is called repeatedly and
 * moves through lpr: Initial parses lpv into childId and childIndices, Linking resolves them
 * through lqf with lpx, and Complete only sets lpw. lpw turns true only once the target has
 * resolved. LogAndReturnId first writes every child, then the target, and only then the
 * SURFACE_CURVE line that refers to their returned ids.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ChildReference : Element2
{
	internal int childId;
	internal Element2 target;
	internal List<int> childIndices;
	internal List<Element2> children;

	internal ChildReference(int id, string name, Hashtable parameters)
		: base(id, "SURFACE_CURVE", name, parameters)
	{
		childId = -1;
		target = null;
		childIndices = null;
		children = null;

		ResolveState();
	}

	/// <summary>
	/// Builds a ready-linked instance from an entity's Geometry and a loop list; the loops are
	/// copied into a new list, and childIndices is not set, so this instance holds only what
	/// LogAndReturnId reads.
	/// </summary>
	public ChildReference(Entity2 a, List<Element2> loops)
	{
		target = a.Geometry;
		children = new List<Element2>();

		foreach (Element2 c in loops)
			children.Add(c);
	}

	internal override void ResolveState()
	{
		lpw = false;

		switch (lpr)
		{
			case ParseState.Initial:
				{
					string s = lpv;
					string des = string.Empty;

					// Get the component reference
					ValueTextHelper.SplitTopLevelComma(ref s, ref des);
					// After the split, des holds the target reference; its first character is
					// dropped before parsing, and Remove throws if des is empty after trimming.
					des = des.Trim();
					des = des.Remove(0, 1);
					// On a parse failure TryParse leaves childId at 0.
					int.TryParse(des, out childId);

					//now we can initialize index list

					int open = s.IndexOf("(");
					int close = s.IndexOf(")");

					childIndices = new List<int>();

					// Only the text between the first "(" and the first ")" is read, so "(#3,#7)"
					// yields "#3,#7".
					string str = s.Substring(open + 1, close - open - 1);

					string tmp_match = string.Empty;
					int tmp_ref;

					// Each pass takes one item off the front of str, so the loop ends only when
					// the splitter has consumed the whole list.
					while (str.Length > 0)
					{
						ValueTextHelper.SplitTopLevelComma(ref str, ref tmp_match);

						tmp_match = tmp_match.Trim();
						tmp_match = tmp_match.Remove(0, 1);

						// An index that does not parse is stored as -1, so childIndices keeps one
						// entry per listed item in order.
						if (!int.TryParse(tmp_match, out tmp_ref))
						{
							tmp_ref = -1;
						}

						childIndices.Add(tmp_ref);
					}

					lpw = false;

					//next we will try to find objects that were specified in the id list
					lpr = ParseState.Linking;
				}
				break;
			case ParseState.Linking:
				{
					// Linking may run several times until it succeeds; children is rebuilt from
					// scratch on each pass.
					target = lqf(childId, lpx);

					children = new List<Element2>();
					for (int i = 0; i < childIndices.Count; i++)
					{
						int index = childIndices[i];
						Element2 c = lqf(index, lpx);
						children.Add(c);
					}

					// children is never null at this point, so completion depends only on target;
					// null entries inside children do not block it.
					if (target != null && children != null)
					{
						lpw = true;
						lpr = ParseState.Complete;
					}
				}
				break;
			case ParseState.Complete:
				lpw = true;
				break;
		}
	}

	/// <summary>
	/// Writes the child records, then the target record, then this record, and returns the record
	/// number from BeginRecord; the id stays -1 if target matches none of the types below.
	/// </summary>
	internal int LogAndReturnId()
	{
		int id = -1;

		string s = string.Empty;
		string compositedir = string.Empty;
		BuildChildList(ref compositedir);

		// This is an else-if chain, so the target writes at most one record, unlike the separate
		// checks in BuildChildList.
		if (target is RunSegmentParser) { id = (target as RunSegmentParser).PrintReport(); }
		else if (target is ImportedCurve) { id = (target as ImportedCurve).Save(); }
		else if (target is GroupLoader) { id = (target as GroupLoader).Print(); }
		else if (target is ParsedSolidItem) { id = (target as ParsedSolidItem).PrintSummary(); }
		else if (target is PairedVectorTask) { id = (target as PairedVectorTask).Execute(false); }
		else if (target is Arc2) { id = (target as Arc2).lnd(); }
		else if (target is Cylinder) { id = (target as Cylinder).gyg(); }
		else if (target is PlaneEntity) { id = (target as PlaneEntity).WriteSummary(); }
		else if (target is ParsedDimension) { id = (target as ParsedDimension).Write(); }
		else if (target is ParsedReference) { id = (target as ParsedReference).LogIndexResolution(); }

		int j = ModelExporter.BeginRecord("SURFACE_CURVE", ref s);
		// The child id text from BuildChildList is inserted verbatim between the target id and the
		// .PCURVE_S1. flag.
		string str = string.Format("('NONE',#{0},{1},.PCURVE_S1.);", id, compositedir);
		s += str;
		ModelExporter.GetOutput().WriteLine(s);
		return j;
	}

	/// <summary>
	/// Each check below is a separate if, not an else-if. An element matching several types writes
	/// several records and adds several ids. The list order follows children.
	/// </summary>
	private void BuildChildList(ref string a)
	{
		List<int> b = new List<int>();
		// children must be non-null here, which holds after the second constructor or a Linking
		// pass.
		int s = children.Count;
		for (int i = 0; i < s; i++)
		{
			Element2 z = children[i];
			if (z is RunSegmentParser)
			{
				int companion = (z as RunSegmentParser).PrintReport();
				b.Add(companion);
			}
			if (z is NurbsSurfaceSection)
			{
				int companion = (z as NurbsSurfaceSection).Write();
				b.Add(companion);
			}
			if (z is ImportedCurve)
			{
				int companion = (z as ImportedCurve).Save();
				b.Add(companion);
			}
			if (z is ReferenceEntry2)
			{
				int companion = (z as ReferenceEntry2).WriteSummary();
				b.Add(companion);
			}
			if (z is BoundaryRecord)
			{
				int companion = (z as BoundaryRecord).kfe();
				b.Add(companion);
			}
			if (z is ShapeRecord)
			{
				int companion = (z as ShapeRecord).WriteRecord();
				b.Add(companion);
			}
			if (z is CoordinateRecord2)
			{
				int companion = (z as CoordinateRecord2).Report();
				b.Add(companion);
			}
			if (z is TracedValue)
			{
				int companion = (z as TracedValue).ReportValue();
				b.Add(companion);
			}
			if (z is ValueTracker)
			{
				int companion = (z as ValueTracker).Read();
				b.Add(companion);
			}
			if (z is ParsedSolidItem)
			{
				int companion = (z as ParsedSolidItem).PrintSummary();
				b.Add(companion);
			}
			if (z is ParsedDimension)
			{
				int companion = (z as ParsedDimension).Write();
				b.Add(companion);
			}
			if (z is Arc2)
			{
				int companion = (z as Arc2).lnd();
				b.Add(companion);
			}
			if (z is Cylinder)
			{
				int companion = (z as Cylinder).gyg();
				b.Add(companion);
			}
			if (z is PlaneEntity)
			{
				int companion = (z as PlaneEntity).WriteSummary();
				b.Add(companion);
			}
			if (z is PairedVectorTask)
			{
				int companion = (z as PairedVectorTask).Execute(false);
				b.Add(companion);
			}
			if (z is ScaledFrame)
			{
				int companion = (z as ScaledFrame).WriteSummary();
				b.Add(companion);
			}
			if (z is ValueRecord)
			{
				int companion = (z as ValueRecord).WriteRecord();
				b.Add(companion);
			}
			if (z is ParsedReference)
			{
				int companion = (z as ParsedReference).LogIndexResolution();
				b.Add(companion);
			}
		}
		string compsite = string.Empty;
		// The ids are formatted by AppendPrefixedIntList and appended to whatever a already holds.
		ValueTextHelper.AppendPrefixedIntList(b, ref compsite);
		a = a + compsite;

	}

}
