/*
 * Parses a group definition string into child ids, a fallback id and a plane flag, then resolves
 * those ids into entities over later calls. ResolveState advances one step per call: Pending
 * parses the text and moves to Parsed, Parsed looks the ids up in EntityTable and moves to
 * Resolved only when it succeeds, and Resolved just reports success. The constructor sets
 * Coordinates to three -1 values and runs one ResolveState step, so callers must call ResolveState
 * again to get past parsing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using ZaltaVex.Licensing.v5;

internal sealed class GroupNode2 : Element2
{
	internal Element2 Fallback;
	/// <summary>
	/// Filled in the Pending step, one entry per token; a token that fails to parse is stored as -1
	/// rather than being dropped.
	/// </summary>
	private List<int> childIds;
	private int fallbackId;
	private bool isPlane;
	internal List<Element2> Children;

	internal GroupNode2(int a, string b, string c, Hashtable d) : base(a, b, c, d)
	{
		childIds = null;
		fallbackId = -1;
		isPlane = false;
		Coordinates = new double[3];
		Coordinates[0] = -1d;
		Coordinates[1] = -1d;
		Coordinates[2] = -1d;
		ResolveState();
	}

	/// <summary>
	/// True only when the field after the fallback id was exactly "Plane", compared
	/// case-sensitively.
	/// </summary>
	public bool CanExclude()
	{
		return isPlane;
	}

	internal override void ResolveState()
	{
		// Cleared first so any path that does not reach the Resolved state reports false.
		IsResolved = false;
		string token;
		string text;
		int value;
		switch (State)
		{
			case ParseState.Pending:
				text = Definition;
				// The child list is the text between the first "(" and the first ");", so
				// "(a1,a2);" gives "a1,a2".
				int start = text.IndexOf("(");
				int end = text.IndexOf(");");
				childIds = new List<int>();
				string list = text.Substring(start + 1, end - start - 1);
				token = string.Empty;
				value = -1;
				while (list.Length > 0)
				{
					// Each call takes the next top-level token off the front of list, so the loop
					// ends once list is used up.
					ValueTextHelper.SplitTopLevelComma(ref list, ref token);
					token = token.Trim();
					// The first character of each token is dropped before parsing, so only a
					// one-character prefix followed by digits yields a real id.
					token = token.Remove(0, 1);
					int id;
					if (int.TryParse(token, out value))
					{
						id = value;
					}
					else
					{
						id = -1;
					}
					childIds.Add(id);
				}
				text = text.Remove(0, end + 1);
				// If the separator is absent, IndexOf gives -1 and the Remove below removes
				// nothing.
				int separator = text.IndexOf(StringResolver.Lookup(966162395));
				text = text.Remove(0, separator + 1);
				text = text.Trim();
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value))
				{
					fallbackId = value;
				}
				else
				{
					fallbackId = -1;
				}
				ValueTextHelper.SplitTopLevelComma(ref text, ref token);
				token = token.Trim();
				if (token == "Plane")
				{
					isPlane = true;
				}
				else
				{
					isPlane = false;
				}
				// State becomes Parsed while IsResolved stays false, so the next call does the
				// entity lookup.
				IsResolved = false;
				State = ParseState.Parsed;
				break;
			case ParseState.Parsed:
				// Children is rebuilt on every Parsed pass, and its Count always equals
				// childIds.Count, so the check below needs only one parsed id, whatever FindEntity
				// returned for it.
				Children = new List<Element2>();
				for (int i = 0; i < childIds.Count; i++)
				{
					value = childIds[i];
					Element2 child = FindEntity(value, EntityTable);
					Children.Add(child);
				}
				Fallback = FindEntity(fallbackId, EntityTable);
				// If this fails, State stays Parsed and a later call retries the lookup.
				if (Children.Count > 0 && Fallback != null)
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
}
