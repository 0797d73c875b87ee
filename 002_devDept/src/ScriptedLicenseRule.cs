/*
 * Runs a license rule whose checks are either source snippets compiled at run time or references
 * to an existing public static method. Validate and ValidateSecondary both call EnsureCompiled. It
 * builds, once, a generated type that CreateCodeProvider fills with one static method per snippet,
 * in C# or Visual Basic. The result stays in compiledType until a snippet setter or ReadXml clears
 * it. A value that starts with the reference prefix instead names a method, which FindStaticMethod
 * resolves and each slot caches. When CacheAssembly is set, a build-time WriteXml embeds the
 * compiled assembly as Base64, and EnsureCompiled later reloads that assembly from a file before
 * falling back to compiling.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using CodeDom = System.CodeDom;
using ZaltaVex.Licensing.v5;

[Serializable]
internal sealed class ScriptedLicenseRule : ElementBase
{
	public ScriptedLicenseRule()
	{
		// Hooks OnItemsChanged into the property bag, so changes to Items are passed on through
		// albo.
		items.wua(new ResultEventHandler(OnItemsChanged));
	}

	void OnItemsChanged(object sender, CollectionChangedArgs e)
	{
		albo(sender, StringTable.plg(-908933706), e);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	Type compiledType;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string cachedAssemblyData;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	MethodInfo validateMethod;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	MethodInfo validateSecondaryMethod;

	public string Language
	{
		get { return language; }
		set
		{
			alco();
			if (language != value)
			{
				if (value != null)
				{
					var upper = value.ToUpper();
					// Only six names are accepted, compared after ToUpper so case does not matter.
					// They are the same names CreateCodeProvider splits into a C# group and a
					// Visual Basic group. A null value is allowed and selects the default there.
					if (upper != StringTable.plg(-908930250) && upper != StringTable.plg(-908930257) && upper != StringTable.plg(-908930272) && upper != StringTable.plg(-908930283) && upper != StringTable.plg(-908930290) && upper != StringTable.plg(-908930301))
						throw new LicensingException(StringTable.plg(-908930194));
				}
				language = value;
				albp(StringTable.plg(-908930228));
			}
		}
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string language = null;

	public string ValidateCode
	{
		get { return validateCode; }
		set
		{
			alco();
			if (validateCode != value)
			{
				CheckMethodReference(value);
				validateCode = value;
				albp(StringTable.plg(-908930237));
				// Clearing both caches forces a new compilation, and a new embedded assembly, on
				// next use.
				cachedAssemblyData = null;
				compiledType = null;
			}
		}
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string validateCode = null;

	private void CheckMethodReference(string value)
	{
		// A prefixed value must hold a comma with a dot somewhere before it, because
		// FindStaticMethod splits the type, the method name and the assembly at those two
		// positions.
		if (value != null && value.StartsWith(StringTable.plg(-908930136)))
		{
			int p = value.IndexOf(',');
			if (p == -1)
				throw new LicensingException(StringTable.plg(-908930145));
			// LastIndexOf searches backwards from the comma, so only a dot before the comma
			// counts.
			if (value.LastIndexOf('.', p) == -1)
				throw new LicensingException(StringTable.plg(-908930145));
		}

	}

	public string ValidateCodeSecondary
	{
		get { return validateCodeSecondary; }
		set
		{
			alco();
			if (validateCodeSecondary != value)
			{
				CheckMethodReference(value);
				validateCodeSecondary = value;
				albp(StringTable.plg(-908930050));
				cachedAssemblyData = null;
				compiledType = null;
			}
		}
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	string validateCodeSecondary = null;

	public bool CacheAssembly
	{
		get
		{
			return cacheAssembly;
		}
		set
		{
			alco();
			if (cacheAssembly != value)
			{
				cacheAssembly = value;
				albp(StringTable.plg(-908930070));
			}
		}
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	bool cacheAssembly = false;

	public PropertyBag Items
	{
		get { return items; }
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	PropertyBag items = new PropertyBag();

	public override string Description
	{
		get { return ResourceFormatter.vmg(StringTable.plg(-908930095), Array.Empty<object>()); }
	}

	public override string TypeName
	{
		get { return StringTable.plg(-908920871); }
	}

	void EnsureCompiled(bool forBuild)
	{
		if (compiledType == null)
		{
			// When each slot is null or a method reference there is nothing to compile. The object
			// marker set here makes later calls return at once.
			if (validateCode == null || validateCode.StartsWith(StringTable.plg(-908930136)))
			{
				if (validateCodeSecondary == null || validateCodeSecondary.StartsWith(StringTable.plg(-908930136)))
				{
					compiledType = typeof(object);
					return;
				}

			}
			// The embedded assembly is used only at validation time, when data is present and
			// caching is on.
			if (!forBuild && cachedAssemblyData != null && cacheAssembly)
			{
				try
				{
					var buffer = Convert.FromBase64String(cachedAssemblyData);
					string fileName = null;
					// Tries up to four locations in turn and stops at the first one where the file
					// can be created and written. Failures are swallowed and the next location is
					// tried; case 1 is skipped when the domain has no dynamic directory.
					for (int i = 0; i < 4; i++)
					{
						try
						{
							switch (i)
							{
								case 0:
									fileName = Path.GetTempFileName();
									break;

								case 1:
									if (AppDomain.CurrentDomain.DynamicDirectory == null)
										continue;
									fileName = Path.Combine(AppDomain.CurrentDomain.DynamicDirectory, string.Format(StringTable.plg(-908930512), albu()));
									break;

								case 2:
									fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(StringTable.plg(-908930512), albu()));
									break;

								case 3:
									fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), string.Format(StringTable.plg(-908930531), albu()));
									break;
							}
							var file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
							using (file)
							{
								file.Write(buffer, 0, buffer.Length);
								file.Flush();
								file.Close();
							}
							break;
						}
						catch
						{
						}
					}
					// If the expected type is not found, the file is deleted and the code goes on
					// to compile. Any exception in this block also ends up compiling.
					var cachedAssembly = Assembly.LoadFile(fileName);
					compiledType = cachedAssembly.GetType(string.Format(StringTable.plg(-908930558), GetType().Namespace, albu()), false, true);
					if (compiledType != null)
						return;
					File.Delete(fileName);
				}
				catch { }
			}
			// A build uses a fixed 0 suffix, so the embedded type name is stable. At validation
			// time the current tick count is appended, giving each compilation a distinct name.
			var typeName = string.Format(StringTable.plg(-908930455), albu(), forBuild ? 0L : DateTime.Now.Ticks);
			var compileUnit = new CodeDom.CodeCompileUnit();
			var compiler = CreateCodeProvider(compileUnit, typeName).CreateCompiler();
			// References two fixed assemblies plus the one holding this class, so snippets can use
			// LicenseValidator, ScriptedLicenseRule and ProductLicense.
			var cp = new CodeDom.Compiler.CompilerParameters(new[] { StringTable.plg(-908930474), StringTable.plg(-908930489), GetType().Assembly.Location });
			// Output goes to disk only when caching is on and this is a build, because WriteXml
			// then reads the file at compiledType.Assembly.Location. In every other case the
			// assembly stays in memory.
			cp.GenerateInMemory = !cacheAssembly || !forBuild;
			cp.IncludeDebugInformation = false;
			var cr = CodeCompiler.yal(compiler, cp, compileUnit);
			if (cr.Errors.HasErrors)
			{
				// All compiler error texts are joined one per line into the exception details.
				var ex = new LicensingException(StringTable.plg(-908930394));
				var sb = new System.Text.StringBuilder();
				foreach (CompilerError error in cr.Errors)
				{
					sb.Append(error.ErrorText);
					sb.Append(Environment.NewLine);
				}
				ex.SetDetails(sb.ToString());
				throw ex;
			}
			compiledType = cr.CompiledAssembly.GetType(GetType().Namespace + StringTable.plg(-908939513) + typeName, true, true);
		}
	}

	CodeDom.Compiler.CodeDomProvider CreateCodeProvider(CodeDom.CodeCompileUnit compileUnit, string typeName)
	{
		CodeDom.Compiler.CodeDomProvider codeDom = null;
		// A null or empty language falls back to a name from the C# group.
		string codeLanguage = language == null || language.Length == 0 ? StringTable.plg(-908930272) : language;
		string upper = codeLanguage.ToUpper();
		if (upper == StringTable.plg(-908930272) || upper == StringTable.plg(-908930257) || upper == StringTable.plg(-908930250))
		{
			codeDom = new Microsoft.CSharp.CSharpCodeProvider();
		}
		else if (upper == StringTable.plg(-908930283) || upper == StringTable.plg(-908930301) || upper == StringTable.plg(-908930290))
		{
			codeDom = new Microsoft.VisualBasic.VBCodeProvider();
		}
		else
		{
			throw new LicensingException(StringTable.plg(-908930194));
		}
		var ns = new CodeDom.CodeNamespace(GetType().Namespace);
		compileUnit.Namespaces.Add(ns);
		var controllerType = new CodeDom.CodeTypeDeclaration(typeName);
		ns.Types.Add(controllerType);
		CodeDom.CodeMemberMethod method = null;
		if (validateCode != null)
		{
			method = new CodeDom.CodeMemberMethod();
			// This method name is the one Validate later looks up on compiledType and the one
			// ReadXml and WriteXml use for the element.
			method.Name = StringTable.plg(-908930428);
			method.Attributes = CodeDom.MemberAttributes.Public | CodeDom.MemberAttributes.Static;
			method.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(LicenseValidator), StringTable.plg(-908930309)));
			method.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(ScriptedLicenseRule), StringTable.plg(-908950644)));
			method.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(ProductLicense), StringTable.plg(-908919192)));
			// The snippet is inserted verbatim as the method body, so it must be complete
			// statements in the chosen language, including the return of a ValidationResult.
			method.Statements.Add(new CodeDom.CodeSnippetStatement(validateCode));
			method.ReturnType = new CodeDom.CodeTypeReference(typeof(ValidationResult));
			controllerType.Members.Add(method);
		}
		if (validateCodeSecondary != null)
		{
			method = new CodeDom.CodeMemberMethod();
			method.Name = StringTable.plg(-908930327);
			method.Attributes = CodeDom.MemberAttributes.Public | CodeDom.MemberAttributes.Static;
			method.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(LicenseValidator), StringTable.plg(-908930309)));
			method.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(ScriptedLicenseRule), StringTable.plg(-908950644)));
			method.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(ProductLicense), StringTable.plg(-908919192)));
			method.Statements.Add(new CodeDom.CodeSnippetStatement(validateCodeSecondary));
			method.ReturnType = new CodeDom.CodeTypeReference(typeof(ValidationResult));
			controllerType.Members.Add(method);
		}
		return codeDom;
	}

	public override ValidationResult Validate(LicenseValidator method)
	{
		if (validateCode != null)
		{
			// A result other than Valid is returned at once. Valid goes on to the base rule's
			// checks.
			EnsureCompiled(false);
			ValidationResult result;
			if (validateCode.StartsWith(StringTable.plg(-908930136)))
			{
				if (validateMethod == null)
					validateMethod = FindStaticMethod(validateCode);
				// The arguments are the validator, this rule and the value of
				// __nd45f736fabbba7db4fae70d3(), matching the three parameters of the generated
				// methods.
				result = (ValidationResult)validateMethod.Invoke(null, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Public, null, new object[] { method, this, __nd45f736fabbba7db4fae70d3() }, null);
			}
			else
			{
				result = (ValidationResult)compiledType.GetMethod(StringTable.plg(-908930428)).Invoke(null, new object[] { method, this, __nd45f736fabbba7db4fae70d3() });
			}
			if (result != ValidationResult.Valid)
				return result;
		}

		return base.Validate(method);
	}

	static MethodInfo FindStaticMethod(string typeName)
	{
		// The type name is the text from index 8 up to the last dot before the comma. A fixed
		// separator joins it to the text after the comma, and the result is resolved or throws.
		// The method part between the dot and the comma is then looked up as public static,
		// ignoring case.
		var signatureStart = typeName.IndexOf(',');
		var typeStart = typeName.LastIndexOf('.', signatureStart);
		var type = TypeNameResolver.ResolveType(typeName.Substring(8, typeStart - 8) + StringTable.plg(-908930337) + typeName.Substring(signatureStart + 1), true);
		var methodName = typeName.Substring(typeStart + 1, signatureStart - typeStart - 1);
		var method = type.GetMethod(methodName, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Public);
		if (method == null)
			throw new LicensingException(StringTable.plg(-908930145));
		return method;
	}

	public override ValidationResult ValidateSecondary(LicenseValidator method)
	{
		if (validateCodeSecondary != null)
		{
			EnsureCompiled(false);
			ValidationResult result;
			if (validateCodeSecondary.StartsWith(StringTable.plg(-908930136)))
			{
				// Works like Validate but uses its own cached MethodInfo and the secondary method
				// name.
				if (validateSecondaryMethod == null)
					validateSecondaryMethod = FindStaticMethod(validateCodeSecondary);
				result = (ValidationResult)validateSecondaryMethod.Invoke(null, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Public, null, new object[] { method, this, __nd45f736fabbba7db4fae70d3() }, null);
			}
			else
			{
				result = (ValidationResult)compiledType.GetMethod(StringTable.plg(-908930327)).Invoke(null, new object[] { method, this, __nd45f736fabbba7db4fae70d3() });
			}
			if (result != ValidationResult.Valid)
				return result;
		}

		return base.Validate(method);
	}

	protected override bool ReadXml(XmlReader reader)
	{
		// Clears the snippets, the items and the compiled type before reading, so values from an
		// earlier state do not survive. The cache flag is true only when the attribute equals one
		// exact constant.
		validateCode = null;
		validateCodeSecondary = null;
		items.Clear();
		compiledType = null;
		cacheAssembly = reader.GetAttribute(StringTable.plg(-908930345)) == StringTable.plg(-908947495);
		language = reader.GetAttribute(StringTable.plg(-908930754));
		// An empty element has no children: it is consumed and reading succeeds.
		if (reader.IsEmptyElement)
		{
			reader.Read();
			return true;
		}
		reader.Read();
		// Reads child elements until the first node that is not a start element, normally the end
		// tag, which is consumed before the loop ends.
		while (!reader.EOF)
		{
			if (reader.IsStartElement())
			{
				string name = reader.Name;
				if (name == StringTable.plg(-908930428))
				{
					// Read enters the element, ReadString takes its text, including the CDATA that
					// WriteXml writes, and the next Read moves past the end tag.
					reader.Read();
					validateCode = reader.ReadString();
					reader.Read();
				}
				else if (name == StringTable.plg(-908930327))
				{
					reader.Read();
					validateCodeSecondary = reader.ReadString();
					reader.Read();
				}
				else if (name == StringTable.plg(-908933706))
				{
					items.wui(reader);
				}
				else if (name == StringTable.plg(-908950644))
				{
					// If the nested content cannot be read, the whole read fails.
					if (!alcl(reader))
						return false;
				}
				else if (name == StringTable.plg(-908930771))
				{
					reader.Read();
					cachedAssemblyData = reader.ReadString();
					reader.Read();
				}
				else
				{
					// An unknown element moves the reader forward by a single node.
					reader.Read();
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

	protected override bool WriteXml(XmlWriter writer, IXmlContext options)
	{
		if (language != null)
			writer.WriteAttributeString(StringTable.plg(-908930754), language);
		if (cacheAssembly)
			writer.WriteAttributeString(StringTable.plg(-908930345), StringTable.plg(-908947495));
		if (validateCode != null)
		{
			writer.WriteStartElement(StringTable.plg(-908930428));
			// CDATA keeps code that contains markup characters readable on the way back.
			writer.WriteCData(validateCode);
			writer.WriteEndElement();
		}
		if (validateCodeSecondary != null)
		{
			writer.WriteStartElement(StringTable.plg(-908930327));
			writer.WriteCData(validateCodeSecondary);
			writer.WriteEndElement();
		}
		if (items.Count > 0)
			items.wuh(writer, StringTable.plg(-908933706));
		if (cacheAssembly)
		{
			// Only a build with no cached data yet compiles to disk and reads the whole file into
			// Base64. Otherwise the data already held is written.
			if (cachedAssemblyData == null && options == IXmlContext.Build)
			{
				EnsureCompiled(true);
				var file = new FileStream(compiledType.Assembly.Location, FileMode.Open, FileAccess.Read, FileShare.Read);
				using (file)
				{
					var buffer = new byte[file.Length];
					file.Read(buffer, 0, buffer.Length);
					cachedAssemblyData = Convert.ToBase64String(buffer);
				}
			}
			writer.WriteStartElement(StringTable.plg(-908930771));
			writer.WriteString(cachedAssemblyData);
			writer.WriteEndElement();
		}
		return true;
	}

	protected override ViewControl ResolveRule(string type, LicenseValidator validator)
	{
		// Throws when __ne5576d610eb501374ab6144b() returns null; otherwise resolving is left to
		// the base class.
		if (__ne5576d610eb501374ab6144b() == null)
			throw new LicensingException(StringTable.plg(-908930788));
		return base.ResolveRule(type, validator);
	}
}
