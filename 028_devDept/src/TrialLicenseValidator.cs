/*
 * A validator whose checks pick the first supported name by default and switch to the second when
 * IsWinCeSupported holds. In that case, the check returns Invalid immediately unless GetOptions
 * contains the name. Otherwise it defers to the base Validate or ValidateWithFallback. Both entry
 * points run the same pre-check and leave resultName set for LastResultText.
 */
using ZaltaVex.Licensing.v5;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

internal sealed class TrialLicenseValidator : dje_z7DJFA8JM6375MDG55RQGB4V7XYSA_ejd
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private static readonly List<string> supportedNames;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string resultName;

	static TrialLicenseValidator()
	{
		supportedNames = new List<string>();
		supportedNames.Add(StringResolver.GetString(-436476501));
		supportedNames.Add(StringResolver.GetString(-436476585));
	}

	public TrialLicenseValidator() { }

	public override string Title()
	{
		return StringFormatter.Format(StringResolver.GetString(-436476606), Array.Empty<object>());
	}

	public override string Description()
	{
		return StringResolver.GetString(-436476568);
	}

	public override string LastResultText()
	{
		// Before any validation, resultName is null, so the first supported name is returned.
		return resultName ?? StringResolver.GetString(-436476501);
	}

	public override IList<string> Features()
	{
		return supportedNames;
	}

	public override ValidationResult Validate(Document document)
	{
		resultName = StringResolver.GetString(-436476501);
		if (IsWinCeSupported(document))
		{
			resultName = StringResolver.GetString(-436476585);
			// If the name is missing from the options, the base validation is never called.
			if (!GetOptions().Contains(resultName))
			{
				return ValidationResult.Invalid;
			}
		}

		return base.Validate(document);
	}

	public override ValidationResult ValidateWithFallback(Document document)
	{
		resultName = StringResolver.GetString(-436476501);
		if (IsWinCeSupported(document))
		{
			resultName = StringResolver.GetString(-436476585);
			if (!GetOptions().Contains(resultName))
			{
				return ValidationResult.Invalid;
			}
		}

		return base.ValidateWithFallback(document);
	}

	protected bool IsWinCeSupported(Document document)
	{
		// Both conditions must hold: the platform bit test and a nonzero result from
		// PlatformInfo.GetFlag(4096). The document argument is not used.
		return (Environment.OSVersion.Platform & PlatformID.WinCE) != 0 && PlatformInfo.GetFlag(4096) != 0;
	}

	protected override bool WriteExtras(XmlWriter xmlWriter, XmlWriteContext context)
	{
		// Writes no extra XML and reports success.
		return true;
	}

	protected override bool ReadXml(XmlReader xmlReader)
	{
		// Skips the current element without reading its content.
		return SkipElement(xmlReader);
	}

	public sealed class TrialOptions
	{
		public TrialOptions() { }
	}
}
