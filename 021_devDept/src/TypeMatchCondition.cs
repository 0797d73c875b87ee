/*
 * Grants a license only to matching types. A bitmask selects patterns from a feature store, and
 * CheckLicense succeeds when the validator's target type matches a selected pattern, or, with
 * searchCallers set, any distinct non-core type on its creation stack trace does. Patterns
 * containing a comma are compared with assembly-qualified names, and others with full names. A
 * pattern that starts with a given prefix tests only the exact type; otherwise base types are
 * walked too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Xml;

internal sealed class TypeMatchCondition : ProductFeatures
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool searchCallers;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool excludeExternal;

	public TypeMatchCondition()
	{
	}

	public override string DisplayName()
	{
		return Translator.Translate(StringResolver.Lookup(966179826), new object[0]);
	}

	public override string SettingsKey()
	{
		return StringResolver.Lookup(966152361);
	}

	public bool GetSearchCallers()
	{
		return this.searchCallers;
	}

	public void SetSearchCallers(bool value)
	{
		this.vsb();
		if (this.searchCallers != value)
		{
			this.searchCallers = value;
			this.vrc(StringResolver.Lookup(966179807));
		}
	}

	public bool GetExcludeExternal()
	{
		return this.excludeExternal;
	}

	public void SetExcludeExternal(bool value)
	{
		this.vsb();
		if (this.excludeExternal != value)
		{
			this.excludeExternal = value;
			this.vrc(StringResolver.Lookup(966156829));
		}
	}

	public override string FlagNames()
	{
		// wei yields an index or -1. Example: index 0 with "Ns.Widget, Asm" or "Ns.Widget" returns
		// "Widget", -1 returns null, and index 2 formats the number 3.
		int index = this.GetFeatureStore().wei();
		if (index == -1)
		{
			return null;
		}
		if (index == 0)
		{
			string text = this.GetFeatureStore()[index];
			int end = text.IndexOf(',');
			int dot;
			if (end == -1)
			{
				end = text.Length;
				dot = text.LastIndexOf('.');
			}
			else
			{
				dot = text.LastIndexOf('.', end);
			}
			if (dot == -1)
			{
				return text;
			}
			return text.Substring(dot + 1, end - dot - 1);
		}
		return string.Format(StringResolver.Lookup(966179750), index + 1);
	}

	protected override ComponentDescriptor CreateFeatureStore()
	{
		return new ComponentDescriptor(31, StringResolver.Lookup(966152361));
	}

	protected override bool CheckLicense(LicenseValidator2 validator, bool report)
	{
		for (int i = 0; i < this.GetFeatureStore().Count; i++)
		{
			// Bit i of GetFlags enables pattern i. Example: flags 5, binary 101, test patterns 0
			// and 2.
			if (((int)this.GetFlags() & 1 << i) != 0)
			{
				string pattern = this.GetFeatureStore()[i];
				bool qualified = pattern.IndexOf(',') > -1;
				if (this.MatchesType(pattern, validator.GetTargetType(), validator, qualified))
				{
					return true;
				}
				if (this.searchCallers)
				{
					foreach (Type caller in this.GetCallerTypes(validator))
					{
						if (this.MatchesType(pattern, caller, validator, qualified))
						{
							return true;
						}
					}
				}
			}
		}
		if (report)
		{
			// The error is reported only when every enabled pattern fails and report is true.
			validator.ReportError(StringResolver.Lookup(966160579), this, new object[] { validator.GetTargetType() });
		}
		return false;
	}

	private IEnumerable<Type> GetCallerTypes(LicenseValidator2 validator)
	{
		StackTrace trace = validator.GetCreationTrace();
		List<string> seen = new List<string>();
		for (int i = 0; i < trace.FrameCount; i++)
		{
			MethodBase method = trace.GetFrame(i).GetMethod();
			if (method == null)
			{
				continue;
			}
			Type type = method.DeclaringType;
			// Frames without a method or declaring type, and types from the assembly that defines
			// object, are skipped; repeats are removed by assembly-qualified name.
			if (type == null || type.Assembly == null || type.Assembly == typeof(object).Assembly)
			{
				continue;
			}
			string name = type.AssemblyQualifiedName;
			if (seen.Contains(name))
			{
				continue;
			}
			seen.Add(name);
			yield return type;
		}
	}

	private bool MatchesType(string pattern, Type type, LicenseValidator2 validator, bool qualified)
	{
		if (pattern.StartsWith(StringResolver.Lookup(966179766)))
		{
			// The first character is stripped, and only the given type is tested, without walking
			// base types.
			if (this.MatchesTypeName(pattern.Substring(1), type, qualified))
			{
				return true;
			}
		}
		else
		{
			for (Type current = type; current != null; current = current.BaseType)
			{
				if (this.MatchesTypeName(pattern, current, qualified))
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool MatchesTypeName(string pattern, Type type, bool qualified)
	{
		// With excludeExternal set, a type whose assembly has a location that fails
		// VerifyStrongName never matches.
		if (this.excludeExternal && type.Assembly.Location != null && !CallerGuard.VerifyStrongName(type.Assembly.Location))
		{
			return false;
		}
		if (qualified)
		{
			// A match on either the runtime's assembly-qualified name or AssemblyTypeHelper's form
			// is enough.
			if (type.AssemblyQualifiedName == pattern || AssemblyTypeHelper.GetQualifiedName(type) == pattern)
			{
				return true;
			}
		}
		else if (type.FullName == pattern)
		{
			return true;
		}
		return false;
	}

	protected override bool ReadXml(XmlReader reader)
	{
		// Both switches become true only when the attribute equals one particular string, and
		// WriteXml writes them only when true.
		this.searchCallers = reader.GetAttribute(StringResolver.Lookup(966179726)) == StringResolver.Lookup(966142221);
		this.excludeExternal = reader.GetAttribute(StringResolver.Lookup(966179733)) == StringResolver.Lookup(966142221);
		return base.ReadXml(reader);
	}

	protected override bool WriteXml(XmlWriter writer, SerializationContext context)
	{
		if (this.searchCallers)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179726), StringResolver.Lookup(966142221));
		}
		if (this.excludeExternal)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966179733), StringResolver.Lookup(966142221));
		}
		return base.WriteXml(writer, context);
	}
}
