/*
 * Holds a list of coordinate sets referenced by id. A record built from text moves one stage per
 * Resolve call: Unparsed splits the bracketed body into ids, Parsed looks each id up in the
 * registry, and Resolved only sets IsActive. WriteReport writes the ids of the items on one
 * labeled line.
 */
#pragma warning disable 0162, 1522, 612, 618, 660, 661, 1591, 169
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ItemSet : CachedNode {
	
	private string description;
	
	/// <summary>
	/// Parsed ids in body order, with -1 for any field that is not an integer.
	/// </summary>
	public List<int> Indices;
	
	public List<CoordinateSet> Items;
	
	/// <summary>
	/// The constructor runs only one Resolve step; at least one more call is needed before Items
	/// exists.
	/// </summary>
	internal ItemSet (int a, string b, string c, Hashtable d) : base(a, b, c, d) {
		Indices = null;
		Resolve();
	}
	
	public ItemSet (List<CoordinateSet> items) {
		Items = new List<CoordinateSet>();
		foreach (CoordinateSet item in items) {
			Items.Add(item);
		}
	}
	
	public string GetDescription () {
		return description;
	}
	
	public void SetDescription (string value) {
		description = value;
	}
	
	internal override void Resolve() {
		IsActive = false;
		string token;
		int i, value, index;
		switch (Kind) {
		case ParseState2.Unparsed:
			string body = Body;
			int open = body.IndexOf(StringTable.plg(-908939393));
			int close = body.IndexOf(StringTable.plg(-908939401));
			Indices = new List<int>();
			string inner = body.Substring(open + 1, close - open - 1);
			token = string.Empty;
			value = -1;
			while (inner.Length > 0) {
				ArgumentText.SplitFirstField(ref inner, ref token);
				token = token.Trim();
				// The first character of each trimmed field is dropped before parsing, so a field
				// like "x12" yields 12.
				token = token.Remove(0, 1);
				if (int.TryParse(token, out value)) {
					index = value;
				} else {
					index = -1;
				}
				Indices.Add(index);
			}
			IsActive = false;
			Kind = ParseState2.Parsed;
			break;
		case ParseState2.Parsed:
			Items = new List<CoordinateSet>();
			for (i = 0; i < Indices.Count; i++) {
				value = Indices[i];
				// Ids that are not found add null entries. The set becomes Resolved when the list
				// has at least one entry, whether or not any entry is null.
				CoordinateSet item = FindById(value, Registry) as CoordinateSet;
				Items.Add(item);
			}
			if (Items.Count > 0) {
				IsActive = true;
				Kind = ParseState2.Resolved;
			}
			break;
		case ParseState2.Resolved:
			IsActive = true;
			break;
		}
	}
	
	public int WriteReport () {
		string dataStr;
		List<int> ids = new List<int>();
		int id;
		string idStr;
		foreach (CoordinateSet item in Items) {
			id = CoordinateSet.prc(item.pra());
			ids.Add(id);
		}
		dataStr = string.Empty;
		int retCode = GeometryExporter.WriteLabel(StringTable.plg(-908879505), ref dataStr);
		idStr = string.Empty;
		ArgumentText.AppendPrefixedInts(ids, ref idStr);
		dataStr += idStr;
		dataStr += StringTable.plg(-908979082);
		GeometryExporter.GetWriter().WriteLine(dataStr);
		return retCode;
	}
}
