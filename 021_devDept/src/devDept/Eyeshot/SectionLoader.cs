/*
 * Parses a list of text lines into entities. Statements ending in ';' are joined across lines and
 * stripped of delimited comments, and statements before a start marker are kept as header lines.
 * Data statements of the form '#n=KEYWORD(arguments)' are dispatched by keyword. ProcessEntry
 * tries the keyword table in TryCreateEntity, then a fixed keyword set that becomes SourceLabel
 * entries, and finally ConfigRecord records whose type string picks a class in CreateRecordEntity.
 * Every entity is built with the shared entries Hashtable, which LoadConfiguration creates first
 * and hands back to the caller at the end.
 */
using System;

namespace devDept.Eyeshot
{
	internal sealed class SectionLoader
	{
		/// <summary>
		/// Statements seen before the data section, including the statement that starts it;
		/// GetHeaderLines trims the tail.
		/// </summary>
		private System.Collections.Generic.List<string> headerLines;

		/// <summary>
		/// Shared table passed to every entity constructor. It is null until LoadConfiguration
		/// runs, so the private parsing methods only work once that method has begun.
		/// </summary>
		private System.Collections.Hashtable entries;

		private System.Collections.Generic.List<SourceLabel> extraEntries;

		/// <summary>
		/// Set by a few keyword branches in TryCreateEntity. Three of them overwrite it each time
		/// and two fill it only while it is still null, so the last overwriting entry wins over any
		/// earlier one.
		/// </summary>
		internal Element2 primaryEntry;

		private System.Collections.Generic.List<Element2> compositeEntries;

		/// <summary>
		/// Entities whose record type matches the data type string in AttachRecord; handed out by
		/// GetDataEntries.
		/// </summary>
		private System.Collections.Generic.List<Element2> dataEntries;

		internal bool isActive;

		/// <summary>
		/// Index of the last data statement whose '#n=' prefix parsed; other statements leave it
		/// unchanged.
		/// </summary>
		internal int currentSection;

		/// <summary>
		/// Set both before and after each statement is read, so while a statement is processed it
		/// points to the first line not yet consumed.
		/// </summary>
		internal int lineIndex;

		/// <summary>
		/// The three marker strings are searched for inside the arguments rather than compared to
		/// the keyword, and UpdateMarkers may replace them.
		/// </summary>
		private string curveMarker = StringResolver.Lookup(966201514);

		private string shapeMarker = StringResolver.Lookup(966201534);

		private string constraintMarker = StringResolver.Lookup(966201476);

		public SectionLoader()
		{
			this.isActive = true;
			this.headerLines = new System.Collections.Generic.List<string>();
			this.extraEntries = new System.Collections.Generic.List<SourceLabel>();
			this.compositeEntries = new System.Collections.Generic.List<Element2>();
			this.dataEntries = new System.Collections.Generic.List<Element2>();
		}

		/// <summary>
		/// Order sets priority: a keyword matched in TryCreateEntity never reaches the source-label
		/// or record paths, and records are tried only when both earlier steps return false.
		/// Matching uses the uppercased, mapped keyword, but the record paths get the whole line
		/// without its '#n=' prefix.
		/// </summary>
		private void ProcessEntry(int index, string line)
		{
			string keyword = string.Empty;
			string arguments = string.Empty;
			this.SplitEntry(line, ref keyword, ref arguments);
			keyword = keyword.ToUpper();
			ValueTextHelper.ApplyMapping(ref keyword);
			if (!this.TryCreateEntity(index, keyword, arguments, this.entries) && !this.TryAddSourceLabel(index, keyword, line))
			{
				this.TryCreateRecord(index, keyword, line);
			}
		}

		/// <summary>
		/// Builds a SourceLabel only for one fixed set of keywords, parsing the whole line with
		/// ffh. Any other keyword returns false and adds nothing.
		/// </summary>
		private bool TryAddSourceLabel(int index, string keyword, string line)
		{
			SourceLabel label = null;
			if (keyword == StringResolver.Lookup(966201446) || keyword == StringResolver.Lookup(966201419) || keyword == StringResolver.Lookup(966201432) || keyword == StringResolver.Lookup(966201387) || keyword == StringResolver.Lookup(966201407) || keyword == StringResolver.Lookup(966201349) || keyword == StringResolver.Lookup(966202360) || keyword == StringResolver.Lookup(966202332) || keyword == StringResolver.Lookup(966202272) || keyword == StringResolver.Lookup(966202264))
			{
				ConfigRecord record = new ConfigRecord(keyword);
				record.ffh(line);
				label = new SourceLabel(record);
			}
			if (label == null)
			{
				return false;
			}
			this.extraEntries.Add(label);
			return true;
		}

		private bool TryCreateAssembly(int index, string keyword, string arguments, System.Collections.Hashtable table)
		{
			Element2 entity = null;
			ValueTextHelper.ApplyMapping(ref keyword);
			if (keyword == StringResolver.Lookup(966202217))
			{
				entity = new Assembly2(index, keyword, arguments, table);
			}
			return entity != null;
		}

		/// <summary>
		/// Compares the keyword against each known value in turn and builds the first matching
		/// entity type. The result is only reported, not stored, except through primaryEntry.
		/// UpdateMarkers runs first so the marker tests use the current marker strings.
		/// </summary>
		private bool TryCreateEntity(int index, string keyword, string arguments, System.Collections.Hashtable table)
		{
			this.UpdateMarkers();
			Element2 entity = null;
			if (keyword == StringResolver.Lookup(966202227))
			{
				entity = new ControlPoint(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202201))
			{
				entity = new AxisVector(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202153))
			{
				entity = new PointRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202150))
			{
				entity = new PairedVectorTask(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202161))
			{
				entity = new CoordinateFrame(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202138))
			{
				entity = new ConfigLoader(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202083))
			{
				entity = new CoordinateRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202057))
			{
				entity = new ParsedSolidItem(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202054))
			{
				entity = new Arc2(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202068))
			{
				entity = new Cylinder(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202019))
			{
				entity = new PlaneEntity(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202035))
			{
				entity = new RunSegmentParser(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202003))
			{
				entity = new NurbsSurfaceSection(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966201973))
			{
				entity = new LinkSection(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966201926))
			{
				entity = new TargetLoader(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966201897))
			{
				entity = new SignatureNode(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966201917))
			{
				entity = new OptionalLink(index, keyword, arguments, table, false);
			}
			else if (keyword == StringResolver.Lookup(966201870))
			{
				entity = new OptionalLink(index, keyword, arguments, table, true);
			}
			else if (keyword == StringResolver.Lookup(966201877))
			{
				entity = new ChamferEntry(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208997))
			{
				entity = new ParsedItemList(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209012))
			{
				entity = new ParsedIndexList(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208964))
			{
				entity = new GroupNode2(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208983))
			{
				entity = new ReferenceScale(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208956))
			{
				entity = new ReferenceList(index, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208909))
			{
				entity = new BoundaryEntry(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208912))
			{
				entity = new GroupReference(index, keyword, arguments, table);
				this.primaryEntry = entity;
			}
			else if (keyword == StringResolver.Lookup(966208840))
			{
				entity = new GroupEntry(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208860))
			{
				entity = new RecordLoader(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208800))
			{
				entity = new BoundaryRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208828))
			{
				entity = new ReferenceEntry2(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208774))
			{
				entity = new ValueRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208748))
			{
				entity = new ScaledFrame(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208756))
			{
				entity = new CoordinateRecord2(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208731))
			{
				entity = new ReferenceRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208701))
			{
				entity = new CompositeRecord(index, keyword, arguments, table);
				this.primaryEntry = entity;
			}
			else if (keyword == StringResolver.Lookup(966208662))
			{
				entity = new ValueParser(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208624))
			{
				entity = new ResolvedGroup(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208582))
			{
				entity = new FlagReference(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208546))
			{
				entity = new NodeReferenceGroup(index, keyword, arguments, table);
				if (this.primaryEntry == null)
				{
					this.primaryEntry = entity;
				}
			}
			else if (keyword == StringResolver.Lookup(966208542))
			{
				entity = new IndexedGroup(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209534))
			{
				entity = new ComponentListParser(index, keyword, arguments, table, false);
			}
			else if (keyword == StringResolver.Lookup(966209473))
			{
				entity = new ComponentListParser(index, keyword, arguments, table, true);
			}
			else if (keyword == StringResolver.Lookup(966209490))
			{
				entity = new ParsedLineItem(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209418))
			{
				entity = new IndexedItemPair(index, keyword, arguments, table);
			}
			else if (arguments.Contains(this.constraintMarker))
			{
				if (!arguments.Contains(StringResolver.Lookup(966209383)))
				{
					entity = new ConstraintEntity(index, keyword, arguments, table);
				}
			}
			else if (keyword == StringResolver.Lookup(966209394))
			{
				entity = new PairLoader(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209364))
			{
				entity = new ResolvedEntry(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209290))
			{
				entity = new IndexedSection(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209257))
			{
				entity = new LayerGroup(index, keyword, arguments, table);
				if (this.primaryEntry == null)
				{
					this.primaryEntry = entity;
				}
			}
			else if (keyword == StringResolver.Lookup(966209268))
			{
				entity = new PairedRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209245))
			{
				entity = new NamedItemPair(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209202) || keyword == StringResolver.Lookup(966209147))
			{
				entity = new ActivationState(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209118))
			{
				entity = new ReferenceFeature(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966209080))
			{
				entity = new ResolvableItem(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207979))
			{
				entity = new PairedSection(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207940))
			{
				entity = new LinkedRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207913))
			{
				entity = new LinkRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207932))
			{
				entity = new PatternRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966202217))
			{
				entity = new Assembly2(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207882))
			{
				entity = new EntityGroup(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207902))
			{
				entity = new FaceSource(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207844))
			{
				entity = new BracketedListNode(index, keyword, arguments, table);
				this.primaryEntry = entity;
			}
			else if (keyword == StringResolver.Lookup(966207791))
			{
				entity = new ParsedRecord(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207757))
			{
				entity = new GroupLoader(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207767))
			{
				entity = new TableEntry(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207731))
			{
				entity = new TableEntry(index, keyword, arguments, table);
			}
			else if (arguments.Contains(this.curveMarker))
			{
				entity = new ImportedCurve(index, arguments, table);
			}
			else if (arguments.Contains(this.shapeMarker))
			{
				entity = new ShapeRecord(index, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207704))
			{
				entity = new ChildReference(index, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207660))
			{
				entity = new ParentChildLoader(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207669))
			{
				entity = new ParsedReference(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207618))
			{
				entity = new ConnectedPair(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207588))
			{
				entity = new TracedValue(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207558))
			{
				entity = new ValueTracker(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207522))
			{
				entity = new ParsedDimension(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207542))
			{
				entity = new Binding(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966207512))
			{
				entity = new ItemBinding(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208481))
			{
				entity = new SampleNode(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208461))
			{
				entity = new DimensionEntity(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208424))
			{
				entity = new DimensionEntity(index, keyword, arguments, table);
			}
			else if (keyword == StringResolver.Lookup(966208445))
			{
				entity = new ReferenceEntry(index, keyword, arguments, table);
			}
			// False when no branch matched or when the constraint branch built nothing.
			return entity != null;
		}

		/// <summary>
		/// An empty keyword, which is what remains when the statement has no '(', builds a record
		/// with a fixed name, parses the line with ffg and is typed by AssignRecordType. A named
		/// record is parsed with ffh and is not passed through AssignRecordType. Either way the
		/// result is true only when the record's type maps to an entity class.
		/// </summary>
		private bool TryCreateRecord(int index, string keyword, string line)
		{
			bool created = false;
			if (keyword == string.Empty)
			{
				ConfigRecord record = new ConfigRecord(StringResolver.Lookup(966208358))
				{
					ffa = index
				};
				record.ffg(line);
				this.AssignRecordType(record);
				if (this.TryAddRecord(record))
				{
					created = true;
				}
			}
			else
			{
				ConfigRecord namedRecord = new ConfigRecord(keyword)
				{
					ffa = index
				};
				namedRecord.ffh(line);
				if (this.TryAddRecord(namedRecord))
				{
					created = true;
				}
			}
			return created;
		}

		/// <summary>
		/// Picks one of two types for a record with an empty keyword. If any child record's type
		/// contains a given string, the record gets the type that CreateRecordEntity maps to
		/// ContainerEntity and that AttachRecord expands with AddContainerChildren. Otherwise it
		/// gets the type mapped to GroupNode and expanded with AddGroupChildren. The loop stops at
		/// the first match.
		/// </summary>
		private void AssignRecordType(ConfigRecord record)
		{
			bool found = false;
			foreach (ConfigRecord child in record.ffb)
			{
				if (!child.fez.Contains(StringResolver.Lookup(966208373)))
				{
					continue;
				}
				found = true;
				break;
			}
			if (found)
			{
				record.fez = StringResolver.Lookup(966208326);
				return;
			}
			record.fez = StringResolver.Lookup(966208338);
		}

		/// <summary>
		/// Records whose type has no entity class are dropped here, and the method returns false.
		/// </summary>
		private bool TryAddRecord(ConfigRecord record)
		{
			Element2 entity = this.CreateRecordEntity(record);
			if (entity == null)
			{
				return false;
			}
			this.AttachRecord(record, entity);
			return true;
		}

		/// <summary>
		/// Copies the record's ffa onto the entity's lps, then routes by type. The two group-like
		/// types get their children built and attached, the composite type goes to compositeEntries
		/// and the data type to dataEntries. Entities of any other type are built but kept nowhere
		/// in this class.
		/// </summary>
		private void AttachRecord(ConfigRecord record, Element2 entity)
		{
			entity.lps = record.ffa;
			string type = record.fez;
			if (type == StringResolver.Lookup(966208338))
			{
				this.AddGroupChildren(record, entity);
			}
			else if (type == StringResolver.Lookup(966208326))
			{
				this.AddContainerChildren(record, entity);
			}
			else if (type == StringResolver.Lookup(966208319))
			{
				this.compositeEntries.Add(entity);
			}
			else if (type == StringResolver.Lookup(966208253))
			{
				this.dataEntries.Add(entity);
			}
		}

		/// <summary>
		/// Builds an entity for every child record whose type maps to a class and skips the rest.
		/// Each child gets the parent record's ffa rather than its own.
		/// </summary>
		private void AddContainerChildren(ConfigRecord record, Element2 parent)
		{
			foreach (ConfigRecord childRecord in record.ffb)
			{
				Element2 child = this.CreateRecordEntity(childRecord);
				if (child == null)
				{
					continue;
				}
				child.lqg(childRecord);
				child.lps = record.ffa;
				parent.AddChild(child);
			}
		}

		/// <summary>
		/// Same as AddContainerChildren, except that children of the group type are skipped, so
		/// nested groups are not added under this parent.
		/// </summary>
		private void AddGroupChildren(ConfigRecord record, Element2 parent)
		{
			foreach (ConfigRecord childRecord in record.ffb)
			{
				if (childRecord.fez == StringResolver.Lookup(966208338))
				{
					continue;
				}
				Element2 child = this.CreateRecordEntity(childRecord);
				if (child == null)
				{
					continue;
				}
				child.lqg(childRecord);
				child.lps = record.ffa;
				parent.AddChild(child);
			}
		}

		/// <summary>
		/// Maps a record type string to its entity class and passes the shared entries table.
		/// Unknown types return null, which callers treat as a skip or a failure.
		/// </summary>
		private Element2 CreateRecordEntity(ConfigRecord record)
		{
			string type = record.fez;
			Element2 entity = null;
			if (type == StringResolver.Lookup(966208326))
			{
				entity = new ContainerEntity(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208209))
			{
				entity = new TextItem(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208373))
			{
				entity = new ReferenceSection(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208163))
			{
				entity = new ReportEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208177))
			{
				entity = new LinkedEntity(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208107))
			{
				entity = new ScaleSource(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208078))
			{
				entity = new ReferenceBinding(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208034))
			{
				entity = new LinkNode(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208001))
			{
				entity = new UnitScaleReader(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206957))
			{
				entity = new ValueList(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206921))
			{
				entity = new EdgeEntity(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206928))
			{
				entity = new LinkedResource(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206900))
			{
				entity = new NetworkEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208338))
			{
				entity = new GroupNode(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206875))
			{
				entity = new FallbackEntity(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208319))
			{
				entity = new CompositeEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206834))
			{
				entity = new ItemShape(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206787))
			{
				entity = new ChannelSource(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206805))
			{
				entity = new ResolvedPoint(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206759))
			{
				entity = new SourceEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206747))
			{
				entity = new AssetEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206712))
			{
				entity = new NestedSectionLoader(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206670))
			{
				entity = new ComponentResolver(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206636))
			{
				entity = new ReferenceEntity(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206645))
			{
				entity = new NestedSectionReference(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206623))
			{
				entity = new CacheSlotEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206579))
			{
				entity = new ColorOverride(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966206533))
			{
				entity = new KeyEntry(record, this.entries);
			}
			else if (type == StringResolver.Lookup(966208253))
			{
				entity = new NodeGroup(record, this.entries);
			}
			return entity;
		}

		/// <summary>
		/// The keyword is the trimmed text before the first '('. The arguments are the trimmed text
		/// after it, cut back from the end through the last ')'. E.g. 'ABC (1,2)' gives 'ABC' and
		/// '1,2'. With no ')' the arguments keep everything after '('. With no '(' both outputs
		/// keep the values passed in, which ProcessEntry sets to empty.
		/// </summary>
		private void SplitEntry(string line, ref string keyword, ref string arguments)
		{
			int position = line.IndexOf('(');
			if (position > -1)
			{
				keyword = line.Substring(0, position);
				keyword = keyword.Trim();
				arguments = line.Substring(position + 1);
				arguments = arguments.Trim();
				if (arguments.IndexOf(')') > -1)
				{
					while (arguments.Length > 0)
					{
						if (arguments[arguments.Length - 1] == ')')
						{
							arguments = arguments.Remove(arguments.Length - 1, 1);
							return;
						}
						arguments = arguments.Remove(arguments.Length - 1, 1);
					}
				}
			}
		}

		/// <summary>
		/// Accepts only statements that start with '#' and contain '=', and the text before '='
		/// must parse as an int. E.g. '#12 = ABC(1)' sets index to 12 and line to ' ABC(1)'. index
		/// is reset to 0 even on failure, while line changes only on success.
		/// </summary>
		private bool TryParseIndex(ref string line, ref int index)
		{
			index = 0;
			string text = line;
			bool parsed = false;
			if (text.Length > 0 && text[0] == '#')
			{
				text = text.Remove(0, 1);
				int separator = text.IndexOf('=');
				if (separator > -1)
				{
					string indexText = text.Substring(0, separator).Trim();
					text = text.Remove(0, separator + 1);
					if (int.TryParse(indexText, out index))
					{
						line = text;
						parsed = true;
					}
				}
			}
			return parsed;
		}

		/// <summary>
		/// Joins trimmed lines from position until a line, or the joined text, ends in ';', drops
		/// that ';' and then removes delimited comments. E.g. lines '#5=ABC(1,' and '2);' give
		/// '#5=ABC(1,2)'. position ends one past the last line consumed. If no ';' is found, the
		/// text gathered so far is returned.
		/// </summary>
		private string ReadStatement(System.Collections.Specialized.StringCollection lines, ref int position)
		{
			string statement = string.Empty;
			while (position < lines.Count)
			{
				string line = lines[position].Trim();
				int lineEnd = line.LastIndexOf(';');
				// Requiring lineEnd > 0 means a line holding only ';' is caught by the joined-text
				// test below, and only when text was collected before it.
				if (lineEnd > 0 && lineEnd == line.Length - 1)
				{
					line = line.Remove(lineEnd);
					statement = string.Concat(statement, line);
					break;
				}
				statement = string.Concat(statement, line);
				int statementEnd = statement.LastIndexOf(';');
				if (statementEnd > 0 && statementEnd == statement.Length - 1)
				{
					statement = statement.Remove(statementEnd);
					break;
				}
				position++;
			}
			int commentStart = statement.IndexOf(StringResolver.Lookup(966177495));
			int commentEnd;
			// Removes each delimited comment, including its two-character closing marker. The end
			// is searched after the start, and a comment with no end is left as it is.
			while (commentStart != -1)
			{
				commentEnd = statement.IndexOf(StringResolver.Lookup(966177440), commentStart + StringResolver.Lookup(966177495).Length);
				if (commentEnd == -1)
					break;
				statement = statement.Remove(commentStart, commentEnd - commentStart + 2);
				commentStart = statement.IndexOf(StringResolver.Lookup(966177495));
			}
			position++;
			return statement;
		}

		/// <summary>
		/// Runs the whole load. Statements are read one by one and collected as header lines until
		/// the start marker, then parsed as '#n=' entries until the end marker; after that,
		/// statements are ignored unless the start marker appears again. Returns false for null
		/// lines, when ReportProgress returns false, or when the final table is empty. table is
		/// assigned in the last case but not in the first two.
		/// </summary>
		internal bool LoadConfiguration(System.Collections.Specialized.StringCollection lines, ModelLoader loader, ref System.Collections.Hashtable table)
		{
			this.entries = new System.Collections.Hashtable();
			if (lines == null)
			{
				return false;
			}
			bool inHeader = true;
			bool inData = false;
			int position = 0;
			int index = -1;
			while (position < lines.Count)
			{
				this.lineIndex = position;
				string statement = this.ReadStatement(lines, ref position);
				this.lineIndex = position;
				if (inData)
				{
					// Statements without a parsable '#n=' prefix are skipped here but are still
					// tested against the end marker.
					if (this.TryParseIndex(ref statement, ref index))
					{
						this.currentSection = index;
						this.ProcessEntry(index, statement);
					}
					if (statement == StringResolver.Lookup(966206499))
					{
						inData = false;
					}
				}
				else if (inHeader)
				{
					this.headerLines.Add(statement);
				}
				// This test comes after the header add, so the start marker statement itself is
				// stored among the header lines.
				if (statement == StringResolver.Lookup(966206512))
				{
					inData = true;
					inHeader = false;
				}
				// Progress is reported as lines consumed out of lines.Count; the final 100 of 100
				// call happens only after a full pass.
				if (!loader.ReportProgress(position, lines.Count))
				{
					return false;
				}
			}
			loader.ReportProgress(100, 100);
			// RemoveEmptyTables runs before the count test below, so whatever it removes does not
			// count toward success.
			ModelGroup.RemoveEmptyTables(this.entries);
			table = this.entries;
			if (table.Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes up to two statements from the end of the stored list on every call and returns
		/// that same list, so repeated calls keep shortening it. When the data section was reached,
		/// the first statement removed is the start marker statement.
		/// </summary>
		internal System.Collections.Generic.List<string> GetHeaderLines()
		{
			if (this.headerLines.Count > 0)
			{
				this.headerLines.RemoveAt(this.headerLines.Count - 1);
			}
			if (this.headerLines.Count > 0)
			{
				this.headerLines.RemoveAt(this.headerLines.Count - 1);
			}
			return this.headerLines;
		}

		internal System.Collections.Generic.List<Element2> GetDataEntries()
		{
			return this.dataEntries;
		}

		internal System.Collections.Generic.List<SourceLabel> GetExtraEntries()
		{
			return this.extraEntries;
		}

		/// <summary>
		/// Switches all three markers to their alternate values while ValueTextHelper.Substituted
		/// is set; nothing in this class switches them back.
		/// </summary>
		private void UpdateMarkers()
		{
			if (ValueTextHelper.Substituted)
			{
				this.curveMarker = StringResolver.Lookup(966206475);
				this.shapeMarker = StringResolver.Lookup(966206488);
				this.constraintMarker = StringResolver.Lookup(966206485);
			}
		}
	}
}
