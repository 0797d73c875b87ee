using System;
using System.Collections.Generic;

internal sealed class TypeFilterSettings : FeatureSet
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	bool includeSubclasses = false;
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	bool checkAssemblyLocation = false;

	public TypeFilterSettings() : base()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetProductCode()
	{
		return Formatter.FormatMessage(StringLookup.GetString(1159728935));
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetDefaultName()
	{
		return StringLookup.GetString(1159789679);
	}

	public bool GetIncludeSubclasses()
	{
		return includeSubclasses;
	}

	public void SetIncludeSubclasses(bool value)
	{
		EnsureWritable();
		if (includeSubclasses == value)
		{
			return;
		}

		includeSubclasses = value;
		NotifyPropertyChanged(StringLookup.GetString(1159728964));
	}

	public bool GetCheckAssemblyLocation()
	{
		return checkAssemblyLocation;
	}

	public void SetCheckAssemblyLocation(bool value)
	{
		EnsureWritable();
		if (checkAssemblyLocation == value)
		{
			return;
		}

		checkAssemblyLocation = value;
		NotifyPropertyChanged(StringLookup.GetString(1159777761));
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override string GetSubtitle()
	{
		int bit = GetFlagTable().GetLastDifferentSegment();
		if (bit == -1)
		{
			return null;
		}

		// Only bit 0 is shown as a short type name: the text between the last '.' and the first
		// ','. Other bits are shown by their 1-based number.
		if (bit == 0)
		{
			string name = GetFlagTable()[bit];
			int end = name.IndexOf(',');
			int dot;
			if (end == -1)
			{
				end = name.Length;
				dot = name.LastIndexOf('.');
			}
			else
			{
				dot = name.LastIndexOf('.', end);
			}

			if (dot == -1)
			{
				return name;
			}

			return name.Substring(dot + 1, end - dot - 1);
		}

		return string.Format(StringLookup.GetString(1159728979), bit + 1);
	}

	protected override FlagNameTable CreateFlagTable()
	{
		return new FlagNameTable(31, StringLookup.GetString(1159789679));
	}

	/// <summary>
	/// A set bit selects a table pattern. The check passes if the target type matches, or, with
	/// subclasses enabled, any distinct non-core type on the creation stack matches. A pattern
	/// containing ',' is matched against assembly-qualified names.
	/// </summary>
	protected override bool CheckFlags(LicenseSession session, bool report)
	{
		for (int bit = 0; bit < GetFlagTable().Count; bit++)
		{
			if (((int)GetFlagBits() & 1 << bit) != 0)
			{
				string pattern = GetFlagTable()[bit];
				bool qualified = pattern.IndexOf(',') > -1;
				if (MatchesType(pattern, session.GetTargetType(), session, qualified) == true)
				{
					return true;
				}

				if (includeSubclasses == true)
				{
					foreach (System.Type callerType in GetCallerTypes(session))
					{
						if (MatchesType(pattern, callerType, session, qualified) == true)
						{
							return true;
						}
					}
				}
			}
		}

		if (report == true)
		{
			session.ReportError(StringLookup.GetString(1159775110), this, new object[] { session.GetTargetType() });
		}

		return false;
	}

	/// <summary>
	/// Yields each declaring type once, keyed by assembly-qualified name. Frames without a method,
	/// and types from the core library assembly, are skipped.
	/// </summary>
	private System.Collections.Generic.IEnumerable<System.Type> GetCallerTypes(LicenseSession session)
	{
		System.Diagnostics.StackTrace trace = session.GetCreationTrace();
		System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
		for (int frame = 0; frame < trace.FrameCount; frame++)
		{
			System.Reflection.MethodBase method = trace.GetFrame(frame).GetMethod();
			if (method == null)
			{
				continue;
			}

			System.Type type = method.DeclaringType;
			if (type == null || type.Assembly == null || type.Assembly == typeof(object).Assembly)
			{
				continue;
			}

			string name = type.AssemblyQualifiedName;
			if (seen.Contains(name) == true)
			{
				continue;
			}

			seen.Add(name);
			yield return type;
		}
	}

	private bool MatchesType(string pattern, System.Type type, LicenseSession session, bool qualified)
	{
		// With the prefix, the pattern after its first character must match this exact type.
		// Without it, the type and each base type up the chain are tried.
		if (pattern.StartsWith(StringLookup.GetString(1159728995)) == true)
		{
			if (MatchesExactType(pattern.Substring(1), type, qualified) == true)
			{
				return true;
			}
		}
		else
		{
			for (System.Type current = type; current != null; current = current.BaseType)
			{
				if (MatchesExactType(pattern, current, qualified) == true)
				{
					return true;
				}
			}
		}

		return false;
	}

	private bool MatchesExactType(string name, System.Type type, bool qualified)
	{
		// When location checking is on, a type whose assembly file fails strong-name verification
		// never matches, whatever its name.
		if (checkAssemblyLocation == true && type.Assembly.Location != null && CallerGuard.VerifyStrongName(type.Assembly.Location) == false)
		{
			return false;
		}

		if (qualified == true)
		{
			if (type.AssemblyQualifiedName == name || TypeResolver.QualifiedName(type) == name)
			{
				return true;
			}
		}
		else
		{
			if (type.FullName == name)
			{
				return true;
			}
		}

		return false;
	}

	protected override bool WriteSpecificContent(System.Xml.XmlWriter writer, SaveOptions options)
	{
		if (includeSubclasses == true)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159729019), StringLookup.GetString(1159758045));
		}

		if (checkAssemblyLocation == true)
		{
			writer.WriteAttributeString(StringLookup.GetString(1159729026), StringLookup.GetString(1159758045));
		}

		return base.WriteSpecificContent(writer, options);
	}

	protected override bool ReadSpecificContent(System.Xml.XmlReader reader)
	{
		includeSubclasses = reader.GetAttribute(StringLookup.GetString(1159729019)) == StringLookup.GetString(1159758045);
		checkAssemblyLocation = reader.GetAttribute(StringLookup.GetString(1159729026)) == StringLookup.GetString(1159758045);
		return base.ReadSpecificContent(reader);
	}
}
