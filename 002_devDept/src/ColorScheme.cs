/*
 * Stores a named set of colors on top of a change-tracking property bag, with most entries derived
 * from a single "Base" color. ApplyBaseColor fills in the derived entries. Without force, it first
 * clears entries that still equal the defaults for the old base, so that only customized colors
 * stay stored. HasEntries and WriteXml both build a reference scheme from the current base and
 * compare each entry against it, so the XML keeps only a non-default base and the colors that
 * differ. ReadXml replaces all entries with the attributes of a Scheme element.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

/// <summary>
/// Base color set for Eyeshot.
/// </summary>
[Serializable()]
internal sealed class ColorScheme : ChangeTrackingPropertyBag
{
		/// <summary>
		/// Initializes a new instance of the <see cref="ColorScheme"/> class.
		/// </summary>
    public ColorScheme() : base("Base")
		{
		}

    /// <summary>
    /// Gets or sets the color for the specified key.
    /// </summary>
    [IndexerName("Item")]
    public Color this[string key] { get { object o = GetValue( key, new string[0]); if (o == null) { return Color.Empty; } return (Color) o; } set { if (string.Compare(key, "Base", true) == 0) { ApplyBaseColor(value, false); SetValue(key, value); } else { if (value == Color.Empty) SetValue(key, null); else SetValue(key, value); } } }

    /// <summary>
    /// Gets the color for the specified key, also looking into the given additional schemes.
    /// </summary>
    [IndexerName("Item")]
    public Color this[string key, string[] additionalSchemes] { get { object o = GetValue( key, additionalSchemes); if (o == null) { return Color.Empty; } return (Color) o; } }

    #region Xml persistence

    /// <summary>
    /// When HasEntries finds nothing that differs from the defaults, no element is written and the
    /// call still succeeds. HasEntries may also assign the default base first.
    /// </summary>
    internal override bool WriteXml( XmlWriter writer, IXmlContext context)
    {
      // Skip the "Base" scheme if it's the default one.
      if (!HasEntries()) { return true; }

      // The reference scheme has every derived color computed from this scheme's base. It is used
      // to drop entries that the base alone would reproduce.
      ColorScheme defaultScheme = new ColorScheme();
      defaultScheme.ApplyBaseColor(this["Base"], true);

      writer.WriteStartElement( "Scheme");
      // The base is written only when it differs from the application default, so a default base
      // leaves no attribute.
      if (this["Base"] != AppearanceSettings.DefaultBaseColor) { writer.WriteAttributeString("Base", ColorConverter.ToText(this["Base"])); }
      foreach (DictionaryEntry item in GetEntries()) {
        Color c = (System.Drawing.Color) item.Value;
        string scheme = item.Key as string;
        // Only entries that differ from the reference become attributes. A stored Base entry
        // matches the reference, which has the same base, so it is not repeated here.
        if (defaultScheme[scheme] != c) { writer.WriteAttributeString(scheme, ColorConverter.ToText(c)); }
      }
      writer.WriteEndElement();
      return true;
    }
    
    /// <summary>
    /// Reports a difference when the base is not the default, or when any stored entry differs from
    /// what that base would derive.
    /// </summary>
    internal override bool HasEntries()
    {
      // An unset base is filled in with the default, so this query changes the scheme. Going
      // through the indexer for Base also runs ApplyBaseColor without force.
      if (this["Base"] == System.Drawing.Color.Empty) {
        this["Base"] = AppearanceSettings.DefaultBaseColor;
      }
      if (this["Base"] != AppearanceSettings.DefaultBaseColor) { return true; }
      ColorScheme defaultScheme = new ColorScheme();
      defaultScheme.ApplyBaseColor(this["Base"], true);
      foreach (DictionaryEntry item in GetEntries()) {
        Color c = (System.Drawing.Color) item.Value;
        string scheme = item.Key as string;
        if (defaultScheme[scheme] != c) { return true; }
      }
      return false;
    }
    
    /// <summary>
    /// Read-only schemes throw. Entries are cleared before the element name is checked, so a reader
    /// that is not on a Scheme element leaves the scheme empty and returns false.
    /// </summary>
    internal override bool ReadXml( System.Xml.XmlReader reader)
		{
			ArgumentGuard.NotNull(reader, "reader");

			ThrowIfReadOnly();
      GetEntries().Clear();

			if (reader.Name != "Scheme") { return false; }

			if (reader.MoveToFirstAttribute())
			{
				do
				{
          // Each attribute name becomes a key, Base included. Values go straight into the entries,
          // bypassing the indexer, so no derived colors are recomputed while reading.
          GetEntries()[reader.Name] =  ColorConverter.FromText(reader.Value);
				} while (reader.MoveToNextAttribute());
			}
			// Moves past the Scheme element so the caller continues with the next node.
			reader.Read();
			return true;
    }
    #endregion

    #region Methods
    /// <summary>
		/// Sets default colors from base color.
		/// </summary>
		/// <param name="baseValue">baseValue</param>
    /// <param name="forceOverwrite">Determines whether to force the overwrite of the existing color values.</param>
    public void ApplyBaseColor(Color baseValue, bool forceOverwrite)
    {
      // Entries that still match the defaults of the current (old) base are cleared here. The
      // checks below then find them empty and re-derive them from the new base, while customized
      // colors are kept.
      if (!forceOverwrite) {
        //remove standard color scheme entries from the serialized collection:
        //it is more efficient to keep serialized only the differences from
        //the standards
        //contruct a scheme object all set to std values
        ColorScheme defaultScheme = new ColorScheme();
        defaultScheme.ApplyBaseColor(this["Base"], true);
        BeginUpdate();
        foreach (DictionaryEntry e in defaultScheme.GetEntries()) {
          // Base is left out so the current base is not cleared before it is replaced.
          if (string.Compare(e.Key as string, "Base", true) != 0)
            //compare to standards wrt being the same col value
            if (this[e.Key as string] == defaultScheme[e.Key as string]) { this[e.Key as string] = System.Drawing.Color.Empty; }
        }
        EndUpdate();
      } //if not excluding standard entries

      // SetValue is used instead of the indexer, because the indexer's Base branch calls this
      // method again.
      SetValue("Base", baseValue);

      // Each derived color is set only when forced or still empty. For example, with force,
      // Foreground2 becomes the base color with alpha 32.
      if (forceOverwrite || this["Foreground2"] == Color.Empty) { this["Foreground2"] = ColorConverter.WithAlpha(baseValue, 32); }
      if (forceOverwrite || this["Foreground2Alpha"] == Color.Empty) { this["Foreground2Alpha"] = ColorConverter.WithAlpha(baseValue, 64); }
      if (forceOverwrite || this["Foreground4"] == Color.Empty) { this["Foreground4"] = ColorConverter.Lighten(baseValue, 32); }
      if (forceOverwrite || this["Foreground4Alpha"] == Color.Empty) { this["Foreground4Alpha"] = ColorConverter.Lighten(baseValue, 64); }
      if (forceOverwrite || this["Foreground16"] == Color.Empty) { this["Foreground16"] = ColorConverter.Lighten(baseValue, 160); }
      if (forceOverwrite || this["Dark08"] == Color.Empty) { this["Dark08"] = ControlPaint.Dark(baseValue, 0.05f); }
      if (forceOverwrite || this["Dark16"] == Color.Empty) { this["Dark16"] = ControlPaint.Dark(baseValue, 0.3f); }
      if (forceOverwrite || this["Foreground32"] == Color.Empty) { this["Foreground32"] = ColorConverter.WithAlpha(baseValue, 192); }
      if (forceOverwrite || this["BackgroundGradientTop"] == Color.Empty) { this["BackgroundGradientTop"] = System.Drawing.Color.White; }
      if (forceOverwrite || this["BackgroundGradientBottom"] == Color.Empty) { this["BackgroundGradientBottom"] = System.Drawing.Color.Black; }
      if (forceOverwrite || this["Foreground64"] == Color.Empty) { this["Foreground64"] = baseValue; }
      if (forceOverwrite || this["Foreground80"] == Color.Empty) { this["Foreground80"] = System.Drawing.Color.Black; }
      if (forceOverwrite || this["PropertyGridViewHighlight"] == Color.Empty) { this["PropertyGridViewHighlight"] = System.Drawing.Color.FromArgb(254, 254, 254); }
      if (forceOverwrite || this["PropertyGridViewHighlightGradient"] == Color.Empty) { this["PropertyGridViewHighlightGradient"] = System.Drawing.Color.FromArgb(240, 240, 240); }
      if (forceOverwrite || this["PropertyGridViewHighlightText"] == Color.Empty) { this["PropertyGridViewHighlightText"] = System.Drawing.Color.FromArgb(240, 240, 240); }
      if (forceOverwrite || this["Foreground96"] == Color.Empty) { this["Foreground96"] = baseValue;}
      if (forceOverwrite || this["Foreground128"] == Color.Empty) { this["Foreground128"] = System.Drawing.Color.Black; }
      // Copies BackgroundGradientTop, so it depends on that entry having been set a few lines
      // above.
      if (forceOverwrite || this["Middle128"] == Color.Empty) { this["Middle128"] = this["BackgroundGradientTop"];}
      // This entry is derived only if MessageFont2 already has a color, which this method never
      // assigns.
      if (this["MessageFont2"] != Color.Empty) { if (forceOverwrite || this["PropertyGridViewItemSepLines"] == Color.Empty) { this["PropertyGridViewItemSepLines"] = ColorConverter.WithAlpha(this["MessageFont2"], 32); } }
    }
    #endregion
}
