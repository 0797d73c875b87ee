using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// A list of strings.
/// </summary>
[Serializable]
internal sealed class ChangeNotifier : ContainerBase
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool validateEntries;

	/// <summary>
	/// Validation is on by default, so every element added or set goes through the check in
	/// OnChanging.
	/// </summary>
	public ChangeNotifier() { this.SetValidateEntries(true); }

	/// <summary>
	/// Both default names also appear in KnownNames, as its first and fourth entries.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public static readonly string[] DefaultNames = { StringLookup.GetString(1159728692), StringLookup.GetString(1159728719) };

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] public static readonly string[] KnownNames = { StringLookup.GetString(1159728692), StringLookup.GetString(1159762790), StringLookup.GetString(1159784400), StringLookup.GetString(1159728719), StringLookup.GetString(1159739514), StringLookup.GetString(1159728707) };

	/// <summary>
	/// Get or set the string at the specified index in the list.
	/// </summary>
	/// <param name="a"> The zero-based index within the list. </param>
	[System.Runtime.CompilerServices.IndexerName("NameAt")]
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public string this[int a] 
	{ 
		// Returns null when the stored element is not a string.
		get { return this.AsList()[a] as string; }
		set { this.AsList()[a] = value; }
	}

	#region Properties Getter Methods

	/// <summary> Whether added strings are checked. </summary>
	public bool GetValidateEntries() { return this.validateEntries; }

	/// <summary>
	/// Set whether added strings are checked.
	/// </summary>
	/// <param name="a"></param>
	public void SetValidateEntries(bool a) { this.validateEntries = a; }

	#endregion

	protected override void OnChanging(CollectionChangeArgs a) 
	{
		string id = a.GetElement() as string;

		// The check runs before base.OnChanging. With validation off, any value passes, null
		// included.
		if (this.GetValidateEntries()) ArgumentGuard.ValidateString(id, true);
		base.OnChanging(a);
	}


	/// <summary>
	/// Add a string to the list.
	/// </summary>
	/// <param name="a"> The string to add. </param>
	/// <returns> The zero-based index of the added item. </returns>
	public int AddName(string a) { return this.AsList().Add(a); }

	/// <summary>
	/// Add strings to the list.
	/// </summary>
	/// <param name="a"> The strings to add. </param>
	public void AddNames(string[] a) { if (a == null) return; foreach (string s in a) this.AddName(s); }


	/// <summary>
	/// Add a list of strings to the list.
	/// </summary>
	/// <param name="a"> The '|' separated string to add. </param>
	public void AddDelimited(string a) 
	{
		// Null or empty input adds nothing.
		if (a == null || a.Length == 0) return;

		foreach (string s in a.Split('|')) // Split returns a string[] array with a single element if the separator value is not found.
		{ 
			// Parts made only of whitespace are dropped, but kept parts are not trimmed. " a |b"
			// adds " a " and "b". Parse trims instead.
			if (s.Trim().Length != 0) this.AddName(s); // We dissallow empty strings.
		}
	}

	/// <summary>
	/// Combine the strings of two lists.
	/// </summary>
	/// <param name="a"> The list from which to take the strings. </param>
	public void AddList(ChangeNotifier a) { if (a == null) return; foreach (string s in a) this.AddName(s); }


	/// <summary>
	/// Insert a string into the list at a specific position.
	/// </summary>
	/// <param name="a"> The zero-based index at which string should be inserted. </param>
	/// <param name="b"> The string to insert. </param>
	public void InsertName(int a, string b) { this.AsList().Insert(a, b); } 

	/// <summary>
	/// Remove the first occurrence of a specific string from the list.
	/// </summary>
	/// <param name="a"> The string to remove. </param>
	public void RemoveName(string a) { this.AsList().Remove(a); }


	/// <summary>
	/// Copy the entire list to a one-dimensional array of strings, starting at the specified index of the target array.
	/// </summary>
	/// <param name="a"> The array to copy to. </param>
	/// <param name="b"> The zero-based index in the target array at which copying begins. </param>
	public void CopyNamesTo(string[] a, int b) { this.AsList().CopyTo((Array) a, b); }

	/// <summary>
	/// Determine the index of a specific string in the list.
	/// </summary>
	/// <param name="a"> The string to locate in the list. </param>
	/// <returns> The zero-based index of item if found; otherwise -1. </returns>
	public int IndexOfName(string a) { return this.AsList().IndexOf(a); }

	/// <summary>
	/// Determine whether the list contains a specific string.
	/// </summary>
	/// <param name="a"> The string to locate in the list. </param>
	/// <returns> True if item is found in the list; otherwise false. </returns>
	public bool ContainsName(string a) { return this.AsList().Contains(a); }


	/// <summary>
	/// Construct the string representation of this list.
	/// </summary>
	public string JoinNames() {
		// An empty list gives null, not an empty string, and ToString returns the same.
		if (this.Count == 0) return null;

		StringBuilder builder = new StringBuilder();
		foreach (string item in this) 
		{ 
			// A separator is added only once text is present. ["a","b"] gives "a|b", but ["","b"]
			// gives "b".
			if (builder.Length > 0) builder.Append('|'); 
			builder.Append(item); 
		}

		return builder.ToString();
	}

	/// <summary>
	/// Reverses JoinNames with trimming. " a | b " gives ["a","b"], and input with no non-blank
	/// parts, such as "| |", gives null.
	/// </summary>
	public static ChangeNotifier Parse(string a) 
	{
		if (a == null || a.Length == 0) return null;

		string[] parts = a.Split('|'); // Split returns a string[] array with a single element if the separator value is not found.

		ChangeNotifier list = new ChangeNotifier();
		foreach (string b in parts) 
		{ 
			string name = b.Trim();

			// Each trimmed part is checked even when blank, before the emptiness test.
			ArgumentGuard.ValidateString(name, true);
			if (name.Length != 0) list.AddName(name); // We dissallow empty strings.
		}

		return list.Count == 0 ? null : list;
	}

	public override string ToString() { return this.JoinNames(); }
}
