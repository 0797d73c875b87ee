using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;

[Serializable]
internal sealed class VisualStyle : IChangeNotifier, IXmlPersistable
{
    private ItemChangedHandler _ChangedEvent;

    private object _Icon;

    private string _IconURL;

    private ImageStyle _SubStyle;

    private int _LockChangeEvent;

    private bool _IsReadOnly;

    private readonly ImageResourceStore _Labels = new ImageResourceStore();

    private readonly ColorScheme _Colors = new ColorScheme();

    private readonly IconMap _Icons = new IconMap();

    public VisualStyle()
    {
        _Labels.Subscribe(new ItemChangedHandler(DelegatorLabels));
        _Colors.Subscribe(new ItemChangedHandler(DelegatorColors));
        _Icons.Subscribe(new ItemChangedHandler(DelegatorIcons));
    }

    public VisualStyle(Color c) : this()
    {
        SetColor(c, true);
    }

    public VisualStyle(VisualStyle y, Color c) : this()
    {
        // Copies each entry into this instance's own maps, so the two styles do not share
        // dictionaries. The maps are fresh, so Add cannot hit a duplicate key here.
        foreach (DictionaryEntry x in y._Colors.GetEntries()) _Colors.GetEntries().Add(x.Key, x.Value);
        foreach (DictionaryEntry x in y._Labels.GetEntries()) _Labels.GetEntries().Add(x.Key, x.Value);
        foreach (DictionaryEntry x in y._Icons.GetEntries()) _Icons.GetEntries().Add(x.Key, x.Value);
        if (y._SubStyle != null) _SubStyle = new ImageStyle(y._SubStyle);
        // Applied after the copy so the given color overrides the copied scheme. Color.Empty keeps
        // the copied colors unchanged.
        if (c != Color.Empty) SetColor(c, false);
        _IconURL = y._IconURL;
    }

    public static readonly Color DefaultColor = Color.FromArgb(55, 106, 162);

    /// <summary>
    /// Lock-free add: if another thread replaced the delegate between the read and the swap,
    /// CompareExchange returns the newer value and the combine is retried on it.
    /// </summary>
    public void Subscribe(ItemChangedHandler value)
    {
        ItemChangedHandler current = _ChangedEvent;
        ItemChangedHandler expected;
        do
        {
            expected = current;
            var newDelegate = (ItemChangedHandler) Delegate.Combine(expected, value);
            current = Interlocked.CompareExchange(ref _ChangedEvent, newDelegate, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Same retry loop as Subscribe. Removing a handler that was never added leaves the chain as it
    /// was.
    /// </summary>
    public void Unsubscribe(ItemChangedHandler value)
    {
        ItemChangedHandler current = _ChangedEvent;
        ItemChangedHandler expected;
        do
        {
            expected = current;
            var newDelegate = (ItemChangedHandler) Delegate.Remove(expected, value);
            current = Interlocked.CompareExchange(ref _ChangedEvent, newDelegate, expected);
        } while (current != expected);
    }

    /// <summary>
    /// Notifications raised while BeginUpdate is active are dropped, not queued. EndUpdate raises a
    /// single Refresh notification instead.
    /// </summary>
    private void Raise_Changed(ChangedEventArgs args)
    {
        if (_ChangedEvent != null && _LockChangeEvent == 0) _ChangedEvent(this, args);
    }

    /// <summary>
    /// Pushes the map that raised the event onto the args' sender stack and renames the property,
    /// so listeners of this style can tell which map changed and along what path.
    /// </summary>
    private void DelegatorIcons(object sender, ChangedEventArgs args)
    {
        args.GetSourceStack().Push(sender);
        args.SetPropertyName(StringTable.GetString(-908933706));
        Raise_Changed(args);
    }

    private void DelegatorColors(object sender, ChangedEventArgs args)
    {
        args.GetSourceStack().Push(sender);
        args.SetPropertyName(StringTable.GetString(-908947436));
        Raise_Changed(args);
    }

    private void DelegatorLabels(object sender, ChangedEventArgs args)
    {
        args.GetSourceStack().Push(sender);
        args.SetPropertyName(StringTable.GetString(-908919916));
        Raise_Changed(args);
    }

    public ImageResourceStore GetLabelMap()
    {
        return _Labels;
    }

    public Icon GetIcon()
    {
        // Loaded once and cached. SetIconPath clears the cache so the next call reloads from the
        // new path.
        return (_Icon ?? (_Icon = DoGetIcon())) as Icon;
    }

    public string GetIconPath()
    {
        return _IconURL;
    }

    public void SetIconPath(string @string)
    {
        // An equal path or a read-only style is a silent no-op with no event.
        if (_IconURL == @string || _IsReadOnly) return;
        _IconURL = @string;
        _Icon = null;
        Raise_Changed(new ChangedEventArgs(StringTable.GetString(-908983779), this));
    }

    /// <summary>
    /// Falls back to the built-in 16-pixel icon when no path is set or the resource stream cannot
    /// be opened.
    /// </summary>
    private object DoGetIcon()
    {
        if (_IconURL != null)
        {
            var x0 = _IconURL;
            using (Stream x1 = SecurityConfig.OpenLocalizedStream(ref x0, (LicenseSession) null))
            {
                if (x1 != null) return new Icon(x1);
            }
        }

        return ImageResources.GetIcon16();
    }

    public ColorScheme GetColorMap()
    {
        return _Colors;
    }

    public ImageStyle GetSubStyle()
    {
        return _SubStyle;
    }

    public void SetSubStyle(ImageStyle value)
    {
        if (_IsReadOnly)
            throw new InvalidOperationException(Formatter.FormatMessage(StringTable.GetString(-908950357),
                new object[] { StringTable.GetString(-908919202) }));
        // Detaches from the previous sub-style first so it no longer forwards change events into
        // this style.
        if (_SubStyle != null) _SubStyle.Changed -= new EventHandler(DelegatorSubStyle);
        _SubStyle = value;
        if (value != null) _SubStyle.Changed += new EventHandler(DelegatorSubStyle);
    }

    private void DelegatorSubStyle(object x, EventArgs y)
    {
        Raise_Changed(new ChangedEventArgs(StringTable.GetString(-908983804), this));
    }

    public IconMap GetIconMap()
    {
        return _Icons;
    }

    /// <summary>
    /// Calls nest. Each call must be matched by one EndUpdate, and notifications stay suppressed
    /// until the count returns to zero.
    /// </summary>
    public void BeginUpdate()
    {
        Interlocked.Increment(ref _LockChangeEvent);
    }

    public void EndUpdate()
    {
        // An EndUpdate without a matching BeginUpdate brings the count below zero and throws.
        var i = Interlocked.Decrement(ref _LockChangeEvent);
        if (i < 0)
            throw new InvalidOperationException(Formatter.FormatMessage(StringTable.GetString(-908947074),
                Array.Empty<object>()));
        if (i == 0) Raise_Changed(new ChangedEventArgs(StringTable.GetString(-908919202), this,
            StringTable.GetString(-908947097), CollectionChangeAction.Refresh));
    }

    public void SetColor(Color c, bool skipChangedEvent)
    {
        _Colors.ApplyBaseColor(c, skipChangedEvent);
    }

    /// <summary>
    /// After a reset the style is locked read-only: SetIconPath then does nothing, and SetSubStyle
    /// and ReadXml throw.
    /// </summary>
    public void Reset()
    {
        _Labels.Reset();
        _Colors.Reset();
        _Icons.Reset();
        if (_SubStyle != null) _SubStyle.SetReadOnly();
        _IsReadOnly = true;
    }

    public bool WriteXml(XmlWriter writer, IXmlContext ids)
    {
        ArgumentGuard.NotNull(writer, StringTable.GetString(-908945194));
        // An empty style writes no element at all but still reports success.
        if (!HasContent()) return true;
        writer.WriteStartElement(StringTable.GetString(-908919202));
        if (_IconURL != null) writer.WriteAttributeString(StringTable.GetString(-908983691), _IconURL);
        _Colors.WriteXml(writer, ids);
        _Labels.WriteXml(writer, ids);
        _Icons.WriteXml(writer, ids);
        if (_SubStyle != null) _SubStyle.WriteXml(writer, ids);
        writer.WriteEndElement();
        return true;
    }

    public bool HasContent()
    {
        if (_Colors.HasEntries() || _Labels.HasEntries() || _Icons.HasEntries() ||
            _SubStyle != null && _SubStyle.HasNonDefaultValues(true) ||
            _IconURL != null) return true;
        return false;
    }

    public bool ReadXml(XmlReader reader)
    {
        if (_IsReadOnly)
            throw new InvalidOperationException(Formatter.FormatMessage(StringTable.GetString(-908950357),
                new object[] { StringTable.GetString(-908919202) }));
        // Clears all existing state before reading, so values missing from the XML do not survive
        // from before.
        if (_SubStyle != null) _SubStyle.Changed -= new EventHandler(DelegatorSubStyle);
        _SubStyle = null;
        _Colors.GetEntries().Clear();
        _Labels.GetEntries().Clear();
        _Icons.GetEntries().Clear();

        reader.MoveToContent();
        _IconURL = reader.GetAttribute(StringTable.GetString(-908983691));
        // An empty or differently named element leaves everything cleared. Only the base color
        // below gets applied.
        if (reader.Name == StringTable.GetString(-908919202) && !reader.IsEmptyElement)
        {
            reader.Read();
            while (!reader.EOF)
            {
                reader.MoveToContent();
                if (reader.IsStartElement())
                {
                    var name = reader.Name;
                    if (name == StringTable.GetString(-908947436))
                    {
                        // No reader.Read() here because each sub-reader advances past its own
                        // element. A failed sub-read stops the whole load.
                        if (_Colors.ReadXml(reader)) continue;
                        return false;
                    }

                    if (name == StringTable.GetString(-908919916))
                    {
                        if (_Labels.ReadXml(reader)) continue;
                        return false;
                    }

                    if (name == StringTable.GetString(-908933706))
                    {
                        if (_Icons.ReadXml(reader)) continue;
                        return false;
                    }

                    if (name == StringTable.GetString(-908970944))
                    {
                        _SubStyle = new ImageStyle();
                        if (!_SubStyle.ReadXml(reader)) return false;
                        _SubStyle.Changed += new EventHandler(DelegatorSubStyle);
                        continue;
                    }

                    // Unknown child elements are skipped whole, so newer content does not break
                    // loading.
                    reader.Skip();
                }
                else
                {
                    // Reached at the closing tag of the style element. It is consumed before the
                    // loop ends.
                    reader.Read();
                    break;
                }
            }
        }
        else
        {
            reader.Read();
        }

        // Rebuilds the scheme from the stored base color, or from DefaultColor when none was read.
        Color color = _Colors[StringTable.GetString(-908951145)];
        if (color == Color.Empty)
            _Colors.ApplyBaseColor(DefaultColor, false);
        else
            _Colors.ApplyBaseColor(color, false);

        return true;
    }
}
