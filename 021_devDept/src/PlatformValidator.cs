/*
 * A license item that checks the license against one of two fixed keys stored in a static list.
 * Validate and ValidateOffline both reset activeKey to the first key. They switch to the second
 * key when the WinCE check is true, and return Invalid at once if the license lacks that key.
 * Otherwise both defer to the base validation. GetActiveKey returns the first key until a
 * validation has set one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using ZaltaVex.Licensing.v5;

internal sealed class PlatformValidator : LicenseItem
{
	static PlatformValidator()
	{
		PlatformValidator.keys.Add(StringResolver.Lookup(966163234));
		PlatformValidator.keys.Add(StringResolver.Lookup(966163262));
	}

	public PlatformValidator()
	{
	}

	public override string GetDisplayName()
	{
		return Translator.Translate(StringResolver.Lookup(966163211), new object[0]);
	}

	public override string GetDescription()
	{
		return StringResolver.Lookup(966163169);
	}

	public override string GetActiveKey()
	{
		return this.activeKey ?? StringResolver.Lookup(966163234);
	}

	public override IList<string> GetKeys()
	{
		return PlatformValidator.keys;
	}

	public override ValidationResult Validate(LicenseValidator2 validator)
	{
		this.activeKey = StringResolver.Lookup(966163234);
		bool flag = this.IsWinCeRestricted(validator);
		if (flag)
		{
			this.activeKey = StringResolver.Lookup(966163262);
			bool flag2 = !base.GetLicense().HasKey(this.activeKey);
			if (flag2)
			{
				return ValidationResult.Invalid;
			}
		}
		return base.Validate(validator);
	}

	public override ValidationResult ValidateOffline(LicenseValidator2 validator)
	{
		this.activeKey = StringResolver.Lookup(966163234);
		bool flag = this.IsWinCeRestricted(validator);
		if (flag)
		{
			this.activeKey = StringResolver.Lookup(966163262);
			bool flag2 = !base.GetLicense().HasKey(this.activeKey);
			if (flag2)
			{
				return ValidationResult.Invalid;
			}
		}
		return base.ValidateOffline(validator);
	}

	protected bool IsWinCeRestricted(LicenseValidator2 validator)
	{
		// Both conditions must hold: the platform value shares a bit with PlatformID.WinCE, and
		// the system metric queried is nonzero.
		return (Environment.OSVersion.Platform & PlatformID.WinCE) != 0 && NativeMethods.GetSystemMetrics(4096) != 0;
	}

	/// <summary>
	/// Nothing extra is written. On reading, the child elements are handed to the base
	/// ReadChildren.
	/// </summary>
	protected override bool WriteExtra(XmlWriter xmlWriter, SerializationContext context)
	{
		return true;
	}

	protected override bool ReadExtra(XmlReader xmlReader)
	{
		return base.ReadChildren(xmlReader);
	}

	/// <summary>
	/// Filled once by the static constructor. GetKeys returns this same list instance, so a change
	/// made by a caller is seen by every instance.
	/// </summary>
	private static readonly List<string> keys = new List<string>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string activeKey;

	public sealed class Placeholder
	{
		public Placeholder()
		{
		}
	}
}
