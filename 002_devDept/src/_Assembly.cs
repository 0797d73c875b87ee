static class ValueDispatcher
{
	public static readonly byte LineFeed = 10;
	public static readonly byte? OptionalByte = null;
	
	private static readonly bool fastPathEnabled = false;
	
	private static readonly bool legacyModeEnabled = false;
	
	private static readonly NamedAction defaultHandler = new NamedAction(StringTable.plg(-908918113), new System.Action<OperationContext>(DispatchValue));
	
	public static bool IsFastPathEnabled()
	{
		return fastPathEnabled;
	}
	
	public static bool IsLegacyModeEnabled()
	{
		return legacyModeEnabled;
	}
	
	public static NamedAction GetDefaultHandler()
	{
		return defaultHandler;
	}
	
	public static void DispatchValue(OperationContext context)
	{
		int index = (int)context.iys().yqh();

		foreach (Either<double, NamedAction> item in context.iyd()[index].xlq())
			{
				double value;

				// double
				if (item.__nc674e6171e318afe1637d2e8(out value))
				{
					context.iys().yqj(value);
					continue;
				}

				NamedAction action;

				if (item.__n078bcf3e70929273e6496fcd(out action))
					action.tvv(context);
			}
	}
}

sealed class CharSequenceWrapper
{
	private readonly System.Collections.Generic.IReadOnlyList<char> characters;
	
	public CharSequenceWrapper(System.Collections.Generic.IReadOnlyList<char> characters)
	{
		this.characters = characters;
	}
	
	public System.Collections.Generic.IReadOnlyList<char> GetCharacters()
	{
		return characters;
	}
}

sealed class ItemChain : ListNodeBase
{
	#region Fields
	
	internal System.Collections.Generic.List<ListNodeBase> Items = new System.Collections.Generic.List<ListNodeBase>();
	
	#endregion

	#region Methods
	
	public ItemChain()
	{

	}
	
	#endregion

	public void ClearItems()
	{
		for (int i = 0; i < Items.Count; i++)
			Items[i] = null;

		Items.Clear();

		xwl.Clear();
	}
	
	public ListNodeBase PeekFirst()
	{
		if (xwl.Count > 0)
			return xwl[0];
		else
			return null;
	}
	
	public int CountAdjusted()
	{
		int count = Items.Count;

		if (count > 0)
		{
			if (xwl[0] != Items[0])
				count--;
		}

		return count;
	}
}

sealed class ErrorCodeTable : NameTableBase
{
	static readonly System.ValueTuple<int, string>[] entries = {
		new System.ValueTuple<int, string>(276, StringTable.plg(-908910900)),
		new System.ValueTuple<int, string>(207, StringTable.plg(-908910925)),
		new System.ValueTuple<int, string>(211, StringTable.plg(-908910947)),
		new System.ValueTuple<int, string>(47, StringTable.plg(-908917202)),
		new System.ValueTuple<int, string>(212, StringTable.plg(-908910858)),
		new System.ValueTuple<int, string>(210, StringTable.plg(-908911039)),
		new System.ValueTuple<int, string>(214, StringTable.plg(-908910877)),
		new System.ValueTuple<int, string>(141, StringTable.plg(-908911761)),
		new System.ValueTuple<int, string>(213, StringTable.plg(-908910972)),
		new System.ValueTuple<int, string>(363, StringTable.plg(-908912282)),
		new System.ValueTuple<int, string>(142, StringTable.plg(-908911780)),
		new System.ValueTuple<int, string>(256, StringTable.plg(-908912297)),
		new System.ValueTuple<int, string>(215, StringTable.plg(-908910910)),
		new System.ValueTuple<int, string>(311, StringTable.plg(-908912169)),
		new System.ValueTuple<int, string>(136, StringTable.plg(-908911829)),
		new System.ValueTuple<int, string>(143, StringTable.plg(-908911791)),
		new System.ValueTuple<int, string>(254, StringTable.plg(-908912262)),
		new System.ValueTuple<int, string>(372, StringTable.plg(-908912320)),
		new System.ValueTuple<int, string>(144, StringTable.plg(-908911802)),
		new System.ValueTuple<int, string>(216, StringTable.plg(-908911336)),
		new System.ValueTuple<int, string>(220, StringTable.plg(-908911350)),
		new System.ValueTuple<int, string>(221, StringTable.plg(-908911247)),
		new System.ValueTuple<int, string>(217, StringTable.plg(-908911314)),
		new System.ValueTuple<int, string>(145, StringTable.plg(-908911685)),
		new System.ValueTuple<int, string>(104, StringTable.plg(-908911218)),
		new System.ValueTuple<int, string>(146, StringTable.plg(-908911704)),
		new System.ValueTuple<int, string>(140, StringTable.plg(-908911746)),
		new System.ValueTuple<int, string>(147, StringTable.plg(-908911715)),
		new System.ValueTuple<int, string>(150, StringTable.plg(-908911726)),
		new System.ValueTuple<int, string>(42, StringTable.plg(-908916857)),
		new System.ValueTuple<int, string>(222, StringTable.plg(-908911288)),
		new System.ValueTuple<int, string>(224, StringTable.plg(-908911174)),
		new System.ValueTuple<int, string>(225, StringTable.plg(-908911199)),
		new System.ValueTuple<int, string>(223, StringTable.plg(-908911266)),
		new System.ValueTuple<int, string>(151, StringTable.plg(-908911737)),
		new System.ValueTuple<int, string>(152, StringTable.plg(-908911628)),
		new System.ValueTuple<int, string>(153, StringTable.plg(-908911639)),
		new System.ValueTuple<int, string>(302, StringTable.plg(-908912340)),
		new System.ValueTuple<int, string>(154, StringTable.plg(-908911650)),
		new System.ValueTuple<int, string>(364, StringTable.plg(-908912211)),
		new System.ValueTuple<int, string>(155, StringTable.plg(-908911661)),
		new System.ValueTuple<int, string>(156, StringTable.plg(-908911680)),
		new System.ValueTuple<int, string>(226, StringTable.plg(-908911107)),
		new System.ValueTuple<int, string>(317, StringTable.plg(-908911607)),
		new System.ValueTuple<int, string>(227, StringTable.plg(-908911143)),
		new System.ValueTuple<int, string>(231, StringTable.plg(-908911157)),
		new System.ValueTuple<int, string>(232, StringTable.plg(-908911588)),
		new System.ValueTuple<int, string>(362, StringTable.plg(-908912139)),
		new System.ValueTuple<int, string>(230, StringTable.plg(-908911121)),
		new System.ValueTuple<int, string>(277, StringTable.plg(-908911489)),
		new System.ValueTuple<int, string>(157, StringTable.plg(-908912075)),
		new System.ValueTuple<int, string>(233, StringTable.plg(-908911566)),
		new System.ValueTuple<int, string>(160, StringTable.plg(-908912086)),
		new System.ValueTuple<int, string>(161, StringTable.plg(-908912097)),
		new System.ValueTuple<int, string>(373, StringTable.plg(-908912153)),
		new System.ValueTuple<int, string>(162, StringTable.plg(-908912116)),
		new System.ValueTuple<int, string>(247, StringTable.plg(-908912354)),
		new System.ValueTuple<int, string>(163, StringTable.plg(-908912127)),
		new System.ValueTuple<int, string>(271, StringTable.plg(-908911477)),
		new System.ValueTuple<int, string>(176, StringTable.plg(-908911894)),
		new System.ValueTuple<int, string>(164, StringTable.plg(-908912010)),
		new System.ValueTuple<int, string>(234, StringTable.plg(-908911525)),
		new System.ValueTuple<int, string>(236, StringTable.plg(-908911547)),
		new System.ValueTuple<int, string>(237, StringTable.plg(-908911444)),
		new System.ValueTuple<int, string>(235, StringTable.plg(-908911511)),
		new System.ValueTuple<int, string>(165, StringTable.plg(-908912021)),
		new System.ValueTuple<int, string>(166, StringTable.plg(-908912040)),
		new System.ValueTuple<int, string>(167, StringTable.plg(-908912051)),
		new System.ValueTuple<int, string>(170, StringTable.plg(-908912062)),
		new System.ValueTuple<int, string>(264, StringTable.plg(-908911463)),
		new System.ValueTuple<int, string>(330, StringTable.plg(-908911372)),
		new System.ValueTuple<int, string>(171, StringTable.plg(-908911945)),
		new System.ValueTuple<int, string>(275, StringTable.plg(-908912376)),
		new System.ValueTuple<int, string>(172, StringTable.plg(-908911964)),
		new System.ValueTuple<int, string>(46, StringTable.plg(-908916799)),
		new System.ValueTuple<int, string>(201, StringTable.plg(-908917288)),
		new System.ValueTuple<int, string>(365, StringTable.plg(-908917304)),
		new System.ValueTuple<int, string>(251, StringTable.plg(-908911088)),
		new System.ValueTuple<int, string>(43, StringTable.plg(-908911935)),
		new System.ValueTuple<int, string>(202, StringTable.plg(-908917704)),
		new System.ValueTuple<int, string>(72, StringTable.plg(-908917427)),
		new System.ValueTuple<int, string>(173, StringTable.plg(-908911975)),
		new System.ValueTuple<int, string>(54, StringTable.plg(-908917182)),
		new System.ValueTuple<int, string>(262, StringTable.plg(-908911019)),
		new System.ValueTuple<int, string>(370, StringTable.plg(-908917327)),
		new System.ValueTuple<int, string>(266, StringTable.plg(-908911101)),
		new System.ValueTuple<int, string>(44, StringTable.plg(-908916753)),
		new System.ValueTuple<int, string>(45, StringTable.plg(-908916780)),
		new System.ValueTuple<int, string>(353, StringTable.plg(-908917717)),
		new System.ValueTuple<int, string>(245, StringTable.plg(-908911047)),
		new System.ValueTuple<int, string>(70, StringTable.plg(-908917386)),
		new System.ValueTuple<int, string>(241, StringTable.plg(-908910725)),
		new System.ValueTuple<int, string>(344, StringTable.plg(-908917733)),
		new System.ValueTuple<int, string>(326, StringTable.plg(-908911909)),
		new System.ValueTuple<int, string>(41, StringTable.plg(-908916843)),
		new System.ValueTuple<int, string>(126, StringTable.plg(-908917621)),
		new System.ValueTuple<int, string>(131, StringTable.plg(-908917522)),
		new System.ValueTuple<int, string>(132, StringTable.plg(-908917536)),
		new System.ValueTuple<int, string>(127, StringTable.plg(-908917508)),
		new System.ValueTuple<int, string>(320, StringTable.plg(-908912225)),
		new System.ValueTuple<int, string>(114, StringTable.plg(-908912560)),
		new System.ValueTuple<int, string>(260, StringTable.plg(-908910608)),
		new System.ValueTuple<int, string>(65, StringTable.plg(-908917459)),
		new System.ValueTuple<int, string>(336, StringTable.plg(-908910798)),
		new System.ValueTuple<int, string>(130, StringTable.plg(-908917515)),
		new System.ValueTuple<int, string>(242, StringTable.plg(-908910715)),
		new System.ValueTuple<int, string>(64, StringTable.plg(-908917054)),
		new System.ValueTuple<int, string>(335, StringTable.plg(-908912441)),
		new System.ValueTuple<int, string>(57, StringTable.plg(-908917096)),
		new System.ValueTuple<int, string>(55, StringTable.plg(-908917066)),
		new System.ValueTuple<int, string>(137, StringTable.plg(-908912248)),
		new System.ValueTuple<int, string>(321, StringTable.plg(-908911855)),
		new System.ValueTuple<int, string>(351, StringTable.plg(-908917749)),
		new System.ValueTuple<int, string>(361, StringTable.plg(-908917637)),
		new System.ValueTuple<int, string>(367, StringTable.plg(-908917653)),
		new System.ValueTuple<int, string>(273, StringTable.plg(-908911067)),
		new System.ValueTuple<int, string>(71, StringTable.plg(-908917406)),
		new System.ValueTuple<int, string>(341, StringTable.plg(-908910745)),
		new System.ValueTuple<int, string>(366, StringTable.plg(-908917669)),
		new System.ValueTuple<int, string>(53, StringTable.plg(-908917163)),
		new System.ValueTuple<int, string>(112, StringTable.plg(-908912523)),
		new System.ValueTuple<int, string>(174, StringTable.plg(-908911995)),
		new System.ValueTuple<int, string>(110, StringTable.plg(-908912589)),
		new System.ValueTuple<int, string>(301, StringTable.plg(-908910659)),
		new System.ValueTuple<int, string>(61, StringTable.plg(-908916998)),
		new System.ValueTuple<int, string>(107, StringTable.plg(-908912190)),
		new System.ValueTuple<int, string>(332, StringTable.plg(-908912385)),
		new System.ValueTuple<int, string>(116, StringTable.plg(-908912467)),
		new System.ValueTuple<int, string>(257, StringTable.plg(-908917685)),
		new System.ValueTuple<int, string>(133, StringTable.plg(-908917542)),
		new System.ValueTuple<int, string>(50, StringTable.plg(-908917217)),
		new System.ValueTuple<int, string>(135, StringTable.plg(-908917566)),
		new System.ValueTuple<int, string>(51, StringTable.plg(-908917241)),
		new System.ValueTuple<int, string>(56, StringTable.plg(-908917077)),
		new System.ValueTuple<int, string>(263, StringTable.plg(-908911000)),
		new System.ValueTuple<int, string>(371, StringTable.plg(-908917369)),
		new System.ValueTuple<int, string>(300, StringTable.plg(-908912627)),
		new System.ValueTuple<int, string>(77, StringTable.plg(-908917268)),
		new System.ValueTuple<int, string>(345, StringTable.plg(-908917573)),
		new System.ValueTuple<int, string>(175, StringTable.plg(-908911883)),
		new System.ValueTuple<int, string>(73, StringTable.plg(-908917439)),
		new System.ValueTuple<int, string>(115, StringTable.plg(-908912574)),
		new System.ValueTuple<int, string>(246, StringTable.plg(-908910643)),
		new System.ValueTuple<int, string>(67, StringTable.plg(-908917494)),
		new System.ValueTuple<int, string>(340, StringTable.plg(-908910833)),
		new System.ValueTuple<int, string>(244, StringTable.plg(-908910621)),
		new System.ValueTuple<int, string>(66, StringTable.plg(-908917480)),
		new System.ValueTuple<int, string>(337, StringTable.plg(-908910819)),
		new System.ValueTuple<int, string>(40, StringTable.plg(-908916831)),
		new System.ValueTuple<int, string>(352, StringTable.plg(-908917589)),
		new System.ValueTuple<int, string>(113, StringTable.plg(-908912539)),
		new System.ValueTuple<int, string>(243, StringTable.plg(-908910695)),
		new System.ValueTuple<int, string>(63, StringTable.plg(-908917034)),
		new System.ValueTuple<int, string>(111, StringTable.plg(-908912607)),
		new System.ValueTuple<int, string>(75, StringTable.plg(-908917347)),
		new System.ValueTuple<int, string>(334, StringTable.plg(-908912421)),
		new System.ValueTuple<int, string>(346, StringTable.plg(-908917605)),
		new System.ValueTuple<int, string>(52, StringTable.plg(-908917144)),
		new System.ValueTuple<int, string>(252, StringTable.plg(-908910673)),
		new System.ValueTuple<int, string>(62, StringTable.plg(-908917020)),
		new System.ValueTuple<int, string>(333, StringTable.plg(-908912407)),
		new System.ValueTuple<int, string>(117, StringTable.plg(-908912484)),
		new System.ValueTuple<int, string>(274, StringTable.plg(-908910766)),
		new System.ValueTuple<int, string>(60, StringTable.plg(-908917105)),
		new System.ValueTuple<int, string>(342, StringTable.plg(-908912500)),
	};
	
	static readonly ErrorCodeTable instance = new ErrorCodeTable();
	
	public static ErrorCodeTable GetInstance()
	{
		return instance;
	}
	
	private ErrorCodeTable() : base()
	{
		for (int i = 0; i < entries.Length; i++)
			Add(CodeLookup.ToKey(entries[i].Item1), entries[i].Item2);
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public override string Describe()
	{
		return StringTable.plg(-908893495);
	}
}

sealed class LzwDecoder : IEncryptor
{
	private readonly bool ready = true;
	
	public LzwDecoder() : base()
	{
		
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public bool IsReady()
	{
		return ready;
	}
	
	public byte[] Decode(System.Collections.Generic.IReadOnlyList<byte> data, PdfDictionary parameters, int index)
	{
		PdfDictionary decodeParameters = DecodeFactory.smf(parameters, index);
		int predictor = ParameterReader.mrr(decodeParameters, PdfName.sgf, -1);
		int earlyChange = ParameterReader.mrr(decodeParameters, PdfName.rxs, 1);
		byte[] decoded;

		if (predictor > 1)
		{
			decoded = Decode(data, earlyChange == 1);
			int colors = System.Math.Min(ParameterReader.mrr(decodeParameters, PdfName.rvc, 1), 32);
			int bitsPerComponent = ParameterReader.mrr(decodeParameters, PdfName.rta, 8);
			int columns = ParameterReader.mrr(decodeParameters, PdfName.rve, 1);

			return PredictorUtil.fxn(decoded, predictor, colors, bitsPerComponent, columns);
		}
		else
			return Decode(data, earlyChange == 1);
	}
	
	private static byte[] Decode(System.Collections.Generic.IReadOnlyList<byte> data, bool earlyChange)
	{
		System.Collections.Generic.List<byte> output = new System.Collections.Generic.List<byte>((int)(data.Count * 1.5));
		var table = CreateTable();
		int codeLength = 9;
		int code;
		int previous = -1;
		
		var reader = new CodeReader(data);
		int offset = (!earlyChange) ? 1 : 0;
		
		while ((code = reader.kfv(codeLength)) != 257)
		{
			if (code == 256)
			{
				table = CreateTable();
				previous = -1;
				codeLength = 9;
				continue;
			}
			
			if (table.TryGetValue(code, out var entry)) // in table
			{
				output.AddRange(entry);

				if (previous >= 0 && table.Count < 4096)
				{
					var added = new byte[table[previous].Length + 1];
					System.Array.Copy(table[previous], added, table[previous].Length);
					added[table[previous].Length] = entry[0];
					table[table.Count] = added;

				}

			}
			else
			{
				if (previous < 0 || code != table.Count || table.Count >= 4096)
					break;

				var last = table[previous];
				var added = new byte[last.Length + 1];
				System.Array.Copy(last, added, last.Length);
				added[last.Length] = last[0];
				output.AddRange(added);

				table[table.Count] = added;

			}
			
			previous = code;
			
			if (table.Count >= 2047 + offset)
				codeLength = 12;
			else if (table.Count >= 1023 + offset)
				codeLength = 11;
			else if (table.Count >= 511 + offset)
				codeLength = 10;
			else
				codeLength = 9;

		}
		
		return output.ToArray();
	}
	
	private static System.Collections.Generic.Dictionary<int, byte[]> CreateTable()
	{
		var table = new System.Collections.Generic.Dictionary<int, byte[]>();

		for (int i = 0; i < 256; i++)
			table[i] = new byte[] { (byte)i };

		table[256] = null;
		table[257] = null;

		return table;
	}
}

sealed class LicenseValidator2 : LicenseComponent
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private static readonly System.Collections.Generic.List<string> editions;
	
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string edition;
	
	static LicenseValidator2()
	{
		editions = new System.Collections.Generic.List<string>();
		editions.Add(StringTable.plg(-908927674));
		editions.Add(StringTable.plg(-908927558));
	}
	
	public LicenseValidator2()
	{
		
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public override string GetTypeTag()
	{
		return ResourceFormatter.vmg(StringTable 
			.plg(-908927569), System.Array.Empty<object>());
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public override string GetName2()
	{
		return StringTable.plg(-908927611);
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public override string GetNotes()
	{
		return edition ?? StringTable.plg(-908927674);
	}
	
	[System.Runtime.CompilerServices.SpecialName]
	public override System.Collections.Generic.IList<string> GetWarnings()
	{
		return editions;
	}
	
	public override ZaltaVex.Licensing.v5.ValidationResult Validate(LicenseValidator validator)
	{
		edition = StringTable.plg(-908927674);
		
		if (IsExtendedEditionAvailable(validator))
		{
			edition = StringTable.plg(-908927558);
			
			if (!GetChildren().alwt(edition))
				return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
		}
		
		return base.Validate(validator);
	}
	
	public override ZaltaVex.Licensing.v5.ValidationResult ValidateTree(LicenseValidator validator)
	{
		edition = StringTable.plg(-908927674);
		
		if (IsExtendedEditionAvailable(validator))
		{
			edition = StringTable.plg(-908927558);
			
			if (!GetChildren().alwt(edition))
				return ZaltaVex.Licensing.v5.ValidationResult.Invalid;
		}
		
		return base.ValidateTree(validator);
	}
	
	protected bool IsExtendedEditionAvailable(LicenseValidator validator)
	{
		return (System.Environment.OSVersion.Platform & System.PlatformID.WinCE) != 0 && NativeMethods.hgg(4096) != 0;
	}

	protected override bool WriteXml(System.Xml.XmlWriter writer, IXmlContext context)
	{
		return true;
	}
	
	protected override bool ReadXml(System.Xml.XmlReader reader)
	{
		return ReadChildren(reader);
	}
	
	public sealed class LicenseStub
	{
		public LicenseStub()
		{
		}
	}
}

sealed class MatrixRecord : CachedNode
{
	public CoordinateSet Matrix;
	public Offset3 Position;
	public Offset3 Rotation;
	
	private int matrixId;
	private int positionId;
	private int rotationId;
	
	internal MatrixRecord(int id, string kind, string body, System.Collections.Hashtable registry) : base(id, kind, body, registry)
	{
		matrixId = -1;
		positionId = -1;
		rotationId = -1;

		Resolve();
	}
	
	internal MatrixRecord(double[] matrix, double[] position, double[] rotation)
	{
		Matrix = new CoordinateSet(matrix);
		Position = new Offset3(position);

		if (rotation != null)
			Rotation = new Offset3(rotation);
	}
	
	internal override void Resolve()
	{
		IsActive = false;
		
		switch (Kind)
		{
			case ParseState2.Unparsed:
				string field;
				string text = Body;

				int index = text.IndexOf(StringTable.plg(-908939393));

				while (index > -1)
				{
					text = text.Remove(0, 1);
					index = text.IndexOf(StringTable.plg(-908939393));
				}

				index = text.IndexOf(StringTable.plg(-908939401));

				while (index > -1)
				{
					text = text.Remove(index, 1);
					index = text.IndexOf(StringTable.plg(-908939401));
				}

				field = string.Empty;
				int value;

				ArgumentText.SplitFirstField(ref text, ref field);
				field = field.Trim();
				field = field.Remove(0, 1);

				if (!int.TryParse(field, out value))
					matrixId = -1;
				else
					matrixId = value;

				ArgumentText.SplitFirstField(ref text, ref field);
				field = field.Trim();
				field = field.Remove(0, 1);

				if (!int.TryParse(field, out value))
					positionId = -1;
				else
					positionId = value;

				ArgumentText.SplitFirstField(ref text, ref field);
				field = field.Trim();
				field = field.Remove(0, 1);

				if (!int.TryParse(field, out value))
					rotationId = -1;
				else
					rotationId = value;

				IsActive = false;
				Kind = ParseState2.Parsed;

				break;
			
			case ParseState2.Parsed:
				Matrix = FindById(matrixId, Registry) as CoordinateSet;
				Position = FindById(positionId, Registry) as Offset3;
				Rotation = FindById(rotationId, Registry) as Offset3;

				if (Position == null)
					Position = new Offset3(new double[3]);

				if (Rotation == null)
					Rotation = new Offset3(new double[3]);

				if (Matrix != null && Position != null && Rotation != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}

				break;
			
			case ParseState2.Resolved:
				IsActive = true;
				break;
		}
	}
	
	internal int Emit()
	{
		double[] values = Matrix.pra();
		string text, line;
		double[] rotation;
		double[] position = Position.tqz;
		int matrixIndex = CoordinateSet.prc(values);
		int positionIndex = 0;

		WriteVector(position, ref positionIndex);

		int rotationIndex = 0;
		rotation = new double[3];

		if (Rotation != null)
			rotation = Rotation.tqz;

		WriteVector(rotation, ref rotationIndex);

		line = string.Empty;
		int id = GeometryExporter.WriteLabel(StringTable.plg(-908858787), ref line);

		System.Collections.Generic.List<int> indices = new System.Collections.Generic.List<int>();
		indices.Add(matrixIndex);
		indices.Add(positionIndex);
		indices.Add(rotationIndex);

		text = string.Empty;
		ArgumentText.AppendPrefixedInts(indices, ref text);
		text = text.Remove(0, 1);
		text = text.Remove(text.Length - 1, 1);

		line += text;
		line += StringTable.plg(-908979082);

		GeometryExporter.GetWriter().WriteLine(line);

		return id;
	}
	
	private void WriteVector(double[] vector, ref int id)
	{
		double x = vector[0];
		double y = vector[1];
		double z = vector[2];

		id = GeometryExporter.NextId();

		string line = string.Format(StringTable.plg(-908858428), new object[]
		{
			id,
			x.ToString(StringTable.plg(-908884892), System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
			y.ToString(StringTable.plg(-908884892), System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
			z.ToString(StringTable.plg(-908884892), System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
		});

		GeometryExporter.GetWriter().WriteLine(line);
	}
}

sealed class QuadNode : QuadTreeNodeBase
{
	internal System.Collections.Generic.IList<int> Indices;
	
	public QuadNode(QuadBounds bounds) : this(bounds, null)
	{
	}
	
	public QuadNode(QuadBounds bounds, System.Collections.Generic.IList<int> indices)
	{
		Indices = indices;
		hup = new QuadNode[4];
	}
	
	public QuadNode[] GetChildren()
	{
		return (QuadNode[])hup;
	}
	
	public void Build(devDept.Geometry.SilhoPolyRegion[] regions, double[,] transform, QuadBounds bounds, bool flag)
	{
		BuildRecursive(regions, transform, bounds, false);
	}
	
	private void BuildRecursive(devDept.Geometry.SilhoPolyRegion[] regions, double[,] transform, QuadBounds bounds, bool flag)
	{
		if (!Split(regions, transform, bounds))
			return;

		for (int i = 0; i < 4; i++)
			GetChildren()[i].BuildRecursive(regions, transform, bounds.xea()[i], flag);
	}
	
	private bool Split(devDept.Geometry.SilhoPolyRegion[] regions, double[,] transform, QuadBounds bounds)
	{
		if (bounds.xea() == null)
		{
			hup = null;
			return false;
		}

		QuadBounds child;
		System.Collections.Generic.List<int>[] left, right;
		double split = bounds.xea()[1].xdw;
		System.Collections.Generic.List<int> first, second;

		devDept.Eyeshot.HiddenLinesView.agdx(bounds.xdw, split, bounds.xdy, bounds.xdz, regions, transform, Indices, out first, out second);

		left = new System.Collections.Generic.List<int>[2];
		right = new System.Collections.Generic.List<int>[2];

		child = bounds.xea()[0];
		devDept.Eyeshot.HiddenLinesView.agdx(child.xdw, child.xdx, child.xdy, child.xdz, regions, transform, first, out left[0], out left[1]);

		child = bounds.xea()[1];
		devDept.Eyeshot.HiddenLinesView.agdx(child.xdw, child.xdx, child.xdy, child.xdz, regions, transform, second, out right[0], out right[1]);

		GetChildren()[0] = new QuadNode(bounds, left[0]);
		GetChildren()[1] = new QuadNode(bounds, right[0]);
		GetChildren()[2] = new QuadNode(bounds, left[1]);
		GetChildren()[3] = new QuadNode(bounds, right[1]);

		Indices = null;

		return true;
	}
}

sealed class IndexListReader
{
	private static System.Collections.Generic.IList<int> ReadIndices(DataSource source)
	{
		System.Collections.Generic.IList<int> result;
		var reader = source.__nf763dc8f4f2d6ebe4c0b7b34();
		int count = reader.wxl();
		
		if (count <= 0)
			return new System.Collections.Generic.List<int>();
		
		int mode = reader.wxq();
		
		if (mode != 0 && mode != 1 && mode != 3 && mode != 4)
			throw new System.ArgumentException(StringTable.plg(-908866636) + mode);
		
		if (mode == 4)
		{
			int shiftBase = reader.wxq();
			
			if (shiftBase == 0)
				return ReadIndices(source);

			int offset = reader.wxl();
			int shift = reader.wxq();
			
			System.Collections.Generic.IList<int> high = ReadIndices(source);
			System.Collections.Generic.IList<int> low = ReadIndices(source);
			
			result = new System.Collections.Generic.List<int>();
			
			for (int i = 0; i < high.Count; i++)
			{
				result.Add((low[i] | (high[i] << (shift - shiftBase))) + offset);
			}

			return result;
		}

		if (mode == 0)
		{
			result = new System.Collections.Generic.List<int>();
			
			int length = reader.wxl() / 4;
			
			for (int i = 0; i < length; i++)
				result.Add(reader.wxl());

			return result;
		}

		int bitLength = reader.wxl();
		int wordCount = (int)(bitLength / 32.0 + 0.99);
		byte[] data = new byte[wordCount * 4];

		for (int i = 0; i < wordCount; i++)
		{
			byte[] word = reader.wxr(4);
			
			if (reader.wwm() == BinaryReader2.ByteOrder.BigEndian)
			{
				data[i * 4] = word[3];
				data[i * 4 + 1] = word[2];
				data[i * 4 + 2] = word[1];
				data[i * 4 + 3] = word[0];
			}
			else
			{
				data[i * 4] = word[0];
				data[i * 4 + 1] = word[1];
				data[i * 4 + 2] = word[2];
				data[i * 4 + 3] = word[3];
			}
		}
		
		
		ColorMap colorMap = null;
		System.Collections.Generic.IList<int> offsets = null;
		
		if (mode == 3)
		{
			colorMap = ColorMap.rnp(source);
			offsets = ReadIndices(source);
			
			if (bitLength == 0)
			{
				if (offsets.Count == count)
					return offsets;
			}
		}
		
		
		ImageBlock block = new ImageBlock(data, new int?(bitLength), new int?(count), default(int?), colorMap, offsets);
		
		result = new System.Collections.Generic.List<int>();
		
		switch (mode)
		{
			case 1:
				result = RunLengthDecoder.neh(block);
				break;
			case 3:
				result = RangeDecoder.DecodeSymbols(block);
				break;
		}

		if (result.Count != count)
			throw new System.ArgumentException(StringTable.plg(-908866667) + result.Count + StringTable.plg(-908977514) + count);

		return result;
	}
	
	public static System.Collections.Generic.IList<int> ReadIndicesMapped(DataSource source, ReadMode mode)
	{
		return ArrayReader.yqz(IndexListReader.ReadIndices(source), mode);
	}

	public static System.Collections.Generic.IList<int> ReadIndicesMasked(DataSource source, ReadMode mode)
	{
		System.Collections.Generic.IList<int> indices = ArrayReader.yqz(IndexListReader.ReadIndices(source), mode);
		
		for (int i = 0; i < indices.Count; i++)
			indices[i] = indices[i] & 0xFFFF;

		return indices;
	}
}

sealed class LongLinkNode
{
	internal long Value;
	internal LongLinkNode Next;
}

sealed class CompositeNode : CachedNode
{
	internal System.Collections.Generic.List<int> ChildIndices;
	
	internal int ParentIndex;
	
	internal System.Collections.Generic.List<CachedNode> Children;
	
	internal CachedNode Parent;
	
	internal ParsedEntry2 Mesh;
	
	internal Material3 Material;
	
	internal Light Light;
	
	internal MatrixRecord Transform;
	
	internal Camera2 CurrentCamera;
	
	internal System.Collections.Generic.List<ParsedEntry2> Meshes;
	
	internal System.Collections.Generic.List<Light> Lights;
	
	internal System.Collections.Generic.List<MatrixRecord> Transforms;
	
	internal System.Collections.Generic.List<CachedNode> AllNodes;
	
	internal System.Collections.Generic.List<Camera2> Cameras;
	
	internal CompositeNode(int id, string kind, string body, System.Collections.Hashtable registry) : base(id, kind, body, registry)
	{
		ChildIndices = null;
		ParentIndex = -1;
		Children = null;
		Parent = null;

		Resolve();
	}
	
	internal override void Resolve()
	{
		IsActive = false;
		
		string text;
		string field;
		
		int i, index;
		CachedNode node;
		int start, end;

		switch (Kind)
		{
			case ParseState2.Unparsed:
				text = Body;

				start = text.IndexOf(StringTable.plg(-908939393));
				end = text.IndexOf(StringTable.plg(-908939401));

				// get indices
				ChildIndices = new System.Collections.Generic.List<int>();

				var list = text.Substring(start + 1, end - start - 1);
				field = string.Empty;

				index = -1;

				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);

					field = field.Trim();
					field = field.Remove(0, 1);

					int.TryParse(field, out index);

					ChildIndices.Add(index);
				}

				text = text.Remove(0, end + 1);
				int separator = text.IndexOf(StringTable.plg(-908930337));
				text = text.Remove(0, separator + 1);

				text = text.Trim();
				ArgumentText.SplitFirstField(ref text, ref field);

				field = field.Trim();
				field = field.Remove(0, 1);
				int.TryParse(field, out ParentIndex);

				IsActive = false;
				Kind = ParseState2.Parsed;

				break;
			
			case ParseState2.Parsed:
				Children = new System.Collections.Generic.List<CachedNode>();

				Meshes = new System.Collections.Generic.List<ParsedEntry2>();
				Lights = new System.Collections.Generic.List<Light>();
				AllNodes = new System.Collections.Generic.List<CachedNode>();

				Transforms = new System.Collections.Generic.List<MatrixRecord>();
				Cameras = new System.Collections.Generic.List<Camera2>();
				
				for (i = 0; i < ChildIndices.Count; i++)
				{
					index = ChildIndices[i];
					node = FindById(index, Registry);
					Children.Add(node);
					
					if (node is Camera2)
					{
						CurrentCamera = (node as Camera2);
						Cameras.Add(CurrentCamera);
					}
				}
				
				Parent = FindById(ParentIndex, Registry);

				if (Children.Count > 0 && Parent != null)
				{
					IsActive = true;
					Kind = ParseState2.Resolved;
				}

				break;
			
			case ParseState2.Resolved:
				IsActive = true;
				break;
		}
	}
}
