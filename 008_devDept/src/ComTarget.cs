/*
 * Holds two flags and a lazily created array of eight GraphicsState items, with a factory that
 * fills every item with fixed defaults. Because this is a struct, plain assignment copies the
 * Items reference, so both copies share one array. Clone instead gives the copy an array of its
 * own. StateSnapshot has its own flag pair and eight GraphicsState fields, the same count as the
 * array.
 */
using SharpDX.Mathematics.Interop;
using System.Diagnostics;

internal struct ComTarget
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool FirstFlag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public RawBool SecondFlag;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal GraphicsState[] Items;

	public static ComTarget CreateDefault()
	{
		// FirstFlag and SecondFlag start false, and the loop below sets the same defaults on all
		// eight items.
		ComTarget description = new ComTarget { FirstFlag = (RawBool)false, SecondFlag = (RawBool)false };
		GraphicsState[] items = description.GetOrCreateItems();
		for (int i = 0; i < items.Length; i++)
		{
			items[i].FillColour = (RawBool)false;
			items[i].StrokeColour = (RawBool)false;
			items[i].FillPaint = BlendOption.One;
			items[i].StrokePaint = BlendOption.Zero;
			items[i].Dash = BlendOperation.Add;
			items[i].OverlayPaint = BlendOption.One;
			items[i].GlowPaint = BlendOption.Zero;
			items[i].Effect = BlendOperation.Add;
			items[i].Font = ColorChannels.All;
			items[i].Transform = TransformMode.Default;
		}
		return description;
	}

	public ComTarget Clone()
	{
		// The copy starts with no array, so its GetOrCreateItems call allocates a fresh one.
		// Changes to the clone's items then leave this instance untouched.
		ComTarget copy = new ComTarget { FirstFlag = FirstFlag, SecondFlag = SecondFlag };
		// Calling this on the source also allocates the source's array if it had none.
		GraphicsState[] source = GetOrCreateItems();
		GraphicsState[] target = copy.GetOrCreateItems();
		for (int i = 0; i < source.Length; i++)
			target[i] = source[i];
		return copy;
	}

	public GraphicsState[] GetOrCreateItems()
	{
		// Allocates on first use, so callers never see a null array from this method. Its length
		// is always 8.
		return Items ?? (Items = new GraphicsState[8]);
	}

	internal void Finish(ref StateSnapshot snapshot)
	{
		snapshot.Reset();
	}

	internal struct StateSnapshot
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RawBool Enabled;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public RawBool Visible;

		/// <summary>
		/// Primary plus Target1 to Target7 make eight GraphicsState fields.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public GraphicsState Primary;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target1;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target2;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target3;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target4;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target5;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target6;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private GraphicsState Target7;

		internal void Reset()
		{
		}
	}
}
