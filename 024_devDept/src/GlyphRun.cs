/*
 * Wraps an opened document. The static Open overloads pass bytes, a path or a stream to
 * DocumentLoader. An instance keeps the services given to its constructor plus a Builder and a
 * Cache it creates. Items come from the destination resolver by index, and a profile record, a
 * header and a lazily built Result come through Try methods that return false when absent. GetItem
 * and the Try methods throw ObjectDisposedException after Dispose, which releases the cache,
 * compiler and stream in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

internal sealed class GlyphRun : IDisposable
{
	/// <summary>
	/// This flag is set in Dispose's finally block even when disposal fails, and it is checked by
	/// GetItem and the Try methods.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _disposed;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Lazy<Result> _result;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NonLocalized]
	private readonly DecimalSource _decimalSource;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IByteStream2 _stream;

	/// <summary>
	/// This may be null. When it is set, GetItem wraps failures in a ReadException carrying it.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[AllowNull]
	private readonly EncodedRecord _record;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NonLocalized]
	private readonly IBlobCompiler _compiler;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly IItemProvider _itemProvider;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly PsOperatorContext _contextHolder;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Policy _policy;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NonLocalized]
	private readonly IDestinationResolver _destinationResolver;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly ResourceResolver _resourceResolver;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Mapping _mapping;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Builder _builder;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly Cache _cache;

	/// <summary>
	/// A null decimalSource, compiler, itemProvider, contextHolder or mapping throws
	/// ArgumentNullException, while stream, record and policy are stored without a check.
	/// </summary>
	internal GlyphRun(IByteStream2 stream, DecimalSource decimalSource, ChangeSet changeSet, Context context, Mapping mapping, EncodedRecord record, IBlobCompiler compiler, IItemProvider itemProvider, Factories factories, PsOperatorContext contextHolder, Policy policy)
	{
		_stream = stream;
		_decimalSource = decimalSource ?? throw new ArgumentNullException(StringTable.GetString(873956872));
		_record = record;
		_compiler = compiler ?? throw new ArgumentNullException(StringTable.GetString(873956983));
		_itemProvider = itemProvider ?? throw new ArgumentNullException(StringTable.GetString(873956962));
		_contextHolder = contextHolder ?? throw new ArgumentNullException(StringTable.GetString(873956969));
		_policy = policy;
		_mapping = mapping ?? throw new ArgumentNullException(StringTable.GetString(873956948));
		// Both resolvers are taken from context once, here, and reused for every item lookup.
		_destinationResolver = context.ohd();
		_resourceResolver = context.ohc();
		_builder = new Builder(context, changeSet, compiler);
		_cache = new Cache(compiler, itemProvider, context);
		// The lambda captures factories and context, so the Result is built only when first asked
		// for.
		_result = new Lazy<Result>(() => factories.syl(context));
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NonLocalized]
	public Mapping Mapper
	{
		get { return _mapping; }
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[NonLocalized]
	public Builder Builder
	{
		get { return _builder; }
	}

	public Cache GetCache()
	{
		return _cache;
	}

	public decimal ReadDecimal()
	{
		return _decimalSource.xvc();
	}

	public int GetCount()
	{
		return _destinationResolver.xxb();
	}

	public bool HasErrorContext()
	{
		return _record != null;
	}

	public static GlyphRun Open(byte[] data, ParsingSettings settings)
	{
		return DocumentLoader.LoadFromBytes(data, settings);
	}

	public static GlyphRun Open(string path, ParsingSettings settings)
	{
		return DocumentLoader.LoadFromFile(path, settings);
	}

	public static GlyphRun Open(Stream stream, ParsingSettings settings)
	{
		return DocumentLoader.LoadFromStream(stream, settings);
	}

	public PageLayout GetItem(int index)
	{
		if (_disposed)
			throw new ObjectDisposedException(StringTable.GetString(873956931));

		// Hands a message formatted with the index to the policy's resolver before the lookup.
		_policy.GetResolver().__n735784fc4d6e79bd3d1ec4a9(string.Format(StringTable.GetString(873957016), index));

		try
		{
			return _destinationResolver.xxd(index, _resourceResolver, _policy);
		}
		catch (Exception ex)
		{
			// Without a record, the original exception is rethrown with its stack intact. With a
			// record, it becomes the inner exception of a ReadException.
			if (HasErrorContext())
				throw new ReadException(StringTable.GetString(873957110), _record, ex);
			throw;
		}
	}

	public IEnumerable<PageLayout> EnumerateItems()
	{
		// GetCount is re-read on every pass and items are requested as 1..count, so a count of 3
		// fetches indices 1, 2 and 3.
		for (int i = 0; i < GetCount(); i++)
			yield return GetItem(i + 1);
	}

	public bool TryGetRecord(out IccProfile profile)
	{
		if (_disposed)
			throw new ObjectDisposedException(StringTable.GetString(873957153));

		profile = null;

		// If no value is found under Key318, the method returns false and profile stays null.
		if (!ByteSequenceMerger.TryGetAs<CachedValue>(Builder.ajdm.ajex, InternedString.Key318, _compiler, out CachedValue value))
			return false;

		profile = new IccProfile(value, _itemProvider, _compiler);
		return true;
	}

	public bool TryGetHeader(out SequenceFlattener header)
	{
		if (_disposed)
			throw new ObjectDisposedException(StringTable.GetString(873957231));

		// A null header from the context holder gives false.
		header = _contextHolder.jib(Builder.ajdm);
		return header != null;
	}

	public bool TryGetResult(out Result result)
	{
		if (_disposed)
			throw new ObjectDisposedException(StringTable.GetString(873957293));

		// The first call runs the factory, and every call returns that same cached value, giving
		// false when it is null.
		result = _result.Value;
		return result != null;
	}

	public void Dispose()
	{
		// An exception from any of these three steps skips the rest and goes to the policy's
		// resolver instead of propagating.
		try
		{
			GetCache().Dispose();
			_compiler.Dispose();
			_stream.Dispose();
		}
		catch (Exception ex)
		{
			_policy.GetResolver().__ncc3529c71fbaf853e7ecad34(StringTable.GetString(873957358), ex);
		}
		finally
		{
			_disposed = true;
		}
	}
}
