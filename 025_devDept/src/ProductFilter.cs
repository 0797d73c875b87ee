using System;
using System.Collections.Generic;

[Serializable]
sealed class ProductFilter : LicenseComponent2
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private DeviceCollection _licensedDevices;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private DeviceCollection _lockedDevices;

	/// <summary>
	/// Change handlers are attached once here, so each list edit is reported through
	/// NotifyItemChanged under that list's own name.
	/// </summary>
	public ProductFilter()
	{
		this._licensedDevices = new DeviceCollection();
		this._licensedDevices.AddChangedHandler(new ChangeEventHandler(OnLicensedDevicesChanged));
		this._lockedDevices = new DeviceCollection();
		this._lockedDevices.AddChangedHandler(new ChangeEventHandler(OnLockedDevicesChanged));
	}

	private void OnLockedDevicesChanged(object sender, CollectionChangeArgs e)
	{
		this.NotifyItemChanged(sender, StringLookup.GetString(1159787108), e);
	}

	private void OnLicensedDevicesChanged(object sender, CollectionChangeArgs e)
	{
		this.NotifyItemChanged(sender, StringLookup.GetString(1159787123), e);
	}

	public override string GetProductCode()
	{
		return Formatter.FormatMessage(StringLookup.GetString(1159787167));
	}

	public override string GetDefaultName()
	{
		return StringLookup.GetString(1159789389);
	}

	public DeviceCollection GetAllowList()
	{
		return _licensedDevices;
	}

	public DeviceCollection GetDenyList()
	{
		return _lockedDevices;
	}

	/// <summary>
	/// The base validation runs only after this machine passes the device check; otherwise the
	/// error is reported against this component.
	/// </summary>
	public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseSession requiredInfo)
	{
		if (IsAllowed(requiredInfo))
		{
			return base.Validate(requiredInfo);
		}
		else
		{
			return requiredInfo.ReportError(StringLookup.GetString(1159787170), this);
		}
	}

	/// <summary>
	/// Deny entries are checked before allow entries, so a machine matching both lists is always
	/// rejected.
	/// </summary>
	protected bool IsAllowed(LicenseSession requiredInfo) 
	{
		WindowsVersion deviceInfo = WindowsVersion.Current();

		foreach (WindowsVersion blockedDeveice in _lockedDevices)
		{
			if (deviceInfo.Matches(blockedDeveice)) { return false; }
		}

		// An empty allow list admits every machine not denied; once it holds any entry, only
		// matching machines pass.
		if(_licensedDevices.Count == 0) {return true;}

		foreach (WindowsVersion licensedDevice in _licensedDevices)
		{
			if (deviceInfo.Matches(licensedDevice)) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Mirrors Validate without reporting an error: a rejected machine yields HardwareMismatch and
	/// the base outcome is not consulted.
	/// </summary>
	public override ValidationStatus GetValidationOutcome(LicenseSession requiredInfo)
	{
		if (IsAllowed(requiredInfo))
		{
			return base.GetValidationOutcome(requiredInfo);
		}
		else
		{
			return ValidationStatus.HardwareMismatch;
		}
	}

	protected override bool ReadSpecificContent(System.Xml.XmlReader reader)
	{
		// Both lists are emptied first so a read replaces the stored devices rather than adding to
		// them, including when the element is empty.
		this._lockedDevices.Clear();
		this._licensedDevices.Clear();

		// A self-closing element has no children and no end tag, so one Read moves past it and
		// leaves both lists empty.
		if (reader.IsEmptyElement) { reader.Read(); return true; }

		reader.Read();
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				string name = reader.Name;
				if (name == StringLookup.GetString(1159787215))
				{
					if (!readDevices(this._licensedDevices, reader)) { return false; }
					// Each branch consumes its whole child element, so the loop continues without
					// an extra Read.
					continue;
				}
				else if (name == StringLookup.GetString(1159787229))
				{
					if (!readDevices(this._lockedDevices, reader)) { return false; }
					continue;
				}
				else if (name == StringLookup.GetString(1159765095))
				{
					if (!ReadChild(reader)) { return false; }
					continue;
				}
				else
				{
					// Unrecognised child elements are skipped as a unit so later known elements
					// are still read.
					reader.Skip();
					continue;
				}
			}
			else
			{
				// A non-start node here is the parent's end tag; reading past it leaves the reader
				// after this element for the caller.
				reader.Read(); break;
			}
		}
		return true;
	}
	/// <summary>
	/// Reads one device-list element into the given collection, leaving the reader after its end
	/// tag. Returns false as soon as one device fails to read, keeping the devices already added.
	/// </summary>
	static private bool readDevices(DeviceCollection devices, System.Xml.XmlReader reader)
	{
		if (reader.IsEmptyElement) { reader.Read(); return true; }

		reader.Read();
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				if (reader.Name == StringLookup.GetString(1159787246))
				{
					WindowsVersion device = new WindowsVersion();
					if (!device.ReadXml(reader)) { return false; }
					devices.Add(device);
				}
				else
				{
					reader.Skip();
				}
			}
			else
			{
				// Consumes the list's end tag, matching the empty-element case above.
				reader.Read(); break;
			}
		}
		return true;
	}

	protected override bool WriteSpecificContent(System.Xml.XmlWriter writer, SaveOptions context)
	{
		// Empty lists are not written; on reading back, a missing list leaves that collection
		// empty, giving the same result.
		if(this._licensedDevices.Count > 0)
		{
			writer.WriteStartElement(StringLookup.GetString(1159787215));
			foreach (WindowsVersion device in _licensedDevices)
			{
				if(!device.WriteXml(writer)) { return false; }
			}
			writer.WriteEndElement();
		}
		if (this._lockedDevices.Count > 0)
		{
			writer.WriteStartElement(StringLookup.GetString(1159787229));
			foreach (WindowsVersion device in _lockedDevices)
			{
				if (! device.WriteXml(writer)) { return false; }
			}
			writer.WriteEndElement();
		}
		return true;
	}

	/// <summary>
	/// The base component is cleared before both device lists.
	/// </summary>
	protected internal override void Clear2()
	{
		base.Clear2();

		this._licensedDevices.Clear2();
		this._lockedDevices.Clear2();
	}

}
