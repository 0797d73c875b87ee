/*
 * Describes an operating system by family, edition flags, version and name. It can detect the
 * running system, compare two descriptions and round-trip through XML attributes. GetCurrent runs
 * Detect once under a lock and caches the result in a static field. The setters raise the change
 * handler only when the value differs, and they throw after Lock has been called through
 * IFreezable. Detect, ReadXml and IsCompatibleWith work on the fields directly, so they bypass
 * both the lock and the change events.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using ZaltaVex.Licensing.v5;
using devDept.Diagnostic;

internal sealed class OperatingSystemInfo : IFreezable
{
	public OperatingSystemInfo()
	{
	}

	public void AddChangeHandler(ChangeHandler2 value)
	{
		bool flag;
		// Lock-free subscribe: the new delegate is built from a snapshot and published only if the
		// field still holds that snapshot. Otherwise the loop retries with the newer value, so
		// concurrent adds and removes are not lost.
		do
		{
			ChangeHandler2 handler = this.changeHandler;
			ChangeHandler2 handler2 = (ChangeHandler2)Delegate.Combine(handler, value);
			ChangeHandler2 handler3 = Interlocked.CompareExchange<ChangeHandler2>(ref this.changeHandler, handler2, handler);
			flag = ((object)handler3 == (object)handler);
		}
		while (!flag);
	}

	public void RemoveChangeHandler(ChangeHandler2 value)
	{
		bool flag;
		do
		{
			ChangeHandler2 handler = this.changeHandler;
			ChangeHandler2 handler2 = (ChangeHandler2)Delegate.Remove(handler, value);
			ChangeHandler2 handler3 = Interlocked.CompareExchange<ChangeHandler2>(ref this.changeHandler, handler2, handler);
			flag = ((object)handler3 == (object)handler);
		}
		while (!flag);
	}

	private void OnChanged(string propertyName)
	{
		if (this.changeHandler != null)
		{
			this.changeHandler(this, new ChangeArgs(propertyName, this));
		}
	}

	public Version GetVersion()
	{
		return this.version;
	}

	public void SetVersion(Version value)
	{
		// The lock check comes before the comparison, so a locked object throws even when the
		// value would not change.
		this.CheckNotLocked();
		// Version's equality operators compare by value, so setting an equal Version raises no
		// change.
		if (this.version != value)
		{
			this.version = value;
			this.OnChanged(StringResolver.Lookup(966152007));
		}
	}

	public string GetName()
	{
		return this.name;
	}

	public void SetName(string value)
	{
		this.CheckNotLocked();
		if (this.name != value)
		{
			this.name = value;
			this.OnChanged(StringResolver.Lookup(966158313));
		}
	}

	public OsFamily GetFamily()
	{
		return this.family;
	}

	public void SetFamily(OsFamily value)
	{
		this.CheckNotLocked();
		if (this.family != value)
		{
			this.family = value;
			this.OnChanged(StringResolver.Lookup(966158331));
		}
	}

	public OSEditions GetEditions()
	{
		return this.editions;
	}

	public void SetEditions(OSEditions value)
	{
		this.CheckNotLocked();
		if (this.editions != value)
		{
			this.editions = value;
			this.OnChanged(StringResolver.Lookup(966158281));
		}
	}

	public static OperatingSystemInfo GetCurrent()
	{
		// The outer check skips the lock after the first detection. The inner check stops a second
		// detection when two threads both saw null.
		bool flag = OperatingSystemInfo.current == null;
		if (flag)
		{
			object obj = ContextRegistry.SyncRoot;
			lock (obj)
			{
				bool flag2 = OperatingSystemInfo.current == null;
				if (flag2)
				{
					OperatingSystemInfo.current = OperatingSystemInfo.Detect();
				}
			}
		}
		return OperatingSystemInfo.current;
	}

	private static OperatingSystemInfo Detect()
	{
		OperatingSystemInfo info = new OperatingSystemInfo();
		bool flag = false;
		try
		{
			info.version = new Version(MachineInfo.OsVersion);
			flag = true;
		}
		catch (Exception ex)
		{
			bool flag2 = LicenseValidator2.IsLoggingEnabled();
			if (flag2)
			{
				Logger.Instance.Warn(StringResolver.Lookup(966158279), ex, new object[0]);
			}
			info.version = Environment.OSVersion.Version;
			flag = true;
		}
		finally
		{
			bool flag3 = LicenseValidator2.IsLoggingEnabled();
			if (flag3)
			{
				bool flag4 = flag;
				if (flag4)
				{
					Logger.Instance.Info(StringResolver.Lookup(966158224) + ((info.version != null) ? info.version.ToString() : null), new object[0]);
				}
				else
				{
					Logger.Instance.Error(StringResolver.Lookup(966158161), (Exception)null, new object[0]);
				}
			}
		}
		switch (Environment.OSVersion.Platform)
		{
		case PlatformID.Win32NT:
			// Only NT-platform systems with a major version above 4 call GetVersionEx. Bytes 0 and
			// 1 form the little-endian size field: 28 + 1*256 = 284, the whole buffer. If the call
			// fails, the field is rewritten to 20 + 256 = 276 and the call is retried.
			if (info.version.Major > 4)
			{
				byte[] array = new byte[284];
				array[0] = 28;
				array[1] = 1;
				IntPtr ptr;
				GCHandle gchandle = GCHandle.Alloc(array, GCHandleType.Pinned);
				try
				{
					ptr = gchandle.AddrOfPinnedObject();
					bool flag5 = !NativeMethods.GetVersionEx(ptr);
					if (flag5)
					{
						array[0] = 20;
						array[1] = 1;
						NativeMethods.GetVersionEx(ptr);
					}
				}
				finally
				{
					gchandle.Free();
				}
				// Below major 10, the version is replaced by the major, minor and build numbers at
				// buffer offsets 4, 8 and 12. From 10 up, the version found earlier is kept.
				bool flag6 = info.version.Major < 10;
				if (flag6)
				{
					int i = BitConverter.ToInt32(array, 4);
					int j = BitConverter.ToInt32(array, 8);
					int k = BitConverter.ToInt32(array, 12);
					info.version = new Version(i, j, k);
				}
				byte b = array[282];
				// Byte 282 values 1, 2 and 3 add Workstation, DomainController or Server. Any
				// other value adds none of these.
				switch (b)
				{
				case 1:
					info.editions |= OSEditions.Workstation;
					break;
				case 2:
					info.editions |= OSEditions.DomainController;
					break;
				case 3:
					info.editions |= OSEditions.Server;
					break;
				}
				// Bit 512 of the 16-bit value at offset 280 adds Home. Otherwise Professional is
				// added unless Server or DomainController is set. A Workstation without that bit,
				// or an unlisted byte-282 value, therefore counts as Professional.
				bool flag7 = (BitConverter.ToInt16(array, 280) & 512) != 0;
				if (flag7)
				{
					info.editions |= OSEditions.Home;
				}
				else
				{
					bool flag8 = (info.editions & (OSEditions.Server | OSEditions.DomainController)) != (OSEditions)0;
					if (!flag8)
					{
						info.editions |= OSEditions.Professional;
					}
				}
				// The name is the UTF-16 text starting at offset 20. It ends at the first even
				// offset holding a zero byte, or after 256 bytes if none is found. For example, a
				// zero at offset 30 gives 10 bytes, which is five characters.
				int num = 256;
				for (int l = 20; l < 276; l += 2)
				{
					bool flag9 = array[l] == 0;
					if (flag9)
					{
						num = l - 20;
						break;
					}
				}
				info.name = Encoding.Unicode.GetString(array, 20, num);
				bool flag10 = NativeMethods.GetSystemMetrics(87) != 0;
				if (flag10)
				{
					info.editions |= OSEditions.MediaCenter;
				}
				bool flag11 = NativeMethods.GetSystemMetrics(86) != 0;
				if (flag11)
				{
					info.editions |= OSEditions.TabletPC;
				}
			}
			// Family is picked from the version. 5.0 gives Windows2000, 5.1 XP, and 5.2 XP only
			// with Workstation, else 2003. 6.1 gives Windows7, and 6.2 gives Windows8 or 2012
			// depending on Workstation. Every other 6.x gives Vista or 2008. 10 gives Windows10 or
			// 2016. Any other major, or a 5.x minor above 2, leaves family unchanged.
			switch (info.version.Major)
			{
			case 3:
			case 4:
				info.family = OsFamily.WindowsNT;
				break;
			case 5:
			{
				int minor = info.GetVersion().Minor;
				int num2 = minor;
				if (num2 != 0)
				{
					if (num2 != 1)
					{
						if (num2 == 2)
						{
							bool flag12 = (info.editions & OSEditions.Workstation) != (OSEditions)0;
							if (flag12)
							{
								info.family = OsFamily.WindowsXP;
							}
							else
							{
								info.family = OsFamily.Windows2003;
							}
						}
					}
					else
					{
						info.family = OsFamily.WindowsXP;
					}
				}
				else
				{
					info.family = OsFamily.Windows2000;
				}
				break;
			}
			case 6:
			{
				int minor2 = info.GetVersion().Minor;
				int num3 = minor2;
				if (num3 != 1)
				{
					if (num3 != 2)
					{
						bool flag13 = (info.editions & OSEditions.Workstation) != (OSEditions)0;
						if (flag13)
						{
							info.family = OsFamily.WindowsVista;
						}
						else
						{
							info.family = OsFamily.Windows2008;
						}
					}
					else
					{
						bool flag14 = (info.editions & OSEditions.Workstation) != (OSEditions)0;
						if (flag14)
						{
							info.family = OsFamily.Windows8;
						}
						else
						{
							info.family = OsFamily.Windows2012;
						}
					}
				}
				else
				{
					info.family = OsFamily.Windows7;
				}
				break;
			}
			case 10:
				bool flag15 = (info.editions & OSEditions.Workstation) != (OSEditions)0;
				if (flag15)
				{
					info.family = OsFamily.Windows10;
				}
				else
				{
					info.family = OsFamily.Windows2016;
				}
				break;
			}
			break;
		case PlatformID.Win32Windows:
			info.family = OsFamily.Windows9x;
			break;
		case PlatformID.WinCE:
			info.family = OsFamily.WindowsCE;
			break;
		case PlatformID.Win32S:
			info.family = OsFamily.Windows32s;
			break;
		}
		// SixtyFourBit is set for a 64-bit process, or for a 32-bit process that sees the named
		// environment variable. Otherwise ThirtyTwoBit is set.
		bool flag16 = IntPtr.Size == 8;
		if (flag16)
		{
			info.editions |= OSEditions.SixtyFourBit;
		}
		else
		{
			bool flag17 = Environment.GetEnvironmentVariable(StringResolver.Lookup(966158097)) != null;
			if (flag17)
			{
				info.editions |= OSEditions.SixtyFourBit;
			}
			else
			{
				info.editions |= OSEditions.ThirtyTwoBit;
			}
		}
		return info;
	}

	public bool IsCompatibleWith(OperatingSystemInfo other)
	{
		// The argument acts as the requirement. A family or editions value of zero on either side
		// skips that test, as does a null version on either side.
		bool flag = (int)this.family != 0 && (int)other.family != 0;
		if (flag)
		{
			bool flag2 = this.family != other.family;
			if (flag2)
			{
				return false;
			}
		}
		bool flag3 = (int)this.editions != 0 && (int)other.editions != 0;
		if (flag3)
		{
			// Every defined OSEditions value is used as a mask. The result is false if the
			// argument has any such bit that this object lacks. For example, an argument of
			// Server|SixtyFourBit against this object's Workstation|SixtyFourBit fails on Server.
			foreach (int num in Enum.GetValues(typeof(OSEditions)))
			{
				bool flag4 = ((int)other.editions & num) != 0 && ((int)this.editions & num) == 0;
				if (flag4)
				{
					return false;
				}
			}
		}
		bool flag5 = this.version != null && other.version != null;
		if (flag5)
		{
			bool flag6 = this.version.Major != other.version.Major;
			if (flag6)
			{
				return false;
			}
			// Minor and build are compared only when the argument's value is set (System.Version
			// uses -1 when unset). So an argument of 10.0 matches any 10.0.x build.
			bool flag7 = other.version.Minor > -1 && this.version.Minor != other.version.Minor;
			if (flag7)
			{
				return false;
			}
			bool flag8 = other.version.Build > -1 && this.version.Build != other.version.Build;
			if (flag8)
			{
				return false;
			}
		}
		bool flag9 = other.name != null;
		if (flag9)
		{
			// Names are compared case-insensitively. A null name on this object fails whenever the
			// argument has a name.
			bool flag10 = this.name == null || string.Compare(this.name, other.name, true) != 0;
			if (flag10)
			{
				return false;
			}
		}
		return true;
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder(200);
		switch (this.family)
		{
		case OsFamily.NotSet:
			stringBuilder.Append(StringResolver.Lookup(966158078));
			break;
		case OsFamily.Unknown:
			stringBuilder.Append(StringResolver.Lookup(966158031));
			break;
		case OsFamily.Windows32s:
			stringBuilder.Append(StringResolver.Lookup(966158042));
			break;
		case OsFamily.Windows9x:
			stringBuilder.Append(StringResolver.Lookup(966157996));
			break;
		case OsFamily.WindowsCE:
			stringBuilder.Append(StringResolver.Lookup(966158013));
			break;
		case OsFamily.WindowsNT:
			stringBuilder.Append(StringResolver.Lookup(966157966));
			break;
		case OsFamily.Windows2000:
			stringBuilder.Append(StringResolver.Lookup(966157983));
			break;
		case OsFamily.WindowsXP:
			stringBuilder.Append(StringResolver.Lookup(966157922));
			break;
		case OsFamily.Windows2003:
			stringBuilder.Append(StringResolver.Lookup(966157939));
			break;
		case OsFamily.WindowsVista:
			stringBuilder.Append(StringResolver.Lookup(966157894));
			break;
		case OsFamily.Windows7:
			stringBuilder.Append(StringResolver.Lookup(966157866));
			break;
		case OsFamily.Windows2008:
			stringBuilder.Append(StringResolver.Lookup(966157882));
			break;
		case OsFamily.Windows8:
			stringBuilder.Append(StringResolver.Lookup(966157828));
			break;
		case OsFamily.Windows2012:
			stringBuilder.Append(StringResolver.Lookup(966157844));
			break;
		case OsFamily.Windows10:
			stringBuilder.Append(StringResolver.Lookup(966156798));
			break;
		case OsFamily.Windows2016:
			stringBuilder.Append(StringResolver.Lookup(966156751));
			break;
		default:
			stringBuilder.Append(StringResolver.Lookup(966156713));
			break;
		}
		// Edition words are appended only for family values below 96. The later Server and
		// DomainController check runs for every family.
		bool flag = (int)this.family < 96;
		if (flag)
		{
			bool flag2 = (this.editions & OSEditions.Home) > (OSEditions)0;
			if (flag2)
			{
				stringBuilder.Append(StringResolver.Lookup(966156732));
			}
			bool flag3 = (this.editions & OSEditions.Professional) > (OSEditions)0;
			if (flag3)
			{
				stringBuilder.Append(StringResolver.Lookup(966156680));
			}
			bool flag4 = (this.editions & OSEditions.Server) > (OSEditions)0 || (this.editions & OSEditions.DomainController) > (OSEditions)0;
			if (flag4)
			{
				stringBuilder.Append(StringResolver.Lookup(966156700));
			}
			bool flag5 = (this.editions & OSEditions.TabletPC) > (OSEditions)0;
			if (flag5)
			{
				stringBuilder.Append(StringResolver.Lookup(966156650));
			}
			bool flag6 = (this.editions & OSEditions.MediaCenter) > (OSEditions)0;
			if (flag6)
			{
				stringBuilder.Append(StringResolver.Lookup(966156667));
			}
		}
		bool flag7 = (this.editions & OSEditions.Server) > (OSEditions)0 || (this.editions & OSEditions.DomainController) > (OSEditions)0;
		if (flag7)
		{
			stringBuilder.Append(StringResolver.Lookup(966156700));
		}
		bool flag8 = (this.editions & OSEditions.ThirtyTwoBit) > (OSEditions)0;
		if (flag8)
		{
			stringBuilder.Append(StringResolver.Lookup(966156623));
		}
		bool flag9 = (this.editions & OSEditions.SixtyFourBit) > (OSEditions)0;
		if (flag9)
		{
			stringBuilder.Append(StringResolver.Lookup(966156637));
		}
		bool flag10 = this.name != null && this.name.Length > 0;
		if (flag10)
		{
			stringBuilder.Append(' ');
			stringBuilder.Append(this.name);
		}
		// The version text is appended only when the major number is positive. The minor follows
		// only when set, and the build only when both minor and build are set.
		bool flag11 = this.version != null && this.version.Major > 0;
		if (flag11)
		{
			stringBuilder.Append(StringResolver.Lookup(966156587));
			stringBuilder.Append(this.version.Major);
			bool flag12 = this.version.Minor > -1;
			if (flag12)
			{
				stringBuilder.Append('.');
				stringBuilder.Append(this.version.Minor);
				bool flag13 = this.version.Build > -1;
				if (flag13)
				{
					stringBuilder.Append(StringResolver.Lookup(966156580));
					stringBuilder.Append(this.version.Build);
				}
			}
			stringBuilder.Append(']');
		}
		return stringBuilder.ToString();
	}

	public bool WriteXml(XmlWriter xmlWriter)
	{
		xmlWriter.WriteStartElement(StringResolver.Lookup(966157338));
		// Writes one element. An attribute is written only for a non-zero family or editions
		// value, a version with a positive major, or a non-empty name. Family and editions are
		// written as integers.
		bool flag = (int)this.family != 0;
		if (flag)
		{
			xmlWriter.WriteAttributeString(StringResolver.Lookup(966159365), ((int)this.family).ToString());
		}
		bool flag2 = (int)this.editions != 0;
		if (flag2)
		{
			xmlWriter.WriteAttributeString(StringResolver.Lookup(966159379), ((int)this.editions).ToString());
		}
		bool flag3 = this.version != null && this.version.Major > 0;
		if (flag3)
		{
			xmlWriter.WriteAttributeString(StringResolver.Lookup(966160353), this.version.ToString());
		}
		bool flag4 = this.name != null && this.name.Length > 0;
		if (flag4)
		{
			xmlWriter.WriteAttributeString(StringResolver.Lookup(966160383), this.name);
		}
		xmlWriter.WriteEndElement();
		return true;
	}

	public bool ReadXml(XmlReader xmlReader)
	{
		// Resetting first means any attribute missing from the element leaves its field unset, and
		// name becomes null when absent. The Version constructor throws on malformed text. A
		// single Read then moves the reader past the element.
		this.family = OsFamily.NotSet;
		this.editions = OSEditions.NotSet;
		this.version = null;
		string attribute = xmlReader.GetAttribute(StringResolver.Lookup(966159365));
		bool flag = attribute != null;
		if (flag)
		{
			this.family = (OsFamily)CompatibilityHelper.ParseDigits(attribute);
		}
		attribute = xmlReader.GetAttribute(StringResolver.Lookup(966159379));
		bool flag2 = attribute != null;
		if (flag2)
		{
			this.editions = (OSEditions)CompatibilityHelper.ParseDigits(attribute);
		}
		attribute = xmlReader.GetAttribute(StringResolver.Lookup(966160353));
		bool flag3 = attribute != null;
		if (flag3)
		{
			this.version = new Version(attribute);
		}
		this.name = xmlReader.GetAttribute(StringResolver.Lookup(966160383));
		xmlReader.Read();
		return true;
	}

	void IFreezable.Lock()
	{
		// Once set, locked stays true for the life of the object, and every setter throws from
		// then on.
		this.locked = true;
	}

	private void CheckNotLocked()
	{
		bool flag = this.locked;
		if (flag)
		{
			throw new LocalizedException(StringResolver.Lookup(966140543), new object[] { StringResolver.Lookup(966157338) });
		}
	}

	private bool locked = false;

	private ChangeHandler2 changeHandler;

	private Version version;

	private string name;

	private OsFamily family;

	private OSEditions editions;

	private static OperatingSystemInfo current = null;
}
