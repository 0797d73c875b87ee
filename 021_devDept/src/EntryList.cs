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
internal sealed class EntryList : EntryListBase
{

	public EntryList(): base()
	{
	}

	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public new EntryItem this[int a] {
		get {
			return GetInnerList()[a] as EntryItem;
		}
		set {
			GetInnerList()[a] = value;
		}
	}

	/// <summary>
	/// Lookup parses the key to a number and returns the first entry with that number, or null if
	/// none; a linear scan, so duplicates after the first are unreachable this way.
	/// </summary>
	[DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
	public EntryItem this[string a] {
		get {
			var vi = CompatibilityHelper.ParseDigits(a);
			foreach (EntryItem p in this) {
				if (p.GetNumber() == vi) {
					return p;
				}
			}
			return null;
		}
	}

	public int Add(EntryItem a)
	{
		return GetInnerList().Add(a);
	}

	public void AddRange(EntryItem[] a)
	{
		if (a == null) {
			return;
		}
		foreach (var p in a) {
			Add(p);
		}
	}

	public void AddRange(EntryList a)
	{
		if (a == null) {
			return;
		}
		foreach (EntryItem p in a) {
			Add(p);
		}
	}

	public void Insert(int a, EntryItem b)
	{
		GetInnerList().Insert(a, b);
	}

	public void Remove(EntryItem a)
	{
		GetInnerList().Remove(a);
	}

	public void CopyTo(EntryItem[] a, int b)
	{
		GetInnerList().CopyTo(a, b);
	}

	public int IndexOf(EntryItem a)
	{
		return GetInnerList().IndexOf(a);
	}

	public bool Contains(EntryItem a)
	{
		return GetInnerList().Contains(a);
	}
}
