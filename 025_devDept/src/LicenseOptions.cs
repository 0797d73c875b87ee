using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class LicenseOptions : AttributedElement
{	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool locked;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string location;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int limit;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool enabled;

	public LicenseOptions()
	{
		this.enabled = true;
	}

	public bool GetEnabled()
	{
		return this.enabled;
	}

	public void SetEnabled(bool value)
	{
		base.EnsureWritable();
		if (this.enabled != value)
		{
			this.enabled = value;
			base.NotifyPropertyChanged(StringLookup.GetString(1159740796));
		}
	}

	public bool GetLocked()
	{
		return this.locked;
	}

	public void SetLocked(bool value)
	{
		base.EnsureWritable();
		if (this.locked != value)
		{
			this.locked = value;
			base.NotifyPropertyChanged(StringLookup.GetString(1159740787));
		}
	}

	public string GetLocation()
	{
		return this.location;
	}

	public void SetLocation(string value)
	{
		base.EnsureWritable();
		if (this.location != value)
		{
			ArgumentGuard.ValidateString(value, true);
			this.location = value;
			base.NotifyPropertyChanged(StringLookup.GetString(1159740827));
		}
	}

	public int GetLimit()
	{
		return this.limit;
	}

	public void SetLimit(int value)
	{
		base.EnsureWritable();
		CallerGuard.ThrowIfLessThan(value, 0, StringLookup.GetString(1159760529));
		if (this.limit != value)
		{
			this.limit = value;
			base.NotifyPropertyChanged(StringLookup.GetString(1159760529));
		}
	}

	[SpecialName]
	public override string GetProductCode()
	{
		return Formatter.FormatMessage(StringLookup.GetString(1159740832), Array.Empty<object>());
	}

	[SpecialName]
	public override string GetDefaultName()
	{
		return StringLookup.GetString(1159789351);
	}

	[SpecialName]
	public override bool HasInvalidDescendant()
	{
		return true;
	}

	public override ValidationResult Validate(LicenseSession session)
	{
		// The stored flag is set only when the handler ran, the environment check reports unsafe,
		// and the option is locked.
		if (this.InvokeHandler(session) && session.IsEnvironmentUnsafe() && this.locked)
		{
			this.SetValue(StringLookup.GetString(1159740871), true, AccessMode.SharedOrUser);
		}
		return base.Validate(session);
	}

	protected override bool ShouldHandle(LicenseSession session)
	{
		if (this.IsFlagged && (this.enabled || this.locked))
		{
			return false;
		}
		if (this.locked && (bool)this.GetValue(StringLookup.GetString(1159740871), false, AccessMode.SharedOrUser))
		{
			return false;
		}
		return true;
	}

	public override ValidationStatus GetValidationOutcome(LicenseSession session)
	{
		if (this.InvokeHandler(session))
		{
			return ValidationStatus.InactiveTrial;
		}
		return base.GetValidationOutcome(session);
	}

	/// <summary>
	/// A missing limit attribute reads as 0. enabled is true unless the attribute equals the
	/// disabled literal, and locked is true only on an exact match.
	/// </summary>
	protected override bool ReadSpecificContent(XmlReader reader)
	{
		this.location = reader.GetAttribute(StringLookup.GetString(1159740891));
		string attribute = reader.GetAttribute(StringLookup.GetString(1159765457));
		if (attribute != null)
		{
			this.limit = SecurityConfig.ParseInt(attribute);
		}
		else
		{
			this.limit = 0;
		}
		this.enabled = (reader.GetAttribute(StringLookup.GetString(1159740896)) != StringLookup.GetString(1159765748));
		this.locked = (reader.GetAttribute(StringLookup.GetString(1159740919)) == StringLookup.GetString(1159758045));
		return base.ReadSpecificContent(reader) && this.ReadChildren(reader);
	}

	/// <summary>
	/// Attributes are written only when they differ from the values that reading applies when they
	/// are absent, so a round trip keeps the same state.
	/// </summary>
	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
	{
		if (this.location != null)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159740891), this.location);
		}
		if (this.limit > 0)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159765457), this.limit.ToString());
		}
		if (!this.enabled)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159740896), StringLookup.GetString(1159765748));
		}
		if (this.locked)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159740919), StringLookup.GetString(1159758045));
		}
		return base.WriteSpecificContent(writer, options);
	}
}
