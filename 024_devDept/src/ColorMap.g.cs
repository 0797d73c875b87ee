using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

#pragma warning disable CS1591

sealed class ExportJob : ICursorFactory
{
	readonly IBlobCompiler compiler;
	readonly IItemProvider provider;
	readonly Canvas2 canvas;

	public ExportJob(IBlobCompiler compiler,
		IItemProvider provider, Canvas2 canvas)
	{
		this.compiler = compiler;
		this.provider = provider;
		this.canvas = canvas;
	}
}
sealed partial class RecordFactory
{
	readonly IItemProvider provider;

	readonly IBlobCompiler compiler;

	public RecordFactory(IBlobCompiler compiler, IItemProvider provider)
	{
		this.compiler = compiler; this.provider = provider;
	}
	public IMetadataReader Create(
		PropertyMap dictionary)
	{
		InternedString type =
			ItemLookupExtensions.FindKey(dictionary,
			InternedString.Key495);

		if (!InternedString.Key210.EqualsKey
			(type)) { throw new DataFormatException(
				string.Format(StringTable.lha(873968274),
			type)); }

		RenderSettings settings;
		InternedString subtype;
		IReadOnlyDictionary<int, double> widths =
			ReadWidths(dictionary);
		GlyphRenderer verticalMetrics;
		ILookupResolver resolver;
		InternedString baseName;
		TaggedText encoding;
		double? defaultWidth;
		defaultWidth = null;
		BigEndianShortTable cidMap;
		NumericObject number;
		if (ByteSequenceMerger.irt<NumericObject>(dictionary,
			InternedString.Key161, compiler, out number))
		{

			defaultWidth =
				number.ToDouble();
		}
		verticalMetrics = ReadVerticalMetrics(dictionary);
		settings = null;
		PropertyMap descriptor;
		if (TryGetDescriptor(dictionary, out descriptor))
		{
			settings = ColorSpace.ptk(descriptor, compiler);
		}
		resolver = CreateResolver(settings);
		baseName = ItemLookupExtensions.FindKey(dictionary, InternedString.Key35);
		encoding = ReadEncoding(dictionary);
		subtype = ItemLookupExtensions.FindKey(dictionary, InternedString.Key463);

		if (InternedString.Key77.EqualsKey(subtype))
		{
			return new BitmapElement(resolver,
				type,
				subtype,
				baseName,
				encoding,
				settings,
				verticalMetrics,
				widths,
				defaultWidth
				);
		}
		if (InternedString.Key79.EqualsKey(subtype))
		{
			cidMap = ReadCidMap(dictionary);
			return new ScaledGlyphSource(type,
				subtype,
				baseName,
				encoding,
				settings,
				resolver,
				verticalMetrics,
				widths,
				defaultWidth,
				cidMap
				);
		}
		return null;
	}

	static GlyphRenderer ReadVerticalMetrics(
		PropertyMap dictionary)
	{
		Dictionary<int, double> widths = new();
		Dictionary<int, GlyphOutline> outlines = new();
		DoublePair defaults;

		if (dictionary.TryGet(InternedString.Key162, out Expression2 defaultEntry) &&
			defaultEntry is ReadOnlyCommandList defaultArray)
		{
			double x = ((NumericObject)defaultArray.GetValue()[0]).ToDouble();
			double y = ((NumericObject)defaultArray.GetValue()[1]).ToDouble();
			defaults = new DoublePair(x, y);
		}
		else
		{
			defaults = DoublePair.Default;
		}

		if (dictionary.TryGet(InternedString.Key523, out Expression2 widthsEntry) &&
			widthsEntry is ReadOnlyCommandList entries)
		{
			for (int entry = 0; entry < entries.GetValue().Count; entry++)
			{
				NumericObject first = (NumericObject)entries.GetValue()[entry];
				Expression2 next = entries.GetValue()[++entry];
				if (next is ReadOnlyCommandList group)
				{
					for (int item = 0; item < group.GetValue().Count; item++)
					{
						int code = first.ToInt() + item / 3;
						NumericObject width = (NumericObject)group.GetValue()[item];
						NumericObject originX = (NumericObject)group.GetValue()[++item];
						NumericObject originY = (NumericObject)group.GetValue()[++item];
						widths[code] = width.ToDouble();
						outlines[code] = new GlyphOutline(originX.ToDouble(), originY.ToDouble());
					}
				}
				else
				{
					int firstCode = first.ToInt();
					int lastCode = ((NumericObject)next).ToInt();
					NumericObject width = (NumericObject)entries.GetValue()[++entry];
					NumericObject originX = (NumericObject)entries.GetValue()[++entry];
					NumericObject originY = (NumericObject)entries.GetValue()[++entry];
					for (int code = firstCode; code <= lastCode; code++)
					{
						widths[code] = width.ToDouble();
						outlines[code] = new GlyphOutline(originX.ToDouble(), originY.ToDouble());
					}
				}
			}
		}
		return new GlyphRenderer(defaults, widths, outlines);
	}


	BigEndianShortTable ReadCidMap(
	PropertyMap dictionary)
	{
		Expression2 entry;
		if (
		!dictionary.TryGet(InternedString.Key81, out entry))
		{
			return new BigEndianShortTable();
		}
		InternedString name;
		if (Finder.TryResolve
			<InternedString>(
			entry, compiler,
			out name))
		{
			return new BigEndianShortTable();
		}

		CachedValue stream;
		if (!
		Finder.TryResolve
		<CachedValue>(
		entry, compiler,
			out stream))
		{
			throw new
				ParseException(
				 string.Format(StringTable.lha(873969627),
			 dictionary));
		}
		return new BigEndianShortTable
			(ByteSequenceMerger.ReconstructRows(stream, provider, compiler));
	}

	string ReadText(PropertyMap dictionary, InternedString key)
	{
		Expression2 value;
		if (!dictionary.TryGet(key, out value))
		{
			return string.Empty;
		}

		if (value is EncodedText text)
		{
			return text.GetValue();
		}
		if (value is ByteStringValue bound)
		{
			return bound.GetValue();
		}
		if (value is KeyWrapper reference)
		{
			if (Finder.TryResolve(
			reference, compiler, out EncodedText resolvedText))
			{
				return resolvedText.GetValue();
			}
			if (Finder.TryResolve(
			reference, compiler, out ByteStringValue resolvedBound))
			{
				return resolvedBound.GetValue();
			}
			throw new
				ParseException(
				string.Format(StringTable.lha(873968640),
				key, dictionary));
		}
		return string.Empty;
	}
}
struct SlotEntry
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	GpuBuffer
		item;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	int
		index;

	public SlotEntry(
		GpuBuffer item,
		int index)
	{
		this.item
			= item;
		this.index = index;
	}

	public GpuBuffer GetItem()
	{
		return item;
	}


	public void SetItem(
		GpuBuffer value)
	{
		item = value;
	}

	public int GetIndex() { return index; }

	public void SetIndex(int value)
	{ index = value; }
}
sealed class PageLayout
{
	internal readonly ResourceTable resources; internal readonly IBlobCompiler context;
	readonly Lazy<string> text;
	readonly PropertyMap parameters;
	readonly int pageNumber;
	readonly Brush2 mediaBox;
	readonly MediaBox document;
	readonly ContentResult page;
	readonly PageRotation orientation;
	readonly double scaleX;
	readonly double scaleY;
	readonly Matrix2D matrix;
	readonly PageExtras extras;

	internal PageLayout(
		int pageNumber, PropertyMap parameters,
		MediaBox document, Brush2 mediaBox, PageRotation orientation, ContentResult page,
		ResourceTable resources,
		IBlobCompiler context)
	{
		if ( pageNumber <= 0)
			throw new ArgumentOutOfRangeException(
				StringTable.lha(873907619),
			StringTable.lha(873907630));

		this.parameters =
			parameters ??
			throw new ArgumentNullException(
				StringTable.lha(873907701));

		this.pageNumber =
			pageNumber;
		this.document = document;
		this.mediaBox = mediaBox;
		this.orientation =
			orientation;
		this.page =
			page;
		text = new Lazy<string>(
			() => BuildText(GetPage()));

		RotatedRectangle? bounds =
			GeometryHelpers.pys(
			document.jmz(),
			mediaBox.abht());

		RotatedRectangle box =
		bounds ??
			mediaBox.abht();

		scaleX = orientation.jta() ?
			box.Height() :
			box.Width();

		scaleY =
			orientation.jta() ?
			box.Width() :
			box.Height();

		matrix =
			MatrixFactory.uul(box);

		extras = new PageExtras(this,
			resources);

		this.resources = resources;
		this.context =
			context ??
			throw new ArgumentNullException(
				StringTable.lha(873907680));
	}

	public PropertyMap GetParameters()
	{
		return parameters;
	}
	public int GetPageNumber()
	{
		return pageNumber;
	}
	public Brush2 GetMediaBox()
	{
		return mediaBox;
	}
	public MediaBox GetDocument()
	{
		return document;
	}
	internal ContentResult GetPage()
	{
		return
			page;
	}
	public PageRotation GetOrientation()
	{
		return
		orientation;
	}
	public IReadOnlyList<LineAnnotation> GetTextRuns()
	{
		return GetPage()?.abkx() ?? new LineAnnotation[0];
	}
	public string GetText()
	{
		return text.Value;
	}
	public double GetScaleX()
	{
		return scaleX;
	}
	public double GetScaleY()
	{
		return scaleY;
	}
	public Matrix2D GetMatrix()
	{
		return matrix;
	}
	public int GetCount()
	{
		return GetPage().
			abkz();
	}
	public IReadOnlyList<
		IBlobSerializer>
		GetAnnotations()
	{
		return
			GetPage()
			.abkw();
	}

	[NonLocalized] public PageExtras
		Extras =>
		extras;

	static string
		BuildText(ContentResult content)
	{
		if (
		content
				?.
			abkx() == null) {
			return string.Empty;
		}

		System.Text.StringBuilder builder =
			new();

		for (int i = 0; i <
			content.abkx().Count;
				i++)
		{
			builder
				.Append(content.abkx()[i].
				GetLabel()
				);
		}
		return builder.ToString();
	}
	public IEnumerable<
		DataItem>
		GetWords()
	{
		return GetWords(
			BlockGrouper.GetInstance());
	}

	public IEnumerable<
		DataItem>
		GetWords(
			IRecordMapper mapper)
	{
		return
		(mapper ??
		 BlockGrouper.GetInstance()).
			MapRecords(
				GetTextRuns());
	}
	public IReadOnlyList<
		AnnotationGroup>
		GetLines()
	{

		return LineBuilder.zyh(this,
			context,
			resources);
	}
	public IEnumerable<
		IResourceSource>
		GetFields()
	{
		return
		GetPage().abla();
	}
	public IReadOnlyList<
		OutlineNode>
		GetBookmarks()
	{
		return GetPage().ablb();
	}
	public sealed class PageExtras
	{
		readonly PageLayout owner;
		readonly ResourceTable resources;
		internal PageExtras(
			PageLayout owner,
			ResourceTable resources)
		{
			this.owner =
				owner;
			this.resources =
				resources;
		}
		public IReadOnlyList<
			StyleRunList>
			GetForms()
		{
			return owner.GetPage()?.
			abky() ??new List<StyleRunList>();
		}
		public IEnumerable<
			MemberDescriptor>
			GetImages()
		{
			return resources.pke();
		}
		public IReadOnlyDictionary<
			string, IReadOnlyList<
			Link>>
			GetLinkGroups()
		{
			List<
				Link>
				links =new();
			CollectLinks(
				owner.
				GetPage()?.
				ablb(),
				ref links);
			return
			links.GroupBy(
				(link) =>
				 link.vuq()).
				ToDictionary(
				(group) => group.Key,
				group =>
				(IReadOnlyList<Link>)group.ToList());
		}
		void CollectLinks(
			IReadOnlyList<
				OutlineNode>
				nodes,
			ref List<
				Link>
				links)
		{
			if (nodes == null || nodes.Count == 0)
			{
				return;
			}
			foreach (
				var node in
					nodes)
			{
				if (
				node.ActionName() ==
					StringTable.lha(873907642))
				{
					links.Add(
						new Link(node,
							owner.
							context));
				}
				else if (
				node.Children()?.Count >0)
				{
					CollectLinks(
						node.Children(),
						ref links);
				}
			}
		}
	}
}
[Guid("9eb576dd-9f77-4d86-81aa-8bab5fe490e2")]
sealed class WrappedHandle :
	NativeObjectHandle2
{
	public WrappedHandle(NativeSession
		session,
		HandleInfo
		info)
		:
		base(IntPtr.Zero)
	{
		session.
muz(
				info,
				this);
	}

	public WrappedHandle(nint handle)
		: base(handle)
	{
	}

	public static explicit operator WrappedHandle(
		nint ptr)
	{
		if (ptr == IntPtr.Zero)
		{
			return null;
		}

		return new WrappedHandle(ptr);
	}
}
sealed class OperandList
{
	private readonly System.Collections.Generic.List<object> items =
		new();

	public OperandList()
	{
	}

	public void AddString(
	string value)
	{
		items.Add(
			value
		);
	}

	public void AddInteger(
		int value)
	{ items.Add(
			value); }

	public void AddReal(
	double value)
	{ items.Add(
			value); }

	public void AddBoolean(
	bool
		value)
	{items.Add(
	value); }

	public void AddList(
		OperandList value)
	{
		items.Add(
			value);
	}

	public void Execute(
		ExecutionContext context)
	{
		foreach (var item in items)
		{
			if (item is string
				name)
			{
				IRequestHandler handler =
				context.
				hjf().wzt(
					name);

				if (handler !=
					null)
				{
					handler.
					Handle(
					context);
				}
				else
				{
					throw new InvalidOperationException(
					StringTable.lha(873889383) +
							name);
				}
			}
			else
			{
				context.
				hjc().Push(
				item);
			}
		}

		while (context.
			hjc().Any()
			&& context.
			hjc().Peek() is
			OperandList)
		{
			(
			(
				OperandList)context.
				hjc().Pop()).
			Execute(
			context);
		}
	}
}


#pragma warning restore CS1591
