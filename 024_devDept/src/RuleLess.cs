/*
 * DecimalRange holds two decimals and writes them either to a drawing context as one line end
 * point or to a stream as text fields. ItemLookupExtensions gives typed lookups on a PropertyMap.
 * A missing key or a value of the wrong type gives null or the caller's default, except in GetInt,
 * which throws. TryGetItem and TryGetString also resolve the stored value through Finder with a
 * compiler before matching its type.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using devDept.Eyeshot.Translators;
using System.IO;
using devDept.Geometry;
using static System.Math;

/// <summary>
/// The constructor's meter becomes the range start and offsetFromCenterScreen becomes the range
/// end.
/// </summary>
sealed class DecimalRange : IBlobSerializer
{
	public const string Symbol = "l";
	private readonly decimal magnitude;
	private readonly decimal offsetFromCenterScreen;

	public DecimalRange(decimal meter,decimal offsetFromCenterScreen) {
		this.magnitude=meter;
		this.offsetFromCenterScreen=offsetFromCenterScreen;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string GetText() {
		return StringTable.lha(873918334);
	}
		
	public decimal GetRangeStart() {
		return magnitude;
	}
	
	public decimal GetRangeEnd(){
		return offsetFromCenterScreen;
	}

	public void SaveTo(IDrawingContext writer) {
		// Both decimals are cast to double, so any precision beyond double is lost here.
		writer.LineTo((double)GetRangeStart(), (double)GetRangeEnd());
	}
		
	/// <summary>
	/// Writes rather than reads: the start, the end and then the text, each followed by a
	/// separator, in that fixed order.
	/// </summary>
	public void LoadFrom(Stream stream) {
		StreamWriterExtensions.WriteDecimal(stream,GetRangeStart()); StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteDecimal(stream,GetRangeEnd()); StreamWriterExtensions.WriteSeparator(stream);
		StreamWriterExtensions.WriteText(stream, StringTable.lha(873918334), false); StreamWriterExtensions.WriteSeparator(stream);
	}

	public override string ToString() {
		// Uses the same text as GetText as the third format argument.
		return string.Format(StringTable.lha(873906380),GetRangeStart(),GetRangeEnd(),StringTable.lha(873918334));
	}
}

static class ItemLookupExtensions {
	[AllowNull]
	public static Expression2 FindItem(this PropertyMap a, InternedString p)
	{
		Expression2 sh;
		if(a.TryGet(p,out sh))
			return sh;
		return null;
	}

	[AllowNull]
	public static Expression2 FindItem(this PropertyMap a,InternedString p1,InternedString p2)
	{
		Expression2 sh;
		if(a.TryGet(p1,out sh))
			return sh;
		if(a.TryGet(p2,out sh))
			return sh;
		return null;
	}
	public static int GetInt(this PropertyMap a, InternedString p)
	{
		// FindItem does not check the map for null, so each helper checks it first.
		if(a==null) throw new ArgumentNullException(StringTable.lha(873974171));
		// Throws ParseException both when the key is missing and when its value is not a
		// NumericObject.
		return (a.FindItem(p) as NumericObject ?? throw new ParseException(string.Format(StringTable.lha(873974150),p,a))).ToInt();
	}
	public static int GetIntOrDefault(this PropertyMap a, InternedString p, int otherwise)
	{
		if(a==null) throw new ArgumentNullException(StringTable.lha(873975355));
		return (a.FindItem(p) as NumericObject)?.ToInt() ?? otherwise;
	}
	public static int GetIntOrDefault(this PropertyMap a, InternedString p1, InternedString p2, int otherwise)
	{
		if(a==null) throw new ArgumentNullException(StringTable.lha(873975334));
		// If p1 exists but is not numeric, p2 is never tried and otherwise is returned.
		return (a.FindItem(p1, p2) as NumericObject)?.ToInt() ?? otherwise;
	}
	public static long? GetNullableLong(this PropertyMap a, InternedString p)
	{
		if(a==null) throw new ArgumentNullException(StringTable.lha(873975341));
		// Returns null, not zero, for a missing or non-numeric value.
		return (a.FindItem(p) as NumericObject)?.ToLong();
	}
	public static bool GetBool(this PropertyMap a, InternedString p, bool otherwise)
	{
		if(a==null) throw new ArgumentNullException(StringTable.lha(873975320));
		return (a.FindItem(p) as DefaultValueFactory)?.GetValue() ?? otherwise;
	}

	[AllowNull]
	public static InternedString FindKey(this PropertyMap a,InternedString p)
	{
		if(a==null) throw new ArgumentNullException(StringTable.lha(873975303));
		// Null when the key is absent or its value is not an InternedString.
		return a.FindItem(p) as InternedString;
	}
	public static bool TryGetItem<T>(this PropertyMap model, InternedString p1,IBlobCompiler p2,out T item) where T : Expression2
	{
		item=default(T);
		// Succeeds only if the key exists and Finder.TryResolve turns its value into a T.
		if(model.TryGet(p1,out Expression2 d) && Finder.TryResolve<T>(d, p2, out T typedValue)) {
			item=typedValue;
			return true;
		}
		return false;
	}
	public static bool TryGetString(this PropertyMap a,InternedString p1,IBlobCompiler p2,out string s)
	{
		// s stays null whenever the method returns false.
		s = null;
		// Encoded text is tried first, then ByteStringValue; the first match wins.
		if(a.TryGetItem(p1,p2,out EncodedText atom)) {
			s=atom.GetValue();
			return true;
		}
		if(a.TryGetItem(p1,p2,out ByteStringValue atom2)) {
			s=atom2.GetValue();
			return true;
		}
		return false;
	}
}
