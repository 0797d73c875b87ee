using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

/// <summary>
/// The defaults are offset 1,1, black, opacity 64, blur 3 and visible. The same numbers appear in
/// the DefaultValue attributes, WriteXml, ReadXml, HasNonDefaultValues and ResetDefaults, and they
/// must stay in step.
/// </summary>
[Serializable]
[TypeConverter(typeof(ExpandableObjectConverter))]
internal sealed class ImageDrawAttributes : IXmlPersistable
{
	#region Constructors

	public ImageDrawAttributes()
	{
		ResetDefaults();
	}

	/// <summary>
	/// Values are copied through the setters, so the Opacity range check runs. A null copy throws.
	/// </summary>
	public ImageDrawAttributes(ImageDrawAttributes copy)
	{
		this.OffsetX = copy.OffsetX;
		this.Color = copy.Color;
		this.OffsetY = copy.OffsetY;
		this.Opacity = copy.Opacity;
		this.Blur = copy.Blur;
		this.Visible = copy.Visible;
	}

	#endregion

	#region Events

	/// <summary>
	/// Occurs when the value of this object changes.
	/// </summary>
	private event EventHandler Changed;

	/// <summary>
	/// Adds a handler to the <see cref="Changed">Changed</see> event.
	/// </summary>
	/// <param name="handler">The handler to add.</param>
	public void AddChanged(EventHandler handler)
	{
		Changed += handler;
	}

	/// <summary>
	/// Removes a handler from the <see cref="Changed">Changed</see> event.
	/// </summary>
	/// <param name="handler">The handler to remove.</param>
	public void RemoveChanged(EventHandler handler)
	{
		Changed -= handler;
	}

	/// <summary>
	/// Fires the <see cref="Changed">Changed</see> event.
	/// </summary>
	/// <param name="e">Always empty.</param>
	private void OnChanged(EventArgs e)
	{
		if (Changed != null)
			Changed(this, e);
	}

	#endregion

	#region Get/Set Visible

	bool visible;

	/// <summary>
	///  Indicates if the drop shadow is visible.
	/// </summary>
	[Description("Indicates if the drop shadow is visible."), DefaultValue(true), NotifyParentProperty(true)]
	public bool Visible
	{
		get { return visible; }
		set
		{
			// Changed is raised on every set, even when the value is the same.
			visible = value;
			OnChanged(EventArgs.Empty);
		}
	}

	#endregion

	#region Get/Set Offset Y

	int offsetY;

	/// <summary>
	/// Offset in the Y direction to move the shadow from the original object.
	/// </summary>
	[Category("Appearance"), DefaultValue(1), Description("Offset in the Y direction to move the shadow from the original object."), NotifyParentProperty(true)]
	public int OffsetY
	{
		get { return offsetY; }
		set
		{
			offsetY = value;
			OnChanged(EventArgs.Empty);
		}
	}

	#endregion

	#region Get/Set Offset X

	int offsetX;

	/// <summary>
	/// Offset in the X direction to move the shadow from the original object.
	/// </summary>
	[Category("Appearance"), DefaultValue(1), Description("Offset in the X direction to move the shadow from the original object."), NotifyParentProperty(true)]
	public int OffsetX
	{
		get { return offsetX; }
		set
		{
			offsetX = value;
			OnChanged(EventArgs.Empty);
		}
	}

	#endregion

	#region Get/Set Color

	Color color;

	/// <summary>
	/// Color of the shadow.
	/// </summary>
	[Category("Appearance"), DefaultValue(typeof(Color), "Black"), Description("Color of the shadow."), NotifyParentProperty(true)]
	public Color Color
	{
		get { return color; }
		set
		{
			color = value;
			OnChanged(EventArgs.Empty);
		}
	}

	#endregion

	#region Get/Set Opacity

	int opacity;

	/// <summary>
	/// The opacity of the shadow from 0 - 255.
	/// </summary>
	[Category("Appearance"), DefaultValue(64), Description("The opacity of the shadow from 0 - 255."), NotifyParentProperty(true)]
	public int Opacity
	{
		get { return opacity; }
		set
		{
			// The accepted range is 0 to 255 inclusive. The default of 64 is about 25% of 255.
			if (value < 0 || value > 255)
				throw new ArgumentOutOfRangeException(StringTable.plg(-908924263));
			opacity = value;
			OnChanged(EventArgs.Empty);
		}
	}

	#endregion

	#region Get/Set Blur

	int blurSize;

	/// <summary>
	/// The size of the blur applied to the shadow.
	/// </summary>
	[Category("Appearance"), DefaultValue(3), Description("The size of the blur applied to the shadow."), NotifyParentProperty(true)]
	public int Blur
	{
		get { return blurSize; }
		set
		{
			blurSize = value;
			OnChanged(EventArgs.Empty);
		}
	}

	#endregion

	public override string ToString()
	{
		// Always empty, whatever the values are.
		return string.Empty;
	}

	#region Write/Read

	/// <summary>
	/// Writes this instance to an <see cref="XmlWriter">XmlWriter</see>.
	/// </summary>
	/// <param name="w">XmlWriter to write into.</param>
	/// <param name="mode">The binary data mode to use.</param>
	/// <returns>Always true.</returns>
	/// <remarks>
	/// Nothing is written when all values are the defaults.
	/// </remarks>
	public bool WriteXml(XmlWriter w, IXmlContext mode)
	{
		ArgumentGuard.NotNull(w, StringTable.plg(-908945194));
		// When everything is at its default, no element is written at all and the method still
		// returns true.
		if (!HasNonDefaultValues())
			return true;
		w.WriteStartElement(StringTable.plg(-908924276));

		// Only values that differ from the defaults are written. ReadXml restores the default for
		// each missing attribute, so a round trip keeps all values. For example, offsetX 4 with
		// the rest at defaults writes a single attribute.
		if (offsetX != 1)
			w.WriteAttributeString(StringTable.plg(-908924287), XmlConvert.ToString(offsetX));

		if (offsetY != 1)
			w.WriteAttributeString(StringTable.plg(-908924166), XmlConvert.ToString(offsetY));

		if (color != Color.Black)
			w.WriteAttributeString(StringTable.plg(-908924173), ColorConverter.wha(color));

		if(opacity != 64)
			w.WriteAttributeString(StringTable.plg(-908924181), XmlConvert.ToString(opacity));

		if (blurSize != 3)
			w.WriteAttributeString(StringTable.plg(-908924189), XmlConvert.ToString(blurSize));

		// Visibility is written only when it is false.
		if (!visible)
			w.WriteAttributeString(StringTable.plg(-908924197), XmlConvert.ToString(visible));

		w.WriteEndElement();

		return true;
	}

	/// <summary>
	/// Reads from an <see cref="XmlReader">XmlReader</see> into this instance.
	/// </summary>
	/// <param name="r">XmlReader to read from.</param>
	/// <returns>True if successful, otherwise false if current element in reader has unknown name.</returns>
	public bool ReadXml(XmlReader r)
	{
		ArgumentGuard.NotNull(r, StringTable.plg(-908944902));

		// Process only if we are on the right element.
		if (r.Name != StringTable.plg(-908924276)) return false;

		// Fields are assigned directly, so no setter runs and no Changed event is raised.
		string s = r.GetAttribute(StringTable.plg(-908924287));
		if (s != null)
			offsetX = SecurityConfig.ParseInt(s);
		else
			offsetX = 1;

		s = r.GetAttribute(StringTable.plg(-908924166));
		if (s != null)
			offsetY = SecurityConfig.ParseInt(s);
		else
			offsetY = 1;

		s = r.GetAttribute(StringTable.plg(-908924173));
		if (s != null)
			color = ColorConverter.whb(s);
		else
			color = Color.Black;

		s = r.GetAttribute(StringTable.plg(-908924181));
		if (s != null)
			opacity = SecurityConfig.ParseInt(s);
		else
			opacity = 64;

		s = r.GetAttribute(StringTable.plg(-908924189));
		if (s != null)
			blurSize = SecurityConfig.ParseInt(s);
		else
			blurSize = 3;

		// Only that exact value hides the shadow. A missing attribute leaves it visible.
		visible = r.GetAttribute(StringTable.plg(-908924197)) != StringTable.plg(-908948479);

		return true;
	}

	/// <summary>
	/// Determines whether any value differs from the defaults.
	/// </summary>
	/// <returns>True if any value differs from the defaults, otherwise false.</returns>
	/// <remarks>
	/// This method is typically used as an indication
	/// as to whether this instance should be serialized.
	/// </remarks>
	public bool HasNonDefaultValues()
	{
		if ((offsetY != 1)
			|| (offsetX != 1)
			|| (color != Color.Black)
			|| (opacity != 64)
			|| (blurSize != 3)
			|| (!visible))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Sets all properties to their default values.
	/// </summary>
	public void ResetDefaults()
	{
		// Fields are set directly, so no Changed event is raised.
		opacity = 64;
		offsetX = 1;
		offsetY = 1;
		color = Color.Black;
		blurSize = 3;
		visible = true;
	}

	#endregion
}
