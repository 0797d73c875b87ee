/*
 * Parses a signature element's value text into parameter and return reference numbers and resolves
 * them to elements through the shared table. ResolveState steps through states: Unknown parses the
 * text and moves to New; New resolves references and moves to Pending only with at least one
 * parameter and a return node; Pending just marks the element valid. The constructor runs the
 * parsing step, so references resolve on a later call. CollectParameters gathers the face-vertex
 * sections of every parameter's linked entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SignatureNode : Element2
{
	internal Element2 ReturnNode;

	private List<int> parameterRefs;

	private int returnRef;

	private bool isByRef;

	internal List<Element2> Parameters;

	internal SignatureNode(int nref, string type, string label, Hashtable table) : base(nref, type, label, table)
	{
		this.parameterRefs = null;
		this.returnRef = -1;
		this.isByRef = false;
		this.normalMap = new double[]
		{
			-1.0,
			-1.0,
			-1.0
		};
		this.ResolveState();
	}

	public bool GetIsByRef()
	{
		return this.isByRef;
	}

	/// <summary>
	/// Needs Parameters filled by the New step; returns the total count of sections gathered across
	/// all parameters.
	/// </summary>
	internal int CollectParameters(out List<LinkSection> pfaceVertexList)
	{
		pfaceVertexList = new List<LinkSection>();
		for (int i = 0; i < this.Parameters.Count; i++)
		{
			ChamferEntry chamferEntry = (this.Parameters[i] as OptionalLink).link as ChamferEntry;
			List<bool> list = new List<bool>();
			LinkSection[] collection;
			chamferEntry.AsFaceVertex(out collection, ref list);
			LinkSection[] array = collection;
			for (int j = 0; j < array.Length; j++)
			{
				LinkSection item = array[j];
				pfaceVertexList.Add(item);
			}
		}
		return pfaceVertexList.Count;
	}

	internal override void ResolveState()
	{
		this.valid = false;
		string text;
		string s;
		int num;
		int num2;
		int num3;
		int num4;
		switch (this.status)
		{
			case ParseState.Unknown:
				text = this.values;
				// The parameter list is the text strictly between these two delimiter positions.
				num3 = text.IndexOf(StringResolver.Lookup(966134208));
				num4 = text.IndexOf(StringResolver.Lookup(966134232));
				this.parameterRefs = new List<int>();
				string text2 = text.Substring(num3 + 1, num4 - num3 - 1);
				s = string.Empty;
				num2 = -1;
				while (text2.Length > 0)
				{
					ValueTextHelper.SplitTopLevelComma(ref text2, ref s);
					s = s.Trim();
					if (!string.IsNullOrEmpty(s))
					{
						// The first character of each item is dropped before parsing; an item
						// whose remainder is not an integer is stored as -1, keeping one entry per
						// parameter.
						s = s.Remove(0, 1);
						int num5;
						if (int.TryParse(s, out num2))
						{
							num5 = num2;
						}
						else
						{
							num5 = -1;
						}
						this.parameterRefs.Add(num5);
					}
				}
				// After the closing delimiter the text is skipped past a further delimiter; its
				// first top-level item, minus its first character, is the return reference.
				text = text.Remove(0, num4 + 1);
				int num6 = text.IndexOf(StringResolver.Lookup(966162395));
				text = text.Remove(0, num6 + 1);
				text = text.Trim();
				ValueTextHelper.SplitTopLevelComma(ref text, ref s);
				s = s.Trim();
				s = s.Remove(0, 1);
				if (int.TryParse(s, out num2))
				{
					this.returnRef = num2;
				}
				else
				{
					this.returnRef = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref s);
				s = s.Trim();
				// The following item sets isByRef only when it equals a resolved string exactly.
				if (s == StringResolver.Lookup(966188656))
				{
					this.isByRef = true;
				}
				else
				{
					this.isByRef = false;
				}
				this.valid = false;
				this.status = ParseState.New;
				return;
			case ParseState.New:
				this.Parameters = new List<Element2>();
				for (int i = 0; i < this.parameterRefs.Count; i++)
				{
					num = this.parameterRefs[i];
					Element2 optimizedNodeBase = base.GetOptimizedNode(num, this.table);
					this.Parameters.Add(optimizedNodeBase);
				}
				this.ReturnNode = base.GetOptimizedNode(this.returnRef, this.table);
				// Without parameters or a return node the state stays New, so a later call retries
				// the lookups.
				if (this.Parameters.Count > 0 && this.ReturnNode != null)
				{
					this.valid = true;
					this.status = ParseState.Pending;
					return;
				}
				break;
			case ParseState.Pending:
				this.valid = true;
				break;
		}
	}
}
