using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class GroupWidget : EntityBase
{
	public int[] Indices;
	private EntityBase[] items;

	public GroupWidget(EntityBase[] a, bool b, string c, System.Drawing.Color d, bool e) : base(@"OBJREF", b, c, d)
	{
		items = a;
		TypeId = 102;
		Signature = "―09A 䓉焜沞焞塈";
	}

	public GroupWidget(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g)
	{
	}

	public int[] GetIndices()
	{
		return Indices;
	}

	public override void Deserialize(string a, List<EntityBase> b)
	{
		string[] fields = a.TrimEnd(new char[] {';'}).Split(new char[] {','});
		int count = StringUtility.ParseCount(fields[1]);
		Indices = new int[count];
		for (int i = 0; i < count; i++)
		{
			Indices[i] = StringUtility.ParseCount(fields[2 + i]);
			AddReference(Indices[i], b);
		}
	}

	public override void WriteTo(Dictionary<string, int> a)
	{
		base.WriteTo(a);
		// An empty index array ends the record right after its count.
		if (Indices.Length == 0)
		{
			Write(items.Length, ';');
			return;
		}
		Write(items.Length, ',');
		// This writes items.Length as the count but iterates over Indices. The two match only
		// after Prepare has sized Indices from items.
		for (int i = 0; i < Indices.Length - 1; i++)
		{
			Write(Indices[i], ',');
		}
		Write(Indices[Indices.Length - 1], ';');
	}

	public override void Prepare(ref int a, string b)
	{
		base.Prepare(ref a, b);
		// Each child is prepared and then receives the next id. That id is recorded before
		// AssignId advances the counter, so Indices holds the ids the children are written under.
		Indices = new int[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			EntityBase item = items[i];
			item.Prepare(ref a, b);
			Indices[i] = a;
			item.AssignId(ref a);
			item.SetSuffix(";");
			Records.Add(item);
		}
	}
}
