using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms.Design;
using devDept.Geometry;
using devDept.Graphics;
using System.Xml.Linq;
using devDept.Graphics.Shaders;

[Serializable()]
internal sealed class FeatureList : EntryListBase
{

#region Private

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	private bool checkNames;


#endregion

	public FeatureList(): base()
	{
		SetCheckNames(true);
	}

	public static readonly string[] DefaultNames = new string[] {
		StringResolver.Lookup(966178279),
		StringResolver.Lookup(966178290)
	};

	/// <summary>
	/// DefaultNames is a subset of this list, sharing the same lookups.
	/// </summary>
	public static readonly string[] AllNames = new string[] {
		StringResolver.Lookup(966178279),
		StringResolver.Lookup(966145041),
		StringResolver.Lookup(966155273),
		StringResolver.Lookup(966178290),
		StringResolver.Lookup(966173061),
		StringResolver.Lookup(966178254)
	};


	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public new string this[int a] {
		get {
			return GetInnerList()[a] as string;
		}
		set {
			GetInnerList()[a] = value;
		}
	}

	public bool GetCheckNames()
	{
		return checkNames;
	}

	public void SetCheckNames(bool a)
	{
		checkNames = a;
	}

	/// <summary>
	/// Every add goes through here, so name checking applies to Add, Insert and the AddRange paths
	/// alike while GetCheckNames is true.
	/// </summary>
	protected override void OnItemAdding(CollectionChangeEventArgs a)
	{
		var v = a.GetElement() as string;
		if (GetCheckNames()) {
			ClipboardHelper.Check(v, true);
		}
		base.OnItemAdding(a);
	}

	public int Add(string a)
	{
		return GetInnerList().Add(a);
	}

	public void AddRange(string[] a)
	{
		if (a == null) {
			return;
		}
		foreach (var v in a) {
			Add(v);
		}
	}

	/// <summary>
	/// Empty or whitespace-only segments are skipped, but kept segments are added untrimmed; "a| b"
	/// adds "a" and " b". Parse trims instead.
	/// </summary>
	public void AddDelimited(string a)
	{
		if (a == null || a.Length == 0) {
			return;
		}
		var vs = a.Split('|');
		foreach (var v in vs) {
			if (v.Trim().Length > 0) {
				Add(v);
			}
		}
	}

	public void AddRange(FeatureList a)
	{
		if (a == null) {
			return;
		}
		foreach (string v in a) {
			Add(v);
		}
	}

	public void Insert(int a, string b)
	{
		GetInnerList().Insert(a, b);
	}

	public void Remove(string a)
	{
		GetInnerList().Remove(a);
	}

	public void CopyTo(string[] a, int b)
	{
		GetInnerList().CopyTo(a, b);
	}

	public int IndexOf(string a)
	{
		return GetInnerList().IndexOf(a);
	}

	public bool Contains(string a)
	{
		return GetInnerList().Contains(a);
	}

	/// <summary>
	/// Returns null, not an empty string, for an empty list; Parse likewise returns null for null,
	/// empty or all-blank input, so the round trip is null-to-null.
	/// </summary>
	public string ToDelimitedString()
	{
		if (this.Count == 0) {
			return null;
		}
		StringBuilder a = new StringBuilder();
		foreach (string v in this) {
			if (a.Length > 0) {
				a.Append('|');
			}
			a.Append(v);
		}
		return a.ToString();
	}

	public static FeatureList Parse(string a)
	{
		if (a == null || a.Length == 0) {
			return null;
		}
		var vs = a.Split('|');
		FeatureList vc = new FeatureList();
		foreach (var v in vs) {
			var xs = v.Trim();
			// The check runs on every trimmed segment, including blank ones, before the blank ones
			// are dropped, and regardless of the new list's GetCheckNames setting.
			ClipboardHelper.Check(xs, true);
			if (xs.Length > 0) {
				vc.Add(xs);
			}
		}
		// A string such as "| |" yields no entries and so gives null rather than an empty list.
		if (vc.Count == 0) {
			return null;
		}
		else {
			return vc;
		}
	}

	/// <summary>
	/// May return null for an empty list, unlike the usual ToString contract.
	/// </summary>
	public override string ToString()
	{
		return ToDelimitedString();
	}
}
