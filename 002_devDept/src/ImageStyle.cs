/*
 * Holds the layout and drawing settings for an image (grid, tile size, margins, offset, spacing,
 * stretch, color) plus the bitmap itself, and raises Changed whenever a setting is assigned.
 * Changes inside the nested ImageDrawAttributes are forwarded through DrawAttributes_Changed, so a
 * subscriber only needs to watch this object. WriteXml writes only the values that differ from
 * their defaults, and either references the bitmap by file name or embeds it as base64 PNG.
 * ReadXml resets every value that is absent, then reads the image and draw-attribute child
 * elements. The base64 text in _imageData is a cache that the Image setter clears.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

/// <summary>
/// Describes how an image is laid out and drawn.
/// </summary>
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
internal sealed class ImageStyle : IXmlPersistable
{
	/// <summary>
	/// Exposed through IsReadOnly and changed only by the SetReadOnly overloads.
	/// </summary>
	private bool _isReadOnly;
	private Bitmap _image;
	/// <summary>
	/// Base64 PNG text of _image, filled either by ReadXml or on the first WriteXml that embeds the
	/// image, then reused by later writes.
	/// </summary>
	private string _imageData;
	/// <summary>
	/// Set only by ReadXml when the image was loaded from a file. While it is set, WriteXml writes
	/// this name instead of pixel data.
	/// </summary>
	private string _imageFileName;
	/// <summary>
	/// Not written by WriteXml and not considered by HasNonDefaultValues.
	/// </summary>
	private Bitmap _processedImage;
	private ImageMargin _marginTop;
	private ImageMargin _marginRight;
	private ImageMargin _marginBottom;
	private ImageMargin _marginLeft;
	private ImageMargin _marginEnd;
	private int _offset;
	private int _spacing;
	/// <summary>
	/// These initial values are the same defaults that WriteXml omits and ReadXml restores for
	/// missing attributes.
	/// </summary>
	private Color _color = Color.Black;
	private int _gridColumns = 1;
	private int _gridRows = 1;
	private int _tileWidth = 1;
	private int _tileHeight = 1;
	private int _stretchX = 1;
	private int _stretchY = 1;
	private ImageDrawAttributes _drawAttributes = new ImageDrawAttributes();

	/// <summary>
	/// Occurs when a setting changes.
	/// </summary>
	public event EventHandler Changed;

	public ImageStyle()
	{
		// Hooks the attributes object so that its changes are raised as this object's Changed
		// event.
		_drawAttributes.AddChanged(new EventHandler(DrawAttributes_Changed));
	}

	/// <summary>
	/// _image is a reference type, so the copy holds the same Bitmap object as other. The draw
	/// attributes are a new instance built from other's.
	/// </summary>
	public ImageStyle(ImageStyle other)
	{
		_stretchY = other._stretchY;
		_stretchX = other._stretchX;
		_tileHeight = other._tileHeight;
		_offset = other._offset;
		_spacing = other._spacing;
		_gridColumns = other._gridColumns;
		_gridRows = other._gridRows;
		_marginRight = other._marginRight;
		_marginEnd = other._marginEnd;
		_marginLeft = other._marginLeft;
		_marginBottom = other._marginBottom;
		_marginTop = other._marginTop;
		_tileWidth = other._tileWidth;
		_image = other._image;
		_color = other._color;
		// The handler is taken off the field-initialized instance and put on the new one, so edits
		// to this copy's attributes raise this copy's Changed rather than other's.
		_drawAttributes.RemoveChanged(new EventHandler(DrawAttributes_Changed));
		_drawAttributes = new ImageDrawAttributes(other.DrawAttributes);
		_drawAttributes.AddChanged(new EventHandler(DrawAttributes_Changed));
	}

	private void OnChanged(EventArgs e)
	{
		if (Changed != null)
		{
			Changed(this, e);
		}
	}

	private void DrawAttributes_Changed(object sender, EventArgs e)
	{
		OnChanged(e);
	}

	public bool IsReadOnly
	{
		get { return _isReadOnly; }
	}

	public Bitmap Image
	{
		get { return _image; }
		set
		{
			// Clearing the cached data and file name makes the next WriteXml encode the new bitmap
			// inline.
			_image = value;
			_imageData = null;
			_imageFileName = null;
			OnChanged(EventArgs.Empty);
		}
	}

	public Bitmap ProcessedImage
	{
		get { return _processedImage; }
		set
		{
			_processedImage = value;
			OnChanged(EventArgs.Empty);
		}
	}

	public Color Color
	{
		get { return _color; }
		set
		{
			// Color raises Changed only when the value actually differs. The other setters raise
			// it on every assignment, even when the value is the same.
			if (_color != value)
			{
				_color = value;
				OnChanged(EventArgs.Empty);
			}
		}
	}

	[DefaultValue(1)]
	public int GridColumns
	{
		get { return _gridColumns; }
		set
		{
			// Zero or negative values throw before the field is touched, so Changed is not raised.
			// The same rule applies to GridRows, TileWidth and TileHeight.
			if (value < 1)
			{
				throw new ArgumentOutOfRangeException(StringTable.Get(-908970900));
			}
			_gridColumns = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(1)]
	public int GridRows
	{
		get { return _gridRows; }
		set
		{
			if (value < 1)
			{
				throw new ArgumentOutOfRangeException(StringTable.Get(-908970905));
			}
			_gridRows = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(1)]
	public int TileWidth
	{
		get { return _tileWidth; }
		set
		{
			if (value < 1)
			{
				throw new ArgumentOutOfRangeException(StringTable.Get(-908970918));
			}
			_tileWidth = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(1)]
	public int TileHeight
	{
		get { return _tileHeight; }
		set
		{
			if (value < 1)
			{
				throw new ArgumentOutOfRangeException(StringTable.Get(-908970931));
			}
			_tileHeight = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(ImageMargin.None)]
	public ImageMargin MarginTop
	{
		get { return _marginTop; }
		set
		{
			_marginTop = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(ImageMargin.None)]
	public ImageMargin MarginRight
	{
		get { return _marginRight; }
		set
		{
			_marginRight = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(ImageMargin.None)]
	public ImageMargin MarginBottom
	{
		get { return _marginBottom; }
		set
		{
			_marginBottom = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(ImageMargin.None)]
	public ImageMargin MarginLeft
	{
		get { return _marginLeft; }
		set
		{
			_marginLeft = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(ImageMargin.None)]
	public ImageMargin MarginEnd
	{
		get { return _marginEnd; }
		set
		{
			_marginEnd = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(0)]
	public int Offset
	{
		get { return _offset; }
		set
		{
			_offset = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(0)]
	public int Spacing
	{
		get { return _spacing; }
		set
		{
			_spacing = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(1)]
	public int StretchX
	{
		get { return _stretchX; }
		set
		{
			_stretchX = value;
			OnChanged(EventArgs.Empty);
		}
	}

	[DefaultValue(1)]
	public int StretchY
	{
		get { return _stretchY; }
		set
		{
			_stretchY = value;
			OnChanged(EventArgs.Empty);
		}
	}

	public ImageDrawAttributes DrawAttributes
	{
		get { return _drawAttributes; }
		set
		{
			// The old instance is unhooked so it no longer drives this object's Changed. A null
			// value is replaced with a fresh instance, which keeps _drawAttributes non-null for
			// DrawAttributesHaveValues and WriteXml. This setter itself does not raise Changed.
			if (_drawAttributes != null)
			{
				_drawAttributes.RemoveChanged(new EventHandler(DrawAttributes_Changed));
			}
			if (value == null)
			{
				value = new ImageDrawAttributes();
			}
			_drawAttributes = value;
			_drawAttributes.AddChanged(new EventHandler(DrawAttributes_Changed));
		}
	}

	private bool DrawAttributesHaveValues()
	{
		return _drawAttributes.HasNonDefaultValues();
	}

	public override string ToString()
	{
		// Returns an empty string whatever the settings are.
		return string.Empty;
	}

	/// <summary>
	/// Returns false and writes nothing when every value, draw attributes included, is at its
	/// default. Otherwise it writes the element, adding its own attributes only when
	/// HasNonDefaultValues(false) is true. For example, if only the draw attributes differ, the
	/// output is the element holding just the draw-attributes child.
	/// </summary>
	public bool WriteXml(XmlWriter writer, IXmlContext context)
	{
		ArgumentGuard.NotNull(writer, StringTable.Get(-908945194));
		if (!HasNonDefaultValues(true))
		{
			return false;
		}
		writer.WriteStartElement(StringTable.Get(-908970944));
		if (HasNonDefaultValues(false))
		{
			if (_color != Color.Black)
			{
				writer.WriteAttributeString(StringTable.Get(-908970821), ColorConverter.Format(_color));
			}
			if (_gridColumns != 1)
			{
				writer.WriteAttributeString(StringTable.Get(-908970836), XmlConvert.ToString(_gridColumns));
			}
			if (_gridRows != 1)
			{
				writer.WriteAttributeString(StringTable.Get(-908970842), XmlConvert.ToString(_gridRows));
			}
			if (_tileWidth != 1)
			{
				writer.WriteAttributeString(StringTable.Get(-908970856), XmlConvert.ToString(_tileWidth));
			}
			if (_tileHeight != 1)
			{
				writer.WriteAttributeString(StringTable.Get(-908970862), XmlConvert.ToString(_tileHeight));
			}
			if (_marginLeft != ImageMargin.None)
			{
				writer.WriteAttributeString(StringTable.Get(-908970876), XmlConvert.ToString((int)_marginLeft));
			}
			if (_marginBottom != ImageMargin.None)
			{
				writer.WriteAttributeString(StringTable.Get(-908970754), XmlConvert.ToString((int)_marginBottom));
			}
			if (_marginTop != ImageMargin.None)
			{
				writer.WriteAttributeString(StringTable.Get(-908970768), XmlConvert.ToString((int)_marginTop));
			}
			if (_marginRight != ImageMargin.None)
			{
				writer.WriteAttributeString(StringTable.Get(-908970774), XmlConvert.ToString((int)_marginRight));
			}
			if (_marginEnd != ImageMargin.None)
			{
				writer.WriteAttributeString(StringTable.Get(-908970788), XmlConvert.ToString((int)_marginEnd));
			}
			if (_offset != 0)
			{
				writer.WriteAttributeString(StringTable.Get(-908924287), XmlConvert.ToString(_offset));
			}
			if (_spacing != 0)
			{
				writer.WriteAttributeString(StringTable.Get(-908924166), XmlConvert.ToString(_spacing));
			}
			if (_stretchY != 1)
			{
				writer.WriteAttributeString(StringTable.Get(-908970794), XmlConvert.ToString(_stretchY));
			}
			if (_stretchX != 1)
			{
				writer.WriteAttributeString(StringTable.Get(-908970808), XmlConvert.ToString(_stretchX));
			}
			// The file-name form takes precedence. When a name is set, only the name attribute is
			// written and no pixel data follows.
			if (_imageData != null || _imageFileName != null || _image != null)
			{
				writer.WriteStartElement(StringTable.Get(-908919904));
				if (_imageFileName != null)
				{
					writer.WriteAttributeString(StringTable.Get(-908919927), _imageFileName);
				}
				if (_imageFileName == null)
				{
					if (_imageData == null)
					{
						// This point is reached only when both the name and the cache are null, so
						// the condition above guarantees _image is non-null. The width × height
						// capacity is only an initial size for the stream.
						using (MemoryStream stream = new MemoryStream(_image.Width * _image.Height))
						{
							_image.Save(stream, ImageFormat.Png);
							// Cached so later writes skip re-encoding until the Image setter
							// clears the cache.
							_imageData = Convert.ToBase64String(stream.ToArray());
						}
					}
					writer.WriteString(_imageData);
				}
				writer.WriteEndElement();
			}
		}
		if (DrawAttributesHaveValues())
		{
			_drawAttributes.WriteXml(writer, context);
		}
		writer.WriteEndElement();
		return true;
	}

	public bool HasNonDefaultValues(bool includeDrawAttributes)
	{
		// This list matches the checks in WriteXml and the defaults in ReadXml. A new setting has
		// to be added to all three.
		if (_color != Color.Black || _gridColumns != 1 || _gridRows != 1 || _tileWidth != 1 || _tileHeight != 1 || _marginLeft != ImageMargin.None || _marginBottom != ImageMargin.None || _marginTop != ImageMargin.None || _marginRight != ImageMargin.None || _marginEnd != ImageMargin.None || _offset != 0 || _spacing != 0 || _stretchY != 1 || _stretchX != 1 || _imageData != null || _imageFileName != null || _image != null)
		{
			return true;
		}
		if (includeDrawAttributes && DrawAttributesHaveValues())
		{
			return true;
		}
		return false;
	}

	public bool ReadXml(XmlReader reader)
	{
		ArgumentGuard.NotNull(reader, StringTable.Get(-908944902));
		// Returns false without moving the reader when it is not on this element.
		if (reader.Name != StringTable.Get(-908970944))
		{
			return false;
		}
		string value = reader.GetAttribute(StringTable.Get(-908970821));
		// Each missing attribute resets its field to the default, so reading into an existing
		// instance does not keep stale values. Fields are assigned directly, so no Changed event
		// fires and the setters' range checks do not run.
		_color = value != null ? ColorConverter.Parse(value) : Color.Black;
		value = reader.GetAttribute(StringTable.Get(-908970836));
		_gridColumns = value != null ? SecurityConfig.ParseInt(value) : 1;
		value = reader.GetAttribute(StringTable.Get(-908970842));
		_gridRows = value != null ? SecurityConfig.ParseInt(value) : 1;
		value = reader.GetAttribute(StringTable.Get(-908970856));
		_tileWidth = value != null ? SecurityConfig.ParseInt(value) : 1;
		value = reader.GetAttribute(StringTable.Get(-908970862));
		_tileHeight = value != null ? SecurityConfig.ParseInt(value) : 1;
		value = reader.GetAttribute(StringTable.Get(-908970876));
		_marginLeft = value != null ? (ImageMargin)SecurityConfig.ParseInt(value) : ImageMargin.None;
		value = reader.GetAttribute(StringTable.Get(-908970754));
		_marginBottom = value != null ? (ImageMargin)SecurityConfig.ParseInt(value) : ImageMargin.None;
		value = reader.GetAttribute(StringTable.Get(-908970768));
		_marginTop = value != null ? (ImageMargin)SecurityConfig.ParseInt(value) : ImageMargin.None;
		value = reader.GetAttribute(StringTable.Get(-908970774));
		_marginRight = value != null ? (ImageMargin)SecurityConfig.ParseInt(value) : ImageMargin.None;
		value = reader.GetAttribute(StringTable.Get(-908970788));
		_marginEnd = value != null ? (ImageMargin)SecurityConfig.ParseInt(value) : ImageMargin.None;
		value = reader.GetAttribute(StringTable.Get(-908924287));
		_offset = value != null ? SecurityConfig.ParseInt(value) : 0;
		value = reader.GetAttribute(StringTable.Get(-908924166));
		_spacing = value != null ? SecurityConfig.ParseInt(value) : 0;
		value = reader.GetAttribute(StringTable.Get(-908970794));
		_stretchY = value != null ? SecurityConfig.ParseInt(value) : 1;
		value = reader.GetAttribute(StringTable.Get(-908970808));
		_stretchX = value != null ? SecurityConfig.ParseInt(value) : 1;

		// Cleared first so that an element with no image child leaves no image behind.
		_image = null;
		_imageFileName = null;
		_imageData = null;
		// A self-closing element has no children, so the draw attributes are reset here and the
		// reader steps past the element.
		if (reader.IsEmptyElement)
		{
			_drawAttributes.ResetDefaults();
			reader.Read();
			return true;
		}
		reader.Read();
		while (!reader.EOF)
		{
			// The first non-start node is taken to be this element's end tag. It is consumed and
			// the loop stops; unknown child elements are skipped.
			reader.MoveToContent();
			if (!reader.IsStartElement())
			{
				reader.Read();
				break;
			}
			string name = reader.Name;
			if (name == StringTable.Get(-908919904))
			{
				_imageFileName = reader.GetAttribute(StringTable.Get(-908919927));
				if (_imageFileName != null)
				{
					// Returns false when the loaded result is null or not a Bitmap.
					_image = SupportUtilities.LoadImage(_imageFileName, null) as Bitmap;
					if (_image == null)
					{
						return false;
					}
					reader.Skip();
					continue;
				}
				// An image element with neither a file name nor content cannot be read, so the
				// method returns false.
				if (reader.IsEmptyElement)
				{
					return false;
				}
				// Read moves onto the text, ReadString collects it, and the next Read steps past
				// the image end tag.
				reader.Read();
				_imageData = reader.ReadString();
				reader.Read();
				// A malformed base64 payload makes Convert.FromBase64String throw a
				// FormatException rather than return false.
				// The stream stays open for the bitmap's lifetime, as GDI+ may read from it later.
				MemoryStream stream = new MemoryStream(Convert.FromBase64String(_imageData));
				// Any non-Bitmap image comes back as null here.
				_image = System.Drawing.Image.FromStream(stream) as Bitmap;
			}
			else if (name == StringTable.Get(-908924276))
			{
				// Reading this child is delegated to ImageDrawAttributes, and a false result
				// aborts the whole read.
				if (!_drawAttributes.ReadXml(reader))
				{
					return false;
				}
			}
			else
			{
				reader.Skip();
			}
		}
		return true;
	}

	public void SetReadOnly()
	{
		SetReadOnly(true);
	}

	/// <summary>
	/// Internal callers can clear the flag, while the public overload can only set it.
	/// </summary>
	internal void SetReadOnly(bool value)
	{
		_isReadOnly = value;
	}
}
