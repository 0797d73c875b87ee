/*
 * Reads items and layers out of a keyed archive opened through TextSource, and copies each entry's
 * named values into the caller's settings, record and buffer objects. The constructor opens the
 * source, takes its header view and locates two indexed arrays that every later method reads.
 * Items feed ReadItem and both CreateFeatureSet overloads; layers feed ReadItemMeta,
 * TryReadGeometry and WriteGeometry. Every key is fetched through StringResources, and most
 * numeric values are decoded by checking their ValueKind first: Chunked values go through
 * MeasurementReader, Real values through PointAccessor and Integer values through IntegerValue.
 * ReadItem, ReadItemMeta, TryReadGeometry and WriteGeometry check the index before reading, and
 * several switches throw when a value arrives with a kind they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

/// <summary>
/// Holds one opened archive for the object's lifetime. The four fields are assigned only in the
/// constructor and only read afterwards, so items and layers can be requested in any order and any
/// number of times.
/// </summary>
internal sealed class FeatureFile
{
	/// <summary>
	/// Underlying source. Besides supplying the header view, it is queried by TryLookup in ReadItem
	/// and CreateFeatureSet and is handed to every BufferAttribute that CreateFeatureSet builds.
	/// </summary>
	private TextSource source;

	/// <summary>
	/// Top-level group, used by the constructor to locate the two arrays and by WriteHeader for the
	/// archive-wide values.
	/// </summary>
	private GroupView header;

	/// <summary>
	/// Array of item groups, indexed by ReadItem and both CreateFeatureSet overloads. Its length is
	/// what GetItemCount and WriteHeader's start offset report.
	/// </summary>
	private IndexedArray items;

	/// <summary>
	/// Array of layer groups, indexed by ReadItemMeta, TryReadGeometry and WriteGeometry. Its
	/// length is what GetLayerCount and WriteHeader's end offset report.
	/// </summary>
	private IndexedArray layers;

	/// <summary>
	/// The header view has to exist before either array can be located, because both lookups go
	/// through it. Neither array is ever left null: a missing key falls back to an array built from
	/// the source.
	/// </summary>
	public FeatureFile(string path, ReaderOptions op)
	{
		// Opens the source with the given path, a fixed resource string and op.irc from the
		// caller's options.
		source = new TextSource(path, StringResources.GetString(923199624), op.irc);
		header = source.CreateView();
		// When the header has no item key, items becomes an IndexedArray built from the source
		// with a false flag. That keeps GetLength and the index checks callable on it.
		if (header.HasKey(StringResources.GetString(922955432)))
		{
			items = new IndexedArray(header.GetValue(StringResources.GetString(922955432)));
		}
		else
		{
			items = new IndexedArray(source, false);
		}
		// Same lookup-or-fallback for layers, under its own key.
		if (header.HasKey(StringResources.GetString(922955418)))
		{
			layers = new IndexedArray(header.GetValue(StringResources.GetString(922955418)));
		}
		else
		{
			layers = new IndexedArray(source, false);
		}
	}

	/// <summary>
	/// Delegates to the source. ReadItem, ReadItemMeta and WriteHeader call it first and return
	/// false when it fails; the feature-set and geometry methods do not call it.
	/// </summary>
	public bool IsArchiveValid()
	{
		return source.IsValid();
	}

	/// <summary>
	/// Number of entries in the layers array. A valid layer index for ReadItemMeta, TryReadGeometry
	/// and WriteGeometry is 0 to this value minus one.
	/// </summary>
	public long GetLayerCount()
	{
		return layers.GetLength();
	}

	/// <summary>
	/// Number of entries in the items array. A valid index for ReadItem and CreateFeatureSet is 0
	/// to this value minus one.
	/// </summary>
	public long GetItemCount()
	{
		return items.GetLength();
	}

	/// <summary>
	/// Copies archive-wide header values into info and returns true. It returns false, and leaves
	/// info untouched, when the archive is invalid.
	/// </summary>
	public bool WriteHeader(AppSettings info)
	{
		if (!IsArchiveValid())
		{
			return false;
		}
		info.SetProductName(new NamedReference(header.GetValue(StringResources.GetString(922955402))).GetText());
		// Major and minor both come from the iwx integer and are cast to uint before being stored.
		info.SetMajor((uint)new IntegerValue(header.GetValue(StringResources.GetString(922955385))).iwx());
		info.SetMinor((uint)new IntegerValue(header.GetValue(StringResources.GetString(922955366))).iwx());
		info.SetVersion(new NamedReference(header.GetValue(StringResources.GetString(922894668))).GetText());
		if (header.HasKey(StringResources.GetString(922955347)))
		{
			info.SetCopyright(new NamedReference(header.GetValue(StringResources.GetString(922955347))).GetText());
		}
		if (header.HasKey(StringResources.GetString(922955323)))
		{
			info.SetComment(new NamedReference(header.GetValue(StringResources.GetString(922955323))).GetText());
		}
		// The environment group has the same threshold/iterations layout that ReadItem uses for
		// iji and ijj and that ReadItemMeta uses for Units. Once the group exists the threshold is
		// required; iterations is optional and is cast from the iwx integer to int. A fresh Tuning
		// replaces any earlier environment.
		if (header.HasKey(StringResources.GetString(922955298)))
		{
			GroupView clProperties = new GroupView(header.GetValue(StringResources.GetString(922955298)));
			info.SetEnvironment(new Tuning());
			info.GetEnvironment().SetThreshold(new PointAccessor(clProperties.GetValue(StringResources.GetString(922955275))).GetX());
			if (clProperties.HasKey(StringResources.GetString(922955255)))
			{
				info.GetEnvironment().SetIterations((int)new IntegerValue(clProperties.GetValue(StringResources.GetString(922955255))).iwx());
			}
		}
		// Start and end offsets receive the item and layer counts, not positions. For example, an
		// archive with 3 items and 2 layers stores 3 and 2.
		info.SetStartOffset(items.GetLength());
		info.SetEndOffset(layers.GetLength());
		return true;
	}

	/// <summary>
	/// Fills info from item i: first plain texts and numbers, then nested groups, then the wrapped
	/// property block that CreateFeatureSet also walks. It returns false only for an invalid
	/// archive or an index outside 0 to count minus one. Past those checks it returns true, unless
	/// a value of an unhandled kind throws partway through. Absent optional keys leave the matching
	/// fields of info as they were, except where a fresh object is assigned.
	/// </summary>
	public bool ReadItem(int i, DataBlock2 info)
	{
		if (!IsArchiveValid())
		{
			return false;
		}
		// With 4 items, i may be 0 to 3; both -1 and 4 return false before anything is read.
		if (i < 0 || i >= items.GetLength())
		{
			return false;
		}
		// The item group holds a wrapped value under a fixed key. The wrapper supplies ijs through
		// GetId, and through GetWrapped it supplies the property group that the Layout2,
		// coordinate and extent sections below query by name.
		GroupView clView = new GroupView(items.GetItem(i));
		BoundaryWrapper viewWrapper = new BoundaryWrapper(clView.GetValue(StringResources.GetString(923208383)));
		GroupView clViewProperties = new GroupView(viewWrapper.GetWrapped());
		// iiw is read unconditionally, so every item must carry this key. The texts that follow
		// are optional.
		info.iiw = new NamedReference(clView.GetValue(StringResources.GetString(922894668))).GetText();
		info.ijs = viewWrapper.GetId();
		if (clView.HasKey(StringResources.GetString(923145239)))
		{
			info.iiv = new NamedReference(clView.GetValue(StringResources.GetString(923145239))).GetText();
		}
		if (clView.HasKey(StringResources.GetString(922938156)))
		{
			info.iiy = new NamedReference(clView.GetValue(StringResources.GetString(922938156))).GetText();
		}
		// iix is cleared only when the array has at least one element. An absent key or an empty
		// array leaves whatever iix already held, and a non-empty array replaces the whole list in
		// array order.
		if (clView.HasKey(StringResources.GetString(922955225)))
		{
			IndexedArray apProperties = new IndexedArray(clView.GetValue(StringResources.GetString(922955225)));
			if (apProperties.GetLength() > 0)
			{
				info.iix.Clear();
				for (int t = 0; t < apProperties.GetLength(); t++)
				{
					string strPropertyValue = new NamedReference(apProperties.GetItem(t)).GetText();
					info.iix.Add(strPropertyValue);
				}
			}
		}
		// Six more optional texts, each copied only when its key is present.
		if (clView.HasKey(StringResources.GetString(922955205)))
		{
			info.iiz = new NamedReference(clView.GetValue(StringResources.GetString(922955205))).GetText();
		}
		if (clView.HasKey(StringResources.GetString(922955186)))
		{
			info.ija = new NamedReference(clView.GetValue(StringResources.GetString(922955186))).GetText();
		}
		if (clView.HasKey(StringResources.GetString(922955168)))
		{
			info.ijb = new NamedReference(clView.GetValue(StringResources.GetString(922955168))).GetText();
		}
		if (clView.HasKey(StringResources.GetString(922955143)))
		{
			info.ijc = new NamedReference(clView.GetValue(StringResources.GetString(922955143))).GetText();
		}
		if (clView.HasKey(StringResources.GetString(922955115)))
		{
			info.ijd = new NamedReference(clView.GetValue(StringResources.GetString(922955115))).GetText();
		}
		if (clView.HasKey(StringResources.GetString(922955087)))
		{
			info.ije = new NamedReference(clView.GetValue(StringResources.GetString(922955087))).GetText();
		}
		// These three values come from PointAccessor.GetX as doubles and are narrowed to float.
		if (clView.HasKey(StringResources.GetString(922955059)))
		{
			info.ijf = (float)new PointAccessor(clView.GetValue(StringResources.GetString(922955059))).GetX();
		}
		if (clView.HasKey(StringResources.GetString(922955041)))
		{
			info.ijg = (float)new PointAccessor(clView.GetValue(StringResources.GetString(922955041))).GetX();
		}
		if (clView.HasKey(StringResources.GetString(922955018)))
		{
			info.ijh = (float)new PointAccessor(clView.GetValue(StringResources.GetString(922955018))).GetX();
		}
		// ijl is replaced with a new Key6 whenever the group exists. Each part pair is read only
		// when the second of its two keys is present, and the first key of the pair is then read
		// without its own check. A pair whose gating key is absent keeps the new Key6's defaults.
		if (clView.HasKey(StringResources.GetString(922954992)))
		{
			GroupView clProperties = new GroupView(clView.GetValue(StringResources.GetString(922954992)));
			info.ijl = new Key6();
			if (clProperties.HasKey(StringResources.GetString(922954974)))
			{
				info.ijl.part1 = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954957))).iwx();
				info.ijl.part2 = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954974))).iwx();
			}
			if (clProperties.HasKey(StringResources.GetString(922954940)))
			{
				info.ijl.part3 = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954920))).iwx();
				info.ijl.part4 = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954940))).iwx();
			}
			if (clProperties.HasKey(StringResources.GetString(922954900)))
			{
				info.ijl.part5 = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954880))).iwx();
				info.ijl.part6 = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954900))).iwx();
			}
		}
		// ijq gets a new OwnerHolder whenever the outer group exists, but an owner is attached
		// only when the inner group is present as well.
		if (clView.HasKey(StringResources.GetString(922954860)))
		{
			GroupView clProperties = new GroupView(clView.GetValue(StringResources.GetString(922954860)));
			info.ijq = new OwnerHolder();
			if (clProperties.HasKey(StringResources.GetString(922954833)))
			{
				GroupView camera = new GroupView(clProperties.GetValue(StringResources.GetString(922954833)));
				info.ijq.SetOwner(new MarkerInfo());
				// Inside the inner group the text key and the wrapped value are required. The
				// owner receives the text through trm and the wrapper's id through tro.
				info.ijq.GetOwner().trm(new NamedReference(camera.GetValue(StringResources.GetString(922954812))).GetText());
				BoundaryWrapper cameraPerspectiveFov = new BoundaryWrapper(camera.GetValue(StringResources.GetString(922922958)));
				GroupView cameraported = new GroupView(cameraPerspectiveFov.GetWrapped());
				info.ijq.GetOwner().tro(cameraPerspectiveFov.GetId());
				// The trq value is optional, is looked up inside the wrapped group rather than the
				// inner group, and comes from the iwz integer.
				if (cameraported.HasKey(StringResources.GetString(922954792)))
				{
					info.ijq.GetOwner().trq(new IntegerValue(cameraported.GetValue(StringResources.GetString(922954792))).iwz());
				}
			}
		}
		if (clView.HasKey(StringResources.GetString(922954775)))
		{
			// The kind of the first of the six values picks the reader for all six, so the other
			// five must share that kind. If the first is neither Chunked nor Real, ijm keeps
			// whatever it held before this call.
			GroupView cameraPos = new GroupView(clView.GetValue(StringResources.GetString(922954775)));
			// BoundsTracker is created in both the Chunked and the Real branch.
			if (cameraPos.GetValue(StringResources.GetString(922954753)).GetHandle() == ValueKind.Chunked)
			{
				info.ijm = new BoundsTracker();
				// For Chunked values only ThirdDouble is taken from each reader.
				info.ijm.SetMinX(new MeasurementReader(cameraPos.GetValue(StringResources.GetString(922954753))).ThirdDouble());
				info.ijm.SetMaxX(new MeasurementReader(cameraPos.GetValue(StringResources.GetString(922954738))).ThirdDouble());
				info.ijm.SetMinY(new MeasurementReader(cameraPos.GetValue(StringResources.GetString(922954723))).ThirdDouble());
				info.ijm.SetMaxY(new MeasurementReader(cameraPos.GetValue(StringResources.GetString(922954708))).ThirdDouble());
				info.ijm.SetMinZ(new MeasurementReader(cameraPos.GetValue(StringResources.GetString(922954693))).ThirdDouble());
				info.ijm.SetMaxZ(new MeasurementReader(cameraPos.GetValue(StringResources.GetString(922954678))).ThirdDouble());
			}
			else if (cameraPos.GetValue(StringResources.GetString(922954753)).GetHandle() == ValueKind.Real)
			{
				info.ijm = new BoundsTracker();
				info.ijm.SetMinX(new PointAccessor(cameraPos.GetValue(StringResources.GetString(922954753))).GetX());
				info.ijm.SetMaxX(new PointAccessor(cameraPos.GetValue(StringResources.GetString(922954738))).GetX());
				info.ijm.SetMinY(new PointAccessor(cameraPos.GetValue(StringResources.GetString(922954723))).GetX());
				info.ijm.SetMaxY(new PointAccessor(cameraPos.GetValue(StringResources.GetString(922954708))).GetX());
				info.ijm.SetMinZ(new PointAccessor(cameraPos.GetValue(StringResources.GetString(922954693))).GetX());
				info.ijm.SetMaxZ(new PointAccessor(cameraPos.GetValue(StringResources.GetString(922954678))).GetX());
			}
		}
		if (clView.HasKey(StringResources.GetString(922954663)))
		{
			// A fresh SixValueHolder is assigned as soon as the group exists. Its six values form
			// three pairs, and the kind of each pair's first value picks the reader for both
			// values of that pair. A pair whose first value has any other kind is not set.
			GroupView imageSize = new GroupView(clView.GetValue(StringResources.GetString(922954663)));
			info.ijn = new SixValueHolder();
			if (imageSize.GetValue(StringResources.GetString(922954641)).GetHandle() == ValueKind.Chunked)
			{
				info.ijn.SetValue1(new MeasurementReader(imageSize.GetValue(StringResources.GetString(922954641))).ThirdDouble());
				info.ijn.SetValue2(new MeasurementReader(imageSize.GetValue(StringResources.GetString(922954622))).ThirdDouble());
			}
			else if (imageSize.GetValue(StringResources.GetString(922954641)).GetHandle() == ValueKind.Real)
			{
				info.ijn.SetValue1(new PointAccessor(imageSize.GetValue(StringResources.GetString(922954641))).GetX());
				info.ijn.SetValue2(new PointAccessor(imageSize.GetValue(StringResources.GetString(922954622))).GetX());
			}
			if (imageSize.GetValue(StringResources.GetString(922954603)).GetHandle() == ValueKind.Chunked)
			{
				info.ijn.SetValue3(new MeasurementReader(imageSize.GetValue(StringResources.GetString(922954603))).ThirdDouble());
				info.ijn.SetValue4(new MeasurementReader(imageSize.GetValue(StringResources.GetString(922954580))).ThirdDouble());
			}
			else if (imageSize.GetValue(StringResources.GetString(922954603)).GetHandle() == ValueKind.Real)
			{
				info.ijn.SetValue3(new PointAccessor(imageSize.GetValue(StringResources.GetString(922954603))).GetX());
				info.ijn.SetValue4(new PointAccessor(imageSize.GetValue(StringResources.GetString(922954580))).GetX());
			}
			if (imageSize.GetValue(StringResources.GetString(922954557)).GetHandle() == ValueKind.Chunked)
			{
				info.ijn.SetValue5(new MeasurementReader(imageSize.GetValue(StringResources.GetString(922954557))).ThirdDouble());
				info.ijn.SetValue6(new MeasurementReader(imageSize.GetValue(StringResources.GetString(922954538))).ThirdDouble());
			}
			else if (imageSize.GetValue(StringResources.GetString(922954557)).GetHandle() == ValueKind.Real)
			{
				info.ijn.SetValue5(new PointAccessor(imageSize.GetValue(StringResources.GetString(922954557))).GetX());
				info.ijn.SetValue6(new PointAccessor(imageSize.GetValue(StringResources.GetString(922954538))).GetX());
			}
		}
		// Unlike most groups in this method, an existing ijk is reused rather than replaced, and
		// so are its precision and limits objects. Values from an earlier call survive for any
		// sub-group that is absent this time. ReadItemMeta, by contrast, always builds new ones.
		if (clView.HasKey(StringResources.GetString(922954521)))
		{
			if (info.ijk == null)
			{
				info.ijk = new SolverSettings();
			}
			GroupView clOpt = new GroupView(clView.GetValue(StringResources.GetString(922954521)));
			if (clOpt.HasKey(StringResources.GetString(922937997)))
			{
				GroupView clLens = new GroupView(clOpt.GetValue(StringResources.GetString(922937997)));
				if (info.ijk.GetPrecision() == null)
				{
					info.ijk.SetPrecision(new ScaleFactors());
				}
				// Once the inner group exists, all four precision values are required, and each
				// comes from PointAccessor.GetX.
				info.ijk.GetPrecision().SetFactor(new PointAccessor(clLens.GetValue(StringResources.GetString(922912422))).GetX());
				info.ijk.GetPrecision().SetFirstValue(new PointAccessor(clLens.GetValue(StringResources.GetString(923153331))).GetX());
				info.ijk.GetPrecision().SetSecondValue(new PointAccessor(clLens.GetValue(StringResources.GetString(922895954))).GetX());
				info.ijk.GetPrecision().SetThirdValue(new PointAccessor(clLens.GetValue(StringResources.GetString(922895946))).GetX());
			}
			if (clOpt.HasKey(StringResources.GetString(922954510)))
			{
				GroupView clCone = new GroupView(clOpt.GetValue(StringResources.GetString(922954510)));
				if (info.ijk.GetLimits() == null)
				{
					info.ijk.SetLimits(new Vector3d());
				}
				// The limits reuse three of the four keys that the precision block reads, each
				// from its own inner group.
				info.ijk.GetLimits().SetX(new PointAccessor(clCone.GetValue(StringResources.GetString(923153331))).GetX());
				info.ijk.GetLimits().SetY(new PointAccessor(clCone.GetValue(StringResources.GetString(922895954))).GetX());
				info.ijk.GetLimits().SetZ(new PointAccessor(clCone.GetValue(StringResources.GetString(922895946))).GetX());
			}
		}
		// iji and ijj follow the same threshold/iterations pattern as WriteHeader's environment,
		// each read from its own group, and each replaced by a new Tuning when that group exists.
		if (clView.HasKey(StringResources.GetString(922954492)))
		{
			GroupView clBack = new GroupView(clView.GetValue(StringResources.GetString(922954492)));
			info.iji = new Tuning();
			info.iji.SetThreshold(new PointAccessor(clBack.GetValue(StringResources.GetString(922955275))).GetX());
			if (clBack.HasKey(StringResources.GetString(922955255)))
			{
				info.iji.SetIterations((int)new IntegerValue(clBack.GetValue(StringResources.GetString(922955255))).iwx());
			}
		}
		if (clView.HasKey(StringResources.GetString(922954469)))
		{
			GroupView clFront = new GroupView(clView.GetValue(StringResources.GetString(922954469)));
			info.ijj = new Tuning();
			info.ijj.SetThreshold(new PointAccessor(clFront.GetValue(StringResources.GetString(922955275))).GetX());
			if (clFront.HasKey(StringResources.GetString(922955255)))
			{
				info.ijj.SetIterations((int)new IntegerValue(clFront.GetValue(StringResources.GetString(922955255))).iwx());
			}
		}
		// A new Layout2 is always assigned. Its presence flags come directly from HasKey on the
		// wrapped property group, and the matching range values are reset to 0.0 until a present
		// property overwrites them.
		info.ijr = new Layout2();
		info.ijr.hhs(clViewProperties.HasKey(StringResources.GetString(922957457)));
		info.ijr.hhu(clViewProperties.HasKey(StringResources.GetString(922957440)));
		info.ijr.hhw(clViewProperties.HasKey(StringResources.GetString(922957423)));
		info.ijr.hhy(clViewProperties.HasKey(StringResources.GetString(922957301)));
		info.ijr.hii(0.0);
		info.ijr.hik(0.0);
		// Only one property supplies hii and hik. The first key wins, and the second is decoded
		// only when the first is absent; the second's presence is still recorded through hia
		// further down.
		if (clViewProperties.HasKey(StringResources.GetString(922957457)))
		{
			ItemWrapper t = clViewProperties.GetValue(StringResources.GetString(922957457));
			switch (t.GetHandle())
			{
			// An Integer value sets no range here, leaving both bounds at 0.0 and him unset.
			case ValueKind.Integer:
				break;
			case ValueKind.Chunked:
			{
				// A Chunked value stores integers that are mapped linearly, each bound being
				// integer times scale plus offset. For example, scale 0.01, offset -1, low 100 and
				// high 300 give hii 0.0 and hik 2.0. The scale itself is also kept through hio.
				MeasurementReader reader = new MeasurementReader(t);
				double scale = reader.FirstDouble();
				double offset = reader.SecondDouble();
				long low = reader.SecondInt64();
				long high = reader.ThirdInt64();
				info.ijr.hii((double)low * scale + offset);
				info.ijr.hik((double)high * scale + offset);
				info.ijr.him(FrameKind.Scaled);
				info.ijr.hio(scale);
				break;
			}
			case ValueKind.Real:
			{
				// A Real value carries the low bound in GetY and the high bound in GetZ.
				// GetDirection chooses between the Clamped and Free frame kinds.
				PointAccessor point = new PointAccessor(t);
				info.ijr.hii(point.GetY());
				info.ijr.hik(point.GetZ());
				if (point.GetDirection() == ClampMode.Clamped)
				{
					info.ijr.him(FrameKind.Clamped);
				}
				else
				{
					info.ijr.him(FrameKind.Free);
				}
				break;
			}
			default:
				// Any other kind aborts the whole read with an exception. Fields already written
				// to info stay written.
				throw new Exception(StringResources.GetString(922954448));
			}
		}
		else if (clViewProperties.HasKey(StringResources.GetString(922957248)))
		{
			// The fallback property is decoded exactly like the first one, but fails with its own
			// message.
			ItemWrapper j = clViewProperties.GetValue(StringResources.GetString(922957248));
			switch (j.GetHandle())
			{
			case ValueKind.Integer:
				break;
			case ValueKind.Chunked:
			{
				MeasurementReader reader = new MeasurementReader(j);
				double scale = reader.FirstDouble();
				double offset = reader.SecondDouble();
				long low = reader.SecondInt64();
				long high = reader.ThirdInt64();
				info.ijr.hii((double)low * scale + offset);
				info.ijr.hik((double)high * scale + offset);
				info.ijr.him(FrameKind.Scaled);
				info.ijr.hio(scale);
				break;
			}
			case ValueKind.Real:
			{
				PointAccessor point = new PointAccessor(j);
				info.ijr.hii(point.GetY());
				info.ijr.hik(point.GetZ());
				if (point.GetDirection() == ClampMode.Clamped)
				{
					info.ijr.him(FrameKind.Clamped);
				}
				else
				{
					info.ijr.him(FrameKind.Free);
				}
				break;
			}
			default:
				throw new Exception(StringResources.GetString(922930503));
			}
		}
		// Presence flags for the next four properties. hia marks the fallback property above even
		// when the first property was the one decoded.
		info.ijr.hia(clViewProperties.HasKey(StringResources.GetString(922957248)));
		info.ijr.hic(clViewProperties.HasKey(StringResources.GetString(922957227)));
		info.ijr.hie(clViewProperties.HasKey(StringResources.GetString(922957204)));
		info.ijr.hig(clViewProperties.HasKey(StringResources.GetString(922957179)));
		info.ijr.hiq(0.0);
		info.ijr.his(0.0);
		// hiq and his are filled from this property. The switch has no Integer case, so an Integer
		// value here throws, whereas the two switches above ignore Integer values.
		if (clViewProperties.HasKey(StringResources.GetString(922957227)))
		{
			ItemWrapper rotationAxis = clViewProperties.GetValue(StringResources.GetString(922957227));
			switch (rotationAxis.GetHandle())
			{
			case ValueKind.Chunked:
			{
				MeasurementReader reader = new MeasurementReader(rotationAxis);
				double scale = reader.FirstDouble();
				double offset = reader.SecondDouble();
				long low = reader.SecondInt64();
				long high = reader.ThirdInt64();
				info.ijr.hiq((double)low * scale + offset);
				info.ijr.his((double)high * scale + offset);
				// Chunked input records the Scaled kind through hiu and keeps its scale through
				// hiw, using the same bound formula as above.
				info.ijr.hiu(FrameKind.Scaled);
				info.ijr.hiw(scale);
				break;
			}
			case ValueKind.Real:
			{
				PointAccessor point = new PointAccessor(rotationAxis);
				info.ijr.hiq(point.GetY());
				info.ijr.his(point.GetZ());
				if (point.GetDirection() == ClampMode.Clamped)
				{
					info.ijr.hiu(FrameKind.Clamped);
				}
				else
				{
					info.ijr.hiu(FrameKind.Free);
				}
				break;
			}
			default:
				throw new Exception(StringResources.GetString(922954448));
			}
		}
		// hja and hje are reset to 0 and then take the iwz integer of their properties, cast to
		// uint.
		info.ijr.hiy(clViewProperties.HasKey(StringResources.GetString(922957151)));
		info.ijr.hjc(clViewProperties.HasKey(StringResources.GetString(922957136)));
		info.ijr.hja(0u);
		info.ijr.hje(0u);
		if (clViewProperties.HasKey(StringResources.GetString(922957151)))
		{
			info.ijr.hja((uint)new IntegerValue(clViewProperties.GetValue(StringResources.GetString(922957151))).iwz());
		}
		if (clViewProperties.HasKey(StringResources.GetString(922957136)))
		{
			info.ijr.hje((uint)new IntegerValue(clViewProperties.GetValue(StringResources.GetString(922957136))).iwz());
		}
		// hjk is reset to 0 and, when its property exists, takes the iwz integer cast to byte. The
		// other flag in this pair gets no value here.
		info.ijr.hjg(clViewProperties.HasKey(StringResources.GetString(922957337)));
		info.ijr.hji(clViewProperties.HasKey(StringResources.GetString(922957319)));
		info.ijr.hjk(0);
		if (clViewProperties.HasKey(StringResources.GetString(922957337)))
		{
			info.ijr.hjk((byte)new IntegerValue(clViewProperties.GetValue(StringResources.GetString(922957337))).iwz());
		}
		info.ijr.hjm(clViewProperties.HasKey(StringResources.GetString(922957118)));
		info.ijr.hjo(clViewProperties.HasKey(StringResources.GetString(922957102)));
		info.ijr.hjs(0.0);
		info.ijr.hjq(0.0);
		if (clViewProperties.HasKey(StringResources.GetString(922957118)))
		{
			ItemWrapper imageSize = clViewProperties.GetValue(StringResources.GetString(922957118));
			// Integer values are accepted here: iwy becomes the low slot hjq and iwz the high slot
			// hjs, in the same low/high order the other two branches use, and the kind is recorded
			// as Discrete.
			switch (imageSize.GetHandle())
			{
			case ValueKind.Integer:
			{
				IntegerValue value = new IntegerValue(imageSize);
				info.ijr.hjs(value.iwz());
				info.ijr.hjq(value.iwy());
				info.ijr.hju(FrameKind.Discrete);
				break;
			}
			case ValueKind.Chunked:
			{
				// The Chunked branch uses the same bound formula as above and also stores its
				// scale through hjw.
				MeasurementReader reader = new MeasurementReader(imageSize);
				double scale = reader.FirstDouble();
				double offset = reader.SecondDouble();
				long low = reader.SecondInt64();
				long high = reader.ThirdInt64();
				info.ijr.hjq((double)low * scale + offset);
				info.ijr.hjs((double)high * scale + offset);
				info.ijr.hju(FrameKind.Scaled);
				info.ijr.hjw(scale);
				break;
			}
			case ValueKind.Real:
			{
				PointAccessor point = new PointAccessor(imageSize);
				info.ijr.hjq(point.GetY());
				info.ijr.hjs(point.GetZ());
				if (point.GetDirection() == ClampMode.Clamped)
				{
					info.ijr.hju(FrameKind.Clamped);
				}
				else
				{
					info.ijr.hju(FrameKind.Free);
				}
				break;
			}
			default:
				// Any other kind throws, this time without a message.
				throw new Exception();
			}
		}
		info.ijr.hjy(clViewProperties.HasKey(StringResources.GetString(922973268)));
		info.ijr.hka(clViewProperties.HasKey(StringResources.GetString(922957273)));
		// ijo always starts at (0, 0). The alignment group and then the property below may
		// overwrite it, in that order.
		info.ijo = new Coordinate();
		info.ijo.SetX(0.0);
		info.ijo.SetY(0.0);
		if (clView.HasKey(StringResources.GetString(922954434)))
		{
			// Once the group exists, both values are required, and the kind of the horizontal
			// value picks the reader for both. The values cross over: horizontal goes to Y and
			// vertical goes to X.
			GroupView clImageAlignment = new GroupView(clView.GetValue(StringResources.GetString(922954434)));
			ItemWrapper horizontal = clImageAlignment.GetValue(StringResources.GetString(922954412));
			ItemWrapper vertical = clImageAlignment.GetValue(StringResources.GetString(922954389));
			if (horizontal.GetHandle() == ValueKind.Chunked)
			{
				info.ijo.SetY(new MeasurementReader(horizontal).ThirdDouble());
				info.ijo.SetX(new MeasurementReader(vertical).ThirdDouble());
			}
			else if (horizontal.GetHandle() == ValueKind.Real)
			{
				info.ijo.SetY(new PointAccessor(horizontal).GetX());
				info.ijo.SetX(new PointAccessor(vertical).GetX());
			}
			else if (horizontal.GetHandle() == ValueKind.Integer)
			{
				// The Integer branch stores the iwx value of each. Any kind other than these three
				// leaves ijo at (0, 0).
				info.ijo.SetY(new IntegerValue(horizontal).iwx());
				info.ijo.SetX(new IntegerValue(vertical).iwx());
			}
		}
		if (clViewProperties.HasKey(StringResources.GetString(922973268)))
		{
			ItemWrapper decimalPlaces = clViewProperties.GetValue(StringResources.GetString(922973268));
			// For Integer and Chunked values the property replaces ijo only while Y is still 0.0.
			// For example, if the alignment group set Y to 5, an Integer property changes only the
			// frame kind. A Real value overwrites both coordinates unconditionally.
			switch (decimalPlaces.GetHandle())
			{
			case ValueKind.Integer:
			{
				IntegerValue value = new IntegerValue(decimalPlaces);
				if (info.ijo.GetY() == 0.0)
				{
					info.ijo.SetX(value.iwy());
					info.ijo.SetY(value.iwz());
				}
				info.ijr.hkc(FrameKind.Discrete);
				break;
			}
			case ValueKind.Chunked:
			{
				MeasurementReader reader = new MeasurementReader(decimalPlaces);
				// Scale and offset are read before the Y check, because the scale is stored
				// through hke whether or not the coordinates are replaced.
				double scale = reader.FirstDouble();
				double offset = reader.SecondDouble();
				if (info.ijo.GetY() == 0.0)
				{
					long low = reader.SecondInt64();
					long high = reader.ThirdInt64();
					info.ijo.SetX((double)low * scale + offset);
					info.ijo.SetY((double)high * scale + offset);
				}
				info.ijr.hkc(FrameKind.Scaled);
				info.ijr.hke(scale);
				break;
			}
			case ValueKind.Real:
			{
				PointAccessor point = new PointAccessor(decimalPlaces);
				// For a Real value, GetY becomes X and GetZ becomes Y, the same low/high order
				// used for the ranges above.
				info.ijo.SetX(point.GetY());
				info.ijo.SetY(point.GetZ());
				if (point.GetDirection() == ClampMode.Clamped)
				{
					info.ijr.hkc(FrameKind.Clamped);
				}
				else
				{
					info.ijr.hkc(FrameKind.Free);
				}
				break;
			}
			default:
				throw new Exception();
			}
		}
		// Presence flags for the three bound properties that ReadBounds decodes below, plus a
		// fourth property with no value read here.
		info.ijr.hkg(clViewProperties.HasKey(StringResources.GetString(922957406)));
		info.ijr.hki(clViewProperties.HasKey(StringResources.GetString(922957391)));
		info.ijr.hkk(clViewProperties.HasKey(StringResources.GetString(922957374)));
		info.ijr.hkm(clViewProperties.HasKey(StringResources.GetString(922957358)));
		// ijp is a fresh Extent6 with all six components zeroed, so absent data yields zeros
		// rather than values from an earlier item.
		info.ijp = new Extent6();
		info.ijp.SetComponent1(0.0);
		info.ijp.SetComponent2(0.0);
		info.ijp.SetComponent3(0.0);
		info.ijp.SetComponent4(0.0);
		info.ijp.SetComponent5(0.0);
		info.ijp.SetComponent6(0.0);
		if (clView.HasKey(StringResources.GetString(922954366)))
		{
			GroupView clTransform = new GroupView(clView.GetValue(StringResources.GetString(922954366)));
			// As with the bounds tracker, the first value's kind picks the reader for all six
			// values. Each pair is stored crosswise: the first key fills component 2 and the
			// second fills component 1, then 4 and 3, then 6 and 5.
			if (clTransform.GetValue(StringResources.GetString(922954348)).GetHandle() == ValueKind.Chunked)
			{
				info.ijp.SetComponent2(new MeasurementReader(clTransform.GetValue(StringResources.GetString(922954348))).ThirdDouble());
				info.ijp.SetComponent1(new MeasurementReader(clTransform.GetValue(StringResources.GetString(922954326))).ThirdDouble());
				info.ijp.SetComponent4(new MeasurementReader(clTransform.GetValue(StringResources.GetString(922954304))).ThirdDouble());
				info.ijp.SetComponent3(new MeasurementReader(clTransform.GetValue(StringResources.GetString(922954280))).ThirdDouble());
				info.ijp.SetComponent6(new MeasurementReader(clTransform.GetValue(StringResources.GetString(922954256))).ThirdDouble());
				info.ijp.SetComponent5(new MeasurementReader(clTransform.GetValue(StringResources.GetString(922954233))).ThirdDouble());
			}
			else if (clTransform.GetValue(StringResources.GetString(922954348)).GetHandle() == ValueKind.Real)
			{
				info.ijp.SetComponent2(new PointAccessor(clTransform.GetValue(StringResources.GetString(922954348))).GetX());
				info.ijp.SetComponent1(new PointAccessor(clTransform.GetValue(StringResources.GetString(922954326))).GetX());
				info.ijp.SetComponent4(new PointAccessor(clTransform.GetValue(StringResources.GetString(922954304))).GetX());
				info.ijp.SetComponent3(new PointAccessor(clTransform.GetValue(StringResources.GetString(922954280))).GetX());
				info.ijp.SetComponent6(new PointAccessor(clTransform.GetValue(StringResources.GetString(922954256))).GetX());
				info.ijp.SetComponent5(new PointAccessor(clTransform.GetValue(StringResources.GetString(922954233))).GetX());
			}
			else if (clTransform.GetValue(StringResources.GetString(922954348)).GetHandle() == ValueKind.Integer)
			{
				// The Integer branch stores the iwx value of each key in the same crossed order.
				// Any other kind leaves all six components at zero.
				info.ijp.SetComponent2(new IntegerValue(clTransform.GetValue(StringResources.GetString(922954348))).iwx());
				info.ijp.SetComponent1(new IntegerValue(clTransform.GetValue(StringResources.GetString(922954326))).iwx());
				info.ijp.SetComponent4(new IntegerValue(clTransform.GetValue(StringResources.GetString(922954304))).iwx());
				info.ijp.SetComponent3(new IntegerValue(clTransform.GetValue(StringResources.GetString(922954280))).iwx());
				info.ijp.SetComponent6(new IntegerValue(clTransform.GetValue(StringResources.GetString(922954256))).iwx());
				info.ijp.SetComponent5(new IntegerValue(clTransform.GetValue(StringResources.GetString(922954233))).iwx());
			}
		}
		// The locals start at 0.0, so the guard in ReadBounds, which skips when the high value is
		// non-zero, never skips these calls.
		double firstLow = 0.0;
		double secondLow = 0.0;
		double thirdLow = 0.0;
		double firstHigh = 0.0;
		double secondHigh = 0.0;
		double thirdHigh = 0.0;
		// Each axis pair is written again from the per-property bounds, replacing whatever the
		// transform block set for that pair. ReadBounds leaves both values untouched when the
		// named property is missing. A pair whose property is absent keeps the transform values.
		ReadBounds(StringResources.GetString(922957406), clViewProperties, ref firstLow, ref firstHigh);
		// Components 1 and 2 are overwritten only when the property exists.
		if (clViewProperties.HasKey(StringResources.GetString(922957406)))
		{
			info.ijp.SetComponent1(firstLow);
			info.ijp.SetComponent2(firstHigh);
		}
		ReadBounds(StringResources.GetString(922957391), clViewProperties, ref secondLow, ref secondHigh);
		if (clViewProperties.HasKey(StringResources.GetString(922957391)))
		{
			info.ijp.SetComponent3(secondLow);
			info.ijp.SetComponent4(secondHigh);
		}
		ReadBounds(StringResources.GetString(922957374), clViewProperties, ref thirdLow, ref thirdHigh);
		if (clViewProperties.HasKey(StringResources.GetString(922957374)))
		{
			info.ijp.SetComponent5(thirdLow);
			info.ijp.SetComponent6(thirdHigh);
		}
		// The last three flags depend on a source-level lookup. When the lookup fails, this method
		// does not set them.
		if (source.TryLookup(StringResources.GetString(922954210)))
		{
			info.ijr.hko(clViewProperties.HasKey(StringResources.GetString(922954200)));
			info.ijr.hkq(clViewProperties.HasKey(StringResources.GetString(922954182)));
			info.ijr.hks(clViewProperties.HasKey(StringResources.GetString(922954164)));
		}
		return true;
	}

	/// <summary>
	/// Decodes one bound-pair property into horizontal (low) and vertical (high), passing each
	/// result through a ushort conversion. It does nothing when vertical is already non-zero or the
	/// property is absent. It also leaves both values alone for any kind other than Integer,
	/// Chunked and Real.
	/// </summary>
	public void ReadBounds(string name, GroupView clViewProperties, ref double horizontal, ref double vertical)
	{
		if (vertical != 0.0 || !clViewProperties.HasKey(name))
		{
			return;
		}
		ItemWrapper valueMoniker = clViewProperties.GetValue(name);
		if (valueMoniker.GetHandle() == ValueKind.Integer)
		{
			IntegerValue value = new IntegerValue(valueMoniker);
			// For an Integer value, iwy becomes the low value and iwz the high value, each
			// converted to ushort.
			horizontal = (ushort)value.iwy();
			vertical = (ushort)value.iwz();
		}
		else if (valueMoniker.GetHandle() == ValueKind.Chunked)
		{
			MeasurementReader reader = new MeasurementReader(valueMoniker);
			double scale = reader.FirstDouble();
			double offset = reader.SecondDouble();
			long low = reader.SecondInt64();
			long high = reader.ThirdInt64();
			// The cast binds to low alone, before the multiply, so only the stored integer is
			// narrowed and the result can still be fractional. For example, low 10, scale 0.5 and
			// offset 1 give 6.0.
			horizontal = (ushort)low * scale + offset;
			vertical = (ushort)high * scale + offset;
		}
		else if (valueMoniker.GetHandle() == ValueKind.Real)
		{
			PointAccessor point = new PointAccessor(valueMoniker);
			// For a Real value, GetY and GetZ are converted to ushort, which drops the fraction;
			// 12.7 becomes 12.
			horizontal = (ushort)point.GetY();
			vertical = (ushort)point.GetZ();
		}
	}

	/// <summary>
	/// Builds a FeatureSet for item i. Each property of the item's wrapped group is matched against
	/// a fixed list of names, and where options has a non-null buffer for that name, a
	/// BufferAttribute is added that binds the name to the buffer with operationID. Properties with
	/// no matching name or a null buffer are skipped. The list, possibly empty, is passed to the
	/// wrapper's Evaluate. i must already be in range, because this method does not check it.
	/// </summary>
	public FeatureSet CreateFeatureSet(int i, ulong operationID, FloatRowBuffer options)
	{
		GroupView clView = new GroupView(items.GetItem(i));
		BoundaryWrapper viewWrapper = new BoundaryWrapper(clView.GetValue(StringResources.GetString(923208383)));
		GroupView clViewProperties = new GroupView(viewWrapper.GetWrapped());
		int numViewProperties = clViewProperties.GetCount();
		List<BufferAttribute> lstViewPropertyAddResult = new List<BufferAttribute>();
		// Properties are visited in the group's own order, so attributes are added in that order
		// rather than in the order of the branches below.
		for (int j = 0; j < numViewProperties; j++)
		{
			string vpName = clViewProperties.GetValueByIndex(j).GetName();
			// chunked comes from the property's own kind and is passed on for most names. Nine
			// names always pass false instead; these are the ones the ColumnBuffers overload binds
			// to byte and int arrays.
			bool chunked = clViewProperties.GetValueByIndex(j).GetHandle() == ValueKind.Chunked;
			// The lookup gates only the last three names. They are bound only when it succeeds,
			// the same lookup under which ReadItem sets their flags.
			bool hasResult = source.TryLookup(StringResources.GetString(922954210), out _);
			// Each branch repeats HasKey on the name it has just matched, so in practice the name
			// test and the null-buffer test decide. The last argument is 4 for most names here, 8
			// for two names, 2 for the three bound properties and 1 for the rest.
			if (vpName == StringResources.GetString(922957457) && clViewProperties.HasKey(StringResources.GetString(922957457)) && options.xcn != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957457), options.xcn, operationID, true, chunked, 4uL));
			}
			else if (vpName == StringResources.GetString(922957440) && clViewProperties.HasKey(StringResources.GetString(922957440)) && options.xco != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957440), options.xco, operationID, true, chunked, 4uL));
			}
			else if (vpName == StringResources.GetString(922957423) && clViewProperties.HasKey(StringResources.GetString(922957423)) && options.xcp != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957423), options.xcp, operationID, true, chunked, 4uL));
			}
			else if (vpName == StringResources.GetString(922957301) && clViewProperties.HasKey(StringResources.GetString(922957301)) && options.xcq != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957301), options.xcq, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957248) && clViewProperties.HasKey(StringResources.GetString(922957248)) && options.xcx != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957248), options.xcx, operationID, true, chunked, 4uL));
			}
			else if (vpName == StringResources.GetString(922957227) && clViewProperties.HasKey(StringResources.GetString(922957227)) && options.xcy != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957227), options.xcy, operationID, true, chunked, 4uL));
			}
			else if (vpName == StringResources.GetString(922957204) && clViewProperties.HasKey(StringResources.GetString(922957204)) && options.xcz != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957204), options.xcz, operationID, true, chunked, 4uL));
			}
			else if (vpName == StringResources.GetString(922957179) && clViewProperties.HasKey(StringResources.GetString(922957179)) && options.xda != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957179), options.xda, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957151) && clViewProperties.HasKey(StringResources.GetString(922957151)) && options.xdb != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957151), options.xdb, operationID, true, false, 4uL));
			}
			else if (vpName == StringResources.GetString(922957136) && clViewProperties.HasKey(StringResources.GetString(922957136)) && options.xdc != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957136), options.xdc, operationID, true, false, 4uL));
			}
			else if (vpName == StringResources.GetString(922957337) && clViewProperties.HasKey(StringResources.GetString(922957337)) && options.xdd != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957337), options.xdd, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957319) && clViewProperties.HasKey(StringResources.GetString(922957319)) && options.xde != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957319), options.xde, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957118) && clViewProperties.HasKey(StringResources.GetString(922957118)) && options.xdf != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957118), options.xdf, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957102) && clViewProperties.HasKey(StringResources.GetString(922957102)) && options.xdg != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957102), options.xdg, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922973268) && clViewProperties.HasKey(StringResources.GetString(922973268)) && options.xcr != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922973268), options.xcr, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957273) && clViewProperties.HasKey(StringResources.GetString(922957273)) && options.xcs != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957273), options.xcs, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957406) && clViewProperties.HasKey(StringResources.GetString(922957406)) && options.xct != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957406), options.xct, operationID, true, chunked, 2uL));
			}
			else if (vpName == StringResources.GetString(922957391) && clViewProperties.HasKey(StringResources.GetString(922957391)) && options.xcv != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957391), options.xcv, operationID, true, chunked, 2uL));
			}
			else if (vpName == StringResources.GetString(922957374) && clViewProperties.HasKey(StringResources.GetString(922957374)) && options.xcw != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957374), options.xcw, operationID, true, chunked, 2uL));
			}
			else if (vpName == StringResources.GetString(922957358) && clViewProperties.HasKey(StringResources.GetString(922957358)) && options.xcu != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957358), options.xcu, operationID, true, false, 1uL));
			}
			else if (hasResult && vpName == StringResources.GetString(922954200) && clViewProperties.HasKey(StringResources.GetString(922954200)) && options.xdh != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922954200), options.xdh, operationID, true, chunked, 4uL));
			}
			else if (hasResult && vpName == StringResources.GetString(922954182) && clViewProperties.HasKey(StringResources.GetString(922954182)) && options.xdi != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922954182), options.xdi, operationID, true, chunked, 4uL));
			}
			else if (hasResult && vpName == StringResources.GetString(922954164) && clViewProperties.HasKey(StringResources.GetString(922954164)) && options.xdj != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922954164), options.xdj, operationID, true, chunked, 4uL));
			}
		}
		// Evaluate receives every collected attribute at once. options is then stored in pkk on
		// the object returned by tje() of the result.
		FeatureSet exportDataResult = viewWrapper.Evaluate(lstViewPropertyAddResult);
		exportDataResult.tje().pkk = options;
		return exportDataResult;
	}

	/// <summary>
	/// Matches names the same way as the FloatRowBuffer overload, but binds ColumnBuffers arrays
	/// and stores options in pkl instead of pkk.
	/// </summary>
	public FeatureSet CreateFeatureSet(int i, ulong operationID, ColumnBuffers options)
	{
		GroupView clView = new GroupView(items.GetItem(i));
		BoundaryWrapper viewWrapper = new BoundaryWrapper(clView.GetValue(StringResources.GetString(923208383)));
		GroupView clViewProperties = new GroupView(viewWrapper.GetWrapped());
		int numViewProperties = clViewProperties.GetCount();
		List<BufferAttribute> lstViewPropertyAddResult = new List<BufferAttribute>();
		for (int indexer = 0; indexer < numViewProperties; indexer++)
		{
			string vpName = clViewProperties.GetValueByIndex(indexer).GetName();
			// As in the other overload, the byte and int arrays always pass false for chunked,
			// whatever kind the property is stored as.
			bool chunked = clViewProperties.GetValueByIndex(indexer).GetHandle() == ValueKind.Chunked;
			bool hasResult = source.TryLookup(StringResources.GetString(922954210), out _);
			// Widths here follow the array names: 8 for double arrays, 4 for int and float arrays,
			// 2 for ushort arrays and 1 for byte arrays. Six names that get 4 in the
			// FloatRowBuffer overload get 8 here.
			if (vpName == StringResources.GetString(922957457) && clViewProperties.HasKey(StringResources.GetString(922957457)) && options.PrimaryDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957457), options.PrimaryDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957440) && clViewProperties.HasKey(StringResources.GetString(922957440)) && options.SecondaryDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957440), options.SecondaryDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957423) && clViewProperties.HasKey(StringResources.GetString(922957423)) && options.TertiaryDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957423), options.TertiaryDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957301) && clViewProperties.HasKey(StringResources.GetString(922957301)) && options.PrimaryBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957301), options.PrimaryBytes, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957248) && clViewProperties.HasKey(StringResources.GetString(922957248)) && options.MinorDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957248), options.MinorDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957227) && clViewProperties.HasKey(StringResources.GetString(922957227)) && options.MajorDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957227), options.MajorDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957204) && clViewProperties.HasKey(StringResources.GetString(922957204)) && options.WeightDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957204), options.WeightDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957179) && clViewProperties.HasKey(StringResources.GetString(922957179)) && options.FlagBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957179), options.FlagBytes, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957151) && clViewProperties.HasKey(StringResources.GetString(922957151)) && options.PrimaryInts != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957151), options.PrimaryInts, operationID, true, false, 4uL));
			}
			else if (vpName == StringResources.GetString(922957136) && clViewProperties.HasKey(StringResources.GetString(922957136)) && options.SecondaryInts != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957136), options.SecondaryInts, operationID, true, false, 4uL));
			}
			else if (vpName == StringResources.GetString(922957337) && clViewProperties.HasKey(StringResources.GetString(922957337)) && options.ModeBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957337), options.ModeBytes, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957319) && clViewProperties.HasKey(StringResources.GetString(922957319)) && options.StateBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957319), options.StateBytes, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957118) && clViewProperties.HasKey(StringResources.GetString(922957118)) && options.ScaleDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957118), options.ScaleDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957102) && clViewProperties.HasKey(StringResources.GetString(922957102)) && options.MaskBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957102), options.MaskBytes, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922973268) && clViewProperties.HasKey(StringResources.GetString(922973268)) && options.ExtraDoubles != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922973268), options.ExtraDoubles, operationID, true, chunked, 8uL));
			}
			else if (vpName == StringResources.GetString(922957273) && clViewProperties.HasKey(StringResources.GetString(922957273)) && options.ExtraBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957273), options.ExtraBytes, operationID, true, false, 1uL));
			}
			else if (vpName == StringResources.GetString(922957406) && clViewProperties.HasKey(StringResources.GetString(922957406)) && options.PrimaryUShorts != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957406), options.PrimaryUShorts, operationID, true, chunked, 2uL));
			}
			else if (vpName == StringResources.GetString(922957391) && clViewProperties.HasKey(StringResources.GetString(922957391)) && options.SecondaryUShorts != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957391), options.SecondaryUShorts, operationID, true, chunked, 2uL));
			}
			else if (vpName == StringResources.GetString(922957374) && clViewProperties.HasKey(StringResources.GetString(922957374)) && options.TertiaryUShorts != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957374), options.TertiaryUShorts, operationID, true, chunked, 2uL));
			}
			else if (vpName == StringResources.GetString(922957358) && clViewProperties.HasKey(StringResources.GetString(922957358)) && options.AuxBytes != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922957358), options.AuxBytes, operationID, true, false, 1uL));
			}
			else if (hasResult && vpName == StringResources.GetString(922954200) && clViewProperties.HasKey(StringResources.GetString(922954200)) && options.PrimaryFloats != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922954200), options.PrimaryFloats, operationID, true, chunked, 4uL));
			}
			else if (hasResult && vpName == StringResources.GetString(922954182) && clViewProperties.HasKey(StringResources.GetString(922954182)) && options.SecondaryFloats != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922954182), options.SecondaryFloats, operationID, true, chunked, 4uL));
			}
			else if (hasResult && vpName == StringResources.GetString(922954164) && clViewProperties.HasKey(StringResources.GetString(922954164)) && options.TertiaryFloats != null)
			{
				lstViewPropertyAddResult.Add(new BufferAttribute(source, StringResources.GetString(922954164), options.TertiaryFloats, operationID, true, chunked, 4uL));
			}
		}
		// Evaluate receives every collected attribute at once, and the ColumnBuffers are stored in
		// pkl on the object returned by tje().
		FeatureSet exportDataResult = viewWrapper.Evaluate(lstViewPropertyAddResult);
		exportDataResult.tje().pkl = options;
		return exportDataResult;
	}

	/// <summary>
	/// Fills a ProjectRecord from layer i. It makes the same validity and range checks as ReadItem,
	/// but against the layer array, and it returns true once past them unless a required value
	/// fails to read.
	/// </summary>
	public bool ReadItemMeta(int i, ProjectRecord info)
	{
		if (!IsArchiveValid())
		{
			return false;
		}
		if (i < 0 || i >= layers.GetLength())
		{
			return false;
		}
		GroupView clRender = new GroupView(layers.GetItem(i));
		// Description is read without a HasKey check, so every layer must carry it. The texts that
		// follow are optional and share their keys with ReadItem.
		info.Description = new NamedReference(clRender.GetValue(StringResources.GetString(922894668))).GetText();
		if (clRender.HasKey(StringResources.GetString(923145239)))
		{
			info.Title = new NamedReference(clRender.GetValue(StringResources.GetString(923145239))).GetText();
		}
		if (clRender.HasKey(StringResources.GetString(922938156)))
		{
			info.Author = new NamedReference(clRender.GetValue(StringResources.GetString(922938156))).GetText();
		}
		if (clRender.HasKey(StringResources.GetString(922955205)))
		{
			info.FileName = new NamedReference(clRender.GetValue(StringResources.GetString(922955205))).GetText();
		}
		if (clRender.HasKey(StringResources.GetString(922955186)))
		{
			info.Version = new NamedReference(clRender.GetValue(StringResources.GetString(922955186))).GetText();
		}
		if (clRender.HasKey(StringResources.GetString(922955168)))
		{
			info.Comment = new NamedReference(clRender.GetValue(StringResources.GetString(922955168))).GetText();
		}
		// Path is the only text here whose key ReadItem does not read.
		if (clRender.HasKey(StringResources.GetString(922954146)))
		{
			info.Path = new NamedReference(clRender.GetValue(StringResources.GetString(922954146))).GetText();
		}
		// Units follow the same threshold/iterations pattern as WriteHeader's environment.
		if (clRender.HasKey(StringResources.GetString(922954119)))
		{
			GroupView clProperties = new GroupView(clRender.GetValue(StringResources.GetString(922954119)));
			info.Units = new Tuning();
			info.Units.SetThreshold(new PointAccessor(clProperties.GetValue(StringResources.GetString(922955275))).GetX());
			if (clProperties.HasKey(StringResources.GetString(922955255)))
			{
				info.Units.SetIterations((int)new IntegerValue(clProperties.GetValue(StringResources.GetString(922955255))).iwx());
			}
		}
		// A new SolverSettings is always built here, with new precision and limits objects, so
		// nothing from an earlier call is merged in; ReadItem reuses existing ones.
		if (clRender.HasKey(StringResources.GetString(922954521)))
		{
			GroupView clOpt = new GroupView(clRender.GetValue(StringResources.GetString(922954521)));
			info.Material = new SolverSettings();
			if (clOpt.HasKey(StringResources.GetString(922937997)))
			{
				GroupView clLens = new GroupView(clOpt.GetValue(StringResources.GetString(922937997)));
				info.Material.SetPrecision(new ScaleFactors());
				info.Material.GetPrecision().SetFactor(new PointAccessor(clLens.GetValue(StringResources.GetString(922912422))).GetX());
				info.Material.GetPrecision().SetFirstValue(new PointAccessor(clLens.GetValue(StringResources.GetString(923153331))).GetX());
				info.Material.GetPrecision().SetSecondValue(new PointAccessor(clLens.GetValue(StringResources.GetString(922895954))).GetX());
				info.Material.GetPrecision().SetThirdValue(new PointAccessor(clLens.GetValue(StringResources.GetString(922895946))).GetX());
			}
			if (clOpt.HasKey(StringResources.GetString(922954510)))
			{
				GroupView clCone = new GroupView(clOpt.GetValue(StringResources.GetString(922954510)));
				info.Material.SetLimits(new Vector3d());
				info.Material.GetLimits().SetX(new PointAccessor(clCone.GetValue(StringResources.GetString(923153331))).GetX());
				info.Material.GetLimits().SetY(new PointAccessor(clCone.GetValue(StringResources.GetString(922895954))).GetX());
				info.Material.GetLimits().SetZ(new PointAccessor(clCone.GetValue(StringResources.GetString(922895946))).GetX());
			}
		}
		// The Tool group is checked separately from the chain that follows, so a layer can fill
		// Tool and also one of Machine, Layer or Document.
		if (clRender.HasKey(StringResources.GetString(922954093)))
		{
			GroupView clPerspectiveOpen = new GroupView(clRender.GetValue(StringResources.GetString(922954093)));
			info.Tool = new TickTimes();
			if (clPerspectiveOpen.HasKey(StringResources.GetString(922954057)))
			{
				// The three optional streams contribute only their Length. The two integers that
				// follow are required and come from the keys ReadGeometryHeader reads as height
				// and width.
				info.Tool.rjz = new SegmentStream(clPerspectiveOpen.GetValue(StringResources.GetString(922954057))).Length();
			}
			if (clPerspectiveOpen.HasKey(StringResources.GetString(922954041)))
			{
				info.Tool.rka = new SegmentStream(clPerspectiveOpen.GetValue(StringResources.GetString(922954041))).Length();
			}
			if (clPerspectiveOpen.HasKey(StringResources.GetString(922954026)))
			{
				info.Tool.rkb = new SegmentStream(clPerspectiveOpen.GetValue(StringResources.GetString(922954026))).Length();
			}
			info.Tool.rkd = new IntegerValue(clPerspectiveOpen.GetValue(StringResources.GetString(922954010))).iwx();
			info.Tool.rkc = new IntegerValue(clPerspectiveOpen.GetValue(StringResources.GetString(922953992))).iwx();
		}
		// Only the first of these three groups that is present is read, in the order Machine,
		// Layer, Document.
		if (clRender.HasKey(StringResources.GetString(922953975)))
		{
			GroupView clPerspectiveFov = new GroupView(clRender.GetValue(StringResources.GetString(922953975)));
			info.Machine = new BoxParams();
			if (clPerspectiveFov.HasKey(StringResources.GetString(922954057)))
			{
				info.Machine.wcv = new SegmentStream(clPerspectiveFov.GetValue(StringResources.GetString(922954057))).Length();
			}
			if (clPerspectiveFov.HasKey(StringResources.GetString(922954041)))
			{
				info.Machine.wcw = new SegmentStream(clPerspectiveFov.GetValue(StringResources.GetString(922954041))).Length();
			}
			if (clPerspectiveFov.HasKey(StringResources.GetString(922954026)))
			{
				info.Machine.wcx = new SegmentStream(clPerspectiveFov.GetValue(StringResources.GetString(922954026))).Length();
			}
			// Beyond the optional stream lengths, Machine requires two integers and four
			// PointAccessor values.
			info.Machine.wda = new PointAccessor(clPerspectiveFov.GetValue(StringResources.GetString(922953947))).GetX();
			info.Machine.wcz = new IntegerValue(clPerspectiveFov.GetValue(StringResources.GetString(922954010))).iwx();
			info.Machine.wcy = new IntegerValue(clPerspectiveFov.GetValue(StringResources.GetString(922953992))).iwx();
			info.Machine.wdc = new PointAccessor(clPerspectiveFov.GetValue(StringResources.GetString(922953929))).GetX();
			info.Machine.wdb = new PointAccessor(clPerspectiveFov.GetValue(StringResources.GetString(922953911))).GetX();
			info.Machine.wdd = new PointAccessor(clPerspectiveFov.GetValue(StringResources.GetString(922953894))).GetX();
			info.Machine.wde = new PointAccessor(clPerspectiveFov.GetValue(StringResources.GetString(922953872))).GetX();
		}
		else if (clRender.HasKey(StringResources.GetString(922953850)))
		{
			GroupView clOrthographic = new GroupView(clRender.GetValue(StringResources.GetString(922953850)));
			info.Layer = new RunStatistics();
			if (clOrthographic.HasKey(StringResources.GetString(922954057)))
			{
				info.Layer.StartTicks = new SegmentStream(clOrthographic.GetValue(StringResources.GetString(922954057))).Length();
			}
			if (clOrthographic.HasKey(StringResources.GetString(922954041)))
			{
				info.Layer.StopTicks = new SegmentStream(clOrthographic.GetValue(StringResources.GetString(922954041))).Length();
			}
			if (clOrthographic.HasKey(StringResources.GetString(922954026)))
			{
				info.Layer.CallCount = new SegmentStream(clOrthographic.GetValue(StringResources.GetString(922954026))).Length();
			}
			// Layer requires the same two integers and two of Machine's real-valued keys.
			info.Layer.ByteCount = new IntegerValue(clOrthographic.GetValue(StringResources.GetString(922954010))).iwx();
			info.Layer.RetryCount = new IntegerValue(clOrthographic.GetValue(StringResources.GetString(922953992))).iwx();
			info.Layer.AverageSeconds = new PointAccessor(clOrthographic.GetValue(StringResources.GetString(922953929))).GetX();
			info.Layer.ElapsedSeconds = new PointAccessor(clOrthographic.GetValue(StringResources.GetString(922953911))).GetX();
		}
		else if (clRender.HasKey(StringResources.GetString(922953820)))
		{
			GroupView clPerspective = new GroupView(clRender.GetValue(StringResources.GetString(922953820)));
			// Document uses one real-valued key that is read nowhere else in this class, in
			// addition to three of Machine's.
			info.Document = new BoxSet();
			if (clPerspective.HasKey(StringResources.GetString(922954057)))
			{
				info.Document.fjw = new SegmentStream(clPerspective.GetValue(StringResources.GetString(922954057))).Length();
			}
			if (clPerspective.HasKey(StringResources.GetString(922954041)))
			{
				info.Document.fjx = new SegmentStream(clPerspective.GetValue(StringResources.GetString(922954041))).Length();
			}
			if (clPerspective.HasKey(StringResources.GetString(922954026)))
			{
				info.Document.fjy = new SegmentStream(clPerspective.GetValue(StringResources.GetString(922954026))).Length();
			}
			info.Document.fka = new IntegerValue(clPerspective.GetValue(StringResources.GetString(922954010))).iwx();
			info.Document.fjz = new IntegerValue(clPerspective.GetValue(StringResources.GetString(922953992))).iwx();
			info.Document.fkc = new PointAccessor(clPerspective.GetValue(StringResources.GetString(922953929))).GetX();
			info.Document.fkb = new PointAccessor(clPerspective.GetValue(StringResources.GetString(922953911))).GetX();
			info.Document.fke = new PointAccessor(clPerspective.GetValue(StringResources.GetString(922953872))).GetX();
			info.Document.fkd = new PointAccessor(clPerspective.GetValue(StringResources.GetString(922924627))).GetX();
		}
		return true;
	}

	/// <summary>
	/// Reports which of four layer groups holds geometry and what ReadGeometryHeader finds in it.
	/// The group keys are tried in a fixed order and the first one present wins. propType maps each
	/// key to the ChunkRef that WriteGeometry expects for that same key, so its result can be
	/// passed straight back.
	/// </summary>
	public bool TryReadGeometry(int i, out ChunkRef propType, out ExtentKind propFormat, out long propWidth, out long propHeight, out long propResHoriz, out ExtentKind filePropFormat, out ExtentKind propBitDepth)
	{
		// out parameters must be assigned on every path, so the out-of-range case sets them all
		// before returning false.
		if (i < 0 || i >= layers.GetLength())
		{
			propType = ChunkRef.Na;
			propFormat = ExtentKind.UnexistingFixedType;
			propWidth = 0L;
			propHeight = 0L;
			propResHoriz = 0L;
			filePropFormat = ExtentKind.UnexistingFixedType;
			propBitDepth = ExtentKind.UnexistingFixedType;
			return false;
		}
		// Defaults for the in-range path. They remain as set when no group matches, and a partial
		// header read can overwrite some of them.
		propType = ChunkRef.Na;
		propFormat = ExtentKind.UnexistingFixedType;
		filePropFormat = ExtentKind.UnexistingFixedType;
		propBitDepth = ExtentKind.UnexistingFixedType;
		propWidth = 0L;
		propHeight = 0L;
		propResHoriz = 0L;
		GroupView clRender = new GroupView(layers.GetItem(i));
		if (clRender.HasKey(StringResources.GetString(922954093)))
		{
			// Only this first group copies propFormat into propBitDepth; the other three leave it
			// as UnexistingFixedType. propType is assigned after the call, so it names this group
			// even when the header read fails.
			bool result = ReadGeometryHeader(new GroupView(clRender.GetValue(StringResources.GetString(922954093))), out propFormat, out propWidth, out propHeight, out propResHoriz, out filePropFormat);
			propType = ChunkRef.UserProperty;
			propBitDepth = propFormat;
			return result;
		}
		if (clRender.HasKey(StringResources.GetString(922953975)))
		{
			GroupView clPerspectiveFov = new GroupView(clRender.GetValue(StringResources.GetString(922953975)));
			// For the remaining three groups propType is assigned before the header is read, so it
			// is set whatever the result.
			propType = ChunkRef.InstancePropertyList;
			return ReadGeometryHeader(clPerspectiveFov, out propFormat, out propWidth, out propHeight, out propResHoriz, out filePropFormat);
		}
		if (clRender.HasKey(StringResources.GetString(922953850)))
		{
			GroupView clOrthographic = new GroupView(clRender.GetValue(StringResources.GetString(922953850)));
			propType = ChunkRef.DisplayStyle;
			return ReadGeometryHeader(clOrthographic, out propFormat, out propWidth, out propHeight, out propResHoriz, out filePropFormat);
		}
		if (clRender.HasKey(StringResources.GetString(922953820)))
		{
			GroupView clPerspective = new GroupView(clRender.GetValue(StringResources.GetString(922953820)));
			propType = ChunkRef.OrganizationalMembership;
			return ReadGeometryHeader(clPerspective, out propFormat, out propWidth, out propHeight, out propResHoriz, out filePropFormat);
		}
		// None of the four groups is present, so the method returns false with every output at its
		// reset value.
		return false;
	}

	/// <summary>
	/// Width and height are required. If either key is missing the method returns false, and width
	/// may already be set when only height is missing. Otherwise it takes the first stream present,
	/// in PNG, JPEG, TARGA order, as propFormat and stores that stream's Length in propResHoriz. It
	/// returns true even when none of the three streams exists.
	/// </summary>
	public static bool ReadGeometryHeader(GroupView clProperties, out ExtentKind propFormat, out long propWidth, out long propHeight, out long propResHoriz, out ExtentKind filePropFormat)
	{
		propWidth = 0L;
		propHeight = 0L;
		propResHoriz = 0L;
		propFormat = ExtentKind.UnexistingFixedType;
		filePropFormat = ExtentKind.UnexistingFixedType;
		if (clProperties.HasKey(StringResources.GetString(922953992)))
		{
			propWidth = new IntegerValue(clProperties.GetValue(StringResources.GetString(922953992))).iwx();
		}
		else
		{
			return false;
		}
		if (clProperties.HasKey(StringResources.GetString(922954010)))
		{
			propHeight = new IntegerValue(clProperties.GetValue(StringResources.GetString(922954010))).iwx();
		}
		else
		{
			return false;
		}
		if (clProperties.HasKey(StringResources.GetString(922954057)))
		{
			propResHoriz = new SegmentStream(clProperties.GetValue(StringResources.GetString(922954057))).Length();
			propFormat = ExtentKind.FIF_PNG;
		}
		else if (clProperties.HasKey(StringResources.GetString(922954041)))
		{
			propResHoriz = new SegmentStream(clProperties.GetValue(StringResources.GetString(922954041))).Length();
			propFormat = ExtentKind.FIF_JPEG;
		}
		// filePropFormat records the TARGA stream whenever it exists, independently of propFormat.
		// For example, a group with JPEG and TARGA streams gives propFormat FIF_JPEG with the JPEG
		// length, and filePropFormat FIF_TARGA.
		if (clProperties.HasKey(StringResources.GetString(922954026)))
		{
			if (propFormat == ExtentKind.UnexistingFixedType)
			{
				propResHoriz = new SegmentStream(clProperties.GetValue(StringResources.GetString(922954026))).Length();
				propFormat = ExtentKind.FIF_TARGA;
			}
			filePropFormat = ExtentKind.FIF_TARGA;
		}
		return true;
	}

	/// <summary>
	/// Counterpart to TryReadGeometry. It selects the layer group through the same ChunkRef-to-key
	/// mapping and then lets CopyBlock handle one format's stream. It returns 0 for a bad index, an
	/// unrecognized propType, or a type whose group is absent, and it does not fall back to another
	/// group.
	/// </summary>
	public long WriteGeometry(int i, ChunkRef propType, ExtentKind propFormat, byte[] buffer, int bufferSize, long length)
	{
		if (i < 0 || i >= layers.GetLength())
		{
			return 0L;
		}
		GroupView clRender = new GroupView(layers.GetItem(i));
		switch (propType)
		{
		default:
			return 0L;
		case ChunkRef.UserProperty:
			if (clRender.HasKey(StringResources.GetString(922954093)))
			{
				GroupView clPerspectiveOpen = new GroupView(clRender.GetValue(StringResources.GetString(922954093)));
				return CopyBlock(clPerspectiveOpen, propFormat, buffer, bufferSize, length);
			}
			break;
		case ChunkRef.InstancePropertyList:
			if (clRender.HasKey(StringResources.GetString(922953975)))
			{
				GroupView clPerspectiveFov = new GroupView(clRender.GetValue(StringResources.GetString(922953975)));
				return CopyBlock(clPerspectiveFov, propFormat, buffer, bufferSize, length);
			}
			break;
		case ChunkRef.DisplayStyle:
			if (clRender.HasKey(StringResources.GetString(922953850)))
			{
				GroupView clOrthographic = new GroupView(clRender.GetValue(StringResources.GetString(922953850)));
				return CopyBlock(clOrthographic, propFormat, buffer, bufferSize, length);
			}
			break;
		case ChunkRef.OrganizationalMembership:
			if (clRender.HasKey(StringResources.GetString(922953820)))
			{
				GroupView clPerspective = new GroupView(clRender.GetValue(StringResources.GetString(922953820)));
				return CopyBlock(clPerspective, propFormat, buffer, bufferSize, length);
			}
			break;
		}
		return 0L;
	}

	/// <summary>
	/// Passes buffer, bufferSize and length to WriteBlock of the stream that matches propFormat,
	/// then returns the length argument itself. It returns 0 when the format is not one of the
	/// three or the group has no stream for it; for example, FIF_JPEG with length 4096 on a group
	/// holding only a PNG stream returns 0.
	/// </summary>
	private long CopyBlock(GroupView clProperties, ExtentKind propFormat, byte[] buffer, int bufferSize, long length)
	{
		long result = 0L;
		switch (propFormat)
		{
		default:
			return 0L;
		case ExtentKind.FIF_PNG:
			if (clProperties.HasKey(StringResources.GetString(922954057)))
			{
				SegmentStream pngStream = new SegmentStream(clProperties.GetValue(StringResources.GetString(922954057)));
				pngStream.WriteBlock(buffer, bufferSize, length);
				result = length;
			}
			break;
		case ExtentKind.FIF_JPEG:
			if (clProperties.HasKey(StringResources.GetString(922954041)))
			{
				SegmentStream jpegStream = new SegmentStream(clProperties.GetValue(StringResources.GetString(922954041)));
				jpegStream.WriteBlock(buffer, bufferSize, length);
				result = length;
			}
			break;
		case ExtentKind.FIF_TARGA:
			if (clProperties.HasKey(StringResources.GetString(922954026)))
			{
				SegmentStream targaStream = new SegmentStream(clProperties.GetValue(StringResources.GetString(922954026)));
				targaStream.WriteBlock(buffer, bufferSize, length);
				result = length;
			}
			break;
		}
		return result;
	}
}
