using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class FlagTable : EntityBase
{
	public int[] Values;
	public bool[] Flags;

	public FlagTable(int[] a, bool[] b, string c) : base(@"OBJREF", false, c, System.Drawing.Color.Black)
	{
		Values = a;
		Flags = b;
		TypeId = 514;
		Signature = "―09A 䓉焜沞焞塘";
	}

	public FlagTable(int a, int b, int c, int d, bool e, bool f, int g) : base(a, b, c, d, e, f, g)
	{
	}

	public override void WriteTo(Dictionary<string, int> a)
	{
		base.WriteTo(a);
		int count = Values.Length;
		Write(count, ',');
		// The output is written as count,v0,f0,...,vn,fn; and the last pair ends with ';' instead
		// of ','. An empty Values array would index -1 and throw.
		for (int i = 0; i < count - 1; i++)
		{
			Write(Values[i], ',');
			Write(Flags[i], ',');
		}
		Write(Values[count - 1], ',');
		Write(Flags[count - 1], ';');
	}

	public override void Deserialize(string a, List<EntityBase> b)
	{
		string[] fields = EntityBase.SplitFields(a);
		int count = StringUtility.ParseCount(fields[1]);
		Values = new int[count];
		Flags = new bool[count];
		for (int i = 0; i < count; i++)
		{
			// Fields alternate value and flag after the count at index 1. For example, pair 2 sits
			// at fields 6 and 7.
			Values[i] = StringUtility.ParseCount(fields[2 + i * 2]);
			// Only an exact value of 1 is read as true.
			Flags[i] = StringUtility.ParseCount(fields[3 + i * 2]) == 1;
		}
	}
}
