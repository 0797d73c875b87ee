/*
 * Builds an object tree from XML and stores and loads a paired-feeder entity. XmlModelReader reads
 * XML text from an archive region and walks it with an XmlReader. It pushes a ParseFrame for each
 * element, choosing its kind from one attribute, and when the element closes it turns the frame
 * into a value object attached to its parent frame's node. The outermost element becomes the
 * archive's Root, and Open must run before ProcessNodes. BoundaryCurveGroup is an Entity2 that
 * numbers its feeders in pairs, writes them as one comma-separated record ended by ';', and reads
 * that layout back into index arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Linq;

internal sealed class XmlModelReader
{
	/// <summary>
	/// Supplies the XML text, resolves ids to logical offsets, and receives the namespace entries
	/// and the finished Root.
	/// </summary>
	private ArchiveReader _inputOutputBlock;

	/// <summary>
	/// Holds one frame per open element. It is created on the first Node or Text element and is
	/// empty again once the outermost element closes.
	/// </summary>
	private Stack<ParseFrame> ElementStack;

	#region Fields

	public System.Collections.Generic.Dictionary<string, string> Aliases = new System.Collections.Generic.Dictionary<string, string>();

	public System.Xml.XmlReader Reader;
	#endregion

	#region Constructors

	public XmlModelReader(ArchiveReader inputOutputBlock)
	{
		this._inputOutputBlock = inputOutputBlock;
		this.Reader = null;
	}

	public void Open()
	{
		Reader = GetReader();
		if (Reader is null)
			throw new Exception();
	}

	#endregion

	#region Methods

	private System.Xml.XmlReader GetReader()
	{
		if (_inputOutputBlock is null)
		{
			throw new Exception(StringResources.GetString(922956646));
		}

		// Reads the region given by RootOffset and RootSize as text; empty or whitespace-only text
		// is rejected before any XML parsing.
		var drainer = new StreamDrainer(_inputOutputBlock.Handle, _inputOutputBlock.RootOffset, _inputOutputBlock.RootSize);

		var xmlString = drainer
				.ReadAllText();
		if (string.IsNullOrWhiteSpace(xmlString))
		{
			throw new InvalidOperationException(StringResources.GetString(922956597));
		}
		var readerSettings = new System.Xml.XmlReaderSettings
		{
			IgnoreWhitespace = true,
			IgnoreComments = true,
			IgnoreProcessingInstructions = true,
			DtdProcessing = System.Xml.DtdProcessing.Ignore,
			ValidationType = System.Xml.ValidationType.Schema,
		};

		readerSettings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ProcessIdentityConstraints;
		readerSettings.ValidationEventHandler += ReaderSettings_ValidationEventHandler;

		// Trim('\0') strips NUL characters from both ends, which are not allowed as XML
		// characters.
		return System.Xml.XmlReader.Create(new StringReader(xmlString.Trim('\0')), readerSettings);

	}

	/// <summary>
	/// Receives the schema validation events raised by the reader. While this handler is attached
	/// they are not thrown, and its empty body lets parsing continue.
	/// </summary>
	private void ReaderSettings_ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
	{

	}

	/// <summary>
	/// Requires Open to have set Reader. Only Element, Text, EndElement and CDATA nodes are acted
	/// on; other node kinds are skipped.
	/// </summary>
	public void ProcessNodes()
	{
		AppSettings.GetInstance();
		if (Reader == null)
		{
			throw new InvalidOperationException(StringResources.GetString(922956548));
		}
		while (Reader.Read())
		{
			if (Reader.NodeType == XmlNodeType.Element)
			{
				string namespaceAttribute = Reader.GetAttribute(StringResources.GetString(922896368));
				StartElement(Reader);
				// An empty element such as <x/> produces no EndElement node, so it is closed right
				// after it is started.
				if (Reader.IsEmptyElement)
				{
					CloseElement(Reader);
				}
			}
			else if (Reader.NodeType == XmlNodeType.Text)
			{
				AppendText(Reader);
			}
			else if (Reader.NodeType == XmlNodeType.EndElement)
			{
				CloseElement(Reader);
			}
			else if (Reader.NodeType == XmlNodeType.CDATA)
			{
				ProcessCData(Reader);
			}
		}
	}

	/// <summary>
	/// ParseFrame is a struct, so the frame is popped, changed and pushed back; changing the result
	/// of Peek would only change a copy. Text inside structural kinds must be whitespace only,
	/// while text of value kinds is appended, so split text nodes are joined.
	/// </summary>
	public void AppendText(System.Xml.XmlReader reader)
	{
		var element = ElementStack.Pop();
		switch (element.Kind)
		{
			case ValueKind.Node:
			case ValueKind.Collection:
			case ValueKind.Reference:
			case ValueKind.Segment:
				if (reader.Value.Trim().Length > 0)
				{
					throw new Exception(StringResources.GetString(922956493) + reader.Value);
				}
				break;
			default:
				element.Text += reader.Value;
				break;
		}
		ElementStack.Push(element);
	}

	/// <summary>
	/// Turns the finished frame into an ArchiveNode and attaches it to the frame now on top of the
	/// stack. For Identifier, Real and ScaledInteger, empty text gives 0 and skips the range check,
	/// while non-empty text must parse under invariant culture or a FormatException is thrown.
	/// </summary>
	public void CloseElement(System.Xml.XmlReader reader)
	{
		ParseFrame elementInfo = ElementStack.Peek();
		ElementStack.Pop();
		ArchiveNode po = null;
		bool canCreateId;
		switch (elementInfo.Kind)
		{
			case ValueKind.Node:
			case ValueKind.Collection:
				po = elementInfo.Node;
				break;
			case ValueKind.Text:
				po = new LabelledItem(_inputOutputBlock, elementInfo.Text);
				break;
			case ValueKind.Identifier:
				long id = 0;
				canCreateId = false;
				if (elementInfo.Text == null)
					elementInfo.Text = string.Empty;
				if (elementInfo.Text.Length > 0)
				{
					id = ParseLong(elementInfo.Text);
					canCreateId = true;
				}
				IntervalValue idObj = new IntervalValue(_inputOutputBlock, id, elementInfo.RangeMin, elementInfo.RangeMax);
				if (canCreateId)
					idObj.Validate();

				po = idObj;
				break;
			case ValueKind.Real:
				double d = 0;
				canCreateId = false;
				if (elementInfo.Text == null)
					elementInfo.Text = string.Empty;
				if (elementInfo.Text.Length > 0)
				{
					d = ParseDouble(elementInfo.Text);
					canCreateId = true;
				}
				RangedOperand dv = new RangedOperand(_inputOutputBlock, d, elementInfo.BoundMode, elementInfo.LowerBound, elementInfo.UpperBound);
				if (canCreateId)
					dv.Validate();

				po = dv;
				break;
			case ValueKind.Reference:
				po = elementInfo.Node;
				break;
			case ValueKind.ScaledInteger:
				long l = 0;
				canCreateId = false;
				if (elementInfo.Text == null)
					elementInfo.Text = string.Empty;
				if (elementInfo.Text.Length > 0)
				{
					l = ParseLong(elementInfo.Text);
					canCreateId = true;
				}
				ScaledRange lv = new ScaledRange(_inputOutputBlock, l, elementInfo.RangeMin, elementInfo.RangeMax, elementInfo.Scale, elementInfo.Offset);
				if (canCreateId)
					lv.CheckRange();

				po = lv;
				break;
			case ValueKind.Segment:
				po = new SegmentOperand(_inputOutputBlock, elementInfo.FirstId, elementInfo.SecondId);
				break;
		}
		// The outermost element must be of kind Node and becomes Root; any other kind there
		// throws.
		if (ElementStack.Count == 0)
		{
			if (po.GetKind() != ValueKind.Node)
			{
				throw new Exception();
			}
			_inputOutputBlock.Root = po as PathNode;
			return;
		}

		var parent = ElementStack.Peek().Node;
		if (parent == null)
		{
			throw new Exception();
		}
		// Under a Node parent the child is attached under the closing element's name. A Reference
		// parent accepts only two names, and the second one requires a read-only Collection;
		// anything else throws. Collection parents append children in document order.
		switch (parent.GetKind())
		{
			case ValueKind.Node:
				(parent as PathNode).AttachChild(reader.Name, po, false);
				break;
			case ValueKind.Reference:
				SourceContext col = parent as SourceContext;
				if (reader.Name == StringResources.GetString(922956480))
				{
					col.AddItem(po);
				}
				else if (reader.Name == StringResources.GetString(922956464))
				{
					var arrayItemValue = po;
					if (arrayItemValue.GetKind() != ValueKind.Collection)
					{
						throw new Exception();
					}
					var instanceValue = arrayItemValue as ReadOnlyNode;
					if (!instanceValue.IsReadOnly())
					{
						throw new Exception();
					}
					col.AddArrayItem(instanceValue);
				}
				else
				{
					throw new Exception();
				}
				break;
			case ValueKind.Collection:
				(parent as ReadOnlyNode).Append(po);
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Both parsers use invariant culture, so "1.5" parses the same on every machine, and both put
	/// the rejected text in the exception message.
	/// </summary>
	public long ParseLong(string s)
	{
		long val;
		if (long.TryParse(s, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out val))
		{
			return val;
		}
		else
		{
			throw new FormatException(StringResources.GetString(922956451) + s);
		}
	}
	public double ParseDouble(string s)
	{
		double val;
		if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val))
		{
			return val;
		}
		else
		{
			throw new FormatException(StringResources.GetString(922956415) + s);
		}
	}
	/// <summary>
	/// Applies the same rules as AppendText to CDATA sections, including the whitespace-only rule
	/// for structural kinds.
	/// </summary>
	private void ProcessCData(System.Xml.XmlReader reader)
	{
		ParseFrame elementInfo = ElementStack.Pop();
		switch (elementInfo.Kind)
		{
			case ValueKind.Node:
			case ValueKind.Collection:
			case ValueKind.Reference:
			case ValueKind.Segment:
				if (reader.Value.Trim().Length > 0)
				{
					throw new Exception(StringResources.GetString(922956493) + reader.Value);
				}
				break;
			default:
				elementInfo.Text += reader.Value;
				break;
		}
		ElementStack.Push(elementInfo);
	}

	/// <summary>
	/// Picks the frame kind by comparing one attribute's value with fixed resource strings; an
	/// unknown value throws. Bound attributes are parsed here and kept in the frame until
	/// CloseElement builds the value.
	/// </summary>
	public void StartElement(System.Xml.XmlReader reader)
	{
		string localName = reader.LocalName;
		string name = reader.Name;
		string ns = reader.GetAttribute(StringResources.GetString(922896368));
		ParseFrame elementInfo = default(ParseFrame);
		string nsValue;
		if (ns == StringResources.GetString(922956385))
		{
			elementInfo.Kind = ValueKind.Identifier;
			nsValue = reader.GetAttribute(StringResources.GetString(922956371));
			// A missing bound means no limit on that side: Int64.MinValue below and Int64.MaxValue
			// above.
			if (!string.IsNullOrEmpty(nsValue))
			{
				elementInfo.RangeMin = Int64.Parse(nsValue);
			}
			else
			{
				elementInfo.RangeMin = Int64.MinValue;
			}
			nsValue = reader.GetAttribute(StringResources.GetString(922956357));
			if (!string.IsNullOrEmpty(nsValue))
			{
				elementInfo.RangeMax = Int64.Parse(nsValue);
			}
			else
			{
				elementInfo.RangeMax = Int64.MaxValue;
			}
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(922956343))
		{
			elementInfo.Kind = ValueKind.Node;
			// For one element name, an attribute whose name equals a given resource string is
			// recorded under an empty key, and each attribute with that string as prefix is
			// recorded under its local name. The unprefixed attribute is required.
			if (localName == StringResources.GetString(922956327))
			{
				bool nsfound = false;
				while (reader.MoveToNextAttribute())
				{
					if (reader.Name == StringResources.GetString(922956313))
					{
						_inputOutputBlock.AddEntry(string.Empty, reader.Value);
						nsfound = true;
					}
					else if (reader.Prefix == StringResources.GetString(922956313))
					{
						_inputOutputBlock.AddEntry(reader.LocalName, reader.Value);
					}
				}
				if (nsfound == false)
				{
					throw new Exception();
				}
			}
			PathNode po = new PathNode(_inputOutputBlock);
			elementInfo.Node = po;
			// The node for that same element is finished as soon as it is created.
			if (localName == StringResources.GetString(922956327))
			{
				po.Finish();
			}
			if (ElementStack == null)
			{
				ElementStack = new Stack<ParseFrame>();
			}
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(922956301))
		{
			elementInfo.Kind = ValueKind.Text;
			if (ElementStack == null)
			{
				ElementStack = new Stack<ParseFrame>();
			}
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(923234175))
		{
			elementInfo.Kind = ValueKind.Collection;
			string containerType = reader.GetAttribute(StringResources.GetString(922956288));
			if (!string.IsNullOrEmpty(containerType))
			{
				long idValue;
				// Only the integer 1 sets IsPresent: "1" gives true, "0" or "2" give false, and
				// non-numeric text throws.
				if (long.TryParse(containerType, out idValue))
				{
					elementInfo.IsPresent = idValue == 1;
				}
				else
				{
					throw new Exception();
				}
			}
			else
			{
				elementInfo.IsPresent = false;
			}
			ReadOnlyNode col = new ReadOnlyNode(_inputOutputBlock, elementInfo.IsPresent);
			elementInfo.Node = col;
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(922956255))
		{
			elementInfo.Kind = ValueKind.Reference;
			// Both attributes are required, since Int64.Parse throws on a missing one. FirstId is
			// turned into a logical offset through the archive handle before it is stored as the
			// instance reference.
			elementInfo.FirstId = Int64.Parse(reader.GetAttribute(StringResources.GetString(922956232)));
			elementInfo.Ordinal = Int64.Parse(reader.GetAttribute(StringResources.GetString(922956215)));
			SourceContext iv = new SourceContext(_inputOutputBlock);
			iv.SetIdRef(elementInfo.Ordinal);
			iv.SetInstanceRef(_inputOutputBlock.Handle.LogicalOffset((ulong)elementInfo.FirstId));
			elementInfo.Node = iv;
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(922956197))
		{
			elementInfo.Kind = ValueKind.Real;
			nsValue = reader.GetAttribute(StringResources.GetString(922956185));
			// Only two bound-mode values are accepted; if the attribute is absent the mode is
			// Inclusive.
			if (!string.IsNullOrEmpty(nsValue))
			{
				if (nsValue == StringResources.GetString(922956169))
				{
					elementInfo.BoundMode = ClampMode.Exclusive;
				}
				else if (nsValue == StringResources.GetString(922956156))
				{
					elementInfo.BoundMode = ClampMode.Inclusive;
				}
				else
				{
					throw new Exception();
				}
			}
			else
			{
				elementInfo.BoundMode = ClampMode.Inclusive;
			}
			if (reader.GetAttribute(StringResources.GetString(922956371)) != null)
			{
				elementInfo.LowerBound = double.Parse(reader.GetAttribute(StringResources.GetString(922956371)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
			}
			// An absent bound is widened to the float range in Exclusive mode and to the full
			// double range otherwise. For example, Exclusive with no lower bound gives
			// -3.4028235E+38.
			else if (elementInfo.LowerBound == 0)
			{
				if (elementInfo.BoundMode == ClampMode.Exclusive)
				{
					elementInfo.LowerBound = float.MinValue;
				}
				else
				{
					elementInfo.LowerBound = double.MinValue;
				}
			}
			if (reader.GetAttribute(StringResources.GetString(922956357)) != null)
			{
				elementInfo.UpperBound = double.Parse(reader.GetAttribute(StringResources.GetString(922956357)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (elementInfo.UpperBound == 0)
			{
				if (elementInfo.BoundMode == ClampMode.Exclusive)
				{
					elementInfo.UpperBound = float.MaxValue;
				}
				else
				{
					elementInfo.UpperBound = double.MaxValue;
				}
			}
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(922956143))
		{
			elementInfo.Kind = ValueKind.ScaledInteger;
			if (reader.GetAttribute(StringResources.GetString(922956371)) != null)
			{
				elementInfo.RangeMin = Int64.Parse(reader.GetAttribute(StringResources.GetString(922956371)));
			}
			else if (elementInfo.RangeMin == 0)
			{
				elementInfo.RangeMin = Int64.MinValue;
			}
			if (reader.GetAttribute(StringResources.GetString(922956357)) != null)
			{
				elementInfo.RangeMax = Int64.Parse(reader.GetAttribute(StringResources.GetString(922956357)));
			}
			else if (elementInfo.RangeMax == 0)
			{
				elementInfo.RangeMax = Int64.MaxValue;
			}
			// Scale and Offset keep the frame default of 0 when their attributes are absent.
			if (reader.GetAttribute(StringResources.GetString(922938009)) != null)
			{
				elementInfo.Scale = Double.Parse(reader.GetAttribute(StringResources.GetString(922938009)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (reader.GetAttribute(StringResources.GetString(922893235)) != null)
			{
				elementInfo.Offset = Double.Parse(reader.GetAttribute(StringResources.GetString(922893235)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
			}
			ElementStack.Push(elementInfo);
		}
		else if (ns == StringResources.GetString(922956123))
		{
			elementInfo.Kind = ValueKind.Segment;
			// Segment ids default to 0 when their attributes are absent.
			if (reader.GetAttribute(StringResources.GetString(922956232)) != null)
			{
				elementInfo.FirstId = Int64.Parse(reader.GetAttribute(StringResources.GetString(922956232)));
			}
			else
			{
				elementInfo.FirstId = 0;
			}
			if (reader.GetAttribute(StringResources.GetString(922938088)) != null)
			{
				elementInfo.SecondId = Int64.Parse(reader.GetAttribute(StringResources.GetString(922938088)));
			}
			else
			{
				elementInfo.SecondId = 0;
			}
			ElementStack.Push(elementInfo);
		}
		else
		{
			throw new Exception(StringResources.GetString(922956112));
		}
	}
	#endregion

	/// <summary>
	/// Parse state for one element; only the fields of the chosen Kind are set, and the others keep
	/// their defaults.
	/// </summary>
	private struct ParseFrame
	{
		public ValueKind Kind { get; set; }
		public long RangeMin { get; set; }
		public long RangeMax { get; set; }
		public double Scale { get; set; }
		public double Offset { get; set; }
		public ClampMode BoundMode { get; set; }
		public double LowerBound { get; set; }
		public double UpperBound { get; set; }
		public long FirstId { get; set; }
		public long SecondId { get; set; }
		public bool IsPresent { get; set; }
		public long Ordinal { get; set; }
		public string Text { get; set; }
		public ArchiveNode Node { get; set; }
	}
}


/// <summary>
/// An Entity2 built from matching previous and next feeder entities. The arrays filled by
/// ProcessChildren stay null until it runs.
/// </summary>
internal sealed class BoundaryCurveGroup : Entity2
{
	public int Dimension;
	private int _currentBufferIndex;
	private int _currentBufferCount;
	private Entity2[] _nextFeeders;
	private Entity2[] _prevFeeders;
	private int[] _indexList;
	private int[] _countList;
	private int[] _idList;
	/// <summary>
	/// nextFeeders must be at least as long as prevFeeders, because Prepare indexes both with the
	/// same counter.
	/// </summary>
	public BoundaryCurveGroup(int bufferCount, Entity2[] nextFeeders, Entity2[] prevFeeders, string name)
		: base(StringResources.GetString(923229361), false, name, System.Drawing.Color.Black)
	{
		this.Dimension = bufferCount;
		this._nextFeeders = nextFeeders;
		this._prevFeeders = prevFeeders;
		this.isFlagged = 141;
		this.label = StringResources.GetString(923234310);
	}
	public BoundaryCurveGroup(int type, int pid, int id, int bufferCount, bool hasNext, bool hasPrev, int buffersLeft)
		: base(type, pid, id, bufferCount, hasNext, hasPrev, buffersLeft)
	{
	}

	/// <summary>
	/// Returns every index of every entry, flattened in reading order.
	/// </summary>
	public int[] GetMainIndices()
	{
		return _indexList;
	}
	public int[] GetSecondaryIndices()
	{
		return _idList;
	}
	public int[] GetReverseIndices()
	{
		return _countList;
	}
	/// <summary>
	/// Numbers each previous feeder and then its next feeder, and appends them to children in that
	/// order, the order WriteFlagEntry reads as children[2i] and children[2i + 1].
	/// </summary>
	public override void Prepare(ref int id, string name)
	{
		base.Prepare(ref id, name);
		for (int i = 0; i < _prevFeeders.Length; i++)
		{
			Entity2 prev = _prevFeeders[i];
			prev.AssignNumber(ref id);
			children.Add(prev);
			Entity2 next = _nextFeeders[i];
			next.AssignNumber(ref id);
			children.Add(next);
		}
	}
	/// <summary>
	/// Writes 1, 2, Dimension and the pair count, then prev,1,1,next for each pair, ending the last
	/// pair with ';'. Example: Dimension 3 with pairs numbered (5,6) and (7,8) appends
	/// 1,2,3,2,5,1,1,6,7,1,1,8; and no ';' is written when there are no pairs.
	/// </summary>
	public override void WriteFlagEntry(Dictionary<string, int> entries)
	{
		base.WriteFlagEntry(entries);
		AppendNumber(1, ',');
		AppendNumber(2, ',');
		AppendNumber(Dimension, ',');
		int indexListCount = _nextFeeders.Length;
		AppendNumber(indexListCount, ',');
		for (int i = 0; i < indexListCount; i++)
		{
			Entity2 prev = children[i * 2];
			AppendNumber(prev.GetNumber(), ',');
			AppendNumber(1, ',');
			AppendNumber(1, ',');
			Entity2 next = children[i * 2 + 1];
			if (i == indexListCount - 1)
			{
				AppendNumber(next.GetNumber(), ';');
			}
			else
			{
				AppendNumber(next.GetNumber(), ',');
			}
		}
	}
	/// <summary>
	/// Reads back the layout WriteFlagEntry produces: fields 1 to 4 are the two leading numbers,
	/// Dimension and the entry count, and each entry is an id, a count, n, and then n indices.
	/// Example: "5,1,1,6" gives _idList[i] = 5, _countList[i] = 1 and index 6.
	/// </summary>
	public override void ProcessChildren(string data, List<Entity2> items)
	{
		string[] fields = Entity2.SplitFields(data);
		_currentBufferIndex = StringCodec.ParseLengthPrefix(fields[1]);
		_currentBufferCount = StringCodec.ParseLengthPrefix(fields[2]);
		Dimension = StringCodec.ParseLengthPrefix(fields[3]);
		MarkHalfway(Dimension, items);
		int count = StringCodec.ParseLengthPrefix(fields[4]);
		_idList = new int[count];
		_countList = new int[count];
		List<int> indices = new List<int>();
		int position = 5;
		for (int i = 0; i < count; i++)
		{
			_idList[i] = StringCodec.ParseLengthPrefix(fields[position]);
			MarkHalfway(_idList[i], items);
			_countList[i] = StringCodec.ParseLengthPrefix(fields[position + 1]);
			// indexCount differs per entry, so position is advanced field by field instead of by a
			// fixed stride.
			int indexCount = StringCodec.ParseLengthPrefix(fields[position + 2]);
			position += 3;
			for (int k = 0; k < indexCount; k++)
			{
				int index = StringCodec.ParseLengthPrefix(fields[position]);
				indices.Add(index);
				MarkHalfway(index, items);
				position++;
			}
			MarkHalfway(_idList[i], items);
		}
		_indexList = indices.ToArray();
	}
}
