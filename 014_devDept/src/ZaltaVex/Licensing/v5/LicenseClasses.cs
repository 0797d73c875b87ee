/*
 * Provides a string list with optional case-insensitive lookup and flat XML round-tripping, and a
 * form theme that groups color, image and property bags with an optional button skin and an icon
 * location. The theme relays each bag's change event as its own Changed event, tagging it with the
 * bag name and pushing the sender onto the event's bubbling stack. BeginEdit and EndEdit keep a
 * counter that holds back every event until it drops back to zero, and reaching zero then raises a
 * single refresh event. After MakeReadOnly, the icon location setter silently ignores edits, while
 * SetButtonSkin and ReadXml throw. ReadXml clears the current content, rebuilds it from a Theme
 * element and, when it succeeds, makes sure a back color is set.
 */
namespace ZaltaVex.Licensing.v5 {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Xml;

	[Serializable]
	class StringCollection: WithEventsCollection
	{
		/// <summary>
		/// False by default, so IndexOf and Contains ignore case until SetCaseSensitive(true) is
		/// called.
		/// </summary>
		bool _caseSensitive;

		public string this[int index] {
			get { return List[index] as string; }
			set { List[index] = value; }
		}
		public StringCollection()
		{
		}

		public bool GetCaseSensitive()
		{ return _caseSensitive; }
		public void SetCaseSensitive(bool value)
		{ _caseSensitive = value; }

		public int Add(string value)
		{ return List.Add(value); }
		/// <summary>
		/// A null array is ignored, and every item goes through Add(string), so duplicates are
		/// kept.
		/// </summary>
		public void Add(String[] value)
		{
			if (value == null)
				return;
			foreach (string item in value)
				Add(item);
		}
		public void Add(StringCollection value)
		{
			if (value == null)
				return;
			foreach (string item in value)
				Add(item);
		}
		public void Insert(int index, string value)
		{ List.Insert(index, value); }
		public void Remove(string value)
		{ List.Remove(value); }
		public void CopyTo(string[] array, int index)
		{ List.CopyTo(array, index); }
		public int IndexOf(string item)
		{
			// An exact match is tried first. The case-insensitive scan runs only when that fails
			// and case sensitivity is off: with ["Alpha"], IndexOf("alpha") returns 0, but returns
			// -1 when case-sensitive.
			int index = List.IndexOf(item);
			if (_caseSensitive || index >= 0)
				return index;

			// Find a case unsensitive match
			for(index = 0; index < Count; index++)
				if (String.Compare(List[index] as string, item, true) == 0)
					return index;

			return -1;
		}
		public bool Contains(string value)
		{
			return IndexOf(value) >= 0;
		}

		#region XML
		public void WriteXml(XmlWriter writer, string elementName, string itemElementName, string valueAttributeName)
		{
			WriteXml(writer, elementName, itemElementName, valueAttributeName, 0, Count);
		}
		/// <summary>
		/// Writes the items from start to end - 1. Nothing is written when end is 0 or the list is
		/// empty, and that check comes before the null-writer check. For ["a","b"] with "Items",
		/// null and null, the output is &lt;Items&gt;&lt;string value="a"/&gt;&lt;string
		/// value="b"/&gt;&lt;/Items&gt;. A null elementName writes the items without a wrapper.
		/// </summary>
		public virtual void WriteXml(XmlWriter writer, string elementName, string itemElementName, string valueAttributeName, int start, int end)
		{
			if (end == 0 || Count == 0)
				return;
			if (writer == null)
				throw new ArgumentNullException("writer");
			if (itemElementName == null)
				itemElementName = "string";
			if (valueAttributeName == null)
				valueAttributeName = "value";
			if (elementName != null)
				writer.WriteStartElement(elementName);
			for(int i = start; i < end; i++) {
				writer.WriteStartElement(itemElementName);
				writer.WriteAttributeString(valueAttributeName, this[i]);
				writer.WriteEndElement();
			}
			if (elementName != null)
				writer.WriteEndElement();
		}

		/// <summary>
		/// Returns false without moving the reader when it is not on elementName. Items whose value
		/// attribute is missing are skipped. Other start elements are stepped into with Read rather
		/// than skipped, and the first non-start node, usually the wrapper's end tag, is read and
		/// ends the loop.
		/// </summary>
		public virtual bool ReadXml(XmlReader reader, string elementName, string itemElementName, string valueAttributeName, bool clear)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (itemElementName == null)
				itemElementName = "string";
			if (valueAttributeName == null)
				valueAttributeName = "value";
			if (elementName != null) {
				if (reader.Name != elementName)
					return false;
				reader.Read();
			}
			if (clear)
				Clear();
			while(!reader.EOF) {
				reader.MoveToContent();
				if (reader.IsStartElement()) {
					if (reader.Name == itemElementName) {
						string value = reader.GetAttribute(valueAttributeName);
						if (value != null)
							Add(value);
						reader.Read();
						// Without a wrapper element, the loop breaks after the first item, so each
						// call reads at most one item.
						if (elementName != null)
							continue;
					} else {
						reader.Read();
						continue;
					}
				} else
					reader.Read();
				break;
			}
			if (elementName != null && reader.Name == elementName)
				reader.Read();
			return true;
		}
		#endregion
	}
	[Serializable]
	sealed class SuperFormTheme: Changeable, IChange
	{
		readonly ImageBag _images = new ImageBag();
		readonly ColorBag _colors = new ColorBag();
		readonly PropertyBag _properties = new PropertyBag();
		public event EventHandler<ChangedEventArgs> Changed;

		/// <summary>
		/// A lazily built icon cache, filled by GetFormIcon and cleared when the location changes.
		/// </summary>
		object _formIcon;
		string _formIconLocation;
		Skin _buttonSkin;

		/// <summary>
		/// Used by ReadXml when the XML carries no BackColor.
		/// </summary>
		public static readonly Color DefaultBackColor = Color.FromArgb(55, 106, 162);

		public SuperFormTheme()
		{
			_images.Changed += new EventHandler<ChangedEventArgs>(OnImagesChanged);
			_colors.Changed += new EventHandler<ChangedEventArgs>(OnColorsChanged);
			_properties.Changed += new EventHandler<ChangedEventArgs>(OnPropertiesChanged);
		}

		public SuperFormTheme(Color backColor)
			: this()
		{
			SetBackColor(backColor, true);
		}

		/// <summary>
		/// Entries are copied straight into the bags' internal lists. The cloned skin gets no
		/// OnSkinChanged handler, so its changes do not raise Changed. The read-only flag and the
		/// icon cache are not copied, so the copy is editable and reloads its icon. Passing
		/// Color.Empty keeps the source's colors unchanged.
		/// </summary>
		public SuperFormTheme(SuperFormTheme source, Color backColor)
			: this()
		{
			foreach (DictionaryEntry entry in source._colors.GetInternalList())
				_colors.GetInternalList().Add(entry.Key, entry.Value);
			foreach (DictionaryEntry entry in source._images.GetInternalList())
				_images.GetInternalList().Add(entry.Key, entry.Value);
			foreach (DictionaryEntry entry in source._properties.GetInternalList())
				_properties.GetInternalList().Add(entry.Key, entry.Value);
			if (source._buttonSkin != null)
				_buttonSkin = new Skin(source._buttonSkin);
			if (backColor != Color.Empty)
				SetBackColor(backColor, false);
			_formIconLocation = source._formIconLocation;
		}

		void OnChanged(ChangedEventArgs e)
		{
			// While _updateCount is above zero, events are dropped rather than queued, and EndEdit
			// later raises a single Refresh in their place.
			if (Changed != null && _updateCount == 0)
				Changed(this, e);
		}
		void OnPropertiesChanged(object sender, ChangedEventArgs e)
		{
			// Pushing the bag records the path the change took before it reached the theme.
			e.Bubbling.Push(sender);
			e.Property = "Properties";
			OnChanged(e);
		}
		void OnColorsChanged(object sender, ChangedEventArgs e)
		{
			e.Bubbling.Push(sender);
			e.Property = "Colors";
			OnChanged(e);
		}
		void OnImagesChanged(object sender, ChangedEventArgs e)
		{
			e.Bubbling.Push(sender);
			e.Property = "Images";
			OnChanged(e);
		}

		public ImageBag GetImages()
		{
			return _images;
		}
		public System.Drawing.Icon GetFormIcon()
		{
			// The ?? caches the first result; if that result is not an Icon, the as cast returns
			// null.
			return (_formIcon ?? (_formIcon = GetIconCore())) as System.Drawing.Icon;
		}

		public string GetFormIconLocation()
		{
			return _formIconLocation;
		}
		public void SetFormIconLocation(string value)
		{
			// Unlike SetButtonSkin, this setter does nothing in read-only mode instead of
			// throwing.
			if (_formIconLocation == value || _isReadOnly)
				return;

			_formIconLocation = value;
			_formIcon = null; // Clear the cache

			OnChanged(new ChangedEventArgs("FormIcon", this));
		}

		object GetIconCore()
		{
			if (_formIconLocation != null) {
				// GetSafeStream takes the path by ref, so a copy is passed and the stored location
				// stays as it was.
				string temp = _formIconLocation;
				using (var stream = Misc.GetSafeStream(ref temp, null)) {
					if (stream != null)
						return new System.Drawing.Icon(stream);
				}
			}
			// Reached when no location is set or no stream is returned.
			return DefaultImages.GetFormIcon();
		}

		public ColorBag GetColors()
		{
			return _colors;
		}
		public Skin GetButtonSkin()
		{
			return _buttonSkin;
		}
		public void SetButtonSkin(Skin value)
		{
			if (_isReadOnly)
				throw new InvalidOperationException(String.Format(Strings.NoReadOnlyPropertyChanges, "Theme"));
			// Unhooking the old skin stops it from raising theme events after it is replaced.
			// Assigning a skin does not raise Changed by itself.
			if (_buttonSkin != null)
				_buttonSkin.Changed -= new EventHandler(OnSkinChanged);

			_buttonSkin = value;

			if (value != null)
				_buttonSkin.Changed += new EventHandler(OnSkinChanged);
		}
		void OnSkinChanged(object sender, EventArgs e)
		{
			OnChanged(new ChangedEventArgs("ButtonSkin", this));
		}

		public PropertyBag GetProperties()
		{
			return _properties;
		}

		int _updateCount;
		public void BeginEdit()
		{
			Interlocked.Increment(ref _updateCount);
		}

		public void EndEdit()
		{
			// Going below zero means EndEdit ran without a matching BeginEdit. For example, Begin,
			// Begin, End leaves 1 and raises nothing; the next End reaches 0 and raises the
			// "Theme" Refresh.
			int count = Interlocked.Decrement(ref _updateCount);
			if (count < 0)
				throw new InvalidOperationException(Strings.ELScreenUpdateCount);
			if (count == 0)
				OnChanged(new ChangedEventArgs("Theme", this, String.Empty, CollectionChangeAction.Refresh));
		}

		public void SetBackColor(Color color, bool addDerivedColors)
		{
			_colors.SetBackColor(color, addDerivedColors);
		}

		bool _isReadOnly;
		public void MakeReadOnly()
		{
			_images.MakeReadOnly();
			_colors.MakeReadOnly();
			_properties.MakeReadOnly();
			if (_buttonSkin != null)
				_buttonSkin.MakeReadOnly();
			_isReadOnly = true;
		}

		#region XML

		public bool WriteXml(XmlWriter writer, ErrorCollection errors)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			// When there is nothing to write, it returns true without emitting a Theme element.
			if (!IsXmlSerializable())
				return true;

			writer.WriteStartElement("Theme");
			if (_formIconLocation != null)
				writer.WriteAttributeString("FormIcon", _formIconLocation);
			_colors.WriteXml(writer, errors);
			_images.WriteXml(writer, errors);
			_properties.WriteXml(writer, errors);
			if (_buttonSkin != null)
				_buttonSkin.WriteXml(writer, errors);
			writer.WriteEndElement();
			return true;
		}

		public bool IsXmlSerializable()
		{
			// Serializable when any bag is, the skin is (checked with true), or an icon location
			// is set.
			return _colors.IsXmlSerializable() || _images.IsXmlSerializable() || _properties.IsXmlSerializable() ||
				(_buttonSkin != null && _buttonSkin.IsXmlSerializable(true) || _formIconLocation != null);
		}

		public bool ReadXml(XmlReader reader)
		{
			if (_isReadOnly)
				throw new InvalidOperationException(String.Format(Strings.NoReadOnlyPropertyChanges, "Theme"));

			// Reset the bags in case there is no appearance in the Xml document.
			if (_buttonSkin != null)
				_buttonSkin.Changed -= new EventHandler(OnSkinChanged);
			// Everything is reset first so that sections missing from the XML end up empty instead
			// of keeping their old content.
			_buttonSkin = null;

			_colors.GetInternalList().Clear();
			_images.GetInternalList().Clear();
			_properties.GetInternalList().Clear();

			reader.MoveToContent();
			// No backcolor is defaulted to DefaultBackColor
			_formIconLocation = reader.GetAttribute("FormIcon");
			// An empty Theme element, or a node of any other name, is consumed with a single Read,
			// so only the FormIcon attribute is taken from it.
			if (reader.Name == "Theme" && !reader.IsEmptyElement) {
				reader.Read();
				while(!reader.EOF) {
					reader.MoveToContent();
					if (reader.IsStartElement()) {
						switch (reader.Name) {
							case "Colors":
								// A false result from a child reader returns at once, leaving the
								// theme partly loaded and with no default back color applied.
								if (!_colors.ReadXml(reader))
									return false;
								break;
							case "Images":
								if (!_images.ReadXml(reader))
									return false;
								break;
							case "Properties":
								if (!_properties.ReadXml(reader))
									return false;
								break;
							case "Skin":
								// The handler is attached only after the skin reads successfully.
								_buttonSkin = new Skin();
								if (!_buttonSkin.ReadXml(reader))
									return false;
								_buttonSkin.Changed += new EventHandler(OnSkinChanged);
								break;
							default:
								reader.Skip();
								break;
						}
					} else {
						reader.Read();
						break;
					}
				}
			} else // Can be empty with a form icon.
				reader.Read();

			// Default to a blue background color if not specified
			Color backColor = _colors["BackColor"];
			// When BackColor is missing, DefaultBackColor (55, 106, 162) is applied. Otherwise the
			// color read from the XML is applied again, with addDerivedColors set to false.
			if (backColor == Color.Empty)
				_colors.SetBackColor(DefaultBackColor, false);
			else
				_colors.SetBackColor(backColor, false);
			return true;
		}
		#endregion
	}
}
