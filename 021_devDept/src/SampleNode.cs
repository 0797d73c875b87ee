using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class SampleNode : Element2
{
	private List<int> entryIds;
	private int linkId;
	internal Element2 Link;
	private bool isPlane;
	internal List<DimensionEntity> Entries;
	internal double[] weights;
	internal bool HasValues;
	internal string Label = string.Empty;

	internal SampleNode(int a, string b, string c, Hashtable d) : base(a, b, c, d)
	{
		entryIds = null;
		Entries = null;
		Link = null;
		linkId = -1;
		isPlane = false;
		weights = new double[] {-1, -1, -1};
		ResolveState();
	}

	public bool CheckResolved()
	{
		return isPlane;
	}

	internal override void ResolveState()
	{
		IsResolved = false;
		string a, b;
		int c, d, e, f, g;
		switch (State)
		{
			case ParseState.Pending:
				a = Definition;
				b = string.Empty;
				c = -1;
				ValueTextHelper.SplitTopLevelComma(ref a, ref b);
				b = b.Trim();
				// The first comma-separated field is the link reference. The entry list follows
				// it, and then ",Plane" or another type token.
				b = b.Remove(0, 1);
				if (int.TryParse(b, out c))
				{
					linkId = c;
				}
				else
				{
					linkId = -1;
				}
				e = a.IndexOf("(");
				f = a.IndexOf(");");
				entryIds = new List<int>();
				string list = a.Substring(e + 1, f - e - 1);
				while (list.Length > 0)
				{
					ValueTextHelper.SplitTopLevelComma(ref list, ref b);
					b = b.Trim();
					b = b.Remove(0, 1);
					if (int.TryParse(b, out c))
					{
						g = c;
					}
					else
					{
						g = -1;
					}
					entryIds.Add(g);
				}
				a = a.Remove(0, f + 1);
				// This drops the ',' that separates the list from the type token.
				a = a.Remove(0, 1);
				a = a.Trim();
				if (a == "Plane")
				{
					isPlane = true;
				}
				else
				{
					isPlane = false;
				}
				IsResolved = false;
				State = ParseState.Parsed;
				break;
			case ParseState.Parsed:
				Entries = new List<DimensionEntity>();
				for (d = 0; d < entryIds.Count; d++)
				{
					c = entryIds[d];
					DimensionEntity entry = FindEntity(c, EntityTable) as DimensionEntity;
					Entries.Add(entry);
				}
				Link = FindEntity(linkId, EntityTable);
				// Entries that are not found or have the wrong type stay as null in Entries and do
				// not block resolution.
				if (entryIds.Count > 0 && Link != null)
				{
					IsResolved = true;
					State = ParseState.Resolved;
				}
				break;
			case ParseState.Resolved:
				IsResolved = true;
				break;
		}
	}

	internal void SetValues(double[] a, string b)
	{
		HasValues = true;
		// The source array needs at least 3 elements. Values are copied into the existing weights
		// array rather than by keeping a reference to it.
		weights[0] = a[0];
		weights[1] = a[1];
		weights[2] = a[2];
		Label = b;
	}

	public void GetValues(ref double[] a, ref string b)
	{
		// The caller supplies an array of at least 3 elements, and it is filled in place.
		a[0] = weights[0];
		a[1] = weights[1];
		a[2] = weights[2];
		b = Label;
	}
}
