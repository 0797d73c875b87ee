using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Xml;

/// <summary>
/// A base class holding the keys used to validate the use of a component, with their XML persistence.
/// </summary>
[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
[Serializable]
internal abstract class ValidationStateBase : LicenseComponent
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private StringList keys;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool exemptionEnabled = true;

    protected ValidationStateBase()
    {
        keys = new StringList();
        // Any change to the key list is reported as a change of "LicenseKeys".
        keys.amdb(OnKeysChanged);
    }

    private void OnKeysChanged(object a, CollectionChangedArgs b)
    {
        OnChildChanged(a, "LicenseKeys", b);
    }

    /// <summary>
    /// Gets the license keys.
    /// </summary>
    /// <returns>The collection of license keys.</returns>
    public StringList GetExemptions()
    {
        return keys;
    }

    /// <summary>
    /// Gets whether known host processes are accepted without a matching key.
    /// </summary>
    public bool IsExemptionEnabled()
    {
        return exemptionEnabled;
    }

    /// <summary>
    /// Sets the value returned by <see cref="IsExemptionEnabled"/>.
    /// </summary>
    public void SetExemptionEnabled(bool value)
    {
        EnsureEditable();

        // Setting the same value does nothing and raises no change notice.
        if (exemptionEnabled == value)
            return;

        exemptionEnabled = value;
        albp("IsThisMyControl");
    }

    /// <summary>
    /// Determines whether the use is allowed, based on the usage mode and on the name of the entry assembly.
    /// </summary>
    /// <returns>True if the use is allowed; false otherwise.</returns>
    protected bool IsLicensed(LicenseValidator a)
    {
        // The control can be used in design-time without any further verification.
        if (a.UsageMode == LicenseUsageMode.Designtime)
            return true;

        // With no keys, every run-time use is refused, including the listed host processes.
        if (keys.Count > 0)
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            if (entryAssembly != null) {
                string keyToBeMatched = System.IO.Path.GetFileNameWithoutExtension(entryAssembly.Location);

                if (keyToBeMatched != null) {
                    // The listed host process names pass only while exemptions are enabled; case
                    // is ignored.
                    if (exemptionEnabled)
                    {
                        if (string.Compare(keyToBeMatched, "devenv", true) == 0)
                            return true;

                        if (string.Compare(keyToBeMatched, "xdbStudio", true) == 0)
                            return true;

                        if (string.Compare(keyToBeMatched, "acad", true) == 0)
                            return true;

                        if (string.Compare(keyToBeMatched, "Rhino4", true) == 0)
                            return true;

                        if (string.Compare(keyToBeMatched, "Rhino", true) == 0)
                            return true;

                        if (string.Compare(keyToBeMatched, "Rhino.Plugin.Grasshopper.External", true) == 0)
                            return true;
                    }

                    foreach (string key in keys) {
                        if (string.Compare(key, keyToBeMatched, true) == 0)
                            return true;

                        // A key ending in ".exe" also matches when its leading characters equal
                        // the entry assembly name, ignoring case. For example, the key
                        // "Viewer.exe" matches the entry assembly Viewer.
                        if (key.Length > 4) {
                            if (string.Compare(key, key.Length - 4, ".exe", 0, 4, true) == 0 &&
                                string.Compare(key, 0, keyToBeMatched, 0, keyToBeMatched.Length, true) == 0) {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Initializes this object from XML.
    /// </summary>
    protected override bool ReadXml(XmlReader reader)
    {
        // Only the exact text "false" disables exemptions; a missing attribute or any other value
        // enables them.
        exemptionEnabled = reader.GetAttribute("IsThisMyControl") != "false";

        // Keys are cleared first, so the XML replaces the current list rather than adding to it.
        keys.Clear();
        if (reader.IsEmptyElement)
        {
            // An empty element is consumed so the reader ends up past it.
            reader.Read();
            return true;
        }

        // move from start element to content.
        reader.Read();

        while (!reader.EOF)
        {
            if (reader.IsStartElement())
            {
                if (reader.Name == "Type")
                {
                    if (!keys.ReadXml(reader, null, "Type", "TheLicenseKeyEyeshot", false))
                        return false;
                }
                else if (reader.Name == "LicenseKeys")
                {
                    if (!ReadChild(reader))
                        return false;
                }
                else
                {
                    // Unknown child elements are skipped together with their content.
                    reader.Skip();
                }
            }
            else
            {
                // The first node that is not a start element, normally the end tag, is consumed
                // and ends the loop.
                reader.Read();
                break; // break out of while loop
            }
        }

        return true;
    }

    /// <summary>
    /// Writes this object to XML.
    /// </summary>
    /// <param name="writer">The XML writer.</param>
    /// <param name="context">The serialization context.</param>
    /// <returns>Always <b>true</b>.</returns>
    protected override bool WriteXml(XmlWriter writer, IXmlContext context)
    {
        if (!exemptionEnabled)
            writer.WriteAttributeString("IsThisMyControl", "false");

        keys.WriteXml(writer, null, "Type", "TheLicenseKeyEyeshot");
        return true;
    }

    /// <summary>
    /// See <see cref="LicenseComponent.Reset"/>
    /// </summary>
    protected internal override void Reset()
    {
        base.Reset();
        keys.Reset();
    }
}
