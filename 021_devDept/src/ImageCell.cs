/*
 * Holds one image cell's layout (row and column counts, spans, indices, minimums and five border
 * styles), its color and image, and a nested DropShadow, and raises a Changed event when a setter
 * alters them. Changes inside the DropShadow are forwarded through the same event, so a listener
 * subscribes once on the cell. WriteXml and ReadXml map this state to one XML element: only values
 * that differ from their defaults are written, and any missing attribute is restored to its
 * default on read. The image goes out either as a file-name reference or as base64 PNG text, and
 * that text is cached between writes.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// ExpandableObjectConverter lets a PropertyGrid show the cell's public properties as nested rows;
/// ToString below supplies the text of the collapsed row.
/// </summary>
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
internal sealed class ImageCell : IXmlPersistable
{
	public bool IsTracked() {
		return this.isTracked;
	}

	public Bitmap GetImage() {
		return this.image;
	}

	/// <summary>
	/// Replacing the bitmap discards the cached base64 text and any file reference, so the next
	/// WriteXml re-encodes the new image as PNG rather than writing the old data.
	/// </summary>
	public void SetImage( Bitmap a ) {
		this.image = a;
		this.imageData = null;
		this.imageFileName = null;
		this.OnChanged( EventArgs.Empty );
	}

	public Bitmap GetThumbnail() {
		return this.thumbnail;
	}

	/// <summary>
	/// The thumbnail lives only in memory: WriteXml, ReadXml, NeedsSerialization and the copy
	/// constructor never read or write it.
	/// </summary>
	public void SetThumbnail( Bitmap a ) {
		this.thumbnail = a;
		this.OnChanged( EventArgs.Empty );
	}

	public Color GetColor() {
		return this.color;
	}

	public void SetColor( Color a ) {
		// Unlike the other setters, this one raises Changed only when the value actually differs.
		if ( this.color != a ) {
			this.color = a;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(1)]
	public int RowCount {
		get {
			return this.rowCount;
		}
		set {
			// A value below 1 throws before the field is touched, so a failed set keeps the old
			// value and raises no event. ColumnCount, RowSpan and ColumnSpan follow the same rule.
			// ReadXml assigns these fields directly and does not pass through the setters.
			if ( value < 1 )
				throw new ArgumentOutOfRangeException( StringResolver.Lookup( 966169160 ) );
			this.rowCount = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(1)]
	public int ColumnCount {
		get {
			return this.columnCount;
		}
		set {
			if ( value < 1 )
				throw new ArgumentOutOfRangeException( StringResolver.Lookup( 966169155 ) );
			this.columnCount = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(1)]
	public int RowSpan {
		get {
			return this.rowSpan;
		}
		set {
			if ( value < 1 )
				throw new ArgumentOutOfRangeException( StringResolver.Lookup( 966169182 ) );
			this.rowSpan = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(1)]
	public int ColumnSpan {
		get {
			return this.columnSpan;
		}
		set {
			if ( value < 1 )
				throw new ArgumentOutOfRangeException( StringResolver.Lookup( 966169129 ) );
			this.columnSpan = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(CellBorderStyle.Unknown)]
	public CellBorderStyle TopStyle {
		get {
			return this.topStyle;
		}
		set {
			// The border setters raise Changed on every assignment, even when the new style equals
			// the old one.
			this.topStyle = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(CellBorderStyle.Unknown)]
	public CellBorderStyle BottomStyle {
		get {
			return this.bottomStyle;
		}
		set {
			this.bottomStyle = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(CellBorderStyle.Unknown)]
	public CellBorderStyle LeftStyle {
		get {
			return this.leftStyle;
		}
		set {
			this.leftStyle = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(CellBorderStyle.Unknown)]
	public CellBorderStyle RightStyle {
		get {
			return this.rightStyle;
		}
		set {
			this.rightStyle = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(CellBorderStyle.Unknown)]
	public CellBorderStyle DiagonalStyle {
		get {
			return this.diagonalStyle;
		}
		set {
			this.diagonalStyle = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(0)]
	public int RowIndex {
		get {
			return this.rowIndex;
		}
		set {
			// The index and minimum setters have no range check and accept any int.
			this.rowIndex = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(0)]
	public int ColumnIndex {
		get {
			return this.columnIndex;
		}
		set {
			this.columnIndex = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(1)]
	public int MinRows {
		get {
			return this.minRows;
		}
		set {
			this.minRows = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	[DefaultValue(1)]
	public int MinColumns {
		get {
			return this.minColumns;
		}
		set {
			this.minColumns = value;
			this.OnChanged( EventArgs.Empty );
		}
	}

	public DropShadow GetChildren() {
		return this.children;
	}

	public void SetChildren( DropShadow a ) {
		// Detaches the forwarding handler from the old DropShadow so it stops reporting through
		// this cell. A new EventHandler built on the same target and method compares equal to the
		// one added earlier, so Remove finds it.
		if ( this.children != null ) {
			this.children.RemoveChangedHandler( new EventHandler( this.OnChildChanged ) );
		}
		// A null argument becomes a fresh default DropShadow, which keeps children non-null for
		// WriteXml, ReadXml and NeedsSerialization. Swapping the child raises no Changed event on
		// the cell.
		if ( a == null ) {
			a = new DropShadow();
		}
		this.children = a;
		this.children.AddChangedHandler( new EventHandler( this.OnChildChanged ) );
	}

	/// <summary>
	/// WriteXml and NeedsSerialization use this to decide whether the nested DropShadow element has
	/// to be written.
	/// </summary>
	private bool ShouldSerializeChildren() {
		return this.children.IsNonDefault();
	}

	private void ResetChildren() {
		this.children.Reset();
	}

	public ImageCell() {
		// The field initializer has already created children before this body runs, so subscribing
		// here is safe.
		this.children.AddChangedHandler( new EventHandler( this.OnChildChanged ) );
	}

	public ImageCell( ImageCell a ) {
		// The counts, spans, minimums, border styles, color and image are copied. The Bitmap
		// reference is shared, not cloned. rowIndex, columnIndex, the cached image text, the file
		// name, the thumbnail, the tracking flag and the subscribers are not copied, so they keep
		// their initial values.
		this.minColumns = a.minColumns;
		this.minRows = a.minRows;
		this.columnSpan = a.columnSpan;
		this.rowCount = a.rowCount;
		this.columnCount = a.columnCount;
		this.bottomStyle = a.bottomStyle;
		this.diagonalStyle = a.diagonalStyle;
		this.rightStyle = a.rightStyle;
		this.leftStyle = a.leftStyle;
		this.topStyle = a.topStyle;
		this.rowSpan = a.rowSpan;
		this.image = a.image;
		this.color = a.color;
		this.children.RemoveChangedHandler( new EventHandler( this.OnChildChanged ) );
		// The child is built through DropShadow's copy constructor instead of sharing a reference,
		// and it is then wired to forward its changes to this cell.
		this.children = new DropShadow( a.GetChildren() );
		this.children.AddChangedHandler( new EventHandler( this.OnChildChanged ) );
	}

	public void AddChangedHandler( EventHandler a ) {
		// Lock-free update: the loop combines the handler with a snapshot, and CompareExchange
		// stores the result only if the field still holds that snapshot. If another thread changed
		// the field in between, CompareExchange returns the newer value and the loop retries with
		// it. Because delegates are immutable, no subscription is lost.
		EventHandler eventHandler = this.changed;
		EventHandler eventHandler2;
		do {
			eventHandler2 = eventHandler;
			EventHandler value = ( EventHandler )Delegate.Combine( eventHandler2, a );
			eventHandler = Interlocked.CompareExchange<EventHandler>( ref this.changed, value, eventHandler2 );
		} while ( eventHandler != eventHandler2 );
	}

	public void RemoveChangedHandler( EventHandler a ) {
		// Same compare-and-retry loop as AddChangedHandler. Removing a handler that was never
		// added leaves the list unchanged.
		EventHandler eventHandler = this.changed;
		EventHandler eventHandler2;
		do {
			eventHandler2 = eventHandler;
			EventHandler value = ( EventHandler )Delegate.Remove( eventHandler2, a );
			eventHandler = Interlocked.CompareExchange<EventHandler>( ref this.changed, value, eventHandler2 );
		} while ( eventHandler != eventHandler2 );
	}

	/// <summary>
	/// The cell is always the sender, including for changes forwarded from the DropShadow.
	/// </summary>
	private void OnChanged( EventArgs a ) {
		if ( this.changed != null ) {
			this.changed( this, a );
		}
	}

	/// <summary>
	/// Forwards the child's event arguments but replaces the sender with this cell.
	/// </summary>
	private void OnChildChanged( object a, EventArgs b ) {
		this.OnChanged( b );
	}

	/// <summary>
	/// TypeConverter uses ToString for the collapsed PropertyGrid row, so the cell shows no summary
	/// text there.
	/// </summary>
	public override string ToString() {
		return string.Empty;
	}

	public bool WriteXml( XmlWriter a, SerializationContext b ) {
		CallerGuard.ThrowIfNull( a, StringResolver.Lookup( 966147586 ) );
		// When neither the cell's fields nor its DropShadow differ from their defaults, nothing is
		// written and false tells the caller the element was omitted.
		if ( !this.NeedsSerialization( true ) ) {
			return false;
		}
		a.WriteStartElement( StringResolver.Lookup( 966169124 ) );
		// Passing false ignores the children. When only the DropShadow is non-default, the element
		// is written with no attributes and contains just the nested element.
		if ( this.NeedsSerialization( false ) ) {
			// Each attribute is written only when it differs from the default that ReadXml
			// restores for a missing attribute, so a write followed by a read returns the same
			// state. Border styles are stored as their integer values.
			if ( this.color != Color.Black ) {
				a.WriteAttributeString( StringResolver.Lookup( 966169151 ), ImageEffects.ColorToString( this.color ) );
			}
			if ( this.rowCount != 1 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966169096 ), XmlConvert.ToString( this.rowCount ) );
			}
			if ( this.columnCount != 1 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966169090 ), XmlConvert.ToString( this.columnCount ) );
			}
			if ( this.rowSpan != 1 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966169116 ), XmlConvert.ToString( this.rowSpan ) );
			}
			if ( this.columnSpan != 1 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966169110 ), XmlConvert.ToString( this.columnSpan ) );
			}
			if ( this.rightStyle != CellBorderStyle.Unknown ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176224 ), XmlConvert.ToString( ( int )this.rightStyle ) );
			}
			if ( this.leftStyle != CellBorderStyle.Unknown ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176250 ), XmlConvert.ToString( ( int )this.leftStyle ) );
			}
			if ( this.topStyle != CellBorderStyle.Unknown ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176244 ), XmlConvert.ToString( ( int )this.topStyle ) );
			}
			if ( this.bottomStyle != CellBorderStyle.Unknown ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176206 ), XmlConvert.ToString( ( int )this.bottomStyle ) );
			}
			if ( this.diagonalStyle != CellBorderStyle.Unknown ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176216 ), XmlConvert.ToString( ( int )this.diagonalStyle ) );
			}
			if ( this.rowIndex != 0 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966151253 ), XmlConvert.ToString( this.rowIndex ) );
			}
			if ( this.columnIndex != 0 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966151214 ), XmlConvert.ToString( this.columnIndex ) );
			}
			if ( this.minColumns != 1 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176210 ), XmlConvert.ToString( this.minColumns ) );
			}
			if ( this.minRows != 1 ) {
				a.WriteAttributeString( StringResolver.Lookup( 966176172 ), XmlConvert.ToString( this.minRows ) );
			}
			if ( this.image != null || this.imageData != null || this.imageFileName != null ) {
				a.WriteStartElement( StringResolver.Lookup( 966155636 ) );
				// A file-name reference takes priority: when one is set, only the attribute is
				// written and the element carries no text, even if a bitmap is loaded.
				if ( this.imageFileName != null ) {
					a.WriteAttributeString( StringResolver.Lookup( 966155613 ), this.imageFileName );
				}
				if ( this.imageFileName == null ) {
					if ( this.imageData == null ) {
						// width*height is only the initial capacity. A 100×50 bitmap starts the
						// stream at 5000 bytes, and the stream grows if the PNG is larger. The
						// encoded string is kept in imageData, so later writes reuse it until
						// SetImage clears it.
						MemoryStream memoryStream = new MemoryStream( this.image.Width * this.image.Height );
						try {
							this.image.Save( memoryStream, ImageFormat.Png );
							this.imageData = Convert.ToBase64String( memoryStream.ToArray() );
						} finally {
							( ( IDisposable )memoryStream ).Dispose();
						}
					}
					a.WriteString( this.imageData );
				}
				a.WriteEndElement();
			}
		}
		if ( this.ShouldSerializeChildren() ) {
			this.children.WriteXml( a, b );
		}
		a.WriteEndElement();
		return true;
	}

	public bool NeedsSerialization( bool a ) {
		if ( this.color != Color.Black || this.rowCount != 1 || this.columnCount != 1 || this.rowSpan != 1 || this.columnSpan != 1 || this.rightStyle != CellBorderStyle.Unknown || this.leftStyle != CellBorderStyle.Unknown || this.topStyle != CellBorderStyle.Unknown || this.bottomStyle != CellBorderStyle.Unknown || this.diagonalStyle != CellBorderStyle.Unknown || this.rowIndex != 0 || this.columnIndex != 0 || this.minColumns != 1 || this.minRows != 1 || this.image != null || this.imageData != null || this.imageFileName != null ) {
			return true;
		}
		if ( a && this.ShouldSerializeChildren() ) {
			return true;
		}
		return false;
	}

	public bool ReadXml( XmlReader a ) {
		// If the reader is not on this cell's element, the method returns false without moving the
		// reader. Fields are assigned directly, so no Changed event is raised during a read.
		CallerGuard.ThrowIfNull( a, StringResolver.Lookup( 966147886 ) );
		if ( a.Name != StringResolver.Lookup( 966169124 ) ) {
			return false;
		}
		// A missing attribute resets its field to the default, so a read replaces the whole state
		// rather than merging it with the old one.
		string attribute = a.GetAttribute( StringResolver.Lookup( 966169151 ) );
		if ( attribute != null ) {
			this.color = ImageEffects.ParseColor( attribute );
		} else {
			this.color = Color.Black;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966169096 ) );
		if ( attribute != null ) {
			this.rowCount = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.rowCount = 1;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966169090 ) );
		if ( attribute != null ) {
			this.columnCount = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.columnCount = 1;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966169116 ) );
		if ( attribute != null ) {
			this.rowSpan = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.rowSpan = 1;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966169110 ) );
		if ( attribute != null ) {
			this.columnSpan = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.columnSpan = 1;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176224 ) );
		if ( attribute != null ) {
			this.rightStyle = ( CellBorderStyle )CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.rightStyle = CellBorderStyle.Unknown;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176250 ) );
		if ( attribute != null ) {
			this.leftStyle = ( CellBorderStyle )CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.leftStyle = CellBorderStyle.Unknown;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176244 ) );
		if ( attribute != null ) {
			this.topStyle = ( CellBorderStyle )CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.topStyle = CellBorderStyle.Unknown;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176206 ) );
		if ( attribute != null ) {
			this.bottomStyle = ( CellBorderStyle )CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.bottomStyle = CellBorderStyle.Unknown;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176216 ) );
		if ( attribute != null ) {
			this.diagonalStyle = ( CellBorderStyle )CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.diagonalStyle = CellBorderStyle.Unknown;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966151253 ) );
		if ( attribute != null ) {
			this.rowIndex = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.rowIndex = 0;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966151214 ) );
		if ( attribute != null ) {
			this.columnIndex = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.columnIndex = 0;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176210 ) );
		if ( attribute != null ) {
			this.minColumns = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.minColumns = 1;
		}
		attribute = a.GetAttribute( StringResolver.Lookup( 966176172 ) );
		if ( attribute != null ) {
			this.minRows = CompatibilityHelper.ParseDigits( attribute );
		} else {
			this.minRows = 1;
		}
		// All image sources are cleared first, so an image from earlier state cannot survive a
		// read whose element has no image child.
		this.image = null;
		this.imageFileName = null;
		this.imageData = null;
		// An empty element has no nested content, so the DropShadow is reset to its defaults and
		// the reader is moved past the element.
		if ( a.IsEmptyElement ) {
			this.children.Reset();
			a.Read();
			return true;
		}
		a.Read();
		// Each child start element is dispatched by name, and unrecognized ones are skipped. The
		// first node that is not a start element is this cell's end tag; it is consumed and the
		// loop ends.
		while ( !a.EOF ) {
			a.MoveToContent();
			if ( a.IsStartElement() ) {
				string name = a.Name;
				if ( name != null ) {
					if ( name == StringResolver.Lookup( 966155636 ) ) {
						// When the file attribute is present, the image is loaded from that file.
						// If the result is null or not a Bitmap, the read fails with false. Skip
						// then moves past the image element.
						this.imageFileName = a.GetAttribute( StringResolver.Lookup( 966155613 ) );
						if ( this.imageFileName != null ) {
							this.image = ( CompatibilityHelper.LoadImage( this.imageFileName, null ) as Bitmap );
							if ( this.image == null ) {
								return false;
							}
							a.Skip();
							continue;
						} else {
							// An element with neither a file name nor content cannot supply an
							// image, so the read fails.
							if ( a.IsEmptyElement ) {
								return false;
							}
							// The steps are: move into the element, read its text, then read past
							// the content. After decoding, the reader is already past the end tag.
							a.Read();
							this.imageData = a.ReadString();
							a.Read();
							// imageData keeps the original base64 text, so writing the cell again
							// without changing the image reproduces the same text.
							MemoryStream memoryStream = new MemoryStream( Convert.FromBase64String( this.imageData ) );
							try {
								this.image = ( Image.FromStream( memoryStream ) as Bitmap );
							} finally {
								( ( IDisposable )memoryStream ).Dispose();
							}
							a.MoveToContent();
							continue;
						}
					}
					// The nested DropShadow element goes to the child's own ReadXml, which is
					// expected to leave the reader past that element. If it returns false, the
					// whole read fails.
					if ( name == StringResolver.Lookup( 966151256 ) ) {
						if ( this.children.ReadXml( a ) ) {
							continue;
						}
						return false;
					}
				}
				a.Skip();
			} else {
				a.Read();
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// isTracked is read only by IsTracked. Serialization and change notification never consult it.
	/// </summary>
	public void SetTracked() {
		this.SetTracked( true );
	}

	internal void SetTracked( bool a ) {
		this.isTracked = a;
	}

	private EventHandler changed;

	private bool isTracked;

	private Bitmap image;

	private string imageData;

	private string imageFileName;

	private Bitmap thumbnail;

	private CellBorderStyle topStyle;

	private CellBorderStyle bottomStyle;

	private CellBorderStyle leftStyle;

	private CellBorderStyle rightStyle;

	private CellBorderStyle diagonalStyle;

	private int rowIndex;

	private int columnIndex;

	/// <summary>
	/// These initial values are the defaults that WriteXml omits and ReadXml restores.
	/// </summary>
	private Color color = Color.Black;

	private int rowCount = 1;

	private int columnCount = 1;

	private int rowSpan = 1;

	private int columnSpan = 1;

	private int minRows = 1;

	private int minColumns = 1;

	/// <summary>
	/// Initialized here so the child exists before any constructor body runs. SetChildren keeps it
	/// non-null afterwards.
	/// </summary>
	private DropShadow children = new DropShadow();
}
