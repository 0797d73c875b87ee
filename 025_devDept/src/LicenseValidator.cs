/*
 * Runs license checks written as source code. Validate and Evaluate text is wrapped into static
 * methods of a generated class and compiled with CodeDom, unless the text starts with "runtime:",
 * in which case it names an existing public static method that is found by reflection. ResolveType
 * compiles lazily on first use and keeps the type in _cType, and the source setters clear that
 * type and the stored assembly text so the next call builds again. When caching is on,
 * WriteSpecificContent compiles to disk and saves the assembly bytes as Base64 in a SessionData
 * element, which ReadSpecificContent restores so that ResolveType can reload them instead of
 * compiling. Validate and ValidateInOrder run the user code first and reach the base validation
 * only when it returns Valid.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Reflection;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using ZaltaVex.Licensing.v5;

/// <summary>
/// Provide source code to be compiled and executed at runtime.
/// </summary>
[Serializable()]
internal sealed class LicenseValidator : AttributedElement
{
    // Fields
    private Type _cType;
    /// <summary>
    /// Base64 text of a compiled assembly. It is filled when saving with caching on or when a
    /// SessionData element is read, and is cleared by both source setters.
    /// </summary>
    private string _cTextKey;
    /// <summary>
    /// Set on the first Validate call for a "runtime:" reference and reused by later calls.
    /// </summary>
    private MethodInfo _cMethod;
    private MethodInfo _cMethodEvaluate;
    private string _ReservedLanguage;
    private string _SourceCodeValidate;
    private string _SourceCodeEvaluate;
    /// <summary>
    /// Caching flag, read from and written to the "cache" attribute.
    /// </summary>
    private bool _cCache;
    /// <summary>
    /// Items serialized under the "Constraints" element; changes to them are forwarded as a change
    /// of this element.
    /// </summary>
    private ObservableStringDictionary _referencedItems = new ObservableStringDictionary();

    public LicenseValidator()
    {
        // Subscribes so that edits to the dictionary raise change notifications on this element.
        _referencedItems.AddItemChangedHandler(new ChangeEventHandler(OnReferencedItemsChanged));
    }

    private void OnReferencedItemsChanged(object sender, CollectionChangeArgs e)
    {
        NotifyItemChanged(sender, "Constraints", e);
    }

    /// <summary>
    /// Specifies the language of source code.<para>Possible values are: C# or VB. If the attribute is omitted, C# is assumed.</para>
    /// </summary>
    /// <returns>The source code language</returns>
    public string GetLanguage()
    {
        return _ReservedLanguage;
    }

    public void SetLanguage(string value)
    {
        // Runs before the equality test, so it is called even when the value does not change.
        EnsureWritable();
        if (_ReservedLanguage != value)
        {
            if (value != null)
            {
                switch (value.ToUpper())
                {
                    case "C#":
                    case "C#.NET":
                    case "CSHARP":
                    case "VB":
                    case "VB.NET":
                    case "VISUALBASIC":
                        break;
                    default:
                        throw new LicensingException("Specified source code language is not recognized.");
                }
            }
            _ReservedLanguage = value;
            NotifyPropertyChanged("Language");
        }
    }

    /// <summary>
    /// Source code in Validate method.
    /// </summary>
    /// <returns>The source code</returns>
    /// <remarks>This source code must simply return the value 'eval.Invalid' if the constrait is not satisfied at validation time.</remarks>
    public string GetValidateSource()
    {
        return _SourceCodeValidate;
    }

    public void SetValidateSource(string value)
    {
        this.EnsureWritable();
        if (_SourceCodeValidate != value)
        {
            // Checks the format before storing, so a malformed reference throws and the previous
            // text is kept.
            CheckSourceCodeReference(value);
            _SourceCodeValidate = value;
            NotifyPropertyChanged("SourceCodeValidate");
            // Dropping the stored assembly and the resolved type forces ResolveType to compile
            // again and makes the next save produce fresh SessionData.
            _cTextKey = null;
            _cType = null;
        }
    }

    private void CheckSourceCodeReference(string value)
    {
        // A reference must look like "runtime:Foo.Bar.Run,Lib": it needs a comma and a dot
        // somewhere before that comma. Plain source text is not checked at all.
        if (value != null && value.StartsWith("runtime:"))
        {
            int Position = value.IndexOf(',');
            if (Position == -1)
                throw new LicensingException("Specified runtime file isn't recognized.");
            // LastIndexOf with a start index searches backward from the comma, so only dots to its
            // left count.
            if ((value.LastIndexOf('.', Position) == -1))
                throw new LicensingException("Specified runtime file isn't recognized.");
        }
    }

    /// <summary>
    /// Source code in Evaluate method.
    /// </summary>
    /// <returns>The source code</returns>
    /// <remarks>This source code must simply return the value 'eval.Invalid' if the constrait is not satisfied at validation time.</remarks>
    public string GetCheckSource()
    {
        return _SourceCodeEvaluate;
    }

    public void SetCheckSource(string value)
    {
        this.EnsureWritable();
        if (_SourceCodeEvaluate != value)
        {
            CheckSourceCodeReference(value);
            _SourceCodeEvaluate = value;
            NotifyPropertyChanged("SourceCodeEvaluate");
            _cTextKey = null;
            _cType = null;
        }
    }

    /// <summary>
    /// Specifies whether the compiled source code is stored with the license and reused.
    /// </summary>
    /// <returns>True to allow caching, default is false.</returns>
    public bool GetIsPrecompiled()
    {
        return _cCache;
    }

    public void SetIsPrecompiled(bool value)
    {
        this.EnsureWritable();
        if (_cCache != value)
        {
            _cCache = value;
            NotifyPropertyChanged("Cache");
        }
    }

    /// <summary>
    /// Returns the live dictionary, so changes made through it raise the "Constraints"
    /// notification.
    /// </summary>
    public ObservableStringDictionary GetReferencedItems()
    {
        return _referencedItems;
    }

    public override string GetProductCode()
    {
        return Formatter.FormatMessage("Conversation", Array.Empty<object>());
    }

    public override string GetDefaultName()
    {
        return "http://schemas.zaltavex.com/licensing/claims/2011";
    }

    /// <summary>
    /// Makes sure _cType is set. encryptingSession is true only when called while saving: that
    /// skips reloading the stored assembly, and the class name gets a fixed suffix.
    /// </summary>
    private void ResolveType(bool encryptingSession)
    {
        if (_cType == null)
        {
            // When neither text needs compiling, typeof(object) marks the type as resolved so
            // later calls return at once.
            if ((_SourceCodeValidate == null || _SourceCodeValidate.StartsWith("runtime:")) && (_SourceCodeEvaluate == null || _SourceCodeEvaluate.StartsWith("runtime:")))
            {
                _cType = typeof(object);
                return;
            }
            else
            {
                string tmpPath;
                int i;

                // Stored bytes are reused only when loading, not saving, and only when bytes exist
                // and caching is on.
                if (encryptingSession == false && _cTextKey != null && _cCache)
                {
                    try
                    {
                        // Try to load an existent compiled assembly
                        byte[] Bytes = Convert.FromBase64String(_cTextKey);
                        tmpPath = null;
                        // Tries four target paths in order. The first write that succeeds ends the
                        // loop, and a failed attempt is swallowed so the next path is tried.
                        for (i = 0; i <= 3; i++)
                        {
                            try
                            {
                                switch (i)
                                {
                                    case 0:
                                        tmpPath = System.IO.Path.GetTempFileName();
                                        break;
                                    case 1:
                                        // continue moves on to the next path when the domain has
                                        // no dynamic directory.
                                        if (System.AppDomain.CurrentDomain.DynamicDirectory is null)
                                            continue;
                                        tmpPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.DynamicDirectory, string.Format("{0}.dll", GetIdentifier()));
                                        break;
                                    case 2:
                                        tmpPath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("{0}.dll", GetIdentifier()));
                                        break;
                                    case 3:
                                        tmpPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System), string.Format("{0}.dll", GetIdentifier()));
                                        break;
                                }

                                using (FileStream fs = new FileStream(tmpPath, FileMode.Create, FileAccess.Write, FileShare.None))
                                {
                                    fs.Write(Bytes, 0, Bytes.Length);
                                    fs.Flush();
                                    fs.Close();
                                }
                                // Leaves the for loop once the bytes are on disk.
                                break;
                            }
                            catch
                            {
                            }
                        }

                        // Any exception in this outer block is swallowed, and the method then goes
                        // on to compile from source.
                        Assembly Assembly = System.Reflection.Assembly.LoadFile(tmpPath);

                        // Lookup ignores case and does not throw. When the type is missing, the
                        // file is deleted and compilation follows.
                        _cType = Assembly.GetType(string.Format("{0}.{1}", typeof(LicenseValidator).Namespace, GetIdentifier()), false, true);
                        if (_cType is object)
                            return;
                        System.IO.File.Delete(tmpPath);
                    }
                    catch
                    {
                    }
                }

                // Build up the compile unit
                string fullClassName = string.Format("{0}_{1}", GetIdentifier(), encryptingSession ? 0L : DateTime.Now.Ticks);
                CodeCompileUnit Ccu = new CodeCompileUnit();
                var Cc = getCodeCompiler(Ccu, fullClassName).CreateCompiler();
                // Create compiler parameters
                System.CodeDom.Compiler.CompilerParameters Cp = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", "System.Reflection.dll", typeof(LicenseValidator).Assembly.Location }); // Needs to reference entries assembly to execute callbacks
                // The assembly goes to a file only when caching is on and this is a save. That is
                // the case in which WriteSpecificContent reads its bytes from Assembly.Location.
                Cp.GenerateInMemory = _cCache == false || encryptingSession == false;
                Cp.IncludeDebugInformation = false;
                // Perform the compilation
                System.CodeDom.Compiler.CompilerResults Compiled = Cc.CompileAssemblyFromDom(Cp, Ccu);
                // All compiler errors are joined, one per line, and attached to the thrown
                // exception through SetHelpLink.
                if (Compiled.Errors.HasErrors)
                {
                    // Construct the error message
                    LicensingException Exception = new LicensingException("An undefined exception occurred while compiling the SourceCode.");
                    System.Text.StringBuilder Builder = new System.Text.StringBuilder();
                    foreach (System.CodeDom.Compiler.CompilerError Item in Compiled.Errors)
                    {
                        Builder.Append(Item.ErrorText);
                        Builder.Append(System.Environment.NewLine);
                    }
                    Exception.SetHelpLink(Builder.ToString());
                    throw Exception;
                }

                // Finally, try to get compiled type
                _cType = Compiled.CompiledAssembly.GetType(typeof(LicenseValidator).Namespace + "." + fullClassName, true, true);
            }
        }
    }

    /// <summary>
    /// Returns the provider for the configured language and, as a side effect, adds a namespace
    /// holding one class named normalizedIdentifier to CCU.
    /// </summary>
    private System.CodeDom.Compiler.CodeDomProvider getCodeCompiler(System.CodeDom.CodeCompileUnit CCU, string normalizedIdentifier)
    {
        System.CodeDom.Compiler.CodeDomProvider CodeCompiler = null;
        string language = _ReservedLanguage;
        // No language means C#.
        if (string.IsNullOrEmpty(language))
            language = "C#";
        switch (language.ToUpper())
        {
            case "CSHARP":
            case "C#":
            case "C#.NET":
                {
                    CodeCompiler = new Microsoft.CSharp.CSharpCodeProvider();
                    break;
                }
            case "VISUALBASIC":
            case "VB":
            case "VB.NET":
                {
                    CodeCompiler = new Microsoft.VisualBasic.VBCodeProvider();
                    break;
                }
            default:
                {
                    // This is where a language read from XML, which ReadSpecificContent does not
                    // check, is rejected.
                    throw new LicensingException("Specified source code language is not recognized.");
                }
        }
        {
            // The namespace matches this class's own namespace, so the type lookups in ResolveType
            // find the generated class.
            var withBlock = new System.CodeDom.CodeNamespace(typeof(LicenseValidator).Namespace);
            CCU.Namespaces.Add(withBlock);
            var withBlock1 = new System.CodeDom.CodeTypeDeclaration(normalizedIdentifier);
            withBlock.Types.Add(withBlock1);
            // Each method is emitted only when its source text is not null.
            if (_SourceCodeValidate is object)
            {
                var methodValidate = new CodeMemberMethod()
                {
                    Name = "Validate",
                    Attributes = MemberAttributes.Public | MemberAttributes.Static
                };
                // The parameters entriesCover, eval and controller match, in order, the argument
                // arrays built in Validate and ValidateInOrder.
                methodValidate.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseSession), "entriesCover"));
                methodValidate.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseValidator), "eval"));
                methodValidate.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ActivationLicense), "controller"));
                // The text is inserted verbatim as the method body, so it must return a
                // ValidationResult on every path.
                methodValidate.Statements.Add(new CodeSnippetStatement(_SourceCodeValidate));
                methodValidate.ReturnType = new CodeTypeReference(typeof(ZaltaVex.Licensing.v5.ValidationResult));
                withBlock1.Members.Add(methodValidate);
            }

            if (_SourceCodeEvaluate is object)
            {
                var methodEvaluate = new CodeMemberMethod()
                {
                    Name = "Evaluate",
                    Attributes = MemberAttributes.Public | MemberAttributes.Static
                };
                methodEvaluate.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseSession), "entriesCover"));
                methodEvaluate.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LicenseValidator), "eval"));
                methodEvaluate.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ActivationLicense), "controller"));
                methodEvaluate.Statements.Add(new CodeSnippetStatement(_SourceCodeEvaluate));
                methodEvaluate.ReturnType = new CodeTypeReference(typeof(ZaltaVex.Licensing.v5.ValidationResult));
                withBlock1.Members.Add(methodEvaluate);
            }
        }
        return CodeCompiler;
    }

    /// <summary>
    /// Executes the source code and returns the evaluation result.
    /// </summary>
    /// <param name="entriesCover"> A reference to the current license session.</param>
    /// <returns>The evaluation result.</returns>
    public override ValidationResult Validate(LicenseSession entriesCover)
    {
        // With no Validate source, the user step is skipped and only the base validation runs.
        if (_SourceCodeValidate is object)
        {
            // On the "runtime:" path this call compiles nothing; it only marks the type resolved,
            // unless Evaluate holds code that needs compiling.
            ResolveType(false); // This will load and compile the code
            ValidationResult Ret;
            if (_SourceCodeValidate.StartsWith("runtime:"))
            {
                if (_cMethod is null)
                    _cMethod = getRuntimeMethod(_SourceCodeValidate); // Get the runtime method reference
                // The method is static, so the target is null. The arguments are the session, this
                // element and GetController(), in the declared parameter order.
                Ret = (ValidationResult)_cMethod.Invoke(null, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null, new object[] { entriesCover, this, this.GetController() }, null);
            }
            else
            {
                // Uses an exact, case-sensitive lookup for the generated static Validate method.
                Ret = (ValidationResult)_cType.GetMethod("Validate").Invoke(null, new object[] { entriesCover, this, this.GetController() });
            }

            // If returned value isn't valid, return this value without other checking, otherwise continue my validation
            if (Ret != ValidationResult.Valid)
                return Ret;
        }

        return base.Validate(entriesCover);
    }

    /// <summary>
    /// Splits a reference into type and method. For "runtime:Foo.Bar.Run,Lib", i is the comma and k
    /// the last dot before it. Substring(8) skips the eight-character prefix, so the class name is
    /// "Foo.Bar" plus ".A_Lib", giving "Foo.Bar.A_Lib", and the method is "Run".
    /// </summary>
    private static MethodInfo getRuntimeMethod(string Path)
    {
        int i;
        i = Path.IndexOf(',');
        int k = Path.LastIndexOf('.', i);
        string ClasName = Path.Substring(8, k - 8) + ".A_" + Path.Substring(i + 1);
        Type T = TypeResolver.ResolveType(ClasName, true);
        string MethodName = Path.Substring(k + 1, i - k - 1);
        // Only public static methods are matched, ignoring case. A missing method throws a
        // LicensingException.
        MethodInfo M = T.GetMethod(MethodName, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
        if (M is null)
            throw new LicensingException("Specified runtime file isn't recognized.");
        return M;
    }

    /// <summary>
    /// Executes the source code and evaluates its result.
    /// </summary>
    /// <param name="entriesCover"> A reference to the current license session.</param>
    /// <returns>The evaluation result.</returns>
    public override ValidationResult ValidateInOrder(LicenseSession entriesCover)
    {
        // Works like Validate but runs the Evaluate source and caches its own runtime method in
        // _cMethodEvaluate.
        if (_SourceCodeEvaluate is object)
        {
            ResolveType(false); // This will load and compile the code
            ValidationResult Ret;
            if (_SourceCodeEvaluate.StartsWith("runtime:"))
            {
                if (_cMethodEvaluate is null)
                    _cMethodEvaluate = getRuntimeMethod(_SourceCodeEvaluate); // Get the runtime method reference
                Ret = (ValidationResult)_cMethodEvaluate.Invoke(null, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null, new object[] { entriesCover, this, GetController() }, null);
            }
            else
            {
                // Uses an exact lookup for the generated static Evaluate method.
                Ret = (ValidationResult)_cType.GetMethod("Evaluate").Invoke(null, new object[] { entriesCover, this, GetController() });
            }

            // If returned value isn't valid, return this value without other checking, otherwise continue my evaluation
            if (Ret != ValidationResult.Valid)
                return Ret;
        }

        // Reached only when there is no Evaluate source or it returned Valid.
        return base.Validate(entriesCover);
    }

    protected override bool ReadSpecificContent(XmlReader reader)
    {
        // Clears the source texts, items and type first, so values from an earlier load do not
        // survive.
        _SourceCodeValidate = null;
        _SourceCodeEvaluate = null;
        _referencedItems.Clear();
        _cType = null;
        // Only the exact text "true" turns caching on; any other value, or no attribute, means
        // off.
        this._cCache = reader.GetAttribute("cache") == "true";
        // The language is stored without the check SetLanguage makes.
        this._ReservedLanguage = reader.GetAttribute("language");

        // An empty element has no children: the reader consumes it and stops.
        if (reader.IsEmptyElement)
        {
            reader.Read();
            return true;
        }

        reader.Read();
        // Handles child elements until a node that is not a start element, normally the closing
        // tag, which is consumed before the loop ends.
        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Validate":
                        {
                            reader.Read();
                            // The first Read moves into the element, ReadString collects its text
                            // or CDATA, and the last Read passes the end tag.
                            _SourceCodeValidate = reader.ReadString();
                            reader.Read();
                            break;
                        }
                    case "Evaluate":
                        {
                            reader.Read();
                            _SourceCodeEvaluate = reader.ReadString();
                            reader.Read();
                            break;
                        }
                    case "Constraints":
                        {
                            _referencedItems.ReadXml(reader);
                            break;
                        }
                    case "eval":
                        {
                            // An "eval" child is passed to ReadChild, and its failure aborts the
                            // whole read.
                            if (!ReadChild(reader))
                                return false;
                            break;
                        }
                    case "SessionData":
                        {
                            // Used internally to keep compiled source code, which indeed is constant for a given license
                            reader.Read();
                            // Holds the Base64 assembly text that ResolveType may later reload.
                            _cTextKey = reader.ReadString();
                            reader.Read();
                            break;
                        }
                    default:
                        {
                            // Unknown elements are skipped one node at a time.
                            reader.Read();
                            break;
                        }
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

    protected override bool WriteSpecificContent(XmlWriter writer, SaveOptions mode)
    {
        // Attributes are written before any child element, as XmlWriter requires.
        if (_ReservedLanguage is object)
            writer.WriteAttributeString("language", _ReservedLanguage);
        // Caching is written only when on, which matches the reader's default of off.
        if (_cCache)
            writer.WriteAttributeString("cache", "true");
        if (_SourceCodeValidate is object)
        {
            writer.WriteStartElement("Validate");
            // CDATA keeps characters such as < and & in the source text unescaped.
            writer.WriteCData(_SourceCodeValidate);
            writer.WriteEndElement();
        }

        if (_SourceCodeEvaluate is object)
        {
            writer.WriteStartElement("Evaluate");
            writer.WriteCData(_SourceCodeEvaluate);
            writer.WriteEndElement();
        }

        // An empty dictionary writes no "Constraints" element.
        if (_referencedItems.Count > 0)
            _referencedItems.WriteXml(writer, "Constraints");

        if (_cCache)
        {
            // The assembly is built and captured only in Normal mode when no bytes are held yet;
            // otherwise the text already held is written.
            if (_cTextKey is null && mode == SaveOptions.Normal)
            {
                // When _cType is still unresolved, caching plus a save makes ResolveType write the
                // assembly to a file, whose path Assembly.Location gives.
                ResolveType(true);
                using (FileStream fs = new FileStream(_cType.Assembly.Location, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The whole file is read into one buffer. Convert.ToInt32 throws if the length
                    // exceeds the Int32 range.
                    byte[] Bytes = new byte[Convert.ToInt32(fs.Length)];
                    fs.Read(Bytes, 0, Bytes.Length);
                    _cTextKey = Convert.ToBase64String(Bytes);
                }
            }

            // SessionData is written whenever caching is on, so ReadSpecificContent can restore
            // _cTextKey.
            writer.WriteStartElement("SessionData");
            writer.WriteString(_cTextKey);
            writer.WriteEndElement();
        }
        return true;
    }
}
