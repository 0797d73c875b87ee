using System.Collections.Generic;

/// <summary>
/// STEP record of a basis record and a list of member records: 021's ChildReference
/// (021_devDept/src/ChildReference.cs) on this part's Element2, Basis and Members there target
/// and children. Built from an entry when exporting.
/// </summary>
internal sealed class WrappedEntry : Element2
{
	internal Element2 Basis;
	internal List<Element2> Members;

	public WrappedEntry(GeometryEntry basis, List<Element2> members)
	{
		Basis = basis.Target;
		Members = new List<Element2>();
		foreach (Element2 m in members)
			Members.Add(m);
	}

	/// <summary>
	/// Writes the basis record first, then the member records, and then this record that refers to
	/// their ids. The returned number comes from WriteEntity.
	/// </summary>
	internal int WriteEntry(StepExporter exporter)
	{
		string s = string.Empty;
		string compositedir = string.Empty;
		BuildMemberList(ref compositedir, exporter);

		// A basis of a type GeometryEntry does not write leaves id at 0.
		int id = new GeometryEntry(Basis).WriteTarget(exporter);

		int j = exporter.WriteEntity("SURFACE_CURVE", ref s);
		string str = string.Format("('NONE',#{0},{1},.PCURVE_S1.);", id, compositedir);
		s += str;
		exporter.GetWriter().WriteLine(s);
		return j;
	}

	private void BuildMemberList(ref string a, StepExporter exporter)
	{
		List<int> b = new List<int>();
		foreach (Element2 z in Members)
		{
			b.Add(new GeometryEntry(z).WriteTarget(exporter));
		}
		string composite = string.Empty;
		// Appends the collected ids as a prefixed list to the caller's string.
		StepValueHelper.AppendEntityReferences(b, ref composite);
		a = a + composite;
	}
}
