using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Handles language management of UI and resources in an Assembly
/// </summary>
internal sealed class Localizer {

	#region Class Data

	/// <summary>
	/// the default namespace of your resources.
	/// </summary>
	private string baseNamespace;

	/// <summary>
	/// Table that holds resource manager instances per assembly
	/// </summary>
	private Hashtable Resources = new Hashtable();

	/// <summary>
	/// resource managers list (to catch extended assemblies with resourcemanagers)
	/// </summary>
	private readonly System.Collections.Generic.List<System.Reflection.Assembly> ResourceAssemblies = new System.Collections.Generic.List<System.Reflection.Assembly>();

	#endregion Class Data

	#region Constructors and Destructors

	public Localizer() {
	}

	/// <summary>
	/// Constructor that allows you to specify the base namespace explicitly
	/// </summary>
	/// <param name="baseNamespace">The namespace that the resources are stored in</param>
	public Localizer(string baseNamespace) {
		this.baseNamespace = baseNamespace;
	}

	#endregion Constructors and Destructors

	#region Methods and Functions

	/// <summary>
	/// returns the current default resource namespace
	/// </summary>
	/// <returns></returns>
	public string GetResourceBaseName() {
		return baseNamespace;
	}

	/// <summary>
	/// Looks up a localized string for the specified key.
	/// </summary>
	public string Localize(string key, bool bestGuessAssembly, object[] formatParameters) {
		// A null key gives null, while a missing base namespace throws.
		if (key == null) return null;
		CallerGuard.ThrowIfNull(baseNamespace, StringResolver.Lookup(966175123));

		// *** strip leading # if in front
		if (key.Length > 0 && key[0] == '#')
			key = key.Substring(1);


		// *** Use the registered stack trace first
		// *** Don't quit if this fails - fall through to actual code
		LicenseValidator2 app = ContextRegistry.fjf();
		// The registered creation trace is tried first. Any result other than the key itself is
		// taken as a hit, and otherwise the method falls through to the current call stack.
		if (app != null && app.GetCreationTrace() != null) {
			string termOut = TryLookup(key, app.GetCreationTrace(), bestGuessAssembly, formatParameters);
			if (key.Equals(StringResolver.Lookup(966164671)) && termOut != key) {
				termOut = DocumentItem.wgy(termOut);
			}
			if (termOut != key) return termOut;
		}

		// Skipping frame 1 leaves out this method, so frame 0 is the caller.
		System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(1, false);
		return TryLookup(key, st, bestGuessAssembly, formatParameters);

	}

	/// <summary>
	/// method that accepts the actual string lookup logic 
	/// to make it work within different calling modes
	/// </summary>
	/// <param name="key"></param>
	/// <param name="st"></param>
	/// <param name="bestGuess"></param>
	/// <param name="formatParms"></param>
	/// <returns></returns>
	private string TryLookup(string key, System.Diagnostics.StackTrace st, bool bestGuess, object[] formatParms) {
		// A null reference during lookup falls back to returning the key unchanged.
		try {
			return LookupFromStack(key, st, bestGuess, formatParms);
		} catch (NullReferenceException) {
			return key;
		}
	}

	/// <summary>
	/// Get a resource string based on the calling assembly's
	/// default  Resource File (.resx) in the project's root namespace.
	/// </summary>
	/// <param name="key">The name of a resource in the project's default resx</param>
	/// <param name="bestGuessAssembly">Attempt to retrieve values from 
	/// assemblies other than the current assembly. Note that this
	/// may produce undesired results if optimizations are turned on
	/// and code is inlined. If set to false the assembly that is
	/// failing is used.</param>
	/// <param name="formatParms">identify any formatting item within strings to be used with string.format.</param>
	/// <returns>The string resource, or the key if not found</returns>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private string LookupFromStack(string key, System.Diagnostics.StackTrace st, bool bestGuessAssembly, object[] formatParms) {
		System.Reflection.Assembly assembly;
		string baseName;
		int t;
		string result;
		System.Diagnostics.StackFrame[] frames = st.GetFrames();
		// GetFrames runs before the st null check, so a null trace throws before that check is
		// reached.
		if (st == null || frames == null) return key;
		// Without best guess only frame 0, the caller, is searched. Otherwise every frame is
		// searched, from the outermost down to the caller.
		int bestGuessLevel = bestGuessAssembly ? st.FrameCount : 1;
		System.Reflection.Assembly ExecutingAssembly =
			GetFrameAssembly(frames, 0);
		string ExecutingAssemblyName = GetAssemblyBaseName(ExecutingAssembly);

		result = key;

		ArrayList alreadyProcessed = new ArrayList();
		for (t = bestGuessLevel - 1; t >= 0; t--) {
			assembly = null;
			assembly =
					GetFrameAssembly(frames, t);
			if (assembly == null ||
				 alreadyProcessed.Contains(assembly.GetHashCode()))
				continue;
			// Assemblies are tracked by hash code, so each one is searched only once per call.
			alreadyProcessed.Add(assembly.GetHashCode());
			baseName = assembly.FullName;

			// *** Skip dynamic and excluded assemblies
			if (assembly is System.Reflection.Emit.AssemblyBuilder ||
					assembly.GetType().Name == StringResolver.Lookup(966150615) ||
					baseName.StartsWith(StringResolver.Lookup(966150626)) ||
					baseName.StartsWith(StringResolver.Lookup(966132795)) ||
					baseName.StartsWith(StringResolver.Lookup(966150641)) ||
					baseName.StartsWith(StringResolver.Lookup(966150594)) )
				continue;

			result = LookupInAssembly(key,
										ExecutingAssembly,
										assembly,
										ExecutingAssemblyName,
										formatParms);
			if (result != null)
				return result;
		}

		// *** Try any registered assemblies
		foreach (System.Reflection.Assembly ResAssembly2 in ResourceAssemblies) {
			result = LookupInAssembly(key,
										ExecutingAssembly,
										ResAssembly2,
										ExecutingAssemblyName,
										formatParms);
			if (result != null)
				return result;
		}

		// If nothing is found, the key itself is formatted with the parameters. A key with stray
		// braces then throws FormatException.
		if (key != null && formatParms != null && formatParms.Length > 0)
			result = string.Format(key, formatParms);
		else
			result = key;

		return result;
	}

	private string LookupInAssembly(string key,
													System.Reflection.Assembly ExecutingAssembly,
													System.Reflection.Assembly ResAssembly,
													string ExecutingAssemblyName,
													object[] formatParms) {
		string retValue;
		System.Resources.ResourceManager manager;
		// The cache is keyed by assembly hash. A plain object stored there marks an assembly
		// already known to have no resources, so it is not scanned again.
		object _oManager = Resources[ResAssembly.GetHashCode()];
		if (_oManager == null) {

			// *** first try to find a namespace match
			manager = GetResourceManager(baseNamespace, ResAssembly);
			if (manager == null && ExecutingAssembly != null && ExecutingAssembly != ResAssembly)
				manager = GetResourceManager(ExecutingAssemblyName, ResAssembly);

			// *** then try the assembly's own name
			if (manager == null)
				manager = GetResourceManager(GetAssemblyBaseName(ResAssembly), ResAssembly);

			if (manager == null) {
				Resources[ResAssembly.GetHashCode()] = new object();
				return null;
			}
		} else {
			manager = _oManager as System.Resources.ResourceManager;
			if (manager == null)
				return null;
		}

		try {
			retValue = manager.GetString(key);
		} catch (FileNotFoundException) {
			return null;
		} catch (System.Resources.MissingManifestResourceException) {
			return null;
		} catch (System.Exception) {
			return null;
		}

		// A value equal to the key is treated as not found, so the caller goes on to the next
		// assembly.
		if (retValue == key || retValue == null)
			return null;

		if (formatParms == null || formatParms.Length == 0)
			return retValue;

		return string.Format(retValue, formatParms);
	}

	#region Support Methods for the Load methods

	/// <summary>
	/// Returns just the basename of the fully qualifed assembly name (before the first comma)
	/// </summary>
	/// <param name="assembly"></param>
	/// <returns></returns>
	private static string GetAssemblyBaseName(System.Reflection.Assembly assembly) {
		// Assumes FullName contains a comma, otherwise Substring throws. Spaces become
		// underscores, so "My App, Version..." gives "My_App".
		string FullName = assembly.FullName;
		FullName = FullName.Substring(0, FullName.IndexOf(',')).Trim();
		return FullName.Replace(' ', '_');
	}

	/// <summary>
	/// retrieves the calling assembly if stack information is available
	/// </summary>
	/// <param name="frames">stack frames.</param>
	/// <param name="frameLevel">starting frame level</param>
	/// <returns></returns>
	private static System.Reflection.Assembly GetFrameAssembly(System.Diagnostics.StackFrame[] frames,
													 int frameLevel) {
		System.Reflection.Assembly Assembly = null;

		try {
			// *** Get the calling function
			System.Reflection.MethodBase Method = frames[frameLevel].GetMethod();
			if (Method == null || Method.DeclaringType == null)
				return null;

			Assembly = Method.DeclaringType.Assembly;
		} catch {
		}

		return Assembly;
	}

	/// <summary>
	/// Retrieves and optionally creates a resource manager from the specified assembly.
	/// </summary>
	/// <param name="baseName">the base namespace of the resource file</param>
	/// <param name="assembly">The Assembly to load from</param>
	/// <returns></returns>
	private System.Resources.ResourceManager GetResourceManager(string baseName,
											  System.Reflection.Assembly assembly) {
		System.Resources.ResourceManager manager = null;

		foreach (string res in ManifestResourceLister.cos(assembly)) {
			// The 10 is the length of ".resources". The match ignores case and requires baseName
			// to come right before that suffix.
			if (res.Length - 10 >= baseName.Length &&
					string.Compare(res, res.Length - baseName.Length - 10, baseName, 0, baseName.Length, true) == 0) {
				// *** Strip off the .resources suffix
				manager = new System.Resources.ResourceManager(
					  res.Substring(0, res.Length - 10),
					  assembly);
				// Caches the manager as a side effect, even when the caller does not keep it.
				Resources[assembly.GetHashCode()] = manager;
				break;
			}
		}

		return manager;
	}
	#endregion

	/// <summary>
	/// Finds public string properties and fields whose value starts with '#' and replaces them with
	/// the localized text. It can also walk into nested objects.
	/// </summary>
	public void ApplyToObject(object MainObject,
										  bool bestGuessAssembly,
										  bool WalkObjectTree,
										  object[] formatParameters) {

		ArrayList alreadyProcessed = new ArrayList();

		ApplyToObjectCore(MainObject,
									   bestGuessAssembly,
									   WalkObjectTree,
									   alreadyProcessed,
									   null,
									   formatParameters);
	}

	private void ApplyToObjectCore(object MainObject,
									   bool bestGuessAssembly,
									   bool WalkObjectTree,
									   ArrayList AlreadyProcessed,
									   string TypeName,
									   object[] formatParameters) {
		// The processed list is shared across the whole walk, so cycles and shared objects are
		// visited only once.
		if (MainObject == null || AlreadyProcessed.Contains(MainObject))
			return;

		AlreadyProcessed.Add(MainObject);

		string Value;

		// Deal with member fields
		System.Type objParmMember = MainObject.GetType();
		System.Reflection.MemberInfo[] Members =
				objParmMember.GetMembers(System.Reflection.BindingFlags.GetProperty |
										 System.Reflection.BindingFlags.GetField |
										 System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

		object[] ParameterNull = new object[0];
		foreach (System.Reflection.MemberInfo MemberInfo in Members) {
			System.Reflection.PropertyInfo Info =
				MemberInfo as System.Reflection.PropertyInfo;
			if (Info != null) {
				if (Info.PropertyType == typeof(string) &&
					Info.CanWrite && Info.CanRead) // String
				{
					Value = Info.GetValue(MainObject, ParameterNull) as string;

					if (Value != null && Value.Length > 1 && Value[0] == '#') {

						// Parse out the Description
						string Parms = Value.Substring(1);
						Value = Localize(Parms,
										  bestGuessAssembly,
										  formatParameters);

						// Assign the value
						if (Value != Parms)
							Info.SetValue(MainObject, Value, ParameterNull);
					}
				}
				continue;
			}

			System.Reflection.FieldInfo FInfo =
				MemberInfo as System.Reflection.FieldInfo;
			if (FInfo != null && FInfo.FieldType == typeof(string)) // String in Field
			{
				Value = FInfo.GetValue(MainObject) as string;
				if (Value != null && Value.Length > 1 && Value[0] == '#') {

					// Parse out the Description
					string Parms = Value.Substring(1);
					Value = Localize(Parms,
									  bestGuessAssembly,
									  formatParameters);

					// Assign the value
					if (Value != Parms)
						FInfo.SetValue(MainObject, Value);
				}
				continue;
			}
		}

		// *** Now walk every property that 'looks' like an object
		if (WalkObjectTree) {
			foreach (System.Reflection.MemberInfo MemberInfo in Members) {
				System.Reflection.PropertyInfo Info = MemberInfo as System.Reflection.PropertyInfo;

				// If it's a type we specified look at it            
				if (Info != null && Info.CanRead) {
					// Value types and strings are not walked into. Getter exceptions are
					// swallowed, so one failing member does not stop the walk.
					if (Info.PropertyType.IsValueType ||
						Info.PropertyType == typeof(string))
						continue;

					try {
						object otry = Info.GetValue(MainObject, ParameterNull);
						ApplyToValue(bestGuessAssembly,
												 AlreadyProcessed,
												 TypeName,
												 formatParameters,
												 otry);

					} catch
					{
					};
					continue;
				}

				System.Reflection.FieldInfo FInfo = MemberInfo as System.Reflection.FieldInfo;
				if (FInfo != null && !FInfo.FieldType.IsValueType &&
					FInfo.FieldType != typeof(string))
				{
					try {
						object otry = FInfo.GetValue(MainObject);
						ApplyToValue(bestGuessAssembly,
										   AlreadyProcessed,
										   TypeName,
										   formatParameters,
										   otry);
					} catch
					{
					};
					continue;
				}
			}
		}
	}

	private void ApplyToValue(bool bestGuessAssembly,
										   ArrayList AlreadyProcessed,
										   string TypeName,
										   object[] formatParameters,
										   object otry) {
		// Collections are walked element by element, and each element is walked in turn. The type
		// name filter checks the collection's own type, not the element's.
		if (otry is System.Collections.IEnumerable) {
			foreach (object CollObject in ((System.Collections.IEnumerable)otry)) {
				if (otry != null) {

					if (TypeName == null ||
						IsOfTypeName(otry.GetType(), TypeName)) {

						ApplyToObjectCore(CollObject,
												bestGuessAssembly,
												true,
												AlreadyProcessed,
												TypeName,
												formatParameters);
					}
				}
			}
		} else {
			if (otry != null) {
				if (TypeName == null ||
					IsOfTypeName(otry.GetType(), TypeName)) {
					ApplyToObjectCore(otry,
											bestGuessAssembly,
											true,
											AlreadyProcessed,
											TypeName,
											formatParameters);
				}
			}
		}
	}

	/// <summary>
	/// Matches on the short type name anywhere up the base chain, but System.Object itself is never
	/// matched.
	/// </summary>
	private static bool IsOfTypeName(System.Type Type, string TypeName) {
		while (Type != null) {
			if (Type.Name == TypeName)
				return true;

			Type = Type.BaseType;
			if (Type == typeof(System.Object))
				break;
		}
		return false;
	}

	/// <summary>
	/// This routine loads all string properties of #XXXXXXXX format
	/// and replaces them from the specified string table.
	/// </summary>
	/// <param name="MainControl"></param>
	/// <param name="WalkControlTree"></param>
	public void ApplyToControl(
					Control MainControl,
					bool bestGuessAssembly,
					bool WalkControlTree,
					object[] formatParameters) {
		System.Collections.ArrayList AlreadyProcessed = new ArrayList();
		ApplyToControlCore(MainControl,
									   bestGuessAssembly,
									   WalkControlTree,
									   formatParameters,
									   AlreadyProcessed);
	}

	/// <summary>
	/// internal recursive method to handle setting strings
	/// </summary>
	/// <param name="MainControl"></param>
	/// <param name="WalkControlTree"></param>
	/// <param name="AlreadyProcessed"></param>
	private void ApplyToControlCore(
					Control MainControl,
					bool bestGuessAssembly,
					bool WalkControlTree,
					object[] formatParameters,
					System.Collections.ArrayList AlreadyProcessed) {
		if (MainControl == null || AlreadyProcessed.Contains(MainControl))
			return;


		// The Text is replaced with the lookup result even when no translation is found, in which
		// case the '#' is dropped.
		if (IsLocalizationKey(MainControl.Text))
			MainControl.Text = Localize(MainControl.Text.Substring(1),
													  bestGuessAssembly,
													  formatParameters);

		dje_z2G7SS42WJ3GT4X9XWV2UTR3NERRMTH4QFZ_ejd pc = MainControl as dje_z2G7SS42WJ3GT4X9XWV2UTR3NERRMTH4QFZ_ejd;
		if (pc != null) {
			if (IsLocalizationKey(pc.wzr))
				pc.wzr = Localize(pc.wzr.Substring(1),
															  bestGuessAssembly,
															  formatParameters);
		}

		// A control is marked as processed only when the tree is walked.
		if (!WalkControlTree)
			return;

		AlreadyProcessed.Add(MainControl);

		foreach (Control TControl in MainControl.Controls) {
			ApplyToControlCore(TControl,
										   bestGuessAssembly,
										   true,
										   formatParameters,
										   AlreadyProcessed);
		}

		// *** Deal with ListView columns
		System.Windows.Forms.ListView lv = MainControl as System.Windows.Forms.ListView;
		if (lv != null) {
			// Column headers are looked up with their full text, without removing a '#'.
			foreach (System.Windows.Forms.ColumnHeader Header in lv.Columns)
				Header.Text = Localize(Header.Text,
										bestGuessAssembly,
										formatParameters);
		}
	}

	/// <summary>
	/// Checks to see if this is a string reference.
	/// </summary>
	/// <param name="input"></param>
	/// <returns></returns>
	public static bool IsLocalizationKey(string input) {
		// Needs at least one character after '#', so "#" alone is not a key.
		if (input != null && input.Length > 1 && input[0] == '#')
			return true;

		return false;
	}
	/// <summary>
	/// Adds an additional assembly
	/// </summary>
	/// <param name="Assembly"></param>
	/// <returns></returns>
	public bool AddResourceAssembly(System.Reflection.Assembly Assembly, string baseName) {
		// Falls back to the default namespace when baseName is null. The assembly is registered
		// only if a matching resource is found.
		System.Resources.ResourceManager manager =
			GetResourceManager(baseName ?? GetResourceBaseName(), Assembly);
		if (manager != null) {
			Resources[Assembly.GetHashCode()] = manager;
			ResourceAssemblies.Add(Assembly);
			return true;
		}
		return false;
	}
	#endregion Methods and Functions

}
