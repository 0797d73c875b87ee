/*
 * ConstraintGroup holds an ordered list of Member objects plus a clockwise flag. When built from a
 * stored record, Resolve works in stages: the first call parses member ids and the flag from Body
 * and marks the group Parsed. A later call looks each id up in Registry and marks the group
 * Resolved once every member is found. AppendTo turns each member into a ConstraintContext
 * according to its node's type, and LogSegments writes one line listing the ids of such contexts.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class ConstraintGroup : CachedNode
{
	private List<int> memberIds;
	private bool clockwise;
	public List<Member> Members;
	/// <summary>
	/// Resolve runs only its parsing stage here, so it must be called again after the registry
	/// holds the members.
	/// </summary>
	internal ConstraintGroup(int id, string label, string text, Hashtable registry) : base(id, label, text, registry)
	{
		memberIds = null;
		Members = null;
		clockwise = false;
		Resolve();
	}

	public ConstraintGroup(List<Member> Members, bool clockWise)
	{
		this.Members = Members;
		clockwise = clockWise;
	}

	/// <summary>
	/// Needs Members to be set, either by the list constructor or by a completed Resolve.
	/// </summary>
	internal void AppendTo(ref List<ConstraintContext> contexts)
	{
		foreach (Member member in Members)
		{
			ConstraintContext context = ToContext(member);
			contexts.Add(context);
		}
	}

	/// <summary>
	/// A node of any other type yields a context with nothing set.
	/// </summary>
	private ConstraintContext ToContext(Member member)
	{
		ConstraintContext context = new ConstraintContext();
		CachedNode node = member.tqy;
		if (node is NurbsCurve2)
		{
			NurbsCurve2 curve = node as NurbsCurve2;
			context.pke(curve);
		}
		else if (node is IntegerNode)
		{
			IntegerNode integerNode = node as IntegerNode;
			context.pke(integerNode);
		}
		else if (node is DimensionConstraint)
		{
			DimensionConstraint constraint = node as DimensionConstraint;
			context.piy = constraint;
			context.pji(asv.SubDrawingReference);
		}
		return context;
	}

	/// <summary>
	/// Evaluate the filled object. Breaks the Deserialization process in pieces.
	/// </summary>
	internal override void Resolve()
	{
		this.IsActive = false;
		ParseState2 block = this.Kind;

		if (block == ParseState2.Unparsed)
		{
			string body = this.Body;
			// The member ids lie between the "Pak" and "rth" markers, and the substring skips the
			// three marker characters.
			int start = body.IndexOf("Pak");
			int end = body.IndexOf("rth");
			this.memberIds = new List<int>();
			string idList = body.Substring(start + 3, end - start - 3);
			string token = string.Empty;
			int parsed = -1;
			while (idList.Length > 0)
			{
				ArgumentText.SplitFirstField(ref idList, ref token);
				token = token.Trim();
				// Drops a one-character prefix before parsing. A token that still fails to parse
				// is stored as -1.
				token = token.Remove(0, 1);
				int memberId;
				if (int.TryParse(token, out parsed))
				{
					memberId = parsed;
				}
				else
				{
					memberId = -1;
				}
				this.memberIds.Add(memberId);
			}
			// Cuts through the first "f" after the id list and reads the next field. Only the
			// exact text "true" sets clockwise.
			body = body.Remove(0, end + 1);
			int flagIndex = body.IndexOf("f");
			body = body.Remove(0, flagIndex + 1);
			body = body.Trim();
			ArgumentText.SplitFirstField(ref body, ref token);
			token = token.Trim();
			if (token == "true")
			{
				this.clockwise = true;
			}
			else
			{
				this.clockwise = false;
			}
			this.IsActive = false;
			this.Kind = ParseState2.Parsed;
			return;
		}

		if (block == ParseState2.Parsed)
		{
			this.Members = new List<Member>();
			for (int i = 0; i < this.memberIds.Count; i++)
			{
				int index = this.memberIds[i];
				Member item = this.FindById(index, this.Registry) as Member;
				if (item == null)
				{
					// A missing member, including an id of -1, leaves Kind at Parsed. The next
					// call then rebuilds Members from scratch and retries.
					return;
				}
				this.Members.Add(item);
			}
			// An empty id list never reaches Resolved.
			if (this.Members.Count > 0)
			{
				this.IsActive = true;
				this.Kind = ParseState2.Resolved;
				return;
			}
			return;
		}
		else
		{
			if (block != ParseState2.Resolved)
			{
				return;
			}
			this.IsActive = true;
			return;
		}
	}

	/// <summary>
	/// Collects the id from each context and writes the label, the prefixed ids, a tab and "false"
	/// as one line. It returns the id assigned by WriteLabel.
	/// </summary>
	internal static int LogSegments(List<ConstraintContext> paks3D)
	{
		List<int> list = new List<int>();
		int memberId = -1;
		foreach (ConstraintContext context in paks3D)
		{
			memberId = context.pkn();
			list.Add(memberId);
		}
		string text = string.Empty;
		int id = GeometryExporter.WriteLabel(StringTable.plg(-908879359), ref text);
		string ids = string.Empty;
		ArgumentText.AppendPrefixedInts(list, ref ids);
		text = text + ids + "\t";
		text += "false";
		GeometryExporter.GetWriter().WriteLine(text);
		return id;
	}
}
