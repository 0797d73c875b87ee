/*
 * Models a node that refers to one operand node and a list of child nodes. It is either parsed
 * from its text record or built directly from a ConstraintContext and a node list. Resolve
 * advances Kind one state per call: Unparsed reads indices from Body, Parsed looks them up in
 * Registry, and Resolved only marks the node active, so Resolve must be called again until Kind is
 * Resolved. PrintValue then gets an int from the operand and from each child by type and writes
 * one line through GeometryExporter.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal sealed class CallExpression : CachedNode
{
	/// <summary>
	/// Registry id of the operand; if the first field fails to parse it becomes 0, because TryParse
	/// sets its out value to 0.
	/// </summary>
	internal int Index = -1;
	internal CachedNode Operand = null;
	/// <summary>
	/// Registry ids of the children in text order, with -1 for any field that does not parse; it
	/// stays null for nodes built by the second constructor.
	/// </summary>
	internal List<int> ChildIndices = null;
	internal List<CachedNode> Children = null;

	internal CallExpression(int num, String txt, System.Collections.Hashtable objs) : base(num, StringTable.plg(-908883104), txt, objs)
	{
		Resolve();
	}

	/// <summary>
	/// Builds an already linked node without text; ChildIndices stays null, so AppendChildValues
	/// reads Children directly.
	/// </summary>
	internal CallExpression(ConstraintContext other, List<CachedNode> list)
	{
		Operand = other.piy;
		Children = new List<CachedNode>();
		foreach (CachedNode prop in list)
		{
			Children.Add(prop);
		}
	}

	internal override void Resolve()
	{
		IsActive = false;
		switch(Kind)
		{
			case ParseState2.Unparsed:
				{
					String value = Body, ending = String.Empty;

					// SplitFirstField leaves the first field in ending; after trimming, its first
					// character is dropped and the rest is parsed, so a trimmed field of x12 gives
					// 12.
					ArgumentText.SplitFirstField(ref value, ref ending);
					ending = ending.Trim();
					ending = ending.Remove(0, 1);
					int i;
					Int32.TryParse(ending, out i);
					Index = i;

					int opn = value.IndexOf(StringTable.plg(-908939393));
					int cpn = value.IndexOf(StringTable.plg(-908939401));

					ChildIndices = new List<int>();
					// Only the text between the two table delimiters is split into child fields,
					// and each loop pass removes one field from subList until it is empty.
					String subList = value.Substring(opn + 1, (cpn - opn - 1));
					ending = String.Empty;
					int red = -1;
					while (subList.Length > 0)
					{
						ArgumentText.SplitFirstField(ref subList, ref ending);
						ending = ending.Trim();
						ending = ending.Remove(0, 1);
						int red_ = Int32.TryParse(ending, out red) ? red : -1;
						ChildIndices.Add(red_);
					}

					IsActive = false;
					Kind = ParseState2.Parsed;
				}
				break;

			case ParseState2.Parsed:
				{
					// Lookups run even when they fail, so Children can hold nulls; the node stays
					// Parsed and inactive unless the operand is found and there is at least one
					// child index, and the next Resolve retries the lookups.
					Operand = FindById(Index, Registry);
					Children = new List<CachedNode>();
					for (int i = 0; i < ChildIndices.Count; i++)
					{
						int red = ChildIndices[i];
						CachedNode prop = FindById(red, Registry);
						Children.Add(prop);
					}
					if (ChildIndices.Count <= 0 || Operand == null) break;

					IsActive = true;
					Kind = ParseState2.Resolved;
				}
				break;

			case ParseState2.Resolved:
				IsActive = true;
				break;
		}
	}

	internal int PrintValue()
	{
		int step = -1;
		string ip = string.Empty;

		string els = string.Empty;
		AppendChildValues(ref els);

		// The first matching type test supplies the operand's value; a null or unlisted operand
		// leaves step at -1.
		if (Operand is IntegerNode)
			step = ((IntegerNode)Operand).vjk();
		else if (Operand is NurbsCurve2)
			step = ((NurbsCurve2)Operand).WriteSection();
		else if (Operand is BoolNode)
			step = ((BoolNode)Operand).kqb();
		else if (Operand is ByteNode)
			step = ((ByteNode)Operand).pnx();
		else if (Operand is ProfileModel)
			step = ((ProfileModel)Operand).RunSolver(false);
		else if (Operand is ShortNode)
			step = ((ShortNode)Operand).tov();
		else if (Operand is LongNode)
			step = ((LongNode)Operand).fhk();
		else if (Operand is ProfilePlacement)
			step = ((ProfilePlacement)Operand).WriteSummary();
		else if (Operand is DimensionConstraint)
			step = ((DimensionConstraint)Operand).Emit();

		// The method returns the number from WriteLabel, not step; the formatted step and child
		// values are appended after whatever WriteLabel put into ip.
		int stp = GeometryExporter.WriteLabel(StringTable.plg(-908858456), ref ip);
		string dsply = String.Format(StringTable.plg(-908858475), step, els);
		ip += dsply;

		GeometryExporter.GetWriter().WriteLine(ip);

		return stp;
	}

	/// <summary>
	/// When ChildIndices is set, children are looked up again from it rather than taken from Children. Nodes of an
	/// unlisted type or null add nothing, so fewer values than indices can be appended.
	/// </summary>
	void AppendChildValues(ref string rtn)
	{
		List<int> steps = new List<int>();
		int stp = -1;

		// When ChildIndices is null, Children must be set, which holds for nodes made by the
		// second constructor.
		int cnt = ChildIndices != null ? ChildIndices.Count : Children.Count;
		for (int i = 0; i < cnt; i++)
		{
			stp = ChildIndices != null ? ChildIndices[i] : -1;
			CachedNode prop = ChildIndices != null ? FindById(stp, Registry) : Children[i];

			if (prop is IntegerNode)
			{
				int stp_ = ((IntegerNode)prop).vjk();
				steps.Add(stp_);
			}
			else if (prop is CharNode)
			{
				int stp_ = ((CharNode)prop).nra();
				steps.Add(stp_);
			}
			else if (prop is NurbsCurve2)
			{
				int stp_ = ((NurbsCurve2)prop).WriteSection();
				steps.Add(stp_);
			}
			else if (prop is ScaleRecord)
			{
				int stp_ = ((ScaleRecord)prop).WriteReport();
				steps.Add(stp_);
			}
			else if (prop is TransformRecord)
			{
				int stp_ = ((TransformRecord)prop).LogTransformCount();
				steps.Add(stp_);
			}
			else if (prop is QWordNode)
			{
				int stp_ = ((QWordNode)prop).zrh();
				steps.Add(stp_);
			}
			else if (prop is KeyedNode)
			{
				int stp_ = ((KeyedNode)prop).kxe();
				steps.Add(stp_);
			}
			else if (prop is NumberedNode)
			{
				int stp_ = ((NumberedNode)prop).mvl();
				steps.Add(stp_);
			}
			else if (prop is RankedNode)
			{
				int stp_ = ((RankedNode)prop).rom();
				steps.Add(stp_);
			}
			else if (prop is ByteNode)
			{
				int stp_ = ((ByteNode)prop).pnx();
				steps.Add(stp_);
			}
			else if (prop is DimensionConstraint)
			{
				int stp_ = ((DimensionConstraint)prop).Emit();
				steps.Add(stp_);
			}
			else if (prop is ShortNode)
			{
				int stp_ = ((ShortNode)prop).tov();
				steps.Add(stp_);
			}
			else if (prop is LongNode)
			{
				int stp_ = ((LongNode)prop).fhk();
				steps.Add(stp_);
			}
			else if (prop is ProfilePlacement)
			{
				int stp_ = ((ProfilePlacement)prop).WriteSummary();
				steps.Add(stp_);
			}
			else if (prop is ProfileModel)
			{
				int stp_ = ((ProfileModel)prop).RunSolver(false);
				steps.Add(stp_);
			}
			else if (prop is ScriptedAsset)
			{
				int stp_ = ((ScriptedAsset)prop).WriteSummary();
				steps.Add(stp_);
			}
			else if (prop is CountNode)
			{
				int stp_ = ((CountNode)prop).uun();
				steps.Add(stp_);
			}
			else if (prop is ParsedEntry)
			{
				int stp_ = ((ParsedEntry)prop).WriteTrace();
				steps.Add(stp_);
			}
		}
		String piled = String.Empty;
		ArgumentText.AppendPrefixedInts(steps, ref piled);
		rtn = rtn + piled;
	}
}
