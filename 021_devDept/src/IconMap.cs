[System.Serializable]
internal sealed class IconMap : StateBag {
    private readonly System.Collections.Hashtable imageCache =
        new System.Collections.Hashtable();

    public IconMap() : base(StringResolver.Lookup(966155636)) {
    }

    public System.Drawing.Bitmap this[string key] {
        get {
            return this.GetValue(key, new string[0]) as System.Drawing.Bitmap;
        }
        set {
            // Replacing an entry drops any cached bitmap for its old path, so a later lookup
            // cannot return the stale image.
            string path = this.GetPath(key, new string[0]);
            if ((path != null))
                this.imageCache.Remove(path);
            this.SetValue(key, value);
        }
    }

    public System.Drawing.Bitmap this[string key, string[] fallbackKeys] {
        get {
            return this.GetValue(key, fallbackKeys) as System.Drawing.Bitmap;
        }
    }

    internal override bool WriteXml(System.Xml.XmlWriter writer, IXmlContext context) {
        CallerGuard.ThrowIfNull(writer, StringResolver.Lookup(966147586));
        if (!this.HasItems())
            return true;
        writer.WriteStartElement(StringResolver.Lookup(966155584));
        System.Drawing.Image image;
        System.IO.MemoryStream stream;
        // Entries that are neither an image nor a path string are left out of the output, so they
        // do not survive a save and reload.
        foreach (System.Collections.DictionaryEntry entry in this.GetItems()) {
            image = entry.Value as System.Drawing.Image;
            string path = entry.Value as string;
            string key = entry.Key as string;
            if (image != null || path != null) {
                writer.WriteStartElement(StringResolver.Lookup(966155636));
                writer.WriteAttributeString(StringResolver.Lookup(966147899), key);
                if (path != null) {
                    writer.WriteAttributeString(StringResolver.Lookup(966155613), path);
                } else {
                    // The capacity is only a size hint taken from the pixel count; the stream
                    // grows as the PNG is written.
                    stream = new System.IO.MemoryStream(image.Width * image.Height);
                    try {
                        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                        stream.Flush();
                        string data = System.Convert.ToBase64String(stream.ToArray());
                        writer.WriteCData(data);
                    } finally {
                        ((System.IDisposable) stream).Dispose();
                    }
                }
                writer.WriteEndElement();
            }
        }
        writer.WriteEndElement();
        return true;
    }

    internal override bool ReadXml(System.Xml.XmlReader reader) {
        CallerGuard.ThrowIfNull(reader, StringResolver.Lookup(966147886));
        this.EnsureNotLocked();
        // Existing items are cleared before the element name is checked, so a reader on the wrong
        // element still leaves the store empty and returns false.
        this.GetItems().Clear();
        if (reader.Name != StringResolver.Lookup(966155584)) {
            return false;
        }
        // An empty container element is consumed so the reader ends past it, as it does after a
        // full read.
        if (reader.IsEmptyElement) {
            reader.Read();
            return true;
        }
        reader.Read();
        while (!reader.EOF) {
            reader.MoveToContent();
            if (reader.IsStartElement()) {
                string name = reader.Name;
                if (name != null && name == StringResolver.Lookup(966155636)) {
                    string key = reader.GetAttribute(StringResolver.Lookup(966147899));
                    // An item without a key stops the read and returns false; items added before
                    // it stay in the store.
                    if ((key == null))
                        return false;
                    key = key.Trim();
                    string path = reader.GetAttribute(StringResolver.Lookup(966155613));
                    if (path == null) {
                        if (reader.IsEmptyElement) return false;
                        reader.Read();
                        // The CDATA body holds a base64 PNG; an empty element with no path
                        // attribute is rejected as malformed rather than read as an empty image.
                        byte[] buffer = System.Convert.FromBase64String(reader.ReadString());
                        reader.Read();
                        System.IO.MemoryStream stream =
                            new System.IO.MemoryStream(buffer);
                        try {
                            System.Drawing.Image image =
                                System.Drawing.Image.FromStream(stream);
                            this.GetItems().Add(key, image);
                        } finally {
                            ((System.IDisposable) stream).Dispose();
                        }
                    } else {
                        this.GetItems().Add(key, path);
                        reader.Read();
                    }
                } else {
                    // Unknown child elements are skipped whole so their content is not read as
                    // items.
                    reader.Skip();
                }
            } else {
                // Reaching the container's end tag consumes it and ends the loop.
                reader.Read();
                break;
            }
        }
        return true;
    }

    public void SetPath(string key, string path) {
        this.SetValue(key, path);
    }

    protected override object GetValue(string key, params string[] fallbackKeys) {
        // Entries hold either a Bitmap or a path string; a path resolves through the cache, and
        // anything else yields null so the fallback keys are tried in order.
        object value = this.ResolveImage(this.GetItems()[key]);
        if (value != null)
            return value;
        if (fallbackKeys != null && fallbackKeys.Length != 0) {
            foreach (string fallbackKey in fallbackKeys) {
                value = this.ResolveImage(this.GetItems()[fallbackKey]);
                if (value != null)
                    return value;
            }
        }
        return null;
    }

    private object ResolveImage(object value) {
        string path = value as string;
        if (path != null) {
            // A cached plain object marks a path that failed to load, so the load is not retried;
            // the final cast turns that marker back into null.
            value = this.imageCache[path];
            if (value == null) {
                value = CompatibilityHelper.LoadImage(path, null);
                // Paths with this prefix are never cached, so each lookup loads them again.
                if (!path.StartsWith(StringResolver.Lookup(966155607))) {
                    if (value == null)
                        this.imageCache[path] = new object();
                    else
                        this.imageCache[path] = value;
                }
            }
        }
        return value as System.Drawing.Bitmap;
    }

    public string GetPath(string key, string[] fallbackKeys) {
        // A non-null entry ends the search even when it is an image rather than a path, so a key
        // holding an image returns null and its fallback keys are not consulted.
        object value = this.GetItems()[key];
        if (value != null)
            return value as string;
        if (fallbackKeys != null && fallbackKeys.Length != 0) {
            foreach (string fallbackKey in fallbackKeys) {
                value = this.GetItems()[fallbackKey];
                if (value != null)
                    return value as string;
            }
        }
        return null;
    }
}
