using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Panel that fakes transparency by painting either a slice of its background image or its parent's
/// background beneath its own content.
/// </summary>
[Serializable]
internal class TransparentPanel : Panel
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool transparentBackground;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool paintParentBackground;
	/// <summary>
	/// All painting in WM_PAINT plus double buffering keeps the faked background from flickering
	/// between erase and paint.
	/// </summary>
	public TransparentPanel()
	{
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		// ImageLayout.None keeps the base class from tiling or stretching the image;
		// OnPaintBackground picks the slice itself.
		BackgroundImageLayout = ImageLayout.None;
	}
	[Category("Appearance")]
	[DefaultValue(false)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool TransparentBackground
	{
		get
		{
			return transparentBackground;
		}
		set
		{
			transparentBackground = value;
			// Only this panel is repainted, since the image slice depends on nothing in its
			// children.
			Invalidate();
		}
	}
	[DefaultValue(false)]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool PaintParentBackground
	{
		get
		{
			return paintParentBackground;
		}
		set
		{
			paintParentBackground = value;
			// Children are repainted too, because nested panels borrow this panel's background
			// when they paint.
			Invalidate(true);
		}
	}
	protected override void OnCreateControl()
	{
		base.OnCreateControl();
		// On a runtime older than major version 2 the parent-painting path is swapped for a
		// Transparent BackColor, and the flag is cleared so OnPaintBackground never takes that
		// path.
		if( paintParentBackground && Environment.Version.Major < 2 )
		{
			BackColor = Color.Transparent;
			paintParentBackground = false;
		}
	}
	protected override void OnPaintBackground(PaintEventArgs e)
	{
		// Image mode wins over parent painting when both flags are set, and it needs an image to
		// be assigned.
		if( BackgroundImage != null && transparentBackground )
		{
			// Offsets are summed up to, but not including, the nearest Form, so the image is
			// treated as covering the form's client area. For example, a panel at (10,5) inside a
			// container at (20,30) draws the image slice starting at (30,35).
			var left = Left;
			var top = Top;
			for( Control parent = Parent; parent != null && !(parent is Form); parent = parent.Parent )
			{
				left += parent.Left;
				top += parent.Top;
			}
			// Only the Width by Height slice under this panel is copied, at (0,0), in pixel units.
			e.Graphics.DrawImage(BackgroundImage, 0, 0, new Rectangle(left, top, Width, Height), GraphicsUnit.Pixel);
		}
		else if( paintParentBackground )
		{
			// A TransparentPanel parent draws its own background and content, shifted by this
			// child's offset, so nested panels stack their backgrounds.
			if( Parent is TransparentPanel )
				((TransparentPanel) Parent).PaintChildBackground(e, this);
			else if( Parent is ViewControl )
			{
				// The graphics state is saved because the translation must not leak into the rest
				// of this paint pass.
				var graphicsState = e.Graphics.Save();
				// Shifting by -Left,-Top lines the parent's backdrop up with this panel's client
				// origin.
				e.Graphics.TranslateTransform(-Left, -Top);
				((ViewControl) Parent).PaintBackdrop(e);
				e.Graphics.Restore(graphicsState);
			}
			else
				base.OnPaintBackground(e);
		}
		else
			base.OnPaintBackground(e);
	}
	/// <summary>
	/// Draws this panel's background and foreground into a child's paint surface, shifted so that
	/// the child's origin lands at the child's position.
	/// </summary>
	public void PaintChildBackground(PaintEventArgs e, Control child)
	{
		var graphicsState = e.Graphics.Save();
		e.Graphics.TranslateTransform(-child.Left, -child.Top);
		// The background goes first so that OnPaint output sits on top of it, matching normal
		// paint order.
		OnPaintBackground(e);
		OnPaint(e);
		// The restore undoes the translation before control returns to the child's own painting.
		e.Graphics.Restore(graphicsState);
	}
}
/// <summary>
/// List of strings that can be joined into, and parsed from, a single '|'-separated string.
/// </summary>
[Serializable]
internal sealed class DelimitedStringList : ItemListBase
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool validateItems;
	public DelimitedStringList()
	{
		SetValidateItems(true);
	}
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string[] ShortNames=new string[]{((string)StringTable.plg(-908979425)), ((string)StringTable.plg(-908979438))};
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly string[] LongNames=new string[]{((string)StringTable.plg(-908979425)), ((string)StringTable.plg(-908946747)), ((string)StringTable.plg(-908920099)), ((string)StringTable.plg(-908979438)), ((string)StringTable.plg(-908982339)), ((string)StringTable.plg(-908979450))};
	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string this[int index]
	{
		get
		{
			return GetInnerList()[index] as string;
		}
		set
		{
			GetInnerList()[index]=value;
		}
	}
	public bool GetValidateItems()
	{
		return validateItems;
	}
	public void SetValidateItems(bool value)
	{
		validateItems=value;
	}
	/// <summary>
	/// When validation is on, each incoming value is checked before the base class applies the
	/// change.
	/// </summary>
	protected override void OnItemChanged(CollectionChangedArgs args)
	{
		string text=args.GetValue() as string;
		if( GetValidateItems() )
			ClipboardHelper.vzw(text, true);
		base.OnItemChanged(args);
	}
	public int AddItem(string item)
	{
		return GetInnerList().Add(item);
	}
	public void AddRange(string[] items)
	{
		if( items==null )
			return;
		foreach( string text in items )
			AddItem(text);
	}
	/// <summary>
	/// Items that are empty or whitespace-only are skipped, but kept items are added untrimmed and
	/// unvalidated. For example, "a| |b " adds "a" and "b ".
	/// </summary>
	public void AddDelimited(string value)
	{
		if( value==null || value.Length==0 )
			return;
		string[] array=value.Split(new char[]{'|'});
		for( int i=0; i<array.Length; i++ )
		{
			string text=array[i];
			if( text.Trim().Length!=0 )
				AddItem(text);
		}
	}
	public void AddRange(DelimitedStringList items)
	{
		if( items==null )
			return;
		foreach( string item in items )
			AddItem(item);
	}
	public void InsertItem(int index, string item)
	{
		GetInnerList().Insert(index, item);
	}
	public void RemoveItem(string item)
	{
		GetInnerList().Remove(item);
	}
	public void CopyTo2(string[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}
	public int IndexOfItem(string item)
	{
		return GetInnerList().IndexOf(item);
	}
	public bool ContainsItem(string item)
	{
		return GetInnerList().Contains(item);
	}
	/// <summary>
	/// Returns null rather than an empty string for an empty list, so a round trip through
	/// FromDelimitedString gives null again.
	/// </summary>
	public string JoinItems()
	{
		if( Count==0 )
			return null;
		var stringBuilder=new StringBuilder();
		foreach( string item in this )
		{
			if( stringBuilder.Length>0 )
				stringBuilder.Append('|');
			stringBuilder.Append(item);
		}
		return stringBuilder.ToString();
	}
	/// <summary>
	/// Each part is trimmed and validated, including empty parts, before empty ones are dropped.
	/// Returns null when the input, or every part of it, is empty.
	/// </summary>
	public static DelimitedStringList FromDelimitedString(string value)
	{
		if( value==null || value.Length==0 )
			return null;
		string[] array=value.Split(new char[]{'|'});
		var list=new DelimitedStringList();
		for( int i=0; i<array.Length; i++ )
		{
			string text=array[i].Trim();
			ClipboardHelper.vzw(text, true);
			if( text.Length!=0 )
				list.AddItem(text);
		}
		if( list.Count==0 )
			return null;
		return list;
	}
	public override string ToString()
	{
		return JoinItems();
	}
}
/// <summary>
/// List of items that can also be looked up by a numeric value parsed from a name string.
/// </summary>
[Serializable]
internal sealed class NamedItemCollection : ItemListBase
{
	public NamedItemCollection()
	{
	}
	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd this[int index]
	{
		get
		{
			return GetInnerList()[index] as dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd;
		}
		set
		{
			GetInnerList()[index]=value;
		}
	}
	[IndexerName("Item")]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd this[string name]
	{
		get
		{
			// The name is reduced to a number, and the first item whose alle() matches it is
			// returned; null is returned if none matches.
			int num=SupportUtilities.ParseDigits(name);
			foreach( dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in this )
				if( item.alle()==num )
					return item;
			return null;
		}
	}
	public int AddItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		return GetInnerList().Add(item);
	}
	public void AddRange(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd[] items)
	{
		if( items==null )
			return;
		foreach( dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in items )
			AddItem(item);
	}
	public void AddRange(NamedItemCollection items)
	{
		if( items==null )
			return;
		foreach( dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item in items )
			AddItem(item);
	}
	public void InsertItem(int index, dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		GetInnerList().Insert(index, item);
	}
	public void RemoveItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		GetInnerList().Remove(item);
	}
	public void CopyTo3(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd[] array, int index)
	{
		GetInnerList().CopyTo(array, index);
	}
	public int IndexOfItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		return GetInnerList().IndexOf(item);
	}
	public bool ContainsItem(dje_zDEPARBTK23EG2TK5J3XPXKVCUA9A_ejd item)
	{
		return GetInnerList().Contains(item);
	}
}
