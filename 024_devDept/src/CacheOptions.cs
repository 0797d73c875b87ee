/*
 * Bundles several small types used around a cache and native interop. CacheOptions is built from
 * its nested builder: the caller sets values on CacheOptionsBuilder, then calls Build, which hands
 * the builder to the constructor to copy the capacity, sliding and time-to-live settings.
 * ComWrapper3 and NativeHandleBase wrap native handles, turn a zero handle into null, and forward
 * each getter to an inherited call. ValueWrapper forwards submissions to an inner struct and keeps
 * the reader's last record. SizedRegion and OptionGroup only hold data, with OptionGroup nodes
 * linked to neighbours in several directions.
 */
using System.Runtime.InteropServices;

internal sealed class CacheOptions : FontLayout {
	private int? initialCapacity;
	private readonly int ttlSeconds;
	private readonly bool? sliding;
	/// <summary>
	/// Default upper bound, kept unless the builder supplies an override.
	/// </summary>
	private readonly int maxCapacity = 5839;
	/// <summary>
	/// Fixed at 16 by 16 for every instance; the constructor never assigns it.
	/// </summary>
	private readonly TileSize layout = new TileSize(16, 16);
	/// <summary>
	/// base(builder) runs before the null check below, so the base constructor receives the builder
	/// first.
	/// </summary>
	internal CacheOptions(CacheOptionsBuilder builder) : base(builder) {
		if (builder == null) {
			throw new global::System.ArgumentNullException(StringTable.GetString(873887868));
		}
		// The builder's minimum capacity becomes the initial capacity through the setter, so it
		// can still be changed after construction.
		SetInitialCapacity(builder.GetMinCapacity());
		sliding = builder.GetSliding();
		ttlSeconds = builder.GetTtlSeconds();
		// A null override keeps the default; an override of 100 makes GetMaxCapacity return 100.
		if (builder.GetMaxCapacityOverride() != null) {
			maxCapacity = builder.GetMaxCapacityOverride().Value;
		}
	}
	public int? GetInitialCapacity() {
		return initialCapacity;
	}
	public void SetInitialCapacity(int? value) {
		initialCapacity = value;
	}
	public int GetTtlSeconds() {
		return ttlSeconds;
	}
	public bool? GetSliding() {
		return sliding;
	}
	public int GetMaxCapacity() {
		return maxCapacity;
	}
	public TileSize GetLayout() {
		return layout;
	}
	/// <summary>
	/// Mutable collector of settings that can be set in any order before Build; the settings
	/// CacheOptions reads are value types, so changing the builder afterwards does not alter
	/// options already built.
	/// </summary>
	internal sealed class CacheOptionsBuilder : FontLayout.Builder {
		private object state;
		private object context;
		private object tag;
		private global::System.Collections.Generic.IReadOnlyList<CharStringReference> bindings;
		private object[] parameters;
		private int? minCapacity;
		private int? maxCapacityOverride;
		private int ttlSeconds;
		private TileSize layout;
		private bool? sliding;
		public CacheOptionsBuilder() {}
		public object GetState() {
			return state;
		}
		public void SetState(object value) {
			state = value;
		}
		public object GetContext() {
			return context;
		}
		public void SetContext(object value) {
			context = value;
		}
		public object GetTag() {
			return tag;
		}
		public void SetTag(object value) {
			tag = value;
		}
		public global::System.Collections.Generic.IReadOnlyList<CharStringReference> GetBindings() {
			return bindings;
		}
		public void SetBindings(global::System.Collections.Generic.IReadOnlyList<CharStringReference> value) {
			bindings = value;
		}
		public object[] GetParameters() {
			return parameters;
		}
		public void SetParameters(object[] value) {
			parameters = value;
		}
		public int? GetMinCapacity() {
			return minCapacity;
		}
		public void SetMinCapacity(int? value) {
			minCapacity = value;
		}
		public int? GetMaxCapacityOverride() {
			return maxCapacityOverride;
		}
		public void SetMaxCapacityOverride(int? value) {
			maxCapacityOverride = value;
		}
		public int GetTtlSeconds() {
			return ttlSeconds;
		}
		public void SetTtlSeconds(int value) {
			ttlSeconds = value;
		}
		public TileSize GetLayout() {
			return layout;
		}
		public void SetLayout(TileSize value) {
			layout = value;
		}
		public bool? GetSliding() {
			return sliding;
		}
		public void SetSliding(bool? value) {
			sliding = value;
		}
		public CacheOptions Build() {
			return new CacheOptions(this);
		}
	}
}
[System.Runtime.InteropServices.Guid("8D536CA1-0CCA-4956-A837-786963755584")]
internal sealed partial class ComWrapper3 : ComObjectBase {
	public ComWrapper3(nint handle) : base(handle) {}
	/// <summary>
	/// A zero handle yields null instead of a wrapper around an empty pointer.
	/// </summary>
	public static explicit operator ComWrapper3(nint handle) {
		if (handle != global::System.IntPtr.Zero) {
			return new ComWrapper3(handle);
		}
		return null;
	}
	/// <summary>
	/// The inherited call fills the record through an out parameter, and the filled copy is
	/// returned.
	/// </summary>
	public NativeRecord GetPrimaryInterface() {
		NativeRecord result;
		ldg(out result);
		return result;
	}
	public int GetCount() {
		return ldn();
	}
	public int GetCapacity() {
		return ldo();
	}
	public int GetStride() {
		return ldp();
	}
	public int GetOffset() {
		return ldq();
	}
	public NativeRectangle GetSession() {
		return ldr();
	}
	public NativeBool GetDescriptor() {
		return lds();
	}
	public int GetFlags() {
		return ldt();
	}
	public ItemTag GetFormat() {
		ItemTag result;
		ldu(out result);
		return result;
	}
	public ComCursor GetCursor() {
		return ldw();
	}
}
internal struct ValueWrapper<T> : ICommandSink where T : struct, ICommandSink {
	private T inner;
	private InstanceTransformRecord record;
	/// <summary>
	/// Returns the marshaled size of the whole wrapper, the inner value and the stored record
	/// together, not a size taken from the inner value alone.
	/// </summary>
	public int GetPriority() {
		return global::System.Runtime.InteropServices.Marshal.SizeOf<ValueWrapper<T>>(this);
	}
	/// <summary>
	/// The inner sink handles the reader first, and only then is the reader's record captured, so
	/// it reflects the state after that call.
	/// </summary>
	public void Submit(BlockReader reader) {
		inner.Submit(reader);
		record = reader.sml;
	}
}
internal struct SizedRegion {
	private GpuBuffer origin;
	private int width;
	private int height;
	public SizedRegion(GpuBuffer origin, int width, int height) {
		this.origin = origin;
		this.width = width;
		this.height = height;
	}
	public GpuBuffer GetOrigin() {
		return origin;
	}
	public void SetOrigin(GpuBuffer value) {
		origin = value;
	}
	public int GetWidth() {
		return width;
	}
	public void SetWidth(int value) {
		width = value;
	}
	public int GetHeight() {
		return height;
	}
	public void SetHeight(int value) {
		height = value;
	}
}
/// <summary>
/// Holds geometry and position data plus links to neighbouring nodes; no behaviour is attached.
/// </summary>
internal sealed class OptionGroup {
	internal IntPoint origin;
	internal IntPoint target;
	internal IntPoint start;
	internal IntPoint end;
	internal double weight;
	internal PolyKind kind;
	internal EdgeSide mode;
	internal int row;
	internal int column;
	internal int depth;
	internal int index;
	internal OptionGroup left;
	internal OptionGroup right;
	internal OptionGroup up;
	internal OptionGroup down;
	internal OptionGroup next;
	internal OptionGroup previous;
	internal OptionGroup peer;
}
[System.Runtime.InteropServices.Guid("9D06DFFA-D1E5-4D07-83A8-1BB123F2F841")]
internal partial class NativeHandleBase : ComContext {
	protected internal NativeObjectHandle3 resource;
	public NativeHandleBase(nint handle) : base(handle) {}
	/// <summary>
	/// The cached resource is released only on a managed dispose, and clearing the field makes a
	/// repeated call skip it.
	/// </summary>
	protected override void Dispose(bool disposeManagedResources) {
		if (disposeManagedResources && resource != null) {
			resource.Dispose();
			resource = null;
		}
		base.Dispose(disposeManagedResources);
	}
	public static explicit operator NativeHandleBase(nint handle) {
		if (handle != global::System.IntPtr.Zero) {
			return new NativeHandleBase(handle);
		}
		return null;
	}
	/// <summary>
	/// Fetches the resource on first use and caches it; if the fetch leaves it null, the next call
	/// tries again.
	/// </summary>
	public NativeObjectHandle3 GetResource() {
		if (resource == null) {
			lhq(out resource);
		}
		return resource;
	}
}
