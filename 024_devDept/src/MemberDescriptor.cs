/*
 * An immutable description of a member. It holds its kind, scope, source, plain and qualified
 * names, description, access, location, child members, attributes, three optional targets, a tag
 * and a link to a parent descriptor. Only the kind is checked: a null kind throws. A null member
 * list becomes an empty list. Every other value is stored exactly as given, so any of them may be
 * null. Nothing can be changed after construction.
 */
using System.Diagnostics.CodeAnalysis;
using System;

internal sealed class MemberDescriptor
{
	internal readonly NamedValueProvider FirstTarget;
	internal readonly NamedValueProvider SecondTarget;
	internal readonly NamedValueProvider ThirdTarget;
	internal readonly string Tag;
	private readonly PropertyMap kind;
	private readonly ScopeInfo scope;
	private readonly RotatedRectangle source;
	private readonly string name;
	private readonly string qualifiedName;
	private readonly string description;
	private readonly AccessLevel access;
	private readonly LocationInfo location;
	private readonly System.Collections.Generic.IReadOnlyList<MemberInfo2> members;
	private readonly ResourceHolder2 attributes;
	/// <summary>
	/// Stored as given with no check, so it may be null. GetParent returns it unchanged.
	/// </summary>
	private readonly MemberDescriptor parent;


	public MemberDescriptor(PropertyMap kind, ScopeInfo scope, RotatedRectangle source, string name, string qualifiedName, string description, AccessLevel access,
		LocationInfo location, System.Collections.Generic.IReadOnlyList<MemberInfo2> members, ResourceHolder2 attributes, NamedValueProvider firstTarget,
		NamedValueProvider secondTarget, NamedValueProvider thirdTarget, string tag, MemberDescriptor parent) {
		this.kind = kind ?? throw new ArgumentNullException(nameof(kind));
		this.scope = scope;
		this.source = source;
		this.name = name;
		this.qualifiedName = qualifiedName;
		this.description = description;
		this.access = access;
		this.location = location;
		// Substituting an empty list lets callers enumerate GetMembers without a null check.
		this.members = members ?? EmptyArray<MemberInfo2>.Get();
		this.attributes = attributes;
		FirstTarget = firstTarget;
		SecondTarget = secondTarget;
		ThirdTarget = thirdTarget;
		Tag = tag;
		this.parent = parent;
	}


	[NonLocalized]
	public PropertyMap Kind {
		get {
			return kind;
		}
	}

	public ScopeInfo GetScope() {
		return scope;
	}

	public RotatedRectangle GetSource() {
		return source;
	}

	[AllowNull]
	public string Name {
		get {
			return name;
		}
	}

	[AllowNull]
	public string QualifiedName {
		get {
			return qualifiedName;
		}
	}

	[AllowNull]
	public string Description {
		get {
			return description;
		}
	}

	public AccessLevel GetAccess() {
		return access;
	}

	public LocationInfo GetLocation() {
		return location;
	}

	public System.Collections.Generic.IReadOnlyList<MemberInfo2> GetMembers() {
		return members;
	}

	public ResourceHolder2 GetAttributes() {
		return attributes;
	}

	/// <summary>
	/// The three Has methods only test the targets for null, and each target may be set
	/// independently of the others.
	/// </summary>
	public bool HasFirstTarget() {
		return FirstTarget != null;
	}

	public bool HasSecondTarget() {
		return SecondTarget != null;
	}

	public bool HasThirdTarget() {
		return ThirdTarget != null;
	}

	public MemberDescriptor GetParent() {
		return parent;
	}

	/// <summary>
	/// Formats the scope and then the name into a format string fetched from StringTable. A null
	/// name is passed through and formats as an empty string.
	/// </summary>
	public override string ToString() {
		return string.Format(StringTable.lha(873906396), GetScope(), Name);
	}
}
