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
