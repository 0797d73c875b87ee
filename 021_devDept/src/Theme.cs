/*
 * Holds a color scheme, an icon map, a record collection, an optional image cell and an optional
 * icon file name. It relays their change events to one shared `changed` delegate, and
 * BeginUpdate/EndUpdate can hold those notifications back. Lock freezes the child collections;
 * after that the icon path setter does nothing, and SetSubSettings and ReadXml throw. WriteXml and
 * ReadXml round-trip the whole state as one XML element. ReadXml always ends by applying a base
 * color again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;

/// <summary>
/// Colour scheme, icon and images of the licensing dialogs.
/// </summary>
[Serializable]
internal sealed class Theme : IFreezable, IXmlPersistable {
    /// <summary>
    /// Base color that ReadXml applies when the color read back from the scheme is Color.Empty.
    /// </summary>
    public static readonly Color DefaultColor = Color.FromArgb(55, 106, 162);

    private ChangeHandler2 changed;
    /// <summary>
    /// Cached icon object. GetIcon builds it on first use, and SetIconPath clears it so the next
    /// GetIcon loads the new file.
    /// </summary>
    private object iconRef;
    private string iconName;
    private ImageCell texture;
    /// <summary>
    /// Nesting depth of BeginUpdate calls; change notifications go out only while it is zero.
    /// </summary>
    private int suppressEvents;
    private bool locked;
    private readonly IconMap valueMap = new IconMap();
    private readonly ColorScheme colorMap = new ColorScheme();
    private readonly RecordCollection recordList = new RecordCollection();

    /// <summary>
    /// Constructor.
    /// </summary>
    public Theme() {
        // Each child handler pushes the child onto the event's component stack and names the child
        // property before relaying, so a listener can tell which part of the theme changed.
        valueMap.AddChangeHandler(delegate(object sender, ChangeArgs args) {
            args.GetComponents().Push(sender);
            args.ChildPropertyName(StringResolver.Lookup(966155584));
            OnChanged(args);
        });
        colorMap.AddChangeHandler(delegate(object sender, ChangeArgs args) {
            args.GetComponents().Push(sender);
            args.ChildPropertyName(StringResolver.Lookup(966145728));
            OnChanged(args);
        });
        recordList.AddChangeHandler(OnRecordListChanged);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public Theme(Color color) : this() {
        SetColor(color, true);
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="o">Source object. Items collection is copied with shallow copy.</param>
    public Theme(Theme o, Color color) : this() {
        // Entries are added by reference, so both themes share the same item objects; the image
        // cell, by contrast, is copied through its own constructor.
        foreach (DictionaryEntry e in o.colorMap.GetItems()) {
            colorMap.GetItems().Add(e.Key, e.Value);
        }
        foreach (DictionaryEntry e in o.valueMap.GetItems()) {
            valueMap.GetItems().Add(e.Key, e.Value);
        }
        foreach (DictionaryEntry e in o.recordList.GetItems()) {
            recordList.GetItems().Add(e.Key, e.Value);
        }
        if (o.texture != null) {
            texture = new ImageCell(o.texture);
        }
        // Passing Color.Empty keeps the colors copied from the source; any other color overwrites
        // the base color without gamma.
        if (color != Color.Empty) {
            SetColor(color, false);
        }
        iconName = o.iconName;
    }

    public void AddChangeHandler(ChangeHandler2 handler) {
        ChangeHandler2 current = changed;
        ChangeHandler2 previous;
        // Lock-free update: combine with a snapshot and swap it in only if the field still holds
        // that snapshot. If another thread changed it in between, CompareExchange returns the
        // newer value and the loop retries with it.
        do {
            previous = current;
            var combined = (ChangeHandler2)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref changed, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveChangeHandler(ChangeHandler2 handler) {
        ChangeHandler2 current = changed;
        ChangeHandler2 previous;
        do {
            previous = current;
            var remaining = (ChangeHandler2)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref changed, remaining, previous);
        } while ((object)current != (object)previous);
    }

    private void OnChanged(ChangeArgs e) {
        // Events raised while suppressed are dropped, not queued; EndUpdate makes up for them with
        // a single refresh event.
        if (changed != null && suppressEvents == 0) {
            changed(this, e);
        }
    }

    private void OnRecordListChanged(object value, ChangeArgs e) {
        e.GetComponents().Push(value);
        e.ChildPropertyName(StringResolver.Lookup(966157106));
        OnChanged(e);
    }

    public IconMap GetValueMap() {
        return valueMap;
    }

    /// <summary>
    /// Gets the reference of the icon bitmap.
    /// </summary>
    public Icon GetIcon() {
        // The first call assigns the cache through ??=-style assignment, and later calls reuse it.
        // The as cast yields null if the cached object is not an Icon.
        return (iconRef ?? (iconRef = GetIconRef())) as Icon;
    }

    /// <summary>
    /// Gets the file name of the custom icon.
    /// </summary>
    public string GetIconPath() {
        return iconName;
    }

    public void SetIconPath(string value) {
        // Setting the same value, or any value once locked, returns quietly with no event.
        if (iconName == value || locked) {
            return;
        }
        iconName = value;
        iconRef = null;
        OnChanged(new ChangeArgs(StringResolver.Lookup(966173925), this));
    }

    private object GetIconRef() {
        if (iconName != null) {
            var name = iconName;
            // A copy is passed by ref, so if the callee reassigns the name, iconName itself stays
            // unchanged.
            using (Stream stream = CompatibilityHelper.OpenLocalizedStream(ref name, (LicenseValidator2)null)) {
                if (stream != null) {
                    return new Icon(stream);
                }
            }
        }

        // Used when there is no icon name or the localized stream could not be opened.
        return ImageResources.LoadIcon();
    }

    public ColorScheme GetColorMap() {
        return colorMap;
    }

    public ImageCell GetSubSettings() {
        return texture;
    }

    public void SetSubSettings(ImageCell value) {
        if (locked) {
            throw new InvalidOperationException(Translator.Translate(StringResolver.Lookup(966140543), new object[] { StringResolver.Lookup(966154378) }));
        }
        // Detaching works because delegates compare equal by target and method, so a new
        // EventHandler matches the one that was attached. Replacing the cell raises no change
        // event.
        if (texture != null) {
            texture.RemoveChangedHandler(new EventHandler(OnTextureChanged));
        }
        texture = value;
        if (value != null) {
            texture.AddChangedHandler(new EventHandler(OnTextureChanged));
        }
    }

    private void OnTextureChanged(object sender, EventArgs e) {
        OnChanged(new ChangeArgs(StringResolver.Lookup(966173900), this));
    }

    public RecordCollection GetRecordList() {
        return recordList;
    }

    /// <summary>
    /// Suppresses the change notifications until EndUpdate is called.<br />
    /// Can be nested but each call to BeginUpdate must be followed by a call to EndUpdate.
    /// </summary>
    public void BeginUpdate() {
        Interlocked.Increment(ref suppressEvents);
    }

    /// <summary>
    /// Resumes the change notifications after BeginUpdate is called.
    /// </summary>
    public void EndUpdate() {
        // Decrement and test on the returned value, so two threads ending at once cannot both miss
        // zero.
        var newValue = Interlocked.Decrement(ref suppressEvents);
        if (newValue < 0) {
            // Thrown when EndUpdate is called more often than BeginUpdate.
            throw new InvalidOperationException(Translator.Translate(StringResolver.Lookup(966145962), new object[0]));
        }
        if (newValue == 0) {
            // Example: Begin, Begin, End (count 1, silent), End (count 0) sends one refresh event.
            OnChanged(new ChangeArgs(StringResolver.Lookup(966154378), this, StringResolver.Lookup(966145971), CollectionChangeAction.Refresh));
        }
    }

    /// <summary>
    /// Sets the base color.
    /// </summary>
    public void SetColor(Color diffuseColor, bool applyGamma) {
        colorMap.ApplyBaseColor(diffuseColor, applyGamma);
    }

    /// <summary>
    /// Child collections are locked first, and the texture only becomes tracked; the locked flag
    /// then gates this class's own setters.
    /// </summary>
    public void Lock() {
        valueMap.Lock();
        colorMap.Lock();
        recordList.Lock();
        if (texture != null) {
            texture.SetTracked();
        }
        locked = true;
    }

    public bool WriteXml(XmlWriter output, IXmlContext context) {
        CallerGuard.ThrowIfNull(output, StringResolver.Lookup(966147586));
        // With nothing to save, no element is written at all, and the method still reports
        // success.
        if (HasContent()) {
            output.WriteStartElement(StringResolver.Lookup(966154378));
            if (iconName != null) {
                output.WriteAttributeString(StringResolver.Lookup(966173917), iconName);
            }
            colorMap.WriteXml(output, context);
            valueMap.WriteXml(output, context);
            recordList.WriteXml(output, context);
            if (texture != null) {
                texture.WriteXml(output, context);
            }
            output.WriteEndElement();
        }
        return true;
    }

    public bool HasContent() {
        // The texture counts as content only when it reports that it needs serialization.
        if (colorMap.HasItems() || valueMap.HasItems() || recordList.HasItems() || (texture != null && texture.NeedsSerialization(true)) || iconName != null) {
            return true;
        }
        return false;
    }

    public bool ReadXml(XmlReader input) {
        if (locked) {
            throw new InvalidOperationException(Translator.Translate(StringResolver.Lookup(966140543), new object[] { StringResolver.Lookup(966154378) }));
        }
        // Loading replaces the state rather than merging, so the old cell is detached and every
        // collection is emptied first.
        if (texture != null) {
            texture.RemoveChangedHandler(new EventHandler(OnTextureChanged));
        }
        texture = null;

        colorMap.GetItems().Clear();
        valueMap.GetItems().Clear();
        recordList.GetItems().Clear();

        input.MoveToContent();
        // The icon attribute is read before the element name is checked. A missing attribute sets
        // iconName to null.
        iconName = input.GetAttribute(StringResolver.Lookup(966173917));
        if (input.Name == StringResolver.Lookup(966154378) && !input.IsEmptyElement) {
            input.Read(); // read parent
            while (!input.EOF) {
                input.MoveToContent();
                if (input.IsStartElement()) {
                    var name = input.Name;
                    // Each child reader consumes its own element, so the loop continues without a
                    // Read; a false result aborts the whole load.
                    if (name == StringResolver.Lookup(966145728)) {
                        if (!colorMap.ReadXml(input)) {
                            return false;
                        }
                        continue;
                    }
                    if (name == StringResolver.Lookup(966155584)) {
                        if (!valueMap.ReadXml(input)) {
                            return false;
                        }
                        continue;
                    }
                    if (name == StringResolver.Lookup(966157106)) {
                        if (!recordList.ReadXml(input)) {
                            return false;
                        }
                        continue;
                    }
                    if (name == StringResolver.Lookup(966169124)) {
                        // A new cell is created and read, and its change handler is attached only
                        // after a successful read.
                        texture = new ImageCell();
                        if (!texture.ReadXml(input)) {
                            return false;
                        }
                        texture.AddChangedHandler(new EventHandler(OnTextureChanged));
                        continue;
                    }
                    // Unknown child elements are skipped whole, subtree included.
                    input.Skip();
                } else {
                    // A non-start node here is the parent's end tag, which ends the loop.
                    input.Read(); // read parent (empty element)
                    break;
                }
            }
        } else {
            // Empty or differently named element: one node is consumed and nothing else is read.
            input.Read(); // read parent (empty element)
        }
        // The base color is re-applied so the colors derived from it are rebuilt after loading;
        // with no stored color, DefaultColor is applied instead.
        var newDiffuseColor = colorMap[StringResolver.Lookup(966141763)];
        if (newDiffuseColor == Color.Empty) {
            colorMap.ApplyBaseColor(DefaultColor, false);
        } else {
            colorMap.ApplyBaseColor(newDiffuseColor, false);
        }
        return true;
    }
}
