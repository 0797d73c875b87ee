/*
 * A block whose Initialize works as a state machine across repeated calls. The first call parses
 * the statement into a list of face ids, an edge id and a negation flag. A later call resolves
 * those ids through FindBlock into Children and Fallback. The block is marked valid only once that
 * resolution succeeds.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ConditionItem : BlockBase
{
	internal BlockBase Fallback;

	private List<int> skp_faces;

	private int skp_edges;

	private bool m_skipBorder;

	internal List<BlockBase> Children;

	internal ConditionItem(int bRepId, string bRepName, string skipEdges, Hashtable skipFaces)
		: base(bRepId, bRepName, skipEdges, skipFaces)
	{
		this.skp_faces = null;
		this.skp_edges = -1;
		this.m_skipBorder = false;
		this.m_range = new double[3];
		this.m_range[0] = -1d;
		this.m_range[1] = -1d;
		this.m_range[2] = -1d;
		this.Initialize();
	}

	public bool IsNegated()
	{
		return this.m_skipBorder;
	}

	internal override void Initialize()
	{
		this.m_valid = false;
		int index;

		switch (this.m_status)
		{
			case ParseState2.ParseBreppingStatement:
				{
					string statement = this.Statement;
					int start = statement.IndexOf(StringResolver.GetString(-436497314));
					int end = statement.IndexOf(StringResolver.GetString(-436497338));

					this.skp_faces = new List<int>();
					// The face list is the text between the two delimiter strings, with both
					// delimiters excluded.
					var faceStatement = statement.Substring(start + 1, end - start - 1);
					var strVal = string.Empty;
					var outVal = -1;
					while (faceStatement.Length > 0)
					{
						TokenReader.StatementSplitter(ref faceStatement, ref strVal);
						strVal = strVal.Trim();
						// Each token loses its first character before parsing. A token that still
						// is not an integer is stored as -1, so list positions stay aligned with
						// the statement.
						strVal = strVal.Remove(0, 1);
						if (int.TryParse(strVal, out outVal))
							index = outVal;
						else index = -1;

						this.skp_faces.Add(index);
					}

					// Cuts past the closing delimiter and then past the next separator, leaving
					// the edge token at the front.
					statement = statement.Remove(0, end + 1);
					var lastSpacePos = statement.IndexOf(StringResolver.GetString(-436475342));
					statement = statement.Remove(0, lastSpacePos + 1);

					statement = statement.Trim();
					TokenReader.StatementSplitter(ref statement, ref strVal);
					strVal = strVal.Trim();
					strVal = strVal.Remove(0, 1);
					if (int.TryParse(strVal, out outVal))
						this.skp_edges = outVal;
					else this.skp_edges = -1;

					TokenReader.StatementSplitter(ref statement, ref strVal);
					strVal = strVal.Trim();

					if (strVal == StringResolver.GetString(-436518787))
						this.m_skipBorder = true;
					else
						this.m_skipBorder = false;

					// Parsing alone never makes the block valid. Another Initialize call must run
					// the GetBlockId step.
					this.m_valid = false;
					this.m_status = ParseState2.GetBlockId;
				}
				break;
			case ParseState2.GetBlockId:
				{
					this.Children = new List<BlockBase>();
					for (int i = 0; i < this.skp_faces.Count; i++)
					{
						index = this.skp_faces[i];
						BlockBase block = this.FindBlock(index, this.m_bReps);
						this.Children.Add(block);
					}

					this.Fallback = this.FindBlock(this.skp_edges, this.m_bReps);

					// If this check fails, the status stays GetBlockId, so the next call retries
					// the resolution. Null results from FindBlock still count toward
					// Children.Count.
					if (this.Children.Count > 0 && this.Fallback != null)
					{
						this.m_valid = true;
						this.m_status = ParseState2.Complete;
					}
				}
				break;
			case ParseState2.Complete:
				this.m_valid = true;
				break;
		}
	}
}
