using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;

internal sealed class StackResourceLocalizer
{
	private string baseName;

	private Hashtable resourceManagers = new System.Collections.Hashtable();

	private readonly System.Collections.Generic.List<Assembly> registeredAssemblies = new System.Collections.Generic.List<Assembly>();

	public StackResourceLocalizer()
	{
	}

	public StackResourceLocalizer(string baseName)
	{
		this.baseName = baseName;
	}

	public string GetBaseName()
	{
		return this.baseName;
	}

	public string Localize(string key, bool searchAllFrames, object[] args)
	{
		if (key == null)
		{
			return null;
		}
		// baseName must be set before any lookup, so the parameterless constructor needs a later
		// way to supply it.
		CallerGuard.ThrowIfNull(this.baseName, StringLookup.GetString(1159740173));
		// A single leading '#' marker is stripped, so "#Title" and "Title" look up the same key.
		if (key.Length > 0 && key[0] == '#')
		{
			key = key.Substring(1);
		}
		LicenseSession session;
		string localized;
		// A trace captured when the current license session was created is searched first. Only if
		// that yields nothing different from the key does the search fall back to the live call
		// stack.
		if ((session = LicenseCache.GetCurrentLicenseContext()) != null && session.GetCreationTrace() != null)
		{
			localized = this.LocalizeSafe(key, session.GetCreationTrace(), searchAllFrames, args);
			if (key.StartsWith(StringLookup.GetString(1159737185)) && localized != key)
			{
				localized = ActivationLicense.MaskKey(localized);
			}
			if (localized != key)
			{
				return localized;
			}
		}
		// Skipping one frame leaves this method out of the trace.
		System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(1, false);
		return this.LocalizeSafe(key, trace, searchAllFrames, args);
	}

	private string LocalizeSafe(string key, StackTrace trace, bool searchAllFrames, object[] args)
	{
		try
		{
			return this.LocalizeFromTrace(key, trace, searchAllFrames, args);
		}
		catch (System.NullReferenceException)
		{
			return key;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private string LocalizeFromTrace(string key, StackTrace trace, bool searchAllFrames, object[] args)
	{
		Assembly frameAssembly;
		string result;
		int frameIndex;
		string fullName;
		System.Diagnostics.StackFrame[] frames = trace.GetFrames();
		if (trace == null || frames == null)
		{
			return key;
		}
		// When not searching all frames, only the frame at index 0 is examined. Frames are walked
		// from the outermost inward, so outer assemblies win over inner ones.
		int frameCount = searchAllFrames ? trace.FrameCount : 1;
		Assembly callerAssembly = GetFrameAssembly(frames, 0);
		string callerName = GetAssemblyName(callerAssembly);
		result = key;
		System.Collections.ArrayList visited = new System.Collections.ArrayList();
		for (frameIndex = frameCount - 1; frameIndex >= 0; frameIndex--)
		{
			frameAssembly = null;
			frameAssembly = GetFrameAssembly(frames, frameIndex);
			// Each assembly is tried at most once per lookup, even if it appears in many frames.
			if (frameAssembly != null && !visited.Contains(frameAssembly.GetHashCode()))
			{
				visited.Add(frameAssembly.GetHashCode());
				fullName = frameAssembly.FullName;
				if (!(frameAssembly is System.Reflection.Emit.AssemblyBuilder) && !(frameAssembly.GetType().Name == StringLookup.GetString(1159734768)) && !fullName.StartsWith(StringLookup.GetString(1159734080)) && !fullName.StartsWith(StringLookup.GetString(1159767332)) && !fullName.StartsWith(StringLookup.GetString(1159740200)) && !fullName.StartsWith(StringLookup.GetString(1159740217)))
				{
					result = this.LookupInAssembly(key, callerAssembly, frameAssembly, callerName, args);
					if (result != null)
					{
						return result;
					}
				}
			}
		}
		foreach (Assembly registered in this.registeredAssemblies)
		{
			result = this.LookupInAssembly(key, callerAssembly, registered, callerName, args);
			if (result != null)
			{
				return result;
			}
		}
		// If nothing matched, the raw key is still formatted with args, so a placeholder in the
		// key is filled in.
		if (key != null && args != null && args.Length > 0)
		{
			return string.Format(key, args);
		}
		return key;
	}

	private string LookupInAssembly(string key, Assembly callerAssembly, Assembly assembly, string callerName, object[] args)
	{
		// Managers are cached per assembly hash code. A plain object is stored as a marker meaning
		// "no resources here", so later lookups for that assembly return null without scanning its
		// resources again.
		object cached = this.resourceManagers[assembly.GetHashCode()];
		ResourceManager manager;
		if (cached == null)
		{
			// The search tries three names in order: the configured base name, then the calling
			// assembly's name (only when it differs from this assembly), then this assembly's own
			// name.
			manager = this.FindResourceManager(this.baseName, assembly);
			if (manager == null && callerAssembly != null && callerAssembly != assembly)
			{
				manager = this.FindResourceManager(callerName, assembly);
			}
			if (manager == null)
			{
				manager = this.FindResourceManager(GetAssemblyName(assembly), assembly);
			}
			if (manager == null)
			{
				this.resourceManagers[assembly.GetHashCode()] = new object();
				return null;
			}
		}
		else
		{
			manager = (cached as ResourceManager);
			if (manager == null)
			{
				return null;
			}
		}
		string text;
		try
		{
			text = manager.GetString(key);
		}
		catch (System.IO.FileNotFoundException)
		{
			return null;
		}
		catch (System.Resources.MissingManifestResourceException)
		{
			return null;
		}
		catch (System.Exception)
		{
			return null;
		}
		// A resource that is missing, or that maps to the key itself, counts as not found, so the
		// caller keeps searching further frames or registered assemblies.
		if (text == key || text == null)
		{
			return null;
		}
		if (args != null && args.Length > 0)
		{
			return string.Format(text, args);
		}
		return text;
	}

	private static string GetAssemblyName(Assembly assembly)
	{
		string name = assembly.FullName;
		// This takes the simple name before the first comma of the full name, with spaces replaced
		// by underscores, e.g. "My Lib, Version=..." becomes "My_Lib".
		name = name.Substring(0, name.IndexOf(',')).Trim();
		return name.Replace(' ', '_');
	}

	private static Assembly GetFrameAssembly(System.Diagnostics.StackFrame[] frames, int index)
	{
		Assembly assembly = null;
		try
		{
			System.Reflection.MethodBase method = frames[index].GetMethod();
			if (method == null || method.DeclaringType == null)
			{
				return null;
			}
			assembly = method.DeclaringType.Assembly;
		}
		catch
		{
		}
		return assembly;
	}

	private ResourceManager FindResourceManager(string name, Assembly assembly)
	{
		ResourceManager manager = null;
		foreach (string resourceName in ResourceNames.GetResourceNames(assembly))
		{
			// The last 10 characters of a manifest name are treated as a fixed suffix. The match
			// is case-insensitive on the part just before that suffix. FindResourceManager also
			// writes to the cache, so a hit here is remembered for the assembly.
			if (resourceName.Length - 10 >= name.Length && string.Compare(resourceName, resourceName.Length - name.Length - 10, name, 0, name.Length, true) == 0)
			{
				manager = new ResourceManager(resourceName.Substring(0, resourceName.Length - 10), assembly);
				this.resourceManagers[assembly.GetHashCode()] = manager;
				break;
			}
		}
		return manager;
	}

	public void LocalizeObject(object target, bool searchAllFrames, bool recursive, object[] args)
	{
		System.Collections.ArrayList visited = new System.Collections.ArrayList();
		this.LocalizeMembers(target, searchAllFrames, recursive, visited, null, args);
	}

	private void LocalizeMembers(object target, bool searchAllFrames, bool recursive, System.Collections.ArrayList visited, string typeFilter, object[] args)
	{
		object value;
		// The visited list stops cycles in the object graph. Each object is processed at most once
		// for each LocalizeObject call.
		if (target == null || visited.Contains(target))
		{
			return;
		}
		visited.Add(target);
		Type type = target.GetType();
		MemberInfo[] members = type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetField | BindingFlags.GetProperty);
		object[] noArgs = new object[]{};
		foreach (MemberInfo member in members)
		{
			System.Reflection.PropertyInfo property = member as System.Reflection.PropertyInfo;
			if (property != null)
			{
				if (property.PropertyType == typeof(string) && property.CanWrite && property.CanRead)
				{
					string text = property.GetValue(target, noArgs) as string;
					// Only strings longer than one character that start with '#' are treated as
					// keys. A lone "#" is left alone. The member is written back only when the
					// lookup changed the text.
					if (text != null && text.Length > 1 && text[0] == '#')
					{
						string key = text.Substring(1);
						text = this.Localize(key, searchAllFrames, args);
						if (!(text == key))
						{
							property.SetValue(target, text, noArgs);
						}
					}
				}
			}
			else
			{
				System.Reflection.FieldInfo field = member as System.Reflection.FieldInfo;
				if (field != null && field.FieldType == typeof(string))
				{
					string fieldText = field.GetValue(target) as string;
					if (fieldText != null && fieldText.Length > 1 && fieldText[0] == '#')
					{
						string fieldKey = fieldText.Substring(1);
						fieldText = this.Localize(fieldKey, searchAllFrames, args);
						if (!(fieldText == fieldKey))
						{
							field.SetValue(target, fieldText);
						}
					}
				}
			}
		}
		if (!recursive)
		{
			return;
		}
		foreach (MemberInfo member in members)
		{
			System.Reflection.PropertyInfo property = member as System.Reflection.PropertyInfo;
			if (property != null && property.CanRead)
			{
				// Value types and strings are not descended into. Getter or field errors are
				// swallowed, so one failing member does not stop the walk.
				if (property.PropertyType.IsValueType || property.PropertyType == typeof(string))
				{
					continue;
				}
				try
				{
					value = property.GetValue(target, noArgs);
					this.LocalizeValue(searchAllFrames, visited, typeFilter, args, value);
				}
				catch
				{
				}
			}
			System.Reflection.FieldInfo field = member as System.Reflection.FieldInfo;
			if (field != null && !field.FieldType.IsValueType && !(field.FieldType == typeof(string)))
			{
				try
				{
					value = field.GetValue(target);
					this.LocalizeValue(searchAllFrames, visited, typeFilter, args, value);
				}
				catch
				{
				}
			}
		}
	}

	private void LocalizeValue(bool searchAllFrames, System.Collections.ArrayList visited, string typeFilter, object[] args, object value)
	{
		if (value is System.Collections.IEnumerable)
		{
			foreach (object item in (System.Collections.IEnumerable)value)
			{
				if (value != null && (typeFilter == null || IsOfTypeName(value.GetType(), typeFilter)))
				{
					this.LocalizeMembers(item, searchAllFrames, true, visited, typeFilter, args);
				}
			}
		}
		else if (value != null && (typeFilter == null || IsOfTypeName(value.GetType(), typeFilter)))
		{
			this.LocalizeMembers(value, searchAllFrames, true, visited, typeFilter, args);
		}
	}

	private static bool IsOfTypeName(Type type, string name)
	{
		while (type != null)
		{
			if (type.Name == name)
			{
				return true;
			}
			type = type.BaseType;
			// The search stops before System.Object, so a filter name of "Object" never matches.
			if (type == typeof(object))
			{
				break;
			}
		}
		return false;
	}

	public static bool IsLocalizationKey(string text)
	{
		if (text != null && text.Length > 1 && text[0] == '#')
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Registered assemblies are searched after the stack frames. With a null name, the base name
	/// is used.
	/// </summary>
	public bool RegisterAssembly(Assembly assembly, string name)
	{
		ResourceManager manager = this.FindResourceManager(name ?? this.GetBaseName(), assembly);
		if (manager != null)
		{
			this.resourceManagers[assembly.GetHashCode()] = manager;
			this.registeredAssemblies.Add(assembly);
			return true;
		}
		return false;
	}
}
