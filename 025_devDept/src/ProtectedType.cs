using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using ZaltaVex.Licensing.v5;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Milling;
using devDept.Geometry;

internal sealed class ProtectedType : LicenseComponent2
{
	private readonly EntryCollection2 names;
	private bool enabled;
	private int priority = -1;

	public ProtectedType()
	{
		names = new EntryCollection2();
		names.AddChangedHandler(new ChangeEventHandler(OnNamesChanged));
	}

	public override string GetProductCode()
	{
		return Formatter.FormatMessage(StringLookup.GetString(1159776706), Array.Empty<object>());
	}

	public EntryCollection2 GetNames()
	{
		return names;
	}

	public override string GetDefaultName()
	{
		return StringLookup.GetString(1159789393);
	}

	/// <summary>
	/// The specific title is shown only when exactly one name is present and it resolves. Otherwise
	/// the subtitle shows the count, including zero.
	/// </summary>
	public override string GetSubtitle()
	{
		if (names.Count == 1)
		{
			LicenseComponent2 license = GetLicense().GetLicenses()[names[0]];
			if (license != null)
				return string.Format(StringLookup.GetString(1159776736), license.GetTitle());
		}

		return string.Format(StringLookup.GetString(1159776752), names.Count);
	}

	public int GetPriority()
	{
		return priority;
	}

	/// <summary>
	/// The writable check runs before the equality test, so even a no-op set on a read-only
	/// component is checked. An unchanged value raises no change notification.
	/// </summary>
	public void SetPriority(int value)
	{
		EnsureWritable();
		if (priority == value)
			return;

		priority = value;
		NotifyPropertyChanged(StringLookup.GetString(1159790425));
	}

	public bool IsEnabled()
	{
		return enabled;
	}

	public void SetEnabled(bool value)
	{
		EnsureWritable();
		if (enabled == value)
			return;

		enabled = value;
		NotifyPropertyChanged(StringLookup.GetString(1159776257));
	}

	private void OnNamesChanged(object sender, CollectionChangeArgs e)
	{
		NotifyItemChanged(sender, StringLookup.GetString(1159776296), e);
	}

	/// <summary>
	/// A signature save fails with an exception if any grouped name does not resolve to a license
	/// in the same container.
	/// </summary>
	protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions options)
	{
		if (options == SaveOptions.Signature)
		{
			RequireVersion(ActivationLicense.RequiredVersion);
			foreach (string name in names)
			{
				if (GetLicense().GetLicenses()[name] == null)
					throw new LicensingException(StringLookup.GetString(1159776319), new object[] { name });
			}
		}

		// A negative priority means unset, so the attribute is left out. Reading it back yields -1
		// again.
		if (priority >= 0)
			writer.WriteAttributeString(StringLookup.GetString(1159767779), priority.ToString());

		if (enabled)
			writer.WriteAttributeString(StringLookup.GetString(1159776340), StringLookup.GetString(1159758045));

		names.WriteEntries(writer, StringLookup.GetString(1159776296), StringLookup.GetString(1159784015), StringLookup.GetString(1159767779));
		return true;
	}

	/// <summary>
	/// The names are cleared first, so a read always replaces them rather than merging.
	/// </summary>
	protected override bool ReadSpecificContent(XmlReader reader)
	{
		names.Clear();

		string value = reader.GetAttribute(StringLookup.GetString(1159767779));
		priority = value == null ? -1 : SecurityConfig.ParseInt(value);
		enabled = reader.GetAttribute(StringLookup.GetString(1159776340)) == StringLookup.GetString(1159758045);

		if (reader.IsEmptyElement)
		{
			reader.Read();
			return true;
		}

		// Children are read until the first node that is not a start element, normally the closing
		// tag. That node is consumed so the caller continues after this element.
		reader.Read();
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				string name = reader.Name;
				if (name == StringLookup.GetString(1159776296))
				{
					names.ReadEntries(reader, StringLookup.GetString(1159776296), StringLookup.GetString(1159784015), StringLookup.GetString(1159767779), false);
				}
				else if (name == StringLookup.GetString(1159765095))
				{
					if (!ReadChild(reader))
						return false;
				}
				else
				{
					reader.Skip();
				}
			}
			else
			{
				reader.Read();
				break;
			}
		}

		return true;
	}

	protected internal override void Clear2()
	{
		base.Clear2();
		names.Clear2();
	}

	/// <summary>
	/// When enabled, the grouped licenses are reset before the base validation runs, so that
	/// validation already sees them reset.
	/// </summary>
	public override ValidationResult Validate(LicenseSession session)
	{
		if (enabled)
			ResetLicenses(session);

		return base.Validate(session);
	}

	/// <summary>
	/// When not enabled, the reset happens only after the base validation returns Valid; any other
	/// result is returned with the grouped licenses untouched.
	/// </summary>
	public override ValidationResult ValidateInOrder(LicenseSession session)
	{
		ValidationResult result = base.ValidateInOrder(session);
		if (result != ValidationResult.Valid)
			return result;

		if (!enabled)
			ResetLicenses(session);

		return ValidationResult.Valid;
	}

	/// <summary>
	/// Each name must resolve to a license that implements IResetter. A name that doesn't is
	/// reported to the session, and the loop goes on with the remaining names.
	/// </summary>
	private void ResetLicenses(LicenseSession session)
	{
		foreach (string name in names)
		{
			IResetter resetter = GetLicense().GetLicenses()[name] as IResetter;
			if (resetter == null)
				session.ReportError(StringLookup.GetString(1159776355), this, new object[] { name });
			else
				resetter.ResetTo(session, priority);
		}
	}

	/// <summary>
	/// The map's keys are the new components and its values are their sources. Each source name is
	/// translated into the identifier of every new component whose source carries that name. Names
	/// with no match are dropped, and a name matched by several pairs is added once per match.
	/// </summary>
	protected override void UpdateReferences(IDictionary<LicenseComponent2, LicenseComponent2> map)
	{
		LicenseComponent2 source = map[this];
		names.Clear();
		foreach (string name in ((ProtectedType)source).names)
		{
			foreach (KeyValuePair<LicenseComponent2, LicenseComponent2> pair in map)
			{
				if (pair.Value.GetIdentifier() == name)
					names.Add(pair.Key.GetIdentifier());
			}
		}
	}
}
