/*
 * Holds a named set of colors in a StateBag, most of them derived from one color that
 * ApplyBaseColor stores under a single key. Setting that key through the indexer reruns the
 * derivation but keeps any entry the caller has changed from its derived default. WriteXml and
 * HasItems rebuild the full derived set in a scratch ColorScheme and treat only entries that
 * differ from it as worth saving. ReadXml loads attributes straight back into the items without
 * rederiving anything.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

[Serializable]
internal sealed class ColorScheme : StateBag
{
	public ColorScheme()
		: base(StringResolver.Lookup(966145780))
	{
	}

	public Color this[string key]
	{
		get
		{
			// An empty inheritance array means only this bag's own entry is consulted; a missing
			// entry (null) reads as Color.Empty.
			object ret = base.GetValue(key, new string[0]);
			if (ret == null)
			{
				return Color.Empty;
			}
			else
			{
				return (Color)ret;
			}
		}
		set
		{
			// Case-insensitive match on the key that ApplyBaseColor stores its color under.
			// ApplyBaseColor runs first so it can compare current entries against defaults derived
			// from the old color before that color is replaced.
			if (string.Compare(key, StringResolver.Lookup(966141763), true) == 0)
			{
				ApplyBaseColor((Color)value, false);
				SetValue(key, (object)value);
			}
			else
			{
				// Color.Empty is stored as null, so a cleared color reads back as Color.Empty and
				// ApplyBaseColor treats it as unset and fills it again.
				if ((Color)value == Color.Empty)
				{
					SetValue(key, null);
				}
				else
				{
					SetValue(key, (object)value);
				}
			}
		}
	}

	public Color this[string key, string[] inheritance]
	{
		get
		{
			// Same null-to-Color.Empty mapping, but GetValue receives the caller's inheritance
			// keys for the lookup.
			object ret = base.GetValue(key, inheritance);
			if (ret == null)
			{
				return Color.Empty;
			}
			else
			{
				return (Color)ret;
			}
		}
	}

	internal override bool WriteXml(XmlWriter writer, SerializationContext order)
	{
		// HasItems also fills an empty base entry with VisualStyle.DefaultColor before deciding,
		// so nothing is written when every entry matches what that default derives.
		if (HasItems() == false)
		{
			return true;
		}
		// The scratch scheme holds every color derived from the current base, and an entry is
		// written only if it differs from it. The stored base entry itself never passes the check,
		// because tmp holds the same value.
		ColorScheme tmp = new ColorScheme();
		tmp.ApplyBaseColor((Color)this[StringResolver.Lookup(966141763)], true);
		writer.WriteStartElement(StringResolver.Lookup(966145728));
		if (this[StringResolver.Lookup(966141763)] != (Color)VisualStyle.DefaultColor)
		{
			writer.WriteAttributeString(StringResolver.Lookup(966145757), ImageEffects.ColorToString((Color)this[StringResolver.Lookup(966141763)]));
		}
		foreach (System.Collections.DictionaryEntry de in GetItems())
		{
			Color value = (Color)de.Value;
			string key = de.Key as string;
			if (tmp[key] != value)
			{
				writer.WriteAttributeString(key, ImageEffects.ColorToString(value));
			}
		}
		writer.WriteEndElement();
		return true;
	}

	internal override bool HasItems()
	{
		// Side effect: an unset base is set to the default through the indexer, which also runs
		// ApplyBaseColor and fills the derived entries.
		if ((Color)this[StringResolver.Lookup(966141763)] == Color.Empty)
		{
			this[StringResolver.Lookup(966141763)] = VisualStyle.DefaultColor;
		}
		if ((Color)this[StringResolver.Lookup(966141763)] != (Color)VisualStyle.DefaultColor)
		{
			return true;
		}
		ColorScheme tmp = new ColorScheme();
		tmp.ApplyBaseColor((Color)this[StringResolver.Lookup(966141763)], true);
		foreach (System.Collections.DictionaryEntry de in GetItems())
		{
			Color value = (Color)de.Value;
			string key = de.Key as string;
			if (tmp[key] != value)
			{
				return true;
			}
		}
		return false;
	}

	internal override bool ReadXml(XmlReader reader)
	{
		CallerGuard.ThrowIfNull(reader, StringResolver.Lookup(966147886));
		EnsureNotLocked();
		// Items are cleared before the element name is checked, so a reader on the wrong element
		// leaves the scheme empty and returns false.
		GetItems().Clear();
		if (reader.Name != StringResolver.Lookup(966145728))
		{
			return false;
		}
		if (reader.MoveToFirstAttribute())
		{
			do
			{
				// Attribute values go straight into the items, bypassing the indexer, so a loaded
				// base color does not trigger any recomputation of derived colors.
				GetItems()[reader.Name] = ImageEffects.ParseColor(reader.Value);
			}
			while (reader.MoveToNextAttribute());
		}
		// Moves the reader past this element so the caller continues with the next node.
		reader.Read();
		return true;
	}

	public void ApplyBaseColor(Color c, bool useSystemColors)
	{
		// With useSystemColors false, each entry that still equals what the previous base would
		// derive is cleared, so the checks below refill it from c, while an entry the caller
		// changed keeps its value. Example: an entry equal to AddBrightness(old, 32) is cleared
		// and becomes AddBrightness(c, 32); one set to red stays red.
		if (useSystemColors == false)
		{
			ColorScheme tmp = new ColorScheme();
			tmp.ApplyBaseColor((Color)this[StringResolver.Lookup(966141763)], true);
			BeginUpdate();
			foreach (System.Collections.DictionaryEntry de in tmp.GetItems())
			{
				if (string.Compare(de.Key as string, StringResolver.Lookup(966141763), true) != 0)
				{
					if ((Color)this[de.Key as string] == tmp[de.Key as string])
					{
						this[de.Key as string] = Color.Empty;
					}
				}
			}
			EndUpdate();
		}
		// SetValue is used instead of the indexer so that storing c does not call ApplyBaseColor
		// again.
		SetValue(StringResolver.Lookup(966141763), (object)c);
		// With useSystemColors true every derived entry below is overwritten; otherwise only
		// entries that are Color.Empty are filled.
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145704)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145704)] = ImageEffects.AddBrightness(c, 32);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145720)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145720)] = ImageEffects.AddBrightness(c, 64);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145677)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145677)] = ImageEffects.Brighten(c, 32);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145692)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145692)] = ImageEffects.Brighten(c, 64);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145647)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145647)] = ImageEffects.Brighten(c, 160);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145654)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145654)] = ControlPaint.Dark(c, 50 / 1000f);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145605)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145605)] = ControlPaint.Dark(c, 30f / 100f);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966141484)] == Color.Empty)
		{
			this[StringResolver.Lookup(966141484)] = ImageEffects.AddBrightness(c, 192);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966132267)] == Color.Empty)
		{
			this[StringResolver.Lookup(966132267)] = Color.White;
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966139170)] == Color.Empty)
		{
			this[StringResolver.Lookup(966139170)] = Color.Black;
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966139204)] == Color.Empty)
		{
			this[StringResolver.Lookup(966139204)] = c;
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145576)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145576)] = Color.Black;
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145593)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145593)] = Color.FromArgb(254, 254, 254);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966145590)] == Color.Empty)
		{
			this[StringResolver.Lookup(966145590)] = Color.FromArgb(240, 240, 240);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966141802)] == Color.Empty)
		{
			this[StringResolver.Lookup(966141802)] = Color.FromArgb(240, 240, 240);
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966141825)] == Color.Empty)
		{
			this[StringResolver.Lookup(966141825)] = c;
		}
		if (useSystemColors || (Color)this[StringResolver.Lookup(966141652)] == Color.Empty)
		{
			this[StringResolver.Lookup(966141652)] = Color.Black;
		}
		// Copies an entry that is filled earlier in this method, so it must stay after that
		// assignment.
		if (useSystemColors || (Color)this[StringResolver.Lookup(966141571)] == Color.Empty)
		{
			this[StringResolver.Lookup(966141571)] = this[StringResolver.Lookup(966132267)];
		}
		// This method never sets this entry; the one below is derived from it only when it already
		// holds a color.
		if ((Color)this[StringResolver.Lookup(966141815)] != Color.Empty)
		{
			if (useSystemColors || (Color)this[StringResolver.Lookup(966145543)] == Color.Empty)
			{
				this[StringResolver.Lookup(966145543)] = ImageEffects.AddBrightness((Color)this[StringResolver.Lookup(966141815)], 32);
			}
		}
	}
}
