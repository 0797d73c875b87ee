namespace ZaltaVex.Licensing.v5 {
	using System;
	using System.IO;
	using System.Text;
	using System.Reflection;
	using System.Runtime;
	using System.CodeDom;
	using System.CodeDom.Compiler;
    using System.Xml;
#if !PocketPC
	using Microsoft.CSharp;
#endif
	using Microsoft.VisualBasic;

#if WindowsCE
#else
	[Serializable]
#endif
	sealed internal class ScriptLimit : LimitBase {
#if WindowsCE
		private Type _compiledScript;
#else
        private Type _compiledScript;
#endif
		private string _precompiledSource;
#if WindowsCE
		private MethodInfo _validateInvoke;
#else
        private MethodInfo _validateInvoke;
#endif
#if WindowsCE
		private MethodInfo _grantedInvoke;
#else
        private MethodInfo _grantedInvoke;
#endif
		private string _language;
		private string _validateScript;
		private string _grantedScript;
		private bool _shouldPreCompile;
		private LimitProperties _properties = new LimitProperties();
		
		#region Constructors (1) 

		public ScriptLimit() : base() {
			_properties.PropertyChanged += new PropertyChangeEventHandler(this.properties_PropertyChanged);
		}
		
		private void properties_PropertyChanged(object sender, PropertyChangeEventArgs e) {
			this.OnPropertyChanged(sender, Magic._664df62134a442e423c55e4029a7dd9f, e);
		}

		#endregion Constructors 

		#region Properties (6) 

		public string Language { 
			get { 
				return _language; 
			} 
			set {
				this.VerifyReadOnly();
				if (_language != value) {
					if (value != null) {
						switch(value.ToUpper()) {
						case Magic._88ddb1e38d3c24fb897e30e7d6e4f05f:
						case Magic._86d0ffa3f7399d129012baf5be35177c:
						case Magic._d96a88a712611c7c66d34164e6f250ab:
						case Magic._d2c50e8117af2964634b118e3c77dc09:
						case Magic._c6ac80d9f7113f0e52cdbed73a85fb9e:
						case Magic._f81ed0f8e63a51758c16b521e55ba0c6:
							break;
						default:
							throw new LicenseException(Magic._d9c5f6e7f8cf0200f2131429b3e0a508);
						}
					}
					_language = value;
					this.OnPropertyChanged(Magic._45f54e7b7c01e681c2fb80f26058beca);
				}
			} 
		}

		public string ValidateScript { 
			get { 
				return _validateScript; 
			} 
			set {
				this.VerifyReadOnly();
				if (_validateScript != value) {
					VerifyFullScript(value);
					_validateScript = value;
					this.OnPropertyChanged(Magic._63fca5022cd2f1dc3d75f368cd2babe8);
					_precompiledSource = null;
					_compiledScript = null;
				}
			} 
		}

		private void VerifyFullScript(string value) {
			if (value != null && value.StartsWith(Magic._c5198d435c2999b9b74ee663f0f0d8c7)) {
				int comma = value.IndexOf(',');
				if (comma == -1) 
					throw new LicenseException(Magic._32bb90e8976aab5298d5da10fe66f21d);
				if (value.LastIndexOf('.', comma) == -1)
					throw new LicenseException(Magic._32bb90e8976aab5298d5da10fe66f21d);
			}
		}

		public string GrantedScript { 
			get { 
				return _grantedScript; 
			} 
			set {
				this.VerifyReadOnly();
				if (_grantedScript != value) {
					VerifyFullScript(value);
					_grantedScript = value;
					this.OnPropertyChanged(Magic._83878c91171338902e0fe0fb97a8c47a);
					_precompiledSource = null;
					_compiledScript = null;
				}
			} 
		}

		public bool ShouldPreCompile { 
			get { 
				return _shouldPreCompile; 
			} 
			set {
				this.VerifyReadOnly();
				if (_shouldPreCompile != value) {
					_shouldPreCompile = value;
					this.OnPropertyChanged(Magic._b37cd03f61a6902f7d21ca01e13fefcd);
				}
			} 
		}

		public LimitProperties Properties { 
			get { 
				return _properties; 
			} 
		}

		#endregion Properties 
		
		#region Methods (5) 

		public override string TypeString { 
			get { return Utilities.GetString("ScriptLimit"); } 
		}

		public override string TypeName { 
			get { return Magic._f2c93d9b1ef5eb9eab81771e2c22aa6b; } 
		}

		private void LoadNewScript(bool forceWrite) {
			if (_compiledScript == null) {
				if ((_validateScript == null || _validateScript.StartsWith(Magic._c5198d435c2999b9b74ee663f0f0d8c7)) && (_grantedScript == null || _grantedScript.StartsWith(Magic._c5198d435c2999b9b74ee663f0f0d8c7))) {
					_compiledScript = typeof(object);
					return;
				}
				if (forceWrite == false && _precompiledSource != null && _shouldPreCompile == true) {
					try {
						byte[] buffer = Convert.FromBase64String(_precompiledSource);
						string file = null;
						for(int i=0;i<4;i++) {
							try {
								switch(i) {
								case 0:
									file = Path.GetTempFileName();
									break;
								case 1:
									if (AppDomain.CurrentDomain.DynamicDirectory == null) continue;
									file = Path.Combine(AppDomain.CurrentDomain.DynamicDirectory, string.Format(Magic._d344838e656a4aba6e2f7354985ea73d, GetLimitId()));
									break;
								case 2:
									file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(Magic._d344838e656a4aba6e2f7354985ea73d, GetLimitId()));
									break;
								case 3:
									file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), string.Format(Magic._b62260060715eec0afe898d83e0f42bf, GetLimitId()));
									break;
								}
								using (FileStream sw = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None)) {
									sw.Write(buffer, 0, buffer.Length);
									sw.Flush();
									sw.Close();
								}
								break;
							}
							catch {}
						}
						Assembly ass = Assembly.LoadFile(file);
						_compiledScript = ass.GetType(string.Format(Magic._b5fbd4877394c079fd57763c9fecd1f5, typeof(ScriptLimit).Namespace, GetLimitId()), false, true);
						if (_compiledScript != null)
							return;
						File.Delete(file);
					}
					catch {}
				}
				string name = string.Format(Magic._526accef5cb5c9775e4a94faa36fe4a4, GetLimitId(), forceWrite == true ? 0 : DateTime.Now.Ticks);
				CodeCompileUnit code = new CodeCompileUnit();
                ICodeCompiler prov = CreateCompileUnit(code, name).CreateCompiler();
				CompilerParameters options = new CompilerParameters(new string[] { Magic._14ed2f5942c623ca951008e160f97612, Magic._6f7a61e7932aaa6339017952aad25eab, typeof(ScriptLimit).Assembly.Location });
				options.GenerateInMemory = _shouldPreCompile == false || forceWrite == false;
				options.IncludeDebugInformation = false;
				CompilerResults res = prov.CompileAssemblyFromDom(options, code);
				if (res.Errors.HasErrors) {
					LicenseException le = new LicenseException(Magic._fe11fd070e7e5a0e709e0a6de7ed9d15);
					StringBuilder sb = new StringBuilder();
					foreach(CompilerError e in res.Errors) {
						sb.Append(e.ErrorText);
						sb.Append(Environment.NewLine);
					}
					le.AdditionalInfo = sb.ToString();
					throw le;
				}
				_compiledScript = res.CompiledAssembly.GetType(typeof(ScriptLimit).Namespace + Magic._4e64f292fb33996741f3f55f41586b33 + name, true, true);
			}
		}
	
		private CodeDomProvider CreateCompileUnit(CodeCompileUnit code, string name) {
			CodeMemberMethod method;
			string upperLanguage = _language;
			if (upperLanguage == null || upperLanguage.Length == 0)
				upperLanguage = Magic._d96a88a712611c7c66d34164e6f250ab;
#pragma warning disable 618
			CodeDomProvider provider = null;
			switch(upperLanguage.ToUpper()) {
			case Magic._d96a88a712611c7c66d34164e6f250ab:
			case Magic._86d0ffa3f7399d129012baf5be35177c:
			case Magic._88ddb1e38d3c24fb897e30e7d6e4f05f:
				provider = new CSharpCodeProvider();
				break;
			case Magic._f81ed0f8e63a51758c16b521e55ba0c6:
			case Magic._d2c50e8117af2964634b118e3c77dc09:
			case Magic._c6ac80d9f7113f0e52cdbed73a85fb9e:
				provider = new VBCodeProvider();
				break;
			default:
				throw new LicenseException(Magic._d9c5f6e7f8cf0200f2131429b3e0a508);
			}
			CodeNamespace space = new CodeNamespace(typeof(ScriptLimit).Namespace);
			code.Namespaces.Add(space);
			CodeTypeDeclaration man = new CodeTypeDeclaration(name);
			space.Types.Add(man);
			method = null;
			if (_validateScript != null) {
				method = new CodeMemberMethod();
				method.Name = Magic._8917a378bf84f4ace0afe15bf1302ab7;
				method.Attributes = MemberAttributes.Static | MemberAttributes.Public;
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LimitsCollection), Magic._1308ea4ba355caa0f8c0df7071107008));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ScriptLimit), Magic._d721dd5052f5a544b535d2df46c1feb2));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(SecureLicense), Magic._19fd61617a0f982069c2efabe8c6b5e1));
				method.Statements.Add(new CodeSnippetStatement(_validateScript));
				method.ReturnType = new CodeTypeReference(typeof(ValidationResult));
				man.Members.Add(method);
			}
			if (_grantedScript != null) { 
				method = new CodeMemberMethod();
				method.Name = Magic._ec2d217df3e05dc4529d2af3e07448c5;
				method.Attributes = MemberAttributes.Static | MemberAttributes.Public;
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(LimitsCollection), Magic._1308ea4ba355caa0f8c0df7071107008));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(ScriptLimit), Magic._d721dd5052f5a544b535d2df46c1feb2));
				method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(SecureLicense), Magic._19fd61617a0f982069c2efabe8c6b5e1));
				method.Statements.Add(new CodeSnippetStatement(_grantedScript));
				method.ReturnType = new CodeTypeReference(typeof(ValidationResult));
				man.Members.Add(method);
			}
			return provider;
		}
#pragma warning restore 618
		public override ValidationResult Validate(LimitsCollection limits) {
			if (_validateScript != null) {
				LoadNewScript(false);
				ValidationResult res;
				if (_validateScript.StartsWith(Magic._c5198d435c2999b9b74ee663f0f0d8c7)) {
					if (_validateInvoke == null)
						_validateInvoke = GetMethod(_validateScript); 
					res = (ValidationResult)_validateInvoke.Invoke(null, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase, null, new object[] { limits, this, ParentLicense }, null);
				}
				else
					res = (ValidationResult)_compiledScript.GetMethod(Magic._8917a378bf84f4ace0afe15bf1302ab7).Invoke(null, new object[] { limits, this, ParentLicense });
				if (res != ValidationResult.Valid)
					return res;
			}
			return base.Validate(limits);
		}

		private static MethodInfo GetMethod(string fullType) {
			int comma = fullType.IndexOf(',');
			int lastdot = fullType.LastIndexOf('.', comma);
			Type type = TypeResolver.GetType(fullType.Substring(8, lastdot - 8) + Magic._24096e72af81b6c83560e473af296757 + fullType.Substring(comma + 1), true);
			string methodname = fullType.Substring(lastdot + 1, comma - lastdot - 1);

			MethodInfo res = type.GetMethod(methodname, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase);
			if (res == null)
				throw new LicenseException(Magic._32bb90e8976aab5298d5da10fe66f21d);
			return res;
		}

		public override ValidationResult IsGranted(LimitsCollection limits) {
			if (_grantedScript != null) {
				LoadNewScript(false);
				ValidationResult res;
				if (_grantedScript.StartsWith(Magic._c5198d435c2999b9b74ee663f0f0d8c7)) {
					if (_grantedInvoke == null)
						_grantedInvoke = GetMethod(_grantedScript); 
					res = (ValidationResult)_grantedInvoke.Invoke(null, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase, null, new object[] { limits, this, this.ParentLicense }, null);
				}
				else
					res = (ValidationResult)_compiledScript.GetMethod(Magic._ec2d217df3e05dc4529d2af3e07448c5).Invoke(null, new object[] { limits, this, this.ParentLicense });
				if (res != ValidationResult.Valid)
					return res;
			}
			return base.Validate(limits);
		}

		protected override bool ReadXml(XmlReader reader) {
			_validateScript = null;
			_grantedScript = null;
			_properties.Clear();
			_compiledScript = null;
			_shouldPreCompile = reader.GetAttribute(Magic._2b029c6200a31472117ebf3e48c90448) == Magic._b475b8ed49b3db1d6cce3ca4f3bb5515;
			_language = reader.GetAttribute(Magic._0ed55c4329e322c43ef58d22508e4f27);
			if (reader.IsEmptyElement) {
				reader.Read();
				return true;
			}
			reader.Read();
			while(!reader.EOF) {
				if (reader.IsStartElement() == true) {
					string name = reader.Name;
					switch(name) {
					case Magic._8917a378bf84f4ace0afe15bf1302ab7:
						reader.Read();
						_validateScript = reader.ReadString();
						reader.Read();
						break;
					case Magic._ec2d217df3e05dc4529d2af3e07448c5:
						reader.Read();
						_grantedScript = reader.ReadString();
						reader.Read();
						break;
					case Magic._664df62134a442e423c55e4029a7dd9f:
						_properties.ReadXml(reader);
						break;
					case Magic._d721dd5052f5a544b535d2df46c1feb2:
						if (!this.ReadContextFilters(reader))
							return false;
						break;
					case Magic._56ac338dc7154f920036a27ca4d83414:
						reader.Read();
						_precompiledSource = reader.ReadString();
						reader.Read();
						break;
					default:
						reader.Read();
						break;
					}
				} 
				else {
					reader.Read();
					break;
				}
			}

			return true;
		}

		protected override bool WriteXml(XmlWriter writer, LicenseFeatures features) {
			if (_language != null)
				writer.WriteAttributeString(Magic._0ed55c4329e322c43ef58d22508e4f27, _language);
			if (_shouldPreCompile == true)
				writer.WriteAttributeString(Magic._2b029c6200a31472117ebf3e48c90448, Magic._b475b8ed49b3db1d6cce3ca4f3bb5515);
			if (_validateScript != null) {
				writer.WriteStartElement(Magic._8917a378bf84f4ace0afe15bf1302ab7);
				writer.WriteCData(_validateScript);
				writer.WriteEndElement();
			}
			if (_grantedScript != null) {
				writer.WriteStartElement(Magic._ec2d217df3e05dc4529d2af3e07448c5);
				writer.WriteCData(_grantedScript);
				writer.WriteEndElement();
			}
			if (_properties.Count > 0)
				_properties.WriteXml(writer, Magic._664df62134a442e423c55e4029a7dd9f);
			if (_shouldPreCompile == true) {
				if (_precompiledSource == null && features == LicenseFeatures.LimitedEncryption) {
					this.LoadNewScript(true);
					using (FileStream src = new FileStream(_compiledScript.Assembly.Location, FileMode.Open, FileAccess.Read, FileShare.Read)) {
						byte[] buffer = new byte[src.Length];
						src.Read(buffer, 0, buffer.Length);
						_precompiledSource = Convert.ToBase64String(buffer);
					}
				}
				writer.WriteStartElement(Magic._56ac338dc7154f920036a27ca4d83414);
				writer.WriteString(_precompiledSource);
				writer.WriteEndElement();
			}
			return true;
		}
		
		protected override CryptoTransform CreateCipher(string nounce, LimitsCollection limits) {
			if (base.License == null)
				throw new LicenseException(Magic._0a977294d8537dcc19b8b816d919acaa);
			return base.CreateCipher(nounce, limits);
		}

		#endregion Methods 
	}
}
