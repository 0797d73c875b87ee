/// <summary>
/// Holds several unrelated helpers. EmptyOperand is a single shared exporter that reports and
/// writes one fixed text and only changes the colour when rendering. AxisRanges, SurfaceData and
/// IndexedGeometry read their parts from a DataSource one after another, so the order of reads in
/// each method matters. IpAddressComparer is a license component that passes validation only when
/// one of the machine's resolved addresses falls in a stored range, and it saves and loads those
/// ranges as XML. PointFileReader turns keyword-driven text lines into triangles, BlockParser reads
/// a block of numbered entries followed by a dictionary, and ByteCursor is a cursor over a seekable
/// stream that remembers the last byte read.
/// </summary>
internal sealed class EmptyOperand : global::IReportExporter
{

	public const global::System.String Symbol = "W*";

	/// <summary>
	/// Private, so code outside the class uses the shared Instance below.
	/// </summary>
	private EmptyOperand() {
	}

	public static readonly global::EmptyOperand Instance = new global::EmptyOperand();

	[global::System.Runtime.CompilerServices.SpecialNameAttribute]
	public global::System.String GetName() {
		return global::StringTable.GetString(-909073727);
	}

	public void Render(global::IPdfDrawingContext context) {
		// Only sets the context colour to BooleanFormat.EvenOdd; this method draws nothing.
		context.SetColor(global::BooleanFormat.EvenOdd);
	}

	/// <summary>
	/// Writes the same string-table text that GetName and ToString return, then a terminator, so
	/// the written form matches the name.
	/// </summary>
	public void WriteTo(global::System.IO.Stream stream) {
		global::StreamWriterExtensions.WriteText(stream, global::StringTable.GetString(-909073727), false);
		global::StreamWriterExtensions.WriteTerminator(stream);
	}

	public override global::System.String ToString() {
		return global::StringTable.GetString(-909073727);
	}
}

/// <summary>
/// Stores three of the four point records given to it; each GetRange method returns the X and Y of
/// one of those records.
/// </summary>
internal sealed class AxisRanges
{

	private global::PointRecord rangeX;
	private global::PointRecord rangeY;
	private global::PointRecord rangeZ;

	/// <summary>
	/// The four indices and pointW are not stored, so only rangeX, rangeY and rangeZ survive
	/// construction.
	/// </summary>
	public AxisRanges(global::System.Nullable<global::System.Int32> index1, global::System.Nullable<global::System.Int32> index2, global::System.Nullable<global::System.Int32> index3, global::System.Nullable<global::System.Int32> index4, global::PointRecord pointX, global::PointRecord pointY, global::PointRecord pointZ, global::PointRecord pointW) {
		this.rangeX = pointX;
		this.rangeY = pointY;
		this.rangeZ = pointZ;
	}

	/// <summary>
	/// Builds a new two-element array on each call. When the instance came from mode 1 in
	/// ReadBounds, rangeX is null and this dereference fails.
	/// </summary>
	public global::System.Single[] GetRangeX() {
		return new global::System.Single[] {
			this.rangeX.GetX(),
			this.rangeX.GetY(),
		};
	}

	public global::System.Single[] GetRangeY() {
		return new global::System.Single[] {
			this.rangeY.GetX(),
			this.rangeY.GetY(),
		};
	}

	public global::System.Single[] GetRangeZ() {
		return new global::System.Single[] {
			this.rangeZ.GetX(),
			this.rangeZ.GetY(),
		};
	}

	/// <summary>
	/// Reads an int mode from the source's reader and then one of two payloads. Mode 1 gives four
	/// ints and leaves every point null. Mode 0 gives four PointRecords read from the source and
	/// leaves every index null.
	/// </summary>
	public static global::AxisRanges ReadBounds(global::DataSource source) {
		global::BinaryReader2 reader;
		global::System.Int32 mode;
		global::PointRecord pointX;
		global::PointRecord pointY;
		global::PointRecord pointZ;
		global::PointRecord pointW;
		global::System.Nullable<global::System.Int32> index1 = default(global::System.Nullable<global::System.Int32>);
		global::System.Nullable<global::System.Int32> index2 = default(global::System.Nullable<global::System.Int32>);
		global::System.Nullable<global::System.Int32> index3 = default(global::System.Nullable<global::System.Int32>);
		global::System.Nullable<global::System.Int32> index4 = default(global::System.Nullable<global::System.Int32>);
		pointX = null;
		pointY = null;
		pointZ = null;
		pointW = null;
		reader = source.GetReader();
		mode = reader.ReadInt();
		// Any other mode is rejected, with the mode appended to the message; for example, 2 gives
		// the message text followed by "2".
		if ((mode != 0 && mode != 1)) {
			throw new global::System.ArgumentException(global::StringTable.GetString(-908866210) + mode.ToString());
		}
		if ((mode == 1)) {
			index1 = new global::System.Nullable<global::System.Int32>(reader.ReadInt());
			index2 = new global::System.Nullable<global::System.Int32>(reader.ReadInt());
			index3 = new global::System.Nullable<global::System.Int32>(reader.ReadInt());
			index4 = new global::System.Nullable<global::System.Int32>(reader.ReadInt());
		} else {
			pointX = global::PointRecord.Read(source);
			pointY = global::PointRecord.Read(source);
			pointZ = global::PointRecord.Read(source);
			pointW = global::PointRecord.Read(source);
		}
		return new global::AxisRanges(index1, index2, index3, index4, pointX, pointY, pointZ, pointW);
	}
}

/// <summary>
/// Serializable license component whose validation fails unless a local host address lies in one of
/// its IP ranges.
/// </summary>
[global::System.Serializable]
internal sealed class IpAddressComparer : global::LicenseComponent
{
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private global::ItemCollection ranges = new global::ItemCollection();

	public IpAddressComparer() {
		// Subscribing in the constructor means edits made through GetAllowedRanges also reach the
		// parent component.
		this.ranges.AddChangedHandler(new global::ResultEventHandler(this.OnRangesChanged));
	}

	/// <summary>
	/// Reports the change under a fixed string-table name, then raises it on the parent only when a
	/// parent is set.
	/// </summary>
	private void OnRangesChanged(global::System.Object sender, global::CollectionChangedArgs args) {
		this.OnChildChanged(sender, global::StringTable.GetString(-908925815), args);
		if (this.GetParent() != null) {
			this.GetParent().RaiseChanged(args);
		}
	}

	/// <summary>
	/// Returns the live collection and not a copy, so callers' edits fire OnRangesChanged.
	/// </summary>
	public global::ItemCollection GetAllowedRanges() {
		return this.ranges;
	}

	[global::System.Runtime.CompilerServices.SpecialNameAttribute]
	public override global::System.String GetTypeTag() {
		return global::ResourceFormatter.Format(global::StringTable.GetString(-908925698));
	}

	[global::System.Runtime.CompilerServices.SpecialNameAttribute]
	public override global::System.String GetName2() {
		return global::StringTable.GetString(-908925727);
	}

	/// <summary>
	/// Checks the host with error reporting first; on a mismatch it returns Invalid without running
	/// the base validation.
	/// </summary>
	public override global::ZaltaVex.Licensing.v5.ValidationResult Validate(global::LicenseValidator validator) {
		if (this.MatchesLocalHost(validator, true)) {
			return base.Validate(validator);
		}
		return global::ZaltaVex.Licensing.v5.ValidationResult.Invalid;
	}

	/// <summary>
	/// Returns true as soon as any resolved address lies in any allowed range. On no match, or on
	/// any exception, it returns false, and it adds a validator error only when reportErrors is
	/// set. Errors caused by an exception are recorded with High severity.
	/// </summary>
	protected System.Boolean MatchesLocalHost(global::LicenseValidator validator, System.Boolean reportErrors) {
		try {
			global::System.Net.IPHostEntry entry;
			// The host entry is cached per validator under this component's Id plus a fixed
			// suffix, so DNS is queried at most once per cache. A value of another type under that
			// key counts as a miss and is overwritten.
			entry = validator.GetCache()[this.Id() + global::StringTable.GetString(-908925742)] as global::System.Net.IPHostEntry;
			if (entry == null) {
				entry = global::System.Net.Dns.Resolve(global::System.Environment.MachineName);
				validator.GetCache()[this.Id() + global::StringTable.GetString(-908925742)] = entry;
			}
			foreach (global::System.Net.IPAddress address in entry.AddressList) {
				foreach (global::IpAddressRange range in this.GetAllowedRanges()) {
					if (range.Contains(address)) {
						return true;
					}
				}
			}
			if (reportErrors) {
				validator.AddError(global::StringTable.GetString(-908925757), this, new System.Object[]{ });
			}
		} catch (global::System.Exception ex) {
			if (reportErrors) {
				validator.AddError(global::StringTable.GetString(-908925757), this, ex, global::ZaltaVex.Licensing.v5.ErrorSeverity.High, new System.Object[]{ });
			}
		}
		return false;
	}

	public static System.Int32 CompareAddresses(global::System.Net.IPAddress left, global::System.Net.IPAddress right) {
		if (((left == null) && (right == null))) {
			return 0;
		}
		if ((left == null)) {
			return -1;
		}
		if ((right == null)) {
			return 1;
		}
		if ((left.AddressFamily != right.AddressFamily)) {
			return left.AddressFamily.CompareTo(right.AddressFamily);
		}
		int index;
		byte[] leftBytes = left.GetAddressBytes();
		int result;
		byte[] rightBytes = right.GetAddressBytes();
		// The loop bounds on leftBytes only; equal families give equal lengths, 4 bytes for IPv4
		// and 16 for IPv6.
		for (index = 0; (index < leftBytes.Length); index++) {
			result = leftBytes[index].CompareTo(rightBytes[index]);
			if ((result != 0)) {
				return result;
			}
		}
		return 0;
	}

	/// <summary>
	/// Same gate as Validate, applied before validating the tree below this component.
	/// </summary>
	public override global::ZaltaVex.Licensing.v5.ValidationResult ValidateTree(global::LicenseValidator validator) {
		if (this.MatchesLocalHost(validator, true)) {
			return base.ValidateTree(validator);
		}
		return global::ZaltaVex.Licensing.v5.ValidationResult.Invalid;
	}

	/// <summary>
	/// Checks the host with reportErrors false, so no error is added, although the cache may still
	/// be filled. A mismatch is reported as Corrupted.
	/// </summary>
	public override global::ValidationStatus GetStatus(global::LicenseValidator validator) {
		if (this.MatchesLocalHost(validator, false)) {
			return base.GetStatus(validator);
		}
		return global::ValidationStatus.Corrupted;
	}

	protected override System.Boolean ReadXml(System.Xml.XmlReader reader) {
		// Clearing first makes loading replace the ranges rather than add to them; if reading
		// stops early, the ranges read so far remain.
		this.ranges.Clear();
		// An empty element holds no ranges; it is consumed, and the result is true with an empty
		// collection.
		if (reader.IsEmptyElement) {
			reader.Read();
			return true;
		}
		reader.Read();
		while (!reader.EOF) {
			if (reader.IsStartElement()) {
				System.String name = reader.Name;
				// A range element needs both attributes to be non-empty, or the method returns
				// false.
				if ((name != null) && (name == global::StringTable.GetString(-908920028))) {
					System.String start = reader.GetAttribute(global::StringTable.GetString(-908920040));
					System.String end = reader.GetAttribute(global::StringTable.GetString(-908920052));
					if ((((start == null) || (start.Length == 0)))) {
						return false;
					}
					if ((((end == null) || (end.Length == 0)))) {
						return false;
					}
					// IPAddress.Parse throws FormatException on text that is not an address, and
					// nothing here catches it.
					ranges.AddItem(new global::IpAddressRange(global::System.Net.IPAddress.Parse(start), global::System.Net.IPAddress.Parse(end)));
					reader.Read();
					continue;
				}
				// Elements with this name are passed to the base ReadChild; its failure ends the
				// read with false.
				if ((name != null) && (name == global::StringTable.GetString(-908950644))) {
					if (this.ReadChild(reader)) {
						continue;
					}
					return false;
				}

				// Elements with any other name are skipped along with their content.
				reader.Skip();

			} else {
				// A node that is not a start element, such as the container's end tag, is consumed
				// and ends the loop.
				reader.Read();
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes one element per range, using the same element and attribute names that ReadXml
	/// expects. It returns false at the first range missing an address, and the elements already
	/// written stay in the output.
	/// </summary>
	protected override System.Boolean WriteXml(System.Xml.XmlWriter writer, global::IXmlContext context) {
		foreach (global::IpAddressRange range in ranges) {
			if (((range.GetStartAddress() == null) || (range.GetEndAddress() == null))) {
				return false;
			}
			writer.WriteStartElement(global::StringTable.GetString(-908920028));
			writer.WriteAttributeString(global::StringTable.GetString(-908920040), range.GetStartAddress().ToString());
			writer.WriteAttributeString(global::StringTable.GetString(-908920052), range.GetEndAddress().ToString());
			writer.WriteEndElement();
		}
		return true;
	}
}

/// <summary>
/// Each constructor keeps only one part, so GetPrimary is null for data read by the newer path and
/// GetSecondary is null for the legacy path.
/// </summary>
internal sealed class SurfaceData
{

	private global::SeriesData series;
	private global::DataAccessor secondary;

	public SurfaceData(global::LegacyData data, global::System.Int32 kind, global::SeriesData series) {
		this.series = series;
	}

	public SurfaceData(global::RecordHeader header, global::DataAccessor secondary, global::System.Int32 count) {
		this.secondary = secondary;
	}

	public global::SeriesData GetPrimary() {
		return this.series;
	}

	public global::DataAccessor GetSecondary() {
		return this.secondary;
	}

	/// <summary>
	/// Sources at version 9.0 or above read a header, an accessor and a count. Older sources read
	/// legacy data, a kind that must equal 1, and then the series; for example, version 8.5 takes
	/// the legacy path.
	/// </summary>
	public static global::SurfaceData Read(global::DataSource source) {
		global::DataAccessor accessor;
		global::System.Int32 count;
		if ((source.GetVersion() >= 9.0)) {
			global::RecordHeader header = global::RecordHeader.Read(source);
			accessor = global::DataAccessor.Create(source, true, false, false);
			count = source.GetReader().ReadNumber();
			return new global::SurfaceData(header, accessor, count);
		}
		global::LegacyData data = global::LegacyData.Create(source, true, false, false);
		global::System.Int32 kind = source.GetReader().ReadNumber();
		if ((kind != 1)) {
			throw new global::System.ArgumentException(global::StringTable.GetString(-908867492) + kind.ToString());
		}
		global::SeriesData series = global::SeriesData.FromSource(source);
		return new global::SurfaceData(data, kind, series);
	}
}

/// <summary>
/// Dispose does nothing; the file is closed inside ReadFile.
/// </summary>
internal sealed class PointFileReader : global::System.IDisposable
{

	public PointFileReader() {
	}

	/// <summary>
	/// The parsed points come back through the out parameter; they are null when the file cannot be
	/// opened.
	/// </summary>
	public PointFileReader(System.String path, global::IndexLineCollector collector, out global::devDept.Geometry.Point3D[] points) {
		points = this.ReadFile(path, collector);
	}

	public void Dispose() {
	}

	/// <summary>
	/// Walks the lines with a three-state machine. State 0 waits for a start keyword. State 1 waits
	/// for a header line and reads tokens 2 to 4 into normal. State 2 gathers vertex lines until a
	/// closing keyword, then returns to state 1. Each complete triangle adds three points and an
	/// IndexLine2 to the collector.
	/// </summary>
	private global::devDept.Geometry.Point3D[] ReadFile(System.String path, global::IndexLineCollector collector) {
		System.Single[,] corners;
		System.String[] tokens;
		System.Int32 vertexIndex;
		global::System.Collections.Generic.List<global::devDept.Geometry.Point3D> points;
		System.Double x, y, z;
		System.Int32 state = 0;
		vertexIndex = 0;
		global::System.IO.StreamReader reader;
		System.Single[] normal = new System.Single[3];
		corners = new System.Single[3, 3];
		// All numbers are parsed with this one culture from the string table, whatever the
		// thread's current culture is.
		global::System.Globalization.CultureInfo culture = new global::System.Globalization.CultureInfo(global::StringTable.GetString(-908642111));
		System.Int32 firstIndex;
		System.Int32 facetCount = 0;
		reader = null;
		try {
			global::System.IO.FileStream file = new global::System.IO.FileStream(path, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read);
			reader = new global::System.IO.StreamReader(file);
		} catch (global::System.Exception) {
			// A failure to open the file gives null instead of an exception.
			return null;
		}
		points = new global::System.Collections.Generic.List<global::devDept.Geometry.Point3D>();
		while (!reader.EndOfStream) {
			// Only leading spaces are trimmed, and the split is on single spaces. Two spaces in a
			// row therefore give an empty token, which moves later values to other positions, and
			// an empty line has an empty first token that matches no keyword.
			tokens = reader.ReadLine().TrimStart(
    new[] {
        ' '
    }).Split(
    new[] {
        ' '
    });
			switch (state) {
					case 0:
						if (tokens[0].Equals(global::StringTable.GetString(-908599338))) {
							state = 1;
						}
						break;
					case 1:
						if (tokens[0].Equals(global::StringTable.GetString(-908599350))) {
							normal[0] = (System.Single)global::System.Convert.ToDouble(tokens[2], culture);
							normal[1] = (System.Single)global::System.Convert.ToDouble(tokens[3], culture);
							normal[2] = (System.Single)global::System.Convert.ToDouble(tokens[4], culture);
							vertexIndex = 0;
							state = 2;
						}
						break;
					case 2:
						if (tokens[0].Equals(global::StringTable.GetString(-908599758))) {
							// Vertex lines beyond the third in a group are ignored.
							if (vertexIndex <= 2) {
								corners[vertexIndex, 0] = (System.Single)global::System.Convert.ToDouble(tokens[1], culture);
								corners[vertexIndex, 1] = (System.Single)global::System.Convert.ToDouble(tokens[2], culture);
								corners[vertexIndex, 2] = (System.Single)global::System.Convert.ToDouble(tokens[3], culture);
								vertexIndex++;
							}
						} else {
							if (tokens[0].Equals(global::StringTable.GetString(-908610559))) {
								// A group with fewer than three vertices is dropped, but the state
								// still returns to 1.
								if (vertexIndex == 3) {
									x = corners[0, 0];
									y = corners[0, 1];
									z = corners[0, 2];
									global::devDept.Geometry.Point3D first = new global::devDept.Geometry.Point3D(x, y, z);
									x = corners[1, 0];
									y = corners[1, 1];
									z = corners[1, 2];
									global::devDept.Geometry.Point3D second = new global::devDept.Geometry.Point3D(x, y, z);
									x = corners[2, 0];
									y = corners[2, 1];
									z = corners[2, 2];
									global::devDept.Geometry.Point3D third = new global::devDept.Geometry.Point3D(x, y, z);
									// Indices continue from the points already stored; for
									// example, the second triangle uses 3, 4 and 5.
									firstIndex = points.Count;
									points.Add(first);
									points.Add(second);
									points.Add(third);
									global::IndexLine2 line = new global::IndexLine2(firstIndex, (firstIndex + 1), (firstIndex + 2), points);
									collector.AddLine(line, points);
									facetCount++;
								}
								state = 1;
							}
						}
						break;
			}
		}
		reader.Close();
		return points.ToArray();
	}
}

/// <summary>
/// Pairs a mesh with an int tag and delegates the count, vertex and index queries to the mesh.
/// </summary>
internal sealed class IndexedGeometry
{

	private global::MeshData mesh;
	private global::System.Int32 tag;

	public IndexedGeometry(global::MeshData mesh, global::System.Int32 tag) {
		this.mesh = mesh;
		this.tag = tag;
	}

	public global::System.Int32 GetCount() {
		return this.mesh.GetCount();
	}

	public global::System.Int32[] GetVertices() {
		return this.mesh.GetVertices();
	}

	public global::System.Int32[] GetIndices() {
		return this.mesh.GetIndices();
	}

	/// <summary>
	/// Copies the mesh through MeshData.Copy and keeps the same tag.
	/// </summary>
	public global::IndexedGeometry Copy() {
		return new global::IndexedGeometry(this.mesh.Copy(), this.tag);
	}

	public static global::IndexedGeometry Read(global::DataSource source) {
		// The mesh is read before the tag number, which matches the order in the source.
		return new global::IndexedGeometry(global::MeshData.Read(source), source.GetReader().ReadNumber());
	}
}

internal static class BlockParser
{

	/// <summary>
	/// Moves the store to position, skips an optional leading keyword, and reads subsections of
	/// entry lines into state. It then takes the dictionary that follows. lenient turns malformed
	/// entry lines into skips instead of ItemExceptions.
	/// </summary>
	public static global::CharStringResult ParseBlock(global::IBinaryStore store, global::System.Int64 position, global::System.Boolean lenient) {
		global::GlyphBuildState state = new global::GlyphBuildState();
		state.SetPosition(position);
		state.SetResolver(default(global::GlyphSource));
		System.Collections.Generic.List<global::Expression2> elements;
		if ((store.GetPosition() != position)) {
			store.SetPosition(position);
		}
		// The result is ignored; the call is made to step onto the first token, as the loop below
		// relies on each IsValid call stepping forward.
		store.IsValid();
		global::OperatorToken op = store.GetHolder() as global::OperatorToken;
		// A leading operator must be the expected keyword; any other operator throws.
		if ((op != null)) {
			if ((op.GetItem() == global::StringTable.GetString(-909079720))) {
				store.IsValid();
			} else {
				throw new global::ItemException(string.Format(global::StringTable.GetString(-909080111), op));
			}
		}
		// An argument here starts the first subsection header, whose second argument, the entry
		// count, must follow.
		global::ArgumentNode first = store.GetHolder() as global::ArgumentNode;
		if ((first != null)) {
			global::ArgumentNode second;
			if (!((global::IDescriptorHolder)store).TryGetHolder<global::ArgumentNode>(out second)) {
				throw new global::ItemException(string.Format(global::StringTable.GetString(-909080542), first, store.GetHolder()));
			}
			global::SubsectionRange range = new global::SubsectionRange(first.ToInt64(), second.ToInt32());
			global::DelimiterState delimiters = new global::DelimiterState();
			// CR (13) and LF (10) are given to the delimiter state for the entry scan, so line
			// ends appear as LineBreakToken; the same state is passed to ReadValue after the loop.
			store.WriteValue((global::System.Byte)13, delimiters);
			store.WriteValue((global::System.Byte)10, delimiters);
			global::System.Boolean pending = false;
			elements = new System.Collections.Generic.List<global::Expression2>();
			global::System.Int32 index = 0;
			while (store.IsValid()) {
				// A line break closes the gathered line, and only a line that gathered tokens is
				// processed.
				if ((store.GetHolder() is global::LineBreakToken)) {
					if (pending) {
						pending = false;
						index = global::BlockParser.ProcessEntry(elements, state, lenient, index, ref range);
						elements.Clear();
					}
				} else if (!(store.GetHolder() is global::StringToken)) {
					global::OperatorToken token;
					System.Boolean isLineOperator;
					token = store.GetHolder() as global::OperatorToken;
					isLineOperator = token != null && (token.GetItem() == global::StringTable.GetString(-908923125) || token.GetItem() == global::StringTable.GetString(-908914308));
					// Tokens other than arguments, StringTokens and the two entry keywords end the
					// scan, leaving that token current for ReadDictionary.
					if (!(store.GetHolder() is global::ArgumentNode) && !isLineOperator) {
						break;
					}
					pending = true;
					elements.Add(store.GetHolder());
				}
			}
			// Handles a last line that had no line break after it.
			if (elements.Count > 0) {
				global::BlockParser.ProcessEntry(elements, state, lenient, index, ref range);
			}
			store.ReadValue(delimiters);
		}
		state.SetContext(global::BlockParser.ReadDictionary(store, lenient));
		return state.Build();
	}

	/// <summary>
	/// Holds a cached delegate for describing items; DescribeItems fills describer on its first
	/// use.
	/// </summary>
	[global::System.Serializable]
	private sealed class ItemFormatter
	{

		public static global::System.Func<global::Expression2, global::System.String> describer;

		public static readonly global::BlockParser.ItemFormatter Instance = new global::BlockParser.ItemFormatter();

		public ItemFormatter() {
		}

		internal global::System.String FormatItem(global::Expression2 item) {
			return item.ToString();
		}
	}

	/// <summary>
	/// Wraps the item list so DescribeItems can take it by ref.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto)]
	private struct ItemHolder
	{
		[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		public global::System.Collections.Generic.List<global::Expression2> Items;
	}

	/// <summary>
	/// Returns the next entry index within the current subsection. When index reaches the
	/// subsection's count, the line must be a new header of two arguments, and the index restarts
	/// at 0. Otherwise the last token chooses the action: the first keyword counts the entry
	/// without storing it, the second stores it, and anything else counts as malformed.
	/// </summary>
	private static global::System.Int32 ProcessEntry(System.Collections.Generic.List<global::Expression2> items, global::GlyphBuildState state, System.Boolean lenient, System.Int32 index, ref global::SubsectionRange range) {
		global::BlockParser.ItemHolder holder;
		holder.Items = items;
		global::ArgumentNode firstArgument;
		global::ArgumentNode secondArgument;
		if ((index == range.GetCount())) {
			firstArgument = holder.Items[0] as global::ArgumentNode;
			if ((firstArgument != null)) {
				secondArgument = holder.Items[1] as global::ArgumentNode;
				if ((secondArgument != null)) {
					range = new global::SubsectionRange(firstArgument.ToInt64(), secondArgument.ToInt32());
					return 0;
				}
			}
			throw new global::ItemException(string.Format(global::StringTable.GetString(-909080480), holder.Items[0], holder.Items[1]));
		}
		// Lines of two tokens or fewer are not entries, and lenient mode leaves the index
		// unchanged for them.
		if (holder.Items.Count <= 2) {
			if (!lenient) {
				throw new global::ItemException(global::BlockParser.DescribeItems(ref holder));
			}
			return index;
		}
		global::OperatorToken last = holder.Items[(holder.Items.Count - 1)] as global::OperatorToken;
		if ((last != null)) {
			if ((last.GetItem() == global::StringTable.GetString(-908923125))) {
				return (index + 1);
			} else if ((last.GetItem() != global::StringTable.GetString(-908914308))) {
				if (!lenient) {
					throw new global::ItemException(global::BlockParser.DescribeItems(ref holder));
				}
				return index;
			}
			global::ArgumentNode start = holder.Items[0] as global::ArgumentNode;
			if ((start != null)) {
				global::ArgumentNode count = holder.Items[1] as global::ArgumentNode;
				if ((count != null)) {
					// For example, with a range first of 10 and index 2, the line "500 0" followed
					// by the second keyword gives AddEntry(12, 0, 500) and returns 3.
					state.AddEntry((range.GetFirst() + index), count.ToInt32(), start.ToInt64());
					return (index + 1);
				}
			}
		} else if (!lenient) {
			throw new global::ItemException(global::BlockParser.DescribeItems(ref holder));
		}
		return index;
	}

	/// <summary>
	/// If the current token is the dictionary keyword, the next holder must be a PdfDictionary.
	/// Otherwise lenient mode scans forward for that keyword, and strict mode, or a scan that finds
	/// nothing, throws.
	/// </summary>
	private static global::PdfDictionary ReadDictionary(global::IBinaryStore store, System.Boolean lenient) {
		global::OperatorToken op = store.GetHolder() as global::OperatorToken;
		if (((op != null) && (op.GetItem() == global::StringTable.GetString(-909080435)))) {
			global::PdfDictionary dictionary;
			if (!((global::IDescriptorHolder)store).TryGetHolder<global::PdfDictionary>(out dictionary)) {
				throw new global::ItemException(string.Format(global::StringTable.GetString(-909080445), store.GetHolder()));
			}
			return dictionary;
		}
		if (lenient) {
			global::System.Boolean found = false;
			while (store.IsValid()) {
				global::OperatorToken token;
				token = store.GetHolder() as global::OperatorToken;
				if ((token != null)) {
					if ((token.GetItem() == global::StringTable.GetString(-909080435))) {
						found = true;
						break;
					}
				}
			}
			global::PdfDictionary result;
			if ((found && ((global::IDescriptorHolder)store).TryGetHolder<global::PdfDictionary>(out result))) {
				return result;
			}
		}
		throw new global::ItemException(global::StringTable.GetString(-909078730));
	}

	/// <summary>
	/// Builds the error message from a prefix, the items joined by a separator, and a suffix; the
	/// formatting delegate is created once and kept in describer.
	/// </summary>
	private static global::System.String DescribeItems(ref global::BlockParser.ItemHolder holder) {
		return global::StringTable.GetString(-909078769) + string.Join(global::StringTable.GetString(-908939506), System.Linq.Enumerable.Select<global::Expression2, global::System.String>(holder.Items, global::BlockParser.ItemFormatter.describer ?? (global::BlockParser.ItemFormatter.describer = new global::System.Func<global::Expression2, global::System.String>(global::BlockParser.ItemFormatter.Instance.FormatItem)))) + global::StringTable.GetString(-909074001);
	}
}

/// <summary>
/// Reads through a readable, seekable stream and keeps in current the last byte read; atEnd records
/// whether the end has been reached.
/// </summary>
internal sealed class ByteCursor : global::IStreamReader, global::System.IDisposable
{
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly global::System.IO.Stream stream;
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly global::System.Boolean ownsStream;
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private global::System.Boolean atEnd;
	[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
	private global::System.Byte current;

	/// <summary>
	/// ownsStream defaults to true, in which case Dispose also disposes the stream.
	/// </summary>
	public ByteCursor(global::System.IO.Stream stream, System.Boolean ownsStream = true) {
		if ((stream == null)) {
			throw new global::System.ArgumentNullException();
		}
		if ((stream.CanRead == false)) {
			throw new global::System.ArgumentException(global::StringTable.GetString(-908909780));
		}
		if ((stream.CanSeek == false)) {
			throw new global::System.ArgumentException(global::StringTable.GetString(-908909697));
		}
		this.stream = stream;
		this.ownsStream = ownsStream;
	}

	[global::System.Runtime.CompilerServices.SpecialNameAttribute]
	public global::System.Int64 GetPosition() {
		return this.stream.Position;
	}

	[global::System.Runtime.CompilerServices.SpecialNameAttribute]
	public global::System.Byte GetCurrent() {
		return this.current;
	}

	private void SetCurrent(global::System.Byte value) {
		this.current = value;
	}

	[global::System.Runtime.CompilerServices.SpecialNameAttribute]
	public global::System.Int64 GetLength() {
		return this.stream.Length;
	}

	/// <summary>
	/// Despite its name, this reads the next byte into current and returns true. At the end of the
	/// stream it sets atEnd, sets current to 0 and returns false.
	/// </summary>
	public System.Boolean CanSeek() {
		System.Int32 value = stream.ReadByte();
		if (value == -1) {
			atEnd = true;
			this.SetCurrent(0);
			return false;
		}
		this.SetCurrent((System.Byte)value);
		return true;
	}

	/// <summary>
	/// Seeks back after reading, so neither the position nor current changes; the result is null at
	/// the end of the stream.
	/// </summary>
	public global::System.Nullable<global::System.Byte> PeekByte() {
		global::System.Int64 position = this.GetPosition();
		System.Int32 value = stream.ReadByte();
		stream.Seek(position, global::System.IO.SeekOrigin.Begin);
		if (value == -1) {
			return default(global::System.Nullable<global::System.Byte>);
		}
		return new global::System.Nullable<global::System.Byte>((System.Byte)value);
	}

	/// <summary>
	/// Returns the end flag. CanSeek sets it, Read recomputes it, and Seek clears it.
	/// </summary>
	public System.Boolean CanRead() {
		return atEnd;
	}

	public void Seek(System.Int64 position) {
		atEnd = false;
		if ((position == 0)) {
			stream.Seek(0, global::System.IO.SeekOrigin.Begin);
			this.SetCurrent(0);
		} else {
			// Reads the byte just before position into current, leaving the stream at position.
			// For example, Seek(5) sets Position to 4, reads byte 4 and ends at 5. A position past
			// the end sets atEnd instead.
			stream.Position = position - 1;
			this.CanSeek();
		}
	}

	/// <summary>
	/// Reads at most count bytes, or the whole buffer when count is null, into the start of buffer.
	/// A count below 0 or above the buffer length throws, and a length of 0 returns 0 without
	/// touching any state.
	/// </summary>
	public System.Int32 Read(System.Byte[] buffer, global::System.Nullable<System.Int32> count = default(global::System.Nullable<System.Int32>)) {
		System.Int32 length = buffer.Length;
		if (count.HasValue) {
			if (count.Value < 0) {
				throw new global::System.ArgumentOutOfRangeException(string.Format(global::StringTable.GetString(-908906901), count.Value));
			}
			if (count.Value > length) {
				throw new global::System.ArgumentOutOfRangeException(string.Format(global::StringTable.GetString(-908906820), count.Value, buffer.Length));
			}
			length = count.Value;
		}
		if (length == 0) {
			return 0;
		}
		System.Int32 read = stream.Read(buffer, 0, length);
		if (read > 0) {
			// Only the last byte actually read becomes current, and stream.Read may return fewer
			// bytes than requested.
			this.SetCurrent(buffer[read - 1]);
		}
		atEnd = stream.Position == stream.Length;
		return read;
	}

	public void Dispose() {
		if (ownsStream) {
			this.stream?.Dispose();
		}
	}
}
