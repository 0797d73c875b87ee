/*
 * Holds the fixed description of one font face: its source dictionary, layout, metadata rectangle,
 * names, cache key, options, face records, range, three optional lookup tables and an optional
 * parent face. Every field is set once in the constructor and only read afterwards, through
 * properties, getters and the Has methods that test whether a lookup table is present.
 */
using System;
using System.Collections.Generic;

internal sealed class FontFaceInfo {
	internal readonly LookupTable PrimaryLookup;
	internal readonly LookupTable SecondaryLookup;
	internal readonly LookupTable TertiaryLookup;
	internal readonly string FamilyName;
	private readonly ValueDictionary source;
	private readonly LayoutInfo layout;
	private readonly PdfRectangle metadata;
	private readonly string primaryName;
	private readonly string secondaryName;
	private readonly string fullName;
	private readonly CacheKey cacheKey;
	private readonly FontOptions options;
	private readonly IReadOnlyList<FaceRecord> faces;
	private readonly ContextHolder range;
	private readonly FontFaceInfo parent;

	public FontFaceInfo(ValueDictionary source, LayoutInfo layout, PdfRectangle metadata, string primaryName, string secondaryName, string fullName, CacheKey cacheKey, FontOptions options, IReadOnlyList<FaceRecord> faces, ContextHolder range, LookupTable primaryLookup, LookupTable secondaryLookup, LookupTable tertiaryLookup, string familyName, FontFaceInfo parent) {
		// Source alone is required and throws when null; faces falls back to an empty list so
		// GetFaces never returns null, and every other argument is stored as given, null included.
		this.source = source ?? throw new ArgumentNullException(ResourceStrings.GetString(984741214));
		this.layout = layout;
		this.metadata = metadata;
		this.primaryName = primaryName;
		this.secondaryName = secondaryName;
		this.fullName = fullName;
		this.cacheKey = cacheKey;
		this.options = options;
		this.faces = faces ?? EmptyCollections<FaceRecord>.GetEmpty();
		this.range = range;
		PrimaryLookup = primaryLookup;
		SecondaryLookup = secondaryLookup;
		TertiaryLookup = tertiaryLookup;
		FamilyName = familyName;
		this.parent = parent;
	}

	[Preserve]
	public ValueDictionary Source {
		get {
			return source;
		}
	}

	public LayoutInfo GetLayout() {
		return layout;
	}

	public PdfRectangle GetMetadata() {
		return metadata;
	}

	[Display]
	public string PrimaryName {
		get {
			return primaryName;
		}
	}

	[Display]
	public string SecondaryName {
		get {
			return secondaryName;
		}
	}

	[Display]
	public string FullName {
		get {
			return fullName;
		}
	}

	public CacheKey GetCacheKey() {
		return cacheKey;
	}

	public FontOptions GetOptions() {
		return options;
	}

	public IReadOnlyList<FaceRecord> GetFaces() {
		return faces;
	}

	public ContextHolder GetRange() {
		return range;
	}

	public bool HasPrimaryLookup() {
		return PrimaryLookup != null;
	}

	public bool HasSecondaryLookup() {
		return SecondaryLookup != null;
	}

	public bool HasTertiaryLookup() {
		return TertiaryLookup != null;
	}

	/// <summary>
	/// Returns whatever parent was passed in, which may be null.
	/// </summary>
	public FontFaceInfo GetParent() {
		return parent;
	}

	public override string ToString() {
		// Combines the string forms of the layout and the primary name through a resource format
		// string.
		return string.Format(ResourceStrings.GetString(984741203), GetLayout(), PrimaryName);
	}
}
